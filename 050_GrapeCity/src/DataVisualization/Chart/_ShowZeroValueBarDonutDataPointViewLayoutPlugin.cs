/*
 * Keeps zero-value points of radial or polygonal bar charts visible as a thin donut slice.
 * buildViewLayout accepts an owner only when it maps to a bar cartesian plot view whose axis mode
 * is Radial or Polygonal, and then returns this plugin; every other owner gets null. layout then
 * swaps an unswapped donut of zero sweep for one sweeping PI/180 radians, or one degree, with the
 * same center, radii and start angle. queryInterface answers the builder and plugin names itself
 * and passes other names to the base layout.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 适用于柱状图（径向/多边形坐标）、环形图，使零值数据点仍以最小角度显示
    /// </summary>
    public class _ShowZeroValueBarDonutDataPointViewLayoutPlugin
    : _BaseBarDonutDataPointViewLayout, IViewLayoutBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the only state it holds is the fixed name, type and priority set by the
        /// constructor.
        /// </summary>
        public static readonly _ShowZeroValueBarDonutDataPointViewLayoutPlugin defaultPlugin = new _ShowZeroValueBarDonutDataPointViewLayoutPlugin();
        public _ShowZeroValueBarDonutDataPointViewLayoutPlugin()
        {
            name = "ShowZeroValueDataPointViewLayout";
            type = "ViewLayout";
            priority = 10;
        }

        public override IDonutShape layout(IDonutShape donut, bool swap)
        {
            // A swapped donut is returned unchanged even at zero sweep, and any nonzero sweep,
            // negative included, is kept. For example, sweep 0 with swap false becomes about
            // 0.01745 radians.
            if (swap || donut.sweepAngle != 0)
            {
                return donut;
            }
            return new _DonutShape(donut.center, donut.radius, donut.innerRadius, donut.startAngle, GrapeCity.DataVisualization.TypeScript.Math.PI / 180);
        }

        public IQueryInterface buildViewLayout(IViewModel owner)
        {
            IPlotView a = _PlotViewModelUtility._toPlotView(owner);
            // Also returns null when the owner does not convert to a plot view at all.
            if (a == null || !(a is IBarCartesianPlotView))
            {
                return null;
            }
            switch ((a as IBarCartesianPlotView)._getCartesianPlotDefinition()._getAxisMode())
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
                    return this;
                default:
                    return null;
            }
        }

        private string _name;

        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        private string _type;

        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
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

        override public IQueryInterface queryInterface(string name)
        {
            if (name == "IViewLayoutBuilder" || name == "IPlugin")
            {
                return this;
            }
            // Names not handled here are resolved by _BaseBarDonutDataPointViewLayout.
            return base.queryInterface(name);
        }

    }
}
