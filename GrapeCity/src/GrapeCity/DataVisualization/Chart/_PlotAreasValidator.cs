/*
 * Checks a list of plot areas and returns them in a new list, keeping the input order. Each area
 * missing a row takes its list index as the row, and each area missing a column takes column 0;
 * these defaults are written back onto the input objects. Every area is then compared with the
 * areas already accepted, and a shared row and column pair is reported as an error.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotAreasValidator : _BaseValidator<List<IPlotAreaOption>>
    {
        public _PlotAreasValidator(bool strictMode)
            : base(strictMode)
        {
        }

        public override List<IPlotAreaOption> validate(List<IPlotAreaOption> value, string propName, object instance)
        {
            List<IPlotAreaOption> list = new List<IPlotAreaOption>();
            // A null or empty input gives an empty list, not null.
            if (value == null || value.Count == 0)
            {
                return list;
            }
            // Never changed, so every area without a column lands in column 0.
            int defaultColumn = 0;
            for (int num = 0; num < value.Count; num++)
            {
                IPlotAreaOption plotAreaOption = value[num];
                int? rowIndex = plotAreaOption.row;
                // Three areas with no positions become rows 0, 1 and 2, all in column 0.
                if (!rowIndex.HasValue)
                {
                    plotAreaOption.row = num;
                }
                int? colIndex = plotAreaOption.column;
                if (!colIndex.HasValue)
                {
                    plotAreaOption.column = defaultColumn;
                }
                // Only earlier entries are checked. For example, if area 0 has row 1 set and area
                // 1 has nothing set, area 1 gets row 1, column 0 and clashes with area 0 when area
                // 0 is also in column 0.
                foreach (IPlotAreaOption current in list)
                {
                    if (current.row == plotAreaOption.row && current.column == plotAreaOption.column)
                    {
                        _processError(list, ErrorCode.DuplicatedRowColumn);
                    }
                }
                list.push(plotAreaOption);
            }
            return list;
        }
    }
}
