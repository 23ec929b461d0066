/*
 * Builds the toolbar strip shown above a report designer and turns its clicks into DesignerAction
 * commands. Tab buttons set the tab controller directly. Grid, snap, dimension-line, mouse-mode
 * and zoom controls go through ExecuteAction, which uses the IReportDesignerHost service from the
 * designer host if there is one, and otherwise the command processor of the object passed to the
 * constructor. After an action, the matching Update method asks the same route for the checked
 * state or value and sets the button checks from that answer. The constructor runs
 * InitializeComponent, the image list, the check and visibility updates and then DPI scaling, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Toolbar strip above the report designer: tab switching, grid mode, snapping, dimension
	/// lines, mouse mode and zoom. Scales itself for high DPI and recolours invertible icons when
	/// ColorsChanged fires.
	/// </summary>
	internal class CustomLayoutContainer : UserControl, IObservableColorableControl, IIconicControl
	{
		/// <summary>
		/// Source of both lazily found services: the Designer, which supplies the ToolPanel flags,
		/// and IReportDesignerHost, which runs the actions.
		/// </summary>
		private readonly IDesignerHost _designerHost;
		private readonly DesignerTabController _designerTabController;
		/// <summary>
		/// Used only when it is a ReportDesigner. Any other object, or the null from the
		/// two-argument constructor, leaves CommandProcessor null.
		/// </summary>
		private readonly object _reportDesigner;
		/// <summary>
		/// Cached only once a lookup succeeds. While the service is missing, the ?? in Designer
		/// repeats the lookup on every read.
		/// </summary>
		private Designer _designer;
		private IReportDesignerHost _reportDesignerImpl;
		/// <summary>
		/// Stays null until ButtonsInfo is first read.
		/// </summary>
		private ButtonInfo[] _buttonsInfo;
		/// <summary>
		/// Size.Empty means the base image size has not been captured yet.
		/// </summary>
		private Size _defaultImageSize = Size.Empty;

		private System.ComponentModel.IContainer components;
		private Panel _scriptPreviewSeparationPanel;
		private Panel _designerScriptSeparationPanel;
		private FlatButton _previewButton;
		private FlatButton _showDimensionLinesButton;
		private FlatButton _emptyButton;
		private FlatButton _linesButton;
		private FlatButton _dotsButton;
		private FlatButton _snapToGridButton;
		private FlatButton _snapToLinesButton;
		private ZoomSlider _zoomSlider;
		private ToolTip _toolTip;
		private FlatButton _panModeButton;
		private FlatButton _selectModeButton;
		private ImageList _imageList;
		private FlatButton _codeButton;
		private FlatButton _designerButton;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel _gridModeButtonsGroup;
		private TableLayoutPanel _mouseModeButtonGroup;
		private TableLayoutPanel _snapModeButtonsGroup;

		/// <summary>
		/// Passes no report designer, so actions can only run through the IReportDesignerHost
		/// service; without it they are dropped.
		/// </summary>
		public CustomLayoutContainer(DesignerTabController tabController, IDesignerHost designerHost)
			: this(tabController, designerHost, null)
		{
		}

		public CustomLayoutContainer(DesignerTabController tabController, IDesignerHost designerHost, object reportDesigner)
		{
			_designerHost = designerHost;
			_designerTabController = tabController;
			_reportDesigner = reportDesigner;

			// Selecting the first panel must happen before InitializeComponent, so that
			// UpdateReportTabButtonsStates below reads a valid tab. With no panels the index is
			// left as it is.
			if (_designerTabController.Panels.Count > 0)
			{
				_designerTabController.SelectedIndex = 0;
			}

			InitializeComponent();
			// Set after InitializeComponent, so it replaces any font the resources applied.
			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			InitializeImageList();

			// This handler is combined with whatever ColorsChanged already holds. If ColorsChanged
			// is later assigned with = instead of +=, this handler is lost and icons are no longer
			// recoloured.
			ColorsChanged += () =>
			{
				UpdateIcons();
				Refresh();
			};

			// Tab checks can only be read here because the buttons exist only after
			// InitializeComponent.
			UpdateReportTabButtonsStates();
			UpdateControlsVisibility();

			// Designer is resolved lazily from the host and may be null; without it the tool panel
			// flags are never read and every control stays visible.
			if (Designer != null)
				Designer.ToolPanelChanged += DesignerOnToolPanelChanged;

			// Scaling runs last, so ScaleImages finds _defaultImageSize already captured by
			// InitializeImageList and does not return early.
			ScaleToHighDpi();
		}

		/// <summary>
		/// Child scaling is turned off because ScaleToHighDpi resizes the columns, buttons and
		/// images by hand; leaving it on would scale them twice.
		/// </summary>
		protected override bool ScaleChildren => false;

		private void ScaleToHighDpi()
		{
			// The row height gets one extra pixel before scaling, so at 150% a 24 px row becomes
			// ScaleToCurrentDpiY(25), not 36.
			// Under Mono the table takes no row and column styles from its resources (its LayoutSettings cannot be set).
			if (tableLayoutPanel1.RowStyles.Count > 0)
				tableLayoutPanel1.RowStyles[0].Height = DpiScaler.ScaleToCurrentDpiY((int)tableLayoutPanel1.RowStyles[0].Height + 1);

			// Only absolute-width columns are scaled; percent and autosize columns follow from
			// their contents.
			foreach (var style in tableLayoutPanel1.ColumnStyles.Cast<ColumnStyle>())
			{
				if (style.SizeType == SizeType.Absolute)
					style.Width = DpiScaler.ScaleToCurrentDpiX((int)style.Width);
			}

			// Each of the eleven listed buttons is resized by the current factor. The zoom slider,
			// the separator panels and the group panels keep their designer size in this method.
			foreach (var control in new ButtonBase[] { _designerButton, _codeButton, _previewButton, _showDimensionLinesButton, _emptyButton, _dotsButton, _linesButton, _snapToLinesButton, _snapToGridButton, _selectModeButton, _panModeButton })
				control.Size = DpiScaler.ScaleToCurrentDpi(control.Size);

			// Scales the icons by the same factor, always from the base size, so calling this
			// twice gives the same result and does not scale twice.
			ScaleImages(DpiScaler.ScalingFactor);
		}

		private void ScaleImages(SizeF factor)
		{
			// Without a captured base size there is nothing to scale from, so the list is left
			// untouched.
			if (_imageList == null || _defaultImageSize == Size.Empty)
				return;

			// Changing ImageSize empties the image list, so the bitmaps are added again when the
			// list is left empty.
			_imageList.ImageSize = DpiScaler.Scale(_defaultImageSize, factor);
			if (_imageList.Images.Count == 0)
			{
				InitializeImageList();
			}
		}

		/// <summary>
		/// Built once on first use. The order fixes image indices in _imageList, since
		/// InitializeImageList assigns each button the index of its own bitmap.
		/// </summary>
		private IEnumerable<ButtonInfo> ButtonsInfo => _buttonsInfo ?? (_buttonsInfo = new[]
			{
				new ButtonInfo{Button = _previewButton, Bitmap = Images.CmdPreviewTab, Invertible = true},
				new ButtonInfo{Button = _codeButton, Bitmap = Images.CmdCodeTab, Invertible = true},
				new ButtonInfo{Button = _designerButton, Bitmap = Images.CmdDesignerTab, Invertible = true},
				new ButtonInfo{Button = _showDimensionLinesButton, Bitmap = DesignerResources.ShowDimensionLinesIcon_16px, Invertible = false},
				new ButtonInfo{Button = _emptyButton, Bitmap = DesignerResources.GridEmptyIcon_16px, Invertible = true},
				new ButtonInfo{Button = _linesButton, Bitmap = DesignerResources.GridLinesIcon_16px, Invertible = true},
				new ButtonInfo{Button = _dotsButton, Bitmap = DesignerResources.GridDotIcon_16px, Invertible = true},
				new ButtonInfo{Button = _snapToGridButton, Bitmap = DesignerResources.SnapToGrid_16px, Invertible = true},
				new ButtonInfo{Button = _snapToLinesButton, Bitmap = DesignerResources.SnapToLines_16px, Invertible = true},
				new ButtonInfo{Button = _panModeButton, Bitmap = Images.CmdMouseModePan, Invertible = false},
				new ButtonInfo{Button = _selectModeButton, Bitmap = Images.CmdMouseModeSelect, Invertible = false}
			});

		/// <summary>
		/// Pairs a button with its source bitmap. Invertible marks the icons that UpdateIcons
		/// recolours; the dimension-line, pan and select icons are not recoloured.
		/// </summary>
		private struct ButtonInfo
		{
			public ButtonBase Button;
			public Bitmap Bitmap;
			public bool Invertible;
		}

		private void InitializeImageList()
		{
			// The first size seen is kept as the unscaled base, so later ScaleImages calls always
			// scale from the designer size and never compound.
			if (_defaultImageSize == Size.Empty)
				_defaultImageSize = _imageList.ImageSize;

			// Clearing first keeps one image per button; without it repeated calls would append
			// duplicates and shift every ImageIndex.
			_imageList.Images.Clear();
			foreach (var info in ButtonsInfo)
			{
				_imageList.Images.Add(info.Bitmap);
				info.Button.ImageList = _imageList;
				// The index is the position just added, so it follows the order in ButtonsInfo:
				// preview gets 0, code 1, designer 2, and so on.
				info.Button.ImageIndex = _imageList.Images.Count - 1;
			}
		}

		/// <summary>
		/// Only the strip background is themed here. The buttons and the slider are themed one by
		/// one through GetChildControls.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
				{
					new ColorableElement{ControlType = ControlType.DesignerPanel, ElementType = ElementType.Background, ApplyColor = a => BackColor = a},
				};
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			// Union removes duplicates, so the slider appears once even if it were already among
			// the buttons.
			return ButtonsInfo.Select(a => a.Button).Cast<IColorableControl>().Union(new[] { _zoomSlider }).ToArray();
		}

		/// <summary>
		/// These three delegates are supplied from outside. ColorsChanged is raised by the theming
		/// code, and InvertIcon, if set, decides how invertible icons are recoloured.
		/// </summary>
		public Action<IColorableControl> ReApplyColors { get; set; }
		public Action ColorsChanged { get; set; }
		public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		private void UpdateIcons()
		{
			// With no inverter set, icons keep their original colours.
			if (InvertIcon == null)
				return;
			foreach (var info in ButtonsInfo)
			{
				if (!info.Invertible)
					continue;
				var button = info.Button;
				if (button == null)
					continue;
				if (!(button.Image is Bitmap bitmap))
					continue;
				// Recoloured against the current BackColor, so the background must already carry
				// the new theme colour when ColorsChanged fires.
				button.Image = InvertIcon(bitmap, BackColor);
			}
		}

		/// <summary>
		/// Runs again on every ToolPanelChanged. Because UpdateControlsVisibility only hides
		/// controls, this can never bring a control back.
		/// </summary>
		private void DesignerOnToolPanelChanged(object sender, EventArgs e)
		{
			UpdateControlsVisibility();
		}

		/// <summary>
		/// The service object must be of type Designer. Anything else gives null, and the lookup is
		/// tried again on the next read.
		/// </summary>
		private Designer Designer => _designer ?? (_designer = _designerHost.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as Designer);

		public bool DesignerTabButtonVisible
		{
			get => _designerButton.Visible;
			set
			{
				// The separator after the designer button is shown only if there is something to
				// its right.
				_designerScriptSeparationPanel.Visible = value && (ScriptTabButtonVisible || PreviewTabButtonVisible);
				_designerButton.Visible = value;
			}
		}

		public bool ScriptTabButtonVisible
		{
			get => _codeButton.Visible;
			set
			{
				// Returns early so an unchanged value does not suspend and resume layout.
				if (value == _codeButton.Visible) return;
				SuspendLayout();
				// This sets the same separator as DesignerTabButtonVisible but does not look at
				// the designer button, so whichever of the two setters runs last decides whether
				// the separator is shown.
				_designerScriptSeparationPanel.Visible = value;
				_codeButton.Visible = value;
				ResumeLayout(false);
			}
		}

		public bool PreviewTabButtonVisible
		{
			get => _previewButton.Visible;
			set
			{
				// The separator before the preview button follows only the preview button's
				// visibility.
				_scriptPreviewSeparationPanel.Visible = value;
				_previewButton.Visible = value;
			}
		}

		internal void UpdateZoomSliderValue(float zoom)
		{
			if (_zoomSlider == null)
				return;

			// Zoom is a factor, the slider works in percent: 1.25 becomes 125. The slider range
			// set in InitializeComponent is 50 to 400.
			int zoomPercent = (int)Math.Round(zoom * 100);

			// The percent is assigned without clamping. Setting Value can raise ValueChanged,
			// which sends a ZoomValue action back to the designer.
			_zoomSlider.Value = zoomPercent;
		}

		/// <summary>
		/// Reads the checked state of every button group again from the designer. The zoom slider
		/// is not updated here.
		/// </summary>
		internal void UpdateButtonStates()
		{
			UpdateDimensionLinesButtonsState();
			UpdateReportTabButtonsStates();
			UpdateGridModeButtonsState();
			UpdateSnapToGridButtonsStates();
			UpdateMouseModeButtonsStates();
		}

		/// <summary>
		/// The tab buttons are left out, so tabs can still be switched while the design tools are
		/// disabled.
		/// </summary>
		internal void SetEnabled(bool enabled)
		{
			_zoomSlider.Enabled = enabled;
			_gridModeButtonsGroup.Enabled = enabled;
			_showDimensionLinesButton.Enabled = enabled;
			_snapModeButtonsGroup.Enabled = enabled;
			_mouseModeButtonGroup.Enabled = enabled;
		}

		internal ZoomSlider ZoomSlider => _zoomSlider;

		private void UpdateControlsVisibility()
		{
			if (Designer == null)
				return;

			ToolPanelButton toolsVisibility = Designer.ToolPanel;

			// Flags only hide controls and never show them again, so a control once hidden by a
			// ToolPanelChanged stays hidden for the life of this strip.
			if ((toolsVisibility & ToolPanelButton.DimensionLines) == 0)
				_showDimensionLinesButton.Visible = false;

			if ((toolsVisibility & ToolPanelButton.GridMode) == 0)
				_gridModeButtonsGroup.Visible = false;

			if ((toolsVisibility & ToolPanelButton.SnapGrid) == 0)
				_snapToGridButton.Visible = false;

			if ((toolsVisibility & ToolPanelButton.SnapLines) == 0)
				_snapToLinesButton.Visible = false;

			if ((toolsVisibility & ToolPanelButton.MouseMode) == 0)
				_mouseModeButtonGroup.Visible = false;

			if ((toolsVisibility & ToolPanelButton.ZoomSlider) == 0)
				_zoomSlider.Visible = false;
		}

		private void ZoomSliderOnValueChanged(object sender, EventArgs e)
		{
			// Turns the slider percent back into a factor: 125 becomes 1.25, which
			// ZoomHelper.FloatToPercent then converts for the action.
			ExecuteAction(DesignerAction.ZoomValue, ZoomHelper.FloatToPercent(_zoomSlider.Value / 100f));
		}

		private void ShowDimensionLinesButtonOnClick(object sender, EventArgs e)
		{
			// No check refresh follows here; the dimension-lines check is updated only through
			// UpdateButtonStates.
			ExecuteAction(DesignerAction.ToggleDimensionLines, null);
		}

		private void SnapToGridButtonClick(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.ToggleSnapToGrid, null);
			// The state is read back after executing, so the check shows the designer's state and
			// not just the toggle the click made on the button.
			UpdateSnapToGridButtonsStates();
		}

		private void SnapToLinesButtonClick(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.ToggleSnapToLines, null);
			UpdateSnapToGridButtonsStates();
		}

		private void UpdateDimensionLinesButtonsState()
		{
			QueryActionChecked(_showDimensionLinesButton, DesignerAction.ToggleDimensionLines);
		}

		private void UpdateSnapToGridButtonsStates()
		{
			QueryActionChecked(_snapToGridButton, DesignerAction.ToggleSnapToGrid);
			QueryActionChecked(_snapToLinesButton, DesignerAction.ToggleSnapToLines);
		}

		private void DotsButtonClicked(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.GridMode, GridMode.Dots);
			// The mode is set first and the grid is turned on afterwards, so the grid appears
			// already in the chosen mode.
			ToggleViewGrid();
		}

		private void LinesButtonClicked(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.GridMode, GridMode.Lines);
			ToggleViewGrid();
		}

		private void EmptyButtonClicked(object sender, EventArgs e)
		{
			// Clicking "empty" while the grid is on turns it off. Otherwise nothing is executed
			// and only the button checks are refreshed, which undoes the toggle the click made on
			// the button itself.
			bool? show = QueryActionChecked(DesignerAction.ToggleViewGrid);
			if (show.HasValue && show.Value)
			{
				ExecuteAction(DesignerAction.ToggleViewGrid, null);
			}
			else
			{
				UpdateGridModeButtonsState();
			}
		}

		private void ToggleViewGrid()
		{
			// Choosing dots or lines also turns the grid on when it is off. A null answer means
			// unknown, and then nothing is toggled.
			var show = QueryActionChecked(DesignerAction.ToggleViewGrid);
			if (show.HasValue && !show.Value)
			{
				ExecuteAction(DesignerAction.ToggleViewGrid, null);
			}

			UpdateGridModeButtonsState();
		}

		private void UpdateGridModeButtonsState()
		{
			// If the state cannot be queried, the grid counts as hidden and the mode as dots.
			bool visible = false;
			GridMode mode = GridMode.Dots;

			var show = QueryActionChecked(DesignerAction.ToggleViewGrid);
			if (show.HasValue)
			{
				visible = show.Value;
			}

			var modeValue = QueryActionValue(DesignerAction.GridMode);
			if (modeValue != null)
			{
				mode = (GridMode)modeValue;
			}

			// Exactly one of empty, dots and lines ends up checked. A mode other than Dots or
			// Lines leaves the checks as they were.
			if (visible)
			{
				// For example, grid visible with mode Lines leaves only lines checked, while a
				// hidden grid leaves only empty checked, whatever the mode.
				switch (mode)
				{
					case GridMode.Dots:
						_emptyButton.Checked = false;
						_dotsButton.Checked = true;
						_linesButton.Checked = false;
						break;
					case GridMode.Lines:
						_emptyButton.Checked = false;
						_dotsButton.Checked = false;
						_linesButton.Checked = true;
						break;
				}
			}
			else
			{
				_emptyButton.Checked = true;
				_dotsButton.Checked = false;
				_linesButton.Checked = false;
			}
		}

		private void DesignerButtonClick(object sender, EventArgs e)
		{
			// Tab switches bypass ExecuteAction, so they work even when neither designer service
			// nor command processor is available.
			_designerTabController.SelectedDesignerTab = DesignerTab.Designer;
			// The checks are read back from the controller instead of taken from the click.
			UpdateReportTabButtonsStates();
		}

		private void CodeButtonClick(object sender, EventArgs e)
		{
			_designerTabController.SelectedDesignerTab = DesignerTab.Script;
			UpdateReportTabButtonsStates();
		}

		private void PreviewButtonClick(object sender, EventArgs e)
		{
			_designerTabController.SelectedDesignerTab = DesignerTab.Preview;
			UpdateReportTabButtonsStates();
		}

		private void UpdateReportTabButtonsStates()
		{
			// All three are compared with the same SelectedDesignerTab. A tab other than these
			// three leaves none of the buttons checked.
			_designerButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Designer;
			_codeButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Script;
			_previewButton.Checked = _designerTabController.SelectedDesignerTab == DesignerTab.Preview;
		}

		private void SelectModeButtonClick(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.MouseModeSelect, null);
			// The checks for both mouse-mode buttons are read back, so the other mode's button is
			// unchecked too.
			UpdateMouseModeButtonsStates();
		}

		private void PanModeButtonClick(object sender, EventArgs e)
		{
			ExecuteAction(DesignerAction.MouseModePan, null);
			UpdateMouseModeButtonsStates();
		}

		private void UpdateMouseModeButtonsStates()
		{
			QueryActionChecked(_selectModeButton, DesignerAction.MouseModeSelect);
			QueryActionChecked(_panModeButton, DesignerAction.MouseModePan);
		}

		#region Designer actions
		/// <summary>
		/// Cached once it is found. While _designerHost is null or the service is missing, the
		/// field stays null and the lookup repeats on every access.
		/// </summary>
		private IReportDesignerHost ReportDesignerImpl
		{
			get
			{
				if (_reportDesignerImpl == null)
				{
					if (_designerHost != null)
					{
						_reportDesignerImpl = _designerHost.GetService(typeof(IReportDesignerHost)) as IReportDesignerHost;
					}
				}

				return _reportDesignerImpl;
			}
		}

		private ICommandProcessor CommandProcessor
		{
			// Null unless the constructor received a ReportDesigner; ExecuteAction and the queries
			// then have no fallback.
			get { return (_reportDesigner as ArDesigner.ReportDesigner.ReportDesigner)?.CommandProcessor; }
		}

		/// <summary>
		/// The report designer host service takes priority. The command processor of the report
		/// designer passed to the constructor is used only when that service is missing; with
		/// neither, the action is dropped.
		/// </summary>
		private void ExecuteAction(DesignerAction action, object param)
		{
			if (ReportDesignerImpl != null)
			{
				ReportDesignerImpl.ExecuteAction(action, param);
				return;
			}

			var processor = CommandProcessor;
			// The parameter is wrapped in a one-element array, so a null param reaches the
			// processor as an array that holds null.
			processor?.ProcessMenuCommand(Designer.Map(action), new[] { param });
		}

		private bool? QueryActionChecked(DesignerAction action)
		{
			// The host's answer is returned unchanged, including null.
			if (ReportDesignerImpl != null)
				return ReportDesignerImpl.QueryActionChecked(action);

			var processor = CommandProcessor;
			// Only a boolean command state counts as checked or unchecked; any other value gives
			// null.
			var obj = processor?.GetCommandState(Designer.Map(action)).Value;

			return obj is bool ? (bool?)obj : null;
		}

		/// <summary>
		/// When the host service answers, the command processor is still consulted afterwards, and
		/// a boolean state from it overrides the checked value just set.
		/// </summary>
		private void QueryActionChecked(FlatButton button, DesignerAction action)
		{
			if (ReportDesignerImpl != null)
				button.Checked = ReportDesignerImpl.QueryActionChecked(action);

			var processor = CommandProcessor;
			// With no processor, the ?. stops before Designer.Map is called, and obj is null.
			var obj = processor?.GetCommandState(Designer.Map(action)).Value;
			if (obj is bool)
				button.Checked = (bool)obj;
		}

		/// <summary>
		/// Returns the raw state. UpdateGridModeButtonsState casts a non-null result to GridMode.
		/// </summary>
		private object QueryActionValue(DesignerAction action)
		{
			if (ReportDesignerImpl != null)
				return ReportDesignerImpl.QueryActionValue(action);

			var processor = CommandProcessor;
			return processor?.GetCommandState(Designer.Map(action)).Value;
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				// Reading Designer here can run a service lookup if the designer was never found
				// earlier.
				if (Designer != null)
					Designer.ToolPanelChanged -= DesignerOnToolPanelChanged;

				// Deselecting the tab on dispose pairs with the selection of index 0 made in the
				// constructor.
				if (_designerTabController != null)
					_designerTabController.SelectedIndex = -1;
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Most sizes, positions and table column styles come from resources. Controls are placed
		/// in tableLayoutPanel1 columns: tab buttons in 0, 2 and 4 with separators in 1 and 3,
		/// dimension lines in 6, grid group in 8, snap group in 13, mouse group in 15 and zoom in
		/// 17. Every Click and ValueChanged handler is attached here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomLayoutContainer));
			this._scriptPreviewSeparationPanel = new Panel();
			this._designerScriptSeparationPanel = new Panel();
			this._toolTip = new ToolTip(this.components);
			this._imageList = new ImageList(this.components);
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this._designerButton = new FlatButton();
			this._zoomSlider = new ZoomSlider();
			this._showDimensionLinesButton = new FlatButton();
			this._codeButton = new FlatButton();
			this._previewButton = new FlatButton();
			this._gridModeButtonsGroup = new TableLayoutPanel();
			this._emptyButton = new FlatButton();
			this._dotsButton = new FlatButton();
			this._linesButton = new FlatButton();
			this._mouseModeButtonGroup = new TableLayoutPanel();
			this._panModeButton = new FlatButton();
			this._selectModeButton = new FlatButton();
			this._snapModeButtonsGroup = new TableLayoutPanel();
			this._snapToGridButton = new FlatButton();
			this._snapToLinesButton = new FlatButton();
			this.tableLayoutPanel1.SuspendLayout();
			this._gridModeButtonsGroup.SuspendLayout();
			this._mouseModeButtonGroup.SuspendLayout();
			this._snapModeButtonsGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// _scriptPreviewSeparationPanel
			// 
			this._scriptPreviewSeparationPanel.BackColor = SystemColors.ControlDark;
			resources.ApplyResources(this._scriptPreviewSeparationPanel, "_scriptPreviewSeparationPanel");
			this._scriptPreviewSeparationPanel.Name = "_scriptPreviewSeparationPanel";
			// 
			// _designerScriptSeparationPanel
			// 
			this._designerScriptSeparationPanel.BackColor = SystemColors.ControlDark;
			resources.ApplyResources(this._designerScriptSeparationPanel, "_designerScriptSeparationPanel");
			this._designerScriptSeparationPanel.Name = "_designerScriptSeparationPanel";
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = ColorDepth.Depth8Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = Color.Transparent;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._scriptPreviewSeparationPanel, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this._designerButton, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._zoomSlider, 17, 0);
			this.tableLayoutPanel1.Controls.Add(this._designerScriptSeparationPanel, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._showDimensionLinesButton, 6, 0);
			this.tableLayoutPanel1.Controls.Add(this._codeButton, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this._previewButton, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this._gridModeButtonsGroup, 8, 0);
			this.tableLayoutPanel1.Controls.Add(this._mouseModeButtonGroup, 15, 0);
			this.tableLayoutPanel1.Controls.Add(this._snapModeButtonsGroup, 13, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _designerButton
			// 
			this._designerButton.BackColor = SystemColors.Control;
			this._designerButton.BorderColor = Color.Empty;
			this._designerButton.CheckBoxBehavior = true;
			this._designerButton.Checked = false;
			this._designerButton.CheckedBorderColor = SystemColors.Highlight;
			this._designerButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._designerButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._designerButton, "_designerButton");
			this._designerButton.LongClickInterval = 0;
			this._designerButton.Name = "_designerButton";
			this._designerButton.NormalEndColor = Color.Empty;
			this._designerButton.NormalStartColor = Color.Empty;
			this._designerButton.ReApplyColors = null;
			this._designerButton.Text = CommonResources.DesignerTabPage;
			this._designerButton.ToolTipText = CommonResources.DesignerTabPage;
			this._designerButton.UseVisualStyleBackColor = true;
			this._designerButton.Click += this.DesignerButtonClick;
			// 
			// _zoomSlider
			// 
			this._zoomSlider.DefaultValue = 100f;
			resources.ApplyResources(this._zoomSlider, "_zoomSlider");
			this._zoomSlider.MaxValue = 400f;
			this._zoomSlider.MinValue = 50f;
			this._zoomSlider.Name = "_zoomSlider";
			this._zoomSlider.ReApplyColors = null;
			this._zoomSlider.Value = 100f;
			this._zoomSlider.ValueChanged += this.ZoomSliderOnValueChanged;
			// 
			// _showDimensionLinesButton
			// 
			this._showDimensionLinesButton.BorderColor = SystemColors.ControlDark;
			this._showDimensionLinesButton.CheckBoxBehavior = true;
			this._showDimensionLinesButton.Checked = false;
			this._showDimensionLinesButton.CheckedBorderColor = SystemColors.Highlight;
			this._showDimensionLinesButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._showDimensionLinesButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._showDimensionLinesButton, "_showDimensionLinesButton");
			this._showDimensionLinesButton.LongClickInterval = 0;
			this._showDimensionLinesButton.Name = "_showDimensionLinesButton";
			this._showDimensionLinesButton.NormalEndColor = Color.Silver;
			this._showDimensionLinesButton.NormalStartColor = SystemColors.Control;
			this._showDimensionLinesButton.ReApplyColors = null;
			this._showDimensionLinesButton.ToolTipText = CommonResources.ToolTipDimensionLines;
			this._showDimensionLinesButton.Click += this.ShowDimensionLinesButtonOnClick;
			// 
			// _codeButton
			// 
			this._codeButton.BackColor = SystemColors.Control;
			this._codeButton.BorderColor = Color.Empty;
			this._codeButton.CheckBoxBehavior = true;
			this._codeButton.Checked = false;
			this._codeButton.CheckedBorderColor = SystemColors.Highlight;
			this._codeButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._codeButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._codeButton, "_codeButton");
			this._codeButton.LongClickInterval = 0;
			this._codeButton.Name = "_codeButton";
			this._codeButton.NormalEndColor = Color.Empty;
			this._codeButton.NormalStartColor = Color.Empty;
			this._codeButton.ReApplyColors = null;
			this._codeButton.Text = CommonResources.ScriptTabPage;
			this._codeButton.ToolTipText = CommonResources.ScriptTabPage;
			this._codeButton.UseVisualStyleBackColor = true;
			this._codeButton.Click += this.CodeButtonClick;
			// 
			// _previewButton
			// 
			this._previewButton.BackColor = SystemColors.Control;
			this._previewButton.BorderColor = Color.Empty;
			this._previewButton.CheckBoxBehavior = true;
			this._previewButton.Checked = false;
			this._previewButton.CheckedBorderColor = SystemColors.Highlight;
			this._previewButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._previewButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._previewButton, "_previewButton");
			this._previewButton.LongClickInterval = 0;
			this._previewButton.Name = "_previewButton";
			this._previewButton.NormalEndColor = Color.Empty;
			this._previewButton.NormalStartColor = Color.Empty;
			this._previewButton.ReApplyColors = null;
			this._previewButton.Text = CommonResources.PreviewTabPage;
			this._previewButton.ToolTipText = CommonResources.PreviewTabPage;
			this._previewButton.UseVisualStyleBackColor = true;
			this._previewButton.Click += this.PreviewButtonClick;
			// 
			// _gridModeButtonsGroup
			// 
			resources.ApplyResources(this._gridModeButtonsGroup, "_gridModeButtonsGroup");
			this._gridModeButtonsGroup.Controls.Add(this._emptyButton, 0, 0);
			this._gridModeButtonsGroup.Controls.Add(this._dotsButton, 1, 0);
			this._gridModeButtonsGroup.Controls.Add(this._linesButton, 2, 0);
			this._gridModeButtonsGroup.Name = "_gridModeButtonsGroup";
			// 
			// _emptyButton
			// 
			this._emptyButton.BorderColor = SystemColors.ControlDark;
			this._emptyButton.CheckBoxBehavior = true;
			this._emptyButton.Checked = false;
			this._emptyButton.CheckedBorderColor = SystemColors.Highlight;
			this._emptyButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._emptyButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._emptyButton, "_emptyButton");
			this._emptyButton.LongClickInterval = 0;
			this._emptyButton.Name = "_emptyButton";
			this._emptyButton.NormalEndColor = Color.Silver;
			this._emptyButton.NormalStartColor = SystemColors.Control;
			this._emptyButton.ReApplyColors = null;
			this._emptyButton.ToolTipText = CommonResources.ToolTipHideGridMode;
			this._emptyButton.UseVisualStyleBackColor = true;
			this._emptyButton.Click += this.EmptyButtonClicked;
			// 
			// _dotsButton
			// 
			this._dotsButton.BorderColor = SystemColors.ControlDark;
			this._dotsButton.CheckBoxBehavior = true;
			this._dotsButton.Checked = false;
			this._dotsButton.CheckedBorderColor = SystemColors.Highlight;
			this._dotsButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._dotsButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._dotsButton, "_dotsButton");
			this._dotsButton.LongClickInterval = 0;
			this._dotsButton.Name = "_dotsButton";
			this._dotsButton.NormalEndColor = Color.Silver;
			this._dotsButton.NormalStartColor = SystemColors.Control;
			this._dotsButton.ReApplyColors = null;
			this._dotsButton.ToolTipText = CommonResources.ToolTipGridDotsMode;
			this._dotsButton.UseVisualStyleBackColor = true;
			this._dotsButton.Click += this.DotsButtonClicked;
			// 
			// _linesButton
			// 
			this._linesButton.BorderColor = SystemColors.ControlDark;
			this._linesButton.CheckBoxBehavior = true;
			this._linesButton.Checked = false;
			this._linesButton.CheckedBorderColor = SystemColors.Highlight;
			this._linesButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._linesButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._linesButton, "_linesButton");
			this._linesButton.LongClickInterval = 0;
			this._linesButton.Name = "_linesButton";
			this._linesButton.NormalEndColor = Color.Silver;
			this._linesButton.NormalStartColor = SystemColors.Control;
			this._linesButton.ReApplyColors = null;
			this._linesButton.ToolTipText = CommonResources.ToolTipGridLinesMode;
			this._linesButton.UseVisualStyleBackColor = true;
			this._linesButton.Click += this.LinesButtonClicked;
			// 
			// _mouseModeButtonGroup
			// 
			resources.ApplyResources(this._mouseModeButtonGroup, "_mouseModeButtonGroup");
			this._mouseModeButtonGroup.Controls.Add(this._panModeButton, 1, 0);
			this._mouseModeButtonGroup.Controls.Add(this._selectModeButton, 0, 0);
			this._mouseModeButtonGroup.Name = "_mouseModeButtonGroup";
			// 
			// _panModeButton
			// 
			this._panModeButton.BorderColor = SystemColors.ControlDark;
			this._panModeButton.CheckBoxBehavior = true;
			this._panModeButton.Checked = false;
			this._panModeButton.CheckedBorderColor = SystemColors.Highlight;
			this._panModeButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._panModeButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._panModeButton, "_panModeButton");
			this._panModeButton.LongClickInterval = 0;
			this._panModeButton.Name = "_panModeButton";
			this._panModeButton.NormalEndColor = Color.Silver;
			this._panModeButton.NormalStartColor = SystemColors.Control;
			this._panModeButton.ReApplyColors = null;
			this._panModeButton.ToolTipText = CommonResources.ToolTipPanMode;
			this._panModeButton.UseVisualStyleBackColor = true;
			this._panModeButton.Click += this.PanModeButtonClick;
			// 
			// _selectModeButton
			// 
			this._selectModeButton.BorderColor = SystemColors.ControlDark;
			this._selectModeButton.CheckBoxBehavior = true;
			this._selectModeButton.Checked = false;
			this._selectModeButton.CheckedBorderColor = SystemColors.Highlight;
			this._selectModeButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._selectModeButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._selectModeButton, "_selectModeButton");
			this._selectModeButton.LongClickInterval = 0;
			this._selectModeButton.Name = "_selectModeButton";
			this._selectModeButton.NormalEndColor = Color.Silver;
			this._selectModeButton.NormalStartColor = SystemColors.Control;
			this._selectModeButton.ReApplyColors = null;
			this._selectModeButton.ToolTipText = CommonResources.ToolTipSelectionMode;
			this._selectModeButton.UseVisualStyleBackColor = true;
			this._selectModeButton.Click += this.SelectModeButtonClick;
			// 
			// _snapModeButtonsGroup
			// 
			resources.ApplyResources(this._snapModeButtonsGroup, "_snapModeButtonsGroup");
			this._snapModeButtonsGroup.Controls.Add(this._snapToGridButton, 1, 0);
			this._snapModeButtonsGroup.Controls.Add(this._snapToLinesButton, 0, 0);
			this._snapModeButtonsGroup.Name = "_snapModeButtonsGroup";
			// 
			// _snapToGridButton
			// 
			this._snapToGridButton.BorderColor = SystemColors.ControlDark;
			this._snapToGridButton.CheckBoxBehavior = true;
			this._snapToGridButton.Checked = false;
			this._snapToGridButton.CheckedBorderColor = SystemColors.Highlight;
			this._snapToGridButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._snapToGridButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._snapToGridButton, "_snapToGridButton");
			this._snapToGridButton.LongClickInterval = 0;
			this._snapToGridButton.Name = "_snapToGridButton";
			this._snapToGridButton.NormalEndColor = Color.Silver;
			this._snapToGridButton.NormalStartColor = SystemColors.Control;
			this._snapToGridButton.ReApplyColors = null;
			this._snapToGridButton.ToolTipText = CommonResources.ToolTipSnapToGrid;
			this._snapToGridButton.UseVisualStyleBackColor = true;
			this._snapToGridButton.Click += this.SnapToGridButtonClick;
			// 
			// _snapToLinesButton
			// 
			this._snapToLinesButton.BorderColor = SystemColors.ControlDark;
			this._snapToLinesButton.CheckBoxBehavior = true;
			this._snapToLinesButton.Checked = false;
			this._snapToLinesButton.CheckedBorderColor = SystemColors.Highlight;
			this._snapToLinesButton.CheckedEndColor = Color.FromArgb(193, 210, 238);
			this._snapToLinesButton.CheckedStartColor = Color.FromArgb(193, 210, 238);
			resources.ApplyResources(this._snapToLinesButton, "_snapToLinesButton");
			this._snapToLinesButton.LongClickInterval = 0;
			this._snapToLinesButton.Name = "_snapToLinesButton";
			this._snapToLinesButton.NormalEndColor = Color.Silver;
			this._snapToLinesButton.NormalStartColor = SystemColors.Control;
			this._snapToLinesButton.ReApplyColors = null;
			this._snapToLinesButton.ToolTipText = CommonResources.ToolTipSnapToLines;
			this._snapToLinesButton.UseVisualStyleBackColor = true;
			this._snapToLinesButton.Click += this.SnapToLinesButtonClick;
			// 
			// CustomLayoutContainer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "CustomLayoutContainer";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this._gridModeButtonsGroup.ResumeLayout(false);
			this._mouseModeButtonGroup.ResumeLayout(false);
			this._snapModeButtonsGroup.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
