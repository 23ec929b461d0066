/*
 * Handles mouse input on a section's title strip. On mouse down it hit-tests the point, stores the
 * resulting action, selects the section and claims the event. On mouse up it runs the stored
 * action: it toggles the expanded state, or it opens the data source dialog and writes the chosen
 * source back to the report. A double-click runs the view's default action for the section. Mouse
 * down must come first, because mouse up only acts on the action that mouse down recorded.
 */
using System;
using System.Drawing;
using System.Windows.Forms.Design;
using DesignSurfaceView = GrapeCity.ActiveReports.Design.ArDesigner.DesignSurfaceView;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;
using SelectionService = System.ComponentModel.Design.ISelectionService;
using TypeDescriptor = System.ComponentModel.TypeDescriptor;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SectionTitleBehavior : BehaviorBase
	{
		private enum Action { None, Expand, DataSource, Select }
		private readonly SectionTitleSurface _titleSurfaceItem;
		/// <summary>
		/// Set by OnMouseDown and read by OnMouseUp, which links the press to the release.
		/// </summary>
		private Action _action;
		public SectionTitleBehavior(SectionTitleSurface item): base((BehaviorsGroup)item.Behavior)
		{
			_action = Action.None;
			_titleSurfaceItem = item;
		}
		public override void OnMouseDown(Glyph source, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(source, e);
			// The base group may already have handled the event, and then this title does nothing.
			if(e.Handled)
				return;
			_action = PerformHitTest(e.Location);
			if(_action != Action.None)
			{
				// Selection is changed only when the section is not already selected and is
				// editable, but the event is claimed in either case so that other behaviors do not
				// react.
				if(!SelectionService.GetComponentSelected(ThisSection) && !_titleSurfaceItem.IsDisabled)
					SelectionService.SetSelectedComponents(new object[] { ThisSection });
				e.Handled = true;
			}
		}
		public override void OnMouseUp(Glyph source, BehaviorMouseEventArgs e)
		{
			base.OnMouseUp(source, e);
			if(e.Handled)
				return;
			// Select needs no work on release because the selection was made on mouse down.
			switch(_action)
			{
				case Action.Expand:
					PerformExpandSection();
					break;
				case Action.DataSource:
					PerformDataSourceAction();
					break;
				default:
					break;
			}
		}
		public override void OnDoubleClick(Glyph source, BehaviorEventArgs e)
		{
			if(e.Handled)
				return;
			// An exception from the default action is caught before e.Handled is set, so the event
			// then stays unhandled.
			try
			{
				if(!_titleSurfaceItem.IsDisabled)
					_titleSurfaceItem.DesignSurfaceView.DoDefaultAction(ThisSection);
				e.Handled = true;
			}
			catch(Exception)
			{
			}
		}
		private void PerformExpandSection()
		{
			_titleSurfaceItem.Expanded = !_titleSurfaceItem.Expanded;
		}
		private void PerformDataSourceAction()
		{
			bool cancel = false;
			var ea = new DataSourceIconClickEventArgs();
			// Without a UI service there is no way to show the dialog, so the action stops here.
			var uiHandler = DesignerHost.GetService(typeof(IUIService)) as IUIService;
			if(uiHandler == null)
				return;
			IARDesignerService service = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
			// The designer service can set cancel to true, which skips the dialog and the
			// follow-up notification.
			if(service != null)
				service.OnDataSourceIconClick(ref cancel);
			if(!cancel)
			{
				var designer = service as Designer;
				CredentialsService factory = null;
				// When the service is not a Designer, credentials come from a DI container on the
				// host, which is created and registered on first use so that later clicks reuse
				// it.
				if(designer == null)
				{
					var container = DesignerHost.GetService(typeof(Tools.IDIContainer)) as Tools.DIContainer;
					if(container == null)
					{
						container = new Tools.DIContainer(null);
						((System.ComponentModel.Design.IServiceContainer)DesignerHost).AddService(typeof(Tools.IDIContainer), container);
					}
					factory = container.GetRequiredService<CredentialsService>();
				}
				else
				{
					factory = designer.GetCredentialsService();
				}

				var dialog = new DatasourceDialog(Report, uiHandler, service == null, factory);
				{
					dialog.Text = CommonResources.REPORTDATASOURCETITLE;
					dialog.DataSource = Report.DataSource;
				}

				// Cancelling the dialog leaves the report unchanged.
				var dialogResult = uiHandler.ShowDialog(dialog);
				if(dialogResult == System.Windows.Forms.DialogResult.OK)
				{
					// DataMember is cleared before DataSource is set, so a member name from the
					// old source does not stay paired with the new one, and both are set through
					// property descriptors.
					System.ComponentModel.PropertyDescriptor pdesc = TypeDescriptor.GetProperties(Report)["DataMember"];
					if(pdesc != null)
						pdesc.SetValue(Report, null);
					pdesc = TypeDescriptor.GetProperties(Report)["DataSource"];
					if(pdesc != null)
						pdesc.SetValue(Report, dialog.DataSource);
				}
				// The service is told the dialog result whether or not the user accepted.
				if(service != null)
					service.OnDataSourceIconClicked(dialogResult);
			}
		}

		private Section ThisSection => _titleSurfaceItem.Section;

		private SelectionService SelectionService => (SelectionService)DesignerHost.GetService(typeof(SelectionService));
		private System.ComponentModel.Design.IDesignerHost DesignerHost => _titleSurfaceItem.DesignerHost;
		private SectionReport Report => _titleSurfaceItem.Report;

		/// <summary>
		/// Tests run in priority order, expand box first, then the icon, then the whole title. The
		/// title rectangle is moved to the origin because pt is in item-local coordinates.
		/// </summary>
		private Action PerformHitTest(Point pt)
		{
			if(_titleSurfaceItem.HitTestExpand(pt))
				return Action.Expand;
			if(_titleSurfaceItem.HitTestDataSourceIcon(pt))
				return Action.DataSource;
			Rectangle bounds = _titleSurfaceItem.Bounds;
			bounds = new Rectangle(Point.Empty, bounds.Size);
			if(bounds.Contains(pt))
				return Action.Select;
			return Action.None;
		}
	}

}
