/*
 * Defines two marker attributes for properties and a helper that reads a property's value through
 * reflection from a lambda that selects it. GetPropertyValue relies on FindProperty, which takes
 * the property name from the lambda and looks it up on the component's runtime type. A null
 * component, or a lambda that is not a property access, yields the default of TProperty.
 */
namespace GrapeCity.ActiveReports.Chart {
    using System;
    using System.Reflection;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    
    
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GraphXmlNonSerializableAttribute : Attribute {
        public GraphXmlNonSerializableAttribute() {
        }
    }
}
namespace GrapeCity.ActiveReports.Chart.Attributes {
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    
    
    [AttributeUsage(AttributeTargets.Property)]
    sealed class PropertyMarkerAttribute : Attribute {
        public PropertyMarkerAttribute() {
        }
    }

    abstract class PropertyValueHelper {
        public static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>>
            propertyLambda) {
            if (component == null) {
                return default(TProperty);
            }

            var found = FindProperty<TSource, TProperty>(component, propertyLambda);
            if (found != null) {
                // The cast throws if the value is not a TProperty, or if it is null and TProperty
                // is a value type.
                return (TProperty)found.GetValue(component);
            }

            return default(TProperty);
        }

        static PropertyInfo FindProperty<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda) {
            // Only a direct access such as x => x.Size qualifies; a lambda whose body is wrapped
            // in a conversion is not a MemberExpression and yields null.
            MemberExpression memberExpression = propertyLambda.Body as MemberExpression;
            if (memberExpression == null) {
                return null;
            }

            PropertyInfo property = memberExpression.Member as PropertyInfo;
            if (property == null) {
                return null;
            }

            // The lookup uses the runtime type, not TSource, so a same-named property on the
            // actual object is the one read.
            return component.GetType().GetProperty(property.Name);
        }
    }
}
