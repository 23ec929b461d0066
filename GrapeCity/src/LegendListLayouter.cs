/*
 * Lays out legend views side by side in one row, grouped by horizontal alignment. push files each
 * view into a left, center or right group. layout places left views from the parent's left edge,
 * right views inward from the right edge, and center views in the space between them. The gaps
 * come from one MarginCursor that walks the margins in left, center, reversed-right order. If the
 * views don't fit, the row is widened beyond the parent, and vertical placement is then handed to
 * _LegendViewLayouter.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

/// <summary>
/// Layouter for list views with alignment support.<br/>
/// Views are grouped by their H-position (left, center, right);<br/>
/// the center group is placed between the left and right groups.
/// </summary>
internal class LegendListLayouter : ILegendListViewLayouter
{
    private readonly IRectangle _parent;
    // Groups indexed by HAlign: 0=Left, 1=Center, 2=Right
    private readonly List<List<_LegendRect>> _groups;

    public LegendListLayouter(IRectangle parent)
    {
        _parent = parent;
        _groups = new List<List<_LegendRect>>
        {
            new List<_LegendRect>(),
            new List<_LegendRect>(),
            new List<_LegendRect>()
        };
    }

    /// <summary>
    /// Returns the group index as a double, which push and layout cast to int; Center and null both
    /// give 1, so a view without hAlign joins the center group.
    /// </summary>
    public static double AlignmentFactor(HAlign? hAlign)
    {
        switch (hAlign)
        {
            case HAlign.Left: return 0;
            case HAlign.Right: return 2;
            default: return 1; // Center and null
        }
    }

    public void push(ILegendView view, IRectangle rect)
    {
        var option = view._option;
        var r = new _LegendRect
        {
            view = view,
            rect = rect,
            margin = view._margin()
        };
        _groups[(int)AlignmentFactor(option.hAlign)].push(r);
    }

    /// <summary>
    /// Adds the next cursor offset once per view, so each call moves the shared cursor forward by
    /// one step per view.
    /// </summary>
    private double _totalWidth(List<_LegendRect> views, MarginCursor margin)
    {
        return views.reduce((a, d) => a + d.rect.width + margin.NextOffset().Value, 0d);
    }

    public void layout()
    {
        var parentRect = _parent;

        var row = _groups[(int)AlignmentFactor(HAlign.Left)];
        var row2 = _groups[(int)AlignmentFactor(HAlign.Right)];
        var row3 = _groups[(int)AlignmentFactor(HAlign.Center)];

        // Reverses the right group in place; the loop below runs from its last item, so the
        // first-pushed right view lands at the right edge.
        row2.reverse();

        var margin = new MarginCursor(row.concat(row3, row2)
            .map(d => d.margin as IMarginOption), false);

        // left views
        double x = margin.NextOffset().Value;
        foreach (var r in row)
        {
            r.rect.left = parentRect.left + x;
            x += r.rect.width + margin.NextOffset().Value;
        }

        // Saved before measuring so RestorePosition can replay the center margins when center
        // views are placed.
        margin.SavePosition();
        double rowCenterWidth = _totalWidth(row3, margin);
        double rowRightWidth = _totalWidth(row2, margin);
        double rowWidth = parentRect.width;
        // Example: parent width 100, x 40, center 30, right 50 gives 120 > 100, so rowWidth
        // becomes 120.
        if (x + rowCenterWidth + rowRightWidth > rowWidth)
        {
            // not enough room: widen the row to fit all views
            rowWidth = x + rowCenterWidth + rowRightWidth;
        }

        // right views
        double x2 = parentRect.left + rowWidth;
        double spacing = margin.PreviousOffset().Value;
        double rightWidth = spacing;
        for (int i = row2.Count - 1; i >= 0; i--)
        {
            var r = row2[i];
            r.rect.left = x2 - r.rect.width - rightWidth;
            spacing = margin.PreviousOffset().Value;
            rightWidth += r.rect.width + spacing;
        }

        // center views between edges
        double chartWidth = rowWidth - x - rightWidth;
        // spacing is the last offset read by the right loop.
        x += (chartWidth - rowCenterWidth + spacing) / 2;
        margin.RestorePosition();
        foreach (var r in row3)
        {
            r.rect.left = parentRect.left + x;
            x += r.rect.width + margin.NextOffset().Value;
        }

        var listLayouter = new _LegendViewLayouter(parentRect);
        listLayouter.layoutVertical(row.concat(row3, row2));
    }
}
