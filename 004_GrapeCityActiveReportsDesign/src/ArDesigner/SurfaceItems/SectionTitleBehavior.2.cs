/*
 * Handles mouse input on a section's title bar. On mouse down it hit-tests the point and records
 * an action: expand, data source or select. It also selects the section if it is not selected and
 * the title is enabled. Mouse up then runs the recorded action, so a click has to start on the
 * glyph to trigger it. Double-click runs the view's default action for the section. The data
 * source action lets a designer service handle the click first and otherwise shows the data source
 * dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed partial class SectionTitleBehavior : BehaviorBase
	{
		public SectionTitleBehavior(SectionTitleSurface titleSurfaceItem)
			: base(titleSurfaceItem.Behavior)
		{
			this._action = Action.None;
			this._titleSurfaceItem = titleSurfaceItem;
		}

		/// <summary>
		/// The action is stored here so that OnMouseUp acts on what was under the pointer at press
		/// time, not at release.
		/// </summary>
		public override void OnMouseDown(Glyph sourceGlyph, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(sourceGlyph, e);
			if (e.Handled)
				return;

			this._action = this.PerformHitTest(e.Location);
			if (this._action != Action.None)
			{
				if (!this.SelectionService.GetComponentSelected(this.ThisSection) && !this._titleSurfaceItem.IsDisabled)
				{
					this.SelectionService.SetSelectedComponents(new Object[] { this.ThisSection });
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only Expand and DataSource do work here; Select and None were already handled by the
		/// selection made on mouse down.
		/// </summary>
		public override void OnMouseUp(Glyph sourceGlyph, BehaviorMouseEventArgs e)
		{
			base.OnMouseUp(sourceGlyph, e);
			if (e.Handled)
				return;

			switch (this._action)
			{
				case Action.Expand:
					this.PerformExpandSection();
					break;
				case Action.DataSource:
					this.PerformDataSourceAction();
					break;
			}
		}

		public override void OnDoubleClick(Glyph sourceGlyph,BehaviorEventArgs e)
		{
			if (e.Handled)
				return;

			// Any exception from the default action is caught and ignored, and e.Handled then
			// keeps its earlier value.
			try
			{
				if (!this._titleSurfaceItem.IsDisabled)
				{
					this._titleSurfaceItem.DesignSurfaceView.DoDefaultAction(this.ThisSection);
				}
				e.Handled = true;
			}
			catch (Exception)
			{
			}
		}

		private void PerformExpandSection()
		{
			this._titleSurfaceItem.Expanded = !this._titleSurfaceItem.Expanded;
		}

		/// <summary>
		/// The IARDesignerService gets the first chance through the ref flag. Only if it leaves the
		/// flag false does the built-in dialog run. Without an IUIService nothing happens at all,
		/// not even the service callback.
		/// </summary>
		private void PerformDataSourceAction()
		{
			bool eventHandled = false;
			DataSourceIconClickEventArgs eventArgs = new DataSourceIconClickEventArgs();

			IUIService uiService = this.DesignerHost.GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
				return;

			IARDesignerService service = this.DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (service != null)
				service.OnDataSourceIconClick(ref eventHandled);

			if (!eventHandled)
			{
				Designer designer = service as Designer;
				CredentialsService credentials = null;
				if (designer == null)
				{
					// When the service is not a Designer, credentials come from a DI container on
					// the host. One is created and registered if missing, so later clicks reuse
					// the same container.
					var diContainer = this.DesignerHost.GetService(typeof(IDIContainer)) as DIContainer; 
					if (diContainer == null)
					{
						diContainer = new DIContainer(null);
						this.DesignerHost.AddService(typeof(IDIContainer), diContainer);
					}
					credentials = diContainer.GetRequiredService<CredentialsService>();
				}
				else
				{
					credentials = designer.GetCredentialsService();
				}
				// The third argument is true only when no IARDesignerService is registered.
				DatasourceDialog dialog = new DatasourceDialog(this.Report, uiService, service == null, credentials);
				dialog.Text = CommonResources.REPORTDATASOURCETITLE;
				dialog.DataSource = this.Report.DataSource;
				DialogResult result = uiService.ShowDialog(dialog);
				// On OK the data member is cleared first and then the data source is set, both
				// through property descriptors rather than by direct assignment.
				if (result == DialogResult.OK)
				{
					PropertyDescriptor pd = TypeDescriptor.GetProperties(this.Report)["DataMember"];
					if (pd != null)
						pd.SetValue(this.Report, null);
					pd = TypeDescriptor.GetProperties(this.Report)["DataSource"];
					if (pd != null)
						pd.SetValue(this.Report, dialog.DataSource);
				}
				// The service is told the dialog result whether the user confirmed or cancelled.
				if (service != null)
					service.OnDataSourceIconClicked(result);
			}
		}

		private SectionReportModel.Section ThisSection
		{
			get { return this._titleSurfaceItem.Section; }
		}
		
		private ISelectionService SelectionService
		{
			get { return (ISelectionService)this.DesignerHost.GetService(typeof(ISelectionService)); }
		}

		private IDesignerHost DesignerHost
		{
			get { return this._titleSurfaceItem.DesignerHost; }
		}

		private SectionReport Report
		{
			get { return this._titleSurfaceItem.Report; }
		}

		/// <summary>
		/// Order sets priority: the expand glyph wins over the data source icon, and both win over
		/// a plain select.
		/// </summary>
		private Action PerformHitTest(Point p)
		{
			if (this._titleSurfaceItem.HitTestExpand(p))
				return Action.Expand;

			if (this._titleSurfaceItem.HitTestDataSourceIcon(p))
				return Action.DataSource;

			Point relative = Point.Empty;
			Rectangle r = this._titleSurfaceItem.Bounds;
			// The bounds are moved to the origin because p is compared in the item's own
			// coordinates.
			r = new Rectangle(relative, r.Size);
			if (r.Contains(p))
				return Action.Select;

			return Action.None;
		}
	}
}
