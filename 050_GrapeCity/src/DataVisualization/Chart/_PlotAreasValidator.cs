/*
 * Checks a list of plot area options, giving each a grid cell when its row or column is missing
 * and reporting any two areas that land on the same cell. Null and empty input both yield a fresh
 * empty list. Otherwise a new list holds the same option objects, which are changed in place.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotAreasValidator : _BaseValidator<List<IPlotAreaOption>>
    {
        public _PlotAreasValidator(bool strictMode) : base(strictMode) { }

        public override List<IPlotAreaOption> validate(List<IPlotAreaOption> value, string propName, dynamic instance)
        {
            if (value == null)
            {
                return new List<GrapeCity.DataVisualization.Options.IPlotAreaOption>();
            }

            if (value.Count == 0)
            {
                return new List<GrapeCity.DataVisualization.Options.IPlotAreaOption>();
            }

            List<GrapeCity.DataVisualization.Options.IPlotAreaOption> result = new List<GrapeCity.DataVisualization.Options.IPlotAreaOption>();
            // This stays 0, so every area without an explicit column goes into column 0.
            int columnOfRow1 = 0;

            for (var i = 0; i < value.Count; i += 1)
            {
                var plotArea = value.get(i);
                // An unset row defaults to the area's index, so areas without placement stack one
                // per row.
                if (!plotArea.row.HasValue)
                {
                    plotArea.row = i;
                }
                if (!plotArea.column.HasValue)
                {
                    plotArea.column = columnOfRow1;
                }

                // Each area is compared with every earlier one. For example, [{row:1}, {}] gives
                // cell (1,0) and then (1,0) again, which is reported, yet the second area is still
                // added.
                foreach (var resultItem in result)
                {
                    var rowOfResultItem = resultItem.row;
                    var columnOfResultItem = resultItem.column;
                    var rowOfPlotArea = plotArea.row;
                    var columnOfPlotArea = plotArea.column;

                    if (columnOfResultItem == columnOfPlotArea && rowOfResultItem == rowOfPlotArea)
                    {
                        this._processError(result, ErrorCode.DuplicatedRowColumn);
                    }
                }

                result.push(new IPlotAreaOption[] { plotArea });
            }

            return result;
        }
    }
}
