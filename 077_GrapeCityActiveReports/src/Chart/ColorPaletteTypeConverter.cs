/*
 * Type converter for the ColorPalette enum that feeds a designer drop-down and parses text. The
 * constructor builds the offered list once per converter instance, GetStandardValues returns it,
 * and ConvertFrom parses strings by enum name while leaving other source types to the base
 * converter.
 */
using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Summary description for ColorPaletteTypeConverter.
	/// </summary>
	public class ColorPaletteTypeConverter : System.ComponentModel.TypeConverter
	{
		private ArrayList _values;

		public ColorPaletteTypeConverter()
		{
			_values = new ArrayList();
			// None and Iceburg are left out of the offered list only; ConvertFrom still parses
			// either name.
			foreach (ColorPalette cp in (ColorPalette[])Enum.GetValues(typeof(ColorPalette)))
			{
				switch (cp)
				{
					case ColorPalette.None:
					case ColorPalette.Iceburg:
						break;
					default:
						_values.Add(cp);
						break;
				}
			}
		}

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(_values);
		}

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom (context, sourceType);
		}

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() == typeof(string))
			{
				// Enum.Parse here is case-sensitive, and an unknown name throws ArgumentException.
				return (ColorPalette)Enum.Parse(typeof(ColorPalette), (string)value);
			}
			return base.ConvertFrom (context, culture, value);
		}
	}
}
