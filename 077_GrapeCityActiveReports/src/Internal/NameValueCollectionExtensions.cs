/*
 * Copies every key of one NameValueCollection into another, overwriting entries the target already
 * has under those keys.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class NameValueCollectionExtensions
    {
        public static void SetFrom(this NameValueCollection to, NameValueCollection from)
        {
            foreach (string key in from.Keys)
            {
                to[key] = from[key];
            }
        }
    }
}
