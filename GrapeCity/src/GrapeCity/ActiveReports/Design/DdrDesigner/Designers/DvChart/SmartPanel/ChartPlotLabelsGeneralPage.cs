/*
 * Builds the general settings page for the selected plot's data labels as four TypedValueEditor
 * controls: label template, text position, overlapping labels mode and offset. It calls the
 * two-argument ChartPageBase constructor, clears Controls, and adds the editors in that order
 * inside a layout suspension, so text position comes second even though it is built last.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartPlotLabelsGeneralPage : ChartPageBase
  {
    private TypedValueEditor _labeltemplate;
    private TypedValueEditor _overlappingLabels;
    private TypedValueEditor _offset;
    private TypedValueEditor _textPosition;
    private const string _textPositionPropName = "TextPosition";
    private const string _templatePropName = "Template";
    private const string _overlappingLabelsPropName = "OverlappingLabels";
    private const string _offsetPropName = "Offset";

    public ChartPlotLabelsGeneralPage(DvChartDesigner chartDesigner)
      : base(chartDesigner, "PlotLabelsGeneral_Panel")
    {
      InitializeComponent();
    }

    /// <summary>
    /// Each editor edits a property of the selected plot's Labels, named by the constants above.
    /// </summary>
    private void InitializeComponent() {
      var plot = ChartDesigner.SelectedPlot;
      _labeltemplate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.LabelTemplateLabel, plot.Labels, _templatePropName);
      _overlappingLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.OverlappingLabelsModeLabel, plot.Labels, _overlappingLabelsPropName);
      _offset = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.OffsetLabel, plot.Labels, _offsetPropName);
      _textPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.TextPositionLabel, plot.Labels, _textPositionPropName);
      using (new SuspendLayoutTransaction(this)) {
        Controls.Clear();
        Controls.Add(_labeltemplate);
        Controls.Add(_textPosition);
        Controls.Add(_overlappingLabels);
        Controls.Add(_offset);
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotLabelsGeneralContext;
  }
}
