using System;
using System.Collections.Generic;
using System.Drawing;
using MivoVia;
using K = GrapeCity.ActiveReports.Internal.eCSSKeyword;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The property names and keyword tables of the section report's CSS (written from their
	/// callers: the value parser reads the tables, the declaration writes names and keywords back;
	/// the declaration names this class CssNameTable). A keyword table holds keyword, value pairs
	/// and ends with -1; a value is what the parser stores as an enumerated CSSValue and what
	/// CssValueConverter reads (text-align left 1 .. justify 4, vertical-align baseline 10 ..
	/// bottom 17, font-weight bold 700, text-decoration bits, white-space pre 1 and nowrap 2).
	/// </summary>
	internal static class CssPropertyTables
	{
		private static int[] Table(params object[] aPairs)
		{
			int[] table = new int[aPairs.Length + 1];
			for (int i = 0; i < aPairs.Length; i++)
				table[i] = Convert.ToInt32(aPairs[i]);
			table[aPairs.Length] = -1;
			return table;
		}

		public static readonly int[] kBackgroundAttachmentKTable = Table(K.Fixed, 1, K.Scroll, 0);
		public static readonly int[] kBackgroundColorKTable = Table(K.Transparent, 1);
		public static readonly int[] kBackgroundRepeatKTable = Table(K.No_repeat, 0, K.Repeat_x, 1, K.Repeat_y, 2, K.Repeat, 3);
		// the background shorthand stores a position keyword as its percentage
		private static readonly int[] kBackgroundXPositionKTable = Table(K.Left, 0, K.Center, 50, K.Right, 100);
		private static readonly int[] kBackgroundYPositionKTable = Table(K.Top, 0, K.Center, 50, K.Bottom, 100);
		public static readonly int[] kBorderCollapseKTable = Table(K.Collapse, 0, K.Separate, 1);
		public static readonly int[] kBorderColorKTable = Table(K.Transparent, 1);
		public static readonly int[] kBorderStyleKTable = Table(K.None, 0, K.Groove, 1, K.Ridge, 2, K.Dotted, 3, K.Dashed, 4,
			K.Solid, 5, K.Double, 6, K.Inset, 7, K.Outset, 8, K.Hidden, 9);
		public static readonly int[] kBorderWidthKTable = Table(K.Thin, 0, K.Medium, 1, K.Thick, 2);
		public static readonly int[] kBoxSizingKTable = Table(K.Content_box, 0, K.Padding_box, 1, K.Border_box, 2);
		public static readonly int[] kCaptionSideKTable = Table(K.Top, 0, K.Right, 1, K.Bottom, 2, K.Left, 3);
		public static readonly int[] kClearKTable = Table(K.Left, 1, K.Right, 2, K.Both, 3);
		/// <summary>The system colour keywords, each with its KnownColor.</summary>
		public static readonly int[] kColorKTable = Table(
			K.Activeborder, KnownColor.ActiveBorder, K.Activecaption, KnownColor.ActiveCaption,
			K.Appworkspace, KnownColor.AppWorkspace, K.Background, KnownColor.Desktop,
			K.Buttonface, KnownColor.Control, K.Buttonhighlight, KnownColor.ControlLightLight,
			K.Buttonshadow, KnownColor.ControlDark, K.Buttontext, KnownColor.ControlText,
			K.Captiontext, KnownColor.ActiveCaptionText, K.Graytext, KnownColor.GrayText,
			K.Highlight, KnownColor.Highlight, K.Highlighttext, KnownColor.HighlightText,
			K.Inactiveborder, KnownColor.InactiveBorder, K.Inactivecaption, KnownColor.InactiveCaption,
			K.Inactivecaptiontext, KnownColor.InactiveCaptionText, K.Infobackground, KnownColor.Info,
			K.Infotext, KnownColor.InfoText, K.Menu, KnownColor.Menu, K.Menutext, KnownColor.MenuText,
			K.Scrollbar, KnownColor.ScrollBar, K.Threeddarkshadow, KnownColor.ControlDarkDark,
			K.Threedface, KnownColor.Control, K.Threedhighlight, KnownColor.ControlLightLight,
			K.Threedlightshadow, KnownColor.ControlLight, K.Threedshadow, KnownColor.ControlDark,
			K.Window, KnownColor.Window, K.Windowframe, KnownColor.WindowFrame, K.Windowtext, KnownColor.WindowText);
		public static readonly int[] kDirectionKTable = Table(K.Ltr, 0, K.Rtl, 1);
		// the parser drops marker, run-in, compact (5-7) and inline-table (9)
		public static readonly int[] kDisplayKTable = Table(K.Block, 1, K.Inline, 2, K.Inline_block, 3, K.List_item, 4,
			K.Marker, 5, K.Run_in, 6, K.Compact, 7, K.Table, 8, K.Inline_table, 9, K.Table_row_group, 10,
			K.Table_column, 11, K.Table_column_group, 12, K.Table_header_group, 13, K.Table_footer_group, 14,
			K.Table_row, 15, K.Table_cell, 16, K.Table_caption, 17);
		public static readonly int[] kElevationKTable = Table(K.Below, 1, K.Level, 2, K.Above, 3, K.Higher, 4, K.Lower, 5);
		public static readonly int[] kEmptyCellsKTable = Table(K.Show, 0, K.Hide, 1);
		public static readonly int[] kFloatKTable = Table(K.Left, 1, K.Right, 2);
		public static readonly int[] kFloatEdgeKTable = Table(K.Content_box, 0, K.Padding_box, 1, K.Border_box, 2, K.Margin_box, 3);
		public static readonly int[] kFontKTable = Table(K.Caption, 1, K.Icon, 2, K.Menu, 3, K.Message_box, 4,
			K.Small_caption, 5, K.Status_bar, 6);
		// CssValueConverter reads 0-6 as 7.5pt to 36pt, larger as 12pt and smaller as 10pt
		public static readonly int[] kFontSizeKTable = Table(K.Xx_small, 0, K.X_small, 1, K.Small, 2, K.Medium, 3,
			K.Large, 4, K.X_large, 5, K.Xx_large, 6, K.Larger, 7, K.Smaller, 8);
		public static readonly int[] kFontStretchKTable = Table(K.Ultra_condensed, -4, K.Extra_condensed, -3,
			K.Condensed, -2, K.Semi_condensed, -1, K.Semi_expanded, 1, K.Expanded, 2, K.Extra_expanded, 3,
			K.Ultra_expanded, 4, K.Wider, 10, K.Narrower, -10);
		public static readonly int[] kFontStyleKTable = Table(K.Normal, 0, K.Italic, 1, K.Oblique, 2);
		public static readonly int[] kFontVariantKTable = Table(K.Normal, 0, K.Small_caps, 1);
		public static readonly int[] kVerticalFontKTable = Table(K.None, 0, K.True, 1, K.False, 2);
		public static readonly int[] kFontWeightKTable = Table(K.Normal, 400, K.Bold, 700, K.Bolder, 1, K.Lighter, -1);
		public static readonly int[] kKeyEquivalentKTable = Table();
		public static readonly int[] kKinsokuKTable = Table(K.Auto, 1, K.None, 2, K.True, 3);
		public static readonly int[] kListStyleKTable = Table(K.Disc, 0, K.Circle, 1, K.Square, 2, K.Decimal, 3,
			K.Decimal_leading_zero, 4, K.Lower_roman, 5, K.Upper_roman, 6, K.Lower_greek, 7, K.Lower_alpha, 8,
			K.Lower_latin, 8, K.Upper_alpha, 9, K.Upper_latin, 9, K.Hebrew, 10, K.Armenian, 11, K.Georgian, 12,
			K.Cjk_ideographic, 13, K.Hiragana, 14, K.Katakana, 15, K.Hiragana_iroha, 16, K.Katakana_iroha, 17);
		public static readonly int[] kListStylePositionKTable = Table(K.Inside, 0, K.Outside, 1);
		public static readonly int[] kOutlineColorKTable = Table(K.Invert, 1);
		public static readonly int[] kOverflowKTable = Table(K.Visible, 0, K.Hidden, 1, K.Scroll, 2);
		public static readonly int[] kPageBreakKTable = Table(K.Always, 1, K.Avoid, 2, K.Left, 3, K.Right, 4);
		public static readonly int[] kPageBreakInsideKTable = Table(K.Avoid, 2);
		public static readonly int[] kPageMarksKTable = Table(K.Crop, 1, K.Cross, 2);
		public static readonly int[] kPitchKTable = Table(K.X_low, 1, K.Low, 2, K.Medium, 3, K.High, 4, K.X_high, 5);
		public static readonly int[] kPositionKTable = Table(K.Static, 0, K.Relative, 1, K.Absolute, 2, K.Fixed, 3);
		public static readonly int[] kResizerKTable = Table(K.Both, 1, K.Horizontal, 2, K.Vertical, 3);
		// the section report's ddShrinkToFitTypes
		public static readonly int[] kShrinkToFitKTable = Table(K.None, 0, K.True, 1);
		public static readonly int[] kSpeakKTable = Table(K.Spell_out, 1);
		public static readonly int[] kSpeakHeaderKTable = Table(K.Once, 0, K.Always, 1);
		public static readonly int[] kSpeakNumeralKTable = Table(K.Digits, 0, K.Continuous, 1);
		public static readonly int[] kSpeakPunctuationKTable = Table(K.None, 0, K.Code, 1);
		public static readonly int[] kSpeechRateKTable = Table(K.X_slow, 1, K.Slow, 2, K.Medium, 3, K.Fast, 4,
			K.X_fast, 5, K.Faster, 6, K.Slower, 7);
		public static readonly int[] kTableLayoutKTable = Table(K.Fixed, 1);
		public static readonly int[] kTextAlignKTable = Table(K.Left, 1, K.Right, 2, K.Center, 3, K.Justify, 4);
		public static readonly int[] kTextDecorationKTable = Table(K.None, 0, K.Underline, 1, K.Overline, 2,
			K.Line_through, 4, K.Blink, 8);
		public static readonly int[] kTextJustifyKTable = Table(K.Auto, 0, K.Inter_word, 1, K.Inter_ideograph, 2,
			K.Distribute, 3, K.Distribute_all_lines, 4, K.Newspaper, 5);
		public static readonly int[] kTextTransformKTable = Table(K.Capitalize, 1, K.Lowercase, 2, K.Uppercase, 3);
		public static readonly int[] kUnicodeBidiKTable = Table(K.Embed, 1, K.Bidi_override, 2);
		public static readonly int[] kUserFocusKTable = Table(K.Ignore, 1, K.Select_all, 2, K.Select_before, 3,
			K.Select_after, 4, K.Select_same, 5, K.Select_menu, 6);
		public static readonly int[] kUserInputKTable = Table(K.Enabled, 1, K.Disabled, 2);
		public static readonly int[] kUserModifyKTable = Table(K.Read_only, 0, K.Read_write, 1, K.Write_only, 2);
		public static readonly int[] kUserSelectKTable = Table(K.Text, 1, K.Element, 2, K.All, 3);
		public static readonly int[] kVerticalAlignKTable = Table(K.Baseline, 10, K.Sub, 11, K.Super, 12, K.Top, 13,
			K.Text_top, 14, K.Middle, 15, K.Text_bottom, 16, K.Bottom, 17);
		public static readonly int[] kVisibilityKTable = Table(K.Hidden, 0, K.Visible, 1, K.Collapse, 2);
		public static readonly int[] kVolumeKTable = Table(K.Silent, 0, K.X_soft, 1, K.Soft, 2, K.Medium, 3,
			K.Loud, 4, K.X_loud, 5);
		public static readonly int[] kWhitespaceKTable = Table(K.Normal, 0, K.Pre, 1, K.Nowrap, 2);
		// the section report's ddWrapModeTypes
		public static readonly int[] kWrapModeKTable = Table(K.Word_wrap, 0, K.Char_wrap, 1, K.Nowrap, 2);

		/// <summary>
		/// The names of the properties. A name is the eCSSProperty name in lower case with '-' for
		/// '_', but for the section report's own text properties, which are written with "ddo-".
		/// </summary>
		private static readonly string[] s_propertyNames = CreatePropertyNames();
		private static readonly Dictionary<string, eCSSProperty> s_properties = CreateProperties();

		private static string[] CreatePropertyNames()
		{
			string[] names = new string[(int)eCSSProperty.Count];
			for (eCSSProperty property = 0; property < eCSSProperty.Count; property++)
				names[(int)property] = property.ToString().ToLowerInvariant().Replace('_', '-');
			names[(int)eCSSProperty.Text_shrink_to_fit] = "ddo-shrink-to-fit";
			names[(int)eCSSProperty.Text_wrap_mode] = "ddo-wrap-mode";
			names[(int)eCSSProperty.Text_enable_kinsoku] = "ddo-enable-kinsoku";
			return names;
		}

		private static Dictionary<string, eCSSProperty> CreateProperties()
		{
			var properties = new Dictionary<string, eCSSProperty>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < s_propertyNames.Length; i++)
				properties[s_propertyNames[i]] = (eCSSProperty)i;
			return properties;
		}

		/// <summary>The property of a name, or Unknown.</summary>
		public static eCSSProperty LookupProperty(string sProperty)
		{
			eCSSProperty property;
			if (sProperty != null && s_properties.TryGetValue(sProperty, out property))
				return property;
			return eCSSProperty.Unknown;
		}

		public static string GetStringValue(eCSSProperty property)
		{
			if (property < 0 || property >= eCSSProperty.Count)
				return string.Empty;
			return s_propertyNames[(int)property];
		}

		/// <summary>
		/// The keyword that an enumerated value of a property stands for, or an empty string.
		/// </summary>
		public static string LookupPropertyValue(eCSSProperty property, int value)
		{
			int[] table = GetKeywordTable(property);
			if (table != null)
			{
				for (int i = 0; 0 <= table[i]; i += 2)
				{
					if (table[i + 1] == value)
						return CssKeywords.GetStringValue((eCSSKeyword)table[i]);
				}
			}
			return string.Empty;
		}

		/// <summary>The system colour keyword of a KnownColor value.</summary>
		public static bool GetColorName(int value, ref string name)
		{
			for (int i = 0; 0 <= kColorKTable[i]; i += 2)
			{
				if (kColorKTable[i + 1] == value)
				{
					name = CssKeywords.GetStringValue((eCSSKeyword)kColorKTable[i]);
					return true;
				}
			}
			return false;
		}

		/// <summary>The keyword table of a property (as the value parser reads it), or null.</summary>
		private static int[] GetKeywordTable(eCSSProperty property)
		{
			switch (property)
			{
				case eCSSProperty.Background_attachment: return kBackgroundAttachmentKTable;
				case eCSSProperty.Background_color: return kBackgroundColorKTable;
				case eCSSProperty.Background_repeat: return kBackgroundRepeatKTable;
				case eCSSProperty.Background_x_position: return kBackgroundXPositionKTable;
				case eCSSProperty.Background_y_position: return kBackgroundYPositionKTable;
				case eCSSProperty.Border_collapse: return kBorderCollapseKTable;
				case eCSSProperty.Border_bottom_color:
				case eCSSProperty.Border_left_color:
				case eCSSProperty.Border_right_color:
				case eCSSProperty.Border_top_color: return kBorderColorKTable;
				case eCSSProperty.Border_bottom_style:
				case eCSSProperty.Border_left_style:
				case eCSSProperty.Border_right_style:
				case eCSSProperty.Border_top_style:
				case eCSSProperty.Outline_style: return kBorderStyleKTable;
				case eCSSProperty.Border_bottom_width:
				case eCSSProperty.Border_left_width:
				case eCSSProperty.Border_right_width:
				case eCSSProperty.Border_top_width:
				case eCSSProperty.Outline_width: return kBorderWidthKTable;
				case eCSSProperty.Box_sizing: return kBoxSizingKTable;
				case eCSSProperty.Caption_side: return kCaptionSideKTable;
				case eCSSProperty.Clear: return kClearKTable;
				case eCSSProperty.Color: return kColorKTable;
				case eCSSProperty.Direction: return kDirectionKTable;
				case eCSSProperty.Display: return kDisplayKTable;
				case eCSSProperty.Elevation: return kElevationKTable;
				case eCSSProperty.Empty_cells: return kEmptyCellsKTable;
				case eCSSProperty.Float: return kFloatKTable;
				case eCSSProperty.Float_edge: return kFloatEdgeKTable;
				case eCSSProperty.Font:
				case eCSSProperty.Font_family: return kFontKTable;
				case eCSSProperty.Font_size: return kFontSizeKTable;
				case eCSSProperty.Font_stretch: return kFontStretchKTable;
				case eCSSProperty.Font_style: return kFontStyleKTable;
				case eCSSProperty.Font_variant: return kFontVariantKTable;
				case eCSSProperty.Ddo_font_vertical: return kVerticalFontKTable;
				case eCSSProperty.Font_weight: return kFontWeightKTable;
				case eCSSProperty.Key_equivalent: return kKeyEquivalentKTable;
				case eCSSProperty.List_style_position: return kListStylePositionKTable;
				case eCSSProperty.List_style_type: return kListStyleKTable;
				case eCSSProperty.Marks: return kPageMarksKTable;
				case eCSSProperty.Outline_color: return kOutlineColorKTable;
				case eCSSProperty.Overflow: return kOverflowKTable;
				case eCSSProperty.Page_break_after:
				case eCSSProperty.Page_break_before: return kPageBreakKTable;
				case eCSSProperty.Page_break_inside: return kPageBreakInsideKTable;
				case eCSSProperty.Pitch: return kPitchKTable;
				case eCSSProperty.Position: return kPositionKTable;
				case eCSSProperty.Resizer: return kResizerKTable;
				case eCSSProperty.Speak: return kSpeakKTable;
				case eCSSProperty.Speak_header: return kSpeakHeaderKTable;
				case eCSSProperty.Speak_numeral: return kSpeakNumeralKTable;
				case eCSSProperty.Speak_punctuation: return kSpeakPunctuationKTable;
				case eCSSProperty.Speech_rate: return kSpeechRateKTable;
				case eCSSProperty.Table_layout: return kTableLayoutKTable;
				case eCSSProperty.Text_align: return kTextAlignKTable;
				case eCSSProperty.Text_decoration: return kTextDecorationKTable;
				case eCSSProperty.Text_justify: return kTextJustifyKTable;
				case eCSSProperty.Text_transform: return kTextTransformKTable;
				case eCSSProperty.Unicode_bidi: return kUnicodeBidiKTable;
				case eCSSProperty.User_focus: return kUserFocusKTable;
				case eCSSProperty.User_input: return kUserInputKTable;
				case eCSSProperty.User_modify: return kUserModifyKTable;
				case eCSSProperty.User_select: return kUserSelectKTable;
				case eCSSProperty.Vertical_align: return kVerticalAlignKTable;
				case eCSSProperty.Visibility: return kVisibilityKTable;
				case eCSSProperty.Volume: return kVolumeKTable;
				case eCSSProperty.White_space: return kWhitespaceKTable;
				case eCSSProperty.Text_shrink_to_fit: return kShrinkToFitKTable;
				case eCSSProperty.Text_wrap_mode: return kWrapModeKTable;
				case eCSSProperty.Text_enable_kinsoku: return kKinsokuKTable;
				default: return null;
			}
		}
	}
}
