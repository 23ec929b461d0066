/*
 * Holds one row's values as an array; a null array throws, while an empty array is accepted.
 */
using System;
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;

public sealed class DataRow
{
    public readonly object[] Values;

    public DataRow(object[] values)
    {
        if (values == null)
        {
            throw new ArgumentNullException("values");
        }
        Values = values;
    }
}
