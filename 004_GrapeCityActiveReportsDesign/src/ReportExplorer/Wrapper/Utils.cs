/*
 * Reflection helpers that let the wrapper code work with report objects whose types are known only
 * by full name. Types are matched by namespace and name rather than by identity. Properties and
 * methods are looked up on the runtime type by the name taken from a lambda on a compile-time
 * type. Events are bound by name, with delegates built for the event's real handler type. Each
 * public extension method returns a default value or does nothing when the component is null.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
	internal static class Utils
	{
		/// <summary>
		/// Walks the base chain starting at type itself. Returns true at the first type whose
		/// namespace and name equal those of baseType.
		/// </summary>
		public static bool InheritsFrom(Type type, Type baseType)
		{
			var currentType = type;
			while(currentType != null)
			{
				if(currentType.Namespace == baseType.Namespace && currentType.Name == baseType.Name)
				{
					return true;
				}

				currentType = currentType.BaseType;
			}

			return false;
		}

		public static void SubscribeEvent(this object component, object wrapper, string eventName, EventHandler handler)
		{
			if (component is null || wrapper is null)
			{
				return;
			}
			var eventInfo = component.GetType().GetEvent(eventName);
			// The delegate is bound to wrapper with the handler's method, so the handler must be
			// an instance method usable on the wrapper. It is created for the event's own handler
			// type, which need not be EventHandler.
			var handlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, wrapper, handler.Method);
			eventInfo.AddEventHandler(component, handlerDelegate);
		}

		public static void UnSubscribeEvent(this object component, object wrapper, string eventName, EventHandler handler)
		{
			if (component is null)
			{
				return;
			}
			var eventInfo = component.GetType().GetEvent(eventName);
			// A delegate with the same target and method compares equal to the one added, so
			// removal finds it.
			var handlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, wrapper, handler.Method);
			eventInfo.RemoveEventHandler(component, handlerDelegate);
		}

		public static object CallMethod<TSource>(this object component, Expression<Action<TSource>> methodLambda, object[] args = null)
		{
			if (component is null)
			{
				return null;
			}

			// Only the method name from the lambda is used, looked up on the runtime type. When no
			// method is found, the call returns null.
			var mi = GetMethodInfo(component, methodLambda);
			if (mi != null)
			{
				return mi.Invoke(component, args);
			}

			return null;
		}

		public static TProperty GetPropertyValue<TSource,TProperty>(this object component, Expression<Func<TSource,TProperty>> propertyLambda)
		{
			if (component is null)
			{
				return default(TProperty);
			}

			var pi = GetPropertyInfo(component, propertyLambda);
			if (pi != null)
			{
				// The value is cast to TProperty, so the runtime property's value must be
				// assignable to it.
				return (TProperty)pi.GetValue(component);
			}

			return default(TProperty);
		}

		public static TProperty GetEnumPropertyValue<TSource, TProperty>(this object component, Expression<Func<TSource, TProperty>> propertyLambda)
			where TProperty : Enum
		{
			if (component is null)
			{
				return default(TProperty);
			}

			var pi = GetPropertyInfo(component, propertyLambda);
			if (pi != null)
			{
				var value = pi.GetValue(component);
				// Converts through the value's name, so an enum from another assembly maps to the
				// TProperty member of the same name.
				return (TProperty)Enum.Parse(typeof(TProperty), value.ToString());
			}

			return default(TProperty);
		}

		public static void SetPropertyValue<TSource, TProperty>(this object component, Expression<Func<TSource, TProperty>> propertyLambda, TProperty value)
		{
			if (component is null)
			{
				return;
			}

			var pi = GetPropertyInfo(component, propertyLambda);
			if (pi != null)
			{
				pi.SetValue(component, value);
			}
		}

		private static PropertyInfo GetPropertyInfo<TSource, TProperty>(this object component, Expression<Func<TSource, TProperty>> propertyLambda)
		{
			var type = component.GetType();
			// The lambda must be a plain member access such as _ => _.Name. Anything else yields
			// null, and the callers then return the default or do nothing.
			if (!(propertyLambda.Body is MemberExpression member))
			{
				return null;
			}

			if (!(member.Member is PropertyInfo propInfo))
			{
				return null;
			}

			// Looked up by name on the component's runtime type, not on TSource.
			return type.GetProperty(propInfo.Name);
		}
		
		private static MethodInfo GetMethodInfo<TSource>(this object component, Expression<Action<TSource>> methodLambda)
		{
			var type = component.GetType();
			if (!(methodLambda.Body is MethodCallExpression methodCall))
			{
				return null;
			}

			var methodInfo = methodCall.Method;
			return type.GetMethod(methodInfo.Name);
		}

		/// <summary>
		/// Returns the first type in componentType's base chain whose namespace and name match
		/// requestedType, or null when none does.
		/// </summary>
		public static Type GetBaseType(Type componentType, Type requestedType)
		{
			while (componentType.Namespace != requestedType.Namespace || componentType.Name != requestedType.Name)
			{
				componentType = componentType.BaseType;
				if (componentType is null)
				{
					break;
				}
			}

			return componentType;
		}
	}
}
