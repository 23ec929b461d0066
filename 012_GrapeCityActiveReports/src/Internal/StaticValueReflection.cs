using System;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class StaticValueReflection
    {
        /// <summary>
        /// Looks for a public static property first, then a field of the same name; returns
        /// default(T) when neither exists or the type check fails.
        /// </summary>
        public static T GetStaticVal<T>(this Type dataProviderFactoryType, string propFldName)
        {
            PropertyInfo pi = dataProviderFactoryType.GetProperty(propFldName, BindingFlags.Static | BindingFlags.Public);
            // The check uses the member's own type, so it
            // passes only when T is assignable from the property or field type.
            if (pi != null && typeof(T).IsAssignableFrom(pi.PropertyType))
            {
                return (T)pi.GetValue(null, null);
            }
            FieldInfo fi = dataProviderFactoryType.GetField(propFldName, BindingFlags.Static | BindingFlags.Public);
            if (fi != null && typeof(T).IsAssignableFrom(fi.FieldType))
            {
                return (T)fi.GetValue(null);
            }
            return default(T);
        }
    }
}
