/*
 * Registers as the plot plugin named "Line" and turns a plot option into a Cartesian parallel line
 * definition. One shared default instance is created once, and queryInterface exposes it both as a
 * definition builder and as a plugin. Building filters on the option type and axis mode, picks an
 * orientation name from swapAxes, and wires in the XY view, data and legend builders.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _LineXyParallelPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin {
        /// <summary>
        /// Shared instance created in the static constructor, so it exists before any code reads
        /// it.
        /// </summary>
        public static readonly _LineXyParallelPlotPlugin _defaultPlugin;

        private string _name;

        private string _type;

        private double _priority;

        static _LineXyParallelPlotPlugin() {
            _defaultPlugin = new _LineXyParallelPlotPlugin();
        }

        public _LineXyParallelPlotPlugin() {
            name = "Line";
            type = "Plot";
            // The priority is only stored and reported here; this class never reads it.
            priority = 3d;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context) {
            // Any other plot type, or any axis mode other than Cartesian, returns null and leaves
            // the option unhandled here.
            if (!(option.type == "Line")) {
                return null;
            }
            if (option.config.axisMode != AxisMode.Cartesian) {
                return null;
            }
            IParallelPlotDefinition definition = null;
            // With swapAxes set the layout name is horizontal, otherwise vertical. Both branches
            // use the same builders, and the legend builder has symbols and symbol style turned
            // off.
            if (option.config.swapAxes) {
                definition = new _LineXyParallelPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, "HorizontalParallelXy", new _LineXyParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _LineXyParallelLegendSymbolViewBuilder(false, false), null);
            }
            else {
                definition = new _LineXyParallelPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, "VerticalParallelXy", new _LineXyParallelPlotViewBuilder(), new _ParallelPlotDataBuilder(), new _LineXyParallelLegendSymbolViewBuilder(false, false), null);
            }
            IValueEncodingDefinition[] valueDefinitions = definition._getValueDefinitions();
            // If the first value encoding is of the parallel type, the definition is accepted at
            // once. Otherwise it is kept only when a parallel config option exists, and null is
            // returned when that option is missing.
            if (valueDefinitions != null && valueDefinitions.Length > 0 && (object)TypeScript.ArrayExtension.get(valueDefinitions, 0) is IParallelValueEncodingDefinition) {
                return definition;
            }
            if (definition._getParallelPlotConfigOption() == null) {
                return null;
            }
            return definition;
        }

        public string name {
            get {
                return this._name;
            }

            private set {
                this._name = value;
            }
        }

        public string type {
            get {
                return this._type;
            }

            private set {
                this._type = value;
            }
        }

        public double priority {
            get {
                return this._priority;
            }

            private set {
                this._priority = value;
            }
        }

        /// <summary>
        /// Only the two names below resolve to this object; any other name returns null.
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
