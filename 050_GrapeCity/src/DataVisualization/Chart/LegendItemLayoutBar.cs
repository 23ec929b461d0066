/*
 * Models one column of a legend item layout: an ordered list of item rectangles whose total size
 * is kept current. The abstract bar holds the items and the size. The column adds and removes
 * rectangles through insert, push and pop, and each of these recomputes width, height and the
 * widest symbol before telling its parent columns object that it changed. An item's margin comes
 * from its view when the view provides one. Otherwise it comes from a default adjusted by the
 * parent's title position and the column's place among its siblings.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Options;
  using GrapeCity.DataVisualization.TypeScript;

  public abstract class LegendItemLayoutBar
  {
    List<_LegendItemLayoutRect> _items;
    double _width;
    double _height;

    public abstract object _clone();
    public abstract _LegendItemLayoutRect pop();
    public abstract void push(_LegendItemLayoutRect rect);
    public abstract void insert(_LegendItemLayoutRect rect);
    public List<_LegendItemLayoutRect> items { get => _items; set => _items = value; }
    public double width { get => _width; set => _width = value; }
    public double height { get => _height; set => _height = value; }
    public LegendItemLayoutBar()
    {
      items = new List<_LegendItemLayoutRect>();
      width = 0;
      height = 0;
    }

    protected IMargin _itemMargin(_LegendItemLayoutRect element)
    {
      return element.view._itemMargin();
    }
  }

  public class LegendItemLayoutColumn : LegendItemLayoutBar
  {
    private LegendItemLayoutColumns _parent;
    private double _maxSymbolWidth;

    public LegendItemLayoutColumn(LegendItemLayoutColumns parent)
    {
      maxSymbolWidth = 0;
      this.parent = parent;
    }

    public LegendItemLayoutColumns parent { get => _parent; private set => _parent = value; }
    public double maxSymbolWidth { get => _maxSymbolWidth; set => _maxSymbolWidth = value; }
    /// <summary>
    /// An edge facing the title gets 10 only on the outermost column or item on that side. The
    /// first column loses its left margin, and the first item its top margin, unless the title is
    /// on that side. For example, with the title at Top, the first item of the first column ends
    /// with left 0 and top 10.
    /// </summary>
    public IMargin margin(_LegendItemLayoutRect element)
    {
      IMargin margin = _itemMargin(element);
      if (margin != null)
        return margin;

      margin = new _Margin(10, 10, 0, 0);
      var titlePosition = this.parent.titlePosition;
      var list = this.parent.list;
      if (titlePosition == Position.Right && list.get(list.Count - 1) == this)
        margin.right = 10;
      if (titlePosition == Position.Bottom && items.get(items.Count - 1) == element)
        margin.bottom = 10;
      if (titlePosition == Position.Left && list.get(0) == this)
        margin.left = 10;
      if (titlePosition == Position.Top && items.get(0) == element)
        margin.top = 10;
      if (titlePosition != Position.Left && list.get(0) == this)
        margin.left = 0;
      if (titlePosition != Position.Top && items.get(0) == element)
        margin.top = 0;
      return margin;
    }

    /// <summary>
    /// Items stack vertically, so each item's height plus its own top and bottom margins is summed;
    /// an empty column gives 0.
    /// </summary>
    private double _cal_bar_height()
    {
      double height = 0;
      foreach (var rect in items)
      {
        var m = margin(rect);
        height += rect.height + m.top + m.bottom;
      }
      return height;
    }

    /// <summary>
    /// The column is as wide as its widest item, counting that item's left and right margins.
    /// </summary>
    private double _cal_bar_width()
    {
      double width = 0, width2 = 0;
      foreach (var rect in items)
      {
        var m = margin(rect);
        width2 = rect.width + m.left + m.right;
        if (width2 > width)
        {
          width = width2;
        }
      }
      return width;
    }

    private double _cal_symbol_width()
    {
      double width = 0, width2 = 0;
      foreach (var rect in items)
      {
        width2 = rect.view.symbolSize.width;
        if (width2 > width)
          width = width2;
      }
      return width;
    }

    /// <summary>
    /// Runs after every change to items so that width, height and maxSymbolWidth always match the
    /// current list.
    /// </summary>
    void _cal_bar_size()
    {
      this.width = this._cal_bar_width();
      this.height = this._cal_bar_height();
      maxSymbolWidth=  this._cal_symbol_width();
    }

    /// <summary>
    /// The copy keeps the same parent and carries over the current sizes instead of recomputing
    /// them.
    /// </summary>
    public override object _clone()
    {
      {
        return new LegendItemLayoutColumn(this.parent)
        {
          items = items.slice<_LegendItemLayoutRect>(0),
          width = width,
          height = height,
          maxSymbolWidth = maxSymbolWidth
        };
      }
    }

    public override void insert(_LegendItemLayoutRect rect)
    {
      var self = this;
      self.items.splice<_LegendItemLayoutRect>(0, 0, rect);
      // Sizes are recomputed before the parent is notified, so the notification comes only after
      // this column's dimensions include the new item.
      this._cal_bar_size();
      this.parent.onColumChange();
    }

    public override void push(_LegendItemLayoutRect rect)
    {
      var self = this;
      self.items.push<_LegendItemLayoutRect>(rect);
      this._cal_bar_size();
      this.parent.onColumChange();
    }

    /// <summary>
    /// An empty column returns null without recomputing sizes or notifying the parent.
    /// </summary>
    public override _LegendItemLayoutRect pop()
    {
      var self = this;
      if (self.items.Count > 0)
      {
        var ret = self.items.pop<_LegendItemLayoutRect>();
        this._cal_bar_size();
        this.parent.onColumChange();
        return ret;
      }
      return null;
    }

    /// <summary>
    /// When the parent does not hold symbols inside items, the widest symbol is added to the width;
    /// for example, width 80 with symbol 12 gives 92.
    /// </summary>
    public double _width()
    {
      if (this.parent.symbolContained)
      {
        return this.width;
      }
      return this.width + this.maxSymbolWidth;
    }
  }
}
