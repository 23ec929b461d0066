/*
 * Reflection helpers that read a property or field, or invoke a method, by name on the object's
 * runtime type, covering public, non-public, instance and static members. A member that isn't
 * found yields null instead of throwing, so null can mean either a missing member or a null value.
 */
using GrapeCity.ActiveReports.VisualStudio;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class TypeExtensions
    {
        public static object GetProperty<T>(this T target, string propertyName)
        {
            return target.GetType().GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                                   ?.GetValue(target);
        }

        public static object GetField<T>(this T target, string propertyName)
        {
            return target.GetType().GetField(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                                   ?.GetValue(target);
        }

        public static object CallMethod<T>(this T target, string methodName, params object[] args)
        {
            return target.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                                   ?.Invoke(target, args);
        }
    }
}
