using Slider = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Defines a Slider in a CoverFlow. A Slider is a control
  /// that is used for indexed cover flow navigation.
  /// </summary>
  internal class SliderItem : Slider
  {
    private bool hidden;
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ILabelData labelData;

    /// <summary>
    /// Constructor for a slider, used to create navigation labels.
    /// </summary>
    public SliderItem(GrapeCity.ActiveReports.PageReportModel.Slider slider)
    {
      this.Hidden = slider.Hidden;
      this.LabelData = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ILabelData) new LabelDataItem(slider.LabelData);
    }

    /// <summary>
    /// Uses the label data as passed, with no copy and no null check.
    /// </summary>
    public SliderItem(bool hidden, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ILabelData labelData)
    {
      this.Hidden = hidden;
      this.LabelData = labelData;
    }

    /// <summary>
    /// Gets a value indicating whether the Slider Value is hidden.
    /// </summary>
    public bool Hidden
    {
      get => this.hidden;
      private set => this.hidden = value;
    }

    /// <summary>Gets the label data for a Slider.</summary>
    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ILabelData LabelData
    {
      get => this.labelData;
      private set => this.labelData = value;
    }
  }
}
