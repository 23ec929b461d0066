/*
 * Maps an InteractivityScopeType value to a PNG icon stored as a resource in this converter's own
 * assembly. Each image is loaded once and kept in a static cache shared by every instance. Convert
 * picks a resource name from the scope value. GetImage then builds a relative component URI,
 * creates the BitmapImage and caches it. A value without an icon, or a failed load, yields
 * UnsetValue, and only one-way binding is supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// Class to convert scope type to module or image.
	/// </summary>
	/// <seealso cref="InteractivityScopeType"/>
	public sealed class ScopeTypeToImageConverter : IValueConverter
	{
		/// <summary>
		/// Keyed by resource name, so Group and TableGroup share one cached image; only non-null
		/// bitmaps are stored below.
		/// </summary>
		private static readonly Dictionary<string, ImageSource?> _imageCache = new Dictionary<string, ImageSource?>();
		/// <summary>
		/// Resolved on the first cache miss and reused for every later URI.
		/// </summary>
		private static string? _assemblyName;


		#region Implementation of IValueConverter

		/// <inheritdoc />
		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Non-enum inputs, including null, produce UnsetValue rather than an exception.
			if (!(value is InteractivityScopeType scope))
				return DependencyProperty.UnsetValue;
			string? imageName =
				scope switch
				{
					InteractivityScopeType.DataSet => "Interactivity_DataSet",
					InteractivityScopeType.List => "Interactivity_List",
					InteractivityScopeType.BandedList => "Interactivity_BandedList",
					InteractivityScopeType.Chart => "Interactivity_Chart",
					InteractivityScopeType.Table => "Interactivity_Table",
					InteractivityScopeType.Tablix => "Interactivity_Tablix",
					InteractivityScopeType.Subreport => "Interactivity_Subreport",
					InteractivityScopeType.Group => "Interactivity_Group",
					InteractivityScopeType.TableGroup => "Interactivity_Group",
					InteractivityScopeType.RowHierarchy => "Interactivity_RowHierarchy",
					InteractivityScopeType.ColumnHierarchy => "Interactivity_ColumnHierarchy",
					InteractivityScopeType.CustomReportItem => "Interactivity_CustomReportItem",
					InteractivityScopeType.Sparkline => "Interactivity_Sparkline",
					_ => null
				};
			// Enum values with no icon reach this point through the discard arm.
			if (imageName == null)
				return DependencyProperty.UnsetValue;
			return GetImage(imageName);
		}

		private static object GetImage(string imageName)
		{
			// A hit returns without reading the assembly name or creating a new BitmapImage.
			if (_imageCache.TryGetValue(imageName, out var image))
				return image ?? DependencyProperty.UnsetValue;

			try
			{
				if (_assemblyName == null)
					_assemblyName = typeof(ScopeTypeToImageConverter).Assembly.GetName().Name;

				// For the Chart scope this builds /{assembly
				// name};component/WpfResources/Interactivity_Chart.png.
				BitmapImage result = new BitmapImage(new Uri($"/{_assemblyName};component/WpfResources/{imageName}.png", UriKind.Relative));
				_imageCache[imageName] = result;
				return result;
			}
			catch
			{
				// Failures are not cached, so the next request for the same name tries to load
				// again.
				return DependencyProperty.UnsetValue;
			}
		}

		/// <inheritdoc />
		/// <exception cref="NotImplementedException"></exception>
		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Any binding that writes back through this converter throws.
			throw new NotImplementedException();
		}
		#endregion
	}
}
