/*
 * Derives geometry for a whole stack of radial bar point views (center, start angle, outer and
 * inner radius, sweep) from its members. It picks the top point or the bottom one depending on
 * which axis scale is reversed. It also maps an angle and radius to a coordinate, either on a
 * circle around the center or on the donut shape of the member that covers the angle. Every member
 * is cast to IBarRadialCartesianPointView before use.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a stacked cluster of radial bar points.
    /// </summary>
    public class _StackRadialBarCluster : _StackClusterView, IStackRadialBarCluster
    {
        /// <summary>
        /// Creation of new instance of _StackRadialBarCluster.
        /// </summary>
        /// <param name="plotview">Base plot view.</param>
        /// <param name="cluster">List of cartesian point view.</param>
        public _StackRadialBarCluster(IBarCartesianPlotView plotview, List<ICartesianPointView> cluster) : base(plotview, cluster)
        {
        }

        /// <summary>
        /// The center comes from the top point of the stack only.
        /// </summary>
        public IPoint _center()
        {
            return (this.FindTopPoint() as IBarRadialCartesianPointView)._getCenter();
        }

        /// <summary>
        /// With a reversed vertical scale the start angle comes from the top point, otherwise from
        /// the bottom point.
        /// </summary>
        public double _startAngle()
        {
            if (this._plotView()._verticalAxisView()._scaleModel._getReversed())
            {
                return (this.FindTopPoint() as IBarRadialCartesianPointView)._getStartAngle();
            }
            return (this._bottom() as IBarRadialCartesianPointView)._getStartAngle();
        }

        /// <summary>
        /// With a reversed horizontal scale the outer radius comes from the bottom point, otherwise
        /// from the top point.
        /// </summary>
        public double _radius()
        {
            if (this._plotView()._horizontalAxisView()._scaleModel._getReversed())
            {
                return (this._bottom() as IBarRadialCartesianPointView)._getRadius();
            }
            return (this.FindTopPoint() as IBarRadialCartesianPointView)._getRadius();
        }

        /// <summary>
        /// Makes the opposite choice to _radius, so the inner and outer radius come from opposite
        /// ends of the stack.
        /// </summary>
        public double _innerRadius()
        {
            if (this._plotView()._horizontalAxisView()._scaleModel._getReversed())
            {
                return (this.FindTopPoint() as IBarRadialCartesianPointView)._getInnerRadius();
            }
            return (this._bottom() as IBarRadialCartesianPointView)._getInnerRadius();
        }

        /// <summary>
        /// Without swapped axes the members' sweeps are added, so sweeps of 0.5 and 0.3 give 0.8.
        /// With swapped axes only the top point's sweep is used.
        /// </summary>
        public double _sweep()
        {
            if (!this._plotView()._swapAxes())
            {
                double sweep = 0.0;
                foreach (var point in this._points())
                {
                    sweep += (point as IBarRadialCartesianPointView)._getSweep();
                }

                return sweep;
            }
            return (this.FindTopPoint() as IBarRadialCartesianPointView)._getSweep();
        }

        public IPoint _getPointCoordOnStackRadialBarCluster(double pointAngle, double pointRadius)
        {
            IPoint point = null;
            // A zero radius becomes 0.001, so the point still lies a tiny step along the angle and
            // not exactly on the center.
            switch (pointRadius == 0)
            {
                case true:
                    pointRadius = 0.001;
                    break;
            }
            // With no point space policy the point is placed on a plain circle around the cluster center;
            // otherwise it is placed on the donut shape of the bar whose angular range holds the
            // angle, and the result is null if no bar holds it.
            switch ((this._plotView() as IBarCartesianPlotView)._getPointSpacePolicy() ==
                    null)
            {
                case true:
                    IPoint wcenter = this._center();
                    // For example, a center of (100, 100) with angle 0 and radius 50 gives (150,
                    // 100).
                    point = new Point(wcenter.x + GrapeCity.DataVisualization.TypeScript.Math.cos(pointAngle) * pointRadius,
                        wcenter.y + GrapeCity.DataVisualization.TypeScript.Math.sin(pointAngle) * pointRadius);
                    break;
                default:
                    // When no member covers the angle, the result stays null.
                    var wpoint = GetPointView(pointAngle);
                    switch (wpoint != null)
                    {
                        case true:
                            point = wpoint._getPointCoordOnDonutShape(pointAngle, pointRadius);
                            break;
                    }
                    break;
            }

            return point;
        }

        /// <summary>
        /// Returns the first member in _points order whose closed range from start to start plus
        /// sweep holds the angle. For a start of 1.0 and a sweep of 0.5, the range covers 1.0 to
        /// 1.5, and an angle of 1.5 matches. An angle on a shared edge goes to the earlier member.
        /// </summary>
        private IBarRadialCartesianPointView GetPointView(double angle)
        {
            foreach (var pv in this._points())
            {
                var p = pv as IBarRadialCartesianPointView;
                var pStartAngle = p._getStartAngle();
                var pEndAngle = p._getStartAngle() + p._getSweep();
                switch (pStartAngle <= angle)
                {
                    case true:
                        switch (angle <= pEndAngle)
                        {
                            case true:
                                return p;
                        }
                        break;
                }
            }

            return null;
        }
    }
}
