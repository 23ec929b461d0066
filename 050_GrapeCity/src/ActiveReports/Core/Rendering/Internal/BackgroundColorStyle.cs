/*
 * Wraps an existing IStyle so that only the background color can be replaced, while every other
 * style value is read from the wrapped style on each access. The override is fixed when the
 * wrapper is built, but the wrapped style is queried live, so any value it reports later shows
 * through. A null or empty override makes the wrapper report exactly what the inner style reports,
 * so callers can wrap without first checking the color.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Only BackgroundColor has its own logic; every other member is a one-line pass-through to
    /// innerStyle.
    /// </summary>
    internal sealed class BackgroundColorStyle : IStyle
    {
        /// <summary>
        /// Source of every value except an overriding background color; it must not be null,
        /// because each forwarded property dereferences it on read.
        /// </summary>
        private readonly IStyle innerStyle;
        /// <summary>
        /// Replacement background color, kept as given; null or empty means no override.
        /// </summary>
        private readonly string overrideColor;

        /// <summary>
        /// Stores both arguments unchanged, with no parsing or validation of the color, so whatever
        /// string is given is what BackgroundColor later returns.
        /// </summary>
        public BackgroundColorStyle(IStyle style, string color)
        {
            innerStyle = style;
            overrideColor = color;
        }

        /// <summary>
        /// None of the forwarded properties caches, so each result is the inner style's value at
        /// the moment of the call.
        /// </summary>
        public Length DefaultBorderWidth => innerStyle.DefaultBorderWidth;

        public Length LeftBorderWidth => innerStyle.LeftBorderWidth;

        public Length TopBorderWidth => innerStyle.TopBorderWidth;

        public Length RightBorderWidth => innerStyle.RightBorderWidth;

        public Length BottomBorderWidth => innerStyle.BottomBorderWidth;

        public string DefaultBorderStyle => innerStyle.DefaultBorderStyle;

        public string LeftBorderStyle => innerStyle.LeftBorderStyle;

        public string TopBorderStyle => innerStyle.TopBorderStyle;

        public string RightBorderStyle => innerStyle.RightBorderStyle;

        public string BottomBorderStyle => innerStyle.BottomBorderStyle;

        public string DefaultBorderColor => innerStyle.DefaultBorderColor;

        public string LeftBorderColor => innerStyle.LeftBorderColor;

        public string TopBorderColor => innerStyle.TopBorderColor;

        public string RightBorderColor => innerStyle.RightBorderColor;

        public string BottomBorderColor => innerStyle.BottomBorderColor;

        /// <summary>
        /// Decided on every read: an override such as "Red" always wins, while null or "" yields
        /// innerStyle.BackgroundColor. The gradient and image properties below are forwarded
        /// unchanged, so the override replaces only the plain color value.
        /// </summary>
        public string BackgroundColor => string.IsNullOrEmpty(overrideColor) ? innerStyle.BackgroundColor : overrideColor;

        public string BackgroundGradientType => innerStyle.BackgroundGradientType;

        public string BackgroundGradientEndColor => innerStyle.BackgroundGradientEndColor;

        public object BackgroundImageValue => innerStyle.BackgroundImageValue;

        public ImageSource BackgroundImageSource => innerStyle.BackgroundImageSource;

        public string BackgroundImageMimeType => innerStyle.BackgroundImageMimeType;

        public string BackgroundRepeat => innerStyle.BackgroundRepeat;

        public Stream BackgroundImage => innerStyle.BackgroundImage;

        public Length PaddingLeft => innerStyle.PaddingLeft;

        public Length PaddingTop => innerStyle.PaddingTop;

        public Length PaddingRight => innerStyle.PaddingRight;

        public Length PaddingBottom => innerStyle.PaddingBottom;

        public string WritingMode => innerStyle.WritingMode;

        public string FontFamily => innerStyle.FontFamily;

        public Length FontSize => innerStyle.FontSize;

        public string FontStyle => innerStyle.FontStyle;

        public string TextDecoration => innerStyle.TextDecoration;

        public string FontWeight => innerStyle.FontWeight;

        public string Direction => innerStyle.Direction;

        public string WrapMode => innerStyle.WrapMode;

        public string Color => innerStyle.Color;

        public string TextAlign => innerStyle.TextAlign;

        public string TextJustify => innerStyle.TextJustify;

        public string VerticalAlign => innerStyle.VerticalAlign;

        public string Format => innerStyle.Format;

        public Length LineHeight => innerStyle.LineHeight;

        public string Language => innerStyle.Language;

        public string Calendar => innerStyle.Calendar;

        public string NumeralLanguage => innerStyle.NumeralLanguage;

        public int NumeralVariant => innerStyle.NumeralVariant;

        public Length LineSpacing => innerStyle.LineSpacing;

        public Length CharacterSpacing => innerStyle.CharacterSpacing;

        public Length ShadowOffset => innerStyle.ShadowOffset;

        public bool ShrinkToFit => innerStyle.ShrinkToFit;

        public int MinCondenseRate => innerStyle.MinCondenseRate;

        public float Angle => innerStyle.Angle;

        public int HeadingLevel => innerStyle.HeadingLevel;

        public int MaxLevel => innerStyle.MaxLevel;

        public string LeadingChar => innerStyle.LeadingChar;

        public string LabelExpression => innerStyle.LabelExpression;

        public bool DisplayPageNumber => innerStyle.DisplayPageNumber;

        public Length TextIndent => innerStyle.TextIndent;
    }
}
