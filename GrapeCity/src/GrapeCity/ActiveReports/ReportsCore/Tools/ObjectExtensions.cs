using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    /// <summary>
    /// Class for working with the specified properties of an object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Sets the default values of object properties with DefaultValueAttribute.
        /// </summary>
        public static void ApplyDefaults<TObject>(this TObject obj)
        {
            // Properties are read from the static type TObject, not the runtime type, so
            // properties declared only on a derived class are skipped.
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof (TObject)).OfType<PropertyDescriptor>())
            {
                var attrib = (DefaultValueAttribute)prop.Attributes[typeof(DefaultValueAttribute)];
                if (attrib == null)
                    continue;
                // String defaults are parsed through the property's converter so a default written
                // as text can target a non-string property.
                var s = attrib.Value as string;
                if (s != null)
                {
                    var value = FromString(prop, s);
                    prop.SetValue(obj, value);
                    continue;
                }
                // Non-string defaults are assigned as they are; a type mismatch surfaces as an
                // exception from SetValue.
                prop.SetValue(obj, attrib.Value);
            }
        }

        /// <summary>
        /// Assign a value to property from the string, using the type converter (if any).
        /// </summary>
        public static void SetValue<TObject>(this TObject obj, PropertyDescriptor prop, string value)
        {
            prop.SetValue(obj, FromString(prop, value));
        }

        static object FromString(PropertyDescriptor prop, string stringValue)
        {
            // Empty text is rejected for value types because no conversion can yield a value for
            // them; reference types let the empty text pass on to conversion.
            if (string.IsNullOrEmpty(stringValue) && !prop.PropertyType.IsClass)
                throw new ArgumentOutOfRangeException("stringValue", "Value can't be null or empty");

            // if we have the type converter, we use it
            var converterAttr = (TypeConverterAttribute)prop.Attributes[typeof(TypeConverterAttribute)];
            // The converter is resolved from the attribute by type name; a name that Type.GetType
            // cannot resolve silently falls through to Convert.ChangeType.
            if (converterAttr != null && !string.IsNullOrEmpty(converterAttr.ConverterTypeName))
            {
                var converterType = Type.GetType(converterAttr.ConverterTypeName);
                if (converterType != null)
                {
                    var converter = (TypeConverter)Activator.CreateInstance(converterType);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        var ccontext = new DescriptorContext(null, prop);
                        // The converter parses with the current culture, while the fallback below
                        // uses the invariant culture, so the same text can parse differently
                        // depending on which path runs.
                        var value = converter.ConvertFrom(ccontext, CultureInfo.CurrentCulture, stringValue);
                        // A converter returning null is treated as "could not convert" and the
                        // fallback is tried.
                        if (value != null)
                            return value;
                    }
                }
            }
            
            // just in case convert is able to do the job
            return Convert.ChangeType(stringValue, prop.PropertyType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the public properties of an object into a collection of key-value pairs where the keys are property names and the values are the string representations of property values.
        /// All string conversion is performed via type converters defined on corresponding properties, hence if a property does not have a converter that must be able to convert to string, 
        /// it just returns an empty string. If value is null empty string is returned too.
        /// The resulting collection is called a properties bag.
        /// </summary>
        public static NameValueCollection ToNameValueCollection(this object obj)
        {
            var result = new NameValueCollection();
            if (obj == null)
                return result;

            // Unlike ApplyDefaults, this uses the runtime type, so all properties of the actual
            // object are included.
            foreach (PropertyDescriptor item in TypeDescriptor.GetProperties(obj.GetType()).OfType<PropertyDescriptor>())
            {
                var name = item.Name;
                var value = item.GetValue(obj);
                if (value == null)
                    result[name] = "";
                else
                {
                    // Strings are stored directly, bypassing any converter on the property.
                    var s = value as string;
                    if (s != null)
                        result[name] = s;
                    else
                    {
                        var context = new DescriptorContext(obj, item);
                        var converter = item.Converter;
                        // Without a converter able to produce a string, the value's ToString()
                        // result is used rather than an empty string.
                        if (converter != null && converter.CanConvertTo(context, typeof (string)))
                            result[name] = converter.ConvertToString(context, value);
                        else
                            result[name] = (item.GetValue(obj) ?? "").ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Minimal context passed to type converters; it carries only the instance and property,
        /// offers no services and never vetoes changes.
        /// </summary>
        class DescriptorContext : ITypeDescriptorContext
        {
            public DescriptorContext(object instance, PropertyDescriptor prop)
            {
                this.Instance = instance;
                this.PropertyDescriptor = prop;
            }

            public object Instance { get; private set; }

            public PropertyDescriptor PropertyDescriptor { get; private set; }

            public IContainer Container { get; private set; }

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
