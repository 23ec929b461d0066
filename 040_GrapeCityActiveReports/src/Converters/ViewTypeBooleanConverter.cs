using System;
using System.Globalization;
using System.Windows.Data;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// A ViewType type converter that converts a boolean value to <see cref="ViewType"/>.
	/// </summary>

	public sealed class ViewTypeBooleanConverter : IValueConverter
	{
		/// <summary>
		///  Converts <see cref="ViewType"/> to boolean value.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
		{
			// True only when the bound view type equals the parameter; a null parameter matches no
			// view type.
			return (ViewType)value == GetViewType(parameter);
		}

		/// <summary>
		///  Converts a bool to <see cref="ViewType"/>.
		/// </summary>
		/// <exception cref="NotImplementedException">Thrown every time.</exception>
		public object ConvertBack(object value, Type targetType, object parameter,CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private static ViewType? GetViewType(object? parameter)
		{
			if (parameter is null) return null;
			try
			{
				// Parsing ignores case; Enum.Parse also throws ArgumentException, which passes
				// through unwrapped.
				return (ViewType)Enum.Parse(typeof(ViewType), parameter.ToString()!, true);
			}
			catch (FormatException ex)
			{
				throw new FormatException("Invalid ViewType specified as the ConverterParameter.", ex);
			}
		}
	}
}
