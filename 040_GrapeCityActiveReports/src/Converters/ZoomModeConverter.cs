using System;
using System.Globalization;
using System.Windows.Data;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// Converter of zooming mode of the document, from model to view representation and vice versa.
	/// </summary>
	public sealed class ZoomModeConverter : IValueConverter
	{
		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only the FitTwoPages zoom maps to the two-page layout; every other zoom mode maps to one
			// page.
			return (ZoomMode)value == GrapeCity.Viewer.Common.Model.ZoomMode.FitTwoPages
				? GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage.ViewMode.TwoPages
				: GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage.ViewMode.OnePage;
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Not a strict inverse of Convert: only ScaleToFit gives FitTwoPages, so TwoPages
			// converts back to Default.
			return (ViewMode)value == ViewMode.ScaleToFit
				? ZoomMode.FitTwoPages
				: ZoomMode.Default;
		}
	}
}
