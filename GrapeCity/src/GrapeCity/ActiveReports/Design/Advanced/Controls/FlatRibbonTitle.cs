/*
 * Acts as the title strip of a ribbon designer. Its tab-like buttons pick which one of the
 * RibbonContainer's five panels (home, report, rich text, alignment, chart) is visible. Its two
 * FlatRibbonTab tabs switch a FlatTabsControl between property grid and library, and the menu
 * button toggles the ToolBox's maximized state. RibbonContainer must be assigned before any panel
 * button is clicked. Once the container reports a designer, DynamicPanelsEnabling runs on each
 * designer status change, showing or hiding the rich-text and chart buttons and falling back to
 * Home when an active button vanishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
  internal partial class FlatRibbonTitle : UserControl, IColorScheme
  {
    /// <summary>
    /// Stays null until SetTabsControl runs; EnablePropertyGrid, EnableLibrary and HideLibraryTab
    /// check for null before using it.
    /// </summary>
    private FlatTabsControl _tabsControl;
    /// <summary>
    /// Raised after the active side tab changes, from ActivateTab, ShowPropertyGrid,
    /// EnablePropertyGrid and EnableLibrary.
    /// </summary>
    internal event EventHandler TitleChanged;

    private FlatToolBox _toolBox;

    public FlatToolBox ToolBox
    {
      get
      {
        return _toolBox;
      }
      // Links the toolbox back to this title so both sides can reach each other; assigning null
      // only clears the local field.
      set
      {
        _toolBox = value;
        if (_toolBox != null)
          _toolBox.RibbonTitle = this;
      }
    }

    private FlatRibbonContainer _ribbonContainer;

    public FlatRibbonContainer RibbonContainer
    {
      get
      {
        return _ribbonContainer;
      }
      // Each time the container reports a new designer, DynamicPanelsEnabling is hooked to that
      // designer's StatusChanged, so button visibility follows whichever designer is current.
      set
      {
        _ribbonContainer = value;
        if(_ribbonContainer != null)
          _ribbonContainer.DesignerChanged += ((a, b) =>
          {
            if (_ribbonContainer.ReportDesigner != null)
              _ribbonContainer.ReportDesigner.StatusChanged += DynamicPanelsEnabling;
          });
      }
    }

    public FilePanel FilePane
    {
      get; set;
    }
    public FlatScriptEditor ScriptEditor
    {
      get; set;
    }

    public string MenuLabelText
    {
      get
      {
        return menuLabel.Text;
      }
      set
      {
        menuLabel.Text = value;
      }
    }

    /// <summary>
    /// Home starts as the active button, and the rich-text and chart buttons stay hidden until
    /// DynamicPanelsEnabling decides the selection supports them.
    /// </summary>
    public FlatRibbonTitle()
    {
      InitializeComponent();
      homeBtn.Active = true;
      fileBtn.blockClick = true;
      scriptEditorBtn.blockClick = true;
      expandToolBoxBtn.blockClick = true;
      InitTabs();
      menuLabel.Visible = false;
      menuLabel.Text = AdvancedResources.Toolbox;
      // The designer-set image is rescaled to the current DPI, matching the scaling SetMenuMode
      // applies when it swaps images.
      expandToolBoxBtn.Image = DpiScaler.ScaleToCurrentDpi(expandToolBoxBtn.Image, expandToolBoxBtn.Image.Size);
      rtbBtn.Visible = false;
      chartBtn.Visible = false;
    }

    /// <summary>
    /// Shows the rich-text button only while the designer has the RTF bullet action enabled, and
    /// the chart button only while every selected component is a chart or a chart part designer.
    /// </summary>
    private void DynamicPanelsEnabling(object a, EventArgs b)
    {
      if (_ribbonContainer.ReportDesigner == null)
        return;

      rtbBtn.Visible = _ribbonContainer.ReportDesigner.QueryActionEnabled(DesignerAction.FormatRTFBullets);
      // If the rich-text button is hidden while active, the ribbon returns to the Home panel and
      // the chart button is hidden too, and the method exits before the selection is checked.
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

      // The selection service is reached through the report's site and its designer host; if any
      // link is missing, the method returns and the chart button keeps its current visibility.
      var selectionService = (((IComponent)_ribbonContainer.ReportDesigner.Report).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.GetService(typeof(ISelectionService)) as ISelectionService;
      if (selectionService == null) return;
      // Starting at true means an empty selection also shows the chart button; a selection of
      // {Chart, PlotDesigner} keeps it true, while {Chart, any other control} sets it false.
      var isDvSelected = true;
      foreach (var component in selectionService.GetSelectedComponents())
      {
        if (component is PageReportModel.DV.Chart ||
                      component is PlotDesigner ||
                      component is AxisDesigner ||
                      component is PlotAreaDesigner ||
                      component is HeaderFooterDesigner)
          continue;
        isDvSelected = false;
        break;
      }
      chartBtn.Visible = isDvSelected;
      // Same fallback as for the rich-text button, so a hidden button can never leave its panel on
      // screen.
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

    private void InitTabs()
    {
      propertyGridTab.ClickAction += EnablePropertyGrid;
      libraryTab.ClickAction += EnableLibrary;
      propertyGridTab.SetToolTip(AdvancedResources.PropertyGrid);
      libraryTab.SetToolTip(AdvancedResources.Library);
      toolTip.SetToolTip(expandToolBoxBtn, AdvancedResources.Toolbox);
    }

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

    public void SetMenuMode(bool menuMode)
    {
      expandToolBoxBtn.Image = menuMode
        ? DpiScaler.ScaleToCurrentDpi(AdvancedResources.close_thin_fill, AdvancedResources.close_thin_fill.Size)
        : DpiScaler.ScaleToCurrentDpi(AdvancedResources.menu_thin_fill, AdvancedResources.menu_thin_fill.Size);
      toolTip.SetToolTip(expandToolBoxBtn, menuMode
        ? AdvancedResources.Close
        : AdvancedResources.Toolbox);
    }

    /// <summary>
    /// The label only appears when the width fits both the button and the label, e.g. a 30-pixel
    /// button and a 60-pixel label need a value of at least 90.
    /// </summary>
    public void SetMenuWidth(int value)
    {
      toolBoxPanel.Width = value;
      menuLabel.Visible = value >= expandToolBoxBtn.Width + menuLabel.Width;
    }

    internal void SetTabsControl(FlatTabsControl tabsControl)
    {
      _tabsControl = tabsControl;
      propertyGridTab.VisibilityAction += SetTabControlVisibility;
      libraryTab.VisibilityAction += SetTabControlVisibility;
    }

    /// <summary>
    /// Returning early when nothing changes avoids suspending form updates for no reason; the
    /// suspender wraps the toggle to limit redraws.
    /// </summary>
    private void SetTabControlVisibility(bool isVisible)
    {
      if (_tabsControl.Visible == isVisible)
        return;
      using (new FormUpdateSuspender(DesignerForm.Instance))
        _tabsControl.Visible = isVisible;
    }

    /// <summary>
    /// If the property grid tab is still visible it becomes active instead. Otherwise the library
    /// tab is deactivated, and the tabs control is hidden only if it was showing the library.
    /// </summary>
    internal void HideLibraryTab()
    {
      libraryTab.Visible = false;
      if (propertyGridTab.Visible)
      {
        ShowPropertyGrid();
        return;
      }

      libraryTab.Deactivate();
      if (_tabsControl != null && _tabsControl.Visible && _tabsControl.GetActiveTab() == ActiveTab.LibraryEditor)
        _tabsControl.Visible = false;
    }

    internal void ShowLibraryTab()
    {
      libraryTab.Visible = true;
    }

    /// <summary>
    /// Adds the free gap between the rightmost visible button and the leftmost visible tab to the
    /// current width. Example: width 200, tabs starting at 700, buttons ending at 500 gives 400.
    /// toolBoxPanel is a Panel, not a HoverButton, so it is not counted among the buttons.
    /// </summary>
    internal int GetMaxToolBoxPanelWidth()
    {
      IEnumerable<HoverButton> visibleHoverButtons = tabPanel.Controls.OfType<HoverButton>().Where(a => a.Visible);
      int maxHoverButtonRight = visibleHoverButtons.Any() ?
        visibleHoverButtons.Max(a => a.Right)
        : toolBoxPanel.Right;

      IEnumerable<FlatRibbonTab> visibleTabs = tabPanel.Controls.OfType<FlatRibbonTab>().Where(a => a.Visible);
      int tabPanelLeft = visibleTabs.Any() ?
        visibleTabs.Min(a => a.Left)
        : tabPanel.Right;
      return toolBoxPanel.Width + tabPanelLeft - maxHoverButtonRight;
    }

    private void fileBtn_Click(object sender, EventArgs e)
    {
      if (FilePane != null)
        FilePane.EnablePanel(true);
    }

    /// <summary>
    /// Each panel button handler shows its own panel, hides the other four and clears the Active
    /// flag of some other buttons; the clicked button's own Active flag is not set here.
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

    public void ShowPropertyGrid()
    {
      // Goes through the same path as a user click on the tab, then notifies listeners.
      propertyGridTab.ActivateTabClick(this, EventArgs.Empty);
      TitleChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called from the property grid tab's ClickAction; deactivating the library tab keeps at most
    /// one side tab active.
    /// </summary>
    private void EnablePropertyGrid(bool enabled)
    {
      _tabsControl?.EnablePropertyGrid(enabled);
      libraryTab.Deactivate();
      TitleChanged?.Invoke(this, EventArgs.Empty);
    }

    private void EnableLibrary(bool enabled)
    {
      _tabsControl?.EnableLibraryPanel(enabled);
      propertyGridTab.Deactivate();
      TitleChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// ToolBox must already be assigned when this button is clicked.
    /// </summary>
    private void expandToolBoxBtn_Click(object sender, EventArgs e)
    {
      ToolBox.IsMaximized = !ToolBox.IsMaximized;
    }

    /// <summary>
    /// Applies one scheme color to the strip background and to the buttons and tabs listed below.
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

    private void scriptEditorBtn_Click(object sender, EventArgs e)
    {
      if (ScriptEditor != null)
      {
        // The wait cursor covers the time EnableScripting takes to open the script editor.
        Cursor = Cursors.WaitCursor;
        ScriptEditor.EnableScripting(true);
        Cursor = Cursors.Default;
      }
    }

    private void RtbBtn_Click(object sender, EventArgs e)
    {
      RibbonContainer.HomePanel.Visible = false;
      RibbonContainer.ReportPanel.Visible = false;
      RibbonContainer.ChartPanel.Visible = false;
      RibbonContainer.RichTextBoxPanel.Visible = true;
      RibbonContainer.ControlsAlignmentPanel.Visible = false;
      homeBtn.Active = reportBtn.Active = chartBtn.Active = false;
    }

    private void aligmentBtn_Click(object sender, EventArgs e)
    {
      RibbonContainer.HomePanel.Visible = false;
      RibbonContainer.ReportPanel.Visible = false;
      RibbonContainer.RichTextBoxPanel.Visible = false;
      RibbonContainer.ChartPanel.Visible = false;
      RibbonContainer.ControlsAlignmentPanel.Visible = true;
      homeBtn.Active = reportBtn.Active = false;
    }

    private void chartBtn_Click(object sender, EventArgs e)
    {
      RibbonContainer.HomePanel.Visible = false;
      RibbonContainer.ReportPanel.Visible = false;
      RibbonContainer.RichTextBoxPanel.Visible = false;
      RibbonContainer.ControlsAlignmentPanel.Visible = false;
      RibbonContainer.ChartPanel.Visible = true;
      homeBtn.Active = reportBtn.Active = rtbBtn.Active = false;
    }
  }
}
