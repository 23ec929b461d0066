/*
 * Provides a data-label plugin that, for cartesian or hierarchical plots with point-scoped labels,
 * builds a definition whose labels are drawn as one overlay in front of the plot instead of as
 * per-point views. The builder rejects unsupported plots. It then either uses the plugin's
 * arguments directly as a label option or wraps their JSON in a new option, and rechecks the scope
 * before building the definition. The definition creates its overlay view only when its option's
 * scope is "DataPoint".
 */
using System.Text.Json;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _BelrovanCartesianPointDataLabelDefinition : _BaseDataLabelDefinition<IGCESDataLabelOption>, IBelrovanDataLabelDefinition {
        public _BelrovanCartesianPointDataLabelDefinition(IPlotDefinition plotDefinition, IGCESDataLabelOption option) : base (plotDefinition, option, OverlayDisplay.Front) { }
        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker { get {
            return _BELROVANDataLabelOptionCloneMarker._belrovanDataLabelOptionCloneMarker;
        } }
        /// <summary>
        /// Returns null for every point, so labels come only from the overlay that
        /// _buildOverlayView creates.
        /// </summary>
        public override IDataLabelView _getDataLabelView(IPointView pointView) {
            return null;
        }
        public override IOverlayView _buildOverlayView(IPlotView plotView) {
            // Any other scope yields no overlay, so this definition draws no labels.
            if (this._option.scope == "DataPoint") {
                return new _BELROVANDataLabelOverlayView(plotView, this);
            }
            return null;
        }
    }
}

namespace GrapeCity.DataVisualization.Chart {
    public class BELROVANDataLabelPlugin : IDataLabelDefinitionBuilder {
        public static readonly BELROVANDataLabelPlugin defaultPlugin = new BELROVANDataLabelPlugin();

        public BELROVANDataLabelPlugin() {
            this.name = "BELROVANDataLabel";
            this.type = "DataLabelPlugin";
            this.priority = 10;
        }

        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption) {
            IOption dataLabelOptions = null;

            if(!(plotDefinition is ICartesianPlotDefinition) && !(plotDefinition is IHierarchicalPlotDefinition)) {
                return null;
            }

            // Scope is checked twice: here on the plot's text option, and again below on the
            // plugin's own option. Both must be "DataPoint".
            if(option.scope != "DataPoint") {
                return null;
            }

            // Map, Candlestick and HighLowOpenClose plots get no definition, even when they pass
            // the cartesian check above.
            if(plotDefinition._getType() == "Map" || plotDefinition._getType() == "Candlestick") {
                return null;
            }
            else if(plotDefinition._getType() == "HighLowOpenClose") {
                return null;
            }

            // With no plugin option, arguments is null, so the JSON handed to the new option below
            // is null too.
            dataLabelOptions = pluginOption?.arguments;

            IGCESDataLabelOption dlOption;
            // Arguments that already are a label option are used as they are. Anything else is
            // rebuilt from its JSON.
            if(dataLabelOptions is IGCESDataLabelOption dlo) {
                dlOption = dlo;
            }
            else {
                JsonElement? OptionOfArg = dataLabelOptions?.option();
                dlOption = new _BELROVANDataLabelOption(OptionOfArg, false);
            }

            if(dlOption.scope != "DataPoint") {
                return null;
            }

            return new _BelrovanCartesianPointDataLabelDefinition(plotDefinition, dlOption);

        }

        #region plugin interface
    
        private string _name;
        public string name {
            get { return this._name; }
            private set { this._name = value; }
        }

        private string _type;

        public string type {
            get { return this._type; }
            private set { this._type = value; }
        }

        private double _priority;

        public double priority {
            get { return this._priority; }
            private set { this._priority = value; }
        }

        /// <summary>
        /// Returns this same instance for both the builder and plugin interface names, and null for
        /// any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            if(name == "IDataLabelDefinitionBuilder")
                return this;
            if(name == "IPlugin")
                return this;
            return null;
        }
        #endregion
    }
}
