/*
 * Builds the cluster key used to group stacked bars. The key joins the plot option name, the
 * series value identifier and that value definition's position in the plot. It adds the mirror
 * dimension key for a mirror group when the axes are swapped and the axis mode is not X, then
 * appends the detail's type and text. A key is returned only when the series' detail encoding is a
 * stack-group detail.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Basic.Interface;
using GrapeCity.DataVisualization.Basic;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// 堆栈条形图组图键构造器插件。
  /// </summary>
  public class SjsStackBarOverlapPolicyPlugin : IClusterKeyBuilder
  {
    /// <summary>
    /// constructor
    /// </summary>
    public SjsStackBarOverlapPolicyPlugin()
    {
      name = "SjsStackBarOverlapPolicyPlugin";
      type = "ClusterKeyBuilder";
      priority = 0;
    }
    /// <inheritdoc />
    public string _buildClusterKey(IBarCartesianPlotView plot, ICartesianSeriesDataModel dataSeries, AxisMode axisMode)
    {
      var index = plot._getCartesianPlotDefinition()._valueDefinitions().indexOf(dataSeries._valueDefinition());
      // Example: plot name "p" with identifier "v" at index 1 gives "p_v_1"; if the value
      // definition is absent from the list, indexOf gives -1.
      var key = plot._getDefinition()._plotOption.name + "_" + dataSeries._valueDefinition()._getIdentifier() + "_" + index;
      var group = dataSeries._group();
      if (group is ICartesianMirrorGroupDataModel mirrorGroupDataModel && axisMode != AxisMode.X && plot._swapAxes())
      {
        var mirrorKey = mirrorGroupDataModel._mirrorDimension()._key();
        // A null mirror key is written as the text "null", so "p_v_1" becomes "p_v_1_null".
        key = key + "_" + (mirrorKey != null ? mirrorKey.toString() : "null");
      }
      if (dataSeries._detailValue()?._definition() is IStackGroupDetailEncodingDefintion)
      {
        var detail = dataSeries._detail();
        // Both the type and the text of the detail are appended, so two details with the same text
        // but different types still get distinct keys.
        return key + "_" + Functions.TypeOf(detail) + "_" + (detail != null ? detail.toString() : "null");
      }
      // Series without a stack-group detail encoding get null here, even after a key has been
      // built above.
      return null;
    }

    #region IPlugin Implementation

    /// <inheritdoc />
    public string name { get; private set; }

    /// <inheritdoc />
    public string type { get; private set; }

    /// <inheritdoc />
    public double priority { get; private set; }

    #endregion

    #region IQueryInterface Implementation
    /// <inheritdoc />
    public IQueryInterface queryInterface(string name)
    {
      // Only IPlugin is answered; any other name, including a cluster key builder name, yields
      // null.
      if (name == "IPlugin")
      {
        return this;
      }
      return null;
    }
    #endregion
  }
}
