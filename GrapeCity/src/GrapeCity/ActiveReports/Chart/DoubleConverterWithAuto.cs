/*
 * Lets a double property use NaN as its automatic value. Text equal to ChartUtilities.NameAuto
 * (compared ignoring case) or empty text parses to NaN, NaN is written back as that name, and NaN
 * is the single standard value offered. All other input and output go through DoubleConverter
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing.Design;

using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides conversion methods and supply standard values for double, where NaN is automatic number. 
	/// </summary>
	[Browsable(false)]
	public sealed class DoubleConverterWithAuto : DoubleConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// The comparison ignores case under the given culture, so "auto" and "AUTO" both
				// match "Auto" and give NaN.
				if (String.Compare((string)value, ChartUtilities.NameAuto, true, culture) == 0)
				{
					return Double.NaN;
				}
				if (((string)value).Length == 0)
				{
					return double.NaN;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			double doubleValue = (double)value;
			if (destinationType == (typeof(String)))
			{
				// Only a NaN going to string is special-cased; NaN going to any other type, and
				// every ordinary number, is converted by the base class.
				if (Double.IsNaN(doubleValue))
				{
					return ChartUtilities.NameAuto;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// The list is not exclusive, so it offers NaN while the user can still type any other
			// number.
			return false;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new ArrayList(new object[] { double.NaN }));
		}
	}
}
