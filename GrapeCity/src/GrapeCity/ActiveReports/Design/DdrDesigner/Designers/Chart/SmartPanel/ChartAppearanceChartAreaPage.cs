/*
 * Builds the chart-area smart-panel page, which holds a heading, a border editor and a
 * background-fill editor. Both editors are created with the chart designer's StyleDesigner and the
 * chart.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  /// <summary>
  /// Smart-panel page for the chart area border and background fill, both edited through the chart
  /// designer's style designer.
  /// </summary>
  internal class ChartAppearanceChartAreaPage : ChartPageBase
  {
    private StyleBorderEditor _styleBorderEditor;
    private StyleBackgroundFillEditor _styleFillEditor;
    
    private ChildPanelHeadingLabel _headingLabel;

    public ChartAppearanceChartAreaPage(ChartDesigner chartDesigner)
 : base(chartDesigner, "Area_Panel")
    {
      InitializeComponent();
    }
    /// <summary>
    /// Clearing Controls first leaves the page with only the heading and the two editors, in that
    /// order.
    /// </summary>
    private void InitializeComponent()
    {
      this._styleBorderEditor = new StyleBorderEditor(ServiceProvider,
        ChartDesigner.StyleDesigner, Chart);
      this._styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider,
        ChartDesigner.StyleDesigner, Chart);
      this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        _headingLabel.Text = ChartAppearanceSmartPanel.AppearanceChartAreaTitle;
        Controls.Add(_headingLabel);
        Controls.Add(_styleBorderEditor);
        Controls.Add(_styleFillEditor);
      }
    }
    /// <summary>
    /// Selects the smart-panel context GUID for the chart-area page.
    /// </summary>
    public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartAppearanceSPChartAreaContext;
    
  }
}
