namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Creates the size-legend initializer only when both the legend model and its encoding
    /// definition have the size-legend types. Otherwise it returns null, so no initializer comes
    /// from this builder. A shared default instance is exposed, with priority 0.
    /// </summary>
    public class _BelrovanSizeLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Default instance of _BelrovanSizeLegendInitializerBuilder
        /// </summary>
        public static readonly _BelrovanSizeLegendInitializerBuilder _defaultPlugin = new _BelrovanSizeLegendInitializerBuilder();

        public _BelrovanSizeLegendInitializerBuilder()
        {
            this.name = "BelrovanSizeLegendInitializer";
            this.type = "LegendInitializerBuilder";
            this.priority = 0;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Both casts must succeed. A size-legend model paired with any other definition type still
        /// returns null.
        /// </summary>
        public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            var definition = legend._getDefinition();

            var gciRangeLegend = legend as _BelrovanSizeLegendDataModel;
            var gciEncodingDefinition = definition as _BelrovanSizeLegendEncodingDefinition;

            if (gciRangeLegend == null || gciEncodingDefinition == null)
            {
                return null;
            }

            return new _BelrovanSizeLegendInitializer(plotAreaView, gciRangeLegend, gciEncodingDefinition);
        }

        /// <summary>
        /// Only the exact names "ILegendInitializerBuilder" and "IPlugin" return this builder. Any
        /// other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendInitializerBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
