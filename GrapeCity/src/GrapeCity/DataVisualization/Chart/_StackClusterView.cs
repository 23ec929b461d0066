/*
 * Pairs one stack cluster's point views with their plot view and answers questions about the
 * visible points: whether any is visible, which is highest or lowest, and what they sum to. Each
 * query filters the list again, so the answer reflects visibility at the moment of the call.
 * Highest and lowest use the displayed value, with 0 when it is missing, while the sum uses each
 * point's raw value.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StackClusterView : IStackClusterView
    {
        private readonly ICartesianPlotView _plotview;
        private readonly List<ICartesianPointView> _cluster;

        public _StackClusterView(ICartesianPlotView plotview, List<ICartesianPointView> cluster)
        {
            this._plotview = plotview;
            this._cluster = cluster;
        }

        public bool _visible()
        {
            return this._cluster.some(v => v._isVisible());
        }

        public ICartesianPlotView _plotView()
        {
            return this._plotview;
        }

        public List<ICartesianPointView> _points()
        {
            return this._cluster.filter(a => a._isVisible());
        }

        /// <summary>
        /// At least one point must be visible. Because the test is &gt;=, the last of several equal
        /// points wins: displayed values 5, 8, 8 pick the third.
        /// </summary>
        public ICartesianPointView FindTopPoint()
        {
            var points = this._points();
            var max = _StackClusterView._getStackChartYValue(points.get(0));
            var maxPointView = points.get(0);
            foreach (var pointView in this._points())
            {
                var current = _StackClusterView._getStackChartYValue(pointView);
                if (current >= max)
                {
                    maxPointView = pointView;
                    max = current;
                }
            }
            return maxPointView;
        }

        /// <summary>
        /// Because the test is strict &lt;, the first of several equal points is kept: displayed
        /// values 3, 1, 1 pick the second.
        /// </summary>
        public ICartesianPointView _bottom()
        {
            var points = this._points();
            var min = _StackClusterView._getStackChartYValue(points.get(0));
            var minPointView = points.get(0);
            foreach (var pointView in this._points())
            {
                var current = _StackClusterView._getStackChartYValue(pointView);
                if (current < min)
                {
                    minPointView = pointView;
                    min = current;
                }
            }
            return minPointView;
        }

        /// <summary>
        /// Null values add 0, so the values 2, null, 5 give 7.
        /// </summary>
        public double SumValues()
        {
            double value = 0;
            foreach (var pointView in this._points())
            {
                var y = pointView._value();
                value += y == null ? 0 : y.Value;
            }
            return value;
        }

        /// <summary>
        /// A missing display value and a missing inner value both count as 0.
        /// </summary>
        public static double _getStackChartYValue(ICartesianPointView pointView)
        {
            var value = pointView._getDisplayValue();
            if (value != null && value.value != null)
            {
                return value.value.Value;
            }
            return 0;
        }
    }
}
