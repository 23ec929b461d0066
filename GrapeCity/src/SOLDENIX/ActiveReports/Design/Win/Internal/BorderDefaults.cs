/*
 * Supplies the localized choices a border editor shows for style, width and color, and turns a
 * user's pick into the value stored on a border. The three lists are built lazily from resource
 * keys or color names the first time a property or parser needs them, and are then shared by every
 * caller. BorderSpec holds one border's style, width and color. Its Set methods check new text
 * against these lists; on success they replace the caller's spec through the ref argument, and
 * otherwise they return false and leave it untouched.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
	internal static class BorderDefaults
	{
		/// <summary>
		/// These are resource keys, not display text. Their order must match the Enums.BorderStyle
		/// values, because ConvertStyleString casts a position in the localized list straight to
		/// that enum.
		/// </summary>
		private static readonly string[] borderStyles = { "BorderStyleNone", "BorderStyleDotted", "BorderStyleDashed", "BorderStyleSolid", "BorderStyleDouble", "BorderStyleGroove", "BorderStyleRidge", "BorderStyleInset", "BorderStyleWindowInset", "BorderStyleOutset" };

		private static string[] defaultStyles;

		private static readonly string[] borderWidths = { "OneQuarter", "OneHalf", "ThreeQuarter", "One", "OneAndHalf", "TwoAndQuarter", "Three", "FourAndHalf", "Six" };

		/// <summary>
		/// Paired by index with borderWidths, so the localized text at position 3 maps to "1 pt".
		/// </summary>
		private static readonly string[] borderWidthValues = { ".25 pt", ".5 pt", ".75 pt", "1 pt", "1.5 pt", "2.25 pt", "3 pt", "4.5 pt", "6 pt" };

		private static string[] defaultWidths;

		private static readonly Color[] borderColors = { Color.Aqua, Color.Black, Color.Blue, Color.Fuchsia, Color.Gray, Color.Green, Color.Lime, Color.Maroon, Color.Navy, Color.Olive, Color.Purple, Color.Red, Color.Silver, Color.Teal, Color.White, Color.Yellow };

		private static string[] defaultColors;
		
		public static ICollection BorderVisualStyles
		{
			get
			{
				EnsureStyles();
				return defaultStyles;
			}
		}

		public static ICollection BorderWidths
		{
			get
			{
				EnsureWidths();
				return defaultWidths;
			}
		}

		public static ICollection BorderColors
		{
			get
			{
				EnsureColors();
				return defaultColors;
			}
		}

		public static string DefaultStyle => Resources.BorderStyleSolid;

		public static string DefaultWidth => CommonResources.One;

		public static string DefaultColor => Color.Black.Name;

		/// <summary>
		/// Returns the stored form of a width, or an empty string when it cannot be read. An entry
		/// from the localized list maps to its fixed point value. Any other text is kept only if
		/// Length can parse it, and is then returned in Length's own formatting; format and
		/// overflow errors yield the empty string.
		/// </summary>
		public static string ValidateWidth(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			EnsureWidths();
			int i = System.Array.IndexOf(defaultWidths, value);
			string width = string.Empty;
			if (i >= 0)
			{
				width = borderWidthValues[i];
			}
			else if (!string.IsNullOrEmpty(value))
			{
				try
				{
					// If we can create Length, then return it.
					width = new GrapeCity.ActiveReports.PageReportModel.Length(value).ToString();
				}
				catch (System.FormatException)
				{
				}
				catch (System.OverflowException)
				{
				}
			}

			return width;
		}

		private static void EnsureWidths()
		{
			if (defaultWidths != null)
			{
				return;
			}

			defaultWidths = new string[borderWidths.Length];
			for (int i = 0; i < borderWidths.Length; ++i)
			{
				defaultWidths[i] = Resources.ResourceManager.GetString(borderWidths[i]);
			}
		}

		private static void EnsureColors()
		{
			if (defaultColors != null)
			{
				return;
			}

			// Slot 0 holds the "More colors" entry, so color names start at index 1, and SetColor
			// relies on that slot.
			defaultColors = new string[borderColors.Length + 1];
			defaultColors[0] = CommonResources.MoreColors;
			for (int i = 0; i < borderColors.Length; ++i)
			{
				defaultColors[i + 1] = borderColors[i].Name;
			}
		}

		private static void EnsureStyles()
		{
			if (defaultStyles != null)
			{
				return;
			}

			defaultStyles = new string[borderStyles.Length];
			for (int i = 0; i < borderStyles.Length; ++i)
			{
				defaultStyles[i] = Resources.ResourceManager.GetString(borderStyles[i]);
			}
		}

		/// <summary>
		/// An immutable value: each change builds a new instance. localizedStyle keeps the text the
		/// user picked, while style holds the enum name stored on the border.
		/// </summary>
		internal struct BorderSpec
		{
			private readonly string localizedStyle;

			private readonly string style;

			private readonly string width;

			private readonly string color;

			/// <summary>
			/// Only the style is converted here; width and color are stored as given, and an
			/// unknown style becomes an empty string.
			/// </summary>
			public BorderSpec(string style, string width, string color)
				: this(ConvertStyleString(style), width, color, style)
			{
			}

			private BorderSpec(string style, string width, string color, string localizedStyle)
			{
				this.style = style;
				this.width = width;
				this.color = color;
				this.localizedStyle = localizedStyle;
			}

			private static string ConvertStyleString(string style)
			{
				EnsureStyles();
				GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle borderStyle;
				// A localized entry maps by its position. Otherwise Enum.Parse accepts an enum
				// name in any case, and anything else, including null or empty text, yields an
				// empty string.
				int i = System.Array.IndexOf(defaultStyles, style);
				if (i >= 0)
				{
					borderStyle = (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle)i;
				}
				else if (!string.IsNullOrEmpty(style))
				{
					try
					{
						borderStyle = (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle)System.Enum.Parse(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle), style, true);
					}
					catch (System.ArgumentException)
					{
						return string.Empty;
					}
				}
				else
				{
					return string.Empty;
				}

				return borderStyle.ToString();
			}

			internal string LocalizedStyle => localizedStyle;

			public string Style => style;

			public string Width => width;

			public string Color => color;

			public static bool SetStyle(string style, ref BorderSpec spec)
			{
				EnsureStyles();
				string localStyle = style;
				style = ConvertStyleString(style);
				if (string.IsNullOrEmpty(style))
				{
					return false;
				}

				spec = new BorderSpec(style, spec.width, spec.color, localStyle);
				return true;
			}

			/// <summary>
			/// ValidateWidth signals rejection with an empty result, so null, empty and unparsable
			/// widths all return false.
			/// </summary>
			public static bool SetWidth(string width, ref BorderSpec spec)
			{
				EnsureWidths();
				width = ValidateWidth(width);
				if (string.IsNullOrEmpty(width))
				{
					return false;
				}

				spec = new BorderSpec(spec.style, width, spec.color, spec.localizedStyle);
				return true;
			}

			public static bool SetColor(System.IServiceProvider serviceProvider, string color, ref BorderSpec spec)
			{
				EnsureColors();
				var parsed = System.Drawing.Color.FromName(color);
				// Choosing the "More colors" entry opens the color chooser, seeded with the
				// current color; if the choice is not valid, the spec stays unchanged. The
				// chosen color is kept as it is, as a custom or theme color has no name.
				if (System.Array.IndexOf(defaultColors, color) == 0)
				{
					GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ColorChooser chooser = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ColorChooser(serviceProvider) { Color = System.Drawing.Color.FromName(spec.Color) };
					parsed = chooser.Color;
					if (!chooser.IsValid)
					{
						return false;
					}
				}

				// Color.FromName gives an unrecognized name the same ARGB value as Color.Empty, so
				// such names are rejected here.
				int argb = parsed.ToArgb();
				if (argb == System.Drawing.Color.Empty.ToArgb())
				{
					return false;
				}

				// ToHtml writes a known color by name, such as Black, and other colors as #RRGGBB.
				color = ColorTranslator.ToHtml(parsed);
				if (parsed.IsNamedColor && !parsed.IsKnownColor)
				{
					color = "#" + color;
				}

				spec = new BorderSpec(spec.style, spec.width, color, spec.localizedStyle);
				return true;
			}
		}
	}
}
