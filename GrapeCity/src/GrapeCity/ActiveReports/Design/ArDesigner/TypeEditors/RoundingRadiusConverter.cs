using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// This type converter is used for "RoundingRadius" property editing in PropertiesGrid.<br/>
	///  We need this special converter to treat a float value as percentage - it differs from built-in FloatConverter as follows:<br/>
	/// <para>1. paints as a "NN.DD%" percentage value</para>
	/// <para>2. .ConvertFrom() cuts a percentage symbol '%'  and converts a string to float value</para>
	/// <para>3. .ConvertTo() adds a percentage sign to the resulted string</para>
	/// </summary>
	internal sealed class RoundingRadiusConverter : TypeConverter
	{
		// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Extracts a float value from a string - for example, "  23.3%" gives the value 23.3.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string sValue = value as string;
				sValue = sValue.Trim();

				// Empty input yields null rather than 0.
				if (sValue.Length == 0)
					return null; // sometimes we get empty strings - treat them as nulls.

				// cut the percentage symbol '%' if any
				int nPercentSymbolIndex = sValue.IndexOf("%");
				if (nPercentSymbolIndex != -1)
				{
					// Everything from the first '%' onward is dropped, so "23.3%abc" gives 23.3.
					sValue = sValue.Substring(0, nPercentSymbolIndex);
				}

				float val = Convert.ToSingle(sValue, culture);

				// bounds checks
				if (val > 100 || val < 0)
					throw new Exception(String.Format(CommonResources.RoundingRadiusOutOfRange, val));
				return val;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.FloatTypeConverterArgumentError);
			}
			if (destinationType == typeof(string))
			{
				if (value is float)
				{
					float fValue = (float)value;
					// bounds checks
					if (fValue > 100 || fValue < 0)
						throw new Exception(String.Format(CommonResources.RoundingRadiusOutOfRange, fValue));
					// Two decimals at most, so 12.345 shows as "12.35%", which parses back as
					// 12.35.
					return String.Format(culture, "{0:0.##}%", fValue);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
