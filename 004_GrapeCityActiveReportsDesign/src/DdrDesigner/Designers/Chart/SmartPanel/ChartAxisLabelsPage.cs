/*
 * Builds a smart-panel page that edits an axis's label visibility, format, text orientation and
 * font. The editors bind to the selected axis and to a StyleDesigner over its style, and are
 * rebound whenever the axis changes; turning labels off disables the other editors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal class ChartAxisLabelsPage : ChartAxisPageBase
  {
    public ChartAxisLabelsPage(StyleDesigner tempStyle, ChartDesigner chartDesigner, bool isXAxis) : base(chartDesigner, isXAxis, "Labels_Panel")
    {
      InitializeComponent(tempStyle);
      UpdateUI();
    }

    /// <summary>
    /// Clears _isInitialized while wiring so the visibility handler cannot run UpdateUI before
    /// every editor exists; the orientation editor is added only for the bottom axis.
    /// </summary>
    private void InitializeComponent(StyleDesigner tempStyle)
    {
      _isInitialized = false;
      _styleFontEditor = new StyleFontEditor(ServiceProvider, tempStyle, Chart);
      _typedValueShowAxisLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ShowAxisLabelsLabel, SelectedAxis, "Visible");
      _typedValueFormatCode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisLabelsFormatCodeLabel, tempStyle, "Format");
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
          Controls.Add(
            TableLayoutContainer.Create(
              ServiceProvider,
              new TypedValueEditor[,]
              {
                { _typedValueShowAxisLabels }
              }));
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
        UpdateUI();
    }

    private void OnShowAxisLabelsChanged(object sender, EventArgs e)
    {
      if (_isInitialized)
        UpdateUI();
    }

    private void UpdateUI()
    {
      // Value must hold a bool here, or the cast throws.
      bool isVisible = (bool)_typedValueShowAxisLabels.Value;
      _typedValueFormatCode.Enabled = isVisible;
      _typedValueLabelsTextOrientation.Enabled = isVisible;
      _styleFontEditor.Enabled = isVisible;
    }

    public override Guid UserContext
    {
      get
      {
        return IsXAxis ? SmartPanelContexts.ChartXAxisSPLabelsContext : SmartPanelContexts.ChartYAxisSPLabelsContext;
      }
    }

    protected override void OnSelectedAxisChanged()
    {
      _typedValueShowAxisLabels.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Visible");
      // A fresh StyleDesigner wraps the new axis style and shares the chart's Site, so format and
      // font edits reach that axis.
      var tempStyle = new StyleDesigner(SelectedAxis.Style, Chart) { Site = Chart.Site };
      _typedValueFormatCode.ComponentProperty = ComponentProperty.Create(tempStyle, "Format");
      _typedValueLabelsTextOrientation.ComponentProperty = ComponentProperty.Create(SelectedAxis, "LabelsTextOrientation");
      _styleFontEditor.RebindStyle(tempStyle);

      UpdateUI();
    }
  }
}
