/*
 * Moves property values between objects and strings through TypeDescriptor metadata. ApplyDefaults
 * and SetValue write properties, parsing strings with FromString, which prefers a TypeConverter
 * named in the property's TypeConverterAttribute and otherwise falls back to Convert.ChangeType.
 * ToNameValueCollection goes the other way and turns every property into a string. Ctx is a
 * minimal ITypeDescriptorContext passed to converters so they can see the property and, when
 * producing strings, the instance.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    public static class ObjectExtensions
    {
        public static void ApplyDefaults<TObject>(this TObject obj)
        {
            // Properties come from the static type TObject, not the runtime type, so when called
            // through a base type the properties of the derived class are skipped.
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof(TObject)).OfType<PropertyDescriptor>())
            {
                var attribute = prop.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;

                if(attribute == null) continue;

                // String defaults are parsed against the property type; for example,
                // [DefaultValue("12")] on an int property becomes 12 through ChangeType.
                // Non-string defaults are assigned as they are.
                if (attribute.Value is string stringValue)
                {
                    var value = FromString(prop, stringValue);
                    prop.SetValue(obj, value);
                }
                else
                {
                    prop.SetValue(obj, attribute.Value);
                }
            }
        }

        public static void SetValue<TObject>(this TObject obj, PropertyDescriptor prop, string value)
        {
            prop.SetValue(obj, FromString(prop, value));
        }
        private static object FromString(PropertyDescriptor propertyDescriptor, string stringValue)
        {
            // Null or empty input is allowed only for reference-type properties; value-type
            // properties throw instead of receiving a default.
            if (string.IsNullOrEmpty(stringValue) && !propertyDescriptor.PropertyType.IsClass)
                throw new ArgumentOutOfRangeException(nameof(stringValue), "Value can't be null or empty");

            var converterAttribute = propertyDescriptor.Attributes[typeof(TypeConverterAttribute)] as TypeConverterAttribute;

            if(converterAttribute != null && !string.IsNullOrEmpty(converterAttribute.ConverterTypeName))
            {
                // Type.GetType resolves the converter by name; if the name does not resolve, or
                // the converter rejects strings or returns null, parsing falls back to ChangeType.
                var type = Type.GetType(converterAttribute.ConverterTypeName);

                if (type != null)
                {
                    var converter = (TypeConverter)Activator.CreateInstance(type);

                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        // The converter parses with the current culture, but the fallback uses the
                        // invariant culture, so the fallback reads "1.5" as 1.5 on any machine.
                        var value = converter.ConvertFrom(new Ctx(null, propertyDescriptor), CultureInfo.CurrentCulture, stringValue);
                        if (value != null)
                        {
                            return value;
                        }
                    }
                }
            }
            // ChangeType requires an IConvertible target and throws on text it cannot parse.
            return Convert.ChangeType(stringValue, propertyDescriptor.PropertyType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses the runtime type of obj, and a null obj yields an empty collection. Null values
        /// become "" and strings are copied as they are; other values go through the property's
        /// converter when it can produce a string, for example true gives "True", and otherwise
        /// through ToString.
        /// </summary>
        public static NameValueCollection ToNameValueCollection(this object obj)
        {
            NameValueCollection nvc = new NameValueCollection();

            if(obj == null) return nvc;

            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(obj.GetType()).OfType<PropertyDescriptor>())
            {
                var key = prop.Name;
                var val = prop.GetValue(obj);
                if(val == null)
                {
                    nvc[key] = "";
                }
                else if(val as string != null)
                {
                    nvc[key] = (string)val;
                }
                else
                {
                    var ctx = new Ctx(obj, prop);
                    var converter = prop.Converter;
                    if (converter != null && converter.CanConvertTo(ctx, typeof(string)))
                    {
                        nvc[key] = converter.ConvertToString(ctx, val);
                    }
                    else
                    {
                        nvc[key] = (prop.GetValue(obj) ?? "").ToString();
                    }
                }
            }

            return nvc;
        }

        /// <summary>
        /// Container is never set, so it stays null; GetService always returns null, so converters
        /// get no services, and OnComponentChanging always allows the change.
        /// </summary>
        private class Ctx : ITypeDescriptorContext
        {
            public Ctx(object instance, PropertyDescriptor propDesc)
            {
                this.Instance = instance;
                this.PropertyDescriptor = propDesc;
            }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get; private set; }

            #region ITypeDescriptorContext Members

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            #endregion

            #region IServiceProvider Members

            public object GetService(Type serviceType)
            {
                return null;
            }

            #endregion

        }
    }
}
