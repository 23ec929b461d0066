/*
 * Hosts the designer's left-hand strip: a toolbox with a column of buttons, plus three side panels
 * (report explorer, group editor, layers list) that replace it one at a time. The Activate methods
 * close any other panel, collapse a maximized toolbox and then call the matching Enable method.
 * That method shows the panel, updates the ribbon title and reports the new width through
 * MaximizedAction, and the IsMaximized setter does the same reporting for the toolbox itself.
 * Panel resizes feed LeftPanelWidth, and assigning ReportDesigner wires the designer into the
 * child editors and hides the group and layer buttons for Rdl reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.GroupEditor;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// The flat tool box UI container.
    /// </summary>
    internal class FlatToolBox : UserControl
    {
        /// <summary>
        /// Unscaled widths. ScaleToCurrentDpi converts the three width defaults into the fields
        /// below, while MinPanelWidth is used unscaled as the floor for LeftPanelWidth.
        /// </summary>
        private const int MinimizedDefaultWidth = 50;
        private const int MaximizedDefaultWidth = 170;
        private const int MinPanelWidth = 5;
        private const int LeftPanelDefaultWidth = 295;
        /// <summary>
        /// Run when the preview button is clicked; if it is left null, the click does nothing.
        /// </summary>
        internal Action PreviewAction;

        /// <summary>
        /// These start at the unscaled defaults and are overwritten by ScaleToCurrentDpi in the
        /// constructor before anything reads them.
        /// </summary>
        private int _leftPanelWidth = LeftPanelDefaultWidth;
        private int _minimizedWidth = MinimizedDefaultWidth;
        private int _maximizedWidth = MaximizedDefaultWidth;

        /// <summary>
        /// The stored toolbox state, which the IsMaximized setter leaves unchanged when it only
        /// closes open panels.
        /// </summary>
        private bool _isMaximized;

        # region Init

        /// <summary>
        /// The default constructor.
        /// </summary>
        public FlatToolBox()
        {
            InitializeComponent();
            // InitializeComponent must run first, because this reads the designer-set panel widths
            // and button offsets. MinimizedWidth is get-only, so it must take the scaled value
            // here, before the IsMaximized setter uses it for mainPanel's width.
            ScaleToCurrentDpi(previewBtn, reportExplorerBtn, groupEditorBtn, layersListBtn);

            MinimizedWidth = _minimizedWidth;
            LeftPanelWidth = _leftPanelWidth;
            // No panel is active yet, so the setter takes its normal path and narrows mainPanel to
            // MinimizedWidth. hoverButtons is still empty here, and the buttons already start with
            // IsTextShown false.
            IsMaximized = false;

            reportExplorerBtn.blockClick = true;
            previewBtn.blockClick = true;
            groupEditorBtn.blockClick = true;

            // Each side panel's resize recomputes LeftPanelWidth, the width reported later when a
            // panel opens.
            reportExplorerPanel.SizeChanged += OnReportExplorerSizeChanged;
            groupEditorPanel.SizeChanged += OnGroupEditorSizeChanged;
            layersListPanel.SizeChanged += OnLayersListSizeChanged;

            InitToolBtns();
        }

        /// <summary>
        /// Hides all tool box panels that can replace it (report explorer, group editor, ...).
        /// </summary>
        private void HideAllPanels()
        {
            // Clears flags and visibility directly rather than through the Enable methods, so no
            // ribbon update or MaximizedAction fires. The caller's following Enable call reports
            // the final state once.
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
        /// Disable all panels
        /// </summary>
        private void DisablePanels()
        {
            // Unlike HideAllPanels, each closed panel goes through its Enable method. The ribbon
            // label reverts to the toolbox title, and MaximizedAction reports (false,
            // MinimizedWidth) once per closed panel.
            if (IsReportExplorerActive)
            {
                EnableReportExplorer(false);
            }
            if (IsGroupEditorActive)
            {
                EnableGroupEditor(false);
            }
            if (IsLayersListActive)
            {
                EnableLayersList(false);
            }
        }

        /// <summary>
        /// Gets all controls in flat list.
        /// Method uses recursion.
        /// </summary>
        /// <param name="cont">ControlsPanel</param>
        /// <param name="buttons">List for result buttons.</param>
        private void GetAllControl(Control cont, List<Control> buttons)
        {
            // Adds every child, but descends only into controls whose exact type is Panel; the
            // toolbox and the editors are listed without their children. For this control the walk
            // reaches basePanel, the three side panels, mainPanel and controlsPanel, which holds
            // the four buttons.
            foreach (Control cc in cont.Controls)
            {
                buttons.Add(cc);
                if (cc.GetType() == typeof(Panel))
                {
                    GetAllControl(cc, buttons);
                }
            }
        }

        /// <summary>
        /// Fills the buttons list.
        /// </summary>
        private void FillButtonsList()
        {
            // hoverButtons is appended to, not replaced, so each call adds the buttons again; it
            // runs once, from InitToolBtns.
            List<Control> buttons = new List<Control>();

            GetAllControl(this, buttons);
            foreach (Control cc in buttons)
            {
                // The is test matches HoverButton and any type derived from it.
                if (cc is HoverButton button)
                {
                    hoverButtons.Add(button);
                }
            }
        }

        /// <summary>
        /// Sets the tool panel for report type.
        /// </summary>
        /// <param name="type">Designer report type.</param>
        public void SetToolPanel(DesignerReportType type)
        {
            // For Rdl reports an open group editor or layers list is closed, because with a panel
            // active the IsMaximized setter only runs DisablePanels. flatLayerList.Visible reads
            // false whenever its parent panel is hidden, so it follows the layers panel.
            if (type == DesignerReportType.Rdl)
            {
                if (groupEditorPanel.Visible || flatLayerList.Visible)
                {
                    IsMaximized = false;
                }
            }
            // Rdl reports get no group editor or layers list buttons; any other type shows both.
            groupEditorBtn.Visible = type != DesignerReportType.Rdl;
            layersListBtn.Visible = type != DesignerReportType.Rdl;
            // Re-syncs the toolbox with the stored state, which the setter above leaves unchanged
            // when it only closed panels.
            toolbox.Maximized = _isMaximized;
        }

        /// <summary>
        /// Maximizes the buttons.
        /// </summary>
        /// <param name="maximize">Maximize?</param>
        private void MaximizeButtons(bool maximize)
        {
            // Button text shows beside the icons only while the toolbox is maximized.
            foreach (HoverButton button in hoverButtons)
            {
                button.IsTextShown = maximize;
            }
        }

        # endregion

        # region Preview

        /// <summary>
        /// Event handler for BtnPreview Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewBtn_Click(object sender, EventArgs e)
        {
            PreviewAction?.Invoke();
        }
        #endregion

        # region ReportExplorer

        /// <summary>
        /// Event handler for ReportExplorerBtn Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reportExplorerBtn_Click(object sender, EventArgs e)
        {
            // Clicking toggles: an open explorer is closed and a closed one is opened.
            ActivateReportExplorer(!IsReportExplorerActive);
        }

        /// <summary>
        /// Activates or deactivates Report Explorer tab.
        /// </summary>
        /// <param name="activate"></param>
        internal void ActivateReportExplorer(bool activate)
        {
            // Other panels are closed silently first, so only one panel shows and only this call's
            // Enable reports a width.
            if (activate)
            {
                HideAllPanels();
            }
            // This runs after HideAllPanels has cleared the flags, so the setter takes its
            // collapse path rather than closing panels. A maximized toolbox is therefore narrowed
            // to MinimizedWidth before the panel opens.
            if (IsMaximized)
            {
                IsMaximized = false;
            }
            EnableReportExplorer(activate);
        }

        /// <summary>
        /// Activates ore deactivates Report explorer tab.
        /// </summary>
        private void EnableReportExplorer(bool enable)
        {
            // Menu mode follows the panel state, and the label switches between the explorer title
            // and the toolbox title.
            if (RibbonTitle != null)
            {
                RibbonTitle.SetMenuMode(enable);
            }

            reportExplorerPanel.Visible = enable;
            IsReportExplorerActive = enable;

            if (_ribbonTitle != null)
            {
                _ribbonTitle.MenuLabelText = enable ? AdvancedResources.ReportExplorer : AdvancedResources.Toolbox;
            }
            // Opening reports (true, LeftPanelWidth) and closing reports (false, MinimizedWidth).
            // At unscaled sizes a 245-wide panel gives 245 + 50 = 295, against 50 when closed.
            MaximizedAction?.Invoke(IsReportExplorerActive, IsReportExplorerActive ? LeftPanelWidth : MinimizedWidth);
        }

        /// <summary>
        /// Gets a value indicating whether report explorer panel is active.
        /// </summary>
        internal bool IsReportExplorerActive { get; private set; }


        #endregion

        #region GroupEditor

        /// <summary>
        /// Event handler for GroupEditorBtn Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void groupEditorBtn_Click(object sender, EventArgs e)
        {
            ActivateGroupEditor(!IsGroupEditorActive);
        }

        /// <summary>
        /// Activates or deactivates Group Editor tab.
        /// </summary>
        /// <param name="activate"></param>
        internal void ActivateGroupEditor(bool activate)
        {
            // Same ordering as ActivateReportExplorer: other panels close silently and a maximized
            // toolbox collapses before the group editor opens.
            if (activate)
            {
                HideAllPanels();
            }
            if (IsMaximized)
            {
                IsMaximized = false;
            }
            EnableGroupEditor(activate);
        }

        /// <summary>
        /// Activates ore deactivates group editor tab.
        /// </summary>
        private void EnableGroupEditor(bool enable)
        {
            // Mirrors EnableReportExplorer, with the group editor panel and title.
            if (RibbonTitle != null)
            {
                RibbonTitle.SetMenuMode(enable);
            }

            groupEditorPanel.Visible = enable;
            IsGroupEditorActive = enable;

            if (_ribbonTitle != null)
            {
                _ribbonTitle.MenuLabelText = enable ? AdvancedResources.GroupEditor : AdvancedResources.Toolbox;
            }
            MaximizedAction?.Invoke(IsGroupEditorActive, IsGroupEditorActive ? LeftPanelWidth : MinimizedWidth);
        }

        /// <summary>
        /// Gets a value indicating whether group editor panel is active.
        /// </summary>
        internal bool IsGroupEditorActive { get; private set; }

        #endregion

        #region LayersList

        /// <summary>
        /// Event handler for LayersListBtn Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void layersListBtn_Click(object sender, EventArgs e)
        {
            ActivateLayersList(!IsLayersListActive);
        }

        /// <summary>
        /// Activates or deactivates Layers List tab.
        /// </summary>
        /// <param name="activate"></param>
        internal void ActivateLayersList(bool activate)
        {
            // Same ordering as ActivateReportExplorer, for the layers list.
            if (activate)
            {
                HideAllPanels();
            }
            if (IsMaximized)
            {
                IsMaximized = false;
            }
            EnableLayersList(activate);
        }

        /// <summary>
        /// Activates ore deactivates Layers List tab.
        /// </summary>
        private void EnableLayersList(bool enable)
        {
            // Mirrors EnableReportExplorer, with the layers list panel and title.
            if (RibbonTitle != null)
            {
                RibbonTitle.SetMenuMode(enable);
            }
            layersListPanel.Visible = enable;
            IsLayersListActive = enable;

            if (_ribbonTitle != null)
            {
                _ribbonTitle.MenuLabelText = enable ? AdvancedResources.LayersList : AdvancedResources.Toolbox;
            }
            MaximizedAction?.Invoke(IsLayersListActive, IsLayersListActive ? LeftPanelWidth : MinimizedWidth);
        }

        /// <summary>
        /// Gets a value indicating whether Layers List panel is active.
        /// </summary>
        internal bool IsLayersListActive { get; private set; }

        #endregion // LayersList

        /// <summary>
        /// Event handler for report explorer panel SizeChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReportExplorerSizeChanged(object sender, EventArgs e)
        {
            // A zero width leaves the last LeftPanelWidth in place.
            if (reportExplorerPanel.Width == 0)
            {
                return;
            }

            // Widths of 1 to 4 clamp to MinPanelWidth (5) without adding MinimizedWidth. Wider
            // panels add it, so 200 becomes 250 at the unscaled default. The value is only
            // reported the next time a panel's Enable method runs.
            LeftPanelWidth = reportExplorerPanel.Width < MinPanelWidth
                ? MinPanelWidth
                : reportExplorerPanel.Width + MinimizedWidth;
        }


        /// <summary>
        /// Event handler for group editor panel SizeChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGroupEditorSizeChanged(object sender, EventArgs e)
        {
            // Same rule as OnReportExplorerSizeChanged, for the group editor panel.
            if (groupEditorPanel.Width == 0)
            {
                return;
            }

            LeftPanelWidth = groupEditorPanel.Width < MinPanelWidth
                ? MinPanelWidth
                : groupEditorPanel.Width + MinimizedWidth;
        }

        /// <summary>
        /// Event handler for layers list panel SizeChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLayersListSizeChanged(object sender, EventArgs e)
        {
            // Same rule as OnReportExplorerSizeChanged, for the layers list panel.
            if (layersListPanel.Width == 0)
            {
                return;
            }

            LeftPanelWidth = layersListPanel.Width < MinPanelWidth
                ? MinPanelWidth
                : layersListPanel.Width + MinimizedWidth;
        }

        #region Other

        /// <summary>
        /// Event handler to LayoutChanged designer event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
        {
            // Only selection changes reset the tool buttons; other layout changes are ignored.
            if (e.Type != LayoutChangeType.SelectedControl)
            {
                return;
            }

            AllToolBtnsReset();
        }

        /// <summary>
        /// Deactivates all tools buttons.
        /// </summary>
        private void AllToolBtnsReset()
        {
            // Clears Active on every ToolButton in _toolBtns and leaves inactive ones untouched.
            foreach (ToolButton btn in _toolBtns)
            {
                if (btn.Active)
                {
                    btn.Active = false;
                }
            }
        }

        /// <summary>
        /// Inits all top buttons.
        /// </summary>
        private void InitToolBtns()
        {
            // The tooltips carry the button names while the button text is hidden.
            toolTip.SetToolTip(previewBtn, AdvancedResources.Preview);
            toolTip.SetToolTip(reportExplorerBtn, AdvancedResources.ReportExplorer);
            toolTip.SetToolTip(groupEditorBtn, AdvancedResources.GroupEditor);
            toolTip.SetToolTip(layersListBtn, AdvancedResources.LayersEditor);

            // Must run after InitializeComponent has built the control tree it walks.
            FillButtonsList();
        }

        /// <summary>
        /// The three width fields are scaled from the constants, so a repeated call gives the same
        /// result for them. Panel widths and button geometry are scaled from their current values
        /// and would compound on a second call. It is called once, right after InitializeComponent,
        /// on the offset 40, position (15, 7) and size (24, 24) set there.
        /// </summary>
        private void ScaleToCurrentDpi(params ToolHoverButton[] toolHoverButtons)
        {
            _leftPanelWidth = DpiScaler.ScaleToCurrentDpiX(LeftPanelDefaultWidth);
            _minimizedWidth = DpiScaler.ScaleToCurrentDpiX(MinimizedDefaultWidth);
            _maximizedWidth = DpiScaler.ScaleToCurrentDpiX(MaximizedDefaultWidth);
            layersListPanel.Width = DpiScaler.ScaleToCurrentDpiX(layersListPanel.Width);
            groupEditorPanel.Width = DpiScaler.ScaleToCurrentDpiX(groupEditorPanel.Width);
            reportExplorerPanel.Width = DpiScaler.ScaleToCurrentDpiX(reportExplorerPanel.Width);
            foreach (ToolHoverButton toolButton in toolHoverButtons)
            {
                toolButton.HorizontalTextOffset = DpiScaler.ScaleToCurrentDpiX(toolButton.HorizontalTextOffset);
                toolButton.ImagePosition = DpiScaler.ScaleToCurrentDpi(toolButton.ImagePosition);
                toolButton.ImageSize = DpiScaler.ScaleToCurrentDpi(toolButton.ImageSize);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get-only: fixed in the constructor at the DPI-scaled minimized width.
        /// </summary>
        internal int MinimizedWidth { get; }

        /// <summary>
        /// The width reported when a side panel opens. It starts at the scaled 295 and is
        /// recomputed by the panel SizeChanged handlers.
        /// </summary>
        internal int LeftPanelWidth { get; set; }

        /// <summary>
        /// Gets the toolbox service.
        /// </summary>
        internal IToolboxService ToolboxService => toolbox;

        /// <summary>
        /// Gets or sets the value that indicates if ToolBox is in maximized state.
        /// </summary>
        internal bool IsMaximized
        {
            get => _isMaximized;
            set
            {
                // While any panel is open the value is ignored: open panels are closed, menu mode
                // is turned off and _isMaximized keeps its old value.
                if (IsReportExplorerActive || IsGroupEditorActive || IsLayersListActive)
                {
                    DisablePanels();
                    if (RibbonTitle != null)
                    {
                        RibbonTitle.SetMenuMode(false);
                    }
                    return; // Can't maximize, as there are active panels instead of toolbox.
                }

                _isMaximized = value;
                if (_ribbonTitle != null)
                {
                    _ribbonTitle.MenuLabelText = AdvancedResources.Toolbox;
                }

                toolbox.Maximized = value;
                MaximizeButtons(value);
                // The scaled maximized or minimized width, 170 or 50 before scaling.
                mainPanel.Width = value ? _maximizedWidth : MinimizedWidth;

                if (RibbonTitle != null)
                {
                    RibbonTitle.SetMenuMode(value);
                }
                // The first argument is false because no side panel is open on this path; the
                // second is the width mainPanel was just given.
                MaximizedAction?.Invoke(false, _isMaximized ? _maximizedWidth : MinimizedWidth);
            }
        }

        /// <summary>
        /// Host callback taking a flag that is true only when a side panel opens, plus the width to
        /// use. Each Enable method and the IsMaximized setter invoke it, and null means nothing
        /// listens.
        /// </summary>
        internal Action<bool, int> MaximizedAction;

        private FlatDesigner _reportDesigner;

        /// <summary>
        /// Gets or sets the active FlatDesigner to work with.
        /// </summary>
        internal FlatDesigner ReportDesigner
        {
            get => _reportDesigner;
            set
            {
                // A null designer is stored and nothing else is done.
                _reportDesigner = value;
                if (_reportDesigner == null)
                {
                    return;
                }

                // Shares the designer with each editor, gives it the toolbox and listens for
                // selection changes, then adapts the buttons to its report type.
                flatLayerList.ReportDesigner = _reportDesigner;
                reportExplorer.ReportDesigner = _reportDesigner;
                groupEditor.ReportDesigner = _reportDesigner;
                _reportDesigner.Toolbox = toolbox;
                _reportDesigner.LayoutChanged += OnDesignerLayoutChanged;

                SetToolPanel(ReportDesigner.ReportType);
            }
        }

        private FlatRibbonTitle _ribbonTitle;

        internal FlatRibbonTitle RibbonTitle
        {
            get => _ribbonTitle;
            set
            {
                _ribbonTitle = value;
                if (_ribbonTitle != null)
                {
                    // The handler reads RibbonTitle when it fires and passes basePanel's
                    // DPI-scaled width. Each non-null assignment adds another handler.
                    basePanel.SizeChanged += (a, b) => RibbonTitle.SetMenuWidth(DpiScaler.ScaleToCurrentDpiX(basePanel.Width));
                }
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Filled once by FillButtonsList; MaximizeButtons toggles their text.
        /// </summary>
        private List<HoverButton> hoverButtons = new List<HoverButton>();
        private List<ToolButton> _toolBtns = new List<ToolButton>();
        internal Action ToolsPanelSizeChanged;
        #endregion // Fields

        #region Component Designer generated code

        private IContainer components;
        private Panel mainPanel;
        private Panel controlsPanel;
        private ToolHoverButton previewBtn;
        private ToolHoverButton groupEditorBtn;
        private ToolHoverButton reportExplorerBtn;
        private Panel reportExplorerPanel;
        /// <summary>
        /// basePanel holds mainPanel and the three side panels, and mainPanel holds the toolbox and
        /// controlsPanel with the four buttons.
        /// </summary>
        private Panel basePanel;
        private FlatReportExplorer reportExplorer;
        private Panel groupEditorPanel;
        private FlatGroupEditor groupEditor;
        private ToolTip toolTip;
        private FlatToolbox toolbox;
        private Panel layersListPanel;
        private FlatLayerList flatLayerList;
        private ToolHoverButton layersListBtn;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns toolTip, which is created with it; the base UserControl disposes the
            // child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nested panels with layout suspended, taking the remaining layout properties
        /// from resources through ApplyResources. The panel widths and button geometry set here are
        /// rescaled afterwards by ScaleToCurrentDpi.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatToolBox));
            mainPanel = new Panel();
            toolbox = new FlatToolbox();
            controlsPanel = new Panel();
            layersListBtn = new ToolHoverButton();
            groupEditorBtn = new ToolHoverButton();
            reportExplorerBtn = new ToolHoverButton();
            previewBtn = new ToolHoverButton();
            reportExplorerPanel = new Panel();
            reportExplorer = new FlatReportExplorer();
            basePanel = new Panel();
            layersListPanel = new Panel();
            flatLayerList = new FlatLayerList();
            groupEditorPanel = new Panel();
            groupEditor = new FlatGroupEditor();
            toolTip = new ToolTip(components);
            mainPanel.SuspendLayout();
            ((ISupportInitialize)toolbox).BeginInit();
            controlsPanel.SuspendLayout();
            reportExplorerPanel.SuspendLayout();
            basePanel.SuspendLayout();
            layersListPanel.SuspendLayout();
            groupEditorPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.BackColor = Color.FromArgb(224, 224, 224);
            mainPanel.Controls.Add(toolbox);
            mainPanel.Controls.Add(controlsPanel);
            mainPanel.Name = "mainPanel";
            // 
            // toolbox
            // 
            toolbox.BackColor = Color.FromArgb(241, 241, 241);
            toolbox.DesignerHost = null;
            resources.ApplyResources(toolbox, "toolbox");
            toolbox.Maximized = false;
            toolbox.Name = "toolbox";
            // 
            // controlsPanel
            // 
            resources.ApplyResources(controlsPanel, "controlsPanel");
            controlsPanel.Controls.Add(layersListBtn);
            controlsPanel.Controls.Add(groupEditorBtn);
            controlsPanel.Controls.Add(reportExplorerBtn);
            controlsPanel.Controls.Add(previewBtn);
            controlsPanel.Name = "controlsPanel";
            // 
            // layersListBtn
            // 
            layersListBtn.Active = false;
            layersListBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            layersListBtn.ActiveFontColor = Color.FromArgb(80, 80, 80);
            layersListBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(layersListBtn, "layersListBtn");
            layersListBtn.FlatAppearance.BorderSize = 0;
            layersListBtn.ForeColor = Color.FromArgb(80, 80, 80);
            layersListBtn.HorizontalTextOffset = 40;
            layersListBtn.HoverColor = Color.FromArgb(216, 216, 216);
            layersListBtn.Image = AdvancedResources.layers_icon;
            layersListBtn.ImagePosition = new Point(15, 7);
            layersListBtn.ImageSize = new Size(24, 24);
            layersListBtn.IsTextShown = false;
            layersListBtn.Name = "layersListBtn";
            layersListBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
            layersListBtn.NonActiveFontColor = Color.FromArgb(80, 80, 80);
            layersListBtn.UseVisualStyleBackColor = false;
            layersListBtn.Click += layersListBtn_Click;
            // 
            // groupEditorBtn
            // 
            groupEditorBtn.Active = false;
            groupEditorBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            groupEditorBtn.ActiveFontColor = Color.FromArgb(80, 80, 80);
            groupEditorBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(groupEditorBtn, "groupEditorBtn");
            groupEditorBtn.FlatAppearance.BorderSize = 0;
            groupEditorBtn.ForeColor = Color.FromArgb(80, 80, 80);
            groupEditorBtn.HorizontalTextOffset = 40;
            groupEditorBtn.HoverColor = Color.FromArgb(216, 216, 216);
            groupEditorBtn.ImagePosition = new Point(15, 7);
            groupEditorBtn.ImageSize = new Size(24, 24);
            groupEditorBtn.IsTextShown = false;
            groupEditorBtn.Name = "groupEditorBtn";
            groupEditorBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
            groupEditorBtn.NonActiveFontColor = Color.FromArgb(80, 80, 80);
            groupEditorBtn.UseVisualStyleBackColor = false;
            groupEditorBtn.Click += groupEditorBtn_Click;
            // 
            // reportExplorerBtn
            // 
            reportExplorerBtn.Active = false;
            reportExplorerBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            reportExplorerBtn.ActiveFontColor = Color.FromArgb(80, 80, 80);
            reportExplorerBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(reportExplorerBtn, "reportExplorerBtn");
            reportExplorerBtn.FlatAppearance.BorderSize = 0;
            reportExplorerBtn.ForeColor = Color.FromArgb(80, 80, 80);
            reportExplorerBtn.HorizontalTextOffset = 40;
            reportExplorerBtn.HoverColor = Color.FromArgb(216, 216, 216);
            reportExplorerBtn.ImagePosition = new Point(15, 7);
            reportExplorerBtn.ImageSize = new Size(24, 24);
            reportExplorerBtn.IsTextShown = false;
            reportExplorerBtn.Name = "reportExplorerBtn";
            reportExplorerBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
            reportExplorerBtn.NonActiveFontColor = Color.FromArgb(80, 80, 80);
            reportExplorerBtn.UseVisualStyleBackColor = false;
            reportExplorerBtn.Click += reportExplorerBtn_Click;
            // 
            // previewBtn
            // 
            previewBtn.Active = false;
            previewBtn.ActiveColor = Color.FromArgb(241, 241, 241);
            previewBtn.ActiveFontColor = Color.FromArgb(80, 80, 80);
            previewBtn.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(previewBtn, "previewBtn");
            previewBtn.FlatAppearance.BorderSize = 0;
            previewBtn.ForeColor = Color.FromArgb(80, 80, 80);
            previewBtn.HorizontalTextOffset = 40;
            previewBtn.HoverColor = Color.FromArgb(216, 216, 216);
            previewBtn.ImagePosition = new Point(15, 7);
            previewBtn.ImageSize = new Size(24, 24);
            previewBtn.IsTextShown = false;
            previewBtn.Name = "previewBtn";
            previewBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
            previewBtn.NonActiveFontColor = Color.FromArgb(80, 80, 80);
            previewBtn.UseVisualStyleBackColor = false;
            previewBtn.Click += PreviewBtn_Click;
            // 
            // reportExplorerPanel
            // 
            reportExplorerPanel.BackColor = Color.FromArgb(224, 224, 224);
            reportExplorerPanel.Controls.Add(reportExplorer);
            resources.ApplyResources(reportExplorerPanel, "reportExplorerPanel");
            reportExplorerPanel.Name = "reportExplorerPanel";
            // 
            // reportExplorer
            // 
            resources.ApplyResources(reportExplorer, "reportExplorer");
            reportExplorer.Dock = DockStyle.Fill;
            reportExplorer.BackColor = Color.FromArgb(241, 241, 241);
            reportExplorer.Name = "reportExplorer";
            reportExplorer.ReportDesigner = null;
            // 
            // basePanel
            // 
            resources.ApplyResources(basePanel, "basePanel");
            basePanel.Controls.Add(layersListPanel);
            basePanel.Controls.Add(groupEditorPanel);
            basePanel.Controls.Add(reportExplorerPanel);
            basePanel.Controls.Add(mainPanel);
            basePanel.Name = "basePanel";
            // 
            // layersListPanel
            // 
            layersListPanel.BackColor = Color.FromArgb(224, 224, 224);
            layersListPanel.Controls.Add(flatLayerList);
            resources.ApplyResources(layersListPanel, "layersListPanel");
            layersListPanel.Name = "layersListPanel";
            // 
            // flatLayerList
            // 
            resources.ApplyResources(flatLayerList, "flatLayerList");
            flatLayerList.BackColor = Color.FromArgb(241, 241, 241);
            flatLayerList.Name = "flatLayerList";
            flatLayerList.ReportDesigner = null;
            // 
            // groupEditorPanel
            // 
            groupEditorPanel.BackColor = Color.FromArgb(224, 224, 224);
            groupEditorPanel.Controls.Add(groupEditor);
            resources.ApplyResources(groupEditorPanel, "groupEditorPanel");
            groupEditorPanel.Name = "groupEditorPanel";
            // 
            // groupEditor
            // 
            resources.ApplyResources(groupEditor, "groupEditor");
            groupEditor.Dock = DockStyle.Fill;
            groupEditor.BackColor = Color.FromArgb(241, 241, 241);
            groupEditor.Name = "groupEditor";
            groupEditor.ReportDesigner = null;
            // 
            // FlatToolBox
            // 
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            resources.ApplyResources(this, "$this");
            BackColor = Color.Silver;
            Controls.Add(basePanel);
            Name = "FlatToolBox";
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ((ISupportInitialize)toolbox).EndInit();
            controlsPanel.ResumeLayout(false);
            reportExplorerPanel.ResumeLayout(false);
            basePanel.ResumeLayout(false);
            layersListPanel.ResumeLayout(false);
            groupEditorPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
