/*
 * Groups the point views of one stack cluster in a Cartesian plot and answers questions about the
 * group: whether it is visible, which point is top or bottom, and the sum of its values. Every
 * query except _visible recomputes the visible points through _points on each call. _top and
 * _bottom rank points by their display value, with a missing display value counting as 0.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StackClusterView : IStackClusterView
    {
        private readonly ICartesianPlotView _parentPlotView;
        private readonly List<ICartesianPointView> _cluster;

        public _StackClusterView(ICartesianPlotView plotview, List<ICartesianPointView> cluster)
        {
            _parentPlotView = plotview;
            _cluster = cluster;
        }

        public bool _visible()
        {
            // The cluster counts as visible when at least one of its points is visible.
            return TypeScript.ArrayExtension.some(_cluster, pointView => pointView._isVisible());
        }

        public ICartesianPlotView _plotView()
        {
            return _parentPlotView;
        }

        public List<ICartesianPointView> _points()
        {
            return TypeScript.ArrayExtension.filter(_cluster, pointView => pointView._isVisible());
        }

        public ICartesianPointView _top()
        {
            // The search starts from the first visible point.
            var topValue = _getStackChartYValue(TypeScript.ArrayExtension.get(_points(), 0));
            var topPoint = TypeScript.ArrayExtension.get(_points(), 0);

            foreach (var pointView in _points())
            {
                var value = _getStackChartYValue(pointView);
                // With >=, a tie moves to the later point: display values 5, 7, 7 make the third
                // point the top.
                if (value >= topValue)
                {
                    topPoint = pointView;
                    topValue = value;
                }
            }

            return topPoint;
        }

        public ICartesianPointView _bottom()
        {
            var bottomValue = _getStackChartYValue(TypeScript.ArrayExtension.get(_points(), 0));
            var bottomPoint = TypeScript.ArrayExtension.get(_points(), 0);

            foreach (var pointView in _points())
            {
                var value = _getStackChartYValue(pointView);
                // With strict <, the first of tied points is kept: values 2, 1, 1 make the second
                // point the bottom.
                if (value < bottomValue)
                {
                    bottomPoint = pointView;
                    bottomValue = value;
                }
            }

            return bottomPoint;
        }

        public double _sum()
        {
            var sum = 0d;

            foreach (var pointView in _points())
            {
                var value = pointView._value();
                // Null values add nothing: values 3, null, 4 sum to 7.
                sum += value != null ? value.Value : 0d;
            }

            return sum;
        }

        public static double _getStackChartYValue(ICartesianPointView pointView)
        {
            var displayValue = pointView._getDisplayValue();
            // A point with no display value ranks as 0 in _top and _bottom.
            if (displayValue != null)
            {
                return displayValue.value.Value;
            }

            return 0;
        }
    }
}
