using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Export.Xml.Internal
{
	/// <summary>
	/// Lets a property grid edit an Encoding property as its web name (utf-8, us-ascii, ...).
	/// </summary>
	internal sealed class EncodingTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
			sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
			value is string name ? Encoding.GetEncoding(name) : base.ConvertFrom(context, culture, value);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
			value is Encoding encoding && destinationType == typeof(string) ? encoding.WebName : base.ConvertTo(context, culture, value, destinationType);
	}
}
