/*
 * Arranges legend items into rows and narrows the arrangement by moving items out of the widest
 * row. push and onRowChange keep height as the sum of the row heights, width as the largest row
 * width, and index as the position of the first row reaching that width. enlarge takes row
 * snapshots with copy and repeatedly calls _enlarge to move trailing items down. It puts the last
 * snapshot back once a single-item row sets the width or the row count grows too far.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendItemLayoutRows
    {
        public LegendItemLayoutRows(bool symbolContained, Options.Position titlePosition)
        {
            Rows = new List<LegendItemLayoutRow>();
            width = 0;
            height = 0;
            this.symbolContained = false;
            this.symbolContained = symbolContained;
            this.titlePosition = titlePosition;
        }
        private bool _symbolContained;
        public bool symbolContained
        {
            get
            {
                return this._symbolContained;
            }
            private set
            {
                this._symbolContained = value;
            }
        }
        private Options.Position _titlePosition;
        public Options.Position titlePosition
        {
            get
            {
                return this._titlePosition;
            }
            private set
            {
                this._titlePosition = value;
            }
        }

        private List<LegendItemLayoutRow> _list;
        public List<LegendItemLayoutRow> Rows
        {
            get
            {
                return this._list;
            }
            set
            {
                this._list = value;
            }
        }

        private double _width;
        public double width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
            }
        }

        private double _height;
        public double height
        {
            get
            {
                return this._height;
            }
            set
            {
                this._height = value;
            }
        }

        /// <summary>
        /// Null until some row is wider than the running width, and while it is null enlarge does
        /// nothing. With widths 30, 50 and 50 it is 1, because ties keep the earlier row.
        /// </summary>
        private double? _index;
        public double? index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }

        /// <summary>
        /// Adds the new row's height, while width keeps the maximum, as onRowChange recomputes
        /// them as a sum and a maximum over all rows.
        /// </summary>
        public void push(LegendItemLayoutRow row)
        {
            height += row._height();
            if (row.width > this.width)
            {
                this.width = row.width;
                // The count before the push is the position the new row is about to take.
                this.index = this.Rows.Count;
            }
            this.Rows.push(row);
        }

        /// <summary>
        /// Recomputes the totals from scratch after rows are edited or replaced. For heights 10 and
        /// 12 with widths 40 and 55, it gives height 22, width 55 and index 1.
        /// </summary>
        public void onRowChange()
        {
            height = 0;
            width = 0;
            var index = 0d;
            foreach (var row in this.Rows)
            {
                height += row._height();
                if (row.width > this.width)
                {
                    this.width = row.width;
                    this.index = index;
                }
                index++;
            }
        }

        /// <summary>
        /// Builds a list of each row's _clone result, which enlarge keeps as a fallback to put back
        /// into Rows.
        /// </summary>
        public List<LegendItemLayoutRow> copy(List<LegendItemLayoutRow> group)
        {
            var rows = new List<LegendItemLayoutRow>();
            foreach (var row in group)
            {
                var newRow = row._clone() as LegendItemLayoutRow;
                rows.push(newRow);
            }
            return rows;
        }

        public void enlarge()
        {
            if (this.index != null)
            {
                var _width = this.width;
                var _count = this.Rows.Count;
                var _list = this.Rows;
                // _rows is the layout to fall back on, and _count is the row count before any item
                // moved.
                var _rows = this.copy(_list);
                var reset = false;
                while (true)
                {
                    // If the width is narrower after the previous step, that layout was an
                    // improvement, so it becomes the new fallback.
                    if (this.width < _width)
                    {
                        _rows = this.copy(_list);
                    }
                    for (var index = 0; index < _list.Count; index++)
                    {
                        // A widest row holding only one item cannot be split further, so the
                        // fallback is restored and the totals are recomputed.
                        if (_list[index].items.Count == 1 && _list[index].width == this.width)
                        {
                            this.Rows = _rows;
                            this.onRowChange();
                            return;
                        }
                    }
                    _width = this.width;
                    this._enlarge(this.index.Value, this.width);
                    // reset is set once a narrowing step has added rows. After that, growing more
                    // than one row past the original count restores the fallback and ends the
                    // loop.
                    if (reset)
                    {
                        if (this.Rows.Count > _count + 1)
                        {
                            this.Rows = _rows;
                            this.onRowChange();
                            return;
                        }
                    }
                    else if (this.Rows.Count > _count && this.width < _width)
                    {
                        reset = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the last item of row a into row a+1, creating that row if it is absent, then
        /// repeats on row a+1, stopping at the first row narrower than b. With widths 40, 60 and
        /// 30, a of 1 and b of 60, row 1 gives its last item to row 2, which is then checked
        /// against 60.
        /// </summary>
        private void _enlarge(double a, double b)
        {
            var list = this.Rows;
            if (list.get(a).width < b) return;
            if (list.Count == a + 1)
            {
                list.push(new LegendItemLayoutRow(this));
            }
            else if (list.get(a + 1) == null)
            {
                list.set(a + 1, new LegendItemLayoutRow(this));
            }
            var __row = list.get(a);
            var __nextRow = list.get(a + 1);
            var __pop = __row.pop();
            __nextRow.insert(__pop);
            this._enlarge(a + 1, b);
        }
    }
}
