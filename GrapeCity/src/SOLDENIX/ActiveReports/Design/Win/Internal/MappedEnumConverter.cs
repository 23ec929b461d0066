using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Mapped Enum Converter Class.
	/// </summary>
	internal sealed class MappedEnumConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether the specified converter can convert an object of the given type to the type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context that can be used to extract additional information about the environment from which this converter is being invoked.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents type you want to convert to.</param>
		/// <returns>true if this converter can convert from the specified type to the type you want to convert to, otherwise false.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
		{
			// These targets are accepted here even though ConvertTo gives them no special
			// handling.
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) ||
				destinationType == typeof(System.Enum[]))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Determines whether the specified converter can convert an object of the given type to the type of this converter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context that can be used to extract additional information about the environment from which this converter is being invoked.</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
		/// <returns>true if this converter can convert from the specified type to the type of this converter, otherwise false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
            if (sourceType == typeof(string) || sourceType == typeof(System.Enum[]))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo"/>. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value to.</param>
		/// <returns>The converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
            if (context != null && value != null && destinationType == typeof(string))
            {
                var attr = ((context.PropertyDescriptor.Attributes[typeof(EnumValueMapAttribute)]) as EnumValueMapAttribute);
                if (attr != null)
                {
                    // A reverse lookup by value: the first key whose value equals the enum wins,
                    // so with duplicate values the enumeration order decides.
                    string key = attr.Map.FirstOrDefault(by => object.Equals(by.Value, value)).Key;
                    // An empty key counts as no match and falls through to the plain enum name.
                    if (!string.IsNullOrEmpty(key))
                    {
                        return key;
                    }
                }
            }
            // The plain enum converter is built from the property's type, which needs a context;
            // without one the base converter is used.
            if (context != null)
            {
                return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);
            }
            return base.ConvertTo(null, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the specified value object to the specified type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">An optional <see cref="CultureInfo"/>. If not supplied, the current culture is assumed.</param>
		/// <param name="value">The <see cref="string"/> to convert.</param>
		/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var str = value as string;
			// Map keys are matched exactly by the dictionary's own comparer, and an empty string
			// never looks in the map.
			if(context != null && value is string && !string.IsNullOrEmpty(str))
			{
				EnumValueMapAttribute attr = context.PropertyDescriptor.Attributes[typeof(EnumValueMapAttribute)] as EnumValueMapAttribute;
				object enumVal;
				if(attr != null && attr.Map.TryGetValue(str, out enumVal))
				{
					return enumVal;
				}
			}
            // Unlike ConvertTo, this line reads context without checking for null.
            return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
            return true;
		}

		/// <summary>
		/// Gets a collection of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <returns>A standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
            // Only the enum members are offered, not the map's display names; ConvertTo later
            // turns each into its mapped name.
            return new EnumConverter(context.PropertyDescriptor.PropertyType).GetStandardValues(context);
		}
	}
}
