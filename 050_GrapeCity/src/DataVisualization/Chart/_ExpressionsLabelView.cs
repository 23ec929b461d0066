/*
 * Lays out and draws a trendline's expression label: a vertical stack of text expressions that
 * share one bounding rectangle and move as one unit. Drawing and translating do nothing while
 * _rectangle is null, so _layout must run first. Its first call measures the expressions through
 * _calculateRectangle, using the style resolved by _rectangleStyle. _layout then picks a point on
 * the trendline, chooses an anchor on the rectangle from the axis mode, axis swap, reversal and
 * position, and moves everything so the anchor lands on that point. Finally it passes the label to
 * the default label adjustment policy, with the plot area as bounds.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExpressionsLabelView : _BaseView<ITrendlineCartesianOverlayItemView>, IExpressionsLabelView
    {
        /// <summary>
        /// The list passed to the constructor is stored as is, not copied, and the expressions
        /// property exposes that same list.
        /// </summary>
        protected readonly List<Expression> _expressions;
        protected readonly ITrendlineTextOption _option;
        /// <summary>
        /// Stays null until the first _layout call; after that it is the label's bounds and is
        /// moved in step with the expressions.
        /// </summary>
        protected IRectangle _rectangle;
        public _ExpressionsLabelView(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineTextOption option) : base(ownerView)
        {
            _expressions = expressions;
            _option = option;
        }
        /// <summary>
        /// Uses an as cast, so this returns null when the owner view is of another type;
        /// _rectangleStyle depends on it being non-null.
        /// </summary>
        public _CartesianFunctionalTrendlineOverlayItemView _cartesianFunctionalTrendlineOverlayItemView()
        {
            return _ownerView as _CartesianFunctionalTrendlineOverlayItemView;
        }

        /// <summary>
        /// Moves the rectangle and every expression by the same offset so they stay aligned; before
        /// layout it does nothing.
        /// </summary>
        public void _translate(double dx, double dy)
        {
            if (_rectangle != null)
            {
                _rectangle.left += dx;
                _rectangle.top += dy;
                foreach (var expression in _expressions)
                {
                    expression?.translate(dx, dy);
                }
            }
        }
        public IShape _shape()
        {
            return new _RectangleShape(_rectangle.center.x, _rectangle.center.y, _rectangle.width, _rectangle.height, 0);
        }
        public List<Expression> expressions => _expressions;
        /// <summary>
        /// Translation is relative, so on a repeated call the anchor is taken from the rectangle's
        /// current position and the label is moved from there.
        /// </summary>
        public virtual void _layout(IRender render, List<IPoint> line, List<double> xs, List<double> ys)
        {
            IRectangle rect;
            ICartesianGroupView groupView;
            IPoint point;
            IAxisView axisView;
            IPoint anchor;
            double yy;
            AxisMode axisMode;
            double dx;
            double? actualOrigin;
            double dy;
            if (_rectangle == null)
            {
                _rectangle = _calculateRectangle(render, _expressions);
            }
            rect = _rectangle.clone();
            groupView = _ownerView._getCartesianGroupView();
            axisView = groupView._xAxisView();
            anchor = rect.center;
            // Start uses index 0, End and any other value use the last index, and Center uses
            // floor(Count / 2): 5 points give index 2, and 4 points also give index 2.
            switch (_option.placement)
            {
                case LinePlacement.Start:
                    point = line.get(0);
                    yy = ys.get(0);
                    break;
                case LinePlacement.Center:
                    {
                        double middle = line.Count / 2d;
                        point = line.get(TypeScript.Math.floor(middle));
                        yy = ys.get(TypeScript.Math.floor(middle));
                    }
                    break;
                default:
                    point = line.get(line.Count - 1);
                    yy = ys.get(line.Count - 1);
                    break;
            }
            axisMode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
            {
                IRadialAxisView radialAxisView = axisView as IRadialAxisView;
                // Centres the label on the point first, so that the anchor policy judges its
                // direction from the radial centre at its real position.
                _translate(point.x - anchor.x, point.y - anchor.y);
                anchor = _trendlineTextAnchorPolicy(_rectangle.clone(), new Point(radialAxisView._cx, radialAxisView._cy), _option.position);
            }
            else if (groupView._getCartesianPlotView()._swapAxes())
            {
                if (_option.placement != LinePlacement.Center)
                {
                    // The test is true when "is Start" equals "x axis reversed": Start on a
                    // reversed axis, or End on a normal one, anchors at the top edge.
                    if ((_option.placement == LinePlacement.Start) != !groupView._xAxisView()._scaleModel._getReversed())
                    {
                        anchor.y = rect.top;
                    }
                    else
                    {
                        anchor.y = rect.bottom;
                    }
                }
                dx = 0;
                if (_option.position != AnnotationPosition.Auto)
                {
                    // Outside on a reversed y axis, or Inside on a normal one, pushes the label
                    // right by half its width; the other cases push it left.
                    if ((_option.position == AnnotationPosition.Outside) != !groupView._yAxisView()._scaleModel._getReversed())
                    {
                        dx = rect.width / 2;
                    }
                    else
                    {
                        dx = -rect.width / 2;
                    }
                }
                actualOrigin = axisView._getAcutalOrigin();
                // A missing origin counts as 0; when it exceeds the chosen y value the shift is
                // mirrored, e.g. width 40 gives dx 20, which becomes -20.
                if ((actualOrigin.HasValue ? axisView._getAcutalOrigin().Value : 0) > yy)
                {
                    dx = -dx;
                }
                anchor.x += dx;
            }
            else
            {
                if (_option.placement != LinePlacement.Center)
                {
                    // With a normal x axis, End anchors at the right edge and Start at the left; a
                    // reversed x axis swaps the two.
                    if ((_option.placement == LinePlacement.Start) != !groupView._xAxisView()._scaleModel._getReversed())
                    {
                        anchor.x = rect.right;
                    }
                    else
                    {
                        anchor.x = rect.left;
                    }
                }
                dy = 0;
                if (_option.position != AnnotationPosition.Auto)
                {
                    // Screen y grows downward, so -height / 2 raises the label; the origin check
                    // below mirrors this in the same way as the swapped branch.
                    if ((_option.position == AnnotationPosition.Outside) != !groupView._yAxisView()._scaleModel._getReversed())
                    {
                        dy = -rect.height / 2;
                    }
                    else
                    {
                        dy = rect.height / 2;
                    }
                }
                actualOrigin = axisView._getAcutalOrigin();
                if ((actualOrigin.HasValue ? axisView._getAcutalOrigin().Value : 0) > yy)
                {
                    dy = -dy;
                }
                anchor.y += dy;
            }

            // Moves the label so the chosen anchor lands exactly on the line point, then lets the
            // adjustment policy act on it within the plot area.
            _translate(point.x - anchor.x, point.y - anchor.y);
            _DefaultLabelAdjustmentPolicy._defaultLabelAdjustmentPolicy().adjustLabel(this, _rectangle, groupView._getCartesianPlotView()._getLayoutView()._getPlotAreaView()._getRectangle());
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing is rendered until layout has given the label a rectangle.
            if (_rectangle != null)
            {
                foreach (var expression in _expressions)
                {
                    expression?.render(render);
                }
            }
        }
        /// <summary>
        /// Stacks the expressions downward: each one is shifted by the running height plus its own
        /// height. With heights 10 and 12, they move by 10 and 22, and the total height is 22.
        /// </summary>
        protected IRectangle _calculateRectangle(IRender render, List<Expression> expressions)
        {
            double width = 0;
            double height = 0;
            foreach (var expression in expressions)
            {
                // Null entries are skipped here and in every other loop over the list, so they
                // take no space.
                if (expression == null) continue;
                expression.preview(render, _rectangleStyle());
                var rect = expression.box();
                expression.translate(0, height + rect.height);
                width = TypeScript.Math.b(width, rect.width);
                height += rect.height;
            }
            // The rectangle starts at the origin; _layout later moves it onto the line.
            _adjustExpressionToCenterAxis(_expressions, width);
            return new Rect(0, 0, width, height);
        }
        IStyle _rectangleStyle()
        {
            #region trendline expression label theme.
            var textStyleOption = _option.textStyle;
            var overlayDef = _cartesianFunctionalTrendlineOverlayItemView()._cartesianTrendlineOverlayView()._getDefinition();
            var pluginOptions = overlayDef._plotConfigOption.plugins;
            var pluginCollection = overlayDef._pluginCollection;
            #endregion
            // The text style comes from a policy built from the overlay definition's plugin
            // options and plugin collection, then applied to the option's textStyle for the owning
            // view.
            var plcy = _BuildInTrendlineExpressionTextStylePolicyBuilderCollection._defaultBuildInTrendlineExpressionTextStylePolicyBuilders()._trendlineExpressionTextStylePolicy(pluginOptions, pluginCollection);
            return plcy._getTextStyle(textStyleOption, _cartesianFunctionalTrendlineOverlayItemView());
        }
        private void _adjustExpressionToCenterAxis(List<Expression> a, double b)
        {
            foreach (var expr in a)
            {
                if (expr == null) continue;

                var c = expr.box();
                // Shifts each expression right by half the free width, e.g. b = 80 and width 50
                // give 15, which centres it horizontally.
                expr.translate((b - c.width) / 2, 0);
            }
        }
        #region temp
        /// <summary>
        /// With Auto the anchor is simply the centre. Otherwise the eight unit offsets around the
        /// centre pick the direction closest to point b, and the matching corner or edge midpoint
        /// of the rectangle becomes the anchor.
        /// </summary>
        private IPoint _trendlineTextAnchorPolicy(IRectangle a, IPoint b, AnnotationPosition c)
        {
            IPoint center = a.center;
            if (c == AnnotationPosition.Auto)
            {
                return center;
            }
            var points = new List<IPoint>{
            new Point(center.x-1, center.y-1),
            new Point(center.x-1, center.y),
            new Point(center.x-1, center.y+1),
            new Point(center.x, center.y+1),
            new Point(center.x+1, center.y+1),
            new Point(center.x+1, center.y),
            new Point(center.x+1, center.y-1),
            new Point(center.x, center.y-1),
            };

            var points2 = new List<IPoint>{
            new Point(a.left, a.top),
            new Point(a.left, center.y),
            new Point(a.left, a.bottom),
            new Point(center.x, a.bottom),
            new Point(a.right, a.bottom),
            new Point(a.right, center.y),
            new Point(a.right, a.top),
            new Point(center.x, a.top),
            };
            // If b lies straight above, offset 7 wins and Outside anchors at the top edge, so the
            // label hangs away from b. Inside uses the opposite entry, (7 + 4) % 8 = 3, the bottom
            // edge.
            if (c != AnnotationPosition.Inside)
            {
                return points2.get(_calculateMinDistanceIndex(points, b));
            }
            return points2.get((_calculateMinDistanceIndex(points, b) + 4) % 8);
        }
        /// <summary>
        /// Compares squared distances, which give the same order as true distances. Ties keep the
        /// earliest index, and an empty list yields 0.
        /// </summary>
        private double _calculateMinDistanceIndex(List<IPoint> a, IPoint b)
        {
            double minDistance = double.MaxValue;
            var minIndex = 0;
            for (var i = 0; i < a.Count; i++)
            {
                IPoint p = a.get(i);
                var distance = (b.x - p.x) * (b.x - p.x) + (b.y - p.y) * (b.y - p.y);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    minIndex = i;
                }
            }
            return minIndex;
        }
        #endregion
    }
}
