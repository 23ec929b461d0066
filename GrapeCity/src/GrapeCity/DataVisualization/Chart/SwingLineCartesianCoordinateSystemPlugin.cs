/*
 * Builds a swing coordinate-system definition only for a mirrored Cartesian XY layout in which at
 * least one plot swaps its axes and no plot's category field contains a ">" separator; in every
 * other case it returns null. A shared default instance is provided, and callers reach its builder
 * role by name through queryInterface.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class SwingLineCartesianCoordinateSystemPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin {
        public static readonly SwingLineCartesianCoordinateSystemPlugin defaultPlugin = new SwingLineCartesianCoordinateSystemPlugin();
        private string pluginName;
        private string pluginType;
        private double priorityValue;
        public SwingLineCartesianCoordinateSystemPlugin() {
            this.PluginName = "SwingCoordinateSystem";
            this.PluginType = "CoordinateSystem";
            this.priority = 3;
        }
        public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign) {
            // All three checks must hold. A category field such as "a>b" splits into two parts, so
            // the whole layout is rejected, even if only one plot uses such a field.
            if (type == "MirrorCartesianXy" && layoutDefinition._plotOptions.some(p => p.config.swapAxes) && !layoutDefinition._plotOptions.some(p => p.encodings.category.field.split(">").Count > 1)) {
                return new _SwingCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
            }
            return null;
        }
        public string PluginName {
            get {
                return this.pluginName;
            }
            private set {
                this.pluginName = value;
            }
        }
        public string PluginType {
            get {
                return this.pluginType;
            }
            private set {
                this.pluginType = value;
            }
        }
        public double priority {
            get {
                return this.priorityValue;
            }
            private set {
                this.priorityValue = value;
            }
        }
        /// <summary>
        /// The match is exact and case-sensitive. Only these two names return this; any other name,
        /// including "IQueryInterface", yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if (name == "ICoordinateSystemDefinitionBuilder" || name == "IPlugin") {
                return this;
            }
            return null;
        }
    }
}
