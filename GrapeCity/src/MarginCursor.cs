/*
 * Yields the spacing along one axis around a list of margin options as Count + 1 offsets. The
 * first offset is the first item's leading margin. Each inner offset is the larger of the previous
 * item's trailing margin and the next item's leading margin. The last is the final item's trailing
 * margin. The flag selects top/bottom or left/right, and one save slot lets TotalMargin leave the
 * caller's position intact.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

internal class MarginCursor
{
    private readonly bool _verticalSpacer;
    private readonly List<IMarginOption> _spacesLength;
    private double _iteratorIndex;
    /// <summary>
    /// Single save slot; TotalMargin overwrites it with the current index.
    /// </summary>
    private double _iteratorIndexCache;

    public MarginCursor(List<IMarginOption> list, bool verticalSpacer)
    {
        this._iteratorIndex = 0;
        this._iteratorIndexCache = 0;
        this._verticalSpacer = verticalSpacer;
        this._spacesLength = list;
    }

    public void SavePosition()
    {
        this._iteratorIndexCache = this._iteratorIndex;
    }

    public void RestorePosition()
    {
        this._iteratorIndex = this._iteratorIndexCache;
    }

    public void ResetPosition()
    {
        this._iteratorIndex = 0;
    }

    public double? NextOffset()
    {
        double index = this._iteratorIndex;
        // Index runs from 0 to Count inclusive, so two options yield three offsets before null is
        // returned.
        if (index > this._spacesLength.Count)
        {
            return null;
        }
        this._iteratorIndex++;
        return this._internalIterator(index);
    }

    public double? PreviousOffset()
    {
        double index = this._iteratorIndex;
        if (index == 0)
        {
            return null;
        }
        this._iteratorIndex--;
        return this._internalIterator(index - 1);
    }

    /// <summary>
    /// Example, vertical: A{top 5, bottom 10}, B{top 4, bottom 3} gives 5 + max(10, 4) + 3 = 18.
    /// </summary>
    public double TotalMargin()
    {
        this.SavePosition();
        this.ResetPosition();
        double sum = 0;
        double? i;
        while ((i = this.NextOffset()).HasValue)
        {
            sum += i.Value;
        }
        this.RestorePosition();
        return sum;
    }

    private double _internalIterator(double index)
    {
        if (index == 0)
        {
            return this._spaceAtStartOfDimension(index);
        }
        if (index == this._spacesLength.Count)
        {
            return this._spaceAtEndOfDimension(index - 1);
        }
        // Adjacent margins overlap rather than add, so only the larger of the two counts.
        return GrapeCity.DataVisualization.TypeScript.Math.Max(this._spaceAtEndOfDimension(index - 1), this._spaceAtStartOfDimension(index));
    }

    private double _spaceAtStartOfDimension(double index)
    {
        if (this._verticalSpacer)
        {
            return ArrayExtension.get<IMarginOption>(this._spacesLength, index).top;
        }
        return ArrayExtension.get<IMarginOption>(this._spacesLength, index).left;
    }

    private double _spaceAtEndOfDimension(double index)
    {
        if (this._verticalSpacer)
        {
            return ArrayExtension.get<IMarginOption>(this._spacesLength, index).bottom;
        }
        return ArrayExtension.get<IMarginOption>(this._spacesLength, index).right;
    }
}
