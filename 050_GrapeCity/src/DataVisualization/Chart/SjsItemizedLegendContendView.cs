/*
 * Lays out a legend's visible items in a row or a grid. _measure sizes each visible item with no
 * limit, picks a content size from the available space and the orientation, and caches one
 * rectangle per item, positioned relative to the content origin. _layoutInnerContent then shifts
 * those rectangles by the layout rectangle's origin and lays out the matching item views. _init
 * clears the cached rectangles, so layout and render do nothing until _measure runs again.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
  public class SjsItemizedLegendContendView :
      _ItemizedLegendContentView
  {
    private List<IRectangle> _scrollBarItemsRectangles;
    private List<ILegendItemView> _itemViews;

    private ISize _contentSize;

    public SjsItemizedLegendContendView(
      _ItemizedLegendView itemizedLegendView,
      IItemizedLegendDataModel data
    ) : base(itemizedLegendView, data, null) { }

    /// <summary>
    /// Returns the visible items gathered by the last _measure, cut down by _layoutInnerContent to
    /// the items that received a rectangle.
    /// </summary>
    public override List<ILegendItemView> _layoutedLegendItemViews()
    {
      return _itemViews;
    }

    protected override ILegendItemView _createItemView(
      _ItemizedLegendItemDataModel data)
    {
      return new SjsLegendItemView(this, data);
    }

    /// <summary>
    /// Orientation comes from the first value set among the legend's own option, the plot area's
    /// legend option and the configuration's legend option. If none is set, the legend list view's
    /// suggestion is used.
    /// </summary>
    public override Orientation _orientation()
    {
      var orientation = _legendView()._option.orientation;
      if (!orientation.HasValue)
      {
        orientation = _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.orientation;
      }
      if (!orientation.HasValue)
      {
        orientation = _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.orientation;
      }
      if (!orientation.HasValue)
      {
        return (_legendView()._legendListView() as SjsLegendListView)._suggestedOrientation();
      }
      return _NativeExtension._toNonNullEnum<Orientation >(orientation, Orientation.Vertical);
    }

    /// <summary>
    /// The rect argument is ignored. Clearing the rectangles makes _layoutInnerContent and
    /// _renderInnerContent return early.
    /// </summary>
    public override void _init(ISize rect)
    {
      _scrollBarItemsRectangles = null;
      _contentSize = null;
    }

    public override ISize calcInnerContentSize()
    {
      return _contentSize;
    }

    /// <summary>
    /// Fixed spacing, used only by _measure when it derives a size along an unbounded dimension.
    /// </summary>
    private double _getIntervalBetweenItem()
    {
      return 10;
    }

    /// <summary>
    /// Each visible item is measured with unbounded size, so every size here is the item's natural
    /// size.
    /// </summary>
    public override IRectangleViewMetricsResult _measure(
      IRender render,
      ISize contentSize)
    {
      if (contentSize.width > 0 && contentSize.height > 0)
      {
        var itemViews = new List<ISize>();
        var itemViewsArray = new List<ILegendItemView>();
        foreach (var itemView in _legendItemViews())
        {
          if (itemView._isVisible())
          {
            itemViewsArray.push(itemView);
            var size = new Size(double.MaxValue, double.MaxValue);
            var res = itemView._measure(render, size);
            itemViews.push(res._size);
          }
        }
        this._itemViews = itemViewsArray;
        var wTotal = 0D;
        var hTotal = 0D;
        var innerWidth = 0D;
        foreach (var sz in itemViews)
        {
          wTotal = Math.max(wTotal, sz.width);
          hTotal = Math.max(hTotal, sz.height);
          innerWidth += sz.width;
        }
        // A new size is derived only when a dimension is unbounded. Otherwise the given size is
        // kept as it is.
        if (!Functions.isFinite(contentSize.width) || !Functions.isFinite(contentSize.height))
        {
          if (_orientation() == Orientation.Horizontal)
          {
            var wv = contentSize.width;
            // Everything fits in one row: the width is the sum of item widths plus 10 per item,
            // capped at the available width.
            if (wv >= innerWidth)
            {
              contentSize = new Size(
                Math.min(innerWidth + itemViews.Count * _getIntervalBetweenItem(), wv),
                hTotal + _getIntervalBetweenItem());
            }
            else
            {
              // Grid fallback: columns fit the widest item, at least 1 and at most the item count.
              // Rows and columns are then balanced, e.g. 5 items with room for 4 columns gives
              // ceil(5/4)=2 rows, then ceil(5/2)=3 columns.
              var maxCol = Math.floor(wv / wTotal);
              if (maxCol == 0)
              {
                maxCol = 1;
              }
              maxCol = Math.min(maxCol, itemViews.Count);
              var maxRow = Math.ceil(itemViews.Count / maxCol);
              maxCol = Math.ceil(itemViews.Count / maxRow);
              contentSize = new Size(maxCol * wTotal, hTotal * maxRow);
            }
          }
          else
          {
            var h = contentSize.height;
            // Rows fit the tallest item. An unbounded height gives Infinity here, which the cap at
            // the item count turns into a single column.
            var maxRow = Math.floor(h / hTotal);
            if (maxRow == 0)
            {
              maxRow = 1;
            }
            maxRow = Math.min(maxRow, itemViews.Count);
            var maxCol = Math.ceil(itemViews.Count / maxRow);
            maxRow = Math.ceil(itemViews.Count / maxCol);
            contentSize = new Size(maxCol * wTotal, hTotal * maxRow);
            // A single column gets 10 extra height per item, capped at the available height, plus
            // 10 extra width.
            if (maxCol == 1 && maxRow == itemViews.Count)
            {
              contentSize.height = Math.min(contentSize.height + itemViews.Count * _getIntervalBetweenItem(), h);
              contentSize.width += _getIntervalBetweenItem();
            }
          }
        }
        _contentSize = contentSize.clone();
        _scrollBarItemsRectangles = _getItemRectangles(itemViewsArray, itemViews, contentSize);
        return new _RectangleViewMetricsResult(contentSize);
      }
      // With a zero or negative dimension, the cached state is emptied so layout positions
      // nothing.
      this._contentSize = new Size(0,0);
      _scrollBarItemsRectangles = new List<IRectangle>();
      this._itemViews = new List<ILegendItemView>();
      return new _RectangleViewMetricsResult(new Size(0, 0));
    }

    /// <summary>
    /// Places all items in one row with equal gaps and a half gap at each end, centred vertically.
    /// Here interval is the total item width. E.g. width 100 and items 20 and 30 give a gap of 25,
    /// so the items start at 12.5 and 57.5.
    /// </summary>
    private List<IRectangle> _getItemRectanglesNoChange(
      List<IRectangle> item,
      ISize parentBoundary,
      double interval)
    {
      var height = parentBoundary.height;
      var w = (parentBoundary.width - interval) / item.Count;
      var width = w;
      var hw = width / 2;
      for (var i = 0; i < item.Count; i++)
      {
        _calcChartSize(
          item[i],
          hw,
          0,
          item[i].width,
          height
        );
        hw += item[i].width + width;
      }
      return item;
    }

    private List<IRectangle> _getItemRectangles(
      List<ILegendItemView> itemViews,
      List<ISize> itemViewsSize,
      ISize parentBoundary)
    {
      var result = itemViewsSize.map<IRectangle, ISize>(sz => new Rect(0.0, 0.0, sz.width, sz.height));
      double totalWidth = 0, totalHeight = 0, curInnerWidth = 0;
      foreach (var itemView in itemViewsSize)
      {
        totalWidth = Math.max(totalWidth, itemView.width);
        totalHeight = Math.max(totalHeight, itemView.height);
        curInnerWidth += itemView.width;
      }

      if (parentBoundary.width >= curInnerWidth)
      {
        return _getItemRectanglesNoChange(result, parentBoundary, curInnerWidth);
      }

      // When even one item is wider than the boundary, one column is used and the cell shrinks to
      // the boundary width, so _calcChartSize clips the items.
      var maxCol = _calcChartNumber(parentBoundary.width, totalWidth);
      if (maxCol == 0 && parentBoundary.width > 0)
      {
        maxCol = 1;
        totalWidth = parentBoundary.width;
      }
      var maxRow = _calcChartNumber(parentBoundary.height, totalHeight);
      if (maxRow == 0 && parentBoundary.height > 0)
      {
        maxRow = 1;
        totalHeight = parentBoundary.height;
      }

      // Columns and rows are trimmed to what the items need. E.g. 7 items with room for 3×2 give 3
      // columns and 2 rows, and the 7th item is dropped.
      maxCol = Math.min(maxCol, itemViews.Count);
      maxRow = Math.min(maxRow, Math.ceil(itemViews.Count / maxCol));
      maxCol = Math.min(Math.ceil(itemViews.Count / maxRow), maxCol);

      // Leftover space is split into one gap per cell, with half a gap before the first cell.
      var intervalW = (parentBoundary.width - maxCol * totalWidth) / maxCol;
      var intervalH = (parentBoundary.height - maxRow * totalHeight) / maxRow;
      var curH = intervalH / 2.0;
      for (var i = 0; i < maxRow; i++)
      {
        var sz = intervalW / 2.0;
        for (var j = 0; j < maxCol; j++)
        {
          // Cells are filled row-major. The last row may be partly empty.
          var index = (int)(i * maxCol + j);
          if (index >= itemViews.Count)
          {
            break;
          }
          _calcChartSize(result[index], sz, curH, totalWidth, totalHeight);
          sz += totalWidth + intervalW;
        }
        curH = curH + totalHeight + intervalH;
      }

      // Rectangles beyond the grid are removed, and layout later cuts the item views to this
      // count.
      result.setLength((int)Math.min(maxRow * maxCol, itemViews.Count));
      return result;
    }

    /// <summary>
    /// Floor of a/b, except that a ratio within 0.01 below the next integer rounds up (2.995 gives
    /// 3). This keeps a tiny floating-point shortfall from costing a column or row.
    /// </summary>
    private double _calcChartNumber(double a, double b)
    {
      var c = a / b;
      if (Math.abs(Math.ceil(c) - c) < 0.01)
      {
        return Math.ceil(c);
      }
      return Math.floor(c);
    }

    /// <summary>
    /// Sets left, centres the item vertically inside a cell of the given height, and clips the item
    /// to the cell.
    /// </summary>
    private void _calcChartSize(
      IRectangle result,
      double posLeft,
      double posTop,
      double width,
      double height)
    {
      result.left = posLeft;
      result.top = posTop + (height - result.height) / 2.0;
      if (result.width > width)
      {
        result.width = width;
      }
      if (result.height > height)
      {
        result.height = height;
      }
    }

    protected override void _layoutInnerContent(
      IRender render,
      IRectangle rectangle,
      IRenderContext context)
    {
      if (_scrollBarItemsRectangles == null)
      {
        return;
      }

      double left = rectangle.left;
      double top = rectangle.top;

      // Item views without a rectangle are dropped, so both lists line up by index.
      _itemViews.setLength(_scrollBarItemsRectangles.Count);
      var itemViews = _itemViews;
      for (var i = 0; i < itemViews.Count; i++)
      {
        var itemView = itemViews[i];
        var rect = _scrollBarItemsRectangles[i];
        // The cached rectangles are shifted in place. After this they hold absolute positions
        // until _measure rebuilds them.
        rect.left += left;
        rect.top += top;
        itemView._layout(render, rect, context);
      }
    }

    protected override void _renderInnerContent(
      IRender render,
      IRectangle rectangle,
      IRenderContext context)
    {
      // Nothing is drawn until a _measure after the last _init.
      if (_scrollBarItemsRectangles == null)
      {
        return;
      }
      base._renderInnerContent(render, rectangle, context);
    }
  }
}
