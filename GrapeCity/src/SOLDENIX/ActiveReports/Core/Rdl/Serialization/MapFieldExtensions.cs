/*
 * Keeps only map fields whose name and value are both non-empty, as a new list.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
internal static class MapFieldExtensions 
{
 /// <summary>
 /// ToList evaluates the filter at once, so later changes to the source don't alter the result.
 /// </summary>
 public static ICollection<MapField> GetFieldsWithValue(this IEnumerable<MapField> mapFields) => mapFields.Where(e => !(string.IsNullOrEmpty(e.Name) || string.IsNullOrEmpty(e.Value))).ToList();
}
}
