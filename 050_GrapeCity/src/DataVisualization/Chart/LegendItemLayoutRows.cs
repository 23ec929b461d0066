/*
 * Lays out legend items into rows and reflows them to narrow the legend. LegendItemLayoutRows
 * keeps a list of rows plus derived totals: width is the widest row, height is the sum of row
 * heights, and index is the position of the first widest row. push and onRowChange maintain these
 * totals. enlarge repeatedly calls shiftItems to move trailing items down from the widest row, and
 * uses copy to keep snapshots it can roll back to. _LegendItemLayoutRect holds one item's clamped
 * size and its view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendItemLayoutRows
    {
        public LegendItemLayoutRows(bool symbolContained, Position titlePosition)
        {
            this.symbolContained = false;
            list = new List<LegendItemLayoutRow>();

            width = 0;
            height = 0;

            this.symbolContained = symbolContained;
            this.titlePosition = titlePosition;
        }

        public bool symbolContained
        {
            get; private set;
        }

        public Position titlePosition
        {
            get; private set;
        }

        public List<LegendItemLayoutRow> list
        {
            get; set;
        }

        public double width
        {
            get; set;
        }

        public double height
        {
            get; set;
        }

        /// <summary>
        /// Stays null until a row wider than zero is pushed or found by onRowChange; enlarge
        /// returns at once while it is null.
        /// </summary>
        public double? index
        {
            get; set;
        }

        /// <summary>
        /// Height is increased by this row's height, while width and index
        /// only move when the row is strictly wider than any pushed so far.
        /// </summary>
        public void push(LegendItemLayoutRow row)
        {
            height += row._height();
            if (row.width > this.width)
            {
                width = row.width;

                index = list.Count;
            }

            list.push(row);
        }

        public void onRowChange()
        {
            // Strict > keeps the first of equally wide rows, e.g. widths [80, 120, 120] give width
            // 120 and index 1.
            height = 0;
            width = 0;
            int index = 0;

            LegendItemLayoutRow row = null;
            while (index < list.Count)
            {
                row = list.get(index);
                if (row.width > width)
                {
                    width = row.width;
                    this.index = index;
                }

                height += row._height();

                index++;
            }
        }

        public List<LegendItemLayoutRow> copy(List<LegendItemLayoutRow> group)
        {

            // Builds a list of per-row _clone results that enlarge can swap in for list when
            // rolling back.
            var g = new List<LegendItemLayoutRow>();
            foreach (LegendItemLayoutRow row in group)
            {
                g.push(row._clone() as LegendItemLayoutRow);
            }

            return g;
        }

        public void enlarge()
        {
            var index = this.index;
            if (index == null)
            {
                return;
            }

            double w = width;
            double count = this.list.Count;
            var list = this.list;
            var ncopy = copy(list);
            bool nFlag = false;

            // The loop is left only through the two restore-and-return branches below.
            while (true)
            {
                // The snapshot is refreshed only after a pass that reduced width, so a rollback
                // returns to the last narrower layout.
                if (width < w)
                {
                    ncopy = copy(list);
                }

                var i = 0;
                LegendItemLayoutRow row;
                while (i < list.Count)
                {
                    row = list.get(i);
                    // A single-item row as wide as the maximum cannot shrink by moving items, so
                    // the snapshot is restored.
                    if (row.items.Count == 1 && row.width == this.width)
                    {
                        this.list = ncopy;
                        onRowChange();
                        return;
                    }

                    i++;
                }

                w = width;
                this.shiftItems(this.index.Value, width);

                // After nFlag is set, going more than one row past the original count restores the
                // snapshot and ends the loop.
                if (nFlag && this.list.Count > count + 1)
                {
                    this.list = ncopy;
                    onRowChange();
                    return;
                }

                if (!nFlag && this.list.Count > count && width < w)
                {
                    nFlag = true;
                }
            }
        }

        private void shiftItems(double rowIndex, double maxWidth)
        {
            var rows = list;
            // A row narrower than maxWidth ends the cascade.
            if (rows.get(rowIndex).width < maxWidth)
            {
                return;
            }

            if (rows.Count == rowIndex + 1)
            {
                rows.push(new LegendItemLayoutRow(this));
            }
            else if (rows.get(rowIndex + 1) == null)
            {
                rows.set(rowIndex + 1, new LegendItemLayoutRow(this));
            }

            var row1 = rows.get(rowIndex);

            var row2 = rows.get(rowIndex + 1);
            // Example: with maxWidth 100 and rows of widths 100 and 60, row 0's popped rect goes
            // into row 1, which is then checked against 100.
            var rect = row1.pop();
            row2.insert(rect);

            this.shiftItems(rowIndex + 1, maxWidth);
        }
    }

    public class _LegendItemLayoutRect
    {
        public double width
        {
            get;
            set;
        }

        public double height
        {
            get;
            set;
        }

        public ILegendItemView view
        {
            get; set;
        }

        public _LegendItemLayoutRect(ISize size, ILegendItemView view)
        {
            this.width = size.width;
            this.height = size.height;

            // A measured size of (-5, 12) becomes width 0, height 12.
            if (size.width < 0)
            {
                width = 0;
            }
            if (size.height < 0)
            {
                height = 0;
            }

            this.view = view;
        }
    }
}
