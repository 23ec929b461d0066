/*
 * Drives the top strip of a flat ribbon designer: its buttons choose which one of five panels in
 * the assigned ribbon container is visible, and its two side tabs switch a property grid pane and
 * a library pane in a separate tabs control. The owner must assign ToolBox, RibbonContainer,
 * FilePane and ScriptEditor, and call SetTabsControl, before the matching buttons or tabs are
 * used. Once a report designer exists, each of its status changes runs DynamicPanelsEnabling,
 * which shows or hides the rich text and chart buttons and falls back to the home panel when the
 * active one disappears. TitleChanged is raised after every tab switch.
 */
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SelectionService = System.ComponentModel.Design.ISelectionService;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using FlatToolBoxControl = GrapeCity.ActiveReports.Design.Advanced.Controls.FlatToolBox;
    internal partial class FlatRibbonTitleControl : UserControl, IColorScheme
    {
        #region Fieds
        /// <summary>
        /// Stays null until SetTabsControl runs; the tab click handlers guard it with a null check.
        /// </summary>
        private FlatTabsControl _tabsControl;
        private FlatToolBoxControl _toolBox;
        private FlatRibbonContainerControl _ribbonContainer;

        /// <summary>
        /// Carries no data, so listeners must read the current tab state themselves.
        /// </summary>
        internal event EventHandler TitleChanged;
        #endregion
        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FlatToolBoxControl ToolBox
        {
            get => _toolBox;
            // Links the toolbox back to this control; assigning null only clears the field.
            set
            {
                _toolBox = value;
                if (_toolBox != null)
                {
                    _toolBox.RibbonTitle = this;
                }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FlatRibbonContainerControl RibbonContainer
        {
            get => _ribbonContainer;
            // Every assignment adds another DesignerChanged handler, and each new report designer
            // then gets DynamicPanelsEnabling on its StatusChanged event.
            set
            {
                _ribbonContainer = value;
                if( _ribbonContainer != null)
                {
                    _ribbonContainer.DesignerChanged += (_, __) =>
                    {
                        if (_ribbonContainer.ReportDesigner != null)
                            _ribbonContainer.ReportDesigner.StatusChanged += DynamicPanelsEnabling;
                    };
                }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FilePanelControl FilePane { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public FlatScriptEditorControl ScriptEditor { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MenuLabelText
        {
            get => menuLabel.Text;
            set => menuLabel.Text = value;
        }
        /// <summary>
        /// Shows the rich text button only when the designer reports that action as enabled, then
        /// shows the chart button only when the selection holds a chart-related component.
        /// </summary>
        private void DynamicPanelsEnabling(object sender, EventArgs e)
        {
            if (_ribbonContainer.ReportDesigner == null)
                return;
            rtbBtn.Visible = _ribbonContainer.ReportDesigner
                            .QueryActionEnabled(DesignerAction.RichTextToolPanel);
            // The rich text panel was showing but its button just vanished, so the home panel is
            // restored, the chart button is hidden and the chart check is skipped.
            if (!rtbBtn.Visible && rtbBtn.Active)
            {
                RibbonContainer.HomePanel.Visible = true;
                RibbonContainer.ReportPanel.Visible = false;
                RibbonContainer.RichTextBoxPanel.Visible = false;
                RibbonContainer.ControlsAlignmentPanel.Visible = false;
                RibbonContainer.ChartPanel.Visible = false;
                rtbBtn.Active = layoutBtn.Active = false;
                homeBtn.Active = true;
                chartBtn.Visible = false;
                return;
            }
            // Walks report site, designer host, then selection service; a null at any step stops
            // here and leaves the chart button as it was.
            var selectionService = (((IComponent)_ribbonContainer.ReportDesigner.Report).Site
                                        ?.GetService(typeof(IDesignerHost)) as IDesignerHost)?
                                        .GetService(typeof(SelectionService)) as SelectionService;
            if (selectionService == null)
                return;
            // An empty selection gives false, so the chart button hides when nothing is selected.
            chartBtn.Visible = selectionService.GetSelectedComponents().Cast<System.ComponentModel.IComponent>()
                .Any(c => DVHelper.IsRelatedToDVChart(c));
            // Same fallback for the chart panel; it also hides the rich text button until the next
            // status change.
            if (!chartBtn.Visible && chartBtn.Active)
            {
                RibbonContainer.HomePanel.Visible = true;
                RibbonContainer.ReportPanel.Visible = false;
                RibbonContainer.RichTextBoxPanel.Visible = false;
                RibbonContainer.ControlsAlignmentPanel.Visible = false;
                RibbonContainer.ChartPanel.Visible = false;
                chartBtn.Active = layoutBtn.Active = false;
                homeBtn.Active = true;
                rtbBtn.Visible = false;
            }
        }
        #endregion
        #region LifeCircle
        /// <summary>
        /// Home starts active, and the rich text and chart buttons stay hidden until
        /// DynamicPanelsEnabling first decides.
        /// </summary>
        public FlatRibbonTitleControl()
        {
            InitializeComponent();
            homeBtn.Active = true;
            fileBtn.blockClick = true;
            scriptEditorBtn.blockClick = true;
            expandToolBoxBtn.blockClick = true;
            InitTabs();
            menuLabel.Visible = false;
            menuLabel.Text = AdvancedResources.Toolbox;
            // Rescales the designer-set menu icon so it matches the current DPI.
            expandToolBoxBtn.BackgroundImage = DpiScaling.ScaleToCurrentDpi(expandToolBoxBtn.BackgroundImage, expandToolBoxBtn.BackgroundImage.Size);
            rtbBtn.Visible = false;
            chartBtn.Visible = false;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Methods
        private void InitTabs()
        {
            propertyGridTab.ClickAction += EnablePropertyGrid;
            libraryTab.ClickAction += EnableLibrary;
            propertyGridTab.SetToolTip(AdvancedResources.PropertyGrid);
            libraryTab.SetToolTip(AdvancedResources.Library);
            toolTip.SetToolTip(expandToolBoxBtn, AdvancedResources.Toolbox);
        }

        /// <summary>
        /// Only the property grid and library values switch a tab; any other value just raises
        /// TitleChanged.
        /// </summary>
        public void ActivateTab(ActiveTab activeTab)
        {
            switch (activeTab)
            {
                case ActiveTab.PropertyGrid:
                    propertyGridTab.ActivateTab();
                    break;
                case ActiveTab.LibraryEditor:
                    libraryTab.ActivateTab();
                    break;
            }

            TitleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Swaps the icon and tooltip between close and menu, rescaling the chosen icon on each
        /// call.
        /// </summary>
        public void SetMenuMode(bool isActive)
        {
            expandToolBoxBtn.BackgroundImage = (isActive ? DpiScaling.ScaleToCurrentDpi(AdvancedResources.close_thin_fill, AdvancedResources.close_thin_fill.Size) : DpiScaling.ScaleToCurrentDpi(AdvancedResources.menu_thin_fill, AdvancedResources.menu_thin_fill.Size));
            toolTip.SetToolTip(expandToolBoxBtn, isActive ? AdvancedResources.Close : AdvancedResources.Toolbox);
        }

        /// <summary>
        /// The label shows only when the panel fits the button and label together; with a 30-wide
        /// button and 60-wide label, width 90 shows it and 89 hides it.
        /// </summary>
        public void SetMenuWidth(int width)
        {
            toolBoxPanel.Width = width;
            menuLabel.Visible = width >= (expandToolBoxBtn.Width + menuLabel.Width);
        }

        /// <summary>
        /// The visibility callbacks are attached here, not in InitTabs, because
        /// SetTabControlVisibility needs _tabsControl set.
        /// </summary>
        internal void SetTabsControl(FlatTabsControl tabsControl)
        {
            _tabsControl = tabsControl;
            propertyGridTab.VisibilityAction += SetTabControlVisibility;
            libraryTab.VisibilityAction += SetTabControlVisibility;
        }

        /// <summary>
        /// Skipping equal values avoids a needless redraw; otherwise the change is wrapped in a
        /// RedrawSuspender on the designer form.
        /// </summary>
        private void SetTabControlVisibility(bool visible)
        {
            if (_tabsControl.Visible != visible)
            {
                using (new RedrawSuspender(DesignerForm.Instance))
                {
                    _tabsControl.Visible = visible;
                }
            }

        }

        /// <summary>
        /// If the property grid tab remains, switching to it replaces the library pane; otherwise
        /// the library tab is deactivated and the tabs control hides if it was showing the library.
        /// </summary>
        internal void HideLibraryTab()
        {
            libraryTab.Visible = false;
            if (propertyGridTab.Visible)
            {
                ShowPropertyGrid();
            }
            else
            {
                libraryTab.Deactivate();
                if (_tabsControl != null && _tabsControl.Visible && _tabsControl.GetActiveTab() == ActiveTab.LibraryEditor)
                    _tabsControl.Visible = false;
            }
        }

        internal void ShowLibraryTab()
        {
            libraryTab.Visible = true;
        }

        /// <summary>
        /// Returns the current panel width plus the gap between the rightmost visible HoverButton
        /// directly in tabPanel and the leftmost visible tab; e.g. width 100, buttons ending at
        /// 400, tabs starting at 700 gives 400.
        /// </summary>
        internal int GetMaxToolBoxPanelWidth()
        {
            var visibleButtons = tabPanel.Controls.OfType<HoverButton>().Where(x => x.Visible);
            // With no visible buttons, the panel's own right edge is used as the start of the gap.
            var right = visibleButtons.Any() ? visibleButtons.Max(x => x.Right) : toolBoxPanel.Right;

            var visibleTabs = tabPanel.Controls.OfType<FlatRibbonTabControl>().Where(x => x.Visible);
            var left = visibleTabs.Any() ? visibleTabs.Min(x => x.Left) : tabPanel.Right;

            return toolBoxPanel.Width + left - right;
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Does nothing when no file pane is assigned.
        /// </summary>
        private void fileBtn_Click(object sender, EventArgs e)
        {
            FilePane?.EnablePanel(true);
        }

        /// <summary>
        /// Each panel handler makes exactly one of the five container panels visible and clears the
        /// Active flag of other buttons.
        /// </summary>
        private void homeBtn_Click(object sender, EventArgs e)
        {
            RibbonContainer.HomePanel.Visible = true;
            RibbonContainer.ReportPanel.Visible = false;
            RibbonContainer.RichTextBoxPanel.Visible = false;
            RibbonContainer.ControlsAlignmentPanel.Visible = false;
            RibbonContainer.ChartPanel.Visible = false;
            reportBtn.Active = rtbBtn.Active = layoutBtn.Active = chartBtn.Active = false;
        }

        private void reportBtn_Click(object sender, EventArgs e)
        {
            RibbonContainer.HomePanel.Visible = false;
            RibbonContainer.ReportPanel.Visible = true;
            RibbonContainer.RichTextBoxPanel.Visible = false;
            RibbonContainer.ControlsAlignmentPanel.Visible = false;
            RibbonContainer.ChartPanel.Visible = false;
            homeBtn.Active = rtbBtn.Active = layoutBtn.Active = chartBtn.Active = false;
        }

        /// <summary>
        /// Drives the property grid tab as if it were clicked, then announces the change.
        /// </summary>
        public void ShowPropertyGrid()
        {
            propertyGridTab.ActivateTabClick(this, EventArgs.Empty);
            TitleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs when the property grid tab is clicked; deactivating the library tab keeps at most
        /// one of the two tabs active.
        /// </summary>
        private void EnablePropertyGrid(bool active)
        {
            _tabsControl?.EnablePropertyGrid(active);

            libraryTab.Deactivate();
            TitleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirror of EnablePropertyGrid for the library pane.
        /// </summary>
        private void EnableLibrary(bool active)
        {
            _tabsControl?.EnableLibraryPanel(active);

            propertyGridTab.Deactivate();
            TitleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Toggles the toolbox size; ToolBox must be assigned before the button is clicked.
        /// </summary>
        private void expandToolBoxBtn_Click(object sender, EventArgs e)
        {
            ToolBox.IsMaximized = !ToolBox.IsMaximized;
        }

        /// <summary>
        /// Applies one theme color to the strip background and to each button and tab in it.
        /// </summary>
        public void SetColor(Color color)
        {
            tabPanel.BackColor = color;
            reportBtn.SetColor(color);
            homeBtn.SetColor(color);
            scriptEditorBtn.SetColor(color);
            fileBtn.SetColor(color);
            rtbBtn.SetColor(color);
            layoutBtn.SetColor(color);
            chartBtn.SetColor(color);
            expandToolBoxBtn.SetColor(color);
            libraryTab.SetColor(color);
            propertyGridTab.SetColor(color);
        }

        /// <summary>
        /// Shows a wait cursor while scripting is enabled; nothing happens if no script editor is
        /// assigned.
        /// </summary>
        private void scriptEditorBtn_Click(object sender, EventArgs e)
        {
            if (ScriptEditor != null)
            {
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                ScriptEditor.EnableScripting(true);
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the rich text panel; the home, report and chart buttons lose their active state.
        /// </summary>
        private void RtbBtn_Click(object sender, EventArgs e)
        {
            RibbonContainer.HomePanel.Visible = false;
            RibbonContainer.ReportPanel.Visible = false;
            RibbonContainer.ChartPanel.Visible = false;
            RibbonContainer.RichTextBoxPanel.Visible = true;
            RibbonContainer.ControlsAlignmentPanel.Visible = false;
            homeBtn.Active = reportBtn.Active = chartBtn.Active = false;
        }

        /// <summary>
        /// Shows the alignment panel and clears only the home and report active flags.
        /// </summary>
        private void aligmentBtn_Click(object sender, EventArgs e)
        {
            RibbonContainer.HomePanel.Visible = false;
            RibbonContainer.ReportPanel.Visible = false;
            RibbonContainer.RichTextBoxPanel.Visible = false;
            RibbonContainer.ChartPanel.Visible = false;
            RibbonContainer.ControlsAlignmentPanel.Visible = true;
            homeBtn.Active = reportBtn.Active = false;
        }
        /// <summary>
        /// Shows the chart panel and clears the report, rich text and home active flags.
        /// </summary>
        private void chartBtn_Click(object sender, EventArgs e)
        {
            RibbonContainer.HomePanel.Visible = false;
            RibbonContainer.ReportPanel.Visible = false;
            RibbonContainer.RichTextBoxPanel.Visible = false;
            RibbonContainer.ControlsAlignmentPanel.Visible = false;
            RibbonContainer.ChartPanel.Visible = true;
            reportBtn.Active = rtbBtn.Active = false;
            homeBtn.Active = false;

        }
        #endregion
    }
}
