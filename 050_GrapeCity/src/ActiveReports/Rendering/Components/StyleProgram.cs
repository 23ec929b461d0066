using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Contains intermediate data used to render a <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle"/> object.
	/// </summary>
	public sealed class StyleProgram : ProgramBase
	{
		/// <summary>
		/// Caches per-key style instances; the dictionary is concurrent, so several threads may add
		/// to it at once.
		/// </summary>
		internal readonly ConcurrentDictionary<int, IStyle> StaticInstances = new ConcurrentDictionary<int, IStyle>();

		public IStyle StaticInstance { get; set; }

		/// <summary>
		/// The <see cref="PageReportModel.Style"/> object this program was compiled from.
		/// </summary>
		public readonly Style Style;

		/// <summary>
		/// Initializes a new <see cref="StyleProgram"/> object. This constructor is for pre runtime.
		/// </summary>
		/// <param name="services"><see cref="IProgramServices"/> object.</param>
		/// <param name="style"><see cref="Style"/> object.</param>
		/// <param name="dataContent"><see cref="Content"/> object.</param>
		public StyleProgram(IProgramServices services, Style style, Content dataContent)
			: this(services, style, dataContent, false)
		{
		}

		internal StyleProgram(IProgramServices services, Style style, Content dataContent, bool isRenderTime)
			: base(services, dataContent, isRenderTime)
		{
			if (style == null)
				throw new ArgumentNullException(nameof(style));

			Style = style;

			var zero = Length.Zero;
			DefaultBorderWidth = CompileExpression(style.BorderWidth.Default, zero);
			LeftBorderWidth = CompileExpression(style.BorderWidth.Left, zero);
			TopBorderWidth = CompileExpression(style.BorderWidth.Top, zero);
			RightBorderWidth = CompileExpression(style.BorderWidth.Right, zero);
			BottomBorderWidth = CompileExpression(style.BorderWidth.Bottom, zero);

			var borderStyleDefaultValue = string.Empty;
			DefaultBorderStyle = CompileExpression(style.BorderStyle.Default, borderStyleDefaultValue);
			LeftBorderStyle = CompileExpression(style.BorderStyle.Left, borderStyleDefaultValue);
			TopBorderStyle = CompileExpression(style.BorderStyle.Top, borderStyleDefaultValue);
			RightBorderStyle = CompileExpression(style.BorderStyle.Right, borderStyleDefaultValue);
			BottomBorderStyle = CompileExpression(style.BorderStyle.Bottom, borderStyleDefaultValue);

			var borderColorDefaultValue = string.Empty;
			DefaultBorderColor = CompileExpression(style.BorderColor.Default, borderColorDefaultValue);
			LeftBorderColor = CompileExpression(style.BorderColor.Left, borderColorDefaultValue);
			TopBorderColor = CompileExpression(style.BorderColor.Top, borderColorDefaultValue);
			RightBorderColor = CompileExpression(style.BorderColor.Right, borderColorDefaultValue);
			BottomBorderColor = CompileExpression(style.BorderColor.Bottom, borderColorDefaultValue);

			BackgroundColor = CompileExpression(style.BackgroundColor, string.Empty);

			BackgroundImageValue = CompileExpression(style.BackgroundImage.Value, (object)null);
			BackgroundImageMimeType = CompileExpression(style.BackgroundImage.MIMEType, string.Empty);
			BackgroundRepeat = CompileExpression(style.BackgroundImage.BackgroundRepeat, string.Empty);

			BackgroundGradientType = CompileExpression(style.BackgroundGradientType, string.Empty);
			BackgroundGradientEndColor = CompileExpression(style.BackgroundGradientEndColor, string.Empty);

			PaddingLeft = CompileExpression(style.PaddingLeft, Length.Zero);
			PaddingTop = CompileExpression(style.PaddingTop, Length.Zero);
			PaddingRight = CompileExpression(style.PaddingRight, Length.Zero);
			PaddingBottom = CompileExpression(style.PaddingBottom, Length.Zero);

			WritingMode = CompileExpression(style.WritingMode, string.Empty);
			FontFamily = CompileExpression(style.FontFamily, string.Empty);
			// Font size defaults to Length.Empty rather than zero.
			FontSize = CompileExpression(style.FontSize, Length.Empty);
			FontStyle = CompileExpression(style.FontStyle, string.Empty);
			FontWeight = CompileExpression(style.FontWeight, string.Empty);
			TextDecoration = CompileExpression(style.TextDecoration, string.Empty);
			Direction = CompileExpression(style.Direction, string.Empty);
			WrapMode = CompileExpression(style.WrapMode, string.Empty);
			Color = CompileExpression(style.Color, string.Empty);

			TextAlign = CompileExpression(style.TextAlign, string.Empty);
			TextJustify = CompileExpression(style.TextJustify, string.Empty);
			VerticalAlign = CompileExpression(style.VerticalAlign, string.Empty);

			Format = CompileExpression(style.Format, string.Empty);

			LineHeight = CompileExpression(style.LineHeight, Length.Zero);
			// An empty style language falls back to the report language, or to an empty string
			// when there is no rendering context.
			var defaultLanguage = RenderingContext?.ReportLanguage ?? string.Empty;
			Language = CompileExpression(style.Language.IsEmptyString ? defaultLanguage : style.Language, defaultLanguage);
			Calendar = CompileExpression(style.Calendar, string.Empty);
			NumeralLanguage = CompileExpression(style.NumeralLanguage, string.Empty);
			NumeralVariant = CompileExpression(style.NumeralVariant, 0);
			LineSpacing = CompileExpression(style.LineSpacing, Length.Zero);
			CharacterSpacing = CompileExpression(style.CharacterSpacing, Length.Zero);
			ShadowOffset = CompileExpression(style.ShadowOffset, Length.Zero);
			UprightInVerticalText = CompileExpression(style.UprightInVerticalText, string.Empty);
			ShrinkToFit = CompileExpression(style.ShrinkToFit, false);
			// A condense rate of 100 is the default, and IsVertical requires exactly this value.
			MinCondenseRate = CompileExpression(style.MinCondenseRate, 100);
			Angle = CompileExpression(style.Angle, 0f);
			HeadingLevel = CompileExpression(style.HeadingLevel, 0);
			MaxLevel = CompileExpression(style.MaxLevel, 0);
			LeadingChar = CompileExpression(style.LeadingChar, " ");
			TextIndent = CompileExpression(style.TextIndent, Length.Zero);

			// The default format needs no format string, no language and the Gregorian calendar. A
			// report culture with a name still forces formatting so that digit substitution gets
			// evaluated.
			var isDefaultFormat = style.Format.IsNullOrEmpty() && style.Language.IsNullOrEmpty() && style.Calendar.ToString() == "Gregorian";
			var report = services.Report;
			var digitSubstitutionEvaluationNeeded =
				report is {Culture: {} culture} &&
				!string.IsNullOrEmpty(culture.Name);
			NeedsFormatting = !isDefaultFormat || digitSubstitutionEvaluationNeeded;
			HasConstantDirections = WritingMode.IsConst && Direction.IsConst;
			HasConstantDigitSubstitution = NumeralVariant.IsConst && Language.IsConst && NumeralLanguage.IsConst;
			HasConstFontInfo = FontFamily.IsConst && FontSize.IsConst && FontStyle.IsConst && FontWeight.IsConst && TextDecoration.IsConst;

			// Checks whether any style expression depends on content that is only known later.
			HasDelayedProperties = Style.GetExpressions().Any(e => e.IsDelayedContentExpression());
		}

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the width of the default border.
		/// </summary>
		public readonly EvalFunc<Length> DefaultBorderWidth;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the width of the border on the left side.
		/// </summary>
		public readonly EvalFunc<Length> LeftBorderWidth;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the width of the border on the top side.
		/// </summary>
		public readonly EvalFunc<Length> TopBorderWidth;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the width of the border on the right side.
		/// </summary>
		public readonly EvalFunc<Length> RightBorderWidth;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the width of the border on the bottom side.
		/// </summary>
		public readonly EvalFunc<Length> BottomBorderWidth;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the style of the default border.
		/// </summary>
		public readonly EvalFunc<string> DefaultBorderStyle;

		GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle _defaultBorderStyle = BorderStyleNoValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the style of the border on the left side.
		/// </summary>
		public readonly EvalFunc<string> LeftBorderStyle;
		GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle _leftBorderStyle = BorderStyleNoValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the style of the border on the top side.
		/// </summary>
		public readonly EvalFunc<string> TopBorderStyle;
		GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle _topBorderStyle = BorderStyleNoValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the style of the border on the right side.
		/// </summary>
		public readonly EvalFunc<string> RightBorderStyle;
		GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle _rightBorderStyle = BorderStyleNoValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the style of the border on the bottom side.
		/// </summary>
		public readonly EvalFunc<string> BottomBorderStyle;
		GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle _bottomBorderStyle = BorderStyleNoValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the color of the default border.
		/// </summary>
		public readonly EvalFunc<string> DefaultBorderColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the color of the border on the left side.
		/// </summary>
		public readonly EvalFunc<string> LeftBorderColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the color of the border on the top side.
		/// </summary>
		public readonly EvalFunc<string> TopBorderColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the color of the border on the right side.
		/// </summary>
		public readonly EvalFunc<string> RightBorderColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the color of the border on the bottom side.
		/// </summary>
		public readonly EvalFunc<string> BottomBorderColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the background color.
		/// </summary>
		public readonly EvalFunc<string> BackgroundColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the background image.
		/// </summary>
		public readonly EvalFunc<object> BackgroundImageValue;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the background image MIME type.
		/// </summary>
		public readonly EvalFunc<string> BackgroundImageMimeType;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the background image repeat mode.
		/// </summary>
		public readonly EvalFunc<string> BackgroundRepeat;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the gradient type of the background color.
		/// </summary>
		public readonly EvalFunc<string> BackgroundGradientType;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the end color of the gradient background color.
		/// </summary>
		public readonly EvalFunc<string> BackgroundGradientEndColor;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the padding of the left side.
		/// </summary>
		public readonly EvalFunc<Length> PaddingLeft;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the padding of the top side.
		/// </summary>
		public readonly EvalFunc<Length> PaddingTop;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the padding of the right side.
		/// </summary>
		public readonly EvalFunc<Length> PaddingRight;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the padding of the bottom side.
		/// </summary>
		public readonly EvalFunc<Length> PaddingBottom;

		/// <summary>
		/// Sentinel meaning a border style has not been cached yet. It is cast from a number
		/// outside the named values so it never clashes with a parsed style.
		/// </summary>
		const BorderDrawingStyle BorderStyleNoValue = (BorderDrawingStyle)255;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the document formatting mode.
		/// </summary>
		public readonly EvalFunc<string> WritingMode;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the rotation mode for Latin text and numbers in vertical writing mode.
		/// </summary>
		public readonly EvalFunc<string> UprightInVerticalText;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the font family name.
		/// </summary>
		public readonly EvalFunc<string> FontFamily;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the font size.
		/// </summary>
		public readonly EvalFunc<Length> FontSize;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the font style.
		/// </summary>
		public readonly EvalFunc<string> FontStyle;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the font weight.
		/// </summary>
		public readonly EvalFunc<string> FontWeight;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the text decoration.
		/// </summary>
		public readonly EvalFunc<string> TextDecoration;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the document direction.
		/// </summary>
		public readonly EvalFunc<string> Direction;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the line break mode for multiline text.
		/// </summary>
		public readonly EvalFunc<string> WrapMode;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the font color.
		/// </summary>
		public readonly EvalFunc<string> Color;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the horizontal alignment.
		/// </summary>
		public readonly EvalFunc<string> TextAlign;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of a flag which indicates whether a text will be justified.
		/// </summary>
		public readonly EvalFunc<string> TextJustify;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the vertical alignment.
		/// </summary>
		public readonly EvalFunc<string> VerticalAlign;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the output format.
		/// </summary>
		public readonly EvalFunc<string> Format;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the line height for multiline text.
		/// </summary>
		public readonly EvalFunc<Length> LineHeight;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the language identifier.
		/// </summary>
		public readonly EvalFunc<string> Language;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the calendar type.
		/// </summary>
		public readonly EvalFunc<string> Calendar;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the language identifier for digit sustitution.
		/// </summary>
		public readonly EvalFunc<string> NumeralLanguage;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the language variant for digit sustitution.
		/// </summary>
		public readonly EvalFunc<int> NumeralVariant;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the additional line height value.
		/// </summary>
		public readonly EvalFunc<Length> LineSpacing;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the additional character height value.
		/// </summary>
		public readonly EvalFunc<Length> CharacterSpacing;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the text box shadow offset.
		/// </summary>
		public readonly EvalFunc<Length> ShadowOffset;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of a flag which indicates whether the width of characters be shrined to fit in a text box.
		/// </summary>
		public readonly EvalFunc<bool> ShrinkToFit;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the text compression rate for minimum character width.
		/// </summary>
		public readonly EvalFunc<int> MinCondenseRate;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the bookmark indentation level.
		/// </summary>
		public readonly EvalFunc<int> HeadingLevel;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the maximum level.
		/// </summary>
		public readonly EvalFunc<int> MaxLevel;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the text angle.
		/// </summary>
		public readonly EvalFunc<float> Angle;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the leading character.
		/// </summary>
		public readonly EvalFunc<string> LeadingChar;

		/// <summary>
		/// <see cref="EvalFunc{T}"/> of the indenting text from the edge of Text Box.
		/// </summary>
		public readonly EvalFunc<Length> TextIndent;

		/// <summary>
		/// Gets a flag whether text is formatted according to regional settings.
		/// </summary>
		public readonly bool NeedsFormatting;
		CultureInfo _culture;
		CultureInfo _cultureForNumbers;

		/// <summary>
		/// Determines whether evaluation of writing mode and direction is needed only once.
		/// </summary>
		public readonly bool HasConstantDirections;

		/// <summary>
		/// Determines whether evaluation of digit substitution properties is needed only once.
		/// </summary>
		public readonly bool HasConstantDigitSubstitution;

		/// <summary>
		/// Determiness whether evaluation of font descriptor is needed only once.
		/// </summary>
		public readonly bool HasConstFontInfo;

		StringFormatEx _negativeStringFormat;
		StringFormatEx _positiveStringFormat;
		FontInfo _fontInfo;

		/// <summary>
		/// Returns the current culture instance.
		/// </summary>
		public CultureInfo GetCulture(IDataScopeInternal scope)
		{
			// Once a culture has been cached it is returned for every scope. It is cached only
			// when language and calendar are both constant.
			if (_culture != null)
				return _culture;

			if (Language.IsConst && Calendar.IsConst)
				return _culture = MakeCulture(scope);

			return MakeCulture(scope);
		}

		/// <summary>
		/// Gets a language specific culture without any modifications. This is a heavy operation.
		/// </summary>
		CultureInfo MakeCulture(IDataScopeInternal scope)
		{
			// Falls back from the style's language to the report culture, then to the current
			// culture. The result is cloned so that setting the calendar never changes a shared
			// culture object.
			var culture = (CultureHelper.CultureFromLanguage(Language.Invoke(scope)) ?? Report.Culture ?? CultureHelper.DefaultCulture).Clone() as CultureInfo;
			return culture.SetCalendar(Calendar.Invoke(scope));
		}

		/// <summary>
		/// Returns the current culture instance being used for digit substituion.
		/// </summary>
		public CultureInfo GetCultureForNumbers(IDataScopeInternal scope)
		{
			if (NumeralLanguage.IsConst)
				return _cultureForNumbers ??= CultureHelper.CultureFromLanguage(NumeralLanguage.Invoke(scope)) ?? GetCulture(scope);
			return CultureHelper.CultureFromLanguage(NumeralLanguage.Invoke(scope)) ?? GetCulture(scope);
		}

		/// <summary>
		/// Gets the style of the border on left side.
		/// </summary>
		public BorderDrawingStyle? LeftBorderStyleValue(IDataScopeInternal scope)
		{
			if (_leftBorderStyle != BorderStyleNoValue)
			{
				return _leftBorderStyle;
			}
			var result = EvalBorderStyle(scope, LeftBorderStyle.Invoke(scope));
			
			// Caching is allowed only when both side and default expressions are constant. An
			// empty side value falls back to the default, which could vary per scope.
			if (LeftBorderStyle.IsConst && DefaultBorderStyle.IsConst)
			{
				_leftBorderStyle = result;
			}

			return result;
		}

		/// <summary>
		/// Gets the style of the border on top side.
		/// </summary>
		public BorderDrawingStyle? TopBorderStyleValue(IDataScopeInternal scope)
		{
			if (_topBorderStyle != BorderStyleNoValue)
			{
				return _topBorderStyle;
			}
			var result = EvalBorderStyle(scope, TopBorderStyle.Invoke(scope));
			
			if (TopBorderStyle.IsConst && DefaultBorderStyle.IsConst)
			{
				_topBorderStyle = result;
			}

			return result;
		}

		/// <summary>
		/// Gets the style of the border on right side.
		/// </summary>
		public BorderDrawingStyle? RightBorderStyleValue(IDataScopeInternal scope)
		{
			if (_rightBorderStyle != BorderStyleNoValue)
			{
				return _rightBorderStyle;
			}
			var result = EvalBorderStyle(scope, RightBorderStyle.Invoke(scope));
			
			if (RightBorderStyle.IsConst && DefaultBorderStyle.IsConst)
			{
				_rightBorderStyle = result;
			}

			return result;
		}

		/// <summary>
		/// Gets the style of the border on bottom side.
		/// </summary>
		public BorderDrawingStyle? BottomBorderStyleValue(IDataScopeInternal scope)
		{
			if (_bottomBorderStyle != BorderStyleNoValue)
			{
				return _bottomBorderStyle;
			}
			var result = EvalBorderStyle(scope, BottomBorderStyle.Invoke(scope));
			
			if (BottomBorderStyle.IsConst && DefaultBorderStyle.IsConst)
			{
				_bottomBorderStyle = result;
			}

			return result;
		}

		BorderDrawingStyle EvalBorderStyle(IDataScopeInternal scope, string s)
		{
			// An empty or null side style means the side inherits the default border style.
			return !string.IsNullOrEmpty(s) ? StyleParsers.ParseBorderStyle(s) : DefaultBorderStyleValue(scope);
		}

		/// <summary>
		/// Gets the style of all borders.
		/// </summary>
		public BorderDrawingStyle DefaultBorderStyleValue(IDataScopeInternal scope)
		{
			if (_defaultBorderStyle != BorderStyleNoValue)
			{
				return _defaultBorderStyle;
			}
			var defaultBorderStyleValue = DefaultBorderStyle.Invoke(scope);
			// An empty default border style means Solid.
			var result = string.IsNullOrEmpty(defaultBorderStyleValue) ? BorderDrawingStyle.Solid : StyleParsers.ParseBorderStyle(defaultBorderStyleValue);
			if (DefaultBorderStyle.IsConst)
				_defaultBorderStyle = result;

			return result;
		}

		/// <summary>
		/// Gets a flag indicating if the text is vertical.
		/// </summary>
		public bool IsVertical(IDataScopeInternal scope)
		{
			// Text counts as vertical only when the condense rate is exactly 100 and the writing
			// mode is anything other than "lr-tb".
			return MinCondenseRate.Invoke(scope) == 100 &&
					!string.Equals(WritingMode.Invoke(scope), "lr-tb", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets a flag indicating if the direction is right-to-left.
		/// </summary>
		public bool IsRTL(IDataScopeInternal scope)
		{
			// Any writing mode other than "lr-tb" is treated as right-to-left, even when Direction
			// is "LTR".
			return !string.Equals(WritingMode.Invoke(scope), "lr-tb", StringComparison.OrdinalIgnoreCase) ||
					!string.Equals(Direction.Invoke(scope), "LTR", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets the horizontal alignment.
		/// </summary>
		public StringAlignmentEx HorizontalAlignment(IDataScopeInternal scope)
		{
			var value = TextAlign.Invoke(scope);
			if (string.IsNullOrEmpty(value) || string.Equals(value, "General", StringComparison.OrdinalIgnoreCase))
				return StringAlignmentEx.Near;
			if (string.Equals(value, "Left", StringComparison.OrdinalIgnoreCase))
				return StringAlignmentEx.Near;
			if (string.Equals(value, "Center", StringComparison.OrdinalIgnoreCase))
				return StringAlignmentEx.Center;
			if (string.Equals(value, "Justify", StringComparison.OrdinalIgnoreCase))
				return StringAlignmentEx.Justify;
			// Any value not listed above, such as "Right", aligns text to the far edge.
			return StringAlignmentEx.Far;
		}

		/// <summary>
		/// Gets the vertical alignment.
		/// </summary>
		public StringLineAlignmentEx LineAlignment(IDataScopeInternal scope)
		{
			var value = VerticalAlign.Invoke(scope);
			if (string.IsNullOrEmpty(value))
				return StringLineAlignmentEx.Near;
			if (string.Equals(value, "Top", StringComparison.OrdinalIgnoreCase))
				return StringLineAlignmentEx.Near;
			if (string.Equals(value, "Middle", StringComparison.OrdinalIgnoreCase))
				return StringLineAlignmentEx.Center;
			// Any value other than empty, "Top" or "Middle", such as "Bottom", aligns text to the
			// far edge.
			return StringLineAlignmentEx.Far;
		}

		/// <summary>
		/// Gets a text format for a negative <see cref="StringFormatEx.DigitSubstitution"/> mode.
		/// </summary>
		public StringFormatEx GetNegativeStringFormat(IDataScopeInternal scope)
		{
			var format = CreateStringFormat(IsVertical(scope), IsRTL(scope));
			ApplyWrapMode(format, scope);
			// Wrap mode is applied before caching, so a cached negative format keeps the wrap mode
			// from the first scope. Only writing mode and direction are checked for being constant
			// here.
			return HasConstantDirections? _negativeStringFormat ??= format : format;
		}

		/// <summary>
		/// Gets a text format for a positive <see cref="StringFormatEx.DigitSubstitution"/> mode.
		/// </summary>
		public StringFormatEx GetPositiveStringFormat(IDataScopeInternal scope)
		{
			// A cached positive format is reused only when every input that shapes it is constant.
			// Otherwise each scope could need a different format.
			if (HasConstantDirections && VerticalAlign.IsConst && TextAlign.IsConst && HasConstantDigitSubstitution)
				return _positiveStringFormat ??= CreateStringFormat(scope);
			return CreateStringFormat(scope);
		}

		StringFormatEx CreateStringFormat(IDataScopeInternal scope)
		{
			var format = CreateStringFormat(IsVertical(scope), IsRTL(scope));
			// This trimming is overwritten by ApplyWrapMode below. It is kept only as an initial
			// value.
			format.Trimming = StringTrimmingEx.Word;
			format.LineAlignment = LineAlignment(scope);
			format.Alignment = HorizontalAlignment(scope);
			format.LineSpacing = LineSpacing.Invoke(scope).ToTwips();
			format.CharacterSpacing = CharacterSpacing.Invoke(scope).ToTwips();
			ApplyWrapMode(format, scope);
			format.ShrinkToFit = ShrinkToFit.Invoke(scope);
			ApplyUprightTextMode(format, scope);
			return format;
		}

		static StringFormatEx CreateStringFormat(bool vertical, bool rtl)
		{
			return new StringFormatEx { LineLimit = true, IsVertical = vertical, IsRightToLeft = rtl };
		}

		void ApplyWrapMode(StringFormatEx format, IDataScopeInternal scope)
		{
			var value = WrapMode.Invoke(scope);
			var flag = ShrinkToFit.Invoke(scope);
			if (string.Equals(value, nameof(GrapeCity.ActiveReports.PageReportModel.WrapMode.NoWrap), StringComparison.InvariantCultureIgnoreCase))
			{
				// NoWrap with shrink-to-fit shows no ellipsis, since the text is condensed to fit
				// instead.
				format.Trimming = flag ? StringTrimmingEx.None : StringTrimmingEx.EllipsisWord;
				format.WrapMode = Drawing.WrapMode.NoWrap;
				return;
			}
			if (string.Equals(value, nameof(GrapeCity.ActiveReports.PageReportModel.WrapMode.CharWrap), StringComparison.InvariantCultureIgnoreCase))
			{
				format.Trimming = StringTrimmingEx.Character;
				format.WrapMode = Drawing.WrapMode.CharWrap;
				return;
			}
			// An empty or unrecognized wrap mode falls back to word wrap.
			format.Trimming = StringTrimmingEx.Word;
			format.WrapMode = Drawing.WrapMode.WordWrap;
		}

		void ApplyUprightTextMode(StringFormatEx format, IDataScopeInternal scope)
		{
			var value = UprightInVerticalText.Invoke(scope);
			if (string.Equals(value, nameof(UprightTextMode.Digits), StringComparison.InvariantCultureIgnoreCase))
			{
				format.UprightInVerticalText = UprightTextMode.Digits;
				return;
			}
			if (string.Equals(value, nameof(UprightTextMode.DigitsAndLatinLetters), StringComparison.InvariantCultureIgnoreCase))
			{
				format.UprightInVerticalText = UprightTextMode.DigitsAndLatinLetters;
				return;
			}
			// An empty or unrecognized value means no upright characters.
			format.UprightInVerticalText = UprightTextMode.None;
		}

		/// <summary>
		/// Gets a <see cref="FontInfo"/> instance.
		/// </summary>
		public FontInfo GetFontDescriptor(IDataScopeInternal scope)
		{
			if (_fontInfo != null)
				return _fontInfo;
			// The font is cached only when family, size, style, weight and decoration are all
			// constant.
			if (HasConstFontInfo)
			{
				_fontInfo = GetFontDescriptorImpl(scope);
				return _fontInfo;
			}
			return GetFontDescriptorImpl(scope);
		}
		
		FontInfo GetFontDescriptorImpl(IDataScopeInternal scope)
		{
			var name = FontFamily.Invoke(scope);
			var length = FontSize.Invoke(scope);
			var size = length.ToPoints();
			var style = FontStyle.Invoke(scope);
			var weight = FontWeight.Invoke(scope);
			var decoration = TextDecoration.Invoke(scope);
			return new FontInfo(name, size, style, weight, decoration);
		}

		/// <summary>
		/// Determines whether any properties is delayed.
		/// </summary>
		public bool HasDelayedProperties { get; }

		/// <inheritdoc cref="ProgramBase.HasThemeRefs"/>
		public new bool HasThemeRefs => base.HasThemeRefs;
	}
}
