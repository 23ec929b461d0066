/*
 * Declares two property marker attributes and a helper that reads a property by name, taking that
 * name from a lambda such as `_ => grid.Rows`. The lambda is never compiled or run; only its
 * member expression is inspected, so a null captured variable is harmless.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Use to mark any chart item properties you don't want to be serialized into XML
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class GraphXmlNonSerializableAttribute : Attribute
	{
	}
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class PropertyTagAttribute : Attribute
	{
	}
}

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class PropertyValueHelper
	{
		public static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
		{
			if (component == null) return default(TProperty);

			var prop = GetProperty(component, propertyLambda);
			return (prop == null) ? default(TProperty) : (TProperty)prop.GetValue(component);
		}

		private static PropertyInfo GetProperty<T0, T1>(object o, Expression<Func<T0, T1>> exp)
		{
			MemberExpression body = exp.Body as MemberExpression;
			// Null when the body is not a plain member access, such as a method call or a boxing
			// conversion.
			if (body == null)
			{
				return null;
			}

			PropertyInfo member = body.Member as PropertyInfo;
			if (member == null)
			{
				return null;
			}

			// Looks up the name on the object's runtime type rather than T0, so any object with a
			// same-named public property matches.
			return o.GetType().GetProperty(member.Name);
		}
	}
}
