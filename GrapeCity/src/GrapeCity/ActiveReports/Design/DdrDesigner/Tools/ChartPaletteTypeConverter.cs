/*
 * Converts chart palettes between the key stored in the report and the name shown in the designer.
 * It reads palette names from strings and writes them back as strings. Both directions search the
 * same palette list.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Rendering.Tools;

	internal class ChartPaletteTypeConverter : TypeConverter
	{
		private static ChartPaletteInfo[] _palettes;

		/// <summary>
		/// Loaded from ChartPaletteHelper on first use and then cached in a static field shared by
		/// every converter instance.
		/// </summary>
		private static IEnumerable<ChartPaletteInfo> Palettes => _palettes ?? (_palettes = ChartPaletteHelper.GetAvailablePalettes());

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Matches the display name exactly, case included. A missing match shows up as a null
			// Key on the result and is reported with a localized message.
			var found = Palettes.FirstOrDefault(z => z.Name == value as string);
			if (found.Key == null)
				throw new ArgumentException(string.Format(ChartAppearanceSmartPanel.ChartAppearancePaletteNotFound, value.ToString()));

			return found.Key;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Maps a stored key to its display name. A key not found in the list is returned
				// unchanged.
				return Palettes.FirstOrDefault(z => z.Key == value as string).Name ?? value;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
