/*
 * Sets a key only when it currently has no value, creating the collection when it is null. Callers
 * must use the returned collection.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class NameValueCollectionExtensions
	{
		public static NameValueCollection AddIfAbsent(this NameValueCollection col, string key, string value)
		{
            col = col ?? new NameValueCollection();
			col[key] = col[key] ?? value;
			return col;
		}
	}
}
