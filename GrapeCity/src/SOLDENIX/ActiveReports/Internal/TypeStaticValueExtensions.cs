/*
 * Reads a public static property, or failing that a public static field, of the given name from a
 * type. It returns default(T) when neither exists or neither's declared type is assignable to T.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class TypeStaticValueExtensions
    {
        public static T GetStaticVal<T>(this Type type, string name)
        {
            var p = type.GetProperty(name, BindingFlags.Static | BindingFlags.Public);
            // The check runs against the member's own type.
            if (p != null && typeof(T).IsAssignableFrom(p.PropertyType))
            {
                return (T)p.GetValue(null);
            }

            var f = type.GetField(name, BindingFlags.Static | BindingFlags.Public);
            if (f != null && typeof(T).IsAssignableFrom(f.FieldType))
            {
                return (T)f.GetValue(null);
            }

            return default(T);
        }
    }
}
