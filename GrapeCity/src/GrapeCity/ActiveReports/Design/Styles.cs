using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates style attributes.
	/// </summary>
	public enum Styles
	{
		/// <summary>
		/// Background color.
		/// </summary>
		BackgroundColor = 1,
		/// <summary>
		/// Background image.
		/// </summary>
		BackgroundImage,
		/// <summary>
		/// Border color. 
		/// </summary>
		BorderColor,
		/// <summary>
		/// Borders style.
		/// </summary>
		BorderStyle,
		/// <summary>
		/// Borders width.
		/// </summary>
		BorderWidth,
		/// <summary>
		/// Background gradient type.
		/// </summary>
		BackgroundGradientType,
		/// <summary>
		/// Background gradient end color.
		/// </summary>
		BackgroundGradientEndColor,
		/// <summary>
		/// Text font.
		/// </summary>
		Font,
		/// <summary>
		/// Text padding from borders.
		/// </summary>
		Padding,
		/// <summary>
		/// Text format (used with converting functions).
		/// </summary>
		Format,
		/// <summary>
		/// Text decoration (underline etc...)
		/// </summary>
		TextDecoration,
		/// <summary>
		/// Text align.
		/// </summary>
		TextAlign,
		/// <summary>
		/// Vertical align.
		/// </summary>
		VerticalAlign,
		/// <summary>
		/// Font color.
		/// </summary>
		Color,
		/// <summary>
		/// Line height.
		/// </summary>
		LineHeight,
		/// <summary>
		/// Direction. LTR (left to right) or RTL (right to left)
		/// </summary>
		Direction,
		/// <summary>
		/// Writing mode(lrtb - left to right then top to bottom or tbrl - top to bottom then right to left).
		/// </summary>
		WritingMode,
		/// <summary>
		/// Language.
		/// </summary>
		Language,
		/// <summary>
		/// Uni bidirectional text (To support Hebrew and Arabic languages).
		/// </summary>
		UnicodeBiDi,
		/// <summary>
		/// Calendar (used with converting functions).
		/// </summary>
		Calendar,
		/// <summary>
		/// Numerical language (used with converting functions)
		/// </summary>
		NumeralLanguage,
		/// <summary>
		/// Numeral variant (used with converting functions).
		/// </summary>
		NumeralVariant,
		/// <summary>
		/// Lines spacing.
		/// </summary>
		LineSpacing,
		/// <summary>
		/// Characters spacing.
		/// </summary>
		CharacterSpacing,
		/// <summary>
		/// Justifies text lines.
		/// </summary>
		TextJustify,
		/// <summary>
		/// Wrap mode.
		/// </summary>
		WrapMode,
		/// <summary>
		/// Shadow Offset.
		/// </summary>
		ShadowOffset,
		/// <summary>
		/// Heading Level.
		/// </summary>
		HeadingLevel,
		///<summary>
		/// Shrink data item text to fit in available space.
		/// </summary>
		ShrinkToFit,
		///<summary>
		/// Sets minimum condense rate while ShrinkToFit is set to KanaSingleLine or EastAsianSingleLine.
		/// </summary>
		MinCondenseRate,
		///<summary>
		/// Angle of text in degrees to compensate (RotateFlipType takes priority if both are specified).
		/// </summary>
		Angle,
		///<summary>
		/// List numbering style.
		/// </summary>
		NumberingStyle,
		///<summary>
		/// Number of nesting levels. -1 - unlimited.
		/// </summary>
		MaxLevel,
		///<summary>
		/// Leader Char.
		/// </summary>
		LeadingChar,
		///<summary>
		/// TextIndent.
		/// </summary>
		TextIndent,
		/// <summary>
		/// Display or hide page number at footer or header area.
		/// </summary>
		DisplayPageNumber,
		/// <summary>
		/// Display or hide fill characters to display.
		/// </summary>
		DisplayFillCharacters,
		/// <summary>
		/// StyleName 
		/// </summary>
		StyleName,
		/// <summary>
		/// When the writing mode is vertical, 
		/// specify whether the character is upright or sideways.
		/// </summary>
		UprightInVerticalText
	}
}
