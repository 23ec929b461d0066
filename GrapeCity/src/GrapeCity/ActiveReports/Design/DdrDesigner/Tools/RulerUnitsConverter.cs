/*
 * Limits ruler units to inches and metric, and maps them to and from the smart panel's unit
 * captions, with metric shown as the centimeters caption.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Summary description for RulerUnitsConverter.
	/// </summary>
	/// <exclude/>
	internal sealed class RulerUnitsConverter:EnumConverter
	{
		public RulerUnitsConverter(Type type):base( type )
		{
		}

		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			return new StandardValuesCollection( new MeasurementUnits[] {MeasurementUnits.Inches, MeasurementUnits.Metric} );
		}
	
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( value is string )
			{
				// Only an exact, case-sensitive match of the inches caption gives Inches; any
				// other string, including the centimeters caption or a typo, gives Metric.
				return ( (value as string ).Equals( ReportSmartPanel.InchesUnit ))?MeasurementUnits.Inches : MeasurementUnits.Metric;
			}
			return base.ConvertFrom( context, culture, value );
		}
 

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{			
			if ( destinationType == typeof( string ) )
			{
				if ( ( value is MeasurementUnits ) )
				{
					// Values that are not MeasurementUnits, and destination types other than
					// string, fall through to the base converter.
					return ( ( (MeasurementUnits)value ) == MeasurementUnits.Inches )?ReportSmartPanel.InchesUnit : ReportSmartPanel.CentimetersUnit;
				}
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
