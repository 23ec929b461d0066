/*
 * Reads a property value from any object, using a lambda such as gl => gl.Rows only to name the
 * property. The value is found by reflection on the target's runtime type. It returns
 * default(TValue) when the target is null, when the lambda body is not a plain property access, or
 * when no public property has that name.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal abstract class PropertyExpressionHelper
    {
        public static TValue GetPropertyValue<TItem, TValue>(object target, Expression<Func<TItem, TValue>> selector)
        {
            if (target != null)
            {
                PropertyInfo property = FindProperty(target, selector);
                if (property != null)
                    return (TValue)property.GetValue(target);
            }
            return default(TValue);
        }

        private static PropertyInfo FindProperty<TItem, TValue>(object target, Expression<Func<TItem, TValue>> selector)
        {
            MemberExpression memberExpression = selector.Body as MemberExpression;
            if (memberExpression != null)
            {
                PropertyInfo property = memberExpression.Member as PropertyInfo;
                if (property != null)
                    return target.GetType().GetProperty(property.Name);
            }
            return null;
        }
    }
}
