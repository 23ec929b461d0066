using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Text;

namespace GrapeCity.ActiveReports.Document.Drawing.Internal
{
	/// <summary>
	/// Converts a report <see cref="Font"/> to and from text ("Arial, 10pt, style=Bold, Italic", the items joined by
	/// the culture's list separator) and to an <see cref="InstanceDescriptor"/>; shows Name, Size, Unit and the style
	/// flags as sub-properties. Written for this tree from its callers: Font's TypeConverter attribute and the
	/// section designers' FontWrapperConverter, which hand text and InstanceDescriptor conversions to it.
	/// </summary>
	public sealed class FontConverter : TypeConverter
	{
		private const string StylePrefix = "style=";

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);
			text = text.Trim();
			if (text.Length == 0)
				return null;
			if (culture == null)
				culture = CultureInfo.CurrentCulture;

			var separator = culture.TextInfo.ListSeparator[0];
			var parts = text.Split(separator);
			var name = parts[0].Trim();
			float size = 8.25f;
			var unit = GraphicsUnit.Point;
			var style = FontStyle.Regular;
			var i = 1;
			if (parts.Length > 1 && !parts[1].Trim().StartsWith(StylePrefix, StringComparison.OrdinalIgnoreCase))
			{
				var sizeText = parts[1].Trim();
				unit = ParseUnit(ref sizeText);
				size = float.Parse(sizeText, NumberStyles.Float, culture);
				i = 2;
			}
			for (; i < parts.Length; i++)
			{
				var item = parts[i].Trim();
				if (item.StartsWith(StylePrefix, StringComparison.OrdinalIgnoreCase))
					item = item.Substring(StylePrefix.Length);
				if (item.Length != 0)
					style |= (FontStyle)Enum.Parse(typeof(FontStyle), item, true);
			}
			return new Font(name, size, style, unit);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var font = value as Font;
			if (destinationType == typeof(string))
			{
				if (font == null)
					return string.Empty;
				if (culture == null)
					culture = CultureInfo.CurrentCulture;
				var separator = culture.TextInfo.ListSeparator + " ";
				var text = new StringBuilder();
				text.Append(font.Name).Append(separator);
				text.Append(font.Size.ToString(culture)).Append(UnitSuffix(font.Unit));
				if (font.Style != FontStyle.Regular)
					text.Append(separator).Append(StylePrefix).Append(font.Style.ToString());
				return text.ToString();
			}
			if (destinationType == typeof(InstanceDescriptor) && font != null)
			{
				var ctor = typeof(Font).GetConstructor(new[] { typeof(string), typeof(float), typeof(FontStyle), typeof(GraphicsUnit), typeof(byte), typeof(bool) });
				return new InstanceDescriptor(ctor, new object[] { font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			if (propertyValues == null)
				throw new ArgumentNullException(nameof(propertyValues));
			var old = context?.PropertyDescriptor?.GetValue(context.Instance) as Font;
			var name = propertyValues["Name"] as string ?? old?.Name ?? "Arial";
			var size = propertyValues["Size"] is float s ? s : old?.Size ?? 8.25f;
			var unit = propertyValues["Unit"] is GraphicsUnit u ? u : old?.Unit ?? GraphicsUnit.Point;
			var charSet = propertyValues["GdiCharSet"] is byte c ? c : old?.GdiCharSet ?? (byte)1;
			var vertical = propertyValues["GdiVerticalFont"] is bool v ? v : old?.GdiVerticalFont ?? false;
			var style = FontStyle.Regular;
			if (Flag(propertyValues, "Bold", old?.Bold)) style |= FontStyle.Bold;
			if (Flag(propertyValues, "Italic", old?.Italic)) style |= FontStyle.Italic;
			if (Flag(propertyValues, "Underline", old?.Underline)) style |= FontStyle.Underline;
			if (Flag(propertyValues, "Strikeout", old?.Strikeout)) style |= FontStyle.Strikeout;
			return new Font(name, size, style, unit, charSet, vertical);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(typeof(Font), attributes).Sort(new[] { "Name", "Size", "Unit", "Bold", "GdiCharSet", "GdiVerticalFont", "Italic", "Strikeout", "Underline" });
		}

		private static bool Flag(IDictionary values, string name, bool? old)
		{
			return values[name] is bool b ? b : old ?? false;
		}

		private static GraphicsUnit ParseUnit(ref string sizeText)
		{
			foreach (GraphicsUnit unit in new[] { GraphicsUnit.Point, GraphicsUnit.Pixel, GraphicsUnit.Inch, GraphicsUnit.Millimeter, GraphicsUnit.Document, GraphicsUnit.Display, GraphicsUnit.World })
			{
				var suffix = UnitSuffix(unit);
				if (sizeText.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
				{
					sizeText = sizeText.Substring(0, sizeText.Length - suffix.Length).Trim();
					return unit;
				}
			}
			return GraphicsUnit.Point;
		}

		private static string UnitSuffix(GraphicsUnit unit)
		{
			switch (unit)
			{
				case GraphicsUnit.Pixel: return "px";
				case GraphicsUnit.Inch: return "in";
				case GraphicsUnit.Millimeter: return "mm";
				case GraphicsUnit.Document: return "doc";
				case GraphicsUnit.Display: return "display";
				case GraphicsUnit.World: return "world";
				default: return "pt";
			}
		}
	}
}
