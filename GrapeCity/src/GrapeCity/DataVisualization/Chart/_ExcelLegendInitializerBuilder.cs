/*
 * Chooses which Excel-style legend initializer to create for a legend data model, and answers
 * interface queries so a plugin host can find this builder. A single legend gives an
 * _ExcelLegendInitializer, a merged value legend gives an _ExcelMergedValueLegendInitializer, and
 * every other model gives null, so no initializer is built for it.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance that carries the fixed name, type and zero priority set by the
        /// constructor. Those values have private setters and are never changed afterwards.
        /// </summary>
        public static readonly _ExcelLegendInitializerBuilder _defaultPlugin = new _ExcelLegendInitializerBuilder();
        private string _pluginName;
        private string _pluginType;
        private double _priority;
        public _ExcelLegendInitializerBuilder()
        {
            PluginName = "ExcelLegendInitializer";
            PluginType = "LegendInitializerBuilder";
            priority = 0;
        }
        public string PluginName
        {
            get { return _pluginName; }
            private set { _pluginName = value; }
        }
        public string PluginType
        {
            get { return _pluginType; }
            private set { _pluginType = value; }
        }
        public double priority
        {
            get { return _priority; }
            private set { _priority = value; }
        }
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // The model and its definition must both be the concrete single-field value types. If
            // either check fails, the result is null even though the legend is a single legend.
            if (legend is ISingleLegendDataModel)
            {
                var legendDataModel = legend as ISingleLegendDataModel;
                var definition = legendDataModel._definition;
                if (!(legendDataModel is _ValueDataPointItemizedLegendDataModel) || !(definition is _SingleDataFieldLegendEncodingDefinition))
                {
                    return null;
                }
                return new _ExcelLegendInitializer(plotAreaView, legendDataModel as _ValueDataPointItemizedLegendDataModel, definition as _SingleDataFieldLegendEncodingDefinition);
            }
            else if (legend is IMergedLegendDataModel)
            {
                if (legend is _MergedValueLegendDataModel)
                {
                    // The merged model's definitions are converted into the list type that the
                    // merged initializer's constructor takes.
                    var definition = (legend as _MergedValueLegendDataModel)._definitions.asArray<_SingleDataFieldLegendEncodingDefinition>();
                    return new _ExcelMergedValueLegendInitializer(plotAreaView, legend as _MergedValueLegendDataModel, definition);
                }
                return null;
            }
            else return null;
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only these two names resolve to this object. Any other name gives null.
            if (name == "ILegendInitializerBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
