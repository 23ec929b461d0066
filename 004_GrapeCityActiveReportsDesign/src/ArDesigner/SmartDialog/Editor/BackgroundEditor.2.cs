/*
 * Builds a panel of five property editors for a report control's background. It enables the
 * gradient-style, second-color and pattern editors only when they apply to the selected background
 * style, and re-checks them whenever that style changes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
  internal partial class BackgroundEditor : SmartPanelControlWithColumn
  {
    public BackgroundEditor(IServiceProvider provider, ARControl component)
      : base(provider, component, 2)
    {
    }

    protected override void InitializeComponent()
    {
      base.InitializeComponent();
      _backgroundStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedBackgroundStyleLabel,
        Component, "BackgroundStyle");
      _backgroundStyleEditor.ValueChanged += BackgroundStyle_ValueChanged;
      this.Controls.Add(_backgroundStyleEditor);
      _backColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedBackgroundColorLabel,
        Component, "BackColor");
      this.Controls.Add(_backColorEditor);
      _gradientStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedGradientStyleLabel,
        Component, "GradientStyle");
      _gradientStyleEditor.Enabled = IsGradient;
      this.Controls.Add(_gradientStyleEditor);
      _backColor2Editor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedBackgroundColor2Label,
        Component, "BackColor2");
      _backColor2Editor.Enabled = IsGradient || IsPattern;
      this.Controls.Add(_backColor2Editor);
      _backgroundPatternEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedBackgroundPatternLabel,
        Component, "BackgroundPattern");
      _backgroundPatternEditor.Enabled = IsPattern;
      this.Controls.Add(_backgroundPatternEditor);
    }

    /// <summary>
    /// Reads the property fresh on each call, so the enable checks always reflect the component's
    /// current value.
    /// </summary>
    private bool IsGradient => (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Gradient;
    private bool IsPattern => (BackgroundStyle)_backgroundStyleEditor.ComponentProperty.GetValue() == BackgroundStyle.Pattern;

    /// <summary>
    /// BackColor2 applies to both gradient and pattern, so it stays enabled for either; any other
    /// style disables all three dependent editors.
    /// </summary>
    private void BackgroundStyle_ValueChanged(object sender, EventArgs e)
    {
      _backColor2Editor.Enabled = IsGradient || IsPattern;
      _gradientStyleEditor.Enabled = IsGradient;
      _backgroundPatternEditor.Enabled = IsPattern;
    }
  }
}
