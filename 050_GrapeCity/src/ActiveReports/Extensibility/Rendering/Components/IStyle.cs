using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing;
using System.IO;
using System.Globalization;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a style block containing all presentation properties.
	/// </summary>
	public interface IStyle
	{
		/// <summary>
		/// Default border weight.
		/// </summary>
		Length DefaultBorderWidth { get; }

		/// <summary>
		/// Left edge border weight.
		/// </summary>
		Length LeftBorderWidth { get; }

		/// <summary>
		/// Top edge border weight.
		/// </summary>
		Length TopBorderWidth { get; }

		/// <summary>
		/// Right edge border weight.
		/// </summary>
		Length RightBorderWidth { get; }

		/// <summary>
		/// Bottom edge border weight.
		/// </summary>
		Length BottomBorderWidth { get; }

		/// <summary>
		/// Default border style.
		/// </summary>
		String DefaultBorderStyle { get; }

		/// <summary>
		/// Left edge border style.
		/// </summary>
		String LeftBorderStyle { get; }

		/// <summary>
		/// Top edge border style.
		/// </summary>
		String TopBorderStyle { get; }

		/// <summary>
		/// Right edge border style.
		/// </summary>
		String RightBorderStyle { get; }

		/// <summary>
		/// Bottom edge border style.
		/// </summary>
		String BottomBorderStyle { get; }

		/// <summary>
		/// Background color.
		/// </summary>
		string BackgroundColor { get; }

		/// <summary>
		/// Default border color.
		/// </summary>
		string DefaultBorderColor { get; }

		/// <summary>
		/// Left edge border color.
		/// </summary>
		string LeftBorderColor { get; }

		/// <summary>
		/// Top edge border color.
		/// </summary>
		string TopBorderColor { get; }

		/// <summary>
		/// Right edge border color.
		/// </summary>
		string RightBorderColor { get; }

		/// <summary>
		/// Bottom edge border color.
		/// </summary>
		string BottomBorderColor { get; }

		/// <summary>
		/// Image data or image id.
		/// </summary>
		object BackgroundImageValue { get; }

		/// <summary>
		/// Determines how to interpret the background image: it can be embedded, an external image
		/// with an expression-based hyperlink, or an image in a stream.
		/// </summary>
		ImageSource BackgroundImageSource { get; }

		/// <summary>
		/// Identifies the mime type of the background image.
		/// </summary>
		String BackgroundImageMimeType { get; }

		/// <summary>
		/// How to tile the image when the size of the image does not fill the space allocated for the image.
		/// </summary>
		string BackgroundRepeat { get; }

		/// <summary>
		/// The image stream, processed based on the specified PBIDImage property and any other
		/// extensions for background image.
		/// </summary>
		Stream BackgroundImage { get; }

		/// <summary>
		/// Left padding.
		/// </summary>
		Length PaddingLeft { get; }

		/// <summary>
		/// Top padding.
		/// </summary>
		Length PaddingTop { get; }

		/// <summary>
		/// Right padding.
		/// </summary>
		Length PaddingRight { get; }

		/// <summary>
		/// Bottom padding.
		/// </summary>
		Length PaddingBottom { get; }

		/// <summary>
		/// Determines a direction and layout of horizontal and vertical texts.
		/// </summary>
		string WritingMode { get; }

		/// <summary>
		/// Name of available font.
		/// </summary>
		String FontFamily { get; }

		/// <summary>
		/// Height of font.
		/// </summary>
		Length FontSize { get; }

		/// <summary>
		/// Italic or normal.
		/// </summary>
		String FontStyle { get; }

		/// <summary>
		/// Underlined, overlined, line-through, or none.
		/// </summary>
		String TextDecoration { get; }

		/// <summary>
		/// Font boldness.
		/// </summary>
		String FontWeight { get; }

		/// <summary>
		/// Language direction (left-to-right or right-to-left).
		/// </summary>
		String Direction { get; }

		/// <summary>
		/// Whether text wraps at the width of its container. Choice of Normal or NoWrap.
		/// </summary>
		string WrapMode { get; }

		/// <summary>
		/// Color of text.
		/// </summary>
		string Color { get; }

		/// <summary>
		/// Text alignment within its container.
		/// </summary>
		string TextAlign { get; }

		/// <summary>
		/// Determines how text aligns itself when the text reaches the right side of its container.
		/// </summary>
		string TextJustify { get; }

		/// <summary>
		/// Text vertical alignment within its container.
		/// </summary>
		String VerticalAlign { get; }

		/// <summary>
		/// Formatting property for Currency, date, time, and number data types.
		/// </summary>
		string Format { get; }

		/// <summary>
		/// Height of line of text in layout mode.
		/// </summary>
		Length LineHeight { get; }

		/// <summary>
		/// Language to pass along to processor.
		/// </summary>
		string Language { get; }

		/// <summary>
		/// Type of background gradient. Default: none.
		/// </summary>
		string BackgroundGradientType { get; }

		/// <summary>
		/// Second background color.
		/// </summary>
		string BackgroundGradientEndColor { get; }

		/// <summary>
		/// The calendar to use for a date format.
		/// </summary>
		string Calendar { get; }

		/// <summary>
		/// The numeral language to use for a date format.
		/// </summary>
		String NumeralLanguage { get; }

		/// <summary>
		/// The numeral variant to use for a date format.
		/// </summary>
		int NumeralVariant { get; }

		/// <summary>
		/// Spacing between lines of text.
		/// </summary>
		Length LineSpacing { get; }

		/// <summary>
		/// Spacing between characters.
		/// </summary>
		Length CharacterSpacing { get; }

		/// <summary>
		/// Weight of shadow.
		/// </summary>
		Length ShadowOffset { get; }

		/// <summary>
		/// Reduce font size to fit in available space.
		/// </summary>
		bool ShrinkToFit { get; }

		/// <summary>
		/// Minimum percentage for reduced font for ShrinkToFit.
		/// </summary>
		int MinCondenseRate { get; }

		/// <summary>
		/// Angle of rotation of text.
		/// </summary>
		float Angle { get; }

		/// <summary>
		/// Level at which to generate table of contents.
		/// </summary>
		int HeadingLevel { get; }

		/// <summary>
		/// Maximum level of subitems.
		/// </summary>
		int MaxLevel { get; }

		/// <summary>
		/// Leading char for toc item.
		/// </summary>
		string LeadingChar { get; }
		/// <summary>
		/// Label expression for toc item.
		/// </summary>
		string LabelExpression { get; }

		/// <summary>
		/// Determines whether to display page number in toc item.
		/// </summary>
		bool DisplayPageNumber { get; }

		/// <summary>
		/// Indentation of first line of text in block.
		/// </summary>
		Length TextIndent { get; }
	}

	/// <summary>
	/// Represents a style with additional properties used by render components.
	/// </summary>
	public interface IStyleExtended : IStyle, IUprightTextStyle
	{
		/// <summary>
		/// Mode to use static value instead of calculatig on the initialization.
		/// </summary>
		bool IsStatic { get; }

		/// <summary>
		/// Formatted string.
		/// </summary>
		StringFormatEx GetStringFormat(float boundHeight);

		/// <summary>
		/// Complete font info from style coupled with range.
		/// </summary>
		FontInfo FontInfo { get; }

		/// <summary>
		/// Evaluated default border style.
		/// </summary>
		BorderDrawingStyle DefaultBorderStyleValue { get; }

		/// <summary>
		/// Evaluated left border style.
		/// </summary>
		BorderDrawingStyle? LeftBorderStyleValue { get; }

		/// <summary>
		/// Evaluated top border style.
		/// </summary>
		BorderDrawingStyle? TopBorderStyleValue { get; }

		/// <summary>
		/// Evaluated right border style.
		/// </summary>
		BorderDrawingStyle? RightBorderStyleValue { get; }

		/// <summary>
		/// Evaluated bottom border style.
		/// </summary>
		BorderDrawingStyle? BottomBorderStyleValue { get; }

		/// <summary>
		/// Whether we need to format the string or it is already formatted.
		/// </summary>
		bool NeedsFormatting { get; }

		/// <summary>
		/// Culture to use for expressions evaluation.
		/// </summary>
		CultureInfo Culture { get; }
	}
}
