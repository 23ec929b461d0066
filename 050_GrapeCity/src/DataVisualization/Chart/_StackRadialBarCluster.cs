using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Util;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Stack radial bar cluster<br />
    /// 堆砌径向条形图聚类
    /// </summary>
    public class _StackRadialBarCluster : _StackClusterView, IStackRadialBarCluster
    {
        /// <summary>
        /// Constructor of Stack radial bar cluster<br />
        /// 堆砌径向条形图聚类构造器
        /// </summary>
        /// <param name="plotview">The plotview it belongs to<br />它属于的绘图视图</param>
        /// <param name="cluster">The cluster<br />聚类</param>
        public _StackRadialBarCluster(IBarCartesianPlotView plotview, List<ICartesianPointView> cluster)
            : base(plotview, cluster)
        {
        }

        /// <summary>
        /// Get the center position of the stack radial bar cluster.<br />
        /// 获得堆砌径向条形图聚类的中心位置.
        /// </summary>
        public IPoint _center()
        {
            return (this._top() as IBarRadialCartesianPointView)._getCenter();
        }

        /// <summary>
        /// Get the start angle of the stack radial bar cluster.<br />
        /// 获得堆砌径向条形图聚类的起始角度.
        /// </summary>
        public double _startAngle()
        {
            // A reversed vertical axis runs the stack the other way, so the first angle belongs to
            // the top point instead of the bottom one.
            if (this._plotView()._verticalAxisView()._scaleModel._getReversed())
            {
                return (this._top() as IBarRadialCartesianPointView)._getStartAngle();
            }
            else
            {
                return (this._bottom() as IBarRadialCartesianPointView)._getStartAngle();
            }
        }

        /// <summary>
        /// Get the radius of the stack radial bar cluster.<br />
        /// 获取堆砌径向条形图聚类的半径.
        /// </summary>
        public double _radius()
        {
            // With a reversed horizontal axis the outermost edge comes from the bottom point, not
            // the top.
            if (this._plotView()._horizontalAxisView()._scaleModel._getReversed())
            {
                return (this._bottom() as IBarRadialCartesianPointView)._getRadius();
            }
            else
            {
                return (this._top() as IBarRadialCartesianPointView)._getRadius();
            }
        }

        /// <summary>
        /// Get the inner radius of the stack radial bar cluster.<br />
        /// 获得堆砌径向条形图聚类的内半径.
        /// </summary>
        public double _innerRadius()
        {
            // Mirrors the outer radius: the inner edge swaps to the top point when the horizontal
            // axis is reversed.
            if (this._plotView()._horizontalAxisView()._scaleModel._getReversed())
            {
                return (this._top() as IBarRadialCartesianPointView)._getInnerRadius();
            }
            else
            {
                return (this._bottom() as IBarRadialCartesianPointView)._getInnerRadius();
            }
        }

        /// <summary>
        /// Get the sweep of the stack radial bar cluster.<br />
        /// 获取堆砌径向条形图聚类的扫掠角.
        /// </summary>
        public double _sweep()
        {
            // With swapped axes the stack grows outward, so every point shares one sweep;
            // otherwise the points sit end to end and their sweeps add up, e.g. 0.5 + 0.3 = 0.8.
            if (this._plotView()._swapAxes())
            {
                return (this._top() as IBarRadialCartesianPointView)._getSweep();
            }
            else
            {
                var sweep = 0.0;

                foreach (var point in this._points())
                {
                    sweep += (point as IBarRadialCartesianPointView)._getSweep();
                }
                return sweep;
            }
        }

        /// <summary>
        /// Get the point coordinate on the shape of stack radial bar cluster.
        /// </summary>
        /// <param name="pointAngle">The angle of this point.</param>
        /// <param name="pointRadius">The radius of this point.</param>
        public IPoint _getPointCoordOnStackRadialBarCluster(double pointAngle, double pointRadius)
        {
            IPoint pos = null;
            // A radius of zero is nudged to 0.001 so the point still lies off the centre along the
            // given angle.
            if (pointRadius == 0)
            {
                pointRadius = 0.001;
            }
            // Without a point space policy the point is placed on a plain circle around the
            // cluster centre; with one, the point view covering the angle works out the position.
            if ((this._plotView() as IBarCartesianPlotView)._getPointSpacePolicy() == null)
            {
                var center = this._center();
                pos = new Point(
                    center.x + Math.cos(pointAngle) * pointRadius,
                center.y + Math.sin(pointAngle) * pointRadius
                );
            }
            else
            {
                var point = this._getPointView(pointAngle);
                // When no point covers the angle, the result stays null.
                if (point != null)
                {
                    pos = point._getPointCoordOnDonutShape(pointAngle, pointRadius);
                }
            }
            return pos;
        }

        /// <summary>
        /// Returns the first point whose span from start angle to start plus sweep holds the angle,
        /// ends included; null if none does.
        /// </summary>
        private IBarRadialCartesianPointView _getPointView(double a)
        {
            IBarRadialCartesianPointView st = null;
            var end = 0.0;
            foreach (var point in this._points())
            {
                var _point = point as IBarRadialCartesianPointView;

                var startAngle = _point._getStartAngle();
                end = _point._getStartAngle() + _point._getSweep();

                if (startAngle <= a && a <= end)
                {
                    st = _point;
                    break;
                }
            }
            return st;
        }
    }
}
