/*
 * Converts between bool and Visibility. The ConverterParameter chooses the polarity: null or
 * Visible maps true to Visible, and Collapsed inverts this. The parameter may be a Visibility
 * value or a string, which is parsed case-insensitively.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GrapeCity.ActiveReports.ViewModel
{
	public sealed class VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// XOR with the inversion flag: value true with parameter "collapsed" gives true ^ true
			// = false, so the result is Collapsed.
			if ((bool)value ^ VisibilityConverter.IsVisibilityInverted(parameter))
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The reverse mapping: Visible with an inverting parameter returns false.
			return (Visibility)value == Visibility.Visible ^ VisibilityConverter.IsVisibilityInverted(parameter);
		}

		private static Visibility GetVisibilityMode(object parameter)
		{
			if (parameter == null)
			{
				return Visibility.Visible;
			}
			if (parameter is Visibility)
			{
				return (Visibility)parameter;
			}
			try
			{
				// "Hidden" also parses, and it counts as not inverted, the same as Visible.
				return (Visibility)Enum.Parse(typeof(Visibility), parameter.ToString(), true);
			}
			catch (FormatException formatException)
			{
				throw new FormatException("Invalid Visibility specified as the ConverterParameter.  Use Visible or Collapsed.", formatException);
			}
		}

		private static bool IsVisibilityInverted(object parameter)
		{
			return VisibilityConverter.GetVisibilityMode(parameter) == Visibility.Collapsed;
		}
	}
}
