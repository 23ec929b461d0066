/*
 * Decides when an axis draws its title, grid lines and labels, and works out the boxes its labels
 * take up for layout. Each label's rotated rectangle becomes an axis-aligned box, widened by
 * padding across the axis direction. _getLayoutShapes builds on _getLayoutLabelShapes and adds the
 * title's rotated rectangle when asked. The private helpers test a rotated shape against lists of
 * rectangles or shapes, the plot area bounds and the legend content views, and they stop at the
 * first hit.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView where TDefinition : IAxisDefinition where TOwnerView : ICoordinateSystemView
    {
        /// <summary>
        /// The title is drawn only when the context allows labels, the axis has a position other
        /// than None and a title view exists.
        /// </summary>
        protected void _renderTitleView(IRender render, IRenderContext context)
        {
            if (context._renderLabel && this._position() != AxisPosition.None && this._titleView() != null)
            {
                this._titleView()._render(render, context);
            }
        }
        protected virtual bool _shouldDisplayGridLineViews(IRenderContext context)
        {
            return this._gridLineDisplayPolicy._shouldDisplay(this._position(), context);
        }
        /// <summary>
        /// Labels need label rendering turned on in the context, an axis position other than None
        /// and a _labels() setting other than None.
        /// </summary>
        protected virtual bool _shouldDisplayLabelViews(IRenderContext context)
        {
            return context._renderLabel && this._position() != AxisPosition.None && !(this._labels() == AxisPosition.None);
        }
        /// <summary>
        /// The list comes fresh from _getLayoutLabelShapes, so pushing the title onto it changes no
        /// shared state. The title is added only when containTitle is set and the title is visible.
        /// </summary>
        public virtual List<_RectangleShape> _getLayoutShapes(bool containTitle)
        {
            var shapes = this._getLayoutLabelShapes();
            var title = this._titleView();
            if (containTitle && title != null && title._isVisible())
            {
                shapes.push(title._rotatedRectangle());
            }
            return shapes;
        }
        public virtual List<_RectangleShape> _getLayoutLabelShapes()
        {
            List<_RectangleShape> shapes = new List<_RectangleShape>();
            this._labelViews().forEach(labelView =>
            {
                // Padding is read from the definition's label style for each label. When it is
                // null, no padding is added, unlike _getLabelViewRectangle, which falls back to a
                // default.
                var padding = this._getDefinition()._option.labelStyle.padding;

                var rect = labelView._getRotatedRectangle();
                // The box is the min and max of the four rotated corners. For example, corners
                // (0,10), (10,0), (20,10) and (10,20) give left 0, right 20, top 0, bottom 20,
                // which is Rect(0,0,20,20).
                var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
                var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);

                var r = new Rect(left, top, right - left, bottom - top);

                // A vertical axis pads only left and right, and a horizontal axis pads only top
                // and bottom. With left 2 and right 3, a box at left 10 with width 20 becomes left
                // 8 with width 25. Any other orientation gets no padding.
                if (this._orientation() == Orientation.Vertical)
                {
                    r.left -= padding == null ? 0 : padding.left.value;
                    r.width += padding == null ? 0 : (padding.left.value + padding.right.value);
                }
                else if (this._orientation() == Orientation.Horizontal)
                {
                    r.top -= padding == null ? 0 : padding.top.value;
                    r.height += padding == null ? 0 : padding.top.value + padding.bottom.value;
                }
                shapes.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(r));
            });

            // The unit label counts only when it is visible and axis labels are not None. Its
            // padding comes from its own text style, not from the axis label style.
            var unitLabelView = this._unitLabelView();
            if (unitLabelView != null && unitLabelView._isVisible() && !(this._labels() == AxisPosition.None))
            {
                var padding = unitLabelView._getOption().textStyle.padding;

                var rect = unitLabelView._getRotatedRectangle();
                var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
                var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
                var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);

                var r = new Rect(left, top, right - left, bottom - top);

                if (this._orientation() == Orientation.Vertical)
                {
                    r.left -= padding == null ? 0 : padding.left.value;
                    r.width += padding == null ? 0 : (padding.left.value + padding.right.value);
                }
                else if (this._orientation() == Orientation.Horizontal)
                {
                    r.top -= padding == null ? 0 : padding.top.value;
                    r.height += padding == null ? 0 : padding.top.value + padding.bottom.value;
                }
                shapes.push(_ShapeBuilder._defaultShapeBuilder._BuildRectangleShapeFromRect(r));
            }
            return shapes;
        }
        /// <summary>
        /// Computes the same padded box as the layout shapes for a single label, but returns a Rect
        /// instead of a shape. When padding is null, it applies the definition's default on both
        /// sides. With a default of 4, left 10 and width 20 become left 6 and width 28.
        /// </summary>
        public IRectangle _getLabelViewRectangle(IAxisLabelView labelView)
        {
            var padding = this._labelStyle().padding;

            var rect = labelView._getRotatedRectangle();
            var left = Math.Min(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
            var right = Math.Max(rect.leftTop.x, rect.rightTop.x, rect.rightBottom.x, rect.leftBottom.x);
            var top = Math.Min(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
            var bottom = Math.Max(rect.leftTop.y, rect.rightTop.y, rect.rightBottom.y, rect.leftBottom.y);
            var r = new Rect(left, top, right - left, bottom - top);

            if (this._orientation() == Orientation.Vertical)
            {
                r.left -= padding == null ? this._definition._getDefaultLabelPadding() : padding.left.value;
                r.width += padding == null ? 2 * this._definition._getDefaultLabelPadding() : (padding.left.value + padding.right.value);
            }
            else if (this._orientation() == Orientation.Horizontal)
            {
                r.top -= padding == null ? this._definition._getDefaultLabelPadding() : padding.top.value;
                r.height += padding == null ? 2 * this._definition._getDefaultLabelPadding() : padding.top.value + padding.bottom.value;
            }
            return r;
        }
        /// <summary>
        /// Each rectangle is rebuilt as a zero-angle shape from its center, width and height, so it
        /// can be compared with the rotated shape.
        /// </summary>
        private bool IntersectsAnyRectangle(_RectangleShape shape, List<IRectangle> rectangles)
        {

            var intersects = false;
            foreach (var rectangle in rectangles) {
                // A null entry is an error here and is never skipped.
                if (rectangle == null) {
                    throw new AssertError(ErrorCode.UnexpectedValue, new object[] { rectangle });
                }
                if (_ShapeUtil._whetherIntersect(shape, new _RectangleShape(
                    (rectangle.left + rectangle.right) / 2,
                    (rectangle.top + rectangle.bottom) / 2, rectangle.width, rectangle.height,
                    0
                ))) {
                    intersects = true;
                    // The first overlap is enough, so the remaining rectangles are not checked.
                    break;
                }
            }
            return intersects;
        }
        /// <summary>
        /// Same test as the overload above, for entries that are already shapes, so no conversion
        /// is needed.
        /// </summary>
        private bool IntersectsAnyRectangle(_RectangleShape shape, List<_RectangleShape> rectangles)
        {
            var intersects = false;
            foreach (var rectangle in rectangles) {
                if (rectangle == null) {
                    throw new AssertError(ErrorCode.UnexpectedValue, new object[] { rectangle });
                }
                if (_ShapeUtil._whetherIntersect(rectangle, shape)) {
                    intersects = true;
                    break;
                }
            }
            return intersects;
        }        
        /// <summary>
        /// Every one of the four corners must lie within the plot area's bounds. Comparisons are
        /// strict, so a corner exactly on an edge still counts as inside. With plot left 0 and
        /// right 100, x = 100 passes and x = 101 fails.
        /// </summary>
        private bool IsInsidePlotArea(_RectangleShape shape)
        {
            var plotArea = this._getCoordinateSystemView()._getLayoutView()._getPlotAreaView()._getRectangle();
            var left = plotArea.left;
            var right = plotArea.right;
            var top = plotArea.top;
            var bottom = plotArea.bottom;

            var leftTop = shape.leftTop;
            var leftBottom = shape.leftBottom;
            var rightTop = shape.rightTop;
            var rightBottom = shape.rightBottom;

            // A corner past any side is enough to reject the shape.
            if (left > leftTop.x) { return false; }
            if (left > leftBottom.x) { return false; }
            if (left > rightTop.x) { return false; }
            if (left > rightBottom.x) { return false; }

            if (top > leftTop.y) { return false; }
            if (top > leftBottom.y) { return false; }
            if (top > rightTop.y) { return false; }
            if (top > rightBottom.y) { return false; }

            if (leftTop.x > right) { return false; }
            if (leftBottom.x > right) { return false; }
            if (rightTop.x > right) { return false; }
            if (rightBottom.x > right) { return false; }

            if (leftTop.y > bottom) { return false; }
            if (leftBottom.y > bottom) { return false; }
            if (rightTop.y > bottom) { return false; }
            if (rightBottom.y > bottom) { return false; }
            return true;
        }
        /// <summary>
        /// Legends whose content view is null are skipped. The method returns true at the first
        /// content view that intersects the shape.
        /// </summary>
        private bool IntersectsAnyLegend(_RectangleShape shape)
        {
            foreach (var legendView in this._getCoordinateSystemView()._getLayoutView()._getPlotAreaView()._getLegendViews())
            {
                var contentView = legendView._contentView();
                if (contentView == null) { continue; }

                if (contentView._intersectWith(shape)) { return true; }
            }
            return false;
        }
    }
}
