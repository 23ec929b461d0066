/*
 * Makes a property grid show an object of type T as its type name in parentheses. The object stays
 * expandable, and every other conversion is left to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal sealed class LabelStubConverter<T> : ExpandableObjectConverter
	{
		private const string DecorationFormat = "({0})";

		public override bool CanConvertTo(ITypeDescriptorContext desc, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertTo(desc, sourceType);
		}

		public override object ConvertTo(
			ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			// For T = ParametersPanel this yields "(ParametersPanel)".
			return destType == typeof (string) && value is T
				? string.Format(DecorationFormat, typeof(T).Name)
				: base.ConvertTo(context, culture, value, destType);
		}
	}
}
