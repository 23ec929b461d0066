/*
 * Keeps only the map fields that have both a name and a value.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class MapFieldExtensions
	{
		public static ICollection<MapField> GetFieldsWithValue(this IEnumerable<MapField> mapFields)
		{
			// A null or empty string in either property drops the field, and input order is kept.
			return mapFields.Where(a => !string.IsNullOrEmpty(a.Name) && !string.IsNullOrEmpty(a.Value)).ToList();
		}
	}
}
