using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	/// <summary>
	/// Type converter of the PDF export enums: a value is shown as the text of its DescriptionAttribute (the
	/// LocalizedDescription of the member) when it has one, and as its name otherwise; either text converts back.
	/// Invariant-culture conversions (settings that are stored) keep the names.
	/// Subclasses may order the standard values through <see cref="EnumConverter.Comparer"/>. Written for this tree
	/// from its callers (the TypeConverter attributes of the 074 enums, PdfVersionConverter).
	/// </summary>
	internal class EnumTypeConverter : EnumConverter
	{
		public EnumTypeConverter(Type type) : base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && !IsInvariant(culture) && value != null && value.GetType() == EnumType && Enum.IsDefined(EnumType, value))
			{
				var description = GetDescription(Enum.GetName(EnumType, value));
				if (!string.IsNullOrEmpty(description))
					return description;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text && !IsInvariant(culture))
			{
				text = text.Trim();
				foreach (var name in Enum.GetNames(EnumType))
				{
					if (string.Equals(GetDescription(name), text, StringComparison.CurrentCultureIgnoreCase))
						return Enum.Parse(EnumType, name);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		private static bool IsInvariant(CultureInfo culture)
		{
			return culture != null && culture.Equals(CultureInfo.InvariantCulture);
		}

		private string GetDescription(string name)
		{
			var field = EnumType.GetField(name);
			var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
			return attribute?.Description;
		}
	}
}
