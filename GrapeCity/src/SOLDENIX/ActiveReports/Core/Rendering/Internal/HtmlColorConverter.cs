using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Reads HTML/CSS colour text: a colour name ("red", "transparent"), "#RGB", "#RRGGBB" or
	/// "#AARRGGBB" (the form ColorExtension.ToRgbString writes for colours that are not opaque), or
	/// the name of a system colour ("WindowText"); other text is refused (ArgumentException), as
	/// the CSS value parser expects.
	/// Written from its callers (ColorExtension, the chart adapters).
	/// </summary>
	internal static class HtmlColorConverter
	{
		/// <summary>
		/// The named colours by their lower-case name: the web colours the framework knows, not
		/// the system (UI) colours.
		/// </summary>
		public static readonly Dictionary<string, Color> ColorMap = CreateColorMap();

		private static Dictionary<string, Color> CreateColorMap()
		{
			var map = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);
			foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
			{
				Color color = Color.FromKnownColor(known);
				if (!color.IsSystemColor)
					map[color.Name.ToLowerInvariant()] = color;
			}
			return map;
		}

		public static Color FromHtml(string htmlColor)
		{
			if (string.IsNullOrEmpty(htmlColor))
				return Color.Empty;
			string text = htmlColor.Trim();
			Color named;
			if (ColorMap.TryGetValue(text, out named))
				return named;
			if (text.Length > 1 && text[0] == '#')
			{
				string hex = text.Substring(1);
				uint value;
				if (uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
				{
					switch (hex.Length)
					{
						case 3:
							return Color.FromArgb((int)(((value >> 8) & 0xF) * 17), (int)(((value >> 4) & 0xF) * 17), (int)((value & 0xF) * 17));
						case 6:
							return Color.FromArgb(255, Color.FromArgb((int)value));
						case 8:
							return Color.FromArgb((int)value);
					}
				}
			}
			KnownColor system;
			if (Enum.TryParse(text, true, out system) && !char.IsDigit(text[0]))
				return Color.FromKnownColor(system);
			throw new ArgumentException(text);
		}
	}
}
