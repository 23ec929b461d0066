/*
 * Reflection helpers that move property values to and from strings via TypeDescriptor.
 * ApplyDefaults and SetValue write properties, parsing strings through FromString, which prefers a
 * TypeConverterAttribute converter and otherwise falls back to Convert.ChangeType.
 * ToNameValueCollection reads every property of an object back into name/string pairs. Both
 * directions pass the private Ctx as the converter context.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Visits the properties of the static type TObject, not the runtime type, and assigns only
        /// those carrying a DefaultValueAttribute. String defaults are parsed by FromString, so "5"
        /// for an int property becomes 5, while non-string defaults are assigned as they are.
        /// </summary>
        public static void ApplyDefaults<TObject>(this TObject obj)
        {
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof (TObject)).OfType<PropertyDescriptor>())
            {
                var defVal = (DefaultValueAttribute) prop.Attributes[typeof (DefaultValueAttribute)];
                if (defVal == null)
                    continue;
                var val = defVal.Value as string;
                if (val != null)
                {
                    var stringValue = FromString(prop, val);
                    prop.SetValue(obj, stringValue);
                }
                else
                {
                    prop.SetValue(obj, defVal.Value);
                }
            }
        }
        /// <summary>
        /// Parses value by the same rules as ApplyDefaults, so an empty string for a value-type
        /// property throws.
        /// </summary>
        public static void SetValue<TObject>(this TObject obj, PropertyDescriptor prop, string value)
        {
            prop.SetValue(obj, FromString(prop, value));
        }

        private static object FromString(PropertyDescriptor prop, string stringValue)
        {
            // Empty or null text is allowed only for reference-type properties; for an int
            // property it throws ArgumentOutOfRangeException.
            if (String.IsNullOrEmpty(stringValue) && !prop.PropertyType.IsClass)
                throw new ArgumentOutOfRangeException(nameof(stringValue), "Value can't be null or empty");
            var conv = (TypeConverterAttribute) prop.Attributes[typeof (TypeConverterAttribute)];
            if (conv != null && !String.IsNullOrEmpty(conv.ConverterTypeName))
            {
                // The converter type name must resolve through Type.GetType, and the type needs a
                // public parameterless constructor for Activator.CreateInstance; an unresolved
                // name falls through to ChangeType.
                var ct = Type.GetType(conv.ConverterTypeName);
                if (ct != null)
                {
                    var converter = (TypeConverter) Activator.CreateInstance(ct);
                    if (converter.CanConvertFrom(typeof (string)))
                    {
                        // The converter parses with the current culture and gets no instance in
                        // its context; a null result falls through to ChangeType.
                        var res = converter.ConvertFrom(new Ctx(null, prop), CultureInfo.CurrentCulture, stringValue);
                        if (res != null)
                            return res;
                    }
                }
            }
            // The fallback parses with the invariant culture, so "1.5" becomes 1.5 for a double
            // property whatever the current culture.
            return Convert.ChangeType(stringValue, prop.PropertyType, CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Uses the runtime type's properties, unlike ApplyDefaults. A null object yields an empty
        /// collection. A null property value is stored as an empty string and a string as itself;
        /// other values go through the property's converter when it can produce a string, and
        /// otherwise through ToString.
        /// </summary>
        public static NameValueCollection ToNameValueCollection(this object obj)
        {
            var res = new NameValueCollection();
            if (obj == null)
                return res;
            foreach (PropertyDescriptor prop in
                TypeDescriptor.GetProperties(obj.GetType()).OfType<PropertyDescriptor>())
            {
                var name = prop.Name;
                var value = prop.GetValue(obj);
                if (value == null)
                    res[name] = "";
                else
                {
                    var stringValue = value as string;
                    if (stringValue == null)
                    {
                        var ctx = new Ctx(obj, prop);
                        var converter = prop.Converter;
                        if (converter != null && converter.CanConvertTo(ctx, typeof (string)))
                            res[name] = converter.ConvertToString(ctx, value);
                        else
                            res[name] = (prop.GetValue(obj) ?? "").ToString();
                    }
                    else
                        res[name] = stringValue;
                }
            }
            return res;
        }

        /// <summary>
        /// Minimal converter context holding only the instance and the property: Container is never
        /// set, GetService returns null, and OnComponentChanging always returns true.
        /// </summary>
        private class Ctx : ITypeDescriptorContext
        {
            public Ctx(object instance, PropertyDescriptor propertyDescriptor)
            {
                Instance = instance;
                PropertyDescriptor = propertyDescriptor;
            }

            public object Instance
            {
                get;
                private set;
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get;
                private set;
            }

            public IContainer Container
            {
                get;
                private set;
            }

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public object GetService(Type serviceType)
            {
                return null;
            }
        }
    }
}
