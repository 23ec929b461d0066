/*
 * Creates a property descriptor for a property picked by a lambda, with extra attributes layered
 * over the property's existing ones.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Converters;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal static class TypeDescriptorHelper
    {
        public static PropertyDescriptor CreatePropertyDescriptor<T, TValue>(this T instance, Expression<Func<T, TValue>> e, params Attribute[] propertyAttributes)
        {
            // The lambda body must be a direct member access such as x => x.Width; any other
            // expression makes this cast throw InvalidCastException.
            var memberInfo = ((MemberExpression) e.Body).Member;
            // Looks the name up on the static type T, not on the runtime type of the instance.
            var pd = TypeDescriptor.GetProperties(typeof (T))[memberInfo.Name];
            return TypeDescriptor.CreateProperty(typeof(T), pd, propertyAttributes);
        }
    }
}
