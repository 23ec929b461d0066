/*
 * Hosts the designer toolbox beside three side panels (report explorer, group editor, layers list)
 * and a preview button, and reports the width it needs through MaximizedAction. Each Activate
 * method closes any open panel, leaves the maximized state, then calls its Enable method. The
 * Enable method shows the panel, switches the ribbon title label and menu mode, and raises
 * MaximizedAction with either LeftPanelWidth or MinimizedWidth. IsMaximized only takes effect
 * while no panel is open. The panel resize handlers keep LeftPanelWidth in step with the open
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Panels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using PanelPopup = GrapeCity.ActiveReports.Viewer.Win.Popup;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// Toolbox to edit flat report.
	/// </summary>
	internal partial class FlatToolBox : UserControl
	{
		/// <summary>
		/// Returns the service for this toolbox.
		/// </summary>
		internal IToolboxService ToolboxService
		{
			get { return toolbox; }
		}

		/// <summary>
		/// Gets or sets value indicating whether toolbox is maximized.
		/// </summary>
		internal bool IsMaximized
		{
			get { return _isMaximized; }
			set
			{
				// While any side panel is open, the assigned value is dropped and the open panels
				// are closed instead. Closing them raises MaximizedAction with the minimized
				// width, and the ribbon leaves menu mode.
				if (IsReportExplorerActive || IsGroupEditorActive || IsLayersListActive)
				{
					DisablePanels();
					if (RibbonTitle != null)
						RibbonTitle.SetMenuMode(false);
					return;
				}

				_isMaximized = value;
				if (_ribbonTitle != null)
					_ribbonTitle.MenuLabelText = AdvancedResources.Toolbox;
				toolbox.Maximized = value;
				MaximizeButtons(value);
				// _maximizedWidth and MinimizedWidth were already DPI-scaled by the constructor.
				mainPanel.Width = value ? _maximizedWidth : MinimizedWidth;
				if (RibbonTitle != null)
					RibbonTitle.SetMenuMode(value);
				// The first argument is false because no side panel can be open on this path.
				if (MaximizedAction != null)
					MaximizedAction(false, _isMaximized ? _maximizedWidth : MinimizedWidth);
			}
		}

		/// <summary>
		/// Gets or sets report designer.
		/// </summary>
		internal FlatDesigner ReportDesigner
		{
			set
			{
				_reportDesigner = value;
				if (_reportDesigner == null)
					return;
				// The designer is handed to the three panel editors before its own Toolbox is set,
				// and LayoutChanged is subscribed so a brush selection can clear the active tool
				// buttons.
				flatLayerList.ReportDesigner = _reportDesigner;
				reportExplorer.ReportDesigner = _reportDesigner;
				groupEditor.ReportDesigner = _reportDesigner;
				_reportDesigner.Toolbox = toolbox;
				_reportDesigner.LayoutChanged += OnDesignerLayoutChanged;
				var _ = ReportDesigner.Report.Site;

				// Hides the group editor and layers buttons when the designer is editing a
				// dashboard.
				SetToolPanel(ReportDesigner.ReportType);
			}
			get { return _reportDesigner; }
		}

		/// <summary>
		/// Gets or sets ribbon title.
		/// </summary>
		internal FlatRibbonTitle RibbonTitle
		{
			get { return _ribbonTitle; }
			set
			{
				_ribbonTitle = value;
				// The handler reads the RibbonTitle property when the event fires, and it passes
				// the base panel width scaled to the current DPI.
				if (_ribbonTitle != null)
					basePanel.SizeChanged += (a, b) => RibbonTitle.SetMenuWidth(basePanel.Width.ScaleToCurrentDpiX());
			}
		}

		#region Constructors
		/// <summary>
		/// Initializes new instance of the FlatToolBox class.
		/// </summary>
		public FlatToolBox()
		{
			// These unscaled defaults are overwritten with DPI-scaled values by ScaleToCurrentDpi
			// below.
			_leftPanelWidth = LeftPanelDefaultWidth;
			_minimizedWidth = MinimizedDefaultWidth;
			_maximizedWidth = MaximizedDefaultWidth;

			hoverButtons = new List<HoverButton>();
			_toolBtns = new List<ToolButton>();
			InitializeComponent();
			// Runs after InitializeComponent because it rescales the panel widths and button
			// metrics that InitializeComponent creates.
			ScaleToCurrentDpi(
				previewBtn,
				reportExplorerBtn,
				groupEditorBtn,
				layersListBtn);
			MinimizedWidth = _minimizedWidth;
			LeftPanelWidth = _leftPanelWidth;
			// No panel is active yet, so this goes through the normal setter path, applies the
			// minimized layout and raises MaximizedAction if a handler is attached.
			IsMaximized = false;

			reportExplorerBtn.blockClick = true;
			previewBtn.blockClick = true;
			groupEditorBtn.blockClick = true;

			reportExplorerPanel.SizeChanged += OnReportExplorerSizeChanged;
			groupEditorPanel.SizeChanged += OnGroupEditorSizeChanged;
			layersListPanel.SizeChanged += OnLayersListSizeChanged;

			// Must follow InitializeComponent, because FillButtonsList collects the HoverButtons
			// from the finished control tree.
			InitToolBtns();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Hides the panels and clears their flags directly, without the Enable methods. No ribbon
		/// update and no MaximizedAction occur, so callers follow it with an Enable call.
		/// </summary>
		private void HideAllPanels()
		{
			if (IsReportExplorerActive || IsGroupEditorActive || IsLayersListActive)
			{
				groupEditorPanel.Visible = false;
				reportExplorerPanel.Visible = false;
				layersListPanel.Visible = false;
				IsReportExplorerActive = false;
				IsGroupEditorActive = false;
				IsLayersListActive = false;
			}
		}

		/// <summary>
		/// Goes through the Enable methods, so each panel it closes also resets the ribbon label
		/// and raises MaximizedAction.
		/// </summary>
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
		/// Depth-first walk that adds every child but only descends into controls whose exact type
		/// is Panel. Subclasses of Panel and other containers are listed, but their children are
		/// not.
		/// </summary>
		private void GetAllControl(Control control, List<Control> list)
		{
			foreach (Control item in control.Controls)
			{
				list.Add(item);

				if (item.GetType() != typeof(Panel))
					continue;
				GetAllControl(item, list);
			}
		}

		/// <summary>
		/// Appends to hoverButtons without clearing it, so repeated calls would add duplicates. It
		/// is called once from InitToolBtns.
		/// </summary>
		private void FillButtonsList()
		{
			List<Control> list = new List<Control>();
			GetAllControl(this, list);
			foreach (var control in list)
			{
				if (control is HoverButton)
					hoverButtons.Add(control as HoverButton);
			}
		}

		private void MaximizeButtons(bool maximized)
		{
			foreach (HoverButton hBtn in hoverButtons)
				hBtn.IsTextShown = maximized;
		}

		/// <summary>
		/// Sets panels visibility for the current designer report type.
		/// </summary>
		public void SetToolPanel(DesignerReportType reportType)
		{
			if (reportType == DesignerReportType.Dashboard)
			{
				// The setter runs for its side effect: with a panel active, it closes the open
				// panels and does not maximize.
				if (groupEditorPanel.Visible || flatLayerList.Visible)
					IsMaximized = false;
			}

			groupEditorBtn.Visible = reportType != DesignerReportType.Dashboard;
			layersListBtn.Visible = reportType != DesignerReportType.Dashboard;
			// Re-applies the stored maximized state to the toolbox after the button changes.
			toolbox.Maximized = _isMaximized;
		}

		private void PreviewBtn_Click(object sender, EventArgs e)
		{
			if (PreviewAction != null)
				PreviewAction();
		}

		private void reportExplorerBtn_Click(object sender, EventArgs e)
		{
			ActivateReportExplorer(!IsReportExplorerActive);
		}

		/// <summary>
		/// Clicks pass the negation of the current flag, so the button toggles. HideAllPanels
		/// clears the flags first, which lets the IsMaximized setter that follows take its normal
		/// minimizing path.
		/// </summary>
		internal void ActivateReportExplorer(bool activate)
		{
			if (activate)
				HideAllPanels();

			if (IsMaximized)
				IsMaximized = false;

			EnableReportExplorer(activate);
		}

		private void EnableReportExplorer(bool enable)
		{
			if (RibbonTitle != null)
				RibbonTitle.SetMenuMode(enable);
			reportExplorerPanel.Visible = enable;
			IsReportExplorerActive = enable;
			if (_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = enable ? AdvancedResources.ReportExplorer : AdvancedResources.Toolbox;
			if (MaximizedAction != null)
				MaximizedAction(IsReportExplorerActive, IsReportExplorerActive ? LeftPanelWidth : MinimizedWidth);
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

		private void EnableGroupEditor(bool enable)
		{
			if (RibbonTitle != null)
				RibbonTitle.SetMenuMode(enable);
			groupEditorPanel.Visible = enable;
			IsGroupEditorActive = enable;
			if (_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = enable ? AdvancedResources.GroupEditor : AdvancedResources.Toolbox;
			if (MaximizedAction != null)
				MaximizedAction(IsGroupEditorActive, IsGroupEditorActive ? LeftPanelWidth : MinimizedWidth);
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

		private void EnableLayersList(bool enable)
		{
			if (RibbonTitle != null)
				RibbonTitle.SetMenuMode(enable);
			layersListPanel.Visible = enable;
			IsLayersListActive = enable;
			if (_ribbonTitle != null)
				_ribbonTitle.MenuLabelText = enable ? AdvancedResources.LayersList : AdvancedResources.Toolbox;
			if (MaximizedAction != null)
				MaximizedAction(IsLayersListActive, IsLayersListActive ? LeftPanelWidth : MinimizedWidth);
		}

		private void OnReportExplorerSizeChanged(object sender, EventArgs e)
		{
			// A zero width is ignored, so LeftPanelWidth keeps its last value.
			if (reportExplorerPanel.Width == 0)
				return;

			// Example: a 200-pixel panel with MinimizedWidth 40 gives 240. A 3-pixel panel is
			// clamped to 5, and MinimizedWidth is not added in that case.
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

		private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			// Only BrushSelected matters here; it deactivates every active tool button in
			// _toolBtns.
			if (e.Type == LayoutChangedType.BrushSelected)
				AllToolBtnsReset();
		}

		private void AllToolBtnsReset()
		{
			foreach (ToolButton toolBtn in _toolBtns)
			{
				if (!toolBtn.Active)
					continue;
				toolBtn.Active = false;
			}
		}

		private void InitToolBtns()
		{
			toolTip.SetToolTip(previewBtn, AdvancedResources.Preview);
			toolTip.SetToolTip(reportExplorerBtn, AdvancedResources.ReportExplorer);
			toolTip.SetToolTip(groupEditorBtn, AdvancedResources.GroupEditor);
			toolTip.SetToolTip(layersListBtn, AdvancedResources.LayersEditor);

			FillButtonsList();
		}

		private void ScaleToCurrentDpi(params ToolHoverButton[] buttons)
		{
			// The three width fields are computed from the default constants. The panel widths and
			// button offsets, positions and sizes are scaled from their current designer values.
			_leftPanelWidth = LeftPanelDefaultWidth.ScaleToCurrentDpiX();
			_minimizedWidth = MinimizedDefaultWidth.ScaleToCurrentDpiX();
			_maximizedWidth = MaximizedDefaultWidth.ScaleToCurrentDpiX();

			layersListPanel.Width = layersListPanel.Width.ScaleToCurrentDpiX();
			groupEditorPanel.Width = groupEditorPanel.Width.ScaleToCurrentDpiX();
			reportExplorerPanel.Width = reportExplorerPanel.Width.ScaleToCurrentDpiX();

			foreach (var button in buttons)
			{
				button.HorizontalTextOffset = button.HorizontalTextOffset.ScaleToCurrentDpiX();
				button.ImagePosition = button.ImagePosition.ScaleToCurrentDpi();
				button.ImageSize = button.ImageSize.ScaleToCurrentDpi();
			}
		}
		#endregion

		#region Events
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
