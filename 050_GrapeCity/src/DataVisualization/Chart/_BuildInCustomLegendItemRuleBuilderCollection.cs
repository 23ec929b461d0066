/*
 * Supplies one shared collection of legend item rule builders and turns a plot definition into the
 * first custom legend item rule any of them produces. The instance is created lazily with an empty
 * list and the "LegendItemRule" plugin type, and the base collection supplies the builders that
 * _rule walks.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Interfaces;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInCustomLegendItemRuleBuilderCollection : _BuildInObjectCollection<ICustomLegendItemRuleBuilder>
    {
        private static _BuildInCustomLegendItemRuleBuilderCollection _instance = null;

        public const string _pluginType = "LegendItemRule";

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent first calls still
        /// create only one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInCustomLegendItemRuleBuilderCollection _defaultBuildInCustomLegendItemRuleBuilders()
        {
            if (_instance == null)
            {
              
                _instance = new _BuildInCustomLegendItemRuleBuilderCollection(new List<ICustomLegendItemRuleBuilder>(), _pluginType);                

            }
            return _instance;
        }

        public _BuildInCustomLegendItemRuleBuilderCollection(List<ICustomLegendItemRuleBuilder> objects, string type) : base(objects, type)
        {

        }


        /// <summary>
        /// Plugins that do not implement the builder interface map to null.
        /// </summary>
        protected override ICustomLegendItemRuleBuilder _convert(IPlugin plugin)
        {
            
            if (plugin is ICustomLegendItemRuleBuilder)
            {
                return plugin as ICustomLegendItemRuleBuilder;
            }
            return null;
        }

        public ICustomLegendItemRule _rule(IPlotDefinition plotDefinition, string type, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            ICustomLegendItemRule rule = null;
            // Builders are tried in the order _objects yields them, and the first non-null rule
            // wins. Null comes back when no builder produces a rule.
            foreach (var item in _objects(options, pluginCollection))
            {
                rule = item.item.buildRule(plotDefinition, type);
                if (rule != null)
                {
                    return rule;
                }
            }
            return null;
        }
    }
}
