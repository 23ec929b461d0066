/*
 * Models one legend row whose item rectangles sit side by side. Each insert, push or pop
 * recomputes the row's width, height and tallest symbol height, then notifies the owning rows
 * collection. An item's margin comes from _itemMargin when that returns one. Otherwise it depends
 * on the item's place in the row, the row's place among the parent's rows, and the parent's title
 * position.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendItemLayoutRow : LegendItemLayoutBar
    {
        private LegendItemLayoutRows _parent;
        private double _maxSymbolHeight;

        public LegendItemLayoutRow(LegendItemLayoutRows parent)
        {
            maxSymbolHeight = 0;
            this.parent = parent;
        }

        public LegendItemLayoutRows parent
        {
            get
            {
                return _parent;
            }
            private set
            {
                _parent = value;
            }
        }

        public double maxSymbolHeight
        {
            get
            {
                return _maxSymbolHeight;
            }
            set
            {
                _maxSymbolHeight = value;
            }
        }

        /// <summary>
        /// Checks run in order and later ones overwrite earlier ones; for example, with the title
        /// on the Left, the first item's left margin is first set to 0 and then back to 10.
        /// </summary>
        public IMargin margin(_LegendItemLayoutRect element)
        {
            IMargin margin = _itemMargin(element);
            if (margin != null)
                return margin;
            margin = new _Margin(10, 10, 0, 0);
            if (items[0] == element)
                margin.left = 0;
            if (parent.titlePosition == Position.Right && items[items.Count - 1] == element)
                margin.right = 10;
            var rows = parent.Rows;
            //set margin
            var titlePosition = parent.titlePosition;
            if (titlePosition == Position.Bottom && rows[rows.Count - 1] == this)
                margin.bottom = 10;
            if (titlePosition == Position.Left && items[0] == element)
                margin.left = 10;
            if (titlePosition == Position.Top && rows[0] == this)
                margin.top = 10;
            // When the title is not on top, the first row gets zero top margin, which overrides
            // any top value set above.
            if (titlePosition != Position.Top && rows[0] == this)
                margin.top = 0;
            return margin;
        }

        /// <summary>
        /// Row height is the tallest item including its own top and bottom margins; for example,
        /// items 20 and 30 high with margins 10 and 0 give 40.
        /// </summary>
        private double calcHeight()
        {
            double v = 0, v1 = 0;
            foreach (var rect in items)
            {
                var rectMargin = margin(rect);
                v1 = rect.height + rectMargin.top + rectMargin.bottom;
                if (v1 > v)
                    v = v1;
            }
            return v;
        }

        /// <summary>
        /// Width adds each item's width and side margins; for example, widths 50 and 40 with left
        /// margins 0 and 10 and no right margins give 100.
        /// </summary>
        private double calcWidth()
        {
            double v = 0;
            foreach (var rect in items)
            {
                var rectMargin = margin(rect);
                v += rect.width + rectMargin.left + rectMargin.right;
            }
            return v;
        }

        private double calcMaxSymbolHeight()
        {
            double v = 0, v1 = 0;
            foreach (var rect in items)
            {
                v1 = rect.view.symbolSize.height;
                if (v1 > v)
                    v = v1;
            }
            return v;
        }

        /// <summary>
        /// slice(0) gives the clone its own items list, but the rectangles and the parent are
        /// shared with this row.
        /// </summary>
        public override object _clone()
        {
            return new LegendItemLayoutRow(parent)
            {
                items = items.slice(0),
                width = width,
                height = height,
                maxSymbolHeight = maxSymbolHeight
            };
        }

        /// <summary>
        /// Runs before the parent is notified, so any sizes the parent reads are current.
        /// </summary>
        void refresh()
        {
            width = calcWidth();
            height = calcHeight();
            maxSymbolHeight = calcMaxSymbolHeight();
        }

        public override void insert(_LegendItemLayoutRect rect)
        {
            // Splicing at index 0 places the rectangle at the front of the row.
            this.items.splice(0, 0, rect);
            refresh();
            parent.onRowChange();
        }

        public override void push(_LegendItemLayoutRect rect)
        {
            this.items.push(rect);
            refresh();
            parent.onRowChange();
        }

        /// <summary>
        /// An empty row returns null without refreshing or notifying the parent.
        /// </summary>
        public override _LegendItemLayoutRect pop()
        {
            LegendItemLayoutRow last = null;
            if (items.Count > 0)
                last = this;
            if (last != null)
            {
                var rect = last.items.pop();
                refresh();
                parent.onRowChange();
                return rect;
            }
            return null;
        }

        /// <summary>
        /// When symbols are not contained in the items, the tallest symbol is added on top; for
        /// example, 30 + 12 gives 42.
        /// </summary>
        public double _height()
        {
            if (!parent.symbolContained)
                return height + maxSymbolHeight;

            return height;
        }
    }
}
