/*
 * Represents one entry of a map color scale: a start, middle and end value, a scalar flag, and a
 * style whose background is the entry's color. The style is a wrapper that forwards each property
 * to an optional underlying style and substitutes fixed defaults when that style is null. Two of
 * the three constructors pass no style, so those entries take every property from the defaults
 * except their background color.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class MapColorScaleElement : IMapColorScaleElement
  {
    /// <summary>
    /// Values are stored as given, without type checks. Passing isScalar false marks an entry that
    /// MapColorScale treats as forcing ShowMiddleValue labels for the whole scale.
    /// </summary>
    public MapColorScaleElement(object start, object middle, object end, IStyle style, string color, bool isScalar)
    {
      Start = start;
      Middle = middle;
      End = end;
      Style = new ColorScaleElementStyle(style, color);
      IsScalar = isScalar;
    }

    public MapColorScaleElement(object start, object middle, object end, string color, bool isScalar)
      : this(start, middle, end, null, color, isScalar)
    { }

    /// <summary>
    /// Single-value entry: start, middle and end all hold the same value and the entry is
    /// non-scalar. A single such entry in a scale is enough to switch that scale's labels to middle
    /// values.
    /// </summary>
    public MapColorScaleElement(string color, object value)
      : this(value, value, value, null, color, false)
    { }

    public object Start { get; private set; }

    public object Middle { get; private set; }

    public object End { get; private set; }

    public IStyle Style { get; private set; }

    public bool IsScalar { get; private set; }

    /// <summary>
    /// Overlays a single background color on an optional base style. All other members read through
    /// to the base style and fall back to hard-coded values when it is null.
    /// </summary>
    private class ColorScaleElementStyle : IStyle
    {
      private readonly IStyle _style;
      private readonly string _backgroundColor;

      public ColorScaleElementStyle(IStyle style, string color)
      {
        _style = style;
        _backgroundColor = color;
      }

      /// <summary>
      /// Without a base style only the default border width has a value (1pt); the per-side widths
      /// become a Length built from a null string.
      /// </summary>
      public Length DefaultBorderWidth => _style == null ? (Length)"1pt" : _style.DefaultBorderWidth;

      public Length LeftBorderWidth => _style == null ? (Length)(string)null : _style.LeftBorderWidth;

      public Length TopBorderWidth => _style == null ? (Length)(string)null : _style.TopBorderWidth;

      public Length RightBorderWidth => _style == null ? (Length)(string)null : _style.RightBorderWidth;

      public Length BottomBorderWidth => _style == null ? (Length)(string)null : _style.BottomBorderWidth;

      /// <summary>
      /// With no base style the default border style is "None" and the per-side styles are null, so
      /// by default the entry carries no border style.
      /// </summary>
      public string DefaultBorderStyle => _style == null ? "None" : _style.DefaultBorderStyle;

      public string LeftBorderStyle => _style?.LeftBorderStyle;

      public string TopBorderStyle => _style?.TopBorderStyle;

      public string RightBorderStyle => _style?.RightBorderStyle;

      public string BottomBorderStyle => _style?.BottomBorderStyle;

      public string DefaultBorderColor => _style == null ? "Black" : _style.DefaultBorderColor;

      public string LeftBorderColor => _style?.LeftBorderColor;

      public string TopBorderColor => _style?.TopBorderColor;

      public string RightBorderColor => _style?.RightBorderColor;

      public string BottomBorderColor => _style?.BottomBorderColor;

      /// <summary>
      /// The entry's color wins whenever it is non-null. Only a null color falls back to the base
      /// style's background, or to an empty string when there is no base. For example, color "Red"
      /// over a base with "Blue" yields "Red".
      /// </summary>
      public string BackgroundColor => _backgroundColor ?? (_style == null ? "" : _style.BackgroundColor);

      public string BackgroundGradientType => _style == null ? "None" : _style.BackgroundGradientType;

      public string BackgroundGradientEndColor => _style == null ? "" : _style.BackgroundGradientEndColor;

      public object BackgroundImageValue => _style?.BackgroundImageValue;

      /// <summary>
      /// Returns External when there is no base style.
      /// </summary>
      public ImageSource BackgroundImageSource => _style?.BackgroundImageSource ?? ImageSource.External;

      public string BackgroundImageMimeType => _style?.BackgroundImageMimeType;

      public string BackgroundRepeat => _style?.BackgroundRepeat;

      public Stream BackgroundImage => _style?.BackgroundImage;

      public Length PaddingLeft => _style == null ? (Length)"0pt" : _style.PaddingLeft;

      public Length PaddingTop => _style == null ? (Length)"0pt" : _style.PaddingTop;

      public Length PaddingRight => _style == null ? (Length)"0pt" : _style.PaddingRight;

      public Length PaddingBottom => _style == null ? (Length)"0pt" : _style.PaddingBottom;

      public string WritingMode => _style == null ? "lr-tb" : _style.WritingMode;

      public string FontFamily => _style == null ? "Arial" : _style.FontFamily;

      public Length FontSize => _style == null ? (Length)"10pt" : _style.FontSize;

      public string FontStyle => _style == null ? "Normal" : _style.FontStyle;

      public string TextDecoration => _style == null ? "None" : _style.TextDecoration;

      public string FontWeight => _style == null ? "Normal" : _style.FontWeight;

      public string Direction => _style == null ? "LTR" : _style.Direction;

      public string WrapMode => _style == null ? PageReportModel.WrapMode.WordWrap.ToString() : _style.WrapMode;

      public string Color => _style == null ? System.Drawing.Color.Black.Name : _style.Color;

      public string TextAlign => _style == null ? "General" : _style.TextAlign;

      public string TextJustify => _style == null ? PageReportModel.TextJustify.Auto.ToString() : _style.TextJustify;

      public string VerticalAlign => _style == null ? "Top" : _style.VerticalAlign;

      public string Format => _style == null ? string.Empty : _style.Format;

      public Length LineHeight => _style == null ? (Length)"1pt" : _style.LineHeight;

      public string Language => _style == null ? string.Empty : _style.Language;

      public string Calendar => _style == null ? "Gregorian" : _style.Calendar;

      public string NumeralLanguage => _style == null ? string.Empty : _style.NumeralLanguage;

      /// <summary>
      /// Value-typed members combine ?. with ??, so the fallback applies only when the base style
      /// is absent. Without a base, NumeralVariant is 1, MinCondenseRate 100 and ShrinkToFit false.
      /// </summary>
      public int NumeralVariant => _style?.NumeralVariant ?? 1;

      public Length LineSpacing => _style == null ? (Length)string.Empty : _style.LineSpacing;

      public Length CharacterSpacing => _style == null ? (Length)string.Empty : _style.CharacterSpacing;

      public Length ShadowOffset => _style == null ? (Length)"0pt" : _style.ShadowOffset;

      public bool ShrinkToFit => _style?.ShrinkToFit ?? false;

      public int MinCondenseRate => _style?.MinCondenseRate ?? 100;

      public float Angle => _style?.Angle ?? 0;

      public int HeadingLevel => _style?.HeadingLevel ?? 0;

      public int MaxLevel => _style?.MaxLevel ?? 0;

      public string LeadingChar => _style == null ? "" : _style.LeadingChar;

      /// <summary>
      /// The default label expression joins the document map label, a tab character (Chr(9)) and
      /// the page number.
      /// </summary>
      public string LabelExpression => _style == null ? "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber" : _style.LabelExpression;

      public bool DisplayPageNumber => _style?.DisplayPageNumber ?? false;

      public Length TextIndent => _style == null ? (Length)"0.5in" : _style.TextIndent;
    }
  }
}
