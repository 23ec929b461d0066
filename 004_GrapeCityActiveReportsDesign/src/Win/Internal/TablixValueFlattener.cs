/*
 * Wraps each tablix value in a value descriptor whose column and parent column are both the scope
 * name. The values keep their input order.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System.Collections.Generic;
using System.Linq;

internal static class TablixValueFlattener
{
    private static IEnumerable<ValueDescriptor> CreateFlatValuesMap(
        IEnumerable<TablixValue> tablixValues,
        string tablixScopeName)
    {
        // As an iterator this runs only when the result is enumerated. Each enumeration creates
        // new descriptors.
        for (int i = 0; i < tablixValues.Count(); i++)
        {
            yield return new ValueDescriptor
            {
                ColumnName = tablixScopeName,
                ParentColumnName = tablixScopeName,
                Value = tablixValues.ElementAt(i)
            };
        }
    }

    public static IEnumerable<ValueDescriptor> Build(
        IEnumerable<TablixValue> tablixValues,
        string tablixScopeName)
        => CreateFlatValuesMap(tablixValues, tablixScopeName);
}
