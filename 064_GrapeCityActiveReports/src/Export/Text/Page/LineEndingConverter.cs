using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Written from its callers (the CSV and XML settings' delimiters and quotation symbol): a delimiter is written as
	/// text with its control characters escaped ("\r\n" as \r\n, a tab as \t) and read back from that text; a char
	/// property takes the first character.
	/// </summary>
	internal sealed class LineEndingConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			=> sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			=> destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string text))
				return base.ConvertFrom(context, culture, value);
			var unescaped = text.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
			if (context?.PropertyDescriptor?.PropertyType == typeof(char))
				return unescaped.Length == 0 ? '\0' : unescaped[0];
			return unescaped;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string) || value == null)
				return base.ConvertTo(context, culture, value, destinationType);
			return value.ToString().Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
		}
	}
}
