/*
 * Holds the column and row lists used while laying out legend items. Neither list is created here,
 * so both are null until assigned.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{

public class LegendItemLayoutContext
{
    private List<LegendItemLayoutColumn> colsValue { get; set; }

    /// <summary>
    /// Nothing here keeps cols and rows in step with each other.
    /// </summary>
    public List<LegendItemLayoutColumn> cols
    {
        get
        {
            return this.colsValue;
        }

        set
        {
            this.colsValue = value;
        }
    }

    private List<LegendItemLayoutRow> rowsValue { get; set; }

    public List<LegendItemLayoutRow> rows
    {
        get
        {
            return this.rowsValue;
        }

        set
        {
            this.rowsValue = value;
        }
    }
}
}
