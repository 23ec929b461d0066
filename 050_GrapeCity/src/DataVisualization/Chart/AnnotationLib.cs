/*
 * Static helpers that annotations use to turn text statements into point views, coordinate values
 * or formatted labels, and to work out direction vectors and corner layouts on a cartesian plot.
 * The direction helpers build on each other: _getXYDirection derives plot-level axis vectors from
 * axis mode, axis swap and axis reversal, and _PointAutoDirectionBuilder adjusts them per point.
 * _getRotateRectangleFromRectAndDir uses such a pair to label a rectangle's corners, and
 * getRectangleAttachmentPoints returns the midpoints of the resulting edges. getRadialOriginAngle
 * resolves the origin angle for polygonal and radial plots.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class AnnotationLib
    {
        public static List<IPointView> _parsePointPath(IPlotView plotView, string statement)
        {
            // When the builder yields no token, null is returned rather than an empty list.
            var token = _DataPointPointPathExpressionBuilder._defaultBuilder._build(statement);
            if (token != null)
            {
                var _pointPathBuilder = new PointViewPointPathBuilder(token);
                return _pointPathBuilder._build(plotView._getPointViews());
            }
            return null;
        }

        public static ICoordinateValue _parseCoordinateValue(string statement)
        {
            // Same pattern as _parsePointPath: a null token gives a null result, otherwise the
            // token is turned into a coordinate value.
            var token = _CoordinateValueExpressionBuilder._defaultBuilder._build(statement);
            if (token != null)
            {
                var builder = new _CoordinateValueBuilder(token);
                return builder._build();
            }
            return null;
        }

        public static string _parseTextBoundValues(IViewModel model, string str)
        {
            List<string> _lines = null;
            // Only cartesian point views get template evaluation; any other model, or a null
            // result from _toLines, falls through to returning str unchanged.
            if (model is _CartesianPointView)
            {
                var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
                var token = engine.parse(str);
                var _encodingItems = ((_CartesianPointView)model)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
                var pluginOption = ((_CartesianPointView)model)._getPlotView()._getDefinition()._plotConfigOption.plugins;
                var pluginCollection = ((_CartesianPointView)model)._getPlotView()._getDefinition()._pluginCollection;
                var context = new _PointViewTokenProxy(((_CartesianPointView)model), _encodingItems, ((_CartesianPointView)model)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._stringFormatting(), ((_CartesianPointView)model));
                var formatter = new _PointViewTextFormatProxy(((_CartesianPointView)model)._getPlotView()._dataPointDataLabelOption().format, ((_CartesianPointView)model));
                // The template is evaluated with the point as data context, the data label format
                // as formatter, and the plot's plugin option and plugin collection.
                var rev = engine.evaluate(token, new _TemplateProxyAgent(context, ((_CartesianPointView)model), formatter), pluginOption, pluginCollection);
                _lines = ((_CartesianPointView)model)._toLines(rev);
            }
            if (_lines != null)
            {
                // The lines from _toLines are joined with newline characters into one multi-line
                // string.
                return string.Join("\n", _lines);
            }
            return str;
        }

        public static bool _xReversed(ICartesianGroupView groupView)
        {
            return groupView._xAxisView()._scaleModel._getReversed();
        }

        public static bool _yReversed(ICartesianGroupView groupView)
        {
            return groupView._yAxisView()._scaleModel._getReversed();
        }

        public static _XYDirection _getXYDirection(ICartesianGroupView groupView, double? sweep = null)
        {
            // Defaults for ordinary cartesian axes; the polygonal and radial modes below replace
            // them.
            var xDir = Vector.horizon();
            var yDir = Vector.vertical();
            var mode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (mode == AxisMode.Polygonal || mode == AxisMode.Radial)
            {
                // In polygonal and radial modes xDir is the unit vector at the sweep angle (0 when
                // none is given) and yDir is a quarter turn further; for sweep π/2 xDir is (0, 1)
                // and yDir is (-1, 0), up to rounding.
                if (sweep == null)
                {
                    sweep = 0;
                }
                xDir = new Vector(Math.cos(sweep), Math.sin(sweep));
                yDir = new Vector(Math.cos(sweep + Math.PI / 2), Math.sin(sweep + Math.PI / 2));
            }
            // Swapping runs before reversal, so the x and y reversal flags are applied to the
            // already swapped vectors.
            if (groupView._getCartesianPlotView()._swapAxes())
            {
                var temp = xDir;
                xDir = yDir;
                yDir = temp;
            }
            if (_xReversed(groupView))
            {
                xDir = (Vector)xDir.reverse();
            }
            if (_yReversed(groupView))
            {
                yDir = (Vector)yDir.reverse();
            }
            return new _XYDirection(xDir, yDir);
        }

        public static _XYDirection _PointAutoDirectionBuilder(ICartesianPointView pointView)
        {
            Vector xDir = null;
            Vector yDir = null;
            var mode = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (mode != AxisMode.Polygonal && mode != AxisMode.Radial)
            {
                // Non-polar points start from the group's axis directions and then adjust them to
                // the point.
                var vectors = _getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView());
                xDir = (Vector)vectors.xDir;
                yDir = (Vector)vectors.yDir;
                if (!pointView._isPositive())
                {
                    yDir = (Vector)yDir.reverse();
                }
                // After yDir may have been flipped for a non-positive point, xDir is reversed
                // whenever yDir.cross(xDir) is negative, so in this branch that cross product is
                // never negative.
                if (yDir.cross(xDir) < 0)
                {
                    xDir = (Vector)xDir.reverse();
                }
            }
            else if (pointView is IBarRadialCartesianPointView)
            {
                var radialView = (IBarRadialCartesianPointView)pointView;
                // A radial bar's yDir points along the bisector of its sector, start angle plus
                // half the sweep, and xDir a quarter turn further; for start 0 and sweep π the
                // angle is π/2, giving yDir (0, 1) and xDir (-1, 0), up to rounding.
                double angle = radialView._getStartAngle() + radialView._getSweep() / 2;
                yDir = new Vector(Math.cos(angle), Math.sin(angle));
                xDir = new Vector(Math.cos(angle + Math.PI / 2), Math.sin(angle + Math.PI / 2));
            }
            // In polygonal or radial mode a point view that is not a radial bar gets both
            // directions null.
            return new _XYDirection(xDir, yDir);
        }

        public static _RectangleAttachInfo _getRotateRectangleFromRectAndDir(Vector xDir, Vector yDir, IRectangle coreRect)
        {
            if (coreRect == null)
            {
                return null;
            }

            var retRect = new _RectangleAttachInfo();

            var vectors = new List<Vector>
            {
                 new Vector(coreRect.left, coreRect.top),
                 new Vector(coreRect.right, coreRect.top),
                 new Vector(coreRect.left, coreRect.bottom),
                 new Vector(coreRect.right, coreRect.bottom)
            };

            // Corners are ordered by descending projection onto yDir, so the first two lie
            // furthest along yDir and form the top edge, the last two the bottom edge.
            ArrayExtension.sort(vectors, (a, b) =>
            {
                return b.dot((Vector)yDir) - a.dot((Vector)yDir);
            });

            // Within each pair the corner with the larger projection on xDir is the right one, and
            // ties go to the else branch. For left 0, top 0, right 10, bottom 5 with xDir (1, 0)
            // and yDir (0, 1), this gives leftTop (0, 5), rightTop (10, 5), leftBottom (0, 0) and
            // rightBottom (10, 0).
            if (vectors[2].dot((Vector)xDir) > vectors[3].dot((Vector)xDir))
            {
                retRect.rightBottom = new Point(vectors[2].x, vectors[2].y);
                retRect.leftBottom = new Point(vectors[3].x, vectors[3].y);
            }
            else
            {
                retRect.rightBottom = new Point(vectors[3].x, vectors[3].y);
                retRect.leftBottom = new Point(vectors[2].x, vectors[2].y);
            }
            if (vectors[0].dot((Vector)xDir) > vectors[1].dot((Vector)xDir))
            {
                retRect.rightTop = new Point(vectors[0].x, vectors[0].y);
                retRect.leftTop = new Point(vectors[1].x, vectors[1].y);
            }
            else
            {
                retRect.rightTop = new Point(vectors[1].x, vectors[1].y);
                retRect.leftTop = new Point(vectors[0].x, vectors[0].y);
            }

            return retRect;
        }

        public static List<IPoint> getRectangleAttachmentPoints(_RotateRectangle rect)
        {
            // Midpoints of the bottom, left, top and right edges, in that order; for the corners
            // in the example above these are (5, 0), (0, 2.5), (5, 5) and (10, 2.5).
            return new List<IPoint>
            {
                new Point(
                    (rect.leftBottom.x + rect.rightBottom.x) / 2,
                    (rect.leftBottom.y + rect.rightBottom.y) / 2
                ),
                new Point(
                    (rect.leftBottom.x + rect.leftTop.x) / 2,
                    (rect.leftBottom.y + rect.leftTop.y) / 2
                ),
                new Point(
                    (rect.leftTop.x + rect.rightTop.x) / 2,
                    (rect.leftTop.y + rect.rightTop.y) / 2
                ),
                new Point(
                    (rect.rightTop.x + rect.rightBottom.x) / 2,
                    (rect.rightTop.y + rect.rightBottom.y) / 2
                )
            };
        }

        public static double? getRadialOriginAngle(ICartesianGroupView groupView)
        {
            var mode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            // Non-polar axis modes have no origin angle, so null is returned.
            if (mode != AxisMode.Polygonal && mode != AxisMode.Radial)
            {
                return null;
            }
            var horizontalView = groupView._horizontalAxisView() as IRadialAxisView;
            double? angle = horizontalView._getOriginAngle();
            // An origin angle set on the horizontal axis view takes precedence over the value
            // computed below.
            if (angle != null)
            {
                return horizontalView._getOriginAngle();
            }
            var verticalView = groupView._verticalAxisView() as IRadialAxisView;
            // Otherwise the origin value comes from the horizontal axis, or from the vertical one
            // when axes are swapped. It stays 0 for percentage or stacked groups and when the
            // option's origin is unset.
            IAxisView axisView = groupView._getCartesianPlotView()._swapAxes() ? verticalView : horizontalView;
            double value = 0;
            if (!groupView._isPercentage() && !groupView._isStack())
            {
                double? origin = axisView._getDefinition()._option.origin;
                if (origin != null)
                {
                    value = axisView._getDefinition()._option.origin.Value;
                }
            }
            // The chosen value is mapped through the vertical axis view's scale model to give the
            // angle.
            return verticalView._scaleModel._value(value);
        }
    }
}
