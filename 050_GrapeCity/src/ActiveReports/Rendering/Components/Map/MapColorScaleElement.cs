/*
 * Represents one band of a map color scale: its start, middle and end values, whether it is
 * scalar, and a style whose background carries the band's color. The style is always a private
 * wrapper over an optional base style. The wrapper forwards each IStyle member to that style when
 * one is present and otherwise returns a fixed default. A non-null band color takes precedence
 * over the background color.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MapColorScaleElement : IMapColorScaleElement
    {
        /// <summary>
        /// Style is never null: even with no base style the wrapper is created and supplies the
        /// defaults below. The values are stored exactly as given, with no check on their order or
        /// type.
        /// </summary>
        public MapColorScaleElement(object start, object middle, object end, IStyle style, string color, bool isScalar)
        {
            Start = start;
            Middle = middle;
            End = end;
            Style = new ColorScaleElementStyle(style, color);
            IsScalar = isScalar;
        }
        /// <summary>
        /// Same as the main constructor but with no base style, so every style member except the
        /// background color comes from the wrapper's defaults.
        /// </summary>
        public MapColorScaleElement(object start, object middle, object end, string color, bool isScalar) : this(start, middle, end, null, color, isScalar)
        {
        }

        /// <summary>
        /// Builds a band for a single value: start, middle and end all hold that value and IsScalar
        /// is false, which makes MapColorScale report ShowMiddleValue. For example, ("Red", 5)
        /// gives Start = Middle = End = 5 with a red background.
        /// </summary>
        public MapColorScaleElement(string color, object value) : this(value, value, value, null, color, false)
        {
        }

        public object Start { get; private set; }

        public object Middle { get; private set; }

        public object End { get; private set; }

        public IStyle Style { get; private set; }

        public bool IsScalar { get; private set; }

        /// <summary>
        /// Wraps a possibly null IStyle. String members written with the conditional operator pass
        /// a null from the wrapped style through unchanged; their listed default applies only when
        /// there is no wrapped style at all.
        /// </summary>
        private class ColorScaleElementStyle : IStyle
        {
            private readonly IStyle _style;
            private readonly string _backgroundColor;

            public ColorScaleElementStyle(IStyle style, string backgroundColor)
            {
                _style = style;
                _backgroundColor = backgroundColor;
            }
            public Length DefaultBorderWidth => _style?.DefaultBorderWidth ?? "1pt";
            /// <summary>
            /// Without a wrapped style, the per-side widths are a Length made from a null string
            /// and the per-side styles and colors are null. The Default* members, by contrast, get
            /// concrete values.
            /// </summary>
            public Length LeftBorderWidth => _style != null ? _style.LeftBorderWidth : (Length)(string)null;
            public Length TopBorderWidth => _style != null ? _style.TopBorderWidth : (Length)(string)null;
            public Length RightBorderWidth => _style != null ? _style.RightBorderWidth : (Length)(string)null;
            public Length BottomBorderWidth => _style != null ? _style.BottomBorderWidth : (Length)(string)null;
            public string DefaultBorderStyle => _style != null ? _style.DefaultBorderStyle : "None";
            public string LeftBorderStyle => _style?.LeftBorderStyle;
            public string TopBorderStyle => _style?.TopBorderStyle;
            public string RightBorderStyle => _style?.RightBorderStyle;
            public string BottomBorderStyle => _style?.BottomBorderStyle;
            public string DefaultBorderColor => _style != null ? _style.DefaultBorderColor : "Black";
            public string LeftBorderColor => _style?.LeftBorderColor;
            public string TopBorderColor => _style?.TopBorderColor;
            public string RightBorderColor => _style?.RightBorderColor;
            public string BottomBorderColor => _style?.BottomBorderColor;
            /// <summary>
            /// Precedence is the band color, then the wrapped style's background, then an empty
            /// string. For example, color "Red" wins over any style, while a null color with no
            /// style gives "".
            /// </summary>
            public string BackgroundColor => _backgroundColor ?? (_style != null ? _style.BackgroundColor : "");
            public string BackgroundGradientType => _style != null ? _style.BackgroundGradientType : "None";
            public string BackgroundGradientEndColor => _style != null ? _style.BackgroundGradientEndColor : "";
            public object BackgroundImageValue => _style?.BackgroundImageValue;
            /// <summary>
            /// Without a wrapped style the image source is External, while the image value, MIME
            /// type, repeat and stream are all null.
            /// </summary>
            public ImageSource BackgroundImageSource => _style?.BackgroundImageSource ?? ImageSource.External;
            public string BackgroundImageMimeType => _style?.BackgroundImageMimeType;
            public string BackgroundRepeat => _style?.BackgroundRepeat;
            public System.IO.Stream BackgroundImage => _style?.BackgroundImage;
            public Length PaddingLeft => _style?.PaddingLeft ?? "0pt";
            public Length PaddingTop => _style?.PaddingTop ?? "0pt";
            public Length PaddingRight => _style?.PaddingRight ?? "0pt";
            public Length PaddingBottom => _style?.PaddingBottom ?? "0pt";
            public string WritingMode => _style != null ? _style.WritingMode : "lr-tb";
            public string FontFamily => _style != null ? _style.FontFamily : "Arial";
            public Length FontSize => _style?.FontSize ?? "10pt";
            public string FontStyle => _style != null ? _style.FontStyle : "Normal";
            public string TextDecoration => _style != null ? _style.TextDecoration : "None";
            public string FontWeight => _style != null ? _style.FontWeight : "Normal";
            public string Direction => _style != null ? _style.Direction : "LTR";
            /// <summary>
            /// Enum defaults here and in TextJustify are turned into strings with ToString, so they
            /// read as the enum member names.
            /// </summary>
            public string WrapMode => _style != null ? _style.WrapMode : PageReportModel.WrapMode.WordWrap.ToString();
            public string Color => _style != null ? _style.Color : "Black";
            public string TextAlign => _style != null ? _style.TextAlign : "General";
            public string TextJustify => _style != null ? _style.TextJustify : PageReportModel.TextJustify.Auto.ToString();
            public string VerticalAlign => _style != null ? _style.VerticalAlign : "Top";
            public string Format => _style != null ? _style.Format : string.Empty;
            public Length LineHeight => _style?.LineHeight ?? "1pt";
            public string Language => _style != null ? _style.Language : string.Empty;
            public string Calendar => _style != null ? _style.Calendar : "Gregorian";
            public string NumeralLanguage => _style != null ? _style.NumeralLanguage : string.Empty;
            public int NumeralVariant => _style?.NumeralVariant ?? 1;
            public Length LineSpacing => _style?.LineSpacing ?? (Length)string.Empty;
            public Length CharacterSpacing => _style?.CharacterSpacing ?? (Length)string.Empty;
            public Length ShadowOffset => _style?.ShadowOffset ?? "0pt";
            public bool ShrinkToFit => _style?.ShrinkToFit ?? false;
            public int MinCondenseRate => _style?.MinCondenseRate ?? 100;
            public float Angle => _style?.Angle ?? 0;
            public int HeadingLevel => _style?.HeadingLevel ?? 0;
            public int MaxLevel => _style?.MaxLevel ?? 0;
            public string LeadingChar => _style != null ? _style.LeadingChar : "";
            /// <summary>
            /// Without a wrapped style, the label expression joins the document map label and the
            /// page number with a tab character, Chr(9).
            /// </summary>
            public string LabelExpression => _style != null ? _style.LabelExpression : "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber";
            public bool DisplayPageNumber => _style?.DisplayPageNumber ?? false;
            public Length TextIndent => _style?.TextIndent ?? "0.5in";
        }
    }
}
