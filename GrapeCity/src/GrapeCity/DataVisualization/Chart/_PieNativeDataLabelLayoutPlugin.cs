/*
 * Plugin that builds the standard pie data label layout policy for a plot view.
 * _buildDataLabelLayout applies the same tests as the LibreOffice pie plugin: a bar cartesian view
 * with a polygonal or radial axis, drawn as a pie, with Smart overlapping labels. Any other view
 * gives null. queryInterface returns this instance for either of its two interface names. A shared
 * default instance uses priority 2.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// pie data label layout plugin.
    /// </summary>
    public class _PieNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// _PiePlotDataLabelViewListLayoutPolicy.
        /// </summary>
        public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
        {
            // Passing the IBarCartesianPlotView test guarantees that the as-cast below is
            // non-null.
            if (plotView is ICartesianPlotView && plotView is IBarCartesianPlotView)
            {
                var barPlotView = plotView as IBarCartesianPlotView;
                AxisMode axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
                // For example, a polygonal-axis bar chart that is not a pie fails _isPie and gets
                // no policy from this plugin.
                if ((axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial) && barPlotView._isPie()
                    && barPlotView._dataPointDataLabelOption().overlappingLabels == OverlappingLabels.Smart)
                {
                    return new _PiePlotDataLabelViewLayout<IBarCartesianPlotView>(barPlotView);
                }

            }
            // Null is returned whenever any of the tests above fails.
            return null;
        }

        /// <summary>
        /// 简单实现。
        /// </summary>
        public _PieNativeDataLabelLayoutPlugin()
        {
            PluginName = "Pie";
            PluginType = "DataLabelLayoutPlugin";
            // Priority 2 sits between the LibreOffice pie plugin (3) and the radial bar plugin
            // (1).
            priority = 2;
        }

        #region IPlugin
        /// <summary>
        /// Plugin name.
        /// </summary>
        public string PluginName { get; private set; }
        /// <summary>
        /// Plugin type.
        /// </summary>
        public string PluginType { get; private set; }
        /// <summary>
        /// Plugin priority.
        /// </summary>
        public double priority { get; private set; }
        /// <summary>
        /// _PieNativeDataLabelLayoutPlugin.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // Only these two exact, case-sensitive names return this instance.
            switch (name)
            {
                case "IPlugin":
                case "INativeDataLabelLayoutBuilder":
                    return this;
            }
            return null;
        }

        /// <summary>
        /// _PieNativeDataLabelLayoutPlugin.
        /// </summary>
        public static readonly _PieNativeDataLabelLayoutPlugin _defaultPlugin = new _PieNativeDataLabelLayoutPlugin();
        #endregion
    }
}
