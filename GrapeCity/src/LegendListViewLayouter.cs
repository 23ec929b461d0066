/*
 * Stacks legend rectangles vertically inside a bounding rectangle in three alignment bands. push
 * files each rectangle by its vAlign, and layout then sets the tops: top items run down from the
 * upper edge, bottom items run up from the lower edge, and middle items are centered in the space
 * left between. One MarginCursor walks the margins in top, middle, bottom order, and
 * _LegendViewLayouter finishes the horizontal placement.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

internal class LegendListViewLayouter : ILegendListViewLayouter
{
    private readonly IRectangle _rect;
    private readonly List<List<_LegendRect>> _vAligns;

    public LegendListViewLayouter(IRectangle rect)
    {
        _rect = rect;
        // Index 0 holds top rectangles, 1 middle and 2 bottom, matching GetAlignmentIndex.
        _vAligns = new List<List<_LegendRect>>() { new List<_LegendRect>(), new List<_LegendRect>(), new List<_LegendRect>() };
    }

    /// <summary>
    /// Bottom maps to 2, Top to 0, and Middle, null or any other value to 1, so unaligned legends
    /// join the middle band.
    /// </summary>
    public static double GetAlignmentIndex(VAlign? vAlign)
    {
        switch (vAlign)
        {
            case VAlign.Bottom: return 2;
            case VAlign.Middle: return 1;
        }

        if (!vAlign.HasValue)
            return 1;

        VAlign vAlignValue = vAlign.GetValueOrDefault();

        return VAlign.Top == vAlignValue ? 0 : 1;
    }

    public void push(ILegendView view, IRectangle rect)
    {
        ILegendOption option = view._option;
        _LegendRect _legendRect = new _LegendRect();
        _legendRect.view = view;
        _legendRect.rect = rect;
        _legendRect.margin = view._margin();

        ArrayExtension.push(ArrayExtension.get(this._vAligns, GetAlignmentIndex(option.vAlign)), new _LegendRect[] { _legendRect });
    }

    /// <summary>
    /// Adds each height plus the next cursor offset, so it also advances the shared cursor.
    /// </summary>
    private double _getTotalLength(List<_LegendRect> list, MarginCursor cursor)
    {
        return ArrayExtension.reduce(list, (total, it) =>
        {
            return total + it.rect.height + cursor.NextOffset().Value;
        }, 0d);
    }

    public void layout()
    {
        var topRectList = ArrayExtension.get(this._vAligns, GetAlignmentIndex(VAlign.Top));
        var bottomRectList = ArrayExtension.get(this._vAligns, GetAlignmentIndex(VAlign.Bottom));
        var middleRectList = ArrayExtension.get(this._vAligns, GetAlignmentIndex(VAlign.Middle));

        // Reversed so the first bottom item pushed sits lowest, keeping the margin sequence in
        // stacking order.
        ArrayExtension.reverse(bottomRectList);

        var allRectList = ArrayExtension.concat(topRectList, new List<_LegendRect>[] { middleRectList, bottomRectList });
        var cursor = new MarginCursor(ArrayExtension.map(allRectList, (it) =>
        {
            return it.margin;
        }), true);

        double topLength = cursor.NextOffset().Value;

        foreach (var item in topRectList)
        {
            item.rect.top = this._rect.top + topLength;
            topLength += item.rect.height + cursor.NextOffset().Value;
        }

        // Saved so the middle offsets consumed while measuring can be replayed when middle items
        // are placed.
        cursor.SavePosition();
        double middleLength = this._getTotalLength(middleRectList, cursor);
        double bottomLength = this._getTotalLength(bottomRectList, cursor);

        double height = this._rect.height;
        if (topLength + middleLength + bottomLength > height)
            height = topLength + middleLength + bottomLength;

        double bottomY = this._rect.top + height;
        double bottomGap = cursor.PreviousOffset().Value;
        double bottomOffset = bottomGap;
        var i = bottomRectList.Count - 1;

        while (i >= 0)
        {
            var item = ArrayExtension.get(bottomRectList, i);
            item.rect.top = bottomY - item.rect.height - bottomOffset;

            bottomGap = cursor.PreviousOffset().Value;
            bottomOffset += item.rect.height + bottomGap;
            i--;
        }

        double freeLength = height - topLength - bottomOffset;
        // With no margins, height 100, a top item of 10, a middle item of 20 and a bottom item of
        // 10, free space is 80, so topLength becomes 10 + (80 - 20) / 2 = 40 and the middle item
        // spans 40 to 60.
        topLength += (freeLength - middleLength + bottomGap) / 2;
        cursor.RestorePosition();

        foreach (var item in middleRectList)
        {
            item.rect.top = this._rect.top + topLength;
            topLength += item.rect.height + cursor.NextOffset().Value;
        }

        new _LegendViewLayouter(this._rect).layoutHorizontal(ArrayExtension.concat(topRectList, new List<_LegendRect>[] { middleRectList, bottomRectList }));
    }
}
