using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Base class of OverlayDefinition
  /// </summary>
  public abstract class _BaseOverlayDefinition<TOption> : IOverlayDefinition where TOption : IOption
  {
    TOption _theOption;
    /// <summary>
    /// get the overlay option
    /// </summary>
    public TOption _option
    {
      get => _theOption;
      private set
      {
        _theOption = value;
      }
    }

    IConfigOption _dvOption;
    /// <summary>
    /// Get the config option
    /// </summary>
    public IConfigOption _dvConfigOption
    {
      get => _dvOption;
      private set
      {
        _dvOption = value;
      }
    }

    IPlotConfigOption _plotOption;
    /// <summary>
    /// Get the plot config option
    /// </summary>
    public IPlotConfigOption _plotConfigOption
    {
      get => _plotOption;
      private set
      {
        _plotOption = value;
      }
    }

    PluginCollection _thePluginCollection;
    /// <summary>
    /// Get plugin collection
    /// </summary>
    public PluginCollection _pluginCollection
    {
      get => _thePluginCollection;
      private set
      {
        _thePluginCollection = value;
      }
    }

    IImageProvider _theImageProvider;
    /// <summary>
    /// Get the image provider
    /// </summary>
    public IImageProvider _imageProvider
    {
      get => _theImageProvider;
      private set
      {
        _theImageProvider = value;
      }
    }

    /// <summary>
    /// Construct a base overlay definition with the plotdefinition,option,overlay display
    /// </summary>
    /// <param name="plotDefinition">definition object of the plot</param>
    /// <param name="option">the overlay option</param>
    /// <param name="display">overlay's display (front behind)</param>
    public _BaseOverlayDefinition(IPlotDefinition plotDefinition, TOption option, Options.OverlayDisplay display)
    {
      // Config, image provider, plot config and plugins are copied from the plot definition at
      // construction, so later changes to the plot definition are not seen here.
      _dvConfigOption = plotDefinition._dvConfigOption;
      _imageProvider = plotDefinition._imageProvider;
      _plotConfigOption = plotDefinition._plotConfigOption;
      _pluginCollection = plotDefinition._pluginCollection;
      _option = option;
      // Display is fixed at construction; the setter is private.
      _display = display;
    }
    Options.OverlayDisplay _theDisplay;
    /// <summary>
    /// Get the overlay's display (front behind)
    /// </summary>
    public Options.OverlayDisplay _display
    {
      get => _theDisplay;
      private set
      {
        _theDisplay = value;
      }
    }

    /// <summary>
    /// Get the overlay option
    /// </summary>
    public IOption _getOption()
    {
      return _option;
    }

    /// <summary>
    /// Create overlay view
    /// </summary>
    /// <param name="plotView">the plotview relative with </param>
    public virtual IOverlayView _buildOverlayView(IPlotView plotView)
    {
      // Base definitions build no view; subclasses override to return one, and null means no
      // overlay for that plot.
      return null;
    }
    /// <summary>
    /// Get QueryInterface by name
    /// </summary>
    public virtual IQueryInterface queryInterface(string name)
    {
      // Only IOverlayDefinition is answered, returning this instance; every other name gives null.
      if (name == nameof(IOverlayDefinition))
      {
        return this;
      }
      return null;
    }

  }
}
