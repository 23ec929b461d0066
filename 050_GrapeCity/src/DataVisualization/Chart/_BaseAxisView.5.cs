/*
 * Decides whether an axis draws its grid lines and labels, and computes the rectangle shapes that
 * its visible tick labels, unit label and title take up during layout. Each label's rotated
 * rectangle is reduced to the box bounding its four corners. That box is then enlarged by text
 * padding and rebuilt as a rectangle shape. Private helpers test a candidate shape against a list
 * of rectangles or shapes, against the plot area's legend content views, and against the plot
 * area's bounds, all reached through the coordinate system's layout view.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView
        where TDefinition : IAxisDefinition
        where TOwnerView : ICoordinateSystemView
    {
        #region visibility

        /// <summary>
        /// The grid line display policy makes the whole decision from the axis's current position
        /// and the context, so an override is the place to add extra conditions.
        /// </summary>
        protected virtual bool _shouldDisplayGridLineViews(IRenderContext context)
        {
            return this._gridLineDisplayPolicy._shouldDisplay(this._position(), context);
        }

        /// <summary>
        /// All three checks must pass: the render context must allow labels, the axis must have a
        /// position, and the labels setting must not be None.
        /// </summary>
        protected virtual bool _shouldDisplayLabelViews(IRenderContext context)
        {
            if (!context._renderLabel)
                return false;

            if (this._position() == AxisPosition.None)
                return false;

            var labels = this._labels();
            if (labels == AxisPosition.None)
                return false;

            return true;
        }

        #endregion

        #region layout

        /// <summary>
        /// Tick label shapes come first. The title is appended last, and only when containTitle is
        /// true and the title view exists and is visible. It is added as its rotated rectangle,
        /// with no bounding box and no padding.
        /// </summary>
        public virtual List<_RectangleShape> _getLayoutShapes(bool containTitle)
        {
            var shapes = this._getLayoutLabelShapes();

            var titleView = this._titleView();
            if (containTitle && titleView != null) // title shape
            {
                if (titleView._isVisible()) // render title only title is visible
                {
                    ArrayExtension.push(shapes, titleView._rotatedRectangle());
                }
            }

            return shapes;
        }

        public virtual List<_RectangleShape> _getLayoutLabelShapes()
        {
            var shapes = new List<_RectangleShape>();
            // Returning inside the lambda only skips the current hidden label; the loop continues
            // with the next one.
            this._labelViews().forEach(labelView =>
            {
                if (!labelView._isVisible())
                    return;

                var padding = labelView._getOption().textStyle.padding;

                var rect = labelView._getRotatedRectangle();

                // Bounding box of the rotated corners: for corner x values 10, 30, 25 and 5, left
                // is 5 and right is 30, and y is handled the same way.
                var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
                var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);

                var r = new Rect(left, top, right - left, bottom - top);

                // padding
                switch (labelView._position())
                {
                    // Left and Top labels only move r.left or r.top by one padding side. Right and
                    // Bottom labels instead grow the size by both sides: with left padding 4 and
                    // right padding 6, a Right label of width 20 becomes 30. A null padding counts
                    // as zero.
                    case AxisPosition.Left: // note: label postion can be Left only if orientation is horizontal
                        r.left -= padding == null ? 0 : padding.left.value;
                        break;

                    case AxisPosition.Right: // note: label postion can be Right only if orientation is horizontal
                        r.width += padding == null ? 0 : (padding.left.value + padding.right.value);
                        break;

                    case AxisPosition.Top: // note: label postion can be Top only if orientation is vertical
                        r.top -= padding == null ? 0 : padding.top.value;
                        break;

                    case AxisPosition.Bottom: // note: label postion can be Bottom only if orientation is vertical
                        r.height += padding == null ? 0 : (padding.top.value + padding.bottom.value);
                        break;

                    default:
                        break;
                }

                // Each padded box becomes an unrotated shape through the default shape builder,
                // one per visible label.
                shapes.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(r));

            });

            {
                // unit label
                var unitLabelView = this._unitLabelView();
                // The unit label follows the tick labels' setting. When that setting is None, the
                // early return below ends the whole method and returns only the tick label shapes
                // gathered so far.
                var unitLabels = this._labels();

                if (unitLabelView != null)
                {
                    if (unitLabelView._isVisible())
                    {
                        // no unit label space is taken when the tick labels are hidden
                        if (unitLabels != null && unitLabels == AxisPosition.None)
                            return shapes;

                        var padding = unitLabelView._getOption().textStyle.padding;

                        var rect = unitLabelView._getRotatedRectangle();
                        var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                        var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                        var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
                        var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
                        var r = new Rect(left, top, right - left, bottom - top);

                        // padding
                        switch (this._orientation())
                        {
                            // Unit label padding depends on the axis orientation, not on the label
                            // position. A vertical axis moves left by the left padding and widens
                            // by both horizontal sides. A horizontal axis moves top by the top
                            // padding and heightens by both vertical sides.
                            case Orientation.Vertical:
                                r.left -= padding == null ? 0 : padding.left.value;
                                r.width += padding == null ? 0 : (padding.left.value + padding.right.value);
                                break;

                            case Orientation.Horizontal:
                                r.top -= padding == null ? 0 : padding.top.value;
                                r.height += padding == null ? 0 : (padding.top.value + padding.bottom.value);
                                break;

                            default:
                                break;
                        }

                        shapes.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(r));
                    }
                }
            }

            return shapes;
        }


        /// <summary>
        /// Uses the same bounding box and padding steps as the layout shapes, but the padding comes
        /// from the axis label style. When that style has no padding, the definition's default pads
        /// both sides. For example, a default of 3 on a vertical axis moves left by 3 and adds 6 to
        /// the width. Returns a plain Rect rather than a shape.
        /// </summary>
        public IRectangle _getLabelViewRectangle(IAxisLabelView labelView)
        {
            var paddingOption = this._labelStyle().padding;

            var rect = labelView._getRotatedRectangle();

            var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
            var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
            var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
            var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);

            var r = new Rect(left, top, right - left, bottom - top);

            // padding
            switch (this._orientation())
            {
                case Orientation.Vertical:
                    r.left -= (paddingOption != null) ? paddingOption.left.value : this._definition._getDefaultLabelPadding();
                    r.width += (paddingOption != null) ? (paddingOption.left.value + paddingOption.right.value) : 2 * this._definition._getDefaultLabelPadding();
                    break;

                case Orientation.Horizontal:
                    r.top -= (paddingOption != null) ? paddingOption.top.value : this._definition._getDefaultLabelPadding();
                    r.height += (paddingOption != null) ? (paddingOption.top.value + paddingOption.bottom.value) : 2 * this._definition._getDefaultLabelPadding();
                    break;

                default:
                    break;
            }

            return r;
        }

        /// <summary>
        /// Each rectangle becomes an unrotated shape centred on its midpoint: left 10, right 30,
        /// top 0 and bottom 20 give centre (20, 10), size 20 by 20 and angle 0. The first
        /// intersection returns true. A null entry met before any hit throws AssertError.
        /// </summary>
        private bool _overlaysWithShapes(_RectangleShape shape, List<IRectangle> rs)
        {
            // whether the shape intersects any of the rectangles, each taken as a shape
            foreach (var r in rs)
            {
                if (r != null)
                {
                    if (_ShapeUtil._whetherIntersect(shape, new _RectangleShape((r.left + r.right) / 2, (r.top + r.bottom) / 2, r.width, r.height, 0)))
                        return true;
                }
                else
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, r);
                }
            }

            return false;
        }

        /// <summary>
        /// Same test against shapes that are already built. The loop breaks at the first
        /// intersection, so a null element is only reported when it comes before any hit.
        /// </summary>
        private bool _overlaysWithShapes(_RectangleShape shape, List<_RectangleShape> rs)
        {
            // whether the shape intersects any of the shapes
            var ret = false;
            foreach (var r in rs)
            {
                if (r != null)
                {
                    if (_ShapeUtil._whetherIntersect(r, shape))
                    {
                        ret = true;
                        break;
                    }
                }
                else
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, r);
                }
            }

            return ret;
        }

        /// <summary>
        /// Only the legend views of the plot area view are checked. A legend with no content view
        /// is skipped, and the method returns true as soon as one content view intersects the
        /// shape.
        /// </summary>
        private bool _overlaysWithShape(_RectangleShape shape)
        {
            var layoutView = this._getCoordinateSystemView()._getLayoutView()._getPlotAreaView();

            {
                // legends
                var legendViews = layoutView._getLegendViews();
                foreach (var legendView in legendViews) // for legendLayout content overlaying
                {
                    var contentView = legendView._contentView();
                    if (contentView == null)
                        continue;

                    if (contentView._intersectWith(shape)) // for single layout shape
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when all four corners of the shape lie inside the plot area rectangle,
        /// edges included. If any corner is outside, the result is false; for example, with the
        /// plot area spanning x 0 to 100, a corner at x 101 gives false.
        /// </summary>
        private bool _overlaysWithShape2(_RectangleShape shape)
        {
            // whether the shape lies within the plot area
            {
                var layoutView = this._getCoordinateSystemView()._getLayoutView()._getPlotAreaView();
                var r = layoutView._getRectangle();
                var left = r.left;
                var right = r.right;
                var top = r.top;
                var bottom = r.bottom;

                var leftTop = shape.leftTop;
                var leftBottom = shape.leftBottom;
                var rightTop = shape.rightTop;
                var rightBottom = shape.rightBottom;

                // left of the plot area
                if (leftTop.x < left || leftBottom.x < left || rightTop.x < left || rightBottom.x < left)
                    return false;

                // right of the plot area
                if (leftTop.x > right || leftBottom.x > right || rightTop.x > right || rightBottom.x > right)
                    return false;

                // above the plot area
                if (leftTop.y < top || leftBottom.y < top || rightTop.y < top || rightBottom.y < top)
                    return false;

                // below the plot area
                if (leftTop.y > bottom || leftBottom.y > bottom || rightTop.y > bottom || rightBottom.y > bottom)
                    return false;
            }


            return true;
        }

        #endregion

    }
}
