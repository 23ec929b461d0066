using PlayAxis = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IPlayAxis;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Represents the settings to display a timeline ribbon on the right side of the cover flow display.
  /// </summary>
  internal class PlayAxisItem : PlayAxis
  {
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider slider;
    private string dockingOption;

    /// <summary>
    /// Constructor for a PlayAxis, used for timeline navigation.
    /// </summary>
    public PlayAxisItem(GrapeCity.ActiveReports.PageReportModel.PlayAxis playAxis)
    {
      this.Slider = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider) new SliderItem(playAxis.Slider);
      // The docking option is stored as a plain string with no parsing or range check.
      this.DockingOption = playAxis.DockingOption;
    }

    public PlayAxisItem(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider slider, string dockingOption)
    {
      this.Slider = slider;
      this.DockingOption = dockingOption;
    }

    /// <summary>
    /// Defines the Slider that is shown with hotspots located in the cover flow display.
    /// </summary>
    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider Slider
    {
      get => this.slider;
      private set => this.slider = value;
    }

    /// <summary>
    /// Gets a value indicating the PlayAxis DockingOption position.
    /// </summary>
    public string DockingOption
    {
      get => this.dockingOption;
      private set => this.dockingOption = value;
    }
  }
}
