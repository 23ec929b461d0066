/*
 * Builds the scale page for the selected axis: a heading plus editors for scale type, minimum,
 * maximum and log base, each bound to the axis property of that name. The log base editor is
 * enabled only while the scale type editor holds Logarithmic. That check runs once after the
 * editors are built and again on every ValueChanged from the scale type editor. The page does not
 * listen for axis type changes, so its controls are built once, in the constructor.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
  internal class ChartAxisScalePage : ChartPageBase
  {
    #region Data Members
    ChildPanelHeadingLabel _headingLabel;
    TypedValueEditor _axisScaleType;
    TypedValueEditor _axisScaleMin;
    TypedValueEditor _axisScaleMax;
    TypedValueEditor _axisScaleLogBase;
    #endregion

    #region Constructors
    public ChartAxisScalePage(DvChartDesigner designer) : base(designer, "AxisScale_Panel")
    {
      InitializeComponent();
    }
    #endregion

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// UpdateLogBaseEditorEnabledStatus reads the scale type editor and writes to the log base
    /// editor, so it runs only after both exist.
    /// </summary>
    void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      
      var axisScaleTypeProperty = ComponentProperty.Create(axis, "Scale");
      _axisScaleType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisScaleTypeLabel, axisScaleTypeProperty);
      _axisScaleType.ValueChanged += AxisScaleType_ValueChanged;

      var axisMinProperty = ComponentProperty.Create(axis, "Min");
      _axisScaleMin = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisMinLabel, axisMinProperty);

      var axisMaxProperty = ComponentProperty.Create(axis, "Max");
      _axisScaleMax = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisMaxLabel, axisMaxProperty);

      var axisLogBaseProperty = ComponentProperty.Create(axis, "LogBase");
      _axisScaleLogBase = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisLogBaseLabel, axisLogBaseProperty);
      UpdateLogBaseEditorEnabledStatus();

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        _headingLabel.Text = DvChartSmartPanel.ScalePageHeading;
        this.Controls.Add(_headingLabel);

        this.Controls.Add(_axisScaleType);
        this.Controls.Add(_axisScaleMin);
        this.Controls.Add(_axisScaleMax);
        this.Controls.Add(_axisScaleLogBase);
      }
    }


    void AxisScaleType_ValueChanged(object sender, EventArgs e)
    {
      UpdateLogBaseEditorEnabledStatus();
    }

    void UpdateLogBaseEditorEnabledStatus()
    {   
      // Value is unboxed straight to ValueScaleType, so the scale type editor must hold that enum.
      ValueScaleType axisScaleType = (ValueScaleType)_axisScaleType.Value;

      if (axisScaleType == ValueScaleType.Logarithmic)
      {
        _axisScaleLogBase.Enabled = true;
      }
      else
      {
        _axisScaleLogBase.Enabled = false;
      }
    }
    #endregion

    #region Properties
    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartAxisScaleContext; }
    }
    #endregion
  }
}
