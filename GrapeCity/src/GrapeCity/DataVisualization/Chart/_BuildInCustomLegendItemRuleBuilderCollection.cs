/*
 * Keeps one shared collection of custom legend item rule builders, registered under the plugin
 * type "LegendItemRule", and asks them in turn for a legend item rule. _convert admits a plugin
 * only if it implements the builder interface. _rule walks the builders that the base _objects
 * yields for the options and plugin collection, and returns the first non-null rule.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInCustomLegendItemRuleBuilderCollection : _BuildInObjectCollection<ICustomLegendItemRuleBuilder>
  {
    private static _BuildInCustomLegendItemRuleBuilderCollection _defaultInstance;
    public const string _pluginType = "LegendItemRule";
    /// <summary>
    /// Synchronized makes concurrent first calls create only one shared instance, which starts with
    /// an empty builder list.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static _BuildInCustomLegendItemRuleBuilderCollection _defaultBuildInCustomLegendItemRuleBuilders()
    {
      if (_defaultInstance == null)
      {
        _defaultInstance = new _BuildInCustomLegendItemRuleBuilderCollection(new System.Collections.Generic.List<ICustomLegendItemRuleBuilder>(), _pluginType);
      }

      return _defaultInstance;
    }

    public _BuildInCustomLegendItemRuleBuilderCollection(System.Collections.Generic.List<ICustomLegendItemRuleBuilder> objects, string type) : base(objects, type)
    {
    }

    protected override ICustomLegendItemRuleBuilder _convert(IPlugin plugin)
    {
      // The body returns on its first pass, so this works as a type test that gives null for
      // non-builders.
      while ((plugin as ICustomLegendItemRuleBuilder) != null)
      {
        return (plugin as ICustomLegendItemRuleBuilder);
      }

      return null;
    }

    public ICustomLegendItemRule _rule(IPlotDefinition plotDefinition, string type, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
    {
      ICustomLegendItemRule returnValue = null;
      foreach (var e in _objects(options, pluginCollection))
      {
        var rule = e.item.buildRule(plotDefinition, type);
        // Builders returning null are skipped; if all do, or none is yielded, the result is null.
        if (rule != null)
        {
          returnValue = rule;
          break;
        }
      }
      return returnValue;
    }
  }
}
