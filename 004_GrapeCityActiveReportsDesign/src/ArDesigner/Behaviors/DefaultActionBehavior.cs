using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;

/// <summary>
/// Default behavior for Section Surface. Perform default action as double click on the surface
/// </summary>
internal partial class DefaultActionBehavior : SectionBehaviorBase
{
	HitTestInfo _hitTest;

	public DefaultActionBehavior(SectionSurface surface)
		: base(surface)
	{
	}
	/// <summary>
	/// A <see cref="BehaviorEventArgs" />
	/// </summary>
	public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
	{
		var sectionSurface = (SectionSurface)SurfaceItem;
		// The hit test is saved on mouse down because the double-click args carry no position;
		// OnDoubleClick depends on this having run first.
		_hitTest = sectionSurface.GetHitTest(new Point(e.X, e.Y));
	}

	/// <summary>
	/// OnDoubleClick
	/// </summary>
	/// <param name="e">
	/// Event parameters - could be used to prevent further event handling
	/// </param>
	public override void OnDoubleClick(Glyph glyph, BehaviorEventArgs e)
	{
		if (e.Handled)
		{
			return;
		}
		// Marking the event handled stops later behaviours from also acting on this double-click.
		e.Handled = true;
		var sectionSurface = (SectionSurface)SurfaceItem;
		var surfaceView = HostControl;
		// A hit on a control opens that control for editing; a hit on empty area runs the
		// section's default action, unless the section is disabled.
		if (_hitTest.HitPoint != HitTestPoints.HitNull && _hitTest.ControlItem != null)
		{
			var designerHost = DesignerHost;
			if (designerHost.GetDesigner(designerHost.RootComponent) is ReportDesigner.ReportDesigner reportDesigner)
			{
				reportDesigner.OpenEditMode(_hitTest.ControlItem);
			}
		}
		else
		{
			try
			{
				if (!sectionSurface.IsDisabled)
				{
					surfaceView.DoDefaultAction(sectionSurface.Section);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
