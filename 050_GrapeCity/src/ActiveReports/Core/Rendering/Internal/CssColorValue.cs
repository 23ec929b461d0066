/*
 * Recognises CSS color text and wraps it as an RGB-color primitive value. IsColorName checks a
 * trimmed string against the cached KnownColors set, then against a hex pattern. The constructor
 * calls SetCssText, which stores a CssColor in the inherited colorValue field. CssText reads back
 * from that CssColor.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class CssColorValue : CssPrimitiveValue
	{
		private static readonly Regex HexColorRegEx = new Regex(@"^((\#[A-Fa-f0-9]{8})|(\#[A-Fa-f0-9]{6})|(\#[A-Fa-f0-9]{3}))$", RegexOptions.Compiled);

		private static readonly CssColor Black = new CssColor(@"black");
		private static readonly CssColor Transparent = new CssColor(@"transparent");
		private const string HexColorPattern = @"^((\#[A-Fa-f0-9]{8})|(\#[A-Fa-f0-9]{6})|(\#[A-Fa-f0-9]{3}))$";
		private static HashSet<string> _knownColors;

		public static bool IsColorName(string cssText)
		{
			// Trimming lets " red " match, and lowercasing lets "Red" match.
			cssText = cssText.Trim();
			if (KnownColors.Contains(cssText.ToLower()))
			{
				return true;
			}

			// Only "#" followed by exactly 3, 6 or 8 hex digits passes, so "#1234" fails.
			return HexColorRegEx.Match(cssText).Success;
		}

		internal static HashSet<string> KnownColors
		{
			get {
				// The set is built from the enum on first use, then reused.
				if (_knownColors != null) {
					return _knownColors;
				}
				var knownColors = new HashSet<string>();
				var values = Enum.GetValues(typeof(ColorTranslator.KnownColor));
				foreach (ColorTranslator.KnownColor rgb in values)
				{
					var colorName = rgb.ToString().ToLowerInvariant();
					knownColors.Add(colorName);
					// A name lowercased to "darkgray" also adds "darkgrey", so both spellings
					// match.
					if (colorName.Contains("gray")) {
						knownColors.Add(colorName.Replace("gray", "grey"));
					}
				}

				_knownColors = knownColors;
				return _knownColors;
			}
		}

		public CssColorValue(string cssText) : base(cssText)
		{
			SetCssText(cssText);
		}

		/// <summary>
		/// Sets the value of the underlying CSS text.
		/// </summary>
		protected internal override void SetCssText(string str)
		{
			// The match is case-sensitive: "Black" gets a new CssColor.
			if (str == @"black")
			{
				colorValue = Black ?? new CssColor(@"black");
			}
			else if (str == @"transparent")
			{
				colorValue = Transparent ?? new CssColor(@"transparent");
			}
			else
			{
				colorValue = new CssColor(str);
			}

			SetPrimitiveType(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType.RgbColor);
		}

		/// <summary>
		/// Returns the CssColor's text, not the string passed in.
		/// </summary>
		public override string CssText => colorValue.CssText;
	}
}
