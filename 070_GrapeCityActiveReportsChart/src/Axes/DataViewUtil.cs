/*
 * Reads one cell from a DataView by row and column, returning null instead of DBNull for empty
 * database values.
 */
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal static class DataViewUtil
    {
        internal static Object GetRowValue(DataView view, int row, string columnName) {
            Object value = view[row][columnName];
            
            if (value is DBNull)
            {
                return null;
            }

            return  value;
        }
    }
}
