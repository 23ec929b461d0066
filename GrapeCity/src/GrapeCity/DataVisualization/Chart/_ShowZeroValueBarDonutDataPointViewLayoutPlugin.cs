/*
 * Supplies a view layout for bar plots drawn in radial or polygonal axis mode, so that a
 * zero-valued donut slice stays visible as a thin sliver instead of vanishing. buildViewLayout
 * decides whether this plugin applies to a view's owner and returns either this shared instance or
 * null. layout then adjusts each donut shape, widening only shapes whose sweep angle is exactly
 * zero, and only when swap is false. queryInterface answers for the plugin and layout builder
 * interfaces itself and passes every other name to the base donut layout class.
 */
using GrapeCity.DataVisualization.Options;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ShowZeroValueBarDonutDataPointViewLayoutPlugin : _BaseBarDonutDataPointViewLayout, IViewLayoutBuilder, IQueryInterface, IPlugin
    {
        public static readonly _ShowZeroValueBarDonutDataPointViewLayoutPlugin defaultPlugin;
        static _ShowZeroValueBarDonutDataPointViewLayoutPlugin()
        {
            defaultPlugin = new _ShowZeroValueBarDonutDataPointViewLayoutPlugin();
        }
        public _ShowZeroValueBarDonutDataPointViewLayoutPlugin()
        {
            PluginName = "ShowZeroValueDataPointViewLayout";
            PluginType = "ViewLayout";
            priority = 10;
        }
        /// <summary>
        /// When swap is true, the shape is returned unchanged even if its sweep is zero.
        /// </summary>
        public override IDonutShape layout(IDonutShape donut, bool swap)
        {
            IDonutShape donut_;
            if (swap)
            {
                donut_ = (donut);
            }
            else if (donut.sweepAngle == 0)
            {
                // A new shape keeps the same center, radii and start angle, with a sweep of one
                // degree in radians: 1 * PI / 180 ≈ 0.01745.
                donut_ = (new _DonutShape(donut.center, donut.radius, donut.innerRadius, donut.startAngle, (1 * System.Math.PI / 180)));
            }
            else
            {
                donut_ = (donut);
            }
            return donut_;
        }
        public IQueryInterface buildViewLayout(IViewModel owner)
        {
            // An owner that does not resolve to a plot view gets no layout.
            IPlotView plotView = _PlotViewModelUtility._toPlotView(owner);
            if (plotView == null)
            {
                return null;
            }
            if (plotView is IBarCartesianPlotView)
            {
                // Radial and polygonal modes both return this plugin. Any other axis mode returns
                // null, as does any view that is not a bar cartesian view.
                AxisMode axisMode = (plotView as IBarCartesianPlotView)._getCartesianPlotDefinition()._getAxisMode();
                if (axisMode == AxisMode.Radial)
                {
                    return this;
                }
                else
                {
                    if (axisMode == AxisMode.Polygonal)
                    {
                        return this;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }
        private string _pluginName;
        public string PluginName
        {
            get
            {
                return this._pluginName;
            }
            private set
            {
                this._pluginName = value;
            }
        }
        private string _pluginType;
        public string PluginType
        {
            get
            {
                return this._pluginType;
            }
            private set
            {
                this._pluginType = value;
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
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IViewLayoutBuilder":
                    return this;
                default:
                    // Names other than the two interfaces above are resolved by the base layout
                    // class.
                    return base.queryInterface(name);
            }
        }
    }
}
