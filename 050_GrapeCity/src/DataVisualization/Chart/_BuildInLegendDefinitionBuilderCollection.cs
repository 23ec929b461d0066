/*
 * Holds the built-in legend definition builders in one lazily created, shared instance and asks
 * them in turn for a legend definition. _legendDefinition walks the entries that the inherited
 * _objects returns for the given plugin options and plugin collection. It hands each builder the
 * option paired with it in that entry and stops at the first non-null definition. A null result
 * means no builder produced a definition.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInLegendDefinitionBuilderCollection :_BuildInObjectCollection<ILegendDefinitionBuilder>
  {
    public const string _pluginType = "LegendDefinitionBuilder";
    private static _BuildInLegendDefinitionBuilderCollection _instance;
    /// <summary>
    /// Synchronized on a static method locks on the type, so concurrent first calls still create a
    /// single instance; the four built-in builders are their classes' shared static instances.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInLegendDefinitionBuilderCollection _buildInLegendDefinitionBuilders()
    {
      if(_instance == null)
      {
        _instance = new _BuildInLegendDefinitionBuilderCollection(
          objects:new List<ILegendDefinitionBuilder>()
          {
            _NumbericLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
            _BinItemizedRangeLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
            _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder,
            _ItemizedRangeLegendEncodingDefinitionBuilder._legendEncodingDefinitionBuilder
          },
          _pluginType
        );        
      }
      return _instance;
    }
    public _BuildInLegendDefinitionBuilderCollection(List<ILegendDefinitionBuilder> objects,string type):base(objects,type)
    {

    }
    /// <summary>
    /// Returns the plugin typed as a legend definition builder, or null when it does not implement
    /// that interface.
    /// </summary>
    protected override ILegendDefinitionBuilder? _convert(IPlugin plugin)
    {
      if(plugin is ILegendDefinitionBuilder)
      {
        return plugin as ILegendDefinitionBuilder;
      }
      return null;
    }

    public ILegendDefinition? _legendDefinition(IPlotDefinition plotDefinition,IEncodingOption? encodingOption,IEncodingsDefinitionContext? context,ILegendAdopter? adopter,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollection)
    {
      ILegendDefinition? _legendItemDefintion = null;

      // The first builder that returns a definition wins, so the order of the entries from
      // _objects decides precedence.
      foreach(var info in _objects(pluginOptions,pluginCollection))
      {
        // The adopter goes before the context here, the reverse of this method's own parameter
        // order.
        _legendItemDefintion = info.item._buildLegendDefinition(plotDefinition,encodingOption,adopter,context,info.option);
        if(_legendItemDefintion != null)
        {
          break;
        }
      }
      return _legendItemDefintion;
    }
  }
}
