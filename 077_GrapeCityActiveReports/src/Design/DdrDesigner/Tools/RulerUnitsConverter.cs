/*
 * Converts ruler units between MeasurementUnits and the ReportSmartPanel display strings, offering
 * only Inches and Metric as choices.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class RulerUnitsConverter : EnumConverter
	{
		public RulerUnitsConverter(Type type) : base(type)
		{

		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			MeasurementUnits[] enumValues = new MeasurementUnits[2];

			enumValues[0] = MeasurementUnits.Inches;
			enumValues[1] = MeasurementUnits.Metric;

			return new StandardValuesCollection(enumValues);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			{
				if (value is string)
				{
					// Any string that is not exactly InchesUnit, including empty or differently
					// cased text, maps to Metric, because string.Equals compares ordinally.
					return ((string)value).Equals(ReportSmartPanel.InchesUnit)
						? MeasurementUnits.Inches : MeasurementUnits.Metric;
				}
				else
				{
					return base.ConvertFrom(context, culture, value);
				}
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			// A destination other than string, or a value that is not MeasurementUnits, goes to
			// the base converter.
			if (destinationType != typeof(string) || !(value is MeasurementUnits))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			// Every value other than Inches shows as the centimeters text, so parsing that text
			// back always gives Metric.
			return (MeasurementUnits)value == MeasurementUnits.Inches
				? ReportSmartPanel.InchesUnit
				: ReportSmartPanel.CentimetersUnit;
		}
	}
}
