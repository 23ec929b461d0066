/*
 * Matches types and members by namespace and name rather than by Type identity, so code built
 * against one type can read and drive an object whose runtime type only shares those names. Typed
 * lambda selectors serve only to pick a member name, which is then looked up again on the target
 * object's runtime type. The event helpers rebind a handler's method to a given host object and
 * attach or detach it by reflection. A null target makes the getters return default values and
 * makes the setter and method call do nothing.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using ARModel = GrapeCity.ActiveReports.SectionReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReflectionHelper
	{
		/// <summary>
		/// Walks from type up through its base chain, comparing namespace and simple name, so a
		/// type counts as inheriting from itself and the first iteration can already return true.
		/// </summary>
		public static bool InheritsFrom(Type type, Type baseType)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.Namespace == baseType.Namespace && t.Name == baseType.Name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a delegate of the event's own handler type from func's method bound to host, so
		/// the event need not be declared as EventHandler; func's own target is ignored and host
		/// supplies the instance.
		/// </summary>
		public static void SubscribeEvent(object obj, object host, string eventName, EventHandler func)
		{
			if (obj == null || host == null)
				return;
			var e = obj.GetType().GetEvent(eventName);
			var handler = Delegate.CreateDelegate(e.EventHandlerType, host, func.Method);
			e.AddEventHandler(obj, handler);
		}

		/// <summary>
		/// Recreates a delegate with the same method and host, which compares equal to the one
		/// SubscribeEvent added, so RemoveEventHandler can find and remove it.
		/// </summary>
		public static void UnSubscribeEvent(object obj, object host, string eventName, EventHandler func)
		{
			if (obj == null)
				return;
			var e = obj.GetType().GetEvent(eventName);
			var handler = Delegate.CreateDelegate(e.EventHandlerType, host, func.Method);
			e.RemoveEventHandler(obj, handler);
		}

		/// <summary>
		/// Returns the invoked method's result, or null when obj is null or no public method of
		/// that name is found.
		/// </summary>
		public static object CallMethod<TSource>(object obj, Expression<Action<TSource>> methodSelector, object[] parameters = null)
		{
			if (obj == null)
				return null;
			var meth = GetMethodInfo<TSource>(obj, methodSelector);
			if (meth != null)
				return meth.Invoke(obj, parameters);
			return null;
		}

		public static TProperty GetPropertyValue<TSource, TProperty>(object obj, Expression<Func<TSource, TProperty>> propertySelector)
		{
			if (obj == null)
				return default(TProperty);
			var prop = GetPropertyInfo<TSource, TProperty>(obj, propertySelector);
			if (prop != null)
				return (TProperty)prop.GetValue(obj);
			return default(TProperty);
		}

		/// <summary>
		/// Converts through the value's string name, so an enum of another type with matching
		/// member names maps onto TProperty; a value printing as "Left" parses to TProperty.Left.
		/// </summary>
		public static TProperty GetEnumPropertyValue<TSource, TProperty>(object obj, Expression<Func<TSource, TProperty>> propertySelector) where TProperty : Enum
		{
			if (obj == null)
				return default(TProperty);
			var prop = GetPropertyInfo<TSource, TProperty>(obj, propertySelector);
			if (prop != null)
			{
				var val = prop.GetValue(obj);
				return (TProperty)Enum.Parse(typeof(TProperty), val.ToString());
			}
			return default(TProperty);
		}

		public static void SetPropertyValue<TSource, TProperty>(object obj, Expression<Func<TSource, TProperty>> propertySelector, TProperty value)
		{
			if (obj == null)
				return;
			var prop = GetPropertyInfo<TSource, TProperty>(obj, propertySelector);
			if (prop != null)
				prop.SetValue(obj, value);
		}

		/// <summary>
		/// Only a direct member access such as x =&gt; x.Name yields a property, and the lambda is
		/// never run, so selectors over a captured null variable work; the final lookup is by name
		/// on obj's runtime type.
		/// </summary>
		private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object obj, Expression<Func<TSource, TProperty>> propertySelector)
		{
			var body = propertySelector.Body as MemberExpression;
			if (body == null)
				return null;
			var propertyInfo = body.Member as PropertyInfo;
			if (propertyInfo == null)
				return null;
			return obj.GetType().GetProperty(propertyInfo.Name);
		}

		/// <summary>
		/// Only the called method's name is used; argument expressions in the selector are neither
		/// evaluated nor passed.
		/// </summary>
		private static MethodInfo GetMethodInfo<TSource>(object obj, Expression<Action<TSource>> methodSelector)
		{
			var body = methodSelector.Body as MethodCallExpression;
			if (body == null)
				return null;
			var meth = body.Method;
			return obj.GetType().GetMethod(meth.Name);
		}

		/// <summary>
		/// Climbs from objectType until a type with targetType's namespace and name is found,
		/// returning it, or null once the base chain runs out.
		/// </summary>
		public static Type GetBaseType(Type objectType, Type targetType)
		{
			while (objectType.Namespace != targetType.Namespace || objectType.Name != targetType.Name)
			{
				objectType = objectType.BaseType;
				if (objectType == null)
					break;
			}
			return objectType;
		}
	}
}
