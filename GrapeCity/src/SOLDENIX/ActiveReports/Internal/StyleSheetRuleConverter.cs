/*
 * Lets designer serialization turn style sheet rules into an InstanceDescriptor or a string. For a
 * descriptor it uses the three-argument constructor (CSS text, class name, parent class name) when
 * the rule has a parent, and the two-argument one otherwise. Values are read through a nested
 * wrapper that looks properties up by name on the object's runtime type. The converter therefore
 * accepts any object exposing those property names, and yields null for names the object lacks.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class StyleSheetRuleConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) return true;
            if (destinationType == typeof(string)) return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            // A null value has nothing to describe, so the base converter handles it.
            if (value == null)
                return base.ConvertTo(context, culture, value, destinationType);

            var wrapper = new StyleSheetRuleWrapper(value);

            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                if (wrapper.ParentClassName != null)
                {
                    Type[] intArgs = { typeof(string), typeof(string), typeof(string) };
                    var cons = typeof(MivoVia.StyleSheetRule).GetConstructor(intArgs);
                    // If no matching constructor exists, the code falls through and ends in the
                    // base conversion, since the string check below does not match a descriptor
                    // request.
                    if (cons != null)
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(
                            cons, new object[] { wrapper.CSSText, wrapper.ClassName, wrapper.ParentClassName });
                }
                else
                {
                    Type[] intArgs = { typeof(string), typeof(string) };
                    var cons = typeof(MivoVia.StyleSheetRule).GetConstructor(intArgs);
                    if (cons != null)
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(
                            cons, new object[] { wrapper.CSSText, wrapper.ClassName });
                }
            }
            // The string form includes only the class name.
            if (destinationType == typeof(string))
                return string.Format("Connection String: {0}", wrapper.ClassName);

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Wraps an untyped rule object; every property read goes through reflection at the time of
        /// access, and nothing is cached.
        /// </summary>
        private class StyleSheetRuleWrapper
        {
            private readonly object _wrapper;

            public StyleSheetRuleWrapper(object wrapper)
            {
                _wrapper = wrapper;
            }
            public string CSSText
            {
                get
                {
                    // The lambda is never compiled or run, so the captured null variable is never
                    // dereferenced; only the property name in the lambda's body is used.
                    MivoVia.StyleSheetRule rule = null;
                    return GetPropertyValue<MivoVia.StyleSheetRule, string>(_wrapper, _ => rule.CSSText);
                }
            }

            public string ClassName
            {
                get
                {
                    MivoVia.StyleSheetRule rule = null;
                    return GetPropertyValue<MivoVia.StyleSheetRule, string>(_wrapper, _ => rule.ClassName);
                }
            }

            public string ParentClassName
            {
                get
                {
                    MivoVia.StyleSheetRule rule = null;
                    // The parent is read as object, and its class name is then looked up on the
                    // parent's own runtime type, so a parent of any type with a ClassName property
                    // works.
                    var parent = GetPropertyValue<MivoVia.StyleSheetRule, object>(_wrapper, _ => rule.ParentStyleSheetRule);
                    if (parent == null)
                        return null;
                    MivoVia.IStyleSheetRule irule = null;
                    return GetPropertyValue<MivoVia.IStyleSheetRule, string>(parent, _ => irule.ClassName);
                }
            }

            /// <summary>
            /// Returns the default (null for strings) when the component is null or has no property
            /// of that name; a property of an incompatible type makes the cast throw
            /// InvalidCastException.
            /// </summary>
            private static TProperty GetPropertyValue<TSource, TProperty>(object component, System.Linq.Expressions.Expression<Func<TSource, TProperty>> propertyLambda)
            {
                if (component == null)
                    return default(TProperty);

                var property = GetPropertyInfo(component, propertyLambda);
                if (property != null)
                    return (TProperty)property.GetValue(component);

                return default(TProperty);
            }

            private static System.Reflection.PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, System.Linq.Expressions.Expression<Func<TSource, TProperty>> propertyLambda)
            {
                // Only a plain member access in the lambda body yields a name; any other
                // expression makes this return null.
                if (!(propertyLambda.Body is System.Linq.Expressions.MemberExpression member))
                    return null;
                if (!(member.Member is System.Reflection.PropertyInfo propInfo))
                    return null;
                // Lookup is by name alone on the runtime type, not on TSource, so a same-named
                // property on an unrelated type is read too.
                return component.GetType().GetProperty(propInfo.Name);
            }
        }
    }
}
