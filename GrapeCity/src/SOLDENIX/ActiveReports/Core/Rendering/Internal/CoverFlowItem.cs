using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using INavigationItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.INavigationItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Defines settings to display images as part of transforming a Tablix item to a CoverFlow.
  /// </summary>
  internal class CoverFlowItem : GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ICoverFlow
  {
    private INavigationItem navigationItem;
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider slider;

    /// <summary>CoverFlow constructor.</summary>
    public CoverFlowItem(IReportRenderingContext context, GrapeCity.ActiveReports.PageReportModel.CoverFlow coverFlow, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
    {
      // The navigation report item is created through the rendering context within the given data
      // scope; the slider only copies model values.
      this.NavigationItem = (INavigationItem) new NavigationItemData(context, coverFlow.NavigationItem, dataScope);
      this.Slider = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider) new SliderItem(coverFlow.Slider);
    }

    /// <summary>
    /// Takes already built parts directly, so nothing is created from a model or resolved against a
    /// data scope.
    /// </summary>
    public CoverFlowItem(INavigationItem navigationItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider slider)
    {
      this.NavigationItem = navigationItem;
      this.Slider = slider;
    }

    /// <summary>
    /// Defines a TextBox that will be displayed below the cover flow.
    /// </summary>
    public INavigationItem NavigationItem
    {
      get => this.navigationItem;
      private set => this.navigationItem = value;
    }

    /// <summary>Gets the Slider of the cover flow.</summary>
    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ISlider Slider
    {
      get => this.slider;
      private set => this.slider = value;
    }
  }
}
