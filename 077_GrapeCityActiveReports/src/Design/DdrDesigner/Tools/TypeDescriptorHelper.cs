/*
 * Builds a PropertyDescriptor for a property picked by a lambda, copying the descriptor found on
 * the static type T and adding the given attributes.
 */
using System;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal static class TypeDescriptorHelper
	{
		public static System.ComponentModel.PropertyDescriptor CreatePropertyDescriptor<T, TValue>(this T item, Expression<Func<T, TValue>> expression, params Attribute[] attributes)
		{
			// The lambda body must be a plain member access such as x => x.Name; any other body
			// throws on this cast.
			var memberInfo = ((MemberExpression)expression.Body).Member;
			var origPropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(typeof(T))[memberInfo.Name];
			return System.ComponentModel.TypeDescriptor.CreateProperty(typeof(T), origPropertyDescriptor, attributes);
		}
	}
}
