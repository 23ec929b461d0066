/*
 * Lays out a chart legend's visible items as a single row or a grid inside the space the legend is
 * given. _measure sizes each visible item with unlimited room and caches those item views. When a
 * dimension is unbounded, it picks a content size from the legend orientation. It then computes
 * one rectangle per item, relative to the content origin. _layoutInnerContent later shifts those
 * rectangles to the real content position and lays out each item. Until _measure has run after
 * _init, the stored rectangles are null, so layout and rendering do nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// @hidden
    /// Represents the view of legend content that is oriented on legend items.
    /// </summary>
    public class SjsItemizedLegendContendView : _ItemizedLegendContentView {
        /// <summary>
        /// Item rectangles matched to _legendItemViewsInCache by index; null until _measure runs.
        /// </summary>
        private List<IRectangle> _layoutedItemRects;
        private List<ILegendItemView> _legendItemViewsInCache;
        /// <summary>
        /// Clone of the size chosen by the last _measure, returned by calcInnerContentSize.
        /// </summary>
        private ISize _contentSize;

        public SjsItemizedLegendContendView (_ItemizedLegendView itemizedLegendView, IItemizedLegendDataModel data)
            : base (itemizedLegendView, data, null) {
        }

        /// <summary>
        /// Returns only the visible item views collected by the last _measure, trimmed by layout to
        /// the items that got a rectangle.
        /// </summary>
        public override List<ILegendItemView> _layoutedLegendItemViews () {
            return this._legendItemViewsInCache;
        }

        protected override ILegendItemView _createItemView (_ItemizedLegendItemDataModel data) {
            return new SjsLegendItemView (this, data);
        }

        public override Orientation _orientation () {
            // Uses the first orientation that is set: the legend's own option, then the plot
            // area's legend option, then the config-wide legend option, and finally the list
            // view's suggestion.
            var orientation = this._legendView ()._option.orientation
                ?? this._legendView ()._getPlotAreaView ()._getDefinition ()._plotAreaOption.legend.orientation
                ?? this._legendView ()._getPlotAreaView ()._getDefinition ()._dvConfigOption.legend.orientation
                ?? ((this._legendView ()._legendListView () as SjsLegendListView)._suggestedOrientation ());
            return _NativeExtension._toNonNullEnum (orientation, Orientation.Vertical);
        }

        /// <summary>
        /// The size argument is ignored; clearing the rectangles makes layout and render skip until
        /// the next _measure.
        /// </summary>
        public override void _init (ISize rect) {
            this._layoutedItemRects = null;
            this._contentSize = null;
        }

        public override ISize calcInnerContentSize () {
            return this._contentSize;
        }

        private double _itemPadding () {
            // Fixed spacing added around items when _measure sizes unbounded legends.
            return 10;
        }

        public override IRectangleViewMetricsResult _measure (IRender render, ISize contentSize) {
            // A zero or negative size leaves no room, so every cache is emptied and nothing is
            // laid out.
            if (contentSize.width <= 0 || contentSize.height <= 0) {
                this._contentSize = new Size (0, 0);
                this._layoutedItemRects = new List<IRectangle> ();
                this._legendItemViewsInCache = new List<ILegendItemView> ();
                return new _RectangleViewMetricsResult (new Size (0, 0));
            }
            var textSize = new List<ISize> ();
            var legendItemViews = new List<ILegendItemView> ();
            foreach (var legendItemView in this._legendItemViews ()) {
                if (legendItemView._isVisible ()) {
                    ArrayExtension.push (legendItemViews, legendItemView);
                    // Each item is measured with unlimited space, so the sizes collected here are
                    // the items' natural sizes.
                    var legendItemContentSize = new Size (double.MaxValue, double.MaxValue);
                    var viewMetricsResult = legendItemView._measure (render, legendItemContentSize);
                    ArrayExtension.push (textSize, viewMetricsResult.Size);
                }
            }
            this._legendItemViewsInCache = legendItemViews;
            var maxItemWidth = 0.0;
            var maxItemHeight = 0.0;
            var sumItemWidths = 0.0;
            foreach (var itemSize in textSize) {
                maxItemWidth = Math.Max (maxItemWidth, itemSize.width);
                maxItemHeight = Math.Max (maxItemHeight, itemSize.height);
                sumItemWidths += itemSize.width;
            }
            // If both dimensions are finite, the given size is kept as is; only an unbounded
            // dimension is derived from the items.
            if (!Functions.isFinite (contentSize.width) || !Functions.isFinite (contentSize.height)) {
                if (_orientation () == Orientation.Horizontal) {
                    var maxWidth = contentSize.width;
                    // When the items fit in one row, padding is added per item and the width is
                    // capped. For example, 3 items with a total width of 240 and an unbounded
                    // width give 240 + 3 × 10 = 270.
                    if (maxWidth >= sumItemWidths) {
                        contentSize = new Size (Math.Min (sumItemWidths + textSize.Count * this._itemPadding (), maxWidth), maxItemHeight + this._itemPadding ());
                    } else {
                        var columns = Math.floor (maxWidth / maxItemWidth);
                        if (columns == 0) {
                            columns = 1;
                        }
                        columns = Math.Min (columns, (double) textSize.Count);
                        var rows = Math.ceil (textSize.Count / columns);
                        // Recomputing columns from rows removes empty columns. For example, 5
                        // items, maxWidth 250 and item width 60 give 4 columns, then 2 rows, then
                        // 3 columns, for a size of 180 × 2 rows.
                        columns = Math.ceil (textSize.Count / rows);
                        contentSize = new Size (columns * maxItemWidth, maxItemHeight * rows);
                    }
                } else {
                    var maxHeight = contentSize.height;
                    // With an unbounded height the quotient is infinite, so the clamp below limits
                    // rows to the item count, giving a single column.
                    var rows = Math.floor (maxHeight / maxItemHeight);
                    if (rows == 0) {
                        rows = 1;
                    }
                    rows = Math.Min (rows, (double) textSize.Count);
                    var columns = Math.ceil (textSize.Count / rows);
                    rows = Math.ceil (textSize.Count / columns);
                    contentSize = new Size (columns * maxItemWidth, maxItemHeight * rows);
                    // Padding is added only for a single full column. For example, 3 items 20 high
                    // give min(60 + 30, maxHeight) and 10 extra width.
                    if (columns == 1 && rows == textSize.Count) {
                        contentSize.height = Math.Min (contentSize.height + textSize.Count * this._itemPadding (), maxHeight);
                        contentSize.width += this._itemPadding ();
                    }
                }
            }
            this._contentSize = contentSize.clone ();
            // The rectangles use the final content size, not the item sizes alone.
            this._layoutedItemRects = this._layoutItems (legendItemViews, textSize, contentSize);
            return new _RectangleViewMetricsResult (contentSize);
        }

        // 分别返回组件从左到右，行优先时的位置
        private List<IRectangle> _layoutSingleRow (List<IRectangle> rects, ISize size, double sumItemWidths) {
            var height = size.height;
            // Spare width is shared equally among the items. Half of one share goes before the
            // first item and a full share between neighbours, so the row is centred.
            var width = ( size.width - sumItemWidths ) / rects.Count;
            var xOffset = width / 2;

            for (var i = 0; i < rects.Count; i++) {
                var rect = ArrayExtension.get (rects, i);
                this._fitItemRect (rect, xOffset, 0, rect.width, height);
                xOffset += rect.width + width;
            }

            return rects;
        }

        // 在items中查找每个对象相对于每一行的高度，该高度为整行字体的最大高度
        private List<IRectangle> _layoutItems (List<ILegendItemView> items, List<ISize> sizes, ISize size) {
            // The rectangles start at each item's measured size. Only their position changes, and
            // they are shrunk where they exceed a cell.
            var measuredLegendItemsLocationRect = ArrayExtension.map<IRectangle, ISize> (sizes, itemSize => new Rect (0, 0, itemSize.width, itemSize.height));
            var sumItemWidths = 0.0;
            var maxItemWidth = 0.0;
            var maxItemHeight = 0.0;
            foreach (var renderProps in sizes) {
                maxItemWidth = Math.Max (maxItemWidth, renderProps.width);
                maxItemHeight = Math.Max (maxItemHeight, renderProps.height);
                sumItemWidths += renderProps.width;
            }
            var legendWidth = size.width;
            var legendHeight = size.height;
            if (legendWidth >= sumItemWidths) {
                return this._layoutSingleRow (measuredLegendItemsLocationRect, size, sumItemWidths);
            }
            // For example, a width of 200, a height of 50 and 5 items of 60 × 20 give 3 columns
            // and 2 rows.
            var columns = this._calcItemCount (legendWidth, maxItemWidth);
            if (columns == 0 && legendWidth > 0) {
                columns = 1;
                // When even one item is wider than the legend, the single column takes the whole
                // width and _fitItemRect clips the items.
                maxItemWidth = legendWidth;
            }
            var rows = this._calcItemCount (legendHeight, maxItemHeight);
            if (rows == 0 && legendHeight > 0) {
                rows = 1;
                maxItemHeight = legendHeight;
            }
            columns = Math.Min (columns, (double) items.Count);
            // Rows and columns are clamped in turn so that no row or column of the grid is empty.
            rows = Math.Min (rows, Math.ceil (items.Count / columns));
            columns = Math.Min (Math.ceil (items.Count / rows), columns);
            // Leftover space is shared per cell with half a share at each edge. For example, (200
            // − 180) / 3 gives a gap of about 6.67 and (50 − 40) / 2 gives 5.
            var itemGapX = ( legendWidth - columns * maxItemWidth ) / columns;
            var itemHeihgt = ( legendHeight - rows * maxItemHeight ) / rows;
            var yOffset = itemHeihgt / 2;
            for (var row = 0; row < rows; row++) {
                var xOffset = itemGapX / 2;
                for (var column = 0; column < columns; column++) {
                    var index = row * columns + column;
                    if (index >= items.Count) {
                        break;
                    }
                    var rect = ArrayExtension.get (measuredLegendItemsLocationRect, index);
                    this._fitItemRect (rect, xOffset, yOffset, maxItemWidth, maxItemHeight);
                    xOffset += maxItemWidth + itemGapX;
                }
                yOffset += maxItemHeight + itemHeihgt;
            }
            // Items beyond rows × columns get no rectangle. For example, 7 items in a 2 × 3 grid
            // keep 6, and _layoutInnerContent then drops the seventh view.
            ArrayExtension.setLength (measuredLegendItemsLocationRect, (int) Math.Min (rows * columns, (double) items.Count));
            return measuredLegendItemsLocationRect;
        }

        private double _calcItemCount (double available, double itemSize) {
            // For example, 39.8 / 20 = 1.99 rounds up to 2, while 50 / 20 = 2.5 floors to 2.
            var rows = available / itemSize;
            // useful for plots with exactly 2 legend items where input height is slightly
            // less than height required to accomodate both the items
            if (Math.abs (Math.ceil (rows) - rows) < 0.01) {
                return Math.ceil (rows);
            }
            return Math.floor (rows);
        }

        private void _fitItemRect (IRectangle rect, double left, double top, double maxWidth, double rowHeight) {
            // align text to center
            rect.left = left;
            // The vertical offset is computed from the height the item had before any clamping
            // below.
            rect.top = top + ( rowHeight - rect.height ) / 2;
            // Fit item within max width  if sum of item width is > overall width
            if (rect.width > maxWidth) {
                rect.width = maxWidth;
            }
            // Fit item within height of a row
            if (rect.height > rowHeight) {
                rect.height = rowHeight;
            }
        }

        protected override void _layoutInnerContent (IRender render, IRectangle rectangle, IRenderContext context) {
            if (this._layoutedItemRects == null) {
                return;
            }
            // The stored rectangles are relative to the content origin, so they are moved to the
            // given rectangle's top-left corner here.
            var offsetX = rectangle.left;
            var offsetY = rectangle.top;
            // The view cache is trimmed to the rectangle count, so items without a rectangle are
            // neither laid out nor returned by _layoutedLegendItemViews.
            ArrayExtension.setLength (this._legendItemViewsInCache, this._layoutedItemRects.Count);
            var legendItemViews = this._legendItemViewsInCache;
            for (var i = 0; i < legendItemViews.Count; i++) {
                var legendItemView = ArrayExtension.get (legendItemViews, i);
                var legendItemRect = ArrayExtension.get (this._layoutedItemRects, i);
                // This shifts the stored rectangle in place rather than a copy.
                legendItemRect.left += offsetX;
                legendItemRect.top += offsetY;
                legendItemView._layout (render, legendItemRect, context);
            }
        }

        protected override void _renderInnerContent (IRender render, IRectangle rectangle, IRenderContext context) {
            // Rendering is skipped after _init and before the next _measure, matching the guard in
            // _layoutInnerContent.
            if (this._layoutedItemRects == null) {
                return;
            }
            base._renderInnerContent (render, rectangle, context);
        }
    }
}
