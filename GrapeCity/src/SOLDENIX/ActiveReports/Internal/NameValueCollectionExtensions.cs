/*
 * Copies each key from one collection into another, overwriting matching keys; a multi-valued key
 * arrives as one comma-joined string.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Internal
{
    static class NameValueCollectionExtensions
    {
        public static void SetFrom(this NameValueCollection nvc, NameValueCollection from)
        {
            foreach(string key in from.Keys)
                nvc[key] = from[key];
        }
    }
}
