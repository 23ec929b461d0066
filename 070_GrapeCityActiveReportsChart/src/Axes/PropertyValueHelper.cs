/*
 * Reads a property from an object by taking the property name from a lambda such as x => x.Width
 * and looking that name up by reflection; a null object or a lambda that does not name a property
 * yields the default of TProperty.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;


namespace GrapeCity.ActiveReports.Chart.Axes
{
	internal abstract class PropertyValueHelper
	{
		public static TProperty GetPropertyValue<TSource, TProperty>(
			object component,
			Expression<Func<TSource, TProperty>> propertyLambda)
		{
			if (component == null)
			{
				return default(TProperty);
			}
			var propInfo = GetPropertyInfo(component, propertyLambda);
			if (propInfo != null)
			{
				return (TProperty)propInfo.GetValue(component);
			}
			return default(TProperty);
		}
		private static PropertyInfo GetPropertyInfo<T0, T1>(object component, Expression<Func<T0, T1>> propertyLambda)
		{
			var memberExpression = propertyLambda.Body as MemberExpression;
			if (memberExpression == null)
			{
				return null;
			}
			var property = memberExpression.Member as PropertyInfo;
			if (property == null)
			{
				return null;
			}
			// The lookup uses the object's runtime type, so the object need not be a TSource.
			return component.GetType().GetProperty(property.Name);
		}
	}
}
