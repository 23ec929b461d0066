using System;
using System.Collections;
using System.ComponentModel;

using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides conversion methods and supply standard values for float, where NaN is automatic
	/// number; the float counterpart of <see cref="DoubleConverterWithAuto"/>.
	/// </summary>
	[Browsable(false)]
	public sealed class FloatConverterWithAuto : SingleConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// "Auto" or empty text means automatic.
				if (String.Compare((string)value, ChartUtilities.NameAuto, true, culture) == 0 || ((string)value).Length == 0)
				{
					return float.NaN;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String) && value is float && float.IsNaN((float)value))
			{
				return ChartUtilities.NameAuto;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Not exclusive: Auto is offered, but any typed number is still accepted.
			return false;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new ArrayList(new object[] { float.NaN }));
		}
	}
}
