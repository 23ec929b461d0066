/*
 * Builds a custom color legend for cartesian plots, other than text cartesian plots, and offers
 * itself as a plugin. The build path first turns away options that are not color encodings. It
 * then filters the color option's items, keeping only those with a title and a rule type that is
 * not already taken and that the built-in custom legend rule collection can resolve. The surviving
 * items and a sort definition go into a _CustomLegendEncodingDefinition.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// Shared default instance of this builder, so callers need not construct their own.
        /// </summary>
        public static readonly _CustomLegendEncodingDefinitionBuilder _defaultPlugin = new _CustomLegendEncodingDefinitionBuilder();

        public _CustomLegendEncodingDefinitionBuilder()
        {
            name = "CustomLegend";
            type = "LegendDefinitionBuilder";
            priority = 1;
        }

        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            // Only cartesian plots qualify, and text cartesian plots are refused; returning null
            // means no custom legend applies.
            if (!(plotDefinition is _BaseCartesianPlotDefinition) || plotDefinition is _TextCartesianPlotDefinition)
            {
                return null;
            }
            var foundLegendType = _legendType(option);
            if (!foundLegendType.HasValue)
            {
                return null;
            }
            var legendType = foundLegendType.Value;
            if (legendType != LegendType.Color)
            {
                return null;
            }
            var colorOption = option as IColorEncodingOption;
            // The cast cannot yield null here, because a Color legend type is only reported for an
            // IColorEncodingOption.
            if (colorOption.items == null || colorOption.items.Count <= 0)
            {
                return null;
            }
            // customRange collects the rule types already accepted, so a repeated rule type keeps
            // only its first item: rule types "a", "b", "a" keep the first two items.
            var customRange = new List<string>();
            var items = colorOption.items;
            items = items.filter((item) =>
            {
                if (item.title == null)
                {
                    return false;
                }
                if (item.ruleType == null)
                {
                    return false;
                }
                if (customRange.indexOf(item.ruleType) >= 0)
                {
                    return false;
                }
                List<IConfigPluginOption> options = new List<IConfigPluginOption>();
                // A null rule means the rule type cannot be resolved for this plot, so the item is
                // dropped.
                if (_BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(plotDefinition, item.ruleType, options, plotDefinition._pluginCollection) == null)
                {
                    return false;
                }
                customRange.push(item.ruleType);
                return true;
            });
            // If every item was filtered out, no legend is built.
            if (items.Count <= 0)
            {
                return null;
            }
            // The sort comes from the color option's sort and field, resolved against the plot's
            // data schema.
            var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorOption.sort, plotDefinition._dataSchema, colorOption.field);
            return new _CustomLegendEncodingDefinition(plotDefinition, legendType, items, option.label, sortDefinition, new _CustomLegendBuilder(adopter));
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public override IQueryInterface queryInterface(string name)
        {
            // Answers to both the plugin and the builder names, while the base class answers only
            // the builder name.
            if (name == "IPlugin" || name == "ILegendEncodingDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
