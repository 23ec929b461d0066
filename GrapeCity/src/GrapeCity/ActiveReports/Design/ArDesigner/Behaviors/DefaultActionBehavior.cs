/*
 * Handles double-clicks on a section surface. A double-click on a control opens that control's
 * edit mode through the root ReportDesigner. A double-click on empty section area runs the view's
 * default action for the section, unless the section is disabled. The hit test is recorded at
 * mouse down and reused at the double-click.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal class DefaultActionBehavior : SectionBehaviorBase
	{
		private HitTestInfo _hitTest;

		public DefaultActionBehavior(SectionSurface sectionSurface) : base(sectionSurface)
		{
		}

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			SectionSurface sectionSurface = (SectionSurface)base.SurfaceItem;
			this._hitTest = sectionSurface.GetHitTest(new System.Drawing.Point(e.X, e.Y));
		}

		public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			// If another behavior has already handled the event, nothing happens. Otherwise the
			// event is marked handled before acting, so later behaviors that check Handled skip
			// it.
			e.Handled = true;
			SectionSurface sectionSurface = (SectionSurface)base.SurfaceItem;
			DesignSurfaceView hostControl = base.HostControl;
			// A hit on a control when the root designer is not a ReportDesigner does nothing,
			// because the else branch is not reached.
			if (this._hitTest.HitPoint != HitTestPoints.HitNull && this._hitTest.ControlItem != null)
			{
				IDesignerHost designerHost = base.DesignerHost;
				ReportDesigner.ReportDesigner top = designerHost.GetDesigner(designerHost.RootComponent) as ReportDesigner.ReportDesigner;
				if (top != null)
				{
					top.OpenEditMode(this._hitTest.ControlItem);
					return;
				}
			}
			else
			{
				try
				{
					if (!sectionSurface.IsDisabled)
					{
						hostControl.DoDefaultAction(sectionSurface.Section);
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
