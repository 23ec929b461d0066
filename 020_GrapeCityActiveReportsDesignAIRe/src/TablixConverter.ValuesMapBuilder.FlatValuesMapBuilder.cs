/*
 * Builds the column descriptors used when there are no column groups: one per value, in order,
 * with both column names set to the tablix scope name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Provides logic for creating flat map for valuer.
    /// </summary>
    internal static class FlatValuesBuilder
    {
        private static IEnumerable<ValueDescriptor> CreateFlatValuesMap(
            IEnumerable<TablixCellValue> tablixValues, string tablixScopeName)
        {
            // The sequence is lazy, so each enumeration creates new descriptors, and Count and
            // ElementAt re-read the source on every pass; an empty source yields nothing.
            for (int n = 0; n < tablixValues.Count(); n++)
            {
                var resultDescriptor = new ValueDescriptor()
                {
                    ColumnName = tablixScopeName,
                    ParentColumnName = tablixScopeName,
                    Value = tablixValues.ElementAt(n),
                };
                yield return resultDescriptor;
            }
        }

        public static IEnumerable<ValueDescriptor> Build(IEnumerable<TablixCellValue> tablixValues, string tablixScopeName)
        {
            return CreateFlatValuesMap(tablixValues, tablixScopeName);
        }
    }
}
