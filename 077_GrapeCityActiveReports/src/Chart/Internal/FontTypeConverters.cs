using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Text;
using System.Globalization;
using System.Text;
using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Chart.Drawing.FontStyle;
using GraphicsUnit = GrapeCity.ActiveReports.Chart.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Converts the chart's <see cref="Font"/> to and from text such as "Arial, 10pt, style=Bold, Italic"
	/// (name, size with unit, then the style flags), the text the chart serializer stores, and lets a
	/// property grid edit a font through its parts. Written from its callers: Font's converter
	/// attributes and ChartSerializer, which reads and writes fonts through <see cref="Converter"/>.
	/// </summary>
	public sealed class FontTypeConverters : TypeConverter
	{
		private const string StylePrefix = "style=";

		private static readonly string[] UnitNames = { "world", "display", "px", "pt", "in", "doc", "mm" };

		/// <summary>The instance the serializer uses.</summary>
		internal static readonly FontTypeConverters Converter = new FontTypeConverters();

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			text = text.Trim();
			if (text.Length == 0)
			{
				return null;
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			char separator = culture.TextInfo.ListSeparator[0];
			string name = text;
			float size = 8.25f;
			GraphicsUnit unit = GraphicsUnit.Point;
			FontStyle style = FontStyle.Regular;

			int nameEnd = text.IndexOf(separator);
			if (nameEnd >= 0)
			{
				name = text.Substring(0, nameEnd).Trim();
				string rest = text.Substring(nameEnd + 1).Trim();
				// The style list runs to the end of the text and may itself hold separators.
				int styleStart = rest.IndexOf(StylePrefix, StringComparison.OrdinalIgnoreCase);
				string sizeText = styleStart >= 0 ? rest.Substring(0, styleStart) : rest;
				sizeText = sizeText.Trim().TrimEnd(separator).Trim();
				if (sizeText.Length > 0)
				{
					ParseSize(sizeText, culture, out size, out unit);
				}
				if (styleStart >= 0)
				{
					foreach (string flag in rest.Substring(styleStart + StylePrefix.Length).Split(separator))
					{
						string flagName = flag.Trim();
						if (flagName.Length > 0)
						{
							style |= (FontStyle)Enum.Parse(typeof(FontStyle), flagName, true);
						}
					}
				}
			}
			return new Font(name, size, style, unit);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Font font = value as Font;
			if (destinationType != typeof(string) || font == null)
			{
				if (destinationType == typeof(string) && value == null)
				{
					return string.Empty;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			string separator = culture.TextInfo.ListSeparator + " ";
			StringBuilder text = new StringBuilder();
			text.Append(font.Name);
			text.Append(separator);
			text.Append(font.Size.ToString(culture));
			text.Append(UnitNames[(int)font.Unit]);
			if (font.Style != FontStyle.Regular)
			{
				text.Append(separator);
				text.Append(StylePrefix);
				// Flags enums print as "Bold, Italic"; the list separator of the culture is used instead.
				text.Append(font.Style.ToString().Replace(", ", separator));
			}
			return text.ToString();
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Builds a font from the parts a property grid edits; the font's own properties are read-only.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			if (propertyValues == null)
			{
				throw new ArgumentNullException("propertyValues");
			}
			FontStyle style = FontStyle.Regular;
			if (IsSet(propertyValues, "Bold")) style |= FontStyle.Bold;
			if (IsSet(propertyValues, "Italic")) style |= FontStyle.Italic;
			if (IsSet(propertyValues, "Underline")) style |= FontStyle.Underline;
			if (IsSet(propertyValues, "Strikeout")) style |= FontStyle.Strikeout;
			object charSet = propertyValues["GdiCharSet"];
			object vertical = propertyValues["GdiVerticalFont"];
			return new Font((string)propertyValues["Name"], (float)propertyValues["Size"], style, (GraphicsUnit)propertyValues["Unit"],
				charSet == null ? (byte)1 : (byte)charSet, vertical != null && (bool)vertical);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(value, attributes).Sort(new string[] { "Name", "Size", "Unit", "Bold", "Italic", "Strikeout", "Underline" });
		}

		private static bool IsSet(IDictionary values, string name)
		{
			object value = values[name];
			return value != null && (bool)value;
		}

		/// <summary>Reads "10pt", "12px", "0.5in" ...; a size without a unit is in points.</summary>
		private static void ParseSize(string text, CultureInfo culture, out float size, out GraphicsUnit unit)
		{
			int unitStart = text.Length;
			while (unitStart > 0 && char.IsLetter(text[unitStart - 1]))
			{
				unitStart--;
			}
			string unitName = text.Substring(unitStart).Trim();
			unit = GraphicsUnit.Point;
			if (unitName.Length > 0)
			{
				int index = Array.IndexOf(UnitNames, unitName.ToLowerInvariant());
				if (index < 0)
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Unknown font unit '{0}'.", unitName), "text");
				}
				unit = (GraphicsUnit)index;
			}
			size = float.Parse(text.Substring(0, unitStart).Trim(), NumberStyles.Float, culture);
		}

		/// <summary>
		/// Offers the names of the installed font families for <see cref="Font.Name"/>; any other name
		/// may still be typed.
		/// </summary>
		public sealed class FontNameConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				return value is string ? value : base.ConvertFrom(context, culture, value);
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return false;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				using (InstalledFontCollection fonts = new InstalledFontCollection())
				{
					ArrayList names = new ArrayList();
					foreach (System.Drawing.FontFamily family in fonts.Families)
					{
						names.Add(family.Name);
					}
					names.Sort(StringComparer.CurrentCultureIgnoreCase);
					return new StandardValuesCollection(names);
				}
			}
		}

		/// <summary>
		/// Offers the units a font size can be given in: all of <see cref="GraphicsUnit"/> but World and
		/// Display, which have no fixed size.
		/// </summary>
		public sealed class FontUnitConverter : EnumConverter
		{
			public FontUnitConverter() : base(typeof(GraphicsUnit))
			{
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				ArrayList units = new ArrayList();
				foreach (GraphicsUnit unit in Enum.GetValues(typeof(GraphicsUnit)))
				{
					if (unit != GraphicsUnit.World && unit != GraphicsUnit.Display)
					{
						units.Add(unit);
					}
				}
				return new StandardValuesCollection(units);
			}
		}
	}
}
