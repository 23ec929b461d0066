/*
 * Wraps an IStyle so that a renderer can change a few properties for one item without changing the
 * wrapped style. Each override setter stores a value in a field. The matching property returns
 * that value when it is non-null and otherwise falls back to the wrapped style, while properties
 * with no override always delegate. The background image and the paddings are turned off by flags
 * rather than replaced by values. The font size is copied from the wrapped style in the
 * constructor. Extended members use the wrapped style's IStyleExtended implementation when it has
 * one and compute their own values when it does not.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;


internal sealed class StyleWrapper: IStyleExtended, IUprightTextStyle
{
    /// <summary>
    /// The wrapped style, read by every property that has no override in effect.
    /// </summary>
    private readonly IStyle _style;
    public StyleWrapper(IStyle style)
    {
        _style = style;
        // Copied once here, so SetFontSizePoints can change the size without changing the wrapped
        // style.
        FontSize = style.FontSize;
    }
    private bool _hideBackgroundImage;
    private string _fontFamily;
    private string _fontStyle;
    private string _textDecoration;
    private string _fontWeight;
    private string _backgroundColor;
    private string _color;
    private string _textAlign;
    private bool _zeroPaddings;
    private Length _fontSize;
    /// <summary>
    /// Set only by SetFontSizePoints; once set, FontInfo returns it and ignores any family, style,
    /// weight or decoration override applied afterwards.
    /// </summary>
    private FontInfo _fontInfo;
    /// <summary>
    /// False when the wrapped style is not IStyleExtended, because the null-conditional gives null,
    /// which is not equal to true.
    /// </summary>
    public bool IsStatic => (_style as IStyleExtended)?.IsStatic == true;
    private IStyleExtended ExtendedStyle => _style as IStyleExtended;
    /// <summary>
    /// Passing null removes an override, since each getter falls back to the wrapped style when its
    /// field is null.
    /// </summary>
    internal void SetBackgroundColorOverride(string value) { _backgroundColor = value; }
    internal void SetFontFamilyOverride(string value) { _fontFamily = value; }
    internal void SetFontStyleOverride(string value) { _fontStyle = value; }
    internal void SetFontWeightOverride(string value) { _fontWeight = value; }
    internal void SetTextDecorationOverride(string value) { _textDecoration = value; }
    public string FontFamily => _fontFamily ?? _style.FontFamily;
    public string FontStyle => _fontStyle ?? _style.FontStyle;
    public string TextDecoration => _textDecoration ?? _style.TextDecoration;
    public string FontWeight => _fontWeight ?? _style.FontWeight;
    public Length FontSize { get => _fontSize; private set => _fontSize = value; }
    internal void SetFontSizePoints(float points)
    {
        FontSize = new(points, Length.Unit.Points);
        // Captures the current font info before changing size, so the family, style and weight in
        // effect at this call carry over to the resized font.
        _fontInfo ??= FontInfo;
        // A second call reuses the stored info, so only the size changes: calling with 10 and then
        // 14 keeps the family captured on the first call.
        _fontInfo = new(_fontInfo.Family, FontSize.ToPoints(), _fontInfo.Style, _fontInfo.Weight, _fontInfo.Decoration);
    }
    /// <summary>
    /// One-way: nothing here clears the flag for the rest of the wrapper's lifetime.
    /// </summary>
    internal void HideBackgroundImage() { _hideBackgroundImage = true; }
    internal void SetColorOverride(string value) { _color = value; }
    internal void SetTextAlignOverride(string value) { _textAlign = value; }

    public Length DefaultBorderWidth => _style.DefaultBorderWidth;

    public Length LeftBorderWidth => _style.LeftBorderWidth;

    public Length TopBorderWidth => _style.TopBorderWidth;

    public Length RightBorderWidth => _style.RightBorderWidth;

    public Length BottomBorderWidth => _style.BottomBorderWidth;

    public string DefaultBorderStyle => _style.DefaultBorderStyle;

    public string LeftBorderStyle => _style.LeftBorderStyle;

    public string TopBorderStyle => _style.TopBorderStyle;

    public string RightBorderStyle => _style.RightBorderStyle;

    public string BottomBorderStyle => _style.BottomBorderStyle;

    public string BackgroundColor => _backgroundColor ?? _style.BackgroundColor;

    public string DefaultBorderColor => _style.DefaultBorderColor;

    public string LeftBorderColor => _style.LeftBorderColor;

    public string TopBorderColor => _style.TopBorderColor;

    public string RightBorderColor => _style.RightBorderColor;

    public string BottomBorderColor => _style.BottomBorderColor;

    /// <summary>
    /// With the image hidden, the value and MIME type become empty, the source becomes External and
    /// the stream becomes null, so none of the four refers to the wrapped style's image.
    /// </summary>
    public object BackgroundImageValue => _hideBackgroundImage ? string.Empty : _style.BackgroundImageValue;

    public ImageSource BackgroundImageSource => _hideBackgroundImage ? ImageSource.External : _style.BackgroundImageSource;

    public string BackgroundImageMimeType => _hideBackgroundImage ? string.Empty : _style.BackgroundImageMimeType;

    public string BackgroundRepeat => _style.BackgroundRepeat;

    public Stream BackgroundImage => _hideBackgroundImage ? null : _style.BackgroundImage;
    /// <summary>
    /// Also one-way; all four padding getters then return zero whatever the wrapped style holds.
    /// </summary>
    public void SetPaddingsToZero()
    {
        _zeroPaddings = true;
    }
    public Length PaddingLeft => _zeroPaddings ? Length.Zero : _style.PaddingLeft;

    public Length PaddingTop => _zeroPaddings ? Length.Zero : _style.PaddingTop;

    public Length PaddingRight => _zeroPaddings ? Length.Zero : _style.PaddingRight;

    public Length PaddingBottom => _zeroPaddings ? Length.Zero : _style.PaddingBottom;

    public string WritingMode => _style.WritingMode;

    /// <summary>
    /// A wrapped style that does not implement IUprightTextStyle, or a null setting, gives "None".
    /// </summary>
    public string UprightInVerticalText => (_style as IUprightTextStyle)?.UprightInVerticalText ?? "None";

    public string Direction => _style.Direction;

    public string WrapMode => _style.WrapMode;

    public string Color => _color ?? _style.Color;

    public string TextAlign => _textAlign ?? _style.TextAlign;

    public string TextJustify => _style.TextJustify;

    public string VerticalAlign => _style.VerticalAlign;

    public string Format => _style.Format;

    public Length LineHeight => _style.LineHeight;

    public string Language => _style.Language;

    public string BackgroundGradientType => _style.BackgroundGradientType;

    public string BackgroundGradientEndColor => _style.BackgroundGradientEndColor;

    public string Calendar => _style.Calendar;

    public string NumeralLanguage => _style.NumeralLanguage;

    public int NumeralVariant => _style.NumeralVariant;

    public Length LineSpacing => _style.LineSpacing;

    public Length CharacterSpacing => _style.CharacterSpacing;

    public Length ShadowOffset => _style.ShadowOffset;

    public bool ShrinkToFit => _style.ShrinkToFit;

    public int MinCondenseRate => _style.MinCondenseRate;

    public float Angle => _style.Angle;

    public int HeadingLevel => _style.HeadingLevel;

    public int MaxLevel => _style.MaxLevel;

    public string LeadingChar => _style.LeadingChar;

    public string LabelExpression => _style.LabelExpression;

    public bool DisplayPageNumber => _style.DisplayPageNumber;

    public Length TextIndent => _style.TextIndent;

    /// <summary>
    /// Returns null when the wrapped style is not IStyleExtended.
    /// </summary>
    public StringFormatEx GetStringFormat(float size) => (_style as IStyleExtended)?.GetStringFormat(size);

    /// <summary>
    /// Without an extended style the default border style is parsed from its string, while the
    /// per-side values below are null.
    /// </summary>
    public BorderDrawingStyle DefaultBorderStyleValue => ExtendedStyle != null ? ExtendedStyle.DefaultBorderStyleValue : StyleParser.ParseBorderStyle(_style.DefaultBorderStyle);

    public BorderDrawingStyle? LeftBorderStyleValue => ExtendedStyle?.LeftBorderStyleValue;

    public BorderDrawingStyle? TopBorderStyleValue => ExtendedStyle?.TopBorderStyleValue;

    public BorderDrawingStyle? RightBorderStyleValue => ExtendedStyle?.RightBorderStyleValue;

    public BorderDrawingStyle? BottomBorderStyleValue => ExtendedStyle?.BottomBorderStyleValue;

    /// <summary>
    /// False when the wrapped style is not IStyleExtended.
    /// </summary>
    public bool NeedsFormatting => ExtendedStyle != null && ExtendedStyle.NeedsFormatting;

    /// <summary>
    /// Without an extended style, CreateCulture builds a culture from Language, falling back to the
    /// current culture, and applies Calendar; a new culture is built on each read in that case.
    /// </summary>
    public CultureInfo Culture => ExtendedStyle != null ? ExtendedStyle.Culture : CreateCulture();

    private CultureInfo CreateCulture() => (CultureHelper.CultureFromLanguage(Language) ?? CultureInfo.CurrentCulture).SetCalendar(Calendar);

    /// <summary>
    /// The extended style's cached font info is reused only when neither the font size nor any
    /// font override has been set, since that cache was built for the original font.
    /// </summary>
    public FontInfo FontInfo =>
        _fontInfo ??
        (ExtendedStyle != null && FontSize == ExtendedStyle.FontSize
            && _fontFamily == null && _fontStyle == null && _fontWeight == null && _textDecoration == null
            ? ExtendedStyle.FontInfo
            : new FontInfo(FontFamily, FontSize.ToPoints(), FontStyle, FontWeight, TextDecoration));
}
