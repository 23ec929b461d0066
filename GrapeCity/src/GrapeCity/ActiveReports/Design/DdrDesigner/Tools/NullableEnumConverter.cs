/*
 * Shows an enum value whose integer value is -1 as an empty string. Every other value and every
 * other destination type goes through the standard EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class NullableEnumConverter : EnumConverter
	{
		public NullableEnumConverter(Type type)
			: base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is Enum && (int)value == -1)
					return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
