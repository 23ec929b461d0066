using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.Data.ExpressionInfo.Compilation
{
	/// <summary>
	/// Converts an argument of a dynamic call to the type of the parameter that takes it, by the
	/// conversions that DynamicDispatch accepts when it picks an overload: numbers and enums to
	/// each other, values to and from strings, strings and char arrays, and cast operators of the
	/// argument's type. Written from its callers.
	/// </summary>
	internal static class TypeConversion
	{
		private static readonly MethodInfo ToTypeMethod = typeof(TypeConversion).GetMethod(nameof(ToType));

		public static object ToType(object value, Type type)
		{
			if (type.IsByRef)
				type = type.GetElementType();
			if (value == null || type.IsInstanceOfType(value))
				return value;
			type = Nullable.GetUnderlyingType(type) ?? type;

			if (type == typeof(string) && value is char[] chars)
				return new string(chars);
			if (type == typeof(char[]) && value is string text)
				return text.ToCharArray();

			var cast = value.GetType().GetMethods(BindingFlags.Static | BindingFlags.Public)
				.FirstOrDefault(m => m.ReturnType == type && (m.Name == "op_Implicit" || m.Name == "op_Explicit"));
			if (cast != null)
				return cast.Invoke(null, new[] { value });

			if (type.IsEnum)
				return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
			if (type == typeof(string))
				return value.ToString();
			return Convert.ChangeType(value, type);
		}

		/// <summary>
		/// An expression that converts the object that <paramref name="value"/> gives to
		/// <paramref name="type"/>.
		/// </summary>
		public static Expression MakeExpression(Expression value, Type type)
		{
			if (type.IsByRef)
				type = type.GetElementType();
			return Expression.Convert(Expression.Call(ToTypeMethod, value, Expression.Constant(type, typeof(Type))), type);
		}
	}
}
