/*
 * Arranges legend item rectangles into columns and keeps each column's measured size current. The
 * abstract bar holds the item list and its width and height. The column subclass adds and removes
 * items, remeasures after every change and then notifies its parent columns collection. Item
 * margins depend on the parent's title position and on where the item and its column sit, so one
 * change can alter other items' margins. The width reported for layout adds the widest symbol
 * unless the parent marks symbols as contained.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Base for a row or column of legend items: starts empty with zero size, and subclasses decide
    /// how items enter and leave.
    /// </summary>
    public abstract class LegendItemLayoutBar
    {
        public List<_LegendItemLayoutRect> items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public double width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        private List<_LegendItemLayoutRect> _items;

        private double _width;

        private double _height;

        public LegendItemLayoutBar()
        {
            this.items = new List<_LegendItemLayoutRect>();
            this.width = 0;
            this.height = 0;
        }

        /// <summary>
        /// Returns the margin defined by the item's own view; LegendItemLayoutColumn.margin treats
        /// a null result as a request for its computed default.
        /// </summary>
        protected IMargin _itemMargin(_LegendItemLayoutRect element)
        {
            return element.view._itemMargin();
        }

        public abstract object _clone();
        public abstract _LegendItemLayoutRect pop();
        public abstract void push(_LegendItemLayoutRect rect);
        public abstract void insert(_LegendItemLayoutRect rect);
    }

    public class LegendItemLayoutColumn : LegendItemLayoutBar
    {
        private LegendItemLayoutColumns _parent;

        public LegendItemLayoutColumns parent
        {
            get
            {
                return this._parent;
            }
            private set
            {
                this._parent = value;
            }
        }

        private double _maxSymbolWidth;

        public double maxSymbolWidth
        {
            get
            {
                return this._maxSymbolWidth;
            }
            set
            {
                this._maxSymbolWidth = value;
            }
        }

        public LegendItemLayoutColumn(LegendItemLayoutColumns parent)
        {
            this.maxSymbolWidth = 0;
            this.parent = parent;
        }

        /// <summary>
        /// A margin from the item's view wins outright; otherwise a default built from 10, 10, 0, 0
        /// is adjusted by position, so the result changes when items or columns move.
        /// </summary>
        public IMargin margin(_LegendItemLayoutRect element)
        {
            IMargin res = this._itemMargin(element);
            if (res != null)
            {
                return res;
            }
            res = new _Margin(10, 10, 0, 0);
            Options.Position titlePosition = this.parent.titlePosition;
            List<LegendItemLayoutColumn> columns = this.parent.Columns;
            // Each side facing the title gets 10 only for the outermost column or item on that
            // side, leaving a gap next to the title.
            if (titlePosition == Options.Position.Right && ArrayExtension.get<LegendItemLayoutColumn>(columns, columns.Count - 1) == this)
            {
                res.right = 10;
            }
            if (titlePosition == Options.Position.Bottom && ArrayExtension.get<_LegendItemLayoutRect>(this.items, this.items.Count - 1) == element)
            {
                res.bottom = 10;
            }
            if (titlePosition == Options.Position.Left && ArrayExtension.get<LegendItemLayoutColumn>(columns, 0) == this)
            {
                res.left = 10;
            }
            if (titlePosition == Options.Position.Top && ArrayExtension.get<_LegendItemLayoutRect>(this.items, 0) == element)
            {
                res.top = 10;
            }
            // Unless the title is on that side, the first column gets no left margin and each
            // column's first item no top margin. For example, with the title at Top, the first
            // item of every column keeps top 10.
            if (titlePosition != Options.Position.Left && ArrayExtension.get<LegendItemLayoutColumn>(columns, 0) == this)
            {
                res.left = 0;
            }
            if (titlePosition != Options.Position.Top && ArrayExtension.get<_LegendItemLayoutRect>(this.items, 0) == element)
            {
                res.top = 0;
            }
            return res;
        }

        /// <summary>
        /// Sums each item's height with its top and bottom margins; an empty column gives 0.
        /// </summary>
        private double totalHeight()
        {
            double res = 0;
            foreach (_LegendItemLayoutRect item in this.items)
            {
                IMargin itemMargin = this.margin(item);
                res += item.height + itemMargin.top + itemMargin.bottom;
            }
            return res;
        }

        /// <summary>
        /// Widest item including its left and right margins; 0 when the column is empty.
        /// </summary>
        private double maxItemWidth()
        {
            double maxWidth = 0, res = 0;
            foreach (_LegendItemLayoutRect item in this.items)
            {
                IMargin itemMargin = this.margin(item);
                res = item.width + itemMargin.left + itemMargin.right;
                if (res > maxWidth)
                {
                    maxWidth = res;
                }
            }
            return maxWidth;
        }

        /// <summary>
        /// Widest symbol among the items, with margins ignored.
        /// </summary>
        private double maxSymbolSizeWidth()
        {
            double maxSymWidth = 0.0f, res = 0.0f;
            foreach (_LegendItemLayoutRect item in this.items)
            {
                res = item.view.symbolSize.width;
                if (res > maxSymWidth)
                {
                    maxSymWidth = res;
                }
            }
            return maxSymWidth;
        }

        /// <summary>
        /// Runs after every mutation because item margins depend on first and last positions, so
        /// all sizes must be recomputed together.
        /// </summary>
        private void measure()
        {
            this.width = this.maxItemWidth();
            this.height = this.totalHeight();
            this.maxSymbolWidth = this.maxSymbolSizeWidth();
        }

        /// <summary>
        /// The copy keeps the same parent, a slice of the items from index 0 and the cached sizes,
        /// and is neither remeasured nor reported to the parent.
        /// </summary>
        public override object _clone()
        {
            return new LegendItemLayoutColumn(this.parent) {items = ArrayExtension.slice<_LegendItemLayoutRect>(this.items, 0), width = this.width, height = this.height, maxSymbolWidth = this.maxSymbolWidth};
        }

        /// <summary>
        /// Places the item at the front; measuring happens before the parent is notified, so the
        /// new sizes are already set.
        /// </summary>
        public override void insert(_LegendItemLayoutRect rect)
        {
            ArrayExtension.splice<_LegendItemLayoutRect>(this.items, 0, 0, rect);
            this.measure();
            this.parent.onColumChange();
        }

        public override void push(_LegendItemLayoutRect rect)
        {
            ArrayExtension.push<_LegendItemLayoutRect>(this.items, rect);
            this.measure();
            this.parent.onColumChange();
        }

        /// <summary>
        /// Removes the last item; on an empty column it returns null without remeasuring or
        /// notifying the parent.
        /// </summary>
        public override _LegendItemLayoutRect pop()
        {
            if (this.items.Count > 0)
            {
                _LegendItemLayoutRect res = ArrayExtension.pop<_LegendItemLayoutRect>(this.items);
                this.measure();
                this.parent.onColumChange();
                return res;
            }
            return null;
        }

        /// <summary>
        /// Layout width: the measured width alone when the parent reports symbols contained,
        /// otherwise plus the widest symbol, e.g. 80 + 12 = 92.
        /// </summary>
        public double _width()
        {
            if (this.parent.symbolContained)
            {
                return this.width;
            }
            else
            {
                return this.width + this.maxSymbolWidth;
            }
        }
    }
}
