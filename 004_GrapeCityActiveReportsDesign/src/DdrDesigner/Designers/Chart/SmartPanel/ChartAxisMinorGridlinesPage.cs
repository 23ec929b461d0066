/*
 * Edits the minor gridlines of the chart axis currently selected in the smart panel: a show
 * toggle, the minor interval, the gridline border style and the minor tick marks. The constructor
 * builds the editors, then calls UpdateUI so the dependent editors start enabled only when the
 * toggle is on. When the selected axis changes, each editor is rebound to the minor gridline and
 * interval properties of the new axis.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal class ChartAxisMinorGridlinesPage : ChartAxisPageBase
  {
    private TypedValueEditor _typedValueShowGridLines;
    private TypedValueEditor _typedValueInterval;
    private StyleBorderEditor _styleBorderEditor;
    private TypedValueEditor _typedValueTickMark;
    private ChildPanelHeadingLabel _headingLabel;
    /// <summary>
    /// Set to true only at the end of InitializeComponent, so toggle changes raised while the page
    /// is still being built do not reach UpdateUI.
    /// </summary>
    private bool _isInitialized;

    public ChartAxisMinorGridlinesPage(ChartDesigner chartDesigner)
      : this(chartDesigner, false)
    {
    }

    public ChartAxisMinorGridlinesPage(ChartDesigner chartDesigner, bool isCategoryAxis)
      : base(chartDesigner, isCategoryAxis, "MinorGridLines_Panel")
    {
      this.InitializeComponent();
      this.UpdateUI();
    }

    private void InitializeComponent()
    {
      this._isInitialized = false;

      var gridlinesStyle = this.SelectedAxis.MinorGridLines.Style;
      var styleDesigner = new StyleDesigner(gridlinesStyle, Chart)
      {
        Site = Chart.Site
      };

      this._styleBorderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart);

      this._typedValueShowGridLines = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
        Design.Resources.SmartPanels.ChartAxes.ChartAxisShowMinorGridlinesLabel, SelectedAxis.MinorGridLines, "ShowGridLines");
      this._typedValueInterval = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
        Design.Resources.SmartPanels.ChartAxes.ChartAxisGridlineIntervalLabel, SelectedAxis, "MinorInterval");
      this._typedValueTickMark = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
        Design.Resources.SmartPanels.ChartAxes.ChartAxisTickMarkLabel, SelectedAxis, nameof(SelectedAxis.MinorTickMarks));
      this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

      using (new Design.Controls.SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        this._headingLabel.Text = Design.Resources.SmartPanels.ChartAxes.AxisMinorGridlinesTitle;
        this._typedValueShowGridLines.ValueChanged += OnShowGridLinesValueChanged;

        this.Controls.Add(this._headingLabel);
        this.Controls.Add(this._typedValueShowGridLines);
        this.Controls.Add(this._typedValueInterval);
        this.Controls.Add(this._styleBorderEditor);
        this.Controls.Add(this._typedValueTickMark);
      }

      this._isInitialized = true;
    }

    private void OnShowGridLinesValueChanged(object sender, EventArgs e)
    {
      if (this._isInitialized)
        this.UpdateUI();
    }

    private void UpdateUI()
    {
      // A false toggle disables the interval, tick mark and border editors together.
      var value = (bool) this._typedValueShowGridLines.Value;

      this._typedValueInterval.Enabled = value;
      this._typedValueTickMark.Enabled = value;
      this._styleBorderEditor.Enabled = value;
    }

    public override Guid UserContext =>
      this.IsXAxis ? SmartPanelContexts.ChartXAxisSPMinorGridLinesContext : SmartPanelContexts.ChartYAxisSPMinorGridLinesContext;

    protected override void OnSelectedAxisChanged()
    {
      var styleDesigner = new StyleDesigner(this.SelectedAxis.MinorGridLines.Style, this.Chart)
      {
        Site = this.Chart.Site
      };
      // The border editor gets a new StyleDesigner built on the new axis's minor gridline style,
      // since the old one wraps the previous axis.
      this._styleBorderEditor.RebindStyle(styleDesigner);
      this._typedValueShowGridLines.ComponentProperty = ComponentProperty.Create(this.SelectedAxis.MinorGridLines, "ShowGridLines");
      this._typedValueInterval.ComponentProperty = ComponentProperty.Create(this.SelectedAxis, "MinorInterval");
      this._typedValueTickMark.ComponentProperty = ComponentProperty.Create(this.SelectedAxis, nameof(SelectedAxis.MinorTickMarks));
      this.UpdateUI();
    }
  }
}
