/*
 * Groups the points of a stacked bar plot into one cluster per x value index and wraps each group
 * in a cluster view that covers the whole stack. The static helpers turn a label's axis placement
 * into a sign (-1, 0 or 1) and find which way "far" points along each axis. For x they pass the
 * cluster's `_top()` view to the per-point helpers, while for y they use the sign of the stack
 * total and whether the y scale is reversed.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANClusterLabelUtil
    {
        public static double xAxisPositionValue(IStackClusterView view, DataLabelAxisPlacement placement)
        {
            return BELROVANLabelUtil.xAxisPositionValue(view._top(), placement);
        }


        /// <summary>
        /// Center gives 0. Otherwise the result is -1 when xor(positive, placement is Far) holds
        /// and 1 when it does not, with positive inverted on a reversed y scale. A total of exactly
        /// zero counts as positive.
        /// </summary>
        public static double yAxisPositionValue(IStackClusterView view, DataLabelAxisPlacement placement)
        {
            if (placement == DataLabelAxisPlacement.Center)
            {
                return 0;
            }

            var positive = view._sum() >= 0;
            if (view._plotView()._yAxisView()._scaleModel._getReversed())
            {
                return BELROVANLabelUtil.xor(!positive, placement == DataLabelAxisPlacement.Far) ? -1 : 1;
            }
            else
            {
                return BELROVANLabelUtil.xor(positive, placement == DataLabelAxisPlacement.Far) ? -1 : 1;
            }
        }

        /// <summary>
        /// Returns 1 when the stack total is zero or more and -1 when it is negative, with the sign
        /// flipped on a reversed y scale. For example, a total of -3 on a reversed scale gives 1.
        /// </summary>
        public static double yAxisFarDirection(IStackClusterView view)
        {
            var positive = view._sum() >= 0;
            if (view._plotView()._yAxisView()._scaleModel._getReversed())
            {
                positive = !positive;
            }
            return positive ? 1 : -1;
        }

        public static double xAxisFarDirection(IStackClusterView view)
        {
            return BELROVANLabelUtil.xAxisFarDirection(view._top());
        }

        #region

        /// <summary>
        /// Returns null for any plot that is not a stacked bar plot, and also when that plot has no
        /// points.
        /// </summary>
        public static List<IStackClusterView> extractStackClusterView(ICartesianPlotView plotView)
        {
            if (plotView is IBarCartesianPlotView barPlot)
            {
                if (barPlot._isStack())
                {
                    var pointsCluster = BELROVANClusterLabelUtil.__clusterByXValueIndex(barPlot);
                    if (pointsCluster != null)
                    {
                        var axisMode = barPlot._getCartesianPlotDefinition()._getAxisMode();
                        switch (axisMode)
                        {
                            // Polygonal and radial axis modes get radial cluster views, and every
                            // other mode falls through to plain bar clusters.
                            case AxisMode.Polygonal:
                            case AxisMode.Radial:
                                {
                                    return pointsCluster.map(a => (IStackClusterView)(new _StackRadialBarCluster(barPlot, a)));
                                }
                        }
                        return pointsCluster.map(a => (IStackClusterView)(new _StackBarCluster(barPlot, a)));
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        #region

        /// <summary>
        /// Clusters keep the order in which each x index is first met, and points keep their order
        /// inside a cluster. For example, points with indices 0, 1, 0 give [[p0, p2], [p1]].
        /// </summary>
        private static List<List<ICartesianPointView>> __clusterByXValueIndex(ICartesianPlotView _this)
        {
            var map = new _Map<double?, List<ICartesianPointView>>();
            var xIndices = new List<double?>();
            foreach (var p in _this._getCartesianPointViews())
            {
                var xindex = p._getXValueIndex();
                var cluster = map._get(xindex);
                if (cluster == null)
                {
                    cluster = new List<ICartesianPointView>();
                    map._set(xindex, cluster);
                    xIndices.push(new double?[] { xindex });
                }
                cluster.push(new[] { p });
            }
            if (xIndices.Count <= 0)
                return null;
            return xIndices.map(a => map._get(a));
        }

        #endregion

        #endregion
    }

    public class _StackBarCluster : _StackClusterView, IStackBarCluster
    {
        public _StackBarCluster(ICartesianPlotView plotview, List<ICartesianPointView> cluster) : base(plotview, cluster)
        {
        }

        /// <summary>
        /// Grows a union of the member points' rectangles, starting from the first point's
        /// rectangle. It is null when the cluster has no points.
        /// </summary>
        public IRectangle _rectangle()
        {
            IRectangle result = null;
            foreach (var point in _points())
            {
                if (result == null)
                {
                    result = point._rectangle();
                }
                else
                {
                    result = _RectangleUtility._unionOfRectangles(result, point._rectangle());
                }
            }
            return result;
        }
    }
}
