/*
 * Builds the axis-labels page of the chart axis smart panel: a show-labels toggle, plus format
 * code, text orientation and font editors bound by property name to the selected axis or to a
 * style designer. UpdateUI runs once after construction and again on each toggle change, and it
 * enables the other three editors only while labels are shown. When the base class reports a new
 * selected axis, OnSelectedAxisChanged rebinds every editor to that axis and its style, then
 * reapplies the enabled state.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
  internal class ChartAxisLabelsPage : ChartAxisPageBase
  {
    private TypedValueEditor _typedValueShowAxisLabels;
    private TypedValueEditor _typedValueFormatCode;
    private TypedValueEditor _typedValueLabelsTextOrientation;
    private StyleFontEditor _styleFontEditor;
    private ChildPanelHeadingLabel _headingLabel;
    /// <summary>
    /// Stays false while InitializeComponent builds the controls, so a ValueChanged raised during
    /// setup does not run UpdateUI before the constructor calls it.
    /// </summary>
    private bool _isInitialized;

    public ChartAxisLabelsPage(StyleDesigner styleDesigner, ChartDesigner chartDesigner, bool isXAxis)
      : base(chartDesigner, isXAxis, "Labels_Panel")
    {
      InitializeComponent(styleDesigner);
      UpdateUI();
    }

    private void InitializeComponent(StyleDesigner styleDesigner)
    {
      _isInitialized = false;
      _styleFontEditor = new StyleFontEditor(ServiceProvider, styleDesigner, (ReportItem)Chart);
      _typedValueShowAxisLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ShowAxisLabelsLabel, SelectedAxis, "Visible");
      _typedValueFormatCode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisLabelsFormatCodeLabel, (object)styleDesigner, "Format");
      _typedValueLabelsTextOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisLabelsTextOrientationLabel, SelectedAxis, "LabelsTextOrientation");
      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        _headingLabel.Text = ChartAxesSmartPanel.AxisLabelsTitle;
        _typedValueShowAxisLabels.ValueChanged += OnShowAxisLabelsChanged;

        Controls.Add(_headingLabel);
        Controls.Add(_typedValueShowAxisLabels);

        if (IsBottomAxis)
        {
          Controls.Add(TableLayoutContainer.Create(ServiceProvider, new TypedValueEditor[1, 1] { { _typedValueShowAxisLabels } }));
          Controls.Add(_typedValueLabelsTextOrientation);
        }
        else
        {
          Controls.Add(_typedValueShowAxisLabels);
        }

        Controls.Add(_typedValueFormatCode);
        Controls.Add(_styleFontEditor);
      }
      _isInitialized = true;
    }

    private void OnBottomAxisAngledLabelsChanged(object sender, EventArgs e)
    {
      if (_isInitialized)
      {
        UpdateUI();
      }
    }

    private void OnShowAxisLabelsChanged(object sender, EventArgs e)
    {
      if (_isInitialized)
      {
        UpdateUI();
      }
    }

    private void UpdateUI()
    {
      // The cast requires the toggle's Value to be a boxed bool, and a null or other type throws
      // here.
      var showLabels = (bool)_typedValueShowAxisLabels.Value;
      _typedValueFormatCode.Enabled = showLabels;
      _typedValueLabelsTextOrientation.Enabled = showLabels;
      _styleFontEditor.Enabled = showLabels;
    }

    #region ISmartPanel contract
    public override Guid UserContext => IsXAxis
      ? GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartXAxisSPLabelsContext
      : GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartYAxisSPLabelsContext;
    #endregion

    #region SelectedAxisChange
    protected override void OnSelectedAxisChanged()
    {
      _typedValueShowAxisLabels.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Visible");
      // A new StyleDesigner over the newly selected axis's Style takes the place of the one given
      // to the constructor and shares the chart's Site; both the format editor and the font editor
      // bind to it.
      var styleDesigner = new StyleDesigner(SelectedAxis.Style, Chart) { Site = Chart.Site };
      _typedValueFormatCode.ComponentProperty = ComponentProperty.Create(styleDesigner, "Format");
      _typedValueLabelsTextOrientation.ComponentProperty = ComponentProperty.Create(SelectedAxis, "LabelsTextOrientation");
      _styleFontEditor.RebindStyle(styleDesigner);
      UpdateUI();
    }
    #endregion SelectedAxisChange
  }
}
