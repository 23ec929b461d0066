/*
 * Provides helpers that reach a view's control, DOM manager, event handler proxy, host element
 * proxy and renderer through its IControlAsOwnerModel interface, and a grid layout that places
 * plot areas inside a rectangle. _analyse scans the plot areas' row and column indices to size the
 * grid. It then asks _analyseValueOptions for every column width and row height from the layout
 * option, and gives each plot area the rectangle of its cell. _analyseValueOptions splits a length
 * between pixel-sized slots and weighted shares of what remains, and _fixed decides whether the
 * first slot is forced to be a share.
 */
using System;
using System.Collections.Generic;


namespace GrapeCity.DataVisualization.Chart
{
    public class _DvViewUtility
    {
        /// <summary>
        /// Each accessor in this class returns null when the view does not expose
        /// IControlAsOwnerModel.
        /// </summary>
        public static IControl _control(IDvView view)
        {
            var controlAsOwner = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;

            if (null != controlAsOwner)
            {
                return controlAsOwner._control;
            }

            return null;
        }

        public static IDomElementManager _domManager(IDvView view)
        {
            var controlAsOwner = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;

            if (null != controlAsOwner)
                return controlAsOwner._domElementManager;

            return null;
        }

        public static IElementEventHandlerProxy _elementEventHandlerProxy(IDvView view)
        {
            var controlAsOwner = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;

            if (null != controlAsOwner)
            {
                return controlAsOwner._elementEventHandlerProxy;
            }

            return null;
        }

        public static IElementProxy _elementProxy(IDvView view)
        {
            var controlAsOwner = view.queryInterface("IControlAsOwnerModel") as IControlAsOwnerModel;
            if (null != controlAsOwner)
            {
                return controlAsOwner._hostElementProxy;
            }
            return null;
        }

        /// <summary>
        /// Chains through _control and the control's graphics render to the renderer of the default
        /// surface, and returns null if the control or the graphics render is missing.
        /// </summary>
        public static IRender _render(IDvView view)
        {
            var control = _control(view);

            if (null != control)
            {
                var graphicsRender = control._graphicsRender();

                if (null != graphicsRender)
                {
                    return graphicsRender.defaultSurfaceRender()._render();
                }
            }

            return null;
        }
    }

    public class _PlotAreaLayout
    {
        readonly GrapeCity.DataVisualization.Options.IPlotAreaLayoutOption _plotAreaLayoutOption;
        public _PlotAreaLayout(GrapeCity.DataVisualization.Options.IPlotAreaLayoutOption option)
        {
            _plotAreaLayoutOption = option;
        }
        protected GrapeCity.DataVisualization.Options.IPlotAreaLayoutOption _option()
        {
            return _plotAreaLayoutOption;
        }
        public void _analyse(List<IPlotAreaView> plotAreaViews, IRectangle rectangle)
        {
            // NaN marks that no plot area has been seen yet, so the first area seeds the maximum
            // and an empty list leaves both values NaN.
            var columnCount = double.NaN;
            var rowCount = double.NaN;

            foreach (var plotAreaView in plotAreaViews)
            {
                var plotAreaOption = plotAreaView._getDefinition()._plotAreaOption;

                if (double.IsNaN(columnCount))
                {
                    columnCount = plotAreaOption.column.Value;
                }
                else
                {
                    columnCount = Math.Max(columnCount, plotAreaOption.column.Value);
                }

                if (double.IsNaN(rowCount))
                {
                    rowCount = plotAreaOption.row.Value;
                }
                else
                {
                    rowCount = Math.Max(rowCount, plotAreaOption.row.Value);
                }
            }

            // With an empty list, no rectangle is updated.
            if (double.IsNaN(rowCount) || double.IsNaN(columnCount))
                return;

            // The options hold zero-based indices, so the largest index plus one is the count:
            // areas at columns 0 and 2 give three columns.
            rowCount++;

            columnCount++;

            var columnWidths = _analyseValueOptions(rectangle.width, columnCount, _plotAreaLayoutOption.columnWidths);
            var rowHeights = _analyseValueOptions(rectangle.height, rowCount, _plotAreaLayoutOption.rowHeights);

            foreach (var plotAreaView in plotAreaViews)
            {
                var plotAreaOption = plotAreaView._getDefinition()._plotAreaOption;

                // Rows and columns without a value are placed in the first cell.
                double row = plotAreaOption.row.HasValue ? plotAreaOption.row.Value : 0d;
                double column = plotAreaOption.column.HasValue ? plotAreaOption.column.Value : 0d;

                var ec = plotAreaView;
                double left = 0.0, top = 0.0;


                // Sums the widths of every column before this area's column, so column 2 starts at
                // width[0] + width[1]. The row loop below does the same for top.
                int c = 0;
                while (c < columnWidths.Count)
                {
                    left += (c < column ? columnWidths[c] : 0);
                    c++;
                }

                int r = 0;
                while (r < rowHeights.Count)
                {
                    top += (r < row ? rowHeights[r] : 0);
                    r++;
                }

                // The cell's own width and height are the entries at its column and row index.
                ec._updateRectangle(
                   new Rect(
                     rectangle.left + left,
                     rectangle.top + top,
                     TypeScript.ArrayExtension.get<double>(columnWidths, (double?)plotAreaOption.column),
                     TypeScript.ArrayExtension.get<double>(rowHeights, (double?)plotAreaOption.row)
                )
                );
            }
        }

        /// <summary>
        /// Returns one size per layout slot along a single axis, with slots taken in order from
        /// valueOptions and missing options treated as one share.
        /// </summary>
        private List<double> _analyseValueOptions(double length, double layoutCount, List<GrapeCity.DataVisualization.Options.IValueOption> valueOptions)
        {
            var values = new List<double>();

            var availableCount = 0.0;

            var availableLength = 0.0;

            var isFixed = this._fixed(valueOptions);

            // A single slot takes the whole length, whatever the options say.
            if (layoutCount == 1)
            {
                values.Add(length);

                return values;
            }

            var i = 0;

            while (true)
            {
                GrapeCity.DataVisualization.Options.IValueOption valueOption = null;
                if (i >= layoutCount)
                {
                    break;
                }
                if (i < valueOptions.Count)
                {
                    valueOption = valueOptions[i];
                }

                // Slots with no option, and slot 0 when not fixed, count as one share. Available
                // options count as their value in shares, and Pixel options reserve their own
                // size. NaN is a placeholder that the second pass fills in.
                if ((!isFixed && i == 0) || valueOption == null)
                {
                    values.Add(Double.NaN);

                    availableCount++;
                }
                else if (valueOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                {
                    values.Add((double)valueOption.value);

                    availableLength += (double)valueOption.value;
                }
                else if (valueOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Available)
                {
                    values.Add(Double.NaN);

                    availableCount += (double)valueOption.value;
                }

                i++;
            }

            // Size of one share is the length left after the pixel slots, divided by the total
            // shares. For example, length 500, three slots and options [Pixel 100, Available 2]
            // reserve 100 px and count 2 + 1 shares, so one share is 400 / 3 and the sizes are
            // 100, 266.67 and 133.33.
            var value = (length - availableLength) / availableCount;

            i = 0;

            while (true)
            {
                if (i >= layoutCount)
                {
                    break;
                }

                GrapeCity.DataVisualization.Options.IValueOption valueOption = null;
                if (i < valueOptions.Count)
                {
                    valueOption = valueOptions[i];
                }

                if ((!isFixed && i == 0) || valueOption == null)
                {
                    // Slots that counted as one share get exactly one share.
                    values[i] = value;
                }
                else if (valueOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                {
                    values[i] = (double)valueOption.value;
                }
                else
                {
                    // Available slots get their weight times one share.
                    values[i] = value * (double)valueOption.value;
                }

                i++;
            }

            return values;
        }

        /// <summary>
        /// Returns false only when the list is non-empty and every option is Pixel. In that case
        /// _analyseValueOptions turns slot 0 into a share, so the leftover length has somewhere to
        /// go: length 500 with [Pixel 100, Pixel 100] gives sizes 400 and 100.
        /// </summary>
        private bool _fixed(List<GrapeCity.DataVisualization.Options.IValueOption> valueOptions)
        {
            var i = 0;

            foreach (var valueOption in valueOptions)
            {
                if (valueOption.type == GrapeCity.DataVisualization.Options.ValueOptionType.Pixel)
                {
                    i++;
                }
            }

            if (i != valueOptions.Count)
                return true;

            if (valueOptions.Count < 1)
                return true;

            return false;
        }
    }
}
