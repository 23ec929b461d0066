/*
 * Abstract base for axis definitions that stores the axis option, its orientation and a view
 * builder, and takes its plugin collection from the coordinate system definition it belongs to.
 * Its queryInterface method exposes the view builder through a string-keyed lookup.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _AxisDefinition : IAxisDefinition, IQueryInterface
  {
    public _AxisDefinition(
      ICoordinateSystemDefinition coordinateSystemDefinition,
      Options.IAxisOption option, Orientation orientation, IAxisViewBuilder axisViewBuilder)
    {
      this._option = option;
      this._orientation = orientation;
      this._axisViewBuilder = axisViewBuilder;
      // The plugin collection is not a constructor argument of its own; it comes from the
      // coordinate system definition, so the axis uses the same collection as that system.
      this._pluginCollection = coordinateSystemDefinition._pluginCollection;
    }

    public Options.IAxisOption _option
    {
      get;
      private set;
    }

    private readonly IAxisViewBuilder _axisViewBuilder;

    public PluginCollection _pluginCollection
    {
      get;
      private set;
    }

    public string _coordinateSystemType
    {
      get;
      private set;
    }

    public Orientation _orientation
    {
      get;
      private set;
    }

    public double _getDefaultTitlePadding()
    {
      return 2;
    }

    public double _getDefaultLabelPadding()
    {
      return 2;
    }

    /// <summary>
    /// Matches only the exact string "IAxisViewBuilder"; any other name gives null. The stored
    /// builder can itself be null, since both axis definition builders here pass null for it.
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      if (name == "IAxisViewBuilder")
      {
        return this._axisViewBuilder;
      }

      return null;
    }
  }
}
