/*
 * ValueMapAttribute attaches a name-to-value map to a property. MappedEnumConverter consults that
 * map so values are displayed and parsed by the map's names, and falls back to an EnumConverter
 * for the property's type when no entry matches. Conversion to string uses the key of the first
 * entry whose value equals the input; conversion from string looks the key up directly. Standard
 * values come from the enum type, not from the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // Wraps supplied values map used during enum value conversion
    internal sealed class ValueMapAttribute : Attribute
    {
        public ValueMapAttribute(IDictionary<string, object> map)
        {
            Map = map;
        }

        public IDictionary<string, object> Map { get; private set; }
    }

    // Converts enum values using supplied optionslist
    internal sealed class MappedEnumConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor and Enum[] are reported as supported, in addition to whatever the
            // base TypeConverter supports.
            if (destinationType == typeof(InstanceDescriptor) ||
                destinationType == typeof(Enum[]))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string) ||
                sourceType == typeof(Enum[]))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (context != null && value != null && destinationType == typeof(string))
            {
                if (context.PropertyDescriptor.Attributes[typeof(ValueMapAttribute)] is ValueMapAttribute attr)
                {
                    // With duplicate values, the first entry in enumeration order wins; when
                    // nothing matches, the key is null and conversion falls through.
                    var reversed = attr.Map.FirstOrDefault(x => Equals(x.Value, value));
                    if (!string.IsNullOrEmpty(reversed.Key))
                        return reversed.Key;
                }
            }

            // With a context, unmatched values are converted by an EnumConverter built for the
            // property's own type.
            if (context != null)
                return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);

            // Without a context, there is no property type to build an EnumConverter from, so the
            // base TypeConverter handles the value.
            return base.ConvertTo(null, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var strVal = value as string;

            // Empty strings and non-string values skip the map.
            if (context != null && value is string && !string.IsNullOrEmpty(strVal))
            {
                if (context.PropertyDescriptor.Attributes[typeof(ValueMapAttribute)] is ValueMapAttribute attr &&
                    attr.Map.TryGetValue(strVal, out var literal))
                    return literal;
            }

            // Reads context.PropertyDescriptor, so this fallback requires a non-null context.
            return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The list contains the enum's values, not the map's entries; mapped names appear only
            // when each value is formatted through ConvertTo.
            return new EnumConverter(context.PropertyDescriptor.PropertyType).GetStandardValues(context);
        }
    }
}
