/*
 * Geometry helpers for the radial Sankey layout. _getRadialRectangle turns the configured start
 * angle and sweep, given in degrees, into the axis-aligned bounds of the sector between an inner
 * radius derived from the node height fraction and the outer radius. The per-radius
 * _getPlotsMarginRectangle sets the view's centre and radius, lays the plots out, and unions their
 * layout shapes with those bounds. The other overload binary-searches radii with it until the
 * result fits the available rectangle. _calculateFixedOuterPlotAreaRectangle and
 * _offsetScreenBoundaryCentroid change a rectangle or point in place and return that same object.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _SankeyRadialCoordinateSystemLayoutPlugin
    {
        private IRectangle _getRadialRectangle(ISankeyRadialCoordinateSystemView seriesView, IPoint centroid, double radius)
        {
            List<IPoint> listPoint = new List<IPoint>();

            // Example: startAngle 0 and sweep 180 give 3π/2 to 5π/2. The angles 3π/2, 2π and 5π/2
            // put outer points at the top, right and bottom of the circle, so the bounds are the
            // right half: radius wide and twice the radius tall.
            double sweep = this._getSankeyRadialSweep(seriesView);
            double startAngle = this._getSankeyRadialStartAngle(seriesView);
            double endAngle = _Utility._toFixed(startAngle + sweep, 16, true);
            List<double> angles = new List<double>();
            // Rounds the start angle up to the next multiple of π/2. Those quarter-turn angles are
            // where an arc reaches its extreme x or y, so together with the two end angles they
            // bound the sector.
            double startAngleForRadialMinMaxCalculation = Math.ceil(startAngle / (Math.PI / 2)) * (Math.PI / 2);

            //To claculate the angle start and end points level, verticle.
            for (double i = startAngleForRadialMinMaxCalculation; i < endAngle; i += Math.PI / 2)
            {
                angles.push(_Utility._toFixed(i, 16, true));
            }
            // Each end angle is added unless already present; a repeat would not change the min
            // and max below anyway.
            if (angles.indexOf(startAngle) < 0)
            {
                angles.push(startAngle);
            }
            if (angles.indexOf(endAngle) < 0)
            {
                angles.push(endAngle);
            }

            // Each angle adds one point on the outer circle and one at this inner radius. The
            // centre itself is never added, so a narrow sweep is bounded by the ring alone.
            double nodeOuterPosition = this._getSankeyRadialNodeOuterPosition(radius, seriesView);
            foreach (double angle in angles)
            {
                double cos = Math.cos(angle);
                double sin = Math.sin(angle);
                IPoint point1 = centroid.clone();
                point1.x += radius * cos;
                point1.y += radius * sin;
                listPoint.push(point1);

                IPoint point2 = centroid.clone();
                point2.x += nodeOuterPosition * cos;
                point2.y += nodeOuterPosition * sin;
                listPoint.push(point2);
            }
            // NaN marks an edge not yet set, and the first point initialises all four. The list is
            // never empty, because the end angle is always present.
            double left = double.NaN, top = double.NaN, right = double.NaN, bottom = double.NaN;
            foreach (IPoint p in listPoint)
            {
                left = double.IsNaN(left) ? p.x : Math.min(left, p.x);
                right = double.IsNaN(right) ? p.x : Math.max(right, p.x);
                top = double.IsNaN(top) ? p.y : Math.min(top, p.y);
                bottom = double.IsNaN(bottom) ? p.y : Math.max(bottom, p.y);
            }
            IRectangle result = new Rect(left, top, right - left, bottom - top);
            return result;
        }

        private double _getSankeyRadialSweep(ISankeyRadialCoordinateSystemView seriesView)
        {
            return seriesView._getSankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().sweep * Math.PI / 180;
        }
        private double _getSankeyRadialStartAngle(ISankeyRadialCoordinateSystemView seriesView)
        {
            // Converts degrees to radians and offsets by 3π/2, so a configured start of 0 points
            // along negative y (cos 0, sin −1).
            return seriesView._getSankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().startAngle * Math.PI / 180 + Math.PI * 3 / 2;
        }

        private double _getSankeyRadialNodeOuterPosition(double radius, ISankeyRadialCoordinateSystemView seriesView)
        {
            ISankeyRadialPlotView sankeyPlotView = seriesView._getSankeyPlotView();
            // The radius scaled by one minus the node height fraction; for example, 0.1 at radius
            // 1000 gives 900.
            return (1 - sankeyPlotView._sankeyPlotDefinition()._nodeHeightInPercentageOfRadius) * radius;
        }

        private List<object> _getPlotsMarginRectangle(IRender render, IRectangle rectangle, IRenderContext context, IPoint centroid, double scrollValue, double scaleValue, ISankeyRadialCoordinateSystemView layoutModel)
        {
            // Binary search over the radius between scrollValue and scaleValue. Each midpoint
            // moves a bound 0.1 past itself, so the bounds eventually cross and the loop ends.
            double _iteration = scrollValue;
            IRectangle _prevRectangle = null;
            double minScroll = scrollValue;
            double maxScroll = scaleValue;

            context._checkOverlap = false;

            while (minScroll <= maxScroll)
            {
                _iteration = (maxScroll - minScroll) / 2 + minScroll;
                _prevRectangle = this._getPlotsMarginRectangle(render, rectangle, context, centroid, _iteration, layoutModel);

                // Overflow in either dimension lowers the upper bound, and room in both raises the
                // lower bound. A fit that exactly matches one dimension without overflowing the
                // other ends the search.
                if (_prevRectangle.width > rectangle.width)
                {
                    maxScroll = _iteration - 0.1;
                }
                else if (_prevRectangle.height > rectangle.height)
                {
                    maxScroll = _iteration - 0.1;
                }
                else if (_prevRectangle.width < rectangle.width && _prevRectangle.height < rectangle.height)
                {
                    minScroll = _iteration + 0.1;
                }
                else
                {
                    break;
                }
            }
            context._checkOverlap = false;
            // Returns the radius and rectangle of the last midpoint tried, which may be one that
            // overflowed when the bounds crossed. If scaleValue is below scrollValue, the loop
            // never runs and the pair is scrollValue and null. With bounds 0 and 200, the first
            // trial is 100; an overflow narrows the range to 0–99.9, and the next trial is 49.95.
            return new List<object>() { _iteration, _prevRectangle };
        }

        /// <summary>
        /// to calculate the plots margin rectangle
        /// </summary>
        private IRectangle _getPlotsMarginRectangle(IRender render, IRectangle rectangle, IRenderContext context, IPoint centroid, double radius, ISankeyRadialCoordinateSystemView coordinate)
        {
            List<_RectangleShape> layoutShapes = new List<_RectangleShape>();
            IRectangle radialRectangle = this._getRadialRectangle(coordinate, centroid, radius);
            // The view's own centre and radius are set before layout, so the plot list lays out
            // against this trial geometry; each later call overwrites them.
            if (coordinate is IPolarCoordinateSystemLayoutModel)
            {
                (coordinate as IPolarCoordinateSystemLayoutModel)._setCenter(centroid);
                (coordinate as IPolarCoordinateSystemLayoutModel)._setRadius(radius);
            }
            var plotListView = coordinate._getPlotListView();
            plotListView._layout(render, radialRectangle, context);
            var plotViews = plotListView._getPlotViews();
            for (int i = 0; i < plotViews.Length; i++)
            {
                var plotView = plotViews[i] as ISankeyRadialPlotView;
                // Each Sankey plot view contributes its laid-out shapes, which may extend past the
                // radial bounds.
                layoutShapes.push(plotView._getLayoutShapes().toArray());
            }
            IRectangle plotsRectangle = radialRectangle.clone();
            // Each shape's four corners give an axis-aligned box, so rotated shapes are bounded
            // fully. The running union starts from the radial bounds and only grows.
            foreach (var _plotsRectangle in layoutShapes)
            {
                //Left Most Position
                var left = Math.min(_plotsRectangle.leftTop.x, _plotsRectangle.rightTop.x, _plotsRectangle.rightBottom.x, _plotsRectangle.leftBottom.x);
                var right = Math.max(_plotsRectangle.leftTop.x, _plotsRectangle.rightTop.x, _plotsRectangle.rightBottom.x, _plotsRectangle.leftBottom.x);

                var top = Math.min(_plotsRectangle.leftTop.y, _plotsRectangle.rightTop.y, _plotsRectangle.rightBottom.y, _plotsRectangle.leftBottom.y);
                var bottom = Math.max(_plotsRectangle.leftTop.y, _plotsRectangle.rightTop.y, _plotsRectangle.rightBottom.y, _plotsRectangle.leftBottom.y);

                plotsRectangle = _RectangleUtility._unionOfRectangles(plotsRectangle, new Rect(left, top, (right - left), (bottom - top)));
            }
            return plotsRectangle;
        }

        private IRectangle _calculateFixedOuterPlotAreaRectangle(IRectangle rectangle, IRectangle suggestedBoundary, ISizeOption options)
        {
            // A null width or height means no minimum on that axis, as does an option type other
            // than Percentage or Pixel.
            double? _width = null;
            double? _height = null;

            if (options != null)
            {
                _height = null;
                if(options.height != null)
                {
                    switch(options.height.type)
                    {
                        case ValueOptionType.Percentage:
                            {
                                // Percentage multiplies the option value by the suggested
                                // boundary, so 0.5 of a 600-high boundary yields 300.
                                _height = options.height.value * suggestedBoundary.height;
                            }
                            break;
                        case ValueOptionType.Pixel:
                            {
                                _height = options.height.value;
                            }
                            break;
                    }
                }
                _width = (null);
                if(options.width != null)
                {
                    switch(options.width.type)
                    {
                        case ValueOptionType.Percentage:
                            {
                                _width = options.width.value * suggestedBoundary.width;
                            }
                            break;
                        case ValueOptionType.Pixel:
                            {
                                _width = options.width.value;
                            }
                            break;
                    }
                }
                if (_width != null)
                {
                    // Grows the rectangle symmetrically about its centre only when it is smaller
                    // than the minimum. For example, width 300 against a minimum of 400 moves left
                    // by 50 and widens by 100. A larger rectangle is left unchanged.
                    if (rectangle.width < _width && _width != null)
                    {
                        var _diff = _width.Value - rectangle.width;
                        rectangle.left -= _diff * 0.5;
                        rectangle.width += _diff;
                    }
                }
                if (_height != null)
                {
                    if (rectangle.height < _height && _height != null)
                    {
                        var _diff = _height.Value - rectangle.height;
                        rectangle.top -= _diff * 0.5;
                        rectangle.height += _diff;
                    }
                }
            }
            // The input rectangle itself is modified and returned.
            return rectangle;
        }

        /// <summary>
        /// left and top are positive when the laid-out bounds start inside the available area;
        /// right and bottom are negative when they end inside it.
        /// </summary>
        private IPoint _offsetScreenBoundaryCentroid(IPoint centroid, double left, double right, double top, double bottom)
        {
            // Moves the centre by half the net difference toward the side with less spare room.
            // Example: left 40 and right −10 mean 40 spare on the left and 10 on the right, so x
            // moves left by 15, leaving 25 on each side.
            if (left > Math.abs(right))
            {
                centroid.x -= Math.abs(left + right) * 0.5;
            }
            else
            {
                centroid.x += Math.abs(left + right) * 0.5;
            }
            if (top > Math.abs(bottom))
            {
                centroid.y -= Math.abs(top + bottom) * 0.5;
            }
            else
            {
                centroid.y += Math.abs(top + bottom) * 0.5;
            }
            // The passed point is changed in place and also returned.
            return centroid;
        }
    }
}
