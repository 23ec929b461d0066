/*
 * Lets design-time tooling turn a style sheet rule into either a constructor call for code
 * serialization or a short display string. ConvertTo wraps the value in StyleSheetRuleAccessor,
 * which reads CSSText, ClassName and the parent rule's ClassName by reflection. Whether a parent
 * class name comes back decides which StyleSheetRule constructor gets described.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq.Expressions;
using System.Reflection;
using MivoVia;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class StyleSheetRuleConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor is what designer serializers use to write out a constructor call
            // that rebuilds the object.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }

            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // A null value has no properties to read, so the base converter handles it.
            if (value is null)
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            // The accessor looks properties up on the value's runtime type by name, so a missing
            // property yields null rather than an exception.
            var wrapper = new StyleSheetRuleAccessor(value);

            if (destinationType == typeof(InstanceDescriptor))
            {
                // A non-null parent class name picks the three-string constructor (CSS text, class
                // name, parent class name); otherwise the two-string one is used.
                if (wrapper.ParentClassName != null)
                {
                    var titleConstructor = new[] { typeof(string), typeof(string), typeof(string) };
                    var ctor = typeof(StyleSheetRule).GetConstructor(titleConstructor);
                    // If no matching constructor exists, control falls through to the string check
                    // and then to the base conversion.
                    if (ctor != null)
                    {
                        return new InstanceDescriptor(ctor, new object[] { wrapper.CSSText, wrapper.ClassName, wrapper.ParentClassName });
                    }
                }
                else
                {
                    var titleConstructor = new[] { typeof(string), typeof(string) };
                    var ctor = typeof(StyleSheetRule).GetConstructor(titleConstructor);
                    if (ctor != null)
                    {
                        return new InstanceDescriptor(ctor, new object[] { wrapper.CSSText, wrapper.ClassName });
                    }
                }
            }

            if (destinationType == typeof(string))
            {
                // The display text includes only the class name, not the CSS text.
                return $"Connection String: {wrapper.ClassName}";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        private class StyleSheetRuleAccessor
        {
            private readonly object _wrapper;

            public StyleSheetRuleAccessor(object wrapper)
            {
                this._wrapper = wrapper;
            }

            public string CSSText => GetPropertyValue(_wrapper, (StyleSheetRule rule) => rule.CSSText);

            public string ClassName => GetPropertyValue(_wrapper, (StyleSheetRule rule) => rule.ClassName);

            public string ParentClassName
            {
                get
                {
                    // The parent rule is read as a plain object, so any parent type works as long
                    // as it has a ClassName property.
                    var parentRule = GetPropertyValue<StyleSheetRule, object>(_wrapper, (StyleSheetRule rule) => rule.ParentStyleSheetRule);
                    return parentRule == null ? null : GetPropertyValue(parentRule, (IStyleSheetRule rule) => rule.ClassName);
                }
            }

            /// <summary>
            /// Returns default (null for strings) when the component is null or the lambda does not
            /// name a property that the component's type has.
            /// </summary>
            private static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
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

            private static PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
            {
                // Only a direct member access such as rule => rule.ClassName gives a name to look
                // up; any other lambda body yields null.
                if (!(propertyLambda.Body is MemberExpression member))
                {
                    // not a property 
                    return null;
                }

                if (!(member.Member is PropertyInfo propInfo))
                {
                    // not a property 
                    return null;
                }

                // Only the property name from the lambda is used, so the lookup runs against the
                // component's actual type and not against TSource.
                return component.GetType().GetProperty(propInfo.Name);
            }
        }
    }
}
