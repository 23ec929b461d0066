/*
 * Measures a list of legend views against one shared size. If their summed extent plus one gap
 * overflows that size, it grows single legends, one per round, until the overflow is covered. In
 * vertical mode heights are summed and the narrowest enlargement wins each round. Otherwise widths
 * are summed and the shortest enlargement wins. Each round asks every view's content view to
 * _enlarge, then has all but the chosen one _restore.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

internal class LegendLayout2
{
    /// <summary>
    /// Taken as a clone in the constructor; every legend is initialised and measured against this
    /// size.
    /// </summary>
    private readonly ISize _singleLineLegendSize;
    private readonly bool _isVertical;
    /// <summary>
    /// Added a single time to the summed legend sizes, whatever the number of legends.
    /// </summary>
    private readonly double _gapBetweenItemizedLegendViews;

    public LegendLayout2(ISize singleLineLegendSize, bool isVertical, double gapBetweenItemizedLegendViews)
    {
        this._singleLineLegendSize = singleLineLegendSize.clone();
        this._isVertical = isVertical;
        this._gapBetweenItemizedLegendViews = gapBetweenItemizedLegendViews;
    }

    public void MeasureLegends(IRender _context2d, List<ILegendView> legendviews)
    {
        ISize availableSize = this._singleLineLegendSize;
        if (this._isVertical)
        {
            double availableHeight = availableSize.height;
            double neededHeight = 0;
            foreach (ILegendView legendView in legendviews)
            {
                // Only itemized views get their default content view initialised with the
                // available size before measuring; other views are measured as they are.
                _ItemizedLegendView legendViewImpl = (object)legendView as _ItemizedLegendView;
                if (legendViewImpl != null)
                {
                    legendViewImpl._defaultItemizedLegendContentView()._init(availableSize);
                }
                ISize curMeasuredLegendSize = legendView._measure(_context2d, new Size(availableSize.width, availableSize.height)).Size;
                neededHeight += curMeasuredLegendSize.height;
            }

            int count = legendviews.Count;
            // Example: available height 100, measured heights 40 and 50, gap 20 gives needed 110,
            // so the overflow is 10; at 100 or less the method returns with nothing enlarged.
            neededHeight += this._gapBetweenItemizedLegendViews;
            if (!(neededHeight > availableHeight))
            {
                return;
            }

            double overflowHeight = neededHeight - availableHeight;
            double gainedHeight = 0;
            do
            {
                double minWidth = double.MaxValue;
                int chosenIndex = 0;
                double chosenHeight = 0;
                for (int i = 0; i < count; i++)
                {
                    // A null result means that view offers no enlargement and is skipped; among
                    // the rest the smallest enlarged width wins, and its height is what this round
                    // gains.
                    ISize enlargedSize = ArrayExtension.get<ILegendView>(legendviews, i)._contentView()._enlarge();
                    if (enlargedSize != null && enlargedSize.width < minWidth)
                    {
                        minWidth = enlargedSize.width;
                        chosenIndex = i;
                        chosenHeight = enlargedSize.height;
                    }
                }

                // Zero here means no view offered an enlargement, or the winner adds no height, so
                // the overflow cannot shrink further and the loop would never end.
                if (chosenHeight == 0)
                {
                    return;
                }

                // Each view except the winner undoes the enlargement it just made, so only one
                // view keeps its growth per round.
                for (int i = 0; i < count; i++)
                {
                    if (i != chosenIndex)
                    {
                        ArrayExtension.get<ILegendView>(legendviews, i)._contentView()._restore();
                    }
                }
                // Example: with overflow 10, if the winner gains 8 the loop runs again (8 < 10),
                // and a second gain of 8 reaches 16 and stops.
                gainedHeight += chosenHeight;
            } while (gainedHeight < overflowHeight);

            return;
        }

        // Horizontal case mirrors the vertical one with width and height swapped.
        double availableWidth = availableSize.width;
        double neededWidth = 0;
        foreach (ILegendView legendView in legendviews)
        {
            _ItemizedLegendView legendViewImpl = (object)legendView as _ItemizedLegendView;
            if (legendViewImpl != null)
            {
                legendViewImpl._defaultItemizedLegendContentView()._init(availableSize);
            }
            ISize curMeasuredLegendSize = legendView._measure(_context2d, new Size(availableSize.width, availableSize.height)).Size;
            neededWidth += curMeasuredLegendSize.width;
        }

        int viewCount = legendviews.Count;
        neededWidth += this._gapBetweenItemizedLegendViews;
        if (!(neededWidth > availableWidth))
        {
            return;
        }

        double overflowWidth = neededWidth - availableWidth;
        double gainedWidth = 0;
        do
        {
            double minHeight = double.MaxValue;
            int chosenIndex = 0;
            double chosenWidth = 0;
            for (int i = 0; i < viewCount; i++)
            {
                // The smallest enlarged height wins here, and its width is what this round gains.
                ISize enlargedSize = ArrayExtension.get<ILegendView>(legendviews, i)._contentView()._enlarge();
                if (enlargedSize != null && enlargedSize.height < minHeight)
                {
                    minHeight = enlargedSize.height;
                    chosenIndex = i;
                    chosenWidth = enlargedSize.width;
                }
            }

            if (chosenWidth == 0)
            {
                return;
            }

            for (int i = 0; i < viewCount; i++)
            {
                if (i != chosenIndex)
                {
                    ArrayExtension.get<ILegendView>(legendviews, i)._contentView()._restore();
                }
            }
            gainedWidth += chosenWidth;
        } while (gainedWidth < overflowWidth);
        return;
    }
}
