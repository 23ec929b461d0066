/*
 * Holds the legend-adopter builder plugins and asks them, in the order the inherited _objects call
 * yields them, to build a legend adopter for a plot definition. A lazily created shared instance
 * starts with an empty builder list and the "LegendAdopter" plugin type.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInLegendAdopterBuilderCollection : _BuildInObjectCollection<ILegendAdopterBuilder>
  {
    static _BuildInLegendAdopterBuilderCollection _defaultBuilder;

    public const string _pluginType = "LegendAdopter";

    public static _BuildInLegendAdopterBuilderCollection _defaultBuilders()
    {
      // The lock makes concurrent first callers create one shared instance, and every later call
      // returns that same object.
      lock (typeof(_BuildInLegendAdopterBuilderCollection))
      {
        if (_defaultBuilder == null)
        {
          _defaultBuilder = new _BuildInLegendAdopterBuilderCollection(new List<ILegendAdopterBuilder>(), _pluginType);
        }
      }
      return _defaultBuilder;
    }

    public _BuildInLegendAdopterBuilderCollection(List<ILegendAdopterBuilder> objects, string type) : base(objects, type)
    {
    }

    /// <summary>
    /// Plugins that do not implement ILegendAdopterBuilder map to null.
    /// </summary>
    protected override ILegendAdopterBuilder _convert(IPlugin plugin)
    {
      if (plugin is ILegendAdopterBuilder)
      {
        return plugin as ILegendAdopterBuilder;
      }
      return null;
    }

    public ILegendAdopter _legendAdopters(IPlotDefinition plotDefinition, List<IConfigPluginOption> options, GrapeCity.DataVisualization.Chart.PluginCollection pluginCollection)
    {
      // The first builder that returns a non-null adopter wins and later builders are not asked;
      // null comes back when none does or the sequence is empty.
      foreach (var obj in this._objects(options, pluginCollection))
      {
        ILegendAdopter legendAdopter = obj.item._buildLegendAdopter(plotDefinition);
        if (legendAdopter != null)
        {
          return legendAdopter;
        }
      }
      return null;
    }
  }
}
