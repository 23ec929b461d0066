/*
 * Hosts a designer side bar with a toolbox that can be expanded or collapsed, and three side
 * panels: report explorer, group editor and layers list. At most one panel is shown at a time.
 * Opening a panel first collapses the toolbox and hides the others. Layout changes are reported
 * through MaximizedAction as a flag and a width. The ribbon title's menu label and mode follow
 * whichever view is active. Assigning ReportDesigner shares the designer with the child panels and
 * the toolbox, and hides the group and layer buttons for section reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Events;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class FlatToolBox : UserControl
	{
		internal IToolboxService ToolboxService => toolbox;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool IsMaximized
		{
			get { return _isMaximized; }
			// While any side panel is open, setting this closes that panel and returns without
			// changing the stored value. So setting it to false while a panel is open works as a
			// close command, not as a resize.
			set
			{
				if (IsReportExplorerActive || IsGroupEditorActive || IsLayersListActive)
				{
					DisablePanels();
					RibbonTitle?.SetMenuMode(false);
					return;
				}

				_isMaximized = value;

				if(_ribbonTitle != null)
					_ribbonTitle.MenuLabelText = AdvancedResources.Toolbox;
				toolbox.Maximized = value;
				MaximizeButtons(value);
				mainPanel.Width = value ? _maximizedWidth : MinimizedWidth;
				RibbonTitle?.SetMenuMode(value);
				// The first argument is always false here, unlike the panel methods, so the
				// receiver can tell a toolbox resize apart from a panel opening.
				MaximizedAction?.Invoke(false, _isMaximized ? _maximizedWidth : MinimizedWidth);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal FlatDesigner ReportDesigner
		{
			get { return _reportDesigner; }
			// A null value is stored but wires nothing. A non-null value subscribes to
			// LayoutChanged on each assignment.
			set
			{
				_reportDesigner = value;
				if(_reportDesigner == null)
					return;

				flatLayerList.ReportDesigner = _reportDesigner;
				reportExplorer.ReportDesigner = _reportDesigner;
				groupEditor.ReportDesigner = _reportDesigner;
				_reportDesigner.Toolbox = toolbox;
				_reportDesigner.LayoutChanged += OnDesignerLayoutChanged;
				var _ = ((IComponent)ReportDesigner.Report).Site;
				SetToolPanel(ReportDesigner.ReportType);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal FlatRibbonTitle RibbonTitle
		{
			get { return _ribbonTitle; }
			// The size handler reads RibbonTitle when it runs, not when it was attached, so it
			// follows a later replacement of the title.
			set
			{
				_ribbonTitle = value;
				if (_ribbonTitle != null)
				{
					basePanel.SizeChanged += (sender, e) =>
					{
						RibbonTitle.SetMenuWidth(DpiScaler.ScaleToCurrentDpiX(basePanel.Width));
					};
				}
			}
		}

		public FlatToolBox()
		{
			// The fields get their default widths before InitializeComponent. ScaleToCurrentDpi
			// then replaces them with DPI-scaled values, and only after that are the width
			// properties and the collapsed layout applied.
			_leftPanelWidth = LeftPanelDefaultWidth;
			_minimizedWidth = MinimizedDefaultWidth;
			_maximizedWidth = MaximizedDefaultWidth;
			hoverButtons = new List<HoverButton>();
			_toolBtns = new List<ToolButton>();
			InitializeComponent();
			ScaleToCurrentDpi(previewBtn, reportExplorerBtn, groupEditorBtn, layersListBtn);
			MinimizedWidth = _minimizedWidth;
			LeftPanelWidth = _leftPanelWidth;
			IsMaximized = false;
			reportExplorerBtn.blockClick = true;
			previewBtn.blockClick = true;
			groupEditorBtn.blockClick = true;

			reportExplorerPanel.SizeChanged += OnReportExplorerSizeChanged;
			groupEditorPanel.SizeChanged += OnGroupEditorSizeChanged;
			layersListPanel.SizeChanged += OnLayersListSizeChanged;
			InitToolBtns();
		}

		/// <summary>
		/// Clears the panels directly, without going through Enable*(false). So, unlike
		/// DisablePanels, it raises no MaximizedAction and does not touch the ribbon title; the
		/// Enable call that follows updates those.
		/// </summary>
		private void HideAllPanels()
		{
			if (!(IsReportExplorerActive || IsGroupEditorActive || IsLayersListActive)) return;
			groupEditorPanel.Visible = reportExplorerPanel.Visible = layersListPanel.Visible = false;
			IsReportExplorerActive = IsGroupEditorActive = IsLayersListActive = false;
		}

		private void DisablePanels()
		{
			if (IsReportExplorerActive)
				EnableReportExplorer(false);
			if (IsGroupEditorActive)
				EnableGroupEditor(false);
			if (IsLayersListActive)
				EnableLayersList(false);
		}

		/// <summary>
		/// Walks depth-first and adds every child, containers included. It descends only into
		/// controls whose exact type is Panel, so controls inside Panel subclasses or other
		/// containers are not collected.
		/// </summary>
		private void GetAllControl(Control ctrl, List<Control> list)
		{
			foreach (Control control in ctrl.Controls)
			{
				list.Add(control);
				if (control.GetType() == typeof(Panel))
					GetAllControl(control, list);
			}
		}

		 private void FillButtonsList()
		{
			var list = new List<Control>();
			GetAllControl(this, list);
			foreach (var control in list)
			{
				if (control is HoverButton hoverButton)
					hoverButtons.Add(hoverButton);
			}
		}

		private void MaximizeButtons(bool state)
		{
			foreach (var hoverButton in hoverButtons)
				hoverButton.IsTextShown = state;
		}

		/// <summary>
		/// For section reports, turning off maximize closes the group editor or layer list if
		/// either is visible, through the IsMaximized setter. It also hides their buttons, because
		/// those panels do not apply to that report type.
		/// </summary>
		public void SetToolPanel(DesignerReportType reportType)
		{
			if (reportType == DesignerReportType.Section)
			{
				if (groupEditorPanel.Visible || flatLayerList.Visible) IsMaximized = false;
			}

			groupEditorBtn.Visible = reportType != DesignerReportType.Section;
			layersListBtn.Visible = reportType != DesignerReportType.Section;
			toolbox.Maximized = _isMaximized;
		}

		private void PreviewBtn_Click(object sender, EventArgs e)
		{
			PreviewAction?.Invoke();
		}

		private void reportExplorerBtn_Click(object sender, EventArgs e)
		{
			ActivateReportExplorer(!IsReportExplorerActive);
		}

		/// <summary>
		/// Passing false skips HideAllPanels and only closes this panel through
		/// EnableReportExplorer. The toolbox is collapsed first either way, so a panel never opens
		/// beside an expanded toolbox.
		/// </summary>
		internal void ActivateReportExplorer(bool activate)
		{
			if (activate)
				HideAllPanels();
			if (IsMaximized)
				IsMaximized = false;
			EnableReportExplorer(activate);
		}

		/// <summary>
		/// Reports the panel state and width through MaximizedAction. Example: opening passes
		/// (true, LeftPanelWidth), and closing passes (false, MinimizedWidth).
		/// </summary>
		private void EnableReportExplorer(bool active)
		{
			RibbonTitle?.SetMenuMode(active);

			reportExplorerPanel.Visible = active;
			IsReportExplorerActive = active;
			if (_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = active ? AdvancedResources.ReportExplorer : AdvancedResources.Toolbox;
			MaximizedAction?.Invoke(IsReportExplorerActive, IsReportExplorerActive ? LeftPanelWidth : MinimizedWidth);
		}

		private void groupEditorBtn_Click(object sender, EventArgs e)
		{
			ActivateGroupEditor(!IsGroupEditorActive);
		}

		internal void ActivateGroupEditor(bool activate)
		{
			if (activate)
				HideAllPanels();
			if (IsMaximized)
				IsMaximized = false;
			EnableGroupEditor(activate);
		}

		private void EnableGroupEditor(bool active)
		{
			RibbonTitle?.SetMenuMode(active);

			groupEditorPanel.Visible = active;
			IsGroupEditorActive = active;
			if(_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = active ? AdvancedResources.GroupEditor : AdvancedResources.Toolbox;
			MaximizedAction?.Invoke(IsGroupEditorActive, IsGroupEditorActive ? LeftPanelWidth : MinimizedWidth);
		}

		private void layersListBtn_Click(object sender, EventArgs e)
		{
			ActivateLayersList(!IsLayersListActive);
		}

		internal void ActivateLayersList(bool activate)
		{
			if (activate)
				HideAllPanels();
			if (IsMaximized)
				IsMaximized = false;
			EnableLayersList(activate);
		}

		private void EnableLayersList(bool active)
		{
			RibbonTitle?.SetMenuMode(active);

			layersListPanel.Visible = active;
			IsLayersListActive = active;
			if (_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = active ? AdvancedResources.LayersList : AdvancedResources.Toolbox;
			MaximizedAction?.Invoke(IsLayersListActive, IsLayersListActive ? LeftPanelWidth : MinimizedWidth);
		}

		/// <summary>
		/// A zero width is ignored, so LeftPanelWidth keeps its last value. Otherwise the minimized
		/// strip is added. Example: with a panel 200 wide and MinimizedWidth 40, LeftPanelWidth
		/// becomes 240. With a panel 3 wide, it is set to 5 flat.
		/// </summary>
		private void OnReportExplorerSizeChanged(object sender, EventArgs e)
		{
			if (reportExplorerPanel.Width == 0)
				return;
			LeftPanelWidth = reportExplorerPanel.Width < 5 ? 5 : reportExplorerPanel.Width + MinimizedWidth;
		}

		private void OnGroupEditorSizeChanged(object sender, EventArgs e)
		{
			if (groupEditorPanel.Width == 0)
				return;
			LeftPanelWidth = groupEditorPanel.Width < 5 ? 5 : groupEditorPanel.Width + MinimizedWidth;
		}

		private void OnLayersListSizeChanged(object sender, EventArgs e)
		{
			if (layersListPanel.Width == 0)
				return;
			LeftPanelWidth = layersListPanel.Width < 5 ? 5 : layersListPanel.Width + MinimizedWidth;
		}
		/// <summary>
		/// When the report is replaced, every tool button is turned off so no tool selection
		/// carries over to the new report.
		/// </summary>
		private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			if (e.Type == LayoutChangedArgs.ChangeType.ReportChanged)
				AllToolBtnsReset();

		}
		private void AllToolBtnsReset()
		{
			foreach (ToolButton btn in _toolBtns)
				if (btn.Active)
					btn.Active = false;

		}



		private void InitToolBtns()
		{
			toolTip.SetToolTip(previewBtn, AdvancedResources.Preview);
			toolTip.SetToolTip(reportExplorerBtn, AdvancedResources.ReportExplorer);
			toolTip.SetToolTip(groupEditorBtn, AdvancedResources.GroupEditor);
			toolTip.SetToolTip(layersListBtn, AdvancedResources.LayersEditor);
			FillButtonsList();
		}

		/// <summary>
		/// The three width fields are always scaled from the constant defaults, but the panel
		/// widths and button metrics are scaled from their current values. Running this a second
		/// time would therefore scale those twice.
		/// </summary>
		private void ScaleToCurrentDpi(params ToolHoverButton[] controls)
		{
			_leftPanelWidth = DpiScaler.ScaleToCurrentDpiX(LeftPanelDefaultWidth);
			_minimizedWidth = DpiScaler.ScaleToCurrentDpiX(MinimizedDefaultWidth);
			_maximizedWidth = DpiScaler.ScaleToCurrentDpiX(MaximizedDefaultWidth);
			layersListPanel.Width = DpiScaler.ScaleToCurrentDpiX(layersListPanel.Width);
			groupEditorPanel.Width = DpiScaler.ScaleToCurrentDpiX(groupEditorPanel.Width);
			reportExplorerPanel.Width = DpiScaler.ScaleToCurrentDpiX(reportExplorerPanel.Width);

			foreach (var ctrl in controls)
			{
				ctrl.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(ctrl.HorizontalTextOffset);
				ctrl.ImagePosition = DpiScaler.ScaleToCurrentDpi(ctrl.ImagePosition);
				ctrl.ImageSize = DpiScaler.ScaleToCurrentDpi(ctrl.ImageSize);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}
