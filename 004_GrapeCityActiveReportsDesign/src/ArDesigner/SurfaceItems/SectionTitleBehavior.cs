/*
 * Handles mouse input on a section's title strip. Mouse-down hit-tests the point into an Action
 * (expand box, data source icon, rest of the title, or none), selects the section when needed and
 * marks the event handled. The following mouse-up runs whatever action mouse-down stored, so the
 * pair must arrive in that order. Expand toggles the surface's Expanded flag, the data source
 * action opens the data source dialog, and a double-click asks the view for the section's default
 * action.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SectionTitleBehavior : BehaviorBase
	{
		#region Private Members
		private enum Action
		{
			None,
			Expand,
			DataSource,
			Select
		}

		private readonly SectionTitleSurface _titleSurfaceItem;
		/// <summary>
		/// Written on every mouse-down and read on the next mouse-up. It is not cleared after
		/// mouse-up runs.
		/// </summary>
		private Action _action;
		#endregion

		#region Constructors
		public SectionTitleBehavior(SectionTitleSurface titleSurface)
			: base(titleSurface.Behavior)
		{
			_action = Action.None;
			_titleSurfaceItem = titleSurface;
		}
		#endregion

		#region BehaviorBase's methods overrides
		public override void OnMouseDown(Glyph glyph, BehaviorMouseEventArgs e)
		{
			base.OnMouseDown(glyph, e);
			if (e.Handled)
			{
				return;
			}
			_action = PerformHitTest(e.Location);
			if (_action != Action.None)
			{
				// Any active zone first makes the section the selection, unless it is already
				// selected or the surface is disabled. The expand and data source actions still
				// run on mouse-up even when disabled.
				if (!SelectionService.GetComponentSelected(ThisSection) && !_titleSurfaceItem.IsDisabled)
				{
					//Activate section
					SelectionService.SetSelectedComponents(new[] { ThisSection });
				}
				e.Handled = true;
			}
		}

		public override void OnMouseUp(Glyph glyph, BehaviorMouseEventArgs e)
		{
			base.OnMouseUp(glyph, e);
			if (e.Handled)
			{
				return;
			}
			// Select and None need no mouse-up work, because selection already happened on
			// mouse-down.
			switch (_action)
			{
				case Action.Expand:
					PerformExpandSection();
					break;
				case Action.DataSource:
					PerformDataSourceAction();
					break;
			}
		}
		public override void OnDoubleClick(Glyph glyph, BehaviorEventArgs e)
		{

			if (e.Handled)
			{
				return;
			}
			// An exception from the default action is swallowed before Handled is set, so the
			// event then stays unhandled.
			try
			{
				//on double click should show rdl detail or header code
				if (!_titleSurfaceItem.IsDisabled)
				{
					_titleSurfaceItem.DesignSurfaceView.DoDefaultAction(ThisSection);
				}
				// Marked handled even when the surface is disabled and nothing was done.
				e.Handled = true;
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region private methods
		private void PerformExpandSection()
		{
			// ReSharper disable once PossibleNullReferenceException
			_titleSurfaceItem.Expanded = !_titleSurfaceItem.Expanded;
		}

		/// <summary>
		/// Nothing happens without an IUIService. The designer service can veto through the ref
		/// flag before any dialog opens. Credentials come from the Designer when the service is
		/// one; otherwise they come from a DIContainer on the host, which is created and registered
		/// on first use.
		/// </summary>
		private void PerformDataSourceAction()
		{
			bool cancel = false;
			var e = new DataSourceIconClickEventArgs();
			var ui = DesignerHost.GetService(typeof(IUIService)) as IUIService;
			if (ui == null)
			{
				return;
			}
			var designerService = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (designerService != null)
			{
				designerService.OnDataSourceIconClick(ref cancel);
			}
			if (!cancel)
			{
				//display dialog
				var designer = designerService as Designer;
				CredentialsService credentialsService;
				if(designer == null)
				{
					//dia side: top left ds icon
					var _diContainer = DesignerHost.GetService(typeof(IDIContainer)) as DIContainer;
					if(_diContainer == null)
					{
						_diContainer = new DIContainer();
						DesignerHost.AddService(typeof(IDIContainer), _diContainer);
					}
					credentialsService = _diContainer.GetRequiredService<CredentialsService>();
				} else
				{
					credentialsService = designer.GetCredentialsService();
				}
				// The third argument is true exactly when no designer service was found.
				var dialog = new DatasourceDialog(Report, ui, designerService == null, credentialsService);
				dialog.Text = CommonResources.REPORTDATASOURCETITLE;
				dialog.DataSource = Report.DataSource;
				var res = ui.ShowDialog(dialog);
				if (res == DialogResult.OK)
				{
					// DataMember is cleared before DataSource is assigned. Both go through
					// property descriptors, so the design host's component change notifications
					// see the edits.
					var dm = TypeDescriptor.GetProperties(Report)["DataMember"];
					if (dm != null)
					{
						dm.SetValue(Report, null);
					}
					var ds = TypeDescriptor.GetProperties(Report)["DataSource"];
					if (ds != null)
					{
						ds.SetValue(Report, dialog.DataSource);
					}
				}
				// The designer service is told the dialog result whether or not the user pressed
				// OK.
				if (designerService != null)
				{
					designerService.OnDataSourceIconClicked(res);
				}
			}
		}


		private SectionReportModel.Section ThisSection
		{
			get { return _titleSurfaceItem.Section; }
		}
		private ISelectionService SelectionService
		{
			get
			{
				return (ISelectionService)DesignerHost.GetService(typeof(ISelectionService));
			}
		}
		private IDesignerHost DesignerHost
		{
			get
			{
				return _titleSurfaceItem.DesignerHost;
			}
		}
		private SectionReport Report
		{
			get { return _titleSurfaceItem.Report; }
		}
		/// <summary>
		/// The expand box takes priority over the icon, and the icon over the rest of the title.
		/// The location is treated as local, so Bounds is moved to the origin first: Bounds
		/// (0,100,300,20) becomes (0,0,300,20), making (150,10) Select and (150,25) None.
		/// </summary>
		private Action PerformHitTest(Point location)
		{
			if (_titleSurfaceItem.HitTestExpand(location))
			{
				return Action.Expand;
			}
			if (_titleSurfaceItem.HitTestDataSourceIcon(location))
			{
				return Action.DataSource;
			}
			Point pos = Point.Empty;
			Rectangle rect = _titleSurfaceItem.Bounds;
			rect = new Rectangle(pos, rect.Size);
			return rect.Contains(location) ? Action.Select : Action.None;
		}
		#endregion
	}
}
