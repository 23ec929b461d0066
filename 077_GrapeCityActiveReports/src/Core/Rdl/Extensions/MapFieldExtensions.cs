using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Extensions
{
	// helper methods for MapField class
	internal static class MapFieldExtensions
	{
		// Method filters out items whose Name or Value is null or empty, and returns collection.
		public static ICollection<MapField> GetFieldsWithValue(this IEnumerable<MapField> mapFields) => mapFields.Where(a => !string.IsNullOrEmpty(a.Name) && !string.IsNullOrEmpty(a.Value)).ToList();
	}
}
