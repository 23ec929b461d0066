/*
 * Reflection helpers that work on objects by member name instead of static type. Type matching
 * compares namespace and name rather than Type identity, so a same-named type from another
 * assembly counts as a match. Property and method access take an expression lambda that only names
 * the member, which is then looked up by name on the component's runtime type. A null component or
 * a member that is not found gives null or default instead of an exception.
 */
using System;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReflectionHelper
	{
		/// <summary>
		/// Checks the type itself and then each base type, e.g. a class deriving from X matches X.
		/// </summary>
		public static bool InheritsFrom(this Type type, Type baseType)
		{
			for (Type cycle = type; cycle != null; cycle = cycle.BaseType)
			{
				if (cycle.Namespace == baseType.Namespace && cycle.Name == baseType.Name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Creates a delegate of the event's own handler type, bound to wrapper and to handler's
		/// method. The target of handler is ignored, so that method must be callable on wrapper.
		/// </summary>
		public static void SubscribeEvent(object component, object wrapper, string eventName, EventHandler handler)
		{
			if (component == null || wrapper == null)
				return;
			var edEvent = component.GetType().GetEvent(eventName);
			var delegateToDesignerType = Delegate.CreateDelegate(edEvent.EventHandlerType, wrapper, handler.Method);
			edEvent.AddEventHandler(component, delegateToDesignerType);
		}

		public static void UnSubscribeEvent(object component, object wrapper, string eventName, EventHandler handler)
		{
			if (component == null)
				return;
			var edEvent = component.GetType().GetEvent(eventName);
			// Builds a delegate with the same target and method as the one SubscribeEvent added,
			// so it compares equal and the removal matches.
			var delegateToDesignerType = Delegate.CreateDelegate(edEvent.EventHandlerType, wrapper, handler.Method);
			edEvent.RemoveEventHandler(component, delegateToDesignerType);
		}

		/// <summary>
		/// A lambda such as x =&gt; x.Refresh() names the method. It is invoked on the component
		/// with args, and its return value, or null, is passed back.
		/// </summary>
		public static object CallMethod<TSource>(object component, Expression<Action<TSource>> methodLambda, object[] args = null)
		{
			if (component == null)
				return null;
			var method = GetMethodInfo(component, methodLambda);
			if (method != null)
				return method.Invoke(component, args);
			return null;
		}

		public static TProperty GetPropertyValue<TSource, TProperty>(this object component, Expression<Func<TSource, TProperty>> propertyLambda)
		{
			if (component == null)
				return default;
			var prop = GetPropertyInfo(component, propertyLambda);
			if (prop != null)
				return (TProperty)prop.GetValue(component);
			return default;
		}

		/// <summary>
		/// The value is converted through its string form, so an enum value from a differently
		/// typed but same-named enum maps to the TProperty member of that name.
		/// </summary>
		public static TProperty GetEnumPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda) where TProperty : System.Enum
		{			
			if (component is null)
				return default;
			
			var prop = GetPropertyInfo(component, propertyLambda);			
			if (prop is not null)			
			{
				object value = prop.GetValue(component);
				return (TProperty)System.Enum.Parse(typeof(TProperty), value.ToString());
			}			
			return default;
		}

		/// <summary>
		/// Does nothing when the component is null or has no property of that name.
		/// </summary>
		public static void SetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda, TProperty value)
		{
			if (component == null)
				return;
			var prop = GetPropertyInfo(component, propertyLambda);
			if (prop != null)
				prop.SetValue(component, value);
		}

		private static System.Reflection.PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
		{
			if (!(propertyLambda.Body is MemberExpression member))
				return null;
			if (!(member.Member is System.Reflection.PropertyInfo propInfo))
				return null;
			return component.GetType().GetProperty(propInfo.Name);
		}

		/// <summary>
		/// Only a lambda whose body is a method call yields a result, and the lookup uses the
		/// method name alone.
		/// </summary>
		private static System.Reflection.MethodInfo GetMethodInfo<TSource>(object component, Expression<Action<TSource>> methodLambda)
		{
			if (!(methodLambda.Body is MethodCallExpression actionCall))
				return null;
			System.Reflection.MethodInfo methodInfo = actionCall.Method;
			return component.GetType().GetMethod(methodInfo.Name);
		}

		/// <summary>
		/// Walks up from componentType and returns the first type matching requestedType by
		/// namespace and name, or null when none does.
		/// </summary>
		public static Type GetBaseType(Type componentType, Type requestedType)
		{
			while (componentType.Namespace != requestedType.Namespace || componentType.Name != requestedType.Name)
			{
				componentType = componentType.BaseType;
				if (componentType == null)
					break;
			}
			return componentType;
		}
	}
}
