/*
 * Resolves a report item's style properties. It uses the item's own value unless that value is
 * marked as inherited, in which case it falls back to an external style. ComputedStyle holds the
 * two Style objects: plain properties call ComputeStyleValue directly, while grouped ones
 * (background image, padding, font, border color, style and width) go through small structs that
 * keep a reference back to the owning ComputedStyle and run the same fallback. Nothing is cached,
 * so every read runs the selector again against whatever the two Style objects hold at that
 * moment. The structs define equality and hashing over their resolved values.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Read-only view that merges an item's own style with a fallback style, one property at a
    /// time, without copying either style.
    /// </summary>
    internal sealed class ComputedStyle
    {
        /// <summary>
        /// The item's own style. It is consulted first for every property and is dereferenced
        /// without a null check by StyleName, Equals and every resolved read.
        /// </summary>
        private readonly Style _reportItemStyle;
        /// <summary>
        /// Fallback style used when the item's value is inherited. After the constructor runs it
        /// holds either the caller's style or a default style.
        /// </summary>
        private readonly Style _externalStyle;
        private readonly ComputedBackgroundImage _backgroundImage;
        private readonly ComputedPadding _padding;
        private readonly ComputedFont _font;
        private readonly ComputedBorderColor _borderColor;
        private readonly ComputedBorderStyle _borderStyle;
        private readonly ComputedBorderWidth _borderWidth;

        public ComputedStyle(Style reportItemStyle, Style externalStyle, bool initCssDefaultValue = false)
        {
            _reportItemStyle = reportItemStyle;
            // A null externalStyle is replaced here. With initCssDefaultValue set, a new style
            // comes from Style.CreateDefaultStyle(true). Otherwise the shared Style.DefaultStyle
            // instance is used.
            _externalStyle = externalStyle ?? (initCssDefaultValue ? Style.CreateDefaultStyle(true) : Style.DefaultStyle);
            // Each group struct stores only a reference to this object and reads nothing while it
            // is being built. Values are resolved later, on each property access.
            _backgroundImage = new ComputedBackgroundImage(this);
            _padding = new ComputedPadding(this);
            _font = new ComputedFont(this);
            _borderColor = new ComputedBorderColor(this);
            _borderStyle = new ComputedBorderStyle(this);
            _borderWidth = new ComputedBorderWidth(this);
        }

        /// <summary>
        /// Passing null with initCssDefaultValue left false means the fallback becomes the shared
        /// Style.DefaultStyle.
        /// </summary>
        public ComputedStyle(Style reportItemStyle) : this(reportItemStyle, null)
        {
        }

        /// <summary>
        /// Each scalar property resolves independently. For example, if the item's BackgroundColor
        /// is inherited and the fallback style sets it, the fallback's value is returned.
        /// </summary>
        public ExpressionInfo BackgroundColor => ComputeStyleValue(a => a.BackgroundColor);

        public ExpressionInfo BackgroundGradientType => ComputeStyleValue(a => a.BackgroundGradientType);

        public ExpressionInfo BackgroundGradientEndColor => ComputeStyleValue(a => a.BackgroundGradientEndColor);

        public ExpressionInfo BackgroundHatchType => ComputeStyleValue(a => a.BackgroundHatchType);

        public ExpressionInfo ShadowOffset => ComputeStyleValue(a => a.ShadowOffset);

        public ExpressionInfo Format => ComputeStyleValue(a => a.Format);

        public ExpressionInfo TextDecoration => ComputeStyleValue(a => a.TextDecoration);

        public ExpressionInfo TextAlign => ComputeStyleValue(a => a.TextAlign);

        public ExpressionInfo VerticalAlign => ComputeStyleValue(a => a.VerticalAlign);

        public ExpressionInfo Color => ComputeStyleValue(a => a.Color);

        public ExpressionInfo Direction => ComputeStyleValue(a => a.Direction);

        public ExpressionInfo WrapMode => ComputeStyleValue(a => a.WrapMode);

        public ExpressionInfo WritingMode => ComputeStyleValue(a => a.WritingMode);

        public ExpressionInfo UprightInVerticalText => ComputeStyleValue(a => a.UprightInVerticalText);

        public ExpressionInfo Language => ComputeStyleValue(a => a.Language);

        public ExpressionInfo UnicodeBiDi => ComputeStyleValue(a => a.UnicodeBiDi);

        public ExpressionInfo Calendar => ComputeStyleValue(a => a.Calendar);

        public ExpressionInfo NumeralLanguage => ComputeStyleValue(a => a.NumeralLanguage);

        public ExpressionInfo NumeralVariant => ComputeStyleValue(a => a.NumeralVariant);

        public ExpressionInfo LineSpacing => ComputeStyleValue(a => a.LineSpacing);

        public ExpressionInfo CharacterSpacing => ComputeStyleValue(a => a.CharacterSpacing);

        public ExpressionInfo TextJustify => ComputeStyleValue(a => a.TextJustify);

        public ExpressionInfo LineHeight => ComputeStyleValue(a => a.LineHeight);

        public ExpressionInfo HeadingLevel => ComputeStyleValue(a => a.HeadingLevel);

        public ExpressionInfo ShrinkToFit => ComputeStyleValue(a => a.ShrinkToFit);

        public ExpressionInfo MinCondenseRate => ComputeStyleValue(a => a.MinCondenseRate);

        public ExpressionInfo Angle => ComputeStyleValue(a => a.Angle);

        public ExpressionInfo NumberingStyle => ComputeStyleValue(a => a.NumberingStyle);

        public ExpressionInfo MaxLevel => ComputeStyleValue(a => a.MaxLevel);

        public ExpressionInfo LabelExpression => ComputeStyleValue(a => a.LabelExpression);

        public ExpressionInfo LeadingChar => ComputeStyleValue(a => a.LeadingChar);

        public ExpressionInfo TextIndent => ComputeStyleValue(a => a.TextIndent);

        /// <summary>
        /// Returning a struct as an interface boxes a copy. Every copy still points at this
        /// ComputedStyle, so all copies resolve the same values.
        /// </summary>
        public IBackgroundImage BackgroundImage => _backgroundImage;

        public IFont Font => _font;

        public IPadding Padding => _padding;

        public IBorderColor BorderColor => _borderColor;

        public IBorderStyle BorderStyle => _borderStyle;

        public IBorderWidth BorderWidth => _borderWidth;

        /// <summary>
        /// Taken straight from the item's own style with no fallback, so an inherited StyleName
        /// stays as it is.
        /// </summary>
        public ExpressionInfo StyleName => _reportItemStyle.StyleName;

        /// <summary>
        /// Resolution goes only one level deep. If the item's value is not inherited, it wins.
        /// Otherwise the fallback style's value for the same property is returned as is, even when
        /// that value is also inherited. For example, item Color inherited and fallback Color "Red"
        /// gives "Red"; both inherited gives the fallback's inherited value.
        /// </summary>
        private ExpressionInfo ComputeStyleValue(Func<Style, ExpressionInfo> selector)
        {
            var value = selector(_reportItemStyle);
            if (!value.IsInheritedValue())
                return value;

            return _externalStyle != null
                ? selector(_externalStyle)
                : value;
        }

        /// <summary>
        /// ImageSource overload of the same rule. Instead of IsInheritedValue, it treats a value as
        /// inherited only when it equals the ImageSource.Inherited member. Lambdas that return
        /// ImageSource bind to this overload.
        /// </summary>
        private ImageSource ComputeStyleValue(Func<Style, ImageSource> selector)
        {
            var value = selector(_reportItemStyle);
            if (value != ImageSource.Inherited)
                return value;

            return _externalStyle != null
                ? selector(_externalStyle)
                : value;
        }

        /// <summary>
        /// Two instances are equal when their underlying item and fallback Style objects are equal,
        /// not when their resolved values match. Style.Equals decides what counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ComputedStyle other && _reportItemStyle.Equals(other._reportItemStyle) && _externalStyle.Equals(other._externalStyle);
        }

        /// <summary>
        /// Background-image view whose four members each resolve through the owner's fallback,
        /// reading the nested BackgroundImage of whichever style is consulted.
        /// </summary>
        private struct ComputedBackgroundImage : IBackgroundImage
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedBackgroundImage(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            /// <summary>
            /// The lambda returns ImageSource, so this member uses the ImageSource overload and its
            /// Inherited comparison.
            /// </summary>
            public ImageSource Source => _computedStyle.ComputeStyleValue(a => a.BackgroundImage.Source);
            public ExpressionInfo Value => _computedStyle.ComputeStyleValue(a => a.BackgroundImage.Value);
            public ExpressionInfo MIMEType => _computedStyle.ComputeStyleValue(a => a.BackgroundImage.MIMEType);
            public ExpressionInfo BackgroundRepeat => _computedStyle.ComputeStyleValue(a => a.BackgroundImage.BackgroundRepeat);

            /// <summary>
            /// Combines the resolved values with XOR. Each nullable expression is first replaced by
            /// a fixed placeholder string so GetHashCode is never called on null. Because every
            /// value is resolved again, hashing costs one selector call per member, plus a second
            /// one for each inherited value.
            /// </summary>
            public override int GetHashCode()
            {
                return Source.GetHashCode() ^
                    (Value ?? "\"\"").GetHashCode() ^
                    (MIMEType ?? "\"\"").GetHashCode() ^
                    (BackgroundRepeat ?? "\"\"").GetHashCode();
            }

            /// <summary>
            /// object.Equals is used for the expression members, so two null values compare equal
            /// and a null on one side gives false instead of throwing.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ComputedBackgroundImage other
                    && Source.Equals(other.Source)
                    && object.Equals(Value, other.Value)
                    && object.Equals(MIMEType, other.MIMEType)
                    && object.Equals(BackgroundRepeat, other.BackgroundRepeat);
            }
        }

        /// <summary>
        /// Padding view that maps Left, Right, Top and Bottom onto the flat PaddingLeft,
        /// PaddingRight, PaddingTop and PaddingBottom properties of each style.
        /// </summary>
        private struct ComputedPadding : IPadding
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedPadding(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            public ExpressionInfo Left => _computedStyle.ComputeStyleValue(a => a.PaddingLeft);
            public ExpressionInfo Right => _computedStyle.ComputeStyleValue(a => a.PaddingRight);
            public ExpressionInfo Top => _computedStyle.ComputeStyleValue(a => a.PaddingTop);
            public ExpressionInfo Bottom => _computedStyle.ComputeStyleValue(a => a.PaddingBottom);

            /// <summary>
            /// XOR of the four resolved sides, with null sides replaced by a placeholder string
            /// before hashing.
            /// </summary>
            public override int GetHashCode()
            {
                return (Left ?? "\"\"").GetHashCode() ^ (Right ?? "\"\"").GetHashCode() ^
                    (Top ?? "\"\"").GetHashCode() ^ (Bottom ?? "\"\"").GetHashCode();
            }

            /// <summary>
            /// Compares the four resolved sides pairwise by calling Equals on this instance's
            /// values.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ComputedPadding other
                    && Left.Equals(other.Left)
                    && Right.Equals(other.Right)
                    && Top.Equals(other.Top)
                    && Bottom.Equals(other.Bottom);
            }
        }

        /// <summary>
        /// Font view over the flat FontStyle, FontFamily, FontSize and FontWeight style properties.
        /// It also supports merging through IMergeable.
        /// </summary>
        private struct ComputedFont : IFont, IMergeable
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedFont(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            public ExpressionInfo FontStyle => _computedStyle.ComputeStyleValue(a => a.FontStyle);
            public ExpressionInfo FontFamily => _computedStyle.ComputeStyleValue(a => a.FontFamily);
            public ExpressionInfo FontSize => _computedStyle.ComputeStyleValue(a => a.FontSize);
            public ExpressionInfo FontWeight => _computedStyle.ComputeStyleValue(a => a.FontWeight);

            /// <summary>
            /// Wraps this font and the given one into a MergedFont, with this font first. The
            /// argument is cast to IFont, so a non-font argument raises InvalidCastException.
            /// </summary>
            object IMergeable.Merge(object font) => new MergedFont(new IFont[] { this, (IFont)font });

            /// <summary>
            /// Same XOR-with-placeholder hashing as the padding view, applied to the four font
            /// members.
            /// </summary>
            public override int GetHashCode()
            {
                return (FontStyle ?? "\"\"").GetHashCode() ^ (FontFamily ?? "\"\"").GetHashCode() ^
                    (FontSize ?? "\"\"").GetHashCode() ^ (FontWeight ?? "\"\"").GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return obj is ComputedFont other
                    && FontStyle.Equals(other.FontStyle)
                    && FontFamily.Equals(other.FontFamily)
                    && FontSize.Equals(other.FontSize)
                    && FontWeight.Equals(other.FontWeight);
            }
        }

        /// <summary>
        /// Border-color view with a Default plus four sides, each read from the nested BorderColor
        /// object of the style being consulted.
        /// </summary>
        private struct ComputedBorderColor : IBorderColor
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedBorderColor(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            public ExpressionInfo Default => _computedStyle.ComputeStyleValue(a => a.BorderColor.Default);
            public ExpressionInfo Left => _computedStyle.ComputeStyleValue(a => a.BorderColor.Left);
            public ExpressionInfo Right => _computedStyle.ComputeStyleValue(a => a.BorderColor.Right);
            public ExpressionInfo Top => _computedStyle.ComputeStyleValue(a => a.BorderColor.Top);
            public ExpressionInfo Bottom => _computedStyle.ComputeStyleValue(a => a.BorderColor.Bottom);

            /// <summary>
            /// Default is hashed directly, while each side gets the null placeholder before its
            /// hash is taken.
            /// </summary>
            public override int GetHashCode()
            {
                return Default.GetHashCode() ^
                    (Left ?? "\"\"").GetHashCode() ^ (Right ?? "\"\"").GetHashCode() ^
                    (Top ?? "\"\"").GetHashCode() ^ (Bottom ?? "\"\"").GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return obj is ComputedBorderColor other
                    && Default.Equals(other.Default)
                    && Left.Equals(other.Left)
                    && Right.Equals(other.Right)
                    && Top.Equals(other.Top)
                    && Bottom.Equals(other.Bottom);
            }
        }

        /// <summary>
        /// Border-style view built the same way as the border-color view, but over each style's
        /// nested BorderStyle object.
        /// </summary>
        private struct ComputedBorderStyle : IBorderStyle
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedBorderStyle(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            public ExpressionInfo Default => _computedStyle.ComputeStyleValue(a => a.BorderStyle.Default);
            public ExpressionInfo Left => _computedStyle.ComputeStyleValue(a => a.BorderStyle.Left);
            public ExpressionInfo Right => _computedStyle.ComputeStyleValue(a => a.BorderStyle.Right);
            public ExpressionInfo Top => _computedStyle.ComputeStyleValue(a => a.BorderStyle.Top);
            public ExpressionInfo Bottom => _computedStyle.ComputeStyleValue(a => a.BorderStyle.Bottom);

            /// <summary>
            /// Same combination as the border-color hash: Default unchanged, sides with the null
            /// placeholder, all joined by XOR.
            /// </summary>
            public override int GetHashCode()
            {
                return Default.GetHashCode() ^
                    (Left ?? "\"\"").GetHashCode() ^ (Right ?? "\"\"").GetHashCode() ^
                    (Top ?? "\"\"").GetHashCode() ^ (Bottom ?? "\"\"").GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return obj is ComputedBorderStyle other
                    && Default.Equals(other.Default)
                    && Left.Equals(other.Left)
                    && Right.Equals(other.Right)
                    && Top.Equals(other.Top)
                    && Bottom.Equals(other.Bottom);
            }
        }

        /// <summary>
        /// Border-width view over each style's nested BorderWidth object, with the same Default
        /// plus four sides layout.
        /// </summary>
        private struct ComputedBorderWidth : IBorderWidth
        {
            private readonly ComputedStyle _computedStyle;
            public ComputedBorderWidth(ComputedStyle computedStyle) => _computedStyle = computedStyle;
            public ExpressionInfo Default => _computedStyle.ComputeStyleValue(a => a.BorderWidth.Default);
            public ExpressionInfo Left => _computedStyle.ComputeStyleValue(a => a.BorderWidth.Left);
            public ExpressionInfo Right => _computedStyle.ComputeStyleValue(a => a.BorderWidth.Right);
            public ExpressionInfo Top => _computedStyle.ComputeStyleValue(a => a.BorderWidth.Top);
            public ExpressionInfo Bottom => _computedStyle.ComputeStyleValue(a => a.BorderWidth.Bottom);

            public override int GetHashCode()
            {
                return Default.GetHashCode() ^
                    (Left ?? "\"\"").GetHashCode() ^ (Right ?? "\"\"").GetHashCode() ^
                    (Top ?? "\"\"").GetHashCode() ^ (Bottom ?? "\"\"").GetHashCode();
            }

            /// <summary>
            /// Equal only when Default and all four resolved sides match pairwise.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ComputedBorderWidth other
                    && Default.Equals(other.Default)
                    && Left.Equals(other.Left)
                    && Right.Equals(other.Right)
                    && Top.Equals(other.Top)
                    && Bottom.Equals(other.Bottom);
            }
        }
    }
}
