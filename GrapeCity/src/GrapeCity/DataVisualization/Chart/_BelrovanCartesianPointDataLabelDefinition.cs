/*
 * Supplies a data-label plugin that builds point-scoped label definitions for cartesian and
 * hierarchical plots. The plugin rejects unsupported plot kinds and scopes, turns the plugin
 * arguments into an IGCESDataLabelOption, and returns a definition. That definition draws labels
 * through a single overlay view per plot rather than through per-point views.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BelrovanCartesianPointDataLabelDefinition : _BaseDataLabelDefinition<IGCESDataLabelOption>, IBelrovanDataLabelDefinition
    {
        public _BelrovanCartesianPointDataLabelDefinition(IPlotDefinition plotDefinition, IGCESDataLabelOption option) : base(plotDefinition, option, OverlayDisplay.Front)
        {

        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _BELROVANDataLabelOptionCloneMarker._belrovanDataLabelOptionCloneMarker;

        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            // Returns null so no per-point label view is made; labels come only from the overlay
            // that _buildOverlayView builds.
            return null;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Any scope other than "DataPoint" gives no overlay view, so nothing is drawn for this
            // definition.
            if (_option.scope == "DataPoint")
            {
                return new _BELROVANDataLabelOverlayView(plotView, this);
            }
            return null;
        }
    }

    public class BELROVANDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        public static readonly BELROVANDataLabelPlugin defaultPlugin = new BELROVANDataLabelPlugin();

        public BELROVANDataLabelPlugin()
        {
            PluginName = "BELROVANDataLabel";
            PluginType = "DataLabelPlugin";
            priority = 10;
        }

        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            // Checks run in order: plot kind, then the text option's scope, then excluded plot
            // type names. The first failure returns null, and no definition is built.
            if (!(plotDefinition is ICartesianPlotDefinition) && !(plotDefinition is IHierarchicalPlotDefinition))
            {
                return null;
            }
            else if (option.scope != "DataPoint")
            {
                return null;
            }
            else if (plotDefinition._getType() == "Map" || plotDefinition._getType() == "Candlestick" || plotDefinition._getType() == "HighLowOpenClose")
            {
                return null;
            }
            // A null plugin option or null arguments still builds a _BELROVANDataLabelOption, from a
            // null option.
            IOption dataLabelOption = pluginOption != null ? pluginOption.arguments : null;
            // Arguments that already implement IGCESDataLabelOption are used as they are; anything
            // else has its raw option() wrapped in a new _BELROVANDataLabelOption.
            IGCESDataLabelOption belrovanOption = dataLabelOption is IGCESDataLabelOption
                ? (IGCESDataLabelOption)dataLabelOption
                : new _BELROVANDataLabelOption(dataLabelOption != null ? dataLabelOption.option() : null, false);
            // Scope must be "DataPoint" on both the text option and this converted option before a
            // definition is returned.
            if (belrovanOption.scope == "DataPoint")
            {
                return new _BelrovanCartesianPointDataLabelDefinition(plotDefinition, belrovanOption);
            }
            return null;
        }

        #region IPlugin implementation

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Only these two names return the plugin; any other name returns null.
            if (name == "IDataLabelDefinitionBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        #endregion
    }
}
