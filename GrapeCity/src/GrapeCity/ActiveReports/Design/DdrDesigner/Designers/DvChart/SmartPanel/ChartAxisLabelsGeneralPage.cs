/*
 * Builds the general label settings page for the selected axis. It has editors for label
 * visibility, format, angle and writing mode, plus a label field editor only for Y axes and a row
 * count editor only when AxisUtils.IsRowCountVisible allows it. Each editor is bound to a named
 * axis property, except writing mode, which is bound to the axis label style. A change of axis
 * type rebuilds the page, so the optional editors appear or disappear.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using AxisType = GrapeCity.DataVisualization.Options.AxisType;
  class ChartAxisLabelsGeneralPage : ChartPageBase
  {
    #region Data Members
    TypedValueEditor _showLabels;
    TypedValueEditor _labelsFormat;
    TypedValueEditor _labelsField;
    TypedValueEditor _labelsAngle;
    TypedValueEditor _labelsWritingMode;
    TypedValueEditor _labelsRowCount;
    AxisDesigner _axis;
    #endregion

    #region Constructors
    public ChartAxisLabelsGeneralPage(DvChartDesigner designer) : base(designer, "AxisLabelsGeneral_Panel")
    {
      InitializeComponent();
    }
    #endregion

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// Optional editors are set to null when they do not apply, so the add step skips them.
    /// Controls are added in a fixed order: visibility, format, field, angle, writing mode, then
    /// row count.
    /// </summary>
    void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;
      // update UI to reflect axis type change
      if (_axis != null)
        _axis.TypeChanged -= Axis_TypeChanged;
      axis.TypeChanged -= Axis_TypeChanged;
      axis.TypeChanged += Axis_TypeChanged;
      _axis = axis;

      var labelsProperty = ComponentProperty.Create(axis, "Labels");
      _showLabels = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ShowLabelsCheckLabel, labelsProperty);

      var labelFormatProperty = ComponentProperty.Create(axis, "Format");
      _labelsFormat = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.FormatLabel, labelFormatProperty);

      if (axis.Type == AxisType.Y)
      {
        var axisValue = ComponentProperty.Create(axis, "LabelField");
        _labelsField = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LabelFieldLabel, axisValue);
      }
      else
      {
        _labelsField = null;
      }

      var labelAngleProperty = ComponentProperty.Create(axis, "LabelAngle");
      _labelsAngle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AngleLabel, labelAngleProperty);

      var labelWritingModeProperty = ComponentProperty.Create(axis.LabelStyle, "WritingMode");
      _labelsWritingMode = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WritingMode, labelWritingModeProperty);

      if (AxisUtils.IsRowCountVisible(axis))
      {
        var labelRowCountProperty = ComponentProperty.Create(axis, "LabelRowCount");
        _labelsRowCount = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.RowCountLabel, labelRowCountProperty);
      }
      else
      {
        _labelsRowCount = null;
      }

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        this.Controls.Add(_showLabels);
        this.Controls.Add(_labelsFormat);

        if (_labelsField != null)
        {
          this.Controls.Add(_labelsField);
        }

        this.Controls.Add(_labelsAngle);
        this.Controls.Add(_labelsWritingMode);

        if (_labelsRowCount != null)
        {
          this.Controls.Add(_labelsRowCount);
        }
      }
    }

    void Axis_TypeChanged(object sender, EventArgs e)
    {
      // re-build UI to reflect new axis type
      this.InitializeComponent();
    }

    /// <summary>
    /// Detaches from the axis tracked by the last rebuild, which may differ from the current
    /// selection.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // clean up axis type event handler
      var axis = _axis;
      if (axis != null)
      {
        axis.TypeChanged -= Axis_TypeChanged;
      }

      base.Dispose(disposing);
    }
    #endregion

    #region Properties
    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartPlotLabelsGeneralContext; }
    }
    #endregion
  }
}
