using System;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Evaluates each style property of a style program against one data scope, so the same program
	/// can give different values for different data.
	/// </summary>
	internal sealed class StyleAdapter : IStyleExtended, IStyle, IUprightTextStyle
	{
		private readonly StyleProgram _program;
		private readonly IDataScopeInternal _scope;

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleAdapter"/> class.
		/// </summary>
		/// <param name="program">The style program to evaluate.</param>
		/// <param name="scope">The data scope in which the style is evaluated.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="program" /> or <paramref name="scope" /> is <see langword="null"/>.
		/// </exception>
		public StyleAdapter(StyleProgram program, IDataScopeInternal scope)
		{
			// Both arguments are required because every property reads through them.
			if (program == null)
			{
				throw new ArgumentNullException(nameof(program));
			}

			if (scope == null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			_program = program;
			_scope = scope;
		}

		/// <summary>
		/// Gets a value indicating whether style has static properties.
		/// </summary>
		public bool IsStatic => _program.IsStatic;

		/// <summary>
		/// Gets the report this style applies to.
		/// </summary>
		public IReport Report => _program.Report;

		/// <summary>
		/// Gets the thickness of the border.
		/// </summary>
		public Length DefaultBorderWidth => _program.DefaultBorderWidth(_scope);

		/// <summary>
		/// Gets the thickness of the left border.
		/// </summary>
		public Length LeftBorderWidth => _program.LeftBorderWidth(_scope);

		/// <summary>
		/// Gets the thickness of the top border.
		/// </summary>
		public Length TopBorderWidth => _program.TopBorderWidth(_scope);

		/// <summary>
		/// Gets the thickness of the right border.
		/// </summary>
		public Length RightBorderWidth => _program.RightBorderWidth(_scope);

		/// <summary>
		/// Gets the thickness of the bottom border.
		/// </summary>
		public Length BottomBorderWidth => _program.BottomBorderWidth(_scope);

		/// <summary>
		/// Gets the default border style of the report item.
		/// </summary>
		/// <value>The default border style.</value>
		public string DefaultBorderStyle => _program.DefaultBorderStyle(_scope);

		/// <summary>
		/// Gets the left border style of the report item.
		/// </summary>
		/// <value>The left border style.</value>
		public string LeftBorderStyle
		{
			get
			{
				// A side with no style, whether null or empty, inherits the default border style.
				var style = _program.LeftBorderStyle(_scope);
				return (string.IsNullOrEmpty(style) ? DefaultBorderStyle : style);
			}
		}

		/// <summary>
		/// Gets the top border style of the report item.
		/// </summary>
		/// <value>The top border style.</value>
		public string TopBorderStyle
		{
			get
			{
				// Same fallback as the left side: an empty top style inherits the default.
				var style = _program.TopBorderStyle(_scope);
				return (string.IsNullOrEmpty(style) ? DefaultBorderStyle : style);
			}
		}

		/// <summary>
		/// Gets the right border style of the report item.
		/// </summary>
		/// <value>The right border style.</value>
		public string RightBorderStyle
		{
			get
			{
				// Same fallback as the left side: an empty right style inherits the default.
				var style = _program.RightBorderStyle(_scope);
				return (string.IsNullOrEmpty(style) ? DefaultBorderStyle : style);
			}
		}

		/// <summary>
		/// Gets the bottom border style of the report item.
		/// </summary>
		/// <value>The bottom border style.</value>
		public string BottomBorderStyle
		{
			get
			{
				// Same fallback as the left side: an empty bottom style inherits the default.
				var style = _program.BottomBorderStyle(_scope);
				return (string.IsNullOrEmpty(style) ? DefaultBorderStyle : style);
			}
		}

		/// <summary>
		/// Gets the default border color of the report item.
		/// </summary>
		/// <value>The default border color.</value>
		public string DefaultBorderColor => _program.DefaultBorderColor(_scope);

		/// <summary>
		/// Gets the left border color of the report item.
		/// </summary>
		/// <value>The left border color.</value>
		public string LeftBorderColor => _program.LeftBorderColor(_scope);

		/// <summary>
		/// Gets the top border color of the report item.
		/// </summary>
		/// <value>The top border color.</value>
		public string TopBorderColor => _program.TopBorderColor(_scope);

		/// <summary>
		/// Gets the right border color of the report item.
		/// </summary>
		/// <value>The right border color.</value>
		public string RightBorderColor => _program.RightBorderColor(_scope);

		/// <summary>
		/// Gets the bottom border color of the report item.
		/// </summary>
		/// <value>The bottom border color.</value>
		public string BottomBorderColor => _program.BottomBorderColor(_scope);

		/// <summary>
		/// Gets the background color of the report item.
		/// </summary>
		/// <value>The background color.</value>
		public string BackgroundColor => _program.BackgroundColor(_scope);

		/// <summary>
		/// Gets the background image of the report item.
		/// </summary>
		/// <value>The background image.</value>
		public object BackgroundImageValue => _program.BackgroundImageValue(_scope);

		/// <summary>
		/// Gets the background image source of the report item.
		/// </summary>
		/// <value>The background image source.</value>
		public ImageSource BackgroundImageSource => _program.Style.BackgroundImage.Source;

		/// <summary>
		/// Gets the background image MIME type of the report item.
		/// </summary>
		/// <value>The background image MIME type.</value>
		public string BackgroundImageMimeType => _program.BackgroundImageMimeType(_scope);

		/// <summary>
		/// Gets how to repeat the background image of the report item.
		/// </summary>
		/// <value>The background image repeat setting.</value>
		public string BackgroundRepeat => _program.BackgroundRepeat(_scope);

		/// <summary>
		/// Gets the value of the BackgroundImage style item as a stream of binary data.
		/// </summary>
		public Stream BackgroundImage
		{
			get
			{
				// Returns null when no image locator service is registered or the locator finds no
				// image.
				var imageLocator = _program.RenderingContext.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
				CheckedImage checkedImage = imageLocator?.GetImageData((IStyle)this, false);
				return checkedImage?.Stream;
			}
		}

		/// <summary>
		/// Gets the background gradient type of the report item.
		/// </summary>
		/// <value>The background gradient type.</value>
		public string BackgroundGradientType => _program.BackgroundGradientType(_scope);

		/// <summary>
		/// Gets the background gradient end color of the report item.
		/// </summary>
		/// <value>The background gradient end color.</value>
		public string BackgroundGradientEndColor => _program.BackgroundGradientEndColor(_scope);

		/// <summary>
		/// Gets the padding on the left side of the report item.
		/// </summary>
		/// <value>The padding on the left side.</value>
		public Length PaddingLeft => _program.PaddingLeft(_scope);

		/// <summary>
		/// Gets the padding on the top side of the report item.
		/// </summary>
		/// <value>The padding on the top side.</value>
		public Length PaddingTop => _program.PaddingTop(_scope);

		/// <summary>
		/// Gets the padding on the right side of the report item.
		/// </summary>
		/// <value>The padding on the right side.</value>
		public Length PaddingRight => _program.PaddingRight(_scope);

		/// <summary>
		/// Gets the padding on the bottom side of the report item.
		/// </summary>
		/// <value>The padding on the bottom side.</value>
		public Length PaddingBottom => _program.PaddingBottom(_scope);

		/// <summary>
		/// Gets the writing mode of the report item.
		/// </summary>
		/// <value>The writing mode.</value>
		public string WritingMode
		{
			// Writing mode is only honored when MinCondenseRate is exactly 100. Any other rate,
			// for example 80, forces "lr-tb".
			get
			{
				// Text cannot be rotated when it is condensed, so force writing mode value to 'lr-tb'
				return (IsUncondensed()) ? _program.WritingMode(_scope) : "lr-tb";
			}
		}

		/// <summary>
		/// Gets the whether to keep text upright when style is set to vertical.
		/// </summary>
		/// <value>The whether to keep text upright when style is set to vertical.</value>
		public string UprightInVerticalText => _program.UprightInVerticalText(_scope);

		/// <summary>
		/// Gets the name of the font family for the report item.
		/// </summary>
		/// <value>The name of the font family.</value>
		public string FontFamily => _program.FontFamily(_scope);

		/// <summary>
		/// Gets the size of the font.
		/// </summary>
		/// <value>The size of the font.</value>
		public Length FontSize => _program.FontSize(_scope);

		/// <summary>
		/// Gets the style of the font.
		/// </summary>
		/// <value>The style of the font.</value>
		public string FontStyle => _program.FontStyle(_scope);

		/// <summary>
		/// Gets the weight of the font.
		/// </summary>
		/// <value>The weight of the font.</value>
		public string FontWeight => _program.FontWeight(_scope);

		/// <summary>
		/// Gets the text decoration of the report item.
		/// </summary>
		/// <value>The text decoration.</value>
		public string TextDecoration => _program.TextDecoration(_scope);

		/// <summary>
		/// Gets the reading order of the report item.
		/// </summary>
		/// <value>The reading order.</value>
		public string Direction => _program.Direction(_scope);

		/// <summary>
		/// Gets the line break settings of the report item.
		/// </summary>
		/// <value>The line break setting.</value>
		public string WrapMode => _program.WrapMode(_scope);

		/// <summary>
		/// Gets the foreground color of the report item.
		/// </summary>
		/// <value>The foreground color.</value>
		public string Color => _program.Color(_scope);

		/// <summary>
		/// Gets the horizontal alignment of text within its canvas.
		/// </summary>
		/// <value>The alignment of the text horizontally.</value>
		public string TextAlign => _program.TextAlign(_scope);

		/// <summary>
		/// Gets the justification of text within its canvas.
		/// </summary>
		/// <value>The justification of the text.</value>
		public string TextJustify => _program.TextJustify(_scope);

		/// <summary>
		/// Gets the vertical alignment of text within its canvas.
		/// </summary>
		/// <value>The alignment of the text vertically.</value>
		public string VerticalAlign => _program.VerticalAlign(_scope);

		/// <summary>
		/// Gets the interpretation of the expression for visualization.
		/// </summary>
		/// <value>The interpretation of the expression for visualization.</value>
		public string Format => _program.Format(_scope);

		/// <summary>
		/// Gets the height of a line of text in the report item.
		/// </summary>
		/// <value>The line height.</value>
		public Length LineHeight => _program.LineHeight(_scope);

		/// <summary>
		/// Gets the language localization for expression results for the report item.
		/// </summary>
		/// <value>The language localization.</value>
		public string Language => _program.Language(_scope);

		/// <summary>
		/// Gets the calendar to use to format dates for the report item.
		/// </summary>
		/// <value>The calendar.</value>
		public string Calendar => _program.Calendar(_scope);

		/// <summary>
		/// Gets the language for converting report item numbers to standard (ASCII) numerals.
		/// </summary>
		/// <value>The language for numeral conversion.</value>
		public string NumeralLanguage => _program.NumeralLanguage(_scope);

		/// <summary>
		/// Gets the variant of language specified for numeral conversion of the report item.
		/// </summary>
		/// <value>The variant of the language.</value>
		public int NumeralVariant => _program.NumeralVariant(_scope);

		/// <summary>
		/// Gets the line spacing for the report item.
		/// </summary>
		/// <value>The line spacing.</value>
		public Length LineSpacing => _program.LineSpacing(_scope);

		/// <summary>
		/// Gets the character spacing for the report item.
		/// </summary>
		/// <value>The character spacing.</value>
		public Length CharacterSpacing => _program.CharacterSpacing(_scope);

		/// <summary>
		/// Gets the distance between the text and the shadow.
		/// </summary>
		/// <value>The shadow offset.</value>
		public Length ShadowOffset => _program.ShadowOffset(_scope);

		/// <summary>
		/// Gets a value indicating whether to shrink the html of the report item to fit.
		/// </summary>
		/// <value><see langword="true"/> if shrink the html to fit; otherwise, <see langword="false"/>.</value>
		public bool ShrinkToFit
		{
			get
			{
				// Shrinking is off for vertical "tb-rl" text and for condensed text, whatever the
				// program says. The writing mode check goes through WritingMode, so condensed text
				// already reads as "lr-tb".
				return (_program.ShrinkToFit(_scope) && !string.Equals(WritingMode, "tb-rl", StringComparison.OrdinalIgnoreCase) && IsUncondensed());
			}
		}

		/// <summary>
		/// Gets the minimum rate used to condense text.
		/// </summary>
		/// <value>The minimum condense rate.</value>
		public int MinCondenseRate => _program.MinCondenseRate(_scope);

		/// <summary>
		/// Gets the angle of the text.
		/// </summary>
		/// <value>The angle.</value>
		public float Angle => (IsUncondensed()) ? _program.Angle(_scope) : 0;

		/// <summary>
		/// Gets the heading level.
		/// </summary>
		/// <value>The heading level.</value>
		public int HeadingLevel => _program.HeadingLevel(_scope);

		/// <summary>
		/// Gets the max item's level value.
		/// </summary>
		/// <value>The max.</value>
		public int MaxLevel => _program.MaxLevel(_scope);

		/// <summary>
		/// Gets the leading character of the bookmark.
		/// </summary>
		/// <value>The leading character</value>
		public string LeadingChar => _program.LeadingChar(_scope);

		/// <summary>
		/// Gets a bookmark label.
		/// </summary>
		/// <value>The bookmark label.</value>
		public string LabelExpression => (string)_program.Style.LabelExpression;

		/// <summary>
		/// Gets a value indicating whether the label expression contains the document map page number.
		/// </summary>
		public bool DisplayPageNumber => ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)LabelExpression).HasDocumentMapPageNumber();

		/// <summary>
		/// Gets the amount to indent the first line of paragraphs in the report item.
		/// </summary>
		/// <value>The text indent.</value>
		public Length TextIndent => _program.TextIndent(_scope);

		/// <summary>
		/// Gets the value of DefaultBorderStyle property.
		/// </summary>
		public BorderDrawingStyle DefaultBorderStyleValue => _program.DefaultBorderStyleValue(_scope);

		/// <summary>
		/// Gets the value of the LeftBorderStyle property.
		/// </summary>
		public BorderDrawingStyle? LeftBorderStyleValue => _program.LeftBorderStyleValue(_scope);

		/// <summary>
		/// Gets the value of the TopBorderStyle property.
		/// </summary>
		public BorderDrawingStyle? TopBorderStyleValue => _program.TopBorderStyleValue(_scope);

		/// <summary>
		/// Gets the value of the RightBorderStyle property.
		/// </summary>
		public BorderDrawingStyle? RightBorderStyleValue => _program.RightBorderStyleValue(_scope);

		/// <summary>
		/// Gets the value of the BottomBorderStyle property.
		/// </summary>
		public BorderDrawingStyle? BottomBorderStyleValue => _program.BottomBorderStyleValue(_scope);

		/// <summary>
		/// Gets a value indicating whether the style or style parameters must be evaluated.
		/// </summary>
		public bool NeedsFormatting => _program.NeedsFormatting;

		/// <summary>
		/// Gets the font descriptor.
		/// </summary>
		public FontInfo FontInfo => _program.GetFontDescriptor(_scope);

		/// <summary>
		/// Gets the culture the report item uses.
		/// </summary>
		public CultureInfo Culture => _program.GetCulture(_scope);

		/// <summary>
		/// Gets the string format.
		/// </summary>
		/// <param name="boundHeight">The height of the report item.</param>
		/// <returns>The <see cref="StringFormatEx"/>.</returns>
		public StringFormatEx GetStringFormat(float boundHeight)
		{
			// A positive height uses the positive string format. Zero or a negative height uses
			// the other format.
			return boundHeight > 0 ? _program.GetPositiveStringFormat(_scope) : _program.GetNegativeStringFormat(_scope);
		}

		/// <summary>
		/// Determines whether the minimum condense rate is 100 percent, so that text is not condensed.
		/// </summary>
		private bool IsUncondensed()
		{
			// Only exactly 100 means text is not condensed; Angle, WritingMode and ShrinkToFit all
			// depend on this.
			return (MinCondenseRate == 100);
		}
	}
}
