/*
 * Decides whether a plot option describes a waterfall chart and, if so, builds its plot
 * definition. The builder resolves the option's data schema, then requires the option type "Bar",
 * a non-null bar waterfall config, a category encoding whose field resolves to at least one
 * hierarchical data field, and no range value encodings. If any check fails, it returns null.
 * queryInterface exposes the same instance as both a plot definition builder and a plugin.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart.Styles;
using GrapeCity.DataVisualization.Options;

using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public class _WaterfallPlotDefinitionPlugin : IPlotDefinitionBuilder
    {
        /// <summary>
        /// This is a shared instance. The constructor always sets the same name, type and priority,
        /// so every instance is alike.
        /// </summary>
        public static readonly _WaterfallPlotDefinitionPlugin _defaultPlugin = new _WaterfallPlotDefinitionPlugin();

        private string _name;
        private string _type;
        private double _priority;

        public string name { 
            get { return this._name; }
            private set { this._name = value; }
        }
        public  string type { 
            get { return this._type; }
            private set { this._type = value; }
        }
        public double priority { 
            get { return this._priority; }
            private set { this._priority = value; }
        }

        public _WaterfallPlotDefinitionPlugin() {
            this.name = "Waterfall";
            this.type = "Plot";
            this.priority = 1;
        }
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context) {
            var dataSchema = layoutDefinition._findDataSchema(option.data);
            
            // Because && short-circuits, options that are not bars never reach _isWaterfall or its
            // access to the waterfall config.
            if (option.type == "Bar" && this._isWaterfall(option, dataSchema)) {
                return new _WaterfallPlotDefinition(layoutDefinition, dataSchema, option, null, null);

            }
            return null;
        }

        protected Boolean _isWaterfall(IPlotOption option, IDataSchema dataSchema)
        {
            var config = option.config.bar.waterfall;
            // A missing waterfall section means the option is a plain bar plot.
            if (config == null)
            {
                return false;
            }
            var categoryEncoding = option.encodings.category;
            if(this._isEncodingFieldNullOrEmpty(categoryEncoding, dataSchema))
            {
                return false;
            }
            var valueEncodings = option.encodings.values;
            if (!this._isValueEncodingFieldValid(valueEncodings))
            {
            return false;
            }
            return true;
        }

        private Boolean _isEncodingFieldNullOrEmpty(ICategoryEncodingOption categoryEncoding, IDataSchema dataSchema)
        {
            if (categoryEncoding.field == null) return true;
            // A non-null field still fails if resolving it against the schema gives an empty
            // definition list.
            var cetagoryDfDefinitions = _HierarchicalDataFieldDefinitionListBuilder._dataFieldDefinitionListBuilder._buildHierarchicalDataFieldDefinitionList(categoryEncoding, dataSchema);
            if(cetagoryDfDefinitions.Count == 0) return true;
            return false;
        }
          
        private Boolean _isValueEncodingFieldValid(List<IValueEncodingOption> valueEncodings)
        {
            var hasRangeEncoding = false;
            foreach (var item in valueEncodings)
            {
            // Value encodings are matched by their type string. One range encoding is enough to
            // reject the plot, and an empty list passes.
            if (item.type == "IRangeFieldValueEncodingOption")
            {
                hasRangeEncoding = true;
                break;
            }
            }
            if (hasRangeEncoding) return false;
            return true;
        }

        /// <summary>
        /// Returns this for either of the two supported interface names and null for any other
        /// name, so callers must check the result.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "IPlotDefinitionBuilder") {
                return this;
            }
            if (name == "IPlugin") {
                return this;
            }
            return null;
        }
    }
}
