/*
 * Enum converter that shows each value as the text of its DescriptionAttribute, or as its name
 * when none is found, and parses that text back to the value. A per-culture table mapping text to
 * value is built on first use from the standard values and then cached. Strings not in the table,
 * and inputs that are not strings, go to the base EnumConverter. The static constructor calls
 * EmbeddedResourceManager.InjectTo on Resources before any instance is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal class LocalizedEnumConverter : System.ComponentModel.EnumConverter
	{
		static LocalizedEnumConverter()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		readonly Dictionary<CultureInfo, EnumLookupTable> _lookupTables = new Dictionary<CultureInfo, EnumLookupTable>();

		public LocalizedEnumConverter(Type type)
			: base(type)
		{
		}

		private EnumLookupTable GetLookupTable(CultureInfo culture)
		{
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}

			EnumLookupTable result;
			if (!_lookupTables.TryGetValue(culture, out result))
			{
				result = new EnumLookupTable();
				foreach (object value in base.GetStandardValues())
				{
					string valueText = GetValueText(culture, value);
					// A description that resolves to null, such as a resource key with no entry,
					// is left out of the reverse table, so that value parses only through the base
					// converter.
					if (valueText != null)
					{
						result.Add(valueText, value);
					}
				}
				_lookupTables.Add(culture, result);
			}
			return result;
		}

		private string GetValueText(CultureInfo culture, object value)
		{
			// The text comes from the value's own runtime type, not from the type given to the
			// constructor.
			var type = value.GetType();
			return GetDescription(type, value.ToString());
		}

		private string GetDescription(Type enumType, string name)
		{
			try
			{
				// Only members declared by the enum itself are considered. A missing member or a
				// missing attribute throws, the catch swallows it, and the name is returned. For
				// example, Compression.Lzw has no attribute and shows as "Lzw", while
				// Compression.Rle shows the resource text stored under "Compression_Rle".
				return
					((DescriptionAttribute)
					 enumType.GetMember(name).FirstOrDefault(m => m.DeclaringType == enumType).GetCustomAttributes(
						 typeof(DescriptionAttribute), false)[0]).Description;
			}
			catch
			{
			}
			return name;
		}

		private object GetValue(CultureInfo culture, string text)
		{
			object result = null;
			GetLookupTable(culture).TryGetValue(text, out result);
			return result;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return GetValue(culture, (string)value) ?? base.ConvertFrom(context, culture, value);
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null)
			{
				if (destinationType == typeof(string))
				{
					return GetValueText(culture, value);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		private class EnumLookupTable : Dictionary<string, object>
		{
		}
	}
}
