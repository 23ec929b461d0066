using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// The REST routes' writers that ExpressionCompiler (getters, methods) does not give: a property's
    /// setter and a list's int indexer and RemoveAt, each null when the type has none, so that the route
    /// is not mapped.
    /// </summary>
    internal static class MemberCompiler
    {
        public static Action<object, object> CompileSetter(Type type, PropertyInfo property)
        {
            MethodInfo setter = property.GetSetMethod();
            if (setter == null)
                return null;
            return (target, value) => setter.Invoke(setter.IsStatic ? null : target, new[] { value });
        }

        public static Func<object, int, object> CompileIndexer(Type type)
        {
            PropertyInfo indexer = type.GetProperty("Item", BindingFlags.Instance | BindingFlags.Public, null, null, new[] { typeof(int) }, null);
            if (indexer?.GetGetMethod() == null)
                return null;
            return (target, index) => indexer.GetValue(target, new object[] { index });
        }

        public static Func<object, int, object> CompileRemoveAt(Type type)
        {
            MethodInfo removeAt = type.GetMethod("RemoveAt", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(int) }, null);
            if (removeAt == null)
                return null;
            return (target, index) => removeAt.Invoke(target, new object[] { index });
        }
    }
}
