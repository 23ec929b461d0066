/*
 * Compiles every property of a report Style into evaluators once, in the constructor, then turns
 * their results in a given data scope into rendering values: cultures, border drawing styles,
 * string formats and font descriptors. Each property becomes an EvalFunc through the overridden
 * CompileExpression, which also records whether any compiled expression refers to a theme. A
 * derived value is kept in a private field only when every expression it reads reports IsConst, so
 * one program can serve many scopes; otherwise it is recomputed on each call. Border styles fall
 * back from a side to the default style and then to Solid.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Holds the compiled evaluators for one Style plus lazily filled caches; the caches are
    /// written on first use and never cleared.
    /// </summary>
    public sealed class StyleProgram : ProgramBase
    {
        /// <summary>
        /// Maps older border style names to current ones, ignoring case, so "DOT" becomes "Dotted";
        /// names not listed pass through unchanged.
        /// </summary>
        private static readonly IDictionary<string, string> OldToNewBorderStyle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"dot", "Dotted"},
            {"dash", "Dashed"},
        };

        public StyleProgram(IProgramServices services, Style style, Content dataContent) : this(services, style, dataContent, false)
        {
        }

        /// <summary>
        /// A null style throws before anything is compiled. The flags at the end read the EvalFuncs
        /// assigned above, so they must stay after all compile calls.
        /// </summary>
        internal StyleProgram(IProgramServices services, Style style, Content dataContent, bool noCanGrow) : base(services, dataContent, noCanGrow)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            Style = style;
            // Every border width that is missing evaluates to zero length.
            var defaultWidth = Length.Zero;
            DefaultBorderWidth = CompileExpression(style.BorderWidth.Default, defaultWidth);
            LeftBorderWidth = CompileExpression(style.BorderWidth.Left, defaultWidth);
            TopBorderWidth = CompileExpression(style.BorderWidth.Top, defaultWidth);
            RightBorderWidth = CompileExpression(style.BorderWidth.Right, defaultWidth);
            BottomBorderWidth = CompileExpression(style.BorderWidth.Bottom, defaultWidth);
            var defaultStyle = string.Empty;
            // Applied to each compiled border style result: null or empty stays as is so
            // EvalBorderStyle can fall back to the default, a legacy name is replaced, and any
            // other value is kept.
            Func<string, string> convertBorderStyle = val => !string.IsNullOrEmpty(val) ? OldToNewBorderStyle.TryGetValue(val, out var nev) ? nev : val : val;
            DefaultBorderStyle = CompileExpression(style.BorderStyle.Default, defaultStyle, convert: convertBorderStyle);
            LeftBorderStyle = CompileExpression(style.BorderStyle.Left, defaultStyle, convert: convertBorderStyle);
            TopBorderStyle = CompileExpression(style.BorderStyle.Top, defaultStyle, convert: convertBorderStyle);
            RightBorderStyle = CompileExpression(style.BorderStyle.Right, defaultStyle, convert: convertBorderStyle);
            BottomBorderStyle = CompileExpression(style.BorderStyle.Bottom, defaultStyle, convert: convertBorderStyle);

            defaultStyle = string.Empty;
            DefaultBorderColor = CompileExpression(style.BorderColor.Default, defaultStyle);
            LeftBorderColor = CompileExpression(style.BorderColor.Left, defaultStyle);
            TopBorderColor = CompileExpression(style.BorderColor.Top, defaultStyle);
            RightBorderColor = CompileExpression(style.BorderColor.Right, defaultStyle);
            BottomBorderColor = CompileExpression(style.BorderColor.Bottom, defaultStyle);
            BackgroundColor = CompileExpression(style.BackgroundColor, string.Empty);
            // The background image value is untyped and defaults to null rather than an empty
            // string.
            BackgroundImageValue = CompileExpression<object>(style.BackgroundImage.Value, null);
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
            // Without a rendering context the language falls back to an empty string.
            var reportLanguage = RenderingContext?.ReportLanguage ?? string.Empty;
            // When the style has no language, the report language string is used as the expression
            // itself and as its default. This calls the base implementation directly, so the theme
            // check in the override does not run for this expression.
            Language = base.CompileExpression<string>(Style.Language.IsEmptyString ? reportLanguage : (ExpressionInfo)Style.Language, reportLanguage);
            Calendar = CompileExpression(style.Calendar, string.Empty);
            NumeralLanguage = CompileExpression(style.NumeralLanguage, string.Empty);
            NumeralVariant = CompileExpression(style.NumeralVariant, 0);
            LineSpacing = CompileExpression(style.LineSpacing, Length.Zero);
            CharacterSpacing = CompileExpression(style.CharacterSpacing, Length.Zero);
            ShadowOffset = CompileExpression(style.ShadowOffset, Length.Zero);
            UprightInVerticalText = CompileExpression(style.UprightInVerticalText, string.Empty);   //Needs value even for horisontal text because of autogrow
            ShrinkToFit = CompileExpression(style.ShrinkToFit, false);   //Needs value even for horisontal text because of autogrow
            // The condense rate defaults to 100.
            MinCondenseRate = CompileExpression(style.MinCondenseRate, 100);
            Angle = CompileExpression(style.Angle, 0f);
            //PDF
            HeadingLevel = CompileExpression(style.HeadingLevel, 0);
            MaxLevel = CompileExpression(style.MaxLevel, 0);
            LeadingChar = CompileExpression(style.LeadingChar, " ");
            TextIndent = CompileExpression(style.TextIndent, Length.Zero);

            var needFormatting = false;

            // Formatting is needed unless Format and Language are both empty and Calendar is
            // "Gregorian"; for example a style with only Format "N2" sets the flag.
            if (!(style.Format.IsNullOrEmpty() && style.Language.IsNullOrEmpty() && style.Calendar.ToString() == "Gregorian"))
                needFormatting = true;

            // A report culture with a non-empty name also forces formatting, even when the style
            // itself has no formatting properties.
            var culture = services.Report?.Culture;   // null in case of RenderingProgramServices
            if(!(culture == null || string.IsNullOrEmpty(culture.Name)))    // pageless page report
                needFormatting = true;

            // Stored once; later changes to the Style are not reflected here.
            NeedsFormatting = needFormatting;

            // These flags decide whether string formats and font info can be cached across scopes
            // in the getters below.
            HasConstantDirections = WritingMode.IsConst && Direction.IsConst;
            HasConstantDigitSubstitution = NumeralVariant.IsConst && Language.IsConst && NumeralLanguage.IsConst;
            HasConstFontInfo = FontFamily.IsConst && FontSize.IsConst && FontStyle.IsConst && FontWeight.IsConst && TextDecoration.IsConst;
            // True when at least one expression of the style is a delayed content expression.
            HasDelayedProperties = Style.GetExpressions().Any(ExpressionInfoExtensions.IsDelayedContentExpression);
        }

        /// <summary>
        /// Returns the cached culture if one exists; otherwise builds a new one, storing it only
        /// when both Language and Calendar are constant, so scope-dependent cultures are rebuilt on
        /// every call.
        /// </summary>
        public CultureInfo GetCulture(IDataScopeInternal scope)
        {
            if (_culture != null)
                return _culture;

            if (Language.IsConst && Calendar.IsConst)
                return _culture = MakeCulture(scope);

            return MakeCulture(scope);
        }

        /// <summary>
        /// Resolves the language to a culture, falling back to the report culture and then the
        /// default culture, clones it, and applies the evaluated calendar to the copy. Cloning
        /// keeps the calendar change off the shared culture instance.
        /// </summary>
        private CultureInfo MakeCulture(IDataScopeInternal scope)
        {
            return ((CultureHelper.CultureFromLanguage(Language.Invoke(scope)) ?? Report.Culture ?? CultureHelper.DefaultCulture).Clone() as CultureInfo)
                .SetCalendar(Calendar.Invoke(scope));
        }

        /// <summary>
        /// The numeral language wins when it resolves to a culture; otherwise the general culture
        /// from GetCulture is used. The result is cached only when NumeralLanguage is constant.
        /// </summary>
        public CultureInfo GetCultureForNumbers(IDataScopeInternal scope)
        {
            if (NumeralLanguage.IsConst)
                return _cultureForNumbers ?? (_cultureForNumbers = CultureHelper.CultureFromLanguage(NumeralLanguage.Invoke(scope)) ?? GetCulture(scope));

            return CultureHelper.CultureFromLanguage(NumeralLanguage.Invoke(scope)) ?? GetCulture(scope);
        }

        /// <summary>Value gets from private field if possible. Call in scope where the LeftBorderStyle, DefaultBorderStyle are assessed.</summary>
        public BorderDrawingStyle? LeftBorderStyleValue(IDataScopeInternal scope)
        {
            // BorderStyleNoValue marks an unfilled cache slot; any other value was stored by an
            // earlier call.
            if (_leftBorderStyle != BorderStyleNoValue)
                return _leftBorderStyle;

            var val = EvalBorderStyle(scope, LeftBorderStyle.Invoke(scope));

            // The cache needs both expressions constant because an empty side value falls back to
            // the default style, so the result depends on both.
            if (LeftBorderStyle.IsConst && DefaultBorderStyle.IsConst)
                _leftBorderStyle = val;

            return val;
        }

        /// <summary>Value gets from private field if possible. Call in scope where the TopBorderStyle, DefaultBorderStyle are assessed.</summary>
        public BorderDrawingStyle? TopBorderStyleValue(IDataScopeInternal scope)
        {
            if (_topBorderStyle != BorderStyleNoValue)
                return _topBorderStyle;

            var val = EvalBorderStyle(scope, TopBorderStyle.Invoke(scope));

            if (TopBorderStyle.IsConst && DefaultBorderStyle.IsConst)
                _topBorderStyle = val;

            return val;
        }

        /// <summary>Value gets from private field if possible. Call in scope where the RightBorderStyle, DefaultBorderStyle are assessed.</summary>
        public BorderDrawingStyle? RightBorderStyleValue(IDataScopeInternal scope)
        {
            if (_rightBorderStyle != BorderStyleNoValue)
                return _rightBorderStyle;

            var val = EvalBorderStyle(scope, RightBorderStyle.Invoke(scope));

            if (RightBorderStyle.IsConst && DefaultBorderStyle.IsConst)
                _rightBorderStyle = val;

            return val;
        }

        /// <summary>Value gets from private field if possible. Call in scope where the BottomBorderStyle, DefaultBorderStyle are assessed.</summary>
        public BorderDrawingStyle? BottomBorderStyleValue(IDataScopeInternal scope)
        {
            if (_bottomBorderStyle != BorderStyleNoValue)
                return _bottomBorderStyle;

            var val = EvalBorderStyle(scope, BottomBorderStyle.Invoke(scope));

            if (BottomBorderStyle.IsConst && DefaultBorderStyle.IsConst)
                _bottomBorderStyle = val;

            return val;
        }

        /// <summary>Convert border style name string to enum BorderDrawingStyle.
        /// <param>If stryle empty, default value inherited.</param>
        /// Call in scope where the style string will be asessed to have dependences on them. <!--Exception: gets <paramref>Default</paramref> directly skipping <paramref>scope</paramref>-->
        /// </summary>
        private BorderDrawingStyle EvalBorderStyle(IDataScopeInternal scope, string styleStr)
        {
            // A non-empty side string is parsed directly; an empty one takes the default style, so
            // Left "" with Default "Dashed" yields Dashed.
            if(!string.IsNullOrEmpty(styleStr))
                return StyleParser.ParseBorderStyle(styleStr);
            return DefaultBorderStyleValue(scope);
        }

        /// <summary>Return border style value. Style value dependent only on DefaultBorderStyle expression structure, but expression calculate only in some scope. 
        /// The method use field <code>_defaultBorderStyle</code> to cache the value for optimization.
        /// <br/>DefaultBorderStyle expression assessment causes dependences to the scope.</summary>
        public BorderDrawingStyle DefaultBorderStyleValue(IDataScopeInternal scope)
        {
            // Same sentinel check as the side getters, but here only DefaultBorderStyle must be
            // constant to cache.
            if (_defaultBorderStyle != BorderStyleNoValue)
                return _defaultBorderStyle;

            var styleStr = DefaultBorderStyle.Invoke(scope);
            // With no default style given, borders are drawn Solid.
            var val = string.IsNullOrEmpty(styleStr) ? BorderDrawingStyle.Solid : StyleParser.ParseBorderStyle(styleStr);

            if (DefaultBorderStyle.IsConst)
                _defaultBorderStyle = val;

            return val;
        }

        /// <summary>
        /// An empty or null writing mode also yields true.
        /// </summary>
        public bool IsVertical(IDataScopeInternal scope)
        {
            // Any writing mode other than "lr-tb" is vertical, for example "tb-rl".
            return !string.Equals(WritingMode.Invoke(scope), "lr-tb", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the writing mode is anything but "lr-tb" or the direction is anything but
        /// "LTR"; so "tb-rl" with "LTR" and "lr-tb" with "RTL" both give true, and an empty
        /// direction does too.
        /// </summary>
        public bool IsRTL(IDataScopeInternal scope)
        {
            return !string.Equals(WritingMode.Invoke(scope), "lr-tb", StringComparison.OrdinalIgnoreCase) || !string.Equals(Direction.Invoke(scope), "LTR", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Empty, "General" and "Left" map to Near, "Center" and "Justify" to their own values, and
        /// every other text, such as "Right", to Far.
        /// </summary>
        public StringAlignmentEx HorizontalAlignment(IDataScopeInternal scope)
        {
            var align = TextAlign.Invoke(scope);
            if(string.IsNullOrEmpty(align) || string.Equals(align, "General", StringComparison.OrdinalIgnoreCase))
                return StringAlignmentEx.Near;
            if (string.Equals(align, "Left", StringComparison.OrdinalIgnoreCase))
                return StringAlignmentEx.Near;
            if (string.Equals(align, "Center", StringComparison.OrdinalIgnoreCase))
                return StringAlignmentEx.Center;
            if (string.Equals(align, "Justify", StringComparison.OrdinalIgnoreCase))
                return StringAlignmentEx.Justify;
            return StringAlignmentEx.Far;
        }

        /// <summary>
        /// Empty and "Top" map to Near, "Middle" to Center, and any other value, such as "Bottom",
        /// to Far.
        /// </summary>
        public StringLineAlignmentEx LineAlignment(IDataScopeInternal scope)
        {
            var align = VerticalAlign.Invoke(scope);
            if (string.IsNullOrEmpty(align))
                return StringLineAlignmentEx.Near;
            if (string.Equals(align, "Top", StringComparison.OrdinalIgnoreCase))
                return StringLineAlignmentEx.Near;
            if (string.Equals(align, "Middle", StringComparison.OrdinalIgnoreCase))
                return StringLineAlignmentEx.Center;
            return StringLineAlignmentEx.Far;
        }

        /// <summary>
        /// Builds a format holding only direction and wrap settings on every call; when directions
        /// are constant, the first one built is stored and returned from then on.
        /// </summary>
        public StringFormatEx GetNegativeStringFormat(IDataScopeInternal scope)
        {
            var format = CreateStringFormat(IsVertical(scope), IsRTL(scope));
            ApplyWrapMode(format, scope);
            if (HasConstantDirections)
                return _negativeStringFormat ?? (_negativeStringFormat = format);
            return format;
        }

        /// <summary>
        /// Cached only when directions, both alignments and digit substitution are all constant;
        /// otherwise a new format is built for each scope.
        /// </summary>
        public StringFormatEx GetPositiveStringFormat(IDataScopeInternal scope)
        {
            if (HasConstantDirections && VerticalAlign.IsConst && TextAlign.IsConst && HasConstantDigitSubstitution)
                return _positiveStringFormat ?? (_positiveStringFormat = CreateStringFormat(scope));
            return CreateStringFormat(scope);
        }

        /// <summary>
        /// Builds the full format used for text layout from the evaluated style values.
        /// </summary>
        private StringFormatEx CreateStringFormat(IDataScopeInternal scope)
        {
            var format = CreateStringFormat(IsVertical(scope), IsRTL(scope));
            // This default is overwritten by ApplyWrapMode below, so the wrap mode decides the
            // final trimming.
            format.Trimming = StringTrimmingEx.Word;
            format.LineAlignment = LineAlignment(scope);
            format.Alignment = HorizontalAlignment(scope);
            // Spacing values are converted to twips for the format.
            format.LineSpacing = LineSpacing.Invoke(scope).ToTwips();
            format.CharacterSpacing = CharacterSpacing.Invoke(scope).ToTwips();
            ApplyWrapMode(format, scope);
            format.ShrinkToFit = ShrinkToFit.Invoke(scope);
            ApplyUprightTextMode(format, scope);
            return format;
        }

        /// <summary>
        /// Every format starts with LineLimit on and the given vertical and right-to-left flags.
        /// </summary>
        private static StringFormatEx CreateStringFormat(bool isVert, bool isRTL)
        {
            return new StringFormatEx()
            {
                LineLimit = true,
                IsVertical = isVert,
                IsRightToLeft = isRTL
            };
        }

        /// <summary>
        /// Matches wrap mode names ignoring case; any value other than "NoWrap" or "CharWrap",
        /// including empty, gives word wrapping with word trimming.
        /// </summary>
        private void ApplyWrapMode(StringFormatEx format, IDataScopeInternal scope)
        {
            var wrapmode = WrapMode.Invoke(scope);
            var shrink = ShrinkToFit.Invoke(scope);
            if (string.Equals(wrapmode, "NoWrap", StringComparison.InvariantCultureIgnoreCase))
            {
                // With shrink-to-fit on, unwrapped text is not trimmed; otherwise it ends with an
                // ellipsis at a word boundary.
                format.Trimming = shrink ? StringTrimmingEx.None : StringTrimmingEx.EllipsisWord;
                format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
            }
            else if (string.Equals(wrapmode, "CharWrap", StringComparison.InvariantCultureIgnoreCase))
            {
                format.Trimming = StringTrimmingEx.Character;
                format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap;
            }
            else
            {
                format.Trimming = StringTrimmingEx.Word;
                format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap;
            }
        }

        /// <summary>
        /// Matches "Digits" and "DigitsAndLatinLetters" ignoring case; any other value, including
        /// empty, turns upright text off.
        /// </summary>
        private void ApplyUprightTextMode(StringFormatEx format, IDataScopeInternal scope)
        {
            var udmode = UprightInVerticalText.Invoke(scope);
            if (string.Equals(udmode, "Digits", StringComparison.InvariantCultureIgnoreCase))
                format.UprightInVerticalText = UprightTextMode.Digits;
             else if (string.Equals(udmode, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
                format.UprightInVerticalText = UprightTextMode.DigitsAndLatinLetters;
            else
                format.UprightInVerticalText = UprightTextMode.None;
        }

        /// <summary>
        /// Returns the stored descriptor if present; it is stored only when all five font
        /// expressions are constant, so otherwise each call builds a new one.
        /// </summary>
        public FontInfo GetFontDescriptor(IDataScopeInternal scope)
        {
            if (_fontInfo != null)
                return _fontInfo;

            if (HasConstFontInfo)
            {
                _fontInfo = GetFontDescriptorImpl(scope);
                return _fontInfo;
            }

            return GetFontDescriptorImpl(scope);
        }

        private FontInfo GetFontDescriptorImpl(IDataScopeInternal scope)
        {
            var family = FontFamily.Invoke(scope);
            // The font size length is converted to points; it defaults to Length.Empty, not zero,
            // when no size is set.
            var size = FontSize.Invoke(scope).ToPoints();
            var style = FontStyle.Invoke(scope);
            var weight = FontWeight.Invoke(scope);
            var decoration = TextDecoration.Invoke(scope);
            return new FontInfo(family, size, style, weight, decoration);
        }

        public bool HasDelayedProperties { get; }
        /// <summary>
        /// Set by the CompileExpression override when any compiled expression is a theme
        /// expression; it only becomes true, never false again.
        /// </summary>
        public bool HasThemeRefs { get; private set; }

        /// <summary>A style used for all elements with same value and out of scope</summary>
        public readonly Style Style;
        /// <summary>
        /// Computed in the constructor from Format, Language, Calendar and the report culture.
        /// </summary>
        public readonly bool NeedsFormatting;
        public IStyle StaticInstance { get; set; }
        internal readonly ConcurrentDictionary<int, IStyle> StaticInstances = new ConcurrentDictionary<int, IStyle>();

        /// <summary>
        /// Each evaluator is built once in the constructor; Invoke evaluates it in a data scope and
        /// IsConst decides whether the getters above may cache results.
        /// </summary>
        public readonly EvalFunc<Length> DefaultBorderWidth;
        public readonly EvalFunc<Length> LeftBorderWidth;
        public readonly EvalFunc<Length> TopBorderWidth;
        public readonly EvalFunc<Length> RightBorderWidth;
        public readonly EvalFunc<Length> BottomBorderWidth;
        public readonly EvalFunc<string> DefaultBorderStyle;
        public readonly EvalFunc<string> LeftBorderStyle;
        public readonly EvalFunc<string> TopBorderStyle;
        public readonly EvalFunc<string> RightBorderStyle;
        public readonly EvalFunc<string> BottomBorderStyle;
        public readonly EvalFunc<string> DefaultBorderColor;
        public readonly EvalFunc<string> LeftBorderColor;
        public readonly EvalFunc<string> TopBorderColor;
        public readonly EvalFunc<string> RightBorderColor;
        public readonly EvalFunc<string> BottomBorderColor;
        public readonly EvalFunc<string> BackgroundColor;
        public readonly EvalFunc<object> BackgroundImageValue;
        public readonly EvalFunc<string> BackgroundImageMimeType;
        public readonly EvalFunc<string> BackgroundRepeat;
        public readonly EvalFunc<string> BackgroundGradientType;
        public readonly EvalFunc<string> BackgroundGradientEndColor;
        public readonly EvalFunc<Length> PaddingLeft;
        public readonly EvalFunc<Length> PaddingTop;
        public readonly EvalFunc<Length> PaddingRight;
        public readonly EvalFunc<Length> PaddingBottom;
        public readonly EvalFunc<string> WritingMode;
        public readonly EvalFunc<string> UprightInVerticalText;
        public readonly EvalFunc<string> FontFamily;
        public readonly EvalFunc<Length> FontSize;
        public readonly EvalFunc<string> FontStyle;
        public readonly EvalFunc<string> FontWeight;
        public readonly EvalFunc<string> TextDecoration;
        public readonly EvalFunc<string> Direction;
        public readonly EvalFunc<string> WrapMode;
        public readonly EvalFunc<string> Color;
        public readonly EvalFunc<string> TextAlign;
        public readonly EvalFunc<string> TextJustify;
        public readonly EvalFunc<string> VerticalAlign;
        public readonly EvalFunc<string> Format;
        public readonly EvalFunc<Length> LineHeight;
        public readonly EvalFunc<string> Language;
        public readonly EvalFunc<string> Calendar;
        public readonly EvalFunc<string> NumeralLanguage;
        public readonly EvalFunc<int> NumeralVariant;
        public readonly EvalFunc<Length> LineSpacing;
        public readonly EvalFunc<Length> CharacterSpacing;
        public readonly EvalFunc<Length> ShadowOffset;
        public readonly EvalFunc<bool> ShrinkToFit;
        public readonly EvalFunc<int> MinCondenseRate;
        public readonly EvalFunc<float> Angle;         //Should be rounded integer number 
        public readonly EvalFunc<int> HeadingLevel;
        public readonly EvalFunc<int> MaxLevel;
        public readonly EvalFunc<string> LeadingChar;
        public readonly EvalFunc<Length> TextIndent;
        /// <summary>
        /// Derived in the constructor from the IsConst state of the evaluators they combine.
        /// </summary>
        public readonly bool HasConstantDirections;
        public readonly bool HasConstantDigitSubstitution;
        public readonly bool HasConstFontInfo;

        /// <summary>
        /// Caches filled lazily by the getters above, each only under its own constant condition.
        /// </summary>
        private CultureInfo _culture;
        private CultureInfo _cultureForNumbers;
        /// <summary>
        /// Sentinel marking a border style cache slot that has not been filled; every slot starts
        /// with it.
        /// </summary>
        private const BorderDrawingStyle BorderStyleNoValue = (BorderDrawingStyle)255;
        private BorderDrawingStyle _defaultBorderStyle = BorderStyleNoValue;
        private BorderDrawingStyle _leftBorderStyle = BorderStyleNoValue;
        private BorderDrawingStyle _topBorderStyle = BorderStyleNoValue;
        private BorderDrawingStyle _rightBorderStyle = BorderStyleNoValue;
        private BorderDrawingStyle _bottomBorderStyle = BorderStyleNoValue;
        private StringFormatEx _negativeStringFormat;
        private StringFormatEx _positiveStringFormat;
        private FontInfo _fontInfo;

        /// <summary>
        /// Every compile call from the constructor except Language passes through here, so theme
        /// references are noticed before delegating to the base implementation.
        /// </summary>
        public override EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval, bool disableCache = false, Func<T, T> convert = null)
        {
            if (expression.IsThemeExpression())
                HasThemeRefs = true;
            return base.CompileExpression(expression, defval, disableCache, convert);
        }
    }
}
