/*
 * Type converter that lets an Encoding setting, such as the CSV export's Encoding, be read from
 * and written to strings. An empty marker attribute is also placed on settings such as
 * RowsDelimiter.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Export.Xml.Internal
{
	internal class EncodingConverter : TypeConverter
	{
		private static TypeConverter.StandardValuesCollection StandardValues;

		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) =>
			sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

		/// <summary>
		/// Matches the display name first, which is what ConvertTo writes, so a round trip lands
		/// here. Otherwise a null or empty name gives null, and any other string goes to
		/// Encoding.GetEncoding, which takes registered names such as "UTF-8" and throws for
		/// unknown ones.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var name = value as string;
			var encodingInfo = Encoding.GetEncodings().FirstOrDefault(x => x.GetEncoding().EncodingName == name);
			if (encodingInfo != null)
			{
				return encodingInfo.GetEncoding();
			}
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			return Encoding.GetEncoding(name);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) =>
			destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			if (value is Encoding encoding && destinationType == typeof(string))
			{
				return encoding.EncodingName;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		/// <summary>
		/// The list is built once and kept in a static field. Because GetStandardValuesExclusive
		/// returns true, choices are limited to this list.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
			StandardValues
				?? (StandardValues = new TypeConverter.StandardValuesCollection(Encoding.GetEncodings().Select(x => x.GetEncoding()).ToArray()));

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;
	}

	internal class NonEmptyAttribute : System.Attribute
	{
	}
}
