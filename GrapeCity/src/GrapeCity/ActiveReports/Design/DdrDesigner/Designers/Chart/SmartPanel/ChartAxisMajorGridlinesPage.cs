/*
 * Builds the major-gridlines page of the chart axis smart panel: a show-gridlines toggle plus
 * interval, tick mark and border style editors. They are bound by property name to the selected
 * axis, to its MajorGridLines object, or to a style designer over the gridlines' style. UpdateUI
 * enables the three dependent editors only while the toggle is on, and it runs after construction
 * and on each toggle change. OnSelectedAxisChanged rebinds all four editors to the newly selected
 * axis and then reapplies that enabled state.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal class ChartAxisMajorGridlinesPage : ChartAxisPageBase
  {
    private TypedValueEditor _typedValueShowGridLines;
    private TypedValueEditor _typedValueInterval;
    private StyleBorderEditor _styleBorderEditor;
    private TypedValueEditor _typedValueTickMark;
    private ChildPanelHeadingLabel _headingLabel;
    /// <summary>
    /// Stays false until every control has been added, so the ValueChanged handler skips UpdateUI
    /// during setup.
    /// </summary>
    private bool _isInitialized;

    public ChartAxisMajorGridlinesPage(ChartDesigner chartDesigner) : this(chartDesigner, false) { }

    public ChartAxisMajorGridlinesPage(ChartDesigner chartDesigner, bool isXAxis)
      : base(chartDesigner, isXAxis, "MajorGridLines_Panel")
    {
      InitializeComponent();
      UpdateUI();
    }

    private void InitializeComponent()
    {
      _isInitialized = false;
      var styleDesigner = new StyleDesigner(SelectedAxis.MajorGridLines.Style, Chart) { Site = Chart.Site };
      _styleBorderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart);
      _typedValueShowGridLines = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisShowMajorGridlinesLabel, SelectedAxis.MajorGridLines, "ShowGridLines");
      _typedValueInterval = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisGridlineIntervalLabel, SelectedAxis, "MajorInterval");
      _typedValueTickMark = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisTickMarkLabel, SelectedAxis, "MajorTickMarks");
      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        _headingLabel.Text = ChartAxesSmartPanel.AxisMajorGridlinesTitle;
        _typedValueShowGridLines.ValueChanged += OnShowGridLinesValueChanged;
        Controls.Add(_headingLabel);
        Controls.Add(_typedValueShowGridLines);
        Controls.Add(_typedValueInterval);
        Controls.Add(_styleBorderEditor);
        Controls.Add(_typedValueTickMark);
      }
      _isInitialized = true;
    }

    private void OnShowGridLinesValueChanged(object sender, EventArgs e)
    {
      if (_isInitialized)
      {
        UpdateUI();
      }
    }

    private void UpdateUI()
    {
      // The cast requires the toggle's Value to be a boxed bool.
      bool showGridlines = (bool)_typedValueShowGridLines.Value;
      _typedValueInterval.Enabled = showGridlines;
      _typedValueTickMark.Enabled = showGridlines;
      _styleBorderEditor.Enabled = showGridlines;
    }

    #region ISmartPanel contract
    public override Guid UserContext => IsXAxis
      ? GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartXAxisSPMajorGridLinesContext
      : GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartYAxisSPMajorGridLinesContext;
    #endregion

    #region SelectedAxisChange
    protected override void OnSelectedAxisChanged()
    {
      // The gridline style lives on SelectedAxis.MajorGridLines.Style, so a fresh StyleDesigner
      // sharing the chart's Site is built for the new axis before the border editor is rebound to
      // it.
      var styleDesigner = new StyleDesigner(SelectedAxis.MajorGridLines.Style, Chart) { Site = Chart.Site };
      _styleBorderEditor.RebindStyle(styleDesigner);
      _typedValueShowGridLines.ComponentProperty = ComponentProperty.Create(SelectedAxis.MajorGridLines, "ShowGridLines");
      _typedValueInterval.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MajorInterval");
      _typedValueTickMark.ComponentProperty = ComponentProperty.Create(SelectedAxis, "MajorTickMarks");
      UpdateUI();
    }
    #endregion SelectedAxisChange
  }
}
