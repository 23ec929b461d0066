/*
 * Holds the two built-in legend initializer builders in one lazily created, shared instance and
 * asks them in turn for an initializer. _legendInitializer walks the entries that _objects returns
 * for the given plugin options and plugin collection and stops at the first builder that returns a
 * non-null initializer. A null result means no builder could handle the legend model.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInLegendInitializerBuilderCollection :_BuildInObjectCollection<ILegendInitializerBuilder>
  {
    public const string _pluginType = "LegendInitializerBuilder";
    private static _BuildInLegendInitializerBuilderCollection _instance;
    /// <summary>
    /// The type-level lock keeps concurrent first calls from building two instances; both built-in
    /// builders are created once, with the instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInLegendInitializerBuilderCollection _buildInLegnedInitializerBuilders()
    {
      if(_instance == null)
      {
        _instance = new _BuildInLegendInitializerBuilderCollection(
          objects: new List<ILegendInitializerBuilder>()
          {
            new _LegendInitializerBuilder() as ILegendInitializerBuilder,
            new _MergedLegendInitializerBuilder() as ILegendInitializerBuilder
          },
          type:_pluginType
        );
      }
      return _instance;
    }
    public _BuildInLegendInitializerBuilderCollection(List<ILegendInitializerBuilder> objects,string type):base(objects,type)
    {

    }
    /// <summary>
    /// Returns the plugin typed as an initializer builder, or null when it does not implement that
    /// interface.
    /// </summary>
    protected override ILegendInitializerBuilder? _convert(IPlugin plugin)
    {
      if(plugin is ILegendInitializerBuilder)
      {
        return plugin as ILegendInitializerBuilder;
      }
      return null;
    }

    public ILegendInitializer? _legendInitializer(IPlotAreaView plotAreaView,ILegendDataModel legend,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollection)
    {
      ILegendInitializer? _itemInitializer = null;

      foreach(var info in _objects(pluginOptions,pluginCollection))
      {
        // Only the builder is used; the entry's option is not passed on, unlike the definition
        // builders.
        _itemInitializer = info.item._buildLegendInitializer(plotAreaView,legend);
        if(_itemInitializer != null)
        {
          break;
        }
      }

      return _itemInitializer;
    }
  }

}
