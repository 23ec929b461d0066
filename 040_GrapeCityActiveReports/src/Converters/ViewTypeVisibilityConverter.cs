using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// A ViewType type converter that converts a <see cref="ViewType"/> to visibility option.
	/// </summary>

	public sealed class ViewTypeVisibilityConverter : IValueConverter
	{
		/// <summary>
		///  Converts <see cref="ViewType"/> to visibility value.
		/// </summary>
		public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
		{
			var viewType = (ViewType)value;
			// A SinglePage parameter shows the element only in single-page view; any other
			// parameter shows it in every other view.
			if ((viewType == ViewType.SinglePage && IsSinglePage(parameter)) ||
				(viewType != ViewType.SinglePage && !IsSinglePage(parameter)))
			{
				return Visibility.Visible;
			}

			return Visibility.Collapsed;
		}

		/// <summary>
		///  Converts visibility value to <see cref="ViewType"/>.
		/// </summary>
		/// <exception cref="NotImplementedException">Thrown every time.</exception>
		public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private static bool IsSinglePage(object? parameter)
		{
			if (parameter is null)
			{
				// No parameter counts as not single page, so the element is visible outside
				// single-page view.
				return false;
			}

			try
			{
				return (ViewType)Enum.Parse(typeof(ViewType), parameter.ToString()!, true) == ViewType.SinglePage;
			}
			catch (FormatException ex)
			{
				throw new FormatException("Invalid ViewType specified as the ConverterParameter.", ex);
			}
		}
	}
}
