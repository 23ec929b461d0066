/*
 * Filters map fields down to those whose name and value are both non-empty, returning a new list.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Core.Rdl.Json
{
    internal static class MapFieldExtensions
    {
        public static ICollection<MapField> GetFieldsWithValue(this IEnumerable<MapField> mapFields)
        {
            // Null and empty strings both count as missing; ToList evaluates the filter
            // immediately.
            return mapFields.Where((MapField mapField) =>
                !string.IsNullOrEmpty(mapField.Name) && !string.IsNullOrEmpty(mapField.Value)).ToList();
        }
    }
}
