/*
 * Builds the page for the look of the selected plot's data labels. It holds a background color
 * editor, a font editor over the label style, and line style editors for the label border and the
 * connecting line. The page passes false and its panel name to ChartPageBase, builds the editors,
 * and stacks them in one scrolling layout.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
  internal class ChartPlotLabelsAppearancePage : ChartPageBase
  {
    private StyleFontEditor _styleFontEditor;
    private TypedValueEditor _backgroundColor;
    private LineStyleEditor _borderEditor;
    private LineStyleEditor _connectingLineEditor;
    /// <summary>
    /// Name of the Labels property that _backgroundColor is bound to.
    /// </summary>
    private const string _backgroundColorPropName = "BackgroundColor";

    public ChartPlotLabelsAppearancePage(DvChartDesigner chartDesigner)
      : base(chartDesigner, false, "PlotLabelsAppearance_Panel")
    {
      InitializeComponent();
    }

    /// <summary>
    /// Every editor is bound to the plot that was selected when the page was built; it does not
    /// follow later selection changes.
    /// </summary>
    private void InitializeComponent()
    {
      var plot = ChartDesigner.SelectedPlot;
      _backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.BackGroundColorLabel, plot.Labels, _backgroundColorPropName);
      _styleFontEditor = new StyleFontEditor(ServiceProvider, plot.Labels.Style, Chart, true, true, true);
      _borderEditor = new LineStyleEditor(ServiceProvider, plot.Labels.Border, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.BorderGroupLabel);
      _connectingLineEditor = new LineStyleEditor(ServiceProvider, plot.Labels.Line, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.ConnectingLineGroupLabel);
      using (new SuspendLayoutTransaction(this, true)) {
        Controls.Clear();
        Controls.Add(Stack(true, _backgroundColor, _styleFontEditor, _borderEditor, _connectingLineEditor));
        AutoScroll = true;
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotLabelsAppearanceContext;
  }
}
