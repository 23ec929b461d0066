/*
 * Keeps a row of legend layout columns together with their summed width, the height of the tallest
 * column and that column's position. push and onColumChange keep these totals current, the first
 * incrementally and the second by rescanning the list. enlarge balances the layout by repeatedly
 * shifting the last item of the tallest column into the next column, cascading rightward through
 * moveItems. Along the way it saves cloned snapshots of the best arrangement seen and restores one
 * when no further gain is possible.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendItemLayoutColumns
    {
        private Position _titlePosition;
        private bool _symbolContained;
        private List<LegendItemLayoutColumn> _list;
        private double _width;
        private double _height;
        /// <summary>
        /// Null until a column taller than zero is pushed or found by onColumChange; enlarge does
        /// nothing while it is null.
        /// </summary>
        private double? _index;

        public LegendItemLayoutColumns(Boolean symbolContained, Position titlePosition)
        {
            list = new List<LegendItemLayoutColumn>();
            width = 0;
            height = 0;
            this.symbolContained = symbolContained;
            this.titlePosition = titlePosition;
        }

        public Position titlePosition
        {
            get => this._titlePosition;
            private set => this._titlePosition = value;
        }

        public Boolean symbolContained
        {
            get => this._symbolContained;
            private set => this._symbolContained = value;
        }

        public List<LegendItemLayoutColumn> list
        {
            get => this._list;
            set => this._list = value;
        }

        public double width
        {
            get => this._width;
            set => this._width = value;
        }

        public double height
        {
            get => this._height;
            set => this._height = value;
        }

        public double? index
        {
            get => this._index;
            set => this._index = value;
        }

        /// <summary>
        /// Ties keep the earlier index because only a strictly taller column replaces it: pushing
        /// heights 40, 60, 60 leaves height 60, index 1 and width the sum of the three widths.
        /// </summary>
        public void push(LegendItemLayoutColumn column)
        {
            if (list.Count == 0)
                width = column._width();
            else
                width += column._width();
            if (column.height > height)
            {
                height = column.height;
                index = list.Count;
            }
            list.push(column);
        }

        public void onColumChange()
        {
            height = 0;
            width = 0;
            for (int i = 0; i < list.Count; i++)
            {
                LegendItemLayoutColumn column = list.get(i);
                if (column.height > height)
                {
                    height = column.height;
                    index = i;
                }
                width += column._width();
            }
        }

        /// <summary>
        /// Returns a new list of clones, so a snapshot held in best is not the live list that
        /// moveItems edits.
        /// </summary>
        public List<LegendItemLayoutColumn> copy(List<LegendItemLayoutColumn> group)
        {
            List<LegendItemLayoutColumn> list = new List<LegendItemLayoutColumn>();
            foreach (var item in group)
            {
                list.push(item._clone() as LegendItemLayoutColumn);
            }
            return list;
        }

        public void enlarge()
        {
            double? currentIndex = index;
            if (!currentIndex.HasValue)
                return;
            double lastHeight = height;
            double count = list.Count;
            List<LegendItemLayoutColumn> cols = list;
            List<LegendItemLayoutColumn> best = copy(cols);
            bool grown = false;
            while (true)
            {
                if (height < lastHeight)
                    best = copy(cols);
                for (int i = 0; i < cols.Count; i++)
                {
                    LegendItemLayoutColumn col = cols.get(i);
                    // A tallest column holding one item cannot be shortened by moving items, so
                    // the saved best layout is restored and the totals recomputed.
                    if (col.items.Count == 1 && col.height == height)
                    {
                        list = best;
                        onColumChange();
                        return;
                    }
                }
                lastHeight = height;
                currentIndex = index;
                moveItems(currentIndex.Value, height);
                // Once the column count has risen while height fell, growing by one more column
                // beyond the starting count ends the search with the best snapshot.
                if (grown)
                {
                    if (list.Count > count + 1)
                    {
                        list = best;
                        onColumChange();
                        return;
                    }
                }
                else if (list.Count > count && height < lastHeight)
                {
                    grown = true;
                }
            }
        }

        private void moveItems(double columnIndex, double maxHeight)
        {
            List<LegendItemLayoutColumn> columns = list;
            // Recursion stops at the first column shorter than maxHeight. Example with maxHeight
            // 50: column 0 at 50 passes its last item to column 1, and if column 1 then reaches 50
            // it passes one on, creating column 2 when needed.
            if (columns.get(columnIndex).height < maxHeight)
                return;
            if (columns.Count == columnIndex + 1)
                columns.push(new LegendItemLayoutColumn(this));
            else if (columns.get(columnIndex + 1) == null)
                columns.set(columnIndex + 1, new LegendItemLayoutColumn(this));
            LegendItemLayoutColumn current = columns.get(columnIndex);
            LegendItemLayoutColumn next = columns.get(columnIndex + 1);
            _LegendItemLayoutRect item = current.pop();
            next.insert(item);
            moveItems(columnIndex + 1, maxHeight);
        }

    }
}
