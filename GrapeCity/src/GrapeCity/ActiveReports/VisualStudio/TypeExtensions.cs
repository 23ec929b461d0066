/*
 * Reflection helpers that read a property or field, or call a method, by name on the object's
 * runtime type. They search public and non-public, static and instance members, and each returns
 * null when no such member is found.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio
{
    static class TypeExtensions
    {
        public static object GetProperty<T>(this T target, string propertyName)
        {
            return target.GetType().GetProperty(propertyName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target, null);
        }

        public static object GetField<T>(this T target, string propertyName)
        {
            return target.GetType().GetField(propertyName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target);
        }

        public static object CallMethod<T>(this T target, string methodName, params object[] args)
        {
            // If two or more methods share the name, GetMethod throws AmbiguousMatchException.
            return target.GetType().GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(target, args);
        }
    }
}
