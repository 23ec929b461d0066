using System;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Adds tinted and shaded variants of each base color to the theme palette.
	/// </summary>
	class DerivedColors : Colors
	{
		enum ColorDerivation
		{
			Base,
			Tint20Percent,
			Tint40Percent,
			Tint60Percent,
			Shade75Percent,
			Shade50Percent
		}

		/// <summary>
		/// Returns a color from the palette with the index specified by BaseColorIndex
		/// and with the optional derivation specified by derivation.
		/// </summary>
		/// <param name="derivation">What color derivation from base color to use</param>
		/// <param name="baseColorIndex">The index of a color into the table of base colors</param>
		/// <returns>A string representing the requested color e.g. #FF0000 for red</returns>
		public string this[int derivation, int baseColorIndex]
		{
			get
			{
				return GetDerivedColor(this, derivation, baseColorIndex);
			}
		}

		public DerivedColors(Colors colors)
			: base(colors)
		{
		}

		internal static string GetDerivedColor(Colors colors, int derivation, int baseColorIndex)
		{
			// A derivation outside the enum range gives null rather than throwing; the range is 0
			// to 5.
			if (derivation < 0 || derivation >= Enum.GetNames(typeof(ColorDerivation)).Length)
			{
				return null;
			}
			var borderColor = colors[baseColorIndex];
			return ColorDerive(borderColor, (ColorDerivation)derivation);
		}

		private static string ColorDerive(string color, ColorDerivation derivation)
		{
			if (string.IsNullOrEmpty(color))
			{
				// A missing base color passes through unchanged, so null stays null and empty
				// stays empty.
				return color;
			}
			var colorRGB = ColorTranslator.FromHtml(color);
			var finalRGB = colorRGB;
			switch (derivation)
			{
				case ColorDerivation.Tint20Percent:
					// A tint moves each channel toward 255 by the given fraction. For R=100, 0.75
					// gives 155*0.75+100 = 216.25, which rounds to 216. Tint20 uses 0.75 because a
					// 20% tint keeps 20% of the original distance from white.
					finalRGB = LightenRGB(colorRGB, 0.75f);
					break;
				case ColorDerivation.Tint40Percent:
					finalRGB = LightenRGB(colorRGB, 0.5f);
					break;
				case ColorDerivation.Tint60Percent:
					finalRGB = LightenRGB(colorRGB, 0.25f);
					break;
				case ColorDerivation.Shade75Percent:
					// A shade scales each channel toward 0. For 75% the factor is 0.25, so R=200
					// becomes 150.
					finalRGB = DarkenRGB(colorRGB, (100 - 75) / 100f);
					break;
				case ColorDerivation.Shade50Percent:
					finalRGB = DarkenRGB(colorRGB, (100 - 50) / 100f);
					break;
				// Base returns the input string as given, so it is not normalized to #RRGGBB.
				default:
					return color;
			}
			// The result is always six uppercase hex digits, and the alpha channel is dropped.
			return "#" + finalRGB.R.ToString("X2") + finalRGB.G.ToString("X2") + finalRGB.B.ToString("X2");
		}

		/// <summary>
		/// Creates a color that is a percentage darker than the original.  percent is
		/// in the range 0 to 1.
		/// </summary>
		/// <param name="original"></param>
		/// <param name="percent"></param>
		/// <returns>The new darker color.</returns>
		private static System.Drawing.Color DarkenRGB(System.Drawing.Color original, float percent)
		{
			// Values stay within 0 to 255 for percent between 0 and 1, which FromArgb requires.
			return System.Drawing.Color.FromArgb(
				Convert.ToInt32(original.R - (original.R * percent)),
				Convert.ToInt32(original.G - (original.G * percent)),
				Convert.ToInt32(original.B - (original.B * percent)));
		}

		/// <summary>
		/// Creates a color that is a percentage lighter than the original.  percent is
		/// in the range 0 to 1
		/// </summary>
		/// <param name="original"></param>
		/// <param name="percent"></param>
		/// <returns>The new lighter color.</returns>
		private static System.Drawing.Color LightenRGB(System.Drawing.Color original, float percent)
		{
			return System.Drawing.Color.FromArgb(
				Convert.ToInt32(((255 - original.R) * percent) + original.R),
				Convert.ToInt32(((255 - original.G) * percent) + original.G),
				Convert.ToInt32(((255 - original.B) * percent) + original.B));
		}
	}
}
