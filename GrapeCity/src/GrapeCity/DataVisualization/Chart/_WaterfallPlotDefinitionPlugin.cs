/*
 * Decides whether a plot option should become a waterfall plot definition. _buildPlotDefinition
 * looks up the data schema for the option's data. It accepts only Bar options that have a
 * waterfall section in the bar config, a category field resolving to at least one hierarchical
 * data field, and no range value encoding. Any other option yields null. The static constructor
 * creates one shared instance, and queryInterface exposes it under its two interface names.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallPlotDefinitionPlugin : IPlotDefinitionBuilder, IPlugin
    {
        public static readonly _WaterfallPlotDefinitionPlugin _defaultPlugin;

        static _WaterfallPlotDefinitionPlugin()
        {
            _defaultPlugin = new _WaterfallPlotDefinitionPlugin();
        }
        public _WaterfallPlotDefinitionPlugin()
        {
            PluginName = "Waterfall";
            PluginType = "Plot";
            priority = 1;
        }
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // The schema is looked up before the type check, so a lookup happens even for options
            // that are then rejected.
            var dataSchema = layoutDefinition._findDataSchema(option.data);

            if (option.type != "Bar")
            {
                return null;
            }

            if (!_isWaterfall(option, dataSchema))
            {
                return null;
            }

            return new _WaterfallPlotDefinition(layoutDefinition, dataSchema, option, null, null);
        }
        protected bool _isWaterfall(IPlotOption option, IDataSchema dataSchema)
        {
            if (option.config.bar.waterfall == null)
            {
                return false;
            }

            var categoryEncodingOption = option.encodings.category;

            // Without a category field the option is rejected, because the category checks below
            // need one.
            if (!_hasDataMember(categoryEncodingOption, dataSchema))
            {
                return false;
            }

            if (_hasRangeValueEncoding(option.encodings.values))
            {
                return false;
            }

            return true;
        }
        private bool _hasDataMember(ICategoryEncodingOption categoryOption, IDataSchema dataSchema)
        {
            if (categoryOption.field == null)
            {
                return false;
            }

            // A field that resolves to zero hierarchical data field definitions counts as missing.
            if (_HierarchicalDataFieldDefinitionListBuilder._dataFieldDefinitionListBuilder._buildHierarchicalDataFieldDefinitionList(categoryOption, dataSchema).Count == 0)
            {
                return false;
            }

            return true;
        }
        private bool _hasRangeValueEncoding(List<IValueEncodingOption> valueOptions)
        {
            foreach (var option in valueOptions)
            {
                // Matching is an exact string compare on the encoding's type name; one range
                // encoding anywhere in the list rules out a waterfall.
                if (option.type == "IRangeFieldValueEncodingOption")
                {
                    return true;
                }
            }

            return false;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Only the exact names "IPlotDefinitionBuilder" and "IPlugin" return this instance; any
        /// other name, including a different casing, gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlotDefinitionBuilder":
                case "IPlugin":
                    {
                        return this;
                    }
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
