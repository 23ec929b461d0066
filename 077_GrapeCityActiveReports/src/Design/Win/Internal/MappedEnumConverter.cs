/*
 * Shows enum properties in a grid with display names from the property's
 * StandardValueMapAttribute, falling back to an EnumConverter for the property's declared type.
 * ConvertTo maps a value to its first matching key and ConvertFrom maps a key back to its value.
 * The standard value list still comes from the enum itself, so each listed member is displayed
 * through the map.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Specialized converter which uses strings from StandardValueMapAttribute as enum values
	/// </summary>
	internal sealed class MappedEnumConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// InstanceDescriptor and Enum[] are advertised here, but the EnumConverter fallback
			// does the actual conversion.
			return destinationType == typeof(InstanceDescriptor) || destinationType == typeof(Enum[]) || base.CanConvertTo(context, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || sourceType == typeof(Enum[]) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (context != null)
			{
				if (value != null && destinationType == typeof(string))
				{
					var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(StandardValueMapAttribute)] as StandardValueMapAttribute;
					if (propertyValueListAttribute != null)
					{
						// Reverse lookup: the first map entry whose value equals the property
						// value wins; a null or empty key falls through to the enum name.
						var key = propertyValueListAttribute.Map.FirstOrDefault(e => Equals(e.Value, value)).Key;
						if (!string.IsNullOrEmpty(key))
						{
							return key;
						}
					}
				}
			}
			if (context != null)
			{
				return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);
			}
			// Without a context the property type is unknown, so the plain TypeConverter handles
			// the value.
			return base.ConvertTo(null, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string strValue = value as string;
			if (context != null && value is string && !string.IsNullOrEmpty(strValue))
			{
				var propertyValueListAttribute = context.PropertyDescriptor.Attributes[typeof(StandardValueMapAttribute)] as StandardValueMapAttribute;
				object newValue;
				// Keys match as the map's own comparer decides. An unknown or empty string goes to
				// the EnumConverter, so plain enum names still parse.
				if (propertyValueListAttribute != null && propertyValueListAttribute.Map.TryGetValue(strValue, out newValue))
				{
					return newValue;
				}
			}
			return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new EnumConverter(context.PropertyDescriptor.PropertyType).GetStandardValues(context);
		}
	}
}
