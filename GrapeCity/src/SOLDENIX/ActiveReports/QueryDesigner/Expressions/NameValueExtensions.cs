/*
 * Provides two small helpers. The first copies key-value pairs into a NameValueCollection using
 * Set, so a repeated key keeps only its last value. The second returns the first attribute of type
 * T from a provider, or null when there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class NameValueExtensions
    {
        public static NameValueCollection ToNameValueCollection(
            this IEnumerable<KeyValuePair<string, string>> pairs,
            StringComparer comparer)
        {
            var result = new NameValueCollection(comparer);

            foreach (var pair in pairs)
            {
                result.Set(pair.Key, pair.Value);
            }

            return result;
        }

        public static T GetAttribute<T>(this ICustomAttributeProvider provider, bool inherit)
            where T : Attribute
        {
            var attributes = (T[]) provider.GetCustomAttributes(typeof (T), inherit);
            switch (attributes.Length)
            {
                case 0: return null;
                default: return attributes[0];
            }
        }
    }
}
