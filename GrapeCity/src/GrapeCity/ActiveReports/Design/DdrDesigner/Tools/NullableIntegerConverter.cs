/*
 * Parses property text into a non-negative int, and empty text gives null. Malformed, overflowing
 * or negative text, and any non-string input including null, all raise ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class NullableIntegerConverter : Int32Converter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				var strValue = (string)value;
				if (string.IsNullOrEmpty(strValue))
					return null;
				else
				{
					int intValue = 0;
					try
					{
						intValue = Convert.ToInt32(strValue);
					}
					catch (FormatException)
					{
						throw new ArgumentException(Resources.CommonResources.InvalidNullableInteger);
					}
					catch (OverflowException)
					{
						throw new ArgumentException(Resources.CommonResources.InvalidNullableInteger);
					}
					// For example, "-5" parses to -5 and is rejected here, while "3000000000" has
					// already failed as an overflow.
					if (intValue < 0)
						throw new ArgumentException(Resources.CommonResources.InvalidNullableInteger);
					return intValue;
				}
			}
			throw new ArgumentException(Resources.CommonResources.InvalidNullableInteger);
		}
	}
}
