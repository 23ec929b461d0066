/*
 * Supplies a chainable extension that sets a NameValueCollection entry only when the key has no
 * value, creating a collection if none was given.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    static class CollectionExtensions
    {
        public static NameValueCollection AddIfAbsent(this NameValueCollection col, string key, string value)
        {
            col = col ?? new NameValueCollection();
            col[key] = col[key] ?? value;
            return col;
        }
    }
}
