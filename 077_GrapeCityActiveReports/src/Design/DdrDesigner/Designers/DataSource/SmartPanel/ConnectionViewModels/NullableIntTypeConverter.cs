/*
 * Lets a property grid edit an int? as text. Empty or non-string input becomes null, and any other
 * string goes through int.Parse, so "42" gives 42 while "4x" throws. ConvertTo returns the value's
 * ToString(), or an empty string for null, so null round-trips as blank.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class NullableIntTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(int) || destinationType == typeof(int?);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return value is string strValue && strValue.Length > 0 ? int.Parse(strValue) : (int?)null;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			string strValue = value?.ToString();
			return strValue ?? string.Empty;
		}
	}
}
