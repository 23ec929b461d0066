/*
 * Builds a string cluster key for a bar series in a stacked bar plot. The key joins the plot name,
 * the value definition's identifier and that definition's position among the plot's value
 * definitions. It then adds the mirror dimension key for mirror groups when the axes are swapped
 * outside Cartesian mode. Only series whose detail value uses a stack-group detail encoding
 * receive a key; all others get null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class SjsStackBarOverlapPolicyPlugin : IClusterKeyBuilder, IQueryInterface, IPlugin
    {
        public SjsStackBarOverlapPolicyPlugin()
        {
            PluginName = "SjsStackBarOverlapPolicyPlugin";
            PluginType = "ClusterKeyBuilder";
            priority = 0;
        }
        public string _buildClusterKey(IBarCartesianPlotView plot, ICartesianSeriesDataModel dataSeries, AxisMode axisMode)
        {
            // For a plot named "p" and identifier "v" at index 1, the base key is "p_v_1".
            string clusterKey = plot._getDefinition()._plotOption.name + "_" + dataSeries._valueDefinition()._getIdentifier() + "_" + plot._getCartesianPlotDefinition()._valueDefinitions().indexOf(dataSeries._valueDefinition()).ToString();
            string mirrorKey;
            // The mirror key is appended only when all three hold: the group is a mirror group,
            // the axis mode is not Cartesian, and the plot swaps axes. With mirror key "m" the
            // example becomes "p_v_1_m".
            if ((dataSeries._group() is ICartesianMirrorGroupDataModel cartesianMirrorGroup) && (axisMode != AxisMode.Cartesian) && plot._swapAxes())
            {
                // A null dimension key is written as the text "null", so toString is never called
                // on null.
                mirrorKey = cartesianMirrorGroup._mirrorDimension()._key() == null ? "null" : cartesianMirrorGroup._mirrorDimension()._key().toString();
                clusterKey = clusterKey + "_" + mirrorKey;
            }
            if ((dataSeries._detailValue() != null) && (dataSeries._detailValue()._definition() is IStackGroupDetailEncodingDefintion))
            {

                string detailKey = dataSeries._detail() == null ? "null" : dataSeries._detail().toString();
                // Appends the value from Functions.TypeOf and the detail's text. Details with
                // equal text but a different TypeOf result therefore get different keys.
                return clusterKey + "_" + Functions.TypeOf(dataSeries._detail()) + "_" + detailKey;
            }
            // A series without a stack-group detail encoding gets null, even though the base key
            // was built.
            return default(string);
        }
        private string _pluginName;
public string PluginName { get { return _pluginName; } private set { _pluginName = value; } }
private string _pluginType;
public string PluginType { get { return _pluginType; } private set { _pluginType = value; } }
private double _priority;
public double priority { get { return this._priority; } private set { this._priority = value; } }
public IQueryInterface queryInterface(string name)
        {
            // Only the name "IPlugin" is answered; every other name gives null.
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
