/*
 * Lets a property grid edit a three-state bool? as text. ConvertFrom maps only the exact strings
 * "True" and "False" to true and false, and any other input, including lowercase or empty text and
 * non-strings, to null. ConvertTo writes a bool as "True" or "False" and anything else as an empty
 * string. The standard values offer true, false and null as the drop-down choices.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class NullableBoolTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(bool?) || destinationType == typeof(bool);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string nullableBoolValue = value as string;
			switch (nullableBoolValue)
			{
				case "True":
					return true;
				case "False":
					return false;
				default:
					return null;
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return value is bool ? ((bool)value ? "True" : "False") : string.Empty;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new object[] { true, false, null });
		}
	}
}
