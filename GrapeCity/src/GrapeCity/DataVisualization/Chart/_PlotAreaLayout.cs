/*
 * Lays out plot area views in a grid inside one rectangle. _analyse reads each view's row and
 * column from its definition and takes the largest of each as the grid size. It then asks
 * _measureTracks for column widths and row heights and gives every view the rectangle of its cell.
 * _measureTracks splits a length among tracks using the columnWidths or rowHeights of the layout
 * option passed to the constructor. _hasNonPixelTrack decides whether the first track must take
 * the leftover space.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

// ReSharper disable InconsistentNaming
namespace GrapeCity.DataVisualization.Chart
{

    // Divide plot area into tile and layout the plot area view
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public class _PlotAreaLayout
    {
        private readonly IPlotAreaLayoutOption _layoutOption;

        public _PlotAreaLayout(IPlotAreaLayoutOption option)
        {
            this._layoutOption = option;
        }

        protected IPlotAreaLayoutOption _option()
        {
            return this._layoutOption;
        }

        public void _analyse(List<IPlotAreaView> plotAreaViews, IRectangle rectangle)
        {
            // NaN means no view seen yet, so an empty list leaves both NaN and the method returns
            // without updating anything.
            var preRow = double.NaN;
            var preColumn = double.NaN;
            foreach (var plotAreaView in plotAreaViews)
            {
                var plotAreaOption = plotAreaView._getDefinition()._plotAreaOption;

                if (double.IsNaN(preColumn))
                {
                    // A missing row or column counts as zero, as in the second pass.
                    preColumn = plotAreaOption.column ?? 0;
                }
                else
                {
                    preColumn = Math.Max(preColumn, plotAreaOption.column ?? 0);
                }

                if (double.IsNaN(preRow))
                {
                    preRow = plotAreaOption.row ?? 0;
                }
                else
                {
                    preRow = Math.Max(preRow, plotAreaOption.row ?? 0);
                }
            }

            if (double.IsNaN(preRow) || double.IsNaN(preColumn))
            {
                return;
            }

            // Indices are zero-based, so the largest index plus one is the track count: views in
            // columns 0 and 2 give 3 columns.
            preRow += 1;
            preColumn += 1;

            var colums = _measureTracks(rectangle.width, preColumn, this._option().columnWidths);
            var rows = _measureTracks(rectangle.height, preRow, this._option().rowHeights);

            foreach (var plotAreaView2 in plotAreaViews)
            {
                var plotAreaOption2 = plotAreaView2._getDefinition()._plotAreaOption;

                double row = plotAreaOption2.row ?? 0;
                double column = plotAreaOption2.column ?? 0;

                // The cell's offset is the sum of the tracks before its column, and below, before
                // its row: with widths [100, 300, 200], column 2 starts 400 right of
                // rectangle.left.
                var hTile = 0d;
                for (var index = 0; index < colums.Count; index++)
                {
                    hTile += index < column ? colums.get(index) : 0d;
                }

                var vTile = 0d;
                for (var index2 = 0; index2 < rows.Count; index2++)
                {
                    vTile += index2 < row ? rows.get(index2) : 0d;
                }

                plotAreaView2._updateRectangle(new Rect(rectangle.left + hTile, rectangle.top + vTile, colums.get(column), rows.get(row)));
            }
        }

        private List<double> _measureTracks(double length, double count, List<IValueOption> options)
        {
            var sizes = new List<double>();
            var pixelTotal = 0d;
            var weightTotal = 0d;

            // False only when options is non-empty and every entry is Pixel; then track 0 ignores
            // its pixel value and shares the leftover space.
            var useAvailableValue = _hasNonPixelTrack(options);

            // A single track takes the whole length and ignores any options.
            if (count == 1)
            {
                sizes.push(length);
                return sizes;
            }

            // First pass: pixel tracks add to pixelTotal, and weighted tracks (no option,
            // Available, or the forced first track) add to weightTotal, with NaN held until the
            // unit is known.
            for (var i = 0; i < count; i++)
            {
                var option = i < options.Count ? options.get(i) : null;

                if ((!useAvailableValue && i == 0) || option == null)
                {
                    sizes.push(double.NaN);
                    weightTotal++;
                }
                else if (option.type == ValueOptionType.Pixel)
                {
                    sizes.push((double)option.value);
                    pixelTotal += (double)option.value;
                }
                else if (option.type == ValueOptionType.Available)
                {
                    sizes.push(double.NaN);
                    weightTotal += (double)option.value;
                }
            }

            // Example: length 600, count 3, options [Pixel 100, Available 2] give pixelTotal 100,
            // weights 2 + 1 = 3, unit 500/3, sizes [100, 333.3, 166.7]; options [Pixel 100, Pixel
            // 200] with count 2 give [400, 200].
            var unit = (length - pixelTotal) / weightTotal;

            for (var i = 0; i < count; i++)
            {
                var option = i < options.Count ? options.get(i) : null;

                if ((!useAvailableValue && i == 0) || option == null)
                {
                    sizes.set(i, unit);
                }
                else if (option.type == ValueOptionType.Pixel)
                {
                    sizes.set(i, (double)option.value);
                }
                else
                {
                    sizes.set(i, unit * (double)option.value);
                }
            }

            return sizes;
        }

        private bool _hasNonPixelTrack(List<IValueOption> options)
        {
            var pixelCount = 0;

            foreach (var option in options)
            {
                switch (option.type)
                {
                    case ValueOptionType.Pixel:
                        {
                            pixelCount++;
                            break;
                        }
                }
            }

            // An empty list counts as having a non-pixel track, so every track without an option
            // gets an equal share.
            return pixelCount != options.Count || options.Count < 1;
        }

    }
}
