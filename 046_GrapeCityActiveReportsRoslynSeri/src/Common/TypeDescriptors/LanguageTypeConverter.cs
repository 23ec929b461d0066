/*
 * Converts the Language property between CultureInfo and text for the property grid. Null stands
 * for the default language and is shown as the default-language text; other cultures round-trip
 * through their DisplayName. The dropdown offers null first, then every specific culture sorted by
 * display name. The list is built once per converter and reused, and it is not exclusive, so typed
 * text is also accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal class LanguageTypeConverter : TypeConverter
	{
		private StandardValuesCollection _standardValues;

		/// <summary>
		/// Shared instance returned by LanguagePropertyDescriptor.Converter, so the cached standard
		/// values are built once for all uses.
		/// </summary>
		public static LanguageTypeConverter Instance { get; } = new LanguageTypeConverter();

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string strValue)
			{
				// Empty text and the default-language text both mean no language and map to null.
				if (string.IsNullOrEmpty(strValue) || strValue == LanguagePropertyDescriptor.DefaultLanguage)
					return null;

				// Only match by display name, cultures can have same native names.
				return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
					.FirstOrDefault(x => x.DisplayName == strValue);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Null prints as the default-language text, the counterpart of the mapping in
				// ConvertFrom.
				if (value == null)
					return LanguagePropertyDescriptor.DefaultLanguage;

				if (value is CultureInfo c)
					return c.DisplayName;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Not exclusive: the grid accepts typed text, and ConvertFrom looks it up by display
			// name.
			return false;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_standardValues == null)
			{
				var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
				var values = new List<CultureInfo>(cultures.Length + 1);
				// Null goes first so the default language heads the list, followed by the cultures
				// sorted by DisplayName.
				values.Add(null);
				values.AddRange(cultures.OrderBy(x => x.DisplayName));
				_standardValues = new StandardValuesCollection(values);
			}

			return _standardValues;
		}
	}
}
