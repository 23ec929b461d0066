/*
 * Plugs hierarchical legends into the chart's legend-initializer plugin scheme. The builder
 * produces a _HierarchicalLegendInitializer only for the hierarchical definition and data-model
 * pair. It exposes itself through queryInterface under two interface names.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _HierarchicalDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
    {
        /// <summary>
        /// Passes null for the third base-constructor argument; everything else is forwarded
        /// unchanged.
        /// </summary>
        public _HierarchicalDataPointItemizedLegendDataModel(ILegendDefinition encodingDefinition, ILegendOption legendOption) : base(encodingDefinition, legendOption, null)
        {
        }
    }

    public class _HierarchicalLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// One shared instance that callers can register without constructing their own.
        /// </summary>
        public static readonly _HierarchicalLegendInitializerBuilder _defaultPlugin = new _HierarchicalLegendInitializerBuilder();

        /// <summary>
        /// name, type and priority have private setters, so these constructor values are fixed for
        /// the instance's lifetime.
        /// </summary>
        public _HierarchicalLegendInitializerBuilder()
        {
            this.name = "HierarchicalLegendInitializer";
            this.type = "LegendInitializerBuilder";
            this.priority = 0;
        }

        public GrapeCity.DataVisualization.Chart.ILegendInitializer _buildLegendInitializer(GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, GrapeCity.DataVisualization.Chart.ILegendDataModel legend)
        {
            GrapeCity.DataVisualization.Chart.ILegendDefinition ld = legend._getDefinition();
            // Both checks must pass. Returning null for any other pairing leaves that legend to
            // other builders.
            if (ld is _HierarchicalLegendEncodingDefinition && legend is _HierarchicalDataPointItemizedLegendDataModel)
                return new _HierarchicalLegendInitializer(plotAreaView, legend as _HierarchicalDataPointItemizedLegendDataModel, ld as _HierarchicalLegendEncodingDefinition);
            return null;
        }

        private string _name;
        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;
        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }
        private double _priority;
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name)
        {
            // Returns this builder for "IPlugin" and "ILegendInitializerBuilder" and null for any
            // other name, including other interfaces the class implements.
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "ILegendInitializerBuilder":
                    return this;
            }
            return null;
        }
    }
}
