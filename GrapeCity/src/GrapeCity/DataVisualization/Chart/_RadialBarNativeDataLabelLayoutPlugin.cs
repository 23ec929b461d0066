/*
 * Plugin that builds the radial cartesian data label layout policy for bar plot views that use a
 * polygonal or radial axis. Unlike the two pie plugins, it skips the _isPie and overlapping-label
 * tests, so a Smart-labelled pie also matches here. The policy is typed on ICartesianPlotView even
 * though a bar view is passed in. queryInterface returns this instance for its two interface
 * names. A shared default instance uses priority 1.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// radial bar data label layout plugin.
    /// </summary>
    public class _RadialBarNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// _RadialCartesianPlotDataLabelViewListLayoutPolicy.
        /// </summary>
        public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
        {
            // Both type tests must pass before the cast, so barPlotView is non-null below.
            if (plotView is ICartesianPlotView && plotView is IBarCartesianPlotView)
            {
                var barPlotView = plotView as IBarCartesianPlotView;
                AxisMode axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
                // The axis mode alone decides the match, so any bar view on a polygonal or radial
                // axis qualifies.
                if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
                {
                    return new _RadialCartesianPlotDataLabelViewListLayoutPolicy<ICartesianPlotView>(barPlotView);
                }
            }
            // Views on other axis modes, or that are not bar cartesian views, get null.
            return null;
        }

        /// <summary>
        /// 简单实现。
        /// </summary>
        public _RadialBarNativeDataLabelLayoutPlugin()
        {
            PluginName = "RadialBar";
            PluginType = "DataLabelLayoutPlugin";
            // Priority 1 is the lowest of the three data label layout plugins in this document.
            priority = 1;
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
        /// _RadialBarNativeDataLabelLayoutPlugin.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // Any name other than these two gives null.
            switch (name)
            {
                case "IPlugin":
                case "INativeDataLabelLayoutBuilder":
                    return this;
            }
            return null;
        }

        /// <summary>
        /// _RadialBarNativeDataLabelLayoutPlugin.
        /// </summary>
        public static readonly _RadialBarNativeDataLabelLayoutPlugin _defaultPlugin = new _RadialBarNativeDataLabelLayoutPlugin();
        #endregion
    }
}
