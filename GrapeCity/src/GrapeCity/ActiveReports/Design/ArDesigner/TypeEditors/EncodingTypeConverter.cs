/*
 * Converts between a code page number and a display string made of the encoding's display name and
 * its code page, and offers every installed encoding as an exclusive list. The static constructor
 * builds both lookup maps once from Encoding.GetEncodings. As a result, the string shown for a
 * code page is exactly the key that converts back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal class EncodingTypeConverter : TypeConverter
	{
		private static readonly IDictionary<string, int> EncodingToCodePageMap;
		private static readonly IDictionary<int, string> CodePageToEncodingMap;

		static EncodingTypeConverter()
		{
			// The reverse map is sorted, so GetStandardValues lists code pages in ascending order.
			// Add throws on a repeated key, which would make type initialization fail.
			EncodingToCodePageMap = new Dictionary<string, int>();
			CodePageToEncodingMap = new SortedDictionary<int, string>();
			foreach (var encodingInfo in Encoding.GetEncodings())
			{
				int codePage = encodingInfo.CodePage;
				// For example, code page 1252 becomes its display name followed by a space and
				// 1252.
				string name = encodingInfo.DisplayName + " " + codePage;
				EncodingToCodePageMap.Add(name, codePage);
				CodePageToEncodingMap.Add(codePage, name);
			}
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			int codePage;
			string encodingString = value as string;
			// Returns the int code page for a known string; null, empty or unknown text gives null
			// instead of throwing.
			if (!string.IsNullOrEmpty(encodingString))
			{
				if (EncodingToCodePageMap.TryGetValue(encodingString, out codePage))
					return codePage;
			}
			return null;
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.EncodingTypeConverterArgumentError);
			}

			if (destinationType == typeof(string))
			{
				if (value is int)
				{
					string encodingName;
					// Code pages that are not in the map fall through to the base conversion.
					if (CodePageToEncodingMap.TryGetValue((int)value, out encodingName))
						return encodingName;
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The standard values are the code page numbers themselves; the grid shows them as
			// text through ConvertTo.
			return new StandardValuesCollection(new List<int>(CodePageToEncodingMap.Keys));
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so only listed code pages can be picked.
			return true;
		}
	}
}
