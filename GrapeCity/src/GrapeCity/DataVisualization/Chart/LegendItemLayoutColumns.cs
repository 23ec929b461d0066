/*
 * Arranges legend items into side-by-side columns and tracks their totals: width is the sum of the
 * column widths, height is the tallest column's height, and index points at that column. push adds
 * a column and updates these totals incrementally, while onColumChange recomputes them from the
 * current list. enlarge repeatedly calls shiftItems to move items rightward out of the tallest
 * column. It keeps snapshots made by copy and restores one when a stop condition is hit. New
 * columns created here receive this object in their constructor.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

public class LegendItemLayoutColumns
{
    public LegendItemLayoutColumns(bool symbolContained, Position titlePosition)
    {
        this.Columns = new List<LegendItemLayoutColumn>();
        // Width and height start at zero; index stays null until a column with positive height is
        // pushed.
        this.width = 0;
        this.height = 0;
        this.symbolContained = symbolContained;
        this.titlePosition = titlePosition;
    }

    private Position titlePositionValue { get; set; }

    public Position titlePosition
    {
        get
        {
            return titlePositionValue;
        }

        private set
        {
            titlePositionValue = value;
        }
    }

    private bool symbolContainedValue { get; set; }

    public bool symbolContained
    {
        get
        {
            return this.symbolContainedValue;
        }

        private set
        {
            this.symbolContainedValue = value;
        }
    }

    private List<LegendItemLayoutColumn> columnsValue { get; set; }

    public List<LegendItemLayoutColumn> Columns
    {
        get
        {
            return this.columnsValue;
        }

        set
        {
            this.columnsValue = value;
        }
    }

    private double widthValue { get; set; }

    public double width
    {
        get
        {
            return this.widthValue;
        }

        set
        {
            this.widthValue = value;
        }
    }

    private double heightValue { get; set; }

    public double height
    {
        get
        {
            return this.heightValue;
        }

        set
        {
            this.heightValue = value;
        }
    }

    /// <summary>
    /// Position of the first column that reached the maximum height. It is a double? so it can be
    /// passed to shiftItems and get, which take double indices.
    /// </summary>
    private double? indexValue { get; set; }

    public double? index
    {
        get
        {
            return this.indexValue;
        }

        set
        {
            this.indexValue = value;
        }
    }

    /// <summary>
    /// The first column sets width rather than adding to it, so width is the sum of all column
    /// widths. A column becomes the tallest only when strictly taller, so on a tie the earlier
    /// index is kept.
    /// </summary>
    public void push(LegendItemLayoutColumn column)
    {
        if (this.Columns.Count == 0)
        {
            this.width = column._width();
        }
        else
        {
            this.width += column._width();
        }

        if (column.height > this.height)
        {
            this.height = column.height;
            // Count before the push is the new column's index; for example, pushing a column 40
            // high onto two shorter columns gives index 2.
            this.index = this.Columns.Count;
        }

        this.Columns.push(column);
    }

    /// <summary>
    /// Rebuilds width, height and index from the current Columns. index is not cleared, so with no
    /// columns, or with all heights zero, it keeps its previous value.
    /// </summary>
    public void onColumChange()
    {
        this.height = 0;
        this.width = 0;
        {
            double i = 0;
            for (; i < this.Columns.Count; i++)
            {
                var column = this.Columns.get(i);
                if (this.symbolContained)
                {
                    this.width += column._width();
                }
                else
                {
                    this.width += column._width();
                }

                if (column.height > this.height)
                {
                    this.height = column.height;
                    this.index = i;
                }
            }
        }
    }

    /// <summary>
    /// Builds a new list with the _clone of each column in group, in order. enlarge keeps this list
    /// as the snapshot it restores.
    /// </summary>
    public List<LegendItemLayoutColumn> copy(List<LegendItemLayoutColumn> group)
    {
        var result = new List<LegendItemLayoutColumn>();
        {
            var e = group.GetEnumerator();
            while (e.MoveNext())
            {
                var column = e.Current;
                result.push(column._clone() as LegendItemLayoutColumn);
            }
        }

        return result;
    }

    /// <summary>
    /// The loop leaves only through its returns, so it depends on height, index and Columns.Count
    /// changing as items move.
    /// </summary>
    public void enlarge()
    {
        var startIndex = this.index;
        if (!startIndex.HasValue)
        {
            // With no tallest column recorded, there is nothing to shift.
            return;
        }

        var lastHeight = this.height;
        var count = this.Columns.Count;
        // group is the live list, so shiftItems changes it, while result holds the separate
        // snapshot list.
        var group = this.Columns;
        var result = this.copy(group);
        var grown = false;
        while (true)
        {
            // When the last round lowered the height, that layout becomes the new snapshot.
            if (this.height < lastHeight)
            {
                result = this.copy(group);
            }

            {
                var i = 0;
                for (; i < group.Count; i++)
                {
                    var column = group.get(i);
                    // If any single-item column is as tall as the whole layout, that item cannot
                    // be split further, so the snapshot is restored and the method stops.
                    if (column.items.Count != 1)
                    {
                        continue;
                    }

                    if (column.height != this.height)
                    {
                        continue;
                    }

                    this.Columns = result;
                    this.onColumChange();
                    return;
                }
            }

            lastHeight = this.height;
            this.shiftItems(this.index.Value, this.height);
            // Once a round has grown the layout and lowered the height, needing more than one
            // extra column ends the search with the snapshot.
            if (grown && this.Columns.Count > count + 1)
            {
                this.Columns = result;
                this.onColumChange();
                return;
            }

            // With count 2, the first round that yields a third column and a lower height sets
            // grown.
            if (!grown && this.Columns.Count > count && this.height < lastHeight)
            {
                grown = true;
            }
        }
    }

    /// <summary>
    /// Moves the last item of columnIndex into the next column, then repeats on that column. For
    /// example, with maxHeight 30, column 0 at 30 gives an item to column 1, and if column 1 then
    /// reaches 30 it passes one on to column 2.
    /// </summary>
    private void shiftItems(double columnIndex, double maxHeight)
    {
        var columns = this.Columns;
        if (columns.get(columnIndex).height < maxHeight)
        {
            return;
        }

        // Appends a column past the end or fills a null slot, so the target column exists before
        // the move.
        if (columns.Count == columnIndex + 1)
        {
            columns.push(new LegendItemLayoutColumn(this));
        }
        else if (columns.get(columnIndex + 1) == null)
        {
            columns.set(columnIndex + 1, new LegendItemLayoutColumn(this));
        }

        var group = columns.get(columnIndex);

        var result = columns.get(columnIndex + 1);
        var item = group.pop();
        result.insert(item);
        this.shiftItems(columnIndex + 1, maxHeight);
    }
}
}
