/*
 * Builds chart color palettes from palette definitions that are read from an embedded XML resource
 * and cached on first use. A palette key picks the definition, and its type decides where the
 * colors come from: stored colors for Standard, evaluated color expressions for Custom, or the six
 * accent colors of the report theme for Theme. Any key that is not found, and any source that
 * yields nothing, falls back to the built-in subdued colors.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public static class ChartPaletteHelper
	{
		/// <summary>
		/// Holds one palette definition parsed from the XML; Colors is empty for Custom and Theme
		/// palettes whose colors are resolved at render time.
		/// </summary>
		private sealed class Palette
		{
			public string Key { get; private set; }

			public string Name { get; private set; }

			public ChartPaletteType Type { get; private set; }

			public Color[] Colors { get; private set; }

			public Palette(string key, string name, ChartPaletteType type, Color[] colors)
			{
				Key = key;
				Name = name;
				Type = type;
				Colors = colors;
			}
		}

		/// <summary>
		/// Cache filled by the first read of Palettes; it stays null until then, so the resource is
		/// parsed at most once per successful load.
		/// </summary>
		private static Palette[] _palettes;

		/// <summary>
		/// Predefined subdued (Standard) palette colors.
		/// </summary>
		internal static Color[] SubduedPalette => new[]
		{
			Color.FromArgb(190, 167, 111),
			Color.FromArgb(190, 182, 63),
			Color.FromArgb(161, 190, 65),
			Color.FromArgb(190, 135, 62),
			Color.FromArgb(105, 190, 184),
			Color.FromArgb(109, 136, 190),
			Color.FromArgb(148, 113, 190),
			Color.FromArgb(72, 72, 72),
			Color.FromArgb(160, 160, 160),
		};

		/// <summary>
		/// Enumerator of the available chart palettes for the specific report.
		/// </summary>
		private static IEnumerable<Palette> Palettes =>
			_palettes ?? (_palettes = ReadPalettes(typeof(Resources).Assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Rendering.Properties.ChartPalettes.xml")));

		/// <summary>
		/// Returns an array of available palettes.
		/// </summary>
		/// <returns>Palettes collection.</returns>
		public static ChartPaletteInfo[] GetAvailablePalettes() => Palettes.Select(p => new ChartPaletteInfo(p.Key, p.Name, p.Type)).ToArray();

		/// <summary>
		/// Create a colors palette for the chart.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="customPalette"></param>
		/// <param name="iTheme"></param>
		/// <param name="expressionEvaluator"></param>
		/// <returns></returns>
		public static Color[] CreateColorPalette(string name, CustomPaletteColorsCollection customPalette, ITheme iTheme, IExpressionEvaluatorService expressionEvaluator)
		{
			if (expressionEvaluator == null)
				throw new ArgumentNullException(nameof(expressionEvaluator));

			// SubduedPalette builds a new array on every access, so the returned fallback is never
			// shared with other callers.
			var fallbackColors = SubduedPalette;

			// Checking existence first keeps GetPaletteType, which uses First, from throwing on an
			// unknown key.
			if (!GetAvailablePalettes().Any(p => p.Key == name))
				return fallbackColors;

			ChartPaletteType paletteType = GetPaletteType(name);
			switch (paletteType)
			{
				case ChartPaletteType.Standard:
					return GetStandardPaletteColors(name);

				case ChartPaletteType.Custom:
					// An empty custom collection makes GetPaletteColors return null, which selects
					// the fallback.
					return GetPaletteColors(customPalette.Cast<ExpressionInfo>().ToList(), expressionEvaluator) ?? fallbackColors;

				case ChartPaletteType.Theme:
					// A missing theme provider is replaced by a default Theme, which then goes
					// through the same IsEmpty check as a supplied theme.
					var themeColors = iTheme != null ? iTheme.Theme : new Theme();
					if (themeColors == null || themeColors.IsEmpty)
						return fallbackColors;

					return GetPaletteColors(new ExpressionInfo[]
						{
							(ExpressionInfo)themeColors.Colors.Accent1,
							(ExpressionInfo)themeColors.Colors.Accent2,
							(ExpressionInfo)themeColors.Colors.Accent3,
							(ExpressionInfo)themeColors.Colors.Accent4,
							(ExpressionInfo)themeColors.Colors.Accent5,
							(ExpressionInfo)themeColors.Colors.Accent6,
						}, expressionEvaluator) ?? fallbackColors;
				default:
					return fallbackColors;
			}
		}

		/// <summary>
		/// Returns null only for an empty input so callers can apply their own fallback; otherwise
		/// one color comes out per expression, in order.
		/// </summary>
		private static Color[] GetPaletteColors(IEnumerable<ExpressionInfo> colorExpressions, IExpressionEvaluatorService expressionEvaluator)
		{
			var colorExpressionsArray = colorExpressions.ToArray();

			if (colorExpressionsArray.Length == 0)
				return null;

			var colors = new Color[colorExpressionsArray.Length];

			var i = 0;
			foreach (var expr in colorExpressionsArray)
			{
				try
				{
					// A null evaluation result throws NullReferenceException on ToString and an
					// unparsable HTML color throws ArgumentException; both give black in that
					// slot. An empty string becomes Transparent through ToColor.
					var color = expressionEvaluator.Evaluate(expr).ToString();
					colors[i] = color.ToColor();
				}
				catch (NullReferenceException)
				{
					colors[i] = Color.Black;
				}
				catch (ArgumentException)
				{
					colors[i] = Color.Black;
				}
				i++;
			}

			return colors;
		}

		/// <summary>
		/// Returns the Palette type by its key.
		/// </summary>
		/// <param name="paletteKey">Palette name.</param>
		/// <returns></returns>
		internal static ChartPaletteType GetPaletteType(string paletteKey) => Palettes.First(p => p.Key == paletteKey).Type;

		/// <summary>
		/// Get the list of colors of a standard palette by its key.
		/// </summary>
		/// <param name="paletteKey">Key of the palette.</param>
		/// <returns>List of color if the key exists or empty list if it doesn't.</returns>
		internal static Color[] GetStandardPaletteColors(string paletteKey)
		{
			var palette = Palettes.FirstOrDefault(p => p.Key == paletteKey);

			if (palette == null)
				return new Color[0];

			// Returns the cached array itself, so callers receive the same instance the cache
			// holds.
			return palette.Colors;
		}

		private static Palette[] ReadPalettes(Stream xml)
		{
			using (var reader = new StreamReader(xml))
			{
				return ReadPalettes(reader.ReadToEnd());
			}
		}

		private static Palette[] ReadPalettes(string xml)
		{
			var palettes = new List<Palette>();

			var root = XDocument.Parse(xml).Element("palettes");
			// A missing root or a root with no children yields an empty palette list rather than
			// an error.
			if (root == null || !root.HasElements)
				return palettes.ToArray();

			foreach (var paletteElement in root.Elements("palette"))
			{
				{
					var keyAttribute = paletteElement.Attribute("key");
					var nameAttribute = paletteElement.Attribute("name");
					var typeAttribute = paletteElement.Attribute("type");
					// A missing key, name or type attribute stops the whole loop, so no later
					// palette elements are read either.
					if (keyAttribute == null || nameAttribute == null)
						break;
					if (typeAttribute == null)
						break;

					// Enum.Parse throws on a type name that is not a ChartPaletteType member,
					// which aborts the whole load.
					var type = (ChartPaletteType)Enum.Parse(typeof(ChartPaletteType), typeAttribute.Value);
					var colors = new List<Color>();
					if (paletteElement.HasElements)
					{
						foreach (var colorElement in paletteElement.Elements("color"))
						{
							var colorAttribute = colorElement.Attribute("value");
							// Likewise, a color element without a value stops reading the
							// remaining colors of this palette only.
							if (colorAttribute == null)
								break;

							var colorString = colorAttribute.Value;
							var color = colorString.StartsWith("#") ? ColorFromArgbHex(colorString) : Color.FromName(colorString);
							// Empty colors come from failed hex parses and are skipped instead of
							// stored.
							if (!color.IsEmpty)
								colors.Add(color);
						}
					}
					// A Standard palette with no usable colors is dropped; other types are kept
					// because their colors are not stored in the XML.
					if (colors.Count > 0 || type != ChartPaletteType.Standard)
						palettes.Add(new Palette(keyAttribute.Value, nameAttribute.Value, type, colors.ToArray()));
				}
			}

			return palettes.ToArray();
		}

		private static Color ColorFromArgbHex(string hexValue)
		{
			// Example: "#FF8000" becomes "#FFFF8000", the hex "FFFF8000" parses as a negative int,
			// and FromArgb gives A=255, R=255, G=128, B=0.
			if (hexValue.Length == 7)
				hexValue = hexValue.Replace("#", "#FF"); // add alpha if it is omitted
			if (hexValue.Length != 9)
				return Color.Empty;

			hexValue = hexValue.Substring(1);

			int argb;
			if (!int.TryParse(hexValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out argb))
				return Color.Empty;

			return Color.FromArgb(argb);
		}
	}
}
