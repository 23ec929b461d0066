using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ReflectionHelpers
	{
		/// <summary>
		/// Generates a delegate that adds an item to the 'target'
		/// when the 'target' doesn't support 'Add(object)' because it's of an unknown type (i.e. T).
		/// </summary>
		/// <param name="target">A collection object to append item to.</param>
		/// <param name="item">An item to go to the collection.</param>
		/// <param name="elementType">The element type of a collection. May be different 
		/// from the item type, so should be proccessed carefully.</param>
		/// <returns>A delegate to append the item to the collection.</returns>
		public static Action<object, object> GenerateAdder(object target, object item, Type elementType)
		{
			// Throws NullReferenceException when target is null; the adder is bound to the runtime
			// type of this target, not its declared type.
			Type collectionType = target.GetType();
			// A null item gives no runtime type, so the declared element type picks the Add
			// overload instead.
			Type itemType = item != null ? item.GetType() : elementType;

			// Type.GetMethod returns null when no public Add takes exactly this type, so the next
			// line then throws.
			MethodInfo miAdd = collectionType.GetMethod("Add", new Type[] { itemType });
			// The adder converts to the parameter type of the chosen Add, which can differ from
			// the item or element type.
			itemType = miAdd.GetParameters()[0].ParameterType;

			ParameterExpression targetComplex = Expression.Parameter(typeof(Object), "target");
			ParameterExpression valueComplex = Expression.Parameter(typeof(Object), "value");

			// Each call compiles a new expression tree, so callers that add often should keep the
			// returned delegate.
			return Expression.Lambda<Action<object, object>>(
				Expression.Call(
					Expression.Convert(targetComplex, collectionType),
					miAdd,
					Expression.Convert(valueComplex, itemType)
					),
				targetComplex,
				valueComplex).Compile();
		}
		/// <summary>
		/// Determines whether the given type is Nullable.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns>True if the type is Nullable, false otherwise.</returns>
		public static bool IsNullable(this Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		/// <summary>
		/// Get attribute.
		/// </summary>
		/// <param name="provider">Provider.</param>
		/// <param name="inherit">Inherit.</param>
		/// <typeparam name="T">Attribute.</typeparam>
		/// <returns> Attribute.</returns>
		public static T ResolveAttribute<T>(this ICustomAttributeProvider provider, bool inherit)
			where T : Attribute
		{
			// GetCustomAttributes with a type filter returns an array of that attribute type, so
			// the cast holds.
			var attributes = (T[])provider.GetCustomAttributes(typeof(T), inherit);
			if (attributes.Length == 0)
			{
				return null; // no attribute found
			}

			// if attribute has found then use first one
			return attributes[0];
		}

		/// <summary>
		/// Get type IEnumerable type.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <returns> Type IEnumerable.</returns>
		public static Type FindIEnumerable(Type type)
		{
			// A string is excluded even though it implements IEnumerable<char>, so it is never
			// treated as a collection.
			if (type == null || type == typeof(string))
			{
				return null;
			}

			if (type.IsArray)
			{
				return typeof(IEnumerable<>).MakeGenericType(type.GetElementType());
			}

			if (type.IsGenericType)
			{
				// For a generic type such as List<int>, this tries IEnumerable<int> for each type
				// argument and keeps the first one the type implements.
				var arguments =
					type.GetGenericArguments().Select(arg => typeof(IEnumerable<>).MakeGenericType(arg));
				var ie = arguments.FirstOrDefault(arg => arg.IsAssignableFrom(type));
				if (ie != null)
				{
					return ie;
				}
			}

			// Interfaces are searched recursively, so a collection found only through an inherited
			// interface still resolves.
			var types = type.GetInterfaces();
			if (types.Length > 0)
			{
				var inter = types
					.Select(FindIEnumerable)
					.FirstOrDefault(it => it != null);
				if (inter != null)
				{
					return inter;
				}
			}

			if (type.BaseType != null && type.BaseType != typeof(object))
			{
				return FindIEnumerable(type.BaseType);
			}

			return null;
		}
		/// <summary>
		/// Get item type
		/// </summary>
		/// <param name="type"> Type.</param>
		/// <returns> Item type.</returns>
		public static Type GetItemType(Type type)
		{
			// Throws NullReferenceException when the type is neither an array nor an
			// IEnumerable<T>, because FindIEnumerable then returns null.
			return type.IsArray ? type.GetElementType() : FindIEnumerable(type).GetGenericArguments()[0];
		}
	}
}
