using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	using Resources = GrapeCity.ActiveReports.Export.Html.DDR.Resources;

	/// <summary>
	/// Shows true and false in the property grid by the export's resource texts (True/False), the invariant
	/// names where a text is missing.
	/// </summary>
	internal sealed class LocalizedBooleanConverter : BooleanConverter
	{
		private static string GetText(bool value) => (value ? Resources.True : Resources.False) ?? (value ? bool.TrueString : bool.FalseString);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
			{
				if (string.Equals(text, GetText(true), StringComparison.CurrentCultureIgnoreCase))
					return true;
				if (string.Equals(text, GetText(false), StringComparison.CurrentCultureIgnoreCase))
					return false;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is bool b && destinationType == typeof(string))
				return GetText(b);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
