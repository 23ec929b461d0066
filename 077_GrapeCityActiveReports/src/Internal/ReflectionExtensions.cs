/*
 * Reads a public static property, or failing that a public static field, with the given name, and
 * returns it only when its declared type is assignable to T.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class ReflectionExtensions
    {
        public static T GetStaticVal<T>(this System.Type type, string name)
        {
            var p = type.GetProperty(name, BindingFlags.Public|BindingFlags.Static);
            if (p != null && typeof(T).IsAssignableFrom(p.PropertyType))
            {
                return (T)p.GetValue(null, null);
            }

            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (f != null && typeof(T).IsAssignableFrom(f.FieldType))
            {
                return (T) f.GetValue(null);
            }

            // If no member matches, or the match has an unassignable type, the result is
            // default(T), which is null for reference types.
            return default(T);
        }
    }
}
