/*
 * Converts between percentage text in the property grid and a fraction stored as a double. Typed
 * text is parsed, range-checked in percent units and divided by 100. A double is shown with P0
 * formatting, which multiplies it by 100. The base class maps empty text to NaN and NaN to empty
 * text, while PercentageValueConverter maps both to MinValue instead. The two small subclasses
 * only change the allowed range.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class PercentageConverter : TypeConverter
	{
		protected virtual int MinValue => 0;

		protected virtual int MaxValue => 100;

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value is string stringValue )
			{
				if( string.IsNullOrEmpty( stringValue ) )
				{
					return double.NaN;
				}
				else
				{
					double dValue;
					try
					{
						// The text is cut at the first character of the current culture's percent
						// symbol, and the part before it is parsed with the given culture, so
						// "50%" yields 50 and then 0.5.
						dValue = double.Parse( stringValue.Split( new char[]
						{
							NumberFormatInfo.CurrentInfo.PercentSymbol[0]
						} )[0], culture );
						// The range is checked before dividing, so MinValue and MaxValue are whole
						// percents. This throw and any parse failure both land in the catch, which
						// replaces them with one message naming the range.
						if( dValue < MinValue || dValue > MaxValue )
						{
							throw new ArgumentOutOfRangeException();
						}
					}
					catch
					{
						throw new ArgumentOutOfRangeException( String.Format( GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InvalidRange, MinValue, MaxValue ) );
					}

					return dValue / 100;
				}
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) )
			{
				if( value is double v )
				{
					if( double.IsNaN( v ) )
					{
						return string.Empty;
					}
					else
					{
						return v.ToString( "P0", culture );
					}
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		/// <summary>
		/// Claims every source and destination type; types not handled above fall through to the
		/// base converter.
		/// </summary>
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			return true;
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			return true;
		}
	}

	internal class PercentageValueConverter : PercentageConverter
	{
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value is string stringValue )
			{
				if( string.IsNullOrEmpty( stringValue ) )
				{
					// Empty text gives MinValue as a fraction, which is 0 for the default range.
					return MinValue / 100d;
				}
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) )
			{
				if( value is double v )
				{
					if( double.IsNaN( v ) )
					{
						return MinValue.ToString( "P0", culture );
					}
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}
	}

	internal class OverlapConverter : PercentageConverter
	{
		/// <summary>
		/// Allows -100 through 100, so "-50%" converts to -0.5.
		/// </summary>
		protected override int MinValue => -100;
	}

	internal class InnerRadiusConverter : PercentageConverter
	{
		/// <summary>
		/// Caps the range at 99, so "100%" is rejected while "99%" gives 0.99.
		/// </summary>
		protected override int MaxValue => 99;
	}
}
