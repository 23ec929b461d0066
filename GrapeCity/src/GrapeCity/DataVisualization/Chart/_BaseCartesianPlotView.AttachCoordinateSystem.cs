/*
 * Attaches the plot's groups and its own horizontal and vertical axis views to the Cartesian
 * coordinate system. Each group attaches first and supplies axis views. The view only creates axes
 * itself, from the X and Y axis options, when the groups supplied none. With swapped axes, the Y
 * option drives the horizontal axis.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> where TOwnerView : IPlotListLayoutView where TGroupView : ICartesianGroupView where TSeriesView : ICartesianSeriesView where TPointView : ICartesianPointView
    {
        protected override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            // Each pass overwrites both fields, so the axis views of the last group are the ones
            // kept, including null if that group returns none.
            foreach (var groupView in _groupViews)
            {
                groupView._attachCoordinateSystem(axisOptions);
                horizontalAxis = groupView._horizontalAxisView();
                verticalAxis = groupView._verticalAxisView();
            }
            var layoutView = _getLayoutView();
            var coordinateSystemView = layoutView._coordinateSystemView(_definition.coordinateSystemDefinition);
            // Axis fallback only happens for a Cartesian coordinate system; with any other kind,
            // the fields keep whatever the groups set.
            if (coordinateSystemView is ICartesianCoordinateSystemView && coordinateSystemView != null)
            {
                var cartesianCoordinateSystem = coordinateSystemView as ICartesianCoordinateSystemView;
                var xAxisOption = _Util.find(axisOptions, CachedDelegates.Instance.IsXAxis);
                var yAxisOption = _Util.find(axisOptions, CachedDelegates.Instance.IsYAxis);
                // Both options are required even when the groups already supplied both axis views,
                // so a missing X or Y option fails here regardless.
                if (xAxisOption == null)
                {
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);
                }
                if (yAxisOption == null)
                {
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);
                }
                var horizontalAxisOption = _swapAxes() ? yAxisOption : xAxisOption;
                var verticalAxisOption = _swapAxes() ? xAxisOption : yAxisOption;
                // Null here means no group returned an axis view, for example when there are no
                // groups at all.
                if (horizontalAxis == null)
                {
                    horizontalAxis = cartesianCoordinateSystem._attachAxisView(horizontalAxisOption, _getDefinition(), null);
                }
                if (verticalAxis == null)
                {
                    verticalAxis = cartesianCoordinateSystem._attachAxisView(verticalAxisOption, _getDefinition(), null);
                }
            }
        }
    }
}
