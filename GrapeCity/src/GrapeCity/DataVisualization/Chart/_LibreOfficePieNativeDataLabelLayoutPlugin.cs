/*
 * Plugin that builds the LibreOffice-style pie data label layout policy for a plot view.
 * _buildDataLabelLayout returns that policy only for bar cartesian views that use a polygonal or
 * radial axis, are drawn as a pie and have overlapping labels set to Smart, and returns null
 * otherwise. queryInterface hands back this same instance for both interfaces it answers to. A
 * shared default instance is exposed with priority 3.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// LibreOffice pie data label layout plugin.
    /// </summary>
    public class _LibreOfficePieNativeDataLabelLayoutPlugin : INativeDataLabelLayoutBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// _LibreOfficePiePlotDataLabelViewLayout.
        /// </summary>
        public IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView)
        {
            // Both interface checks must pass, so the as-cast below cannot give null.
            if (plotView is ICartesianPlotView && plotView is IBarCartesianPlotView)
            {
                var barPlotView = plotView as IBarCartesianPlotView;
                var plotDef = barPlotView._getCartesianPlotDefinition();
                AxisMode axisMode = plotDef._getAxisMode();


                // All three tests must hold: for example, a radial pie whose overlappingLabels is
                // not Smart falls through to null.
                if ((axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial) && barPlotView._isPie()
                    && barPlotView._dataPointDataLabelOption().overlappingLabels == OverlappingLabels.Smart)
                {
                    return new _LibreOfficePiePlotDataLabelViewLayout<IBarCartesianPlotView>(barPlotView);
                }
            }
            // Null means this plugin offers no layout for the given view.
            return null;
        }

        /// <summary>
        /// 简单实现。
        /// </summary>
        public _LibreOfficePieNativeDataLabelLayoutPlugin()
        {
            PluginName = "LibreOfficeLayoutPlugin";
            PluginType = "DataLabelLayoutPlugin";
            // Priority 3 is the highest of the three data label layout plugins in this document.
            priority = 3;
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
        /// _LibreOfficePieNativeDataLabelLayoutPlugin.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            // The string switch is exact and case-sensitive, and any other name gives null.
            switch (name)
            {
                case "IPlugin":
                case "INativeDataLabelLayoutBuilder":
                    return this;
            }
            return null;
        }

        /// <summary>
        /// _LibreOfficePieNativeDataLabelLayoutPlugin.
        /// </summary>
        public static readonly _LibreOfficePieNativeDataLabelLayoutPlugin _defaultPlugin = new _LibreOfficePieNativeDataLabelLayoutPlugin();
        #endregion
    }
}
