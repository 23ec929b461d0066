/*
 * Reflection helpers for objects whose types are matched by namespace and name rather than by
 * identity. Methods and properties are named through lambda expressions over a TSource type, but
 * only the member name is taken from the expression. The member is then looked up on the target's
 * runtime type. A null target makes each caller return null or default, or do nothing.
 */
using EnvDTE;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Window = EnvDTE.Window;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ReflectionUtils
    {
        /// <summary>
        /// Walks from the type itself up through its base types. A type whose Namespace and Name
        /// match counts even when it is a different Type object, such as one loaded from another
        /// assembly.
        /// </summary>
        public static bool InheritsFrom(Type type, Type baseType)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                if (current.Namespace == baseType.Namespace && current.Name == baseType.Name)
                {
                    return true;
                }
            }
            return false;
        }

        public static void SubscribeEvent(object source, object target, string eventName, EventHandler handler)
        {
            if (source == null || target == null)
            {
                return;
            }
            var eventInfo = source.GetType().GetEvent(eventName);
            // The handler's method is rebound to target and converted to the event's own delegate
            // type, so its signature must suit that type. An unknown event name leaves eventInfo
            // null, and this step then throws.
            var eventDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, target, handler.Method);
            eventInfo.AddEventHandler(source, eventDelegate);
        }

        public static void UnSubscribeEvent(object source, object target, string eventName, EventHandler handler)
        {
            if (source == null)
            {
                return;
            }
            var eventInfo = source.GetType().GetEvent(eventName);
            // A new delegate with the same target and method compares equal to the one
            // SubscribeEvent added, which is how RemoveEventHandler finds it.
            var eventDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, target, handler.Method);
            eventInfo.RemoveEventHandler(source, eventDelegate);
        }

        public static object CallMethod<TSource>(object target, Expression<Action<TSource>> methodExpression, object[] args = null)
        {
            if (target == null)
            {
                return null;
            }
            MethodInfo method = GetMethodInfo(target, methodExpression);
            if (method != null)
            {
                // Arguments written in the expression are ignored, and args is passed on as given.
                return method.Invoke(target, args);
            }
            return null;
        }

        public static TProperty GetPropertyValue<TSource, TProperty>(object target, Expression<Func<TSource, TProperty>> propertyExpression)
        {
            if (target == null)
            {
                return default;
            }
            var property = GetPropertyInfo(target, propertyExpression);
            if (property != null)
            {
                return (TProperty)property.GetValue(target);
            }
            return default;
        }

        public static void SetPropertyValue<TSource, TProperty>(object target, Expression<Func<TSource, TProperty>> propertyExpression, TProperty value)
        {
            if (target == null)
            {
                return;
            }
            var property = GetPropertyInfo(target, propertyExpression);
            property?.SetValue(target, value); 
        }

        private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object target, Expression<Func<TSource, TProperty>> propertyExpression)
        {
            // Only a plain member access body is accepted. A value-type property read through
            // Func<TSource, object> has a conversion node as its body, so it yields null.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                return null;
            }
            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                return null;
            }
            // Finds a public property of that name on the runtime type. A missing one gives null,
            // which callers turn into default or a no-op.
            return target.GetType().GetProperty(property.Name);
        }

        private static MethodInfo GetMethodInfo<TSource>(object target, Expression<Action<TSource>> methodExpression)
        {
            var callExpression = methodExpression.Body as MethodCallExpression;
            if (callExpression == null)
            {
                return null;
            }
            var method = callExpression.Method;
            return target.GetType().GetMethod(method.Name);
        }

        /// <summary>
        /// Returns the first type in the chain, starting with type itself, whose namespace and name
        /// match baseType, or null when none does.
        /// </summary>
        public static Type GetBaseType(Type type, Type baseType)
        {
            while (type.Namespace != baseType.Namespace || type.Name != baseType.Name)
            {
                type = type.BaseType;
                if (type == null)
                {
                    break;
                }
            }
            return type;
        }
    }
}
