using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Internal;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports.Document.Section;

/// <summary>
///     Page Class
/// </summary>
public class Page : GrapeCity.ActiveReports.Core.Document.Page
{
    #region private properties

    private const float InchToPoint = 72;
    private const float MinBorderSizeInPoints = 2;
    private static readonly DeviceInfo _deviceInfo;

    private static readonly IImageConverterService _imageConverterCached;
    private static readonly ITextLayoutService _textLayoutCached;

    private ITextLayoutService? _textLayoutService;
    private IImageConverterService? _imageConverterService;
    private DrawCanvas? _canvas;

    #endregion

    #region public properties

    /// <inheritdoc />
    protected internal override DeviceInfo DeviceInfo => _deviceInfo;

    #endregion

    /// <summary>
    /// Runs once per process and picks the text and image services that every page created through
    /// the public constructor shares.
    /// </summary>
    static Page()
    {
        // The device is fixed at 96 by 96 dpi with scale 1 for all pages.
        _deviceInfo = new DeviceInfo(96, 96, 1);
        // Try to get a global instances of WinForms GDI+ TextLayoutService and ImageConverter from WinForms or WPF
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            // Any exception while loading the native services is swallowed so type initialization
            // does not fail, and control falls through to the portable services.
            try
            {
                var textLayoutSvcFactory = WinCoreTools.GetGdiTextLayoutServiceFactory();
                var imageConverterSvcFactory = WinCoreTools.GetGdiImageConvertServiceFactory();
                // Both factories must exist; if only one does, neither service is created here.
                if (textLayoutSvcFactory != null && imageConverterSvcFactory != null)
                {
                    _textLayoutCached = textLayoutSvcFactory.Create();
                    _imageConverterCached = imageConverterSvcFactory.Create();
                }

                // Returns only when both native services were created; if either is null, the
                // portable pair below overwrites both, so the two services always come from the
                // same engine.
                if (_textLayoutCached != null && _imageConverterCached != null)
                    return;
            }
            catch (Exception)
            {
                //An error occurred loading Gdi+ TextLayoutService or ImageConverter from WinForms or WPF
            }
        }

        // Both portable services share one font factory over GlobalFonts.Fonts, so they resolve
        // fonts against the same collection.
        var factory = new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);
        _textLayoutCached = new GcTextLayoutService(factory, new GcTextLayoutService.TextSettings());
        _imageConverterCached = new GcImageConverterService(factory);
    }

    #region constructor

    /// <summary>
    /// Chains to the public constructor first, which fills the cached services, and then replaces
    /// them with the given ones; clones use this to keep their source page's services.
    /// </summary>
    private Page(ITextLayoutService textLayoutService, IImageConverterService imageConverterService) : this()
    {
        _textLayoutService = textLayoutService;
        _imageConverterService = imageConverterService;
    }

    /// <summary>
    ///     the default constructor of <see cref="Page" /> class
    /// </summary>
    public Page()
    {
        // These fields are still null here for every constructor, because the body of the chained
        // call runs before the body of the private constructor.
        _textLayoutService ??= _textLayoutCached;
        _imageConverterService ??= _imageConverterCached;
    }

    /// <summary>
    ///     A constructor of <see cref="Page" /> class
    /// </summary>
    /// <param name="corePage">constructs this from an existing core <see cref="GrapeCity.ActiveReports.Core.Document.Page" /></param>
    public Page(GrapeCity.ActiveReports.Core.Document.Page corePage) : this()
    {
        // The new page gets the shared services first, then FillCloneCore copies the core page's
        // content into it.
        corePage.FillCloneCore(this);
    }

    #endregion

    #region public methods

    /// <inheritdoc cref="GrapeCity.ActiveReports.Core.Document.Page.TextLayoutService" />
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.Xml.Serialization.XmlIgnore]
    public ITextLayoutService TextLayoutService
    {
        get => _textLayoutService;
        internal set
        {
            _textLayoutService = value;
            // Dropping the canvas forces Canvas to build a new one with the new service on next
            // access; the old canvas and any font, color or text state held on it are discarded.
            _canvas = null;
        }
    }

    /// <inheritdoc cref="GrapeCity.ActiveReports.Core.Document.Page.ImageConverterService" />
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.Xml.Serialization.XmlIgnore]
    public IImageConverterService ImageConverterService
    {
        get => _imageConverterService;
        internal set
        {
            _imageConverterService = value;
            // As with the text service, the canvas is rebuilt lazily, and the state it held is
            // lost.
            _canvas = null;
        }
    }

    /// <summary>
    /// Created lazily on first use and reused after that, so all drawing and the text-state
    /// properties below go to the same canvas until a service setter clears it.
    /// </summary>
    internal DrawCanvas Canvas => _canvas ?? (_canvas = new DrawCanvas(_deviceInfo, TextLayoutService, ImageConverterService, this));

    #region Measure Section

    /// <summary>
    ///     Determines the length of the input string using the <see cref="Page.Font" />
    /// </summary>
    /// <param name="strText">string input</param>
    /// <returns>Size of input string</returns>
    public SizeF MeasureText(string strText)
    {
        return MeasureText(strText, Font);
    }

    /// <summary>
    ///     Determines the length of the input string using the specified font
    /// </summary>
    /// <param name="strText">string input</param>
    /// <param name="font">specified font</param>
    /// <returns>Size of input string</returns>
    public SizeF MeasureText(string strText, Font font)
    {
        // The portable layout path is taken whenever the canvas holds the portable text service or
        // the process is not on Windows; only a Windows process with a native text service reaches
        // the MeasureString branch.
        if (Canvas.TextLayoutService is GcTextLayoutService || !ReportUtilities.IsWindows)
        {
            // Laid out with no wrapping and a nominal width of 48, so width comes from the longest
            // line, and MultiLine with normalized line feeds makes each "\n" start a new line that
            // adds to the height.
            var result = Canvas.TextLayoutService.Layout(NormalizeLineFeeds(strText), font, 48f,
                new TextLayoutParams {WrapMode = WrapMode.NoWrap, EnableKinsoku = true, MultiLine = true});
            // Adds the 2-point minimum border converted to inches, 2 / 72 ≈ 0.0278, to both width
            // and height, so the size returned here includes that border margin on each axis.
            return new SizeF(result.Size.Width + MinBorderSizeInPoints / InchToPoint, result.Size.Height + MinBorderSizeInPoints / InchToPoint);
        }
        else // Windows: MeasureString() is used for backward compatibility
        {
            // Throws InvalidOperationException when the Windows text service cannot be obtained,
            // so this branch has no fallback to the portable layout service.
            var textService = WinCoreTools.GetTextService() ?? throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");
            // The result here is whatever MeasureString returns and has no 2/72 border margin
            // added, so the two branches can report different sizes for the same text.
            return textService.MeasureString(font, strText);
        }
    }

    /// <summary>
    ///     Determines the height of the input string using the <see cref="Page.Font" />
    /// </summary>
    /// <param name="strText">string input</param>
    /// <param name="width">maximum width of the layout area</param>
    /// <returns>Size of height</returns>
    public SizeF MeasureParagraphHeight(string strText, float width)
    {
        return MeasureParagraphHeight(strText, width, Font);
    }

    /// <summary>
    ///     Determines the height of the input string using the specified font
    /// </summary>
    /// <param name="strText">string input</param>
    /// <param name="width">maximum width of the layout area</param>
    /// <param name="textFont">specified font</param>
    /// <returns>Size of height</returns>
    public SizeF MeasureParagraphHeight(string strText, float width, Font textFont)
    {
        // The 2/72-inch border margin is taken off the available width before layout; for example
        // a width of 1.0 leaves about 0.9722 for the text.
        width -= MinBorderSizeInPoints / InchToPoint;
        // A width at or below the margin returns SizeF.Empty instead of laying out, so zero,
        // negative or very narrow widths give a zero size.
        if (width <= 0)
            return SizeF.Empty;

        // Layout uses the page's current alignment, justification, angle, wrap mode, kinsoku,
        // spacing and direction, so the measured height follows whatever text state was set on the
        // page before this call.
        var result = Canvas.TextLayoutService.Layout(NormalizeLineFeeds(strText), textFont, width, new TextLayoutParams
        {
            HorizontalAlignment = TextAlignment,
            TextJustify = TextJustify,
            TextAngle = TextAngle,
            WrapMode = WrapMode,
            EnableKinsoku = State.EnableKinsoku,
            CharacterSpacing = CharacterSpacing,
            LineSpacing = LineSpacing,
            IsRtl = RightToLeft,
            MultiLine = true
        });
        return result.Size;
    }

    private static string NormalizeLineFeeds(string s)
    {
        // Empty, null, or strings with no CR or LF are returned as they are, with no new string
        // allocated.
        if (string.IsNullOrEmpty(s) || s.IndexOfAny(new[] {'\n', '\r'}) < 0)
            return s;
        // The CRLF pairs must be replaced first; replacing lone '\r' first would turn each "\r\n"
        // into two line feeds and add an empty line.
        return s.Replace("\r\n", "\n").Replace('\r', '\n');
    }
    #endregion

    /// <inheritdoc cref="Canvas.SetTextBoundsRange(float, float)" />
    public void SetTextBoundsRange(float startPos, float endPos)
    {
        Canvas.SetTextBoundsRange(startPos, endPos);
    }

    #region DrawRect Section

    /// <inheritdoc cref="Canvas.DrawRect(float, float, float, float)" />
    public void DrawRect(float left, float top, float width, float height)
    {
        Canvas.DrawRect(left, top, width, height);
    }

    /// <inheritdoc cref="Canvas.DrawRect(RectangleF)" />
    public void DrawRect(RectangleF rc)
    {
        Canvas.DrawRect(rc);
    }

    /// <summary>
    ///     Draw rectangle and fill with a specified <see cref="Page.ForeColor" />
    /// </summary>
    /// <param name="left">left</param>
    /// <param name="top">top</param>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    public void FillRect(float left, float top, float width, float height)
    {
        Canvas.FillRect(left, top, width, height);
    }

    /// <summary>
    ///     Draw rectangle and fill with a specified <see cref="Page.ForeColor" />
    /// </summary>
    /// <param name="rc">[inout] the coordinate of bounding rectangle</param>
    public void FillRect(RectangleF rc)
    {
        Canvas.FillRect(rc);
    }

    #endregion

    #region DrawRoundRect Section

    /// <inheritdoc cref="Canvas.DrawRoundRect(float, float, float, float, float, float)" />
    public void DrawRoundRect(float left, float top, float width, float height, float edgeWidth, float edgeHeight)
    {
        Canvas.DrawRoundRect(left, top, width, height, edgeWidth, edgeHeight);
    }

    /// <inheritdoc cref="Canvas.DrawRoundRect(float, float, float, float, float, float, float, float, float)" />
    public void DrawRoundRect(float left, float top, float width, float height,
        float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge, float precision)
    {
        Canvas.DrawRoundRect(left, top, width, height, topLeftEdge, topRightEdge, bottomLeftEdge, bottomRightEdge,
            precision);
    }

    #endregion

    #region DrawEllipse Section

    /// <inheritdoc cref="Canvas.DrawEllipse(float, float, float, float)" />
    public void DrawEllipse(float left, float top, float width, float height)
    {
        Canvas.DrawEllipse(left, top, width, height);
    }

    #endregion

    #region DrawText

    #region Without link

    /// <inheritdoc cref="Canvas.DrawText(string, float, float, float, float)" />
    public void DrawText(string strText, float left, float top, float width, float height)
    {
        Canvas.DrawText(strText, left, top, width, height);
    }

    /// <inheritdoc cref="Canvas.DrawText(string, RectangleF)" />
    public void DrawText(string strText, RectangleF text)
    {
        Canvas.DrawText(strText, text);
    }

    /// <inheritdoc cref="Canvas.DrawTextFallback" />
    public void DrawTextFallback(string[] astrText, float left, float top, float width, float height,
        string[] astrTextFallback)
    {
        Canvas.DrawTextFallback(astrText, left, top, width, height, astrTextFallback);
    }

    /// <inheritdoc cref="Canvas.DrawText(string[], float, float, float, float)" />
    public void DrawText(string[] astrText, float left, float top, float width, float height)
    {
        Canvas.DrawText(astrText, left, top, width, height);
    }

    /// <inheritdoc cref="Canvas.DrawText(string[], RectangleF)" />
    public void DrawText(string[] astrText, RectangleF text)
    {
        Canvas.DrawText(astrText, text);
    }

    #endregion

    #region With link

    /// <inheritdoc cref="Canvas.DrawText(string, float, float, float, float, string?)" />
    public void DrawText(string strText, float left, float top, float width, float height, string strLink)
    {
        Canvas.DrawText(strText, left, top, width, height, strLink);
    }

    /// <inheritdoc cref="Canvas.DrawText(string, RectangleF, string?)" />
    public void DrawText(string strText, RectangleF text, string strLink)
    {
        Canvas.DrawText(strText, text, strLink);
    }

    /// <inheritdoc cref="Canvas.DrawTextFallback" />
    public void DrawTextFallback(string[] astrText, float left, float top, float width, float height, string strLink,
        string[] astrTextFallback)
    {
        Canvas.DrawTextFallback(astrText, left, top, width, height, strLink, astrTextFallback);
    }

    /// <inheritdoc cref="Canvas.DrawText(string[], float, float, float, float, string?)" />
    public void DrawText(string[] astrText, float left, float top, float width, float height, string strLink)
    {
        Canvas.DrawText(astrText, left, top, width, height, strLink);
    }

    /// <inheritdoc cref="Canvas.DrawText(string[], RectangleF, string?)" />
    public void DrawText(string[] astrText, RectangleF text, string strLink)
    {
        Canvas.DrawText(astrText, text, strLink);
    }

    /// <inheritdoc cref="Canvas.DrawEvaluationTextLink"/>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void DrawEvaluationTextLink(string text, string link, RectangleF bounds)
    {
        Canvas.DrawEvaluationTextLink(text, link, bounds);
    }

    #endregion

    #endregion

    #region DrawImage Section

    #region Without hyperlink, title, description

    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, float left, float top, float width, float height)
    {
        Canvas.DrawImage(image, left, top, width, height, string.Empty, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, float left, float top, float width, float height, string title, string description)
    {
        Canvas.DrawImage(image, left, top, width, height, string.Empty, title, description);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, bool managedImage, float left, float top, float width, float height)
    {
        // The managedImage flag is not used; this call is the same as the overload without it.
        Canvas.DrawImage(image, left, top, width, height, string.Empty, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, RectangleF, string, string, string)" />
    public void DrawImage(Image image, RectangleF bounds)
    {
        Canvas.DrawImage(image, bounds, string.Empty, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, RectangleF, string, string, string)" />
    public void DrawImage(Image image, bool managedImage, RectangleF bounds)
    {
        Canvas.DrawImage(image, bounds, string.Empty, string.Empty, string.Empty);
    }

    #endregion

    #region With hyperlink

    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, float left, float top, float width, float height, string strLink)
    {
        Canvas.DrawImage(image, left, top, width, height, strLink, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, float left, float top, float width, float height, string strLink, string title, string description)
    {
        Canvas.DrawImage(image, left, top, width, height, strLink, title, description);
    }


    /// <inheritdoc cref="Canvas.DrawImage(Image, float, float, float, float, string, string, string)" />
    public void DrawImage(Image image, bool managedImage, float left, float top, float width, float height, string strLink)
    {
        Canvas.DrawImage(image, left, top, width, height, strLink, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, RectangleF, string, string, string)" />
    public void DrawImage(Image image, RectangleF bounds, string strLink)
    {
        Canvas.DrawImage(image, bounds, strLink, string.Empty, string.Empty);
    }

    /// <inheritdoc cref="Canvas.DrawImage(Image, RectangleF, string, string, string)" />
    public void DrawImage(Image image, bool imageChanged, RectangleF text, string strLink)
    {
        // The imageChanged flag is not passed to the canvas, and the rectangle named text is used
        // as the image bounds.
        Canvas.DrawImage(image, text, strLink, string.Empty, string.Empty);
    }

    #endregion

    #endregion

    #region DrawTable Section
    
    /// <summary>
    ///     Assigns a DrawCanvas derived DrawTable. This is a placeholder object for handling holding records
    ///     until they are ready to be committed to a region.
    /// </summary>
    /// <param name="bounds">the bounds of the rendered table</param>
    /// <returns>an object which represented the result of a drawn table (as a result of a CalroRenamic)</returns>
    public PageTable DrawTable(RectangleF bounds)
    {
        return Canvas.DrawTable(bounds);
    }

    #endregion

    #region Clip

    /// <inheritdoc cref="Canvas.SaveClip" />
    public void SaveClip()
    {
        Canvas.SaveClip();
    }

    /// <inheritdoc cref="Canvas.RestoreClip" />
    public void RestoreClip()
    {
        Canvas.RestoreClip();
    }

    /// <inheritdoc cref="Canvas.IntersectClip(RectangleF)" />
    public void IntersectClip(RectangleF clip)
    {
        Canvas.IntersectClip(clip);
    }

    /// <inheritdoc cref="Canvas.IntersectClip(float, float, float, float)" />
    public void IntersectClip(float left, float top, float width, float height)
    {
        Canvas.IntersectClip(left, top, width, height);
    }

    #endregion



    /// <inheritdoc cref="Canvas.DrawLine(float, float, float, float)" />
    public void DrawLine(float x1, float y1, float x2, float y2)
    {
        Canvas.DrawLine(x1, y1, x2, y2);
    }



    /// <inheritdoc cref="Canvas.DrawBorder(Border, float, float, float, float)" />
    public void DrawBorder(Border border, float left, float top, float width, float height)
    {
        Canvas.DrawBorder(border, left, top, width, height);
    }

    /// <inheritdoc cref="Canvas.DrawBorder(Border, RectangleF)" />
    public void DrawBorder(Border border, RectangleF bounds)
    {
        Canvas.DrawBorder(border, bounds);
    }

    /// <inheritdoc cref="Canvas.DrawBorder(Border, RectangleF, float, float, float, float)" />
    public void DrawBorder(Border border, RectangleF bounds, float bWidthT, float bWidthL, float bWidthB, float bWidthR)
    {
        Canvas.DrawBorder(border, bounds, bWidthT, bWidthL, bWidthB, bWidthR);
    }

    /// <inheritdoc cref="Core.Document.Page.BuildEvalMessage" />
    protected sealed override string[] BuildEvalMessage(float docWidth)
    {
        var strMessage = IsPro ? CommonResources.EvaluationNoticePro : CommonResources.EvaluationNotice;
        strMessage = string.Format(strMessage, ProductInfo.MajorVersion, ProductInfo.Copyright,
            "sales@vendor.example");

        TextLayoutParams textLayoutParams = new TextLayoutParams
        {
            MultiLine = true,
            WrapMode = WrapMode.WordWrap,
        };

        // The notice is word-wrapped to the document width in 9-point Arial, and its returned
        // lines become the message lines.
        var textLayoutResult =
            TextLayoutService.Layout(strMessage, new Font("Arial", 9), docWidth, textLayoutParams);

        return textLayoutResult.Strings;
    }

    #endregion

    #region public properties

    /// <inheritdoc cref="Canvas.Font" />
    public Font Font
    {
        get => Canvas.Font;
        set => Canvas.Font = value;
    }

    /// <inheritdoc cref="Canvas.ForeColor" />
    public Color ForeColor
    {
        get => Canvas.ForeColor;
        set => Canvas.ForeColor = value;
    }

    /// <inheritdoc cref="Canvas.TextAlignment" />
    public TextAlignment TextAlignment
    {
        get => Canvas.TextAlignment;
        set => Canvas.TextAlignment = value;
    }

    /// <inheritdoc cref="Canvas.TextJustify" />
    public TextJustify TextJustify
    {
        get => Canvas.TextJustify;
        set => Canvas.TextJustify = value;
    }

    /// <inheritdoc cref="Canvas.VerticalTextAlignment" />
    public VerticalTextAlignment VerticalTextAlignment
    {
        get => Canvas.VerticalTextAlignment;
        set => Canvas.VerticalTextAlignment = value;
    }

    /// <inheritdoc cref="Canvas.WordWrap" />
    [Obsolete("Do not use this property, use WrapMode instead"), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public bool WordWrap
    {
        get => Canvas.WordWrap;
        set => Canvas.WordWrap = value;
    }

    /// <inheritdoc cref="Canvas.WrapMode" />
    public WrapMode WrapMode
    {
        get => Canvas.WrapMode;
        set => Canvas.WrapMode = value;
    }

    /// <inheritdoc cref="Canvas.CharacterSpacing" />
    public float CharacterSpacing
    {
        get => Canvas.CharacterSpacing;
        set => Canvas.CharacterSpacing = value;
    }

    /// <inheritdoc cref="Canvas.ScaleX" />
    public float ScaleX
    {
        get => Canvas.ScaleX;
        set => Canvas.ScaleX = value;
    }

    /// <inheritdoc cref="Canvas.LineSpacing" />
    public float LineSpacing
    {
        get => Canvas.LineSpacing;
        set => Canvas.LineSpacing = value;
    }

    /// <inheritdoc cref="Canvas.BackColor" />
    public Color BackColor
    {
        get => Canvas.BackColor;
        set => Canvas.BackColor = value;
    }

    /// <inheritdoc cref="Canvas.VerticalText" />
    public bool VerticalText
    {
        get => Canvas.VerticalText;
        set => Canvas.VerticalText = value;
    }

    /// <inheritdoc cref="Canvas.PenWidth" />
    public short PenWidth
    {
        get => Canvas.PenWidth;
        set => Canvas.PenWidth = value;
    }

    /// <inheritdoc cref="Canvas.PenStyle" />
    public new PenStyles PenStyle
    {
        get => Canvas.PenStyle;
        set => Canvas.PenStyle = value;
    }
    /// <inheritdoc cref="Canvas.TextAngle" />
    public int TextAngle
    {
        get => Canvas.TextAngle;
        set => Canvas.TextAngle = value;
    }

    /// <inheritdoc cref="GrapeCity.ActiveReports.Core.Document.IDocumentField.TextRenderHint" />
    public TextRenderHint TextRenderHint
    {
        get => Canvas.TextRenderHint;
        set => Canvas.TextRenderHint = value;
    }

    /// <inheritdoc cref="Canvas.TabStops" />
    public new TabStopsItem.TabStop[] TabStops
    {
        get => Canvas.TabStops;
        set => Canvas.TabStops = value;
    }

    /// <inheritdoc cref="Canvas.RightToLeft" />
    public bool RightToLeft
    {
        get => Canvas.RightToLeft;
        set => Canvas.RightToLeft = value;
    }

    /// <inheritdoc cref="Canvas.Padding"/>
    public PaddingEx Padding
    {
        get => Canvas.Padding;
        set => Canvas.Padding = value;
    }

    #endregion

    #region DoubleLine Main Section

    /// <inheritdoc cref="PageDoubleLineExtensions.DrawDoubleLine(IDoubleLineCanvas, float, float, float, float)" />
    public void DrawDoubleLine(float x1, float y1, float x2, float y2)
    {
        Canvas.DrawDoubleLine(x1,y1,x2,y2);
    }

    #endregion

    #region DoubleLine Additional Draw Shapes Section

    /// <inheritdoc cref="PageDoubleLineExtensions.DrawEllipseDoubleLine(IDoubleLineCanvas, float, float, float, float)" />
    public void DrawEllipseDoubleLine(float left, float top, float width, float height)
    {
        Canvas.DrawEllipseDoubleLine(left,top, width, height);
    }

    /// <inheritdoc cref="PageDoubleLineExtensions.DrawRoundRectDoubleLine(IDoubleLineCanvas, float,float,float,float,float,float,float,float,float)" />
    public void DrawRoundRectDoubleLine(float left, float top, float width, float height, float topLeftEdge, float topRightEdge, float bottomLeftEdge, float bottomRightEdge, float precision)
    {
        Canvas.DrawRoundRectDoubleLine(left, top, width, height,
            topLeftEdge, topRightEdge, bottomLeftEdge, bottomRightEdge,
            precision);
    }
    #endregion

    #region Input Public Methods
    /// <inheritdoc cref="Canvas.DrawTextInputField" />
    public void DrawTextInputField(RectangleF bounds, string fieldName, bool readOnly, bool required,
        InputBorderStyle borderStyle, float borderWidth, Color borderColor, int maxLength, bool multiline, bool password,
        bool spellCheck, InputTextAlign alignment, string[]? textArray)
    {
        Canvas.DrawTextInputField(bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor, maxLength,
            multiline, password, spellCheck, alignment, textArray);
    }
    /// <inheritdoc cref="Canvas.DrawCheckBoxInputField" />
    public void DrawCheckBoxInputField(RectangleF bounds, string fieldName, bool readOnly,
        bool required, InputBorderStyle borderStyle, float borderWidth, Color borderColor, bool @checked, float checkSize,
        InputCheckStyle checkStyle)
    {
        Canvas.DrawCheckBoxInputField(bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor,
            @checked, checkSize, checkStyle);
    }

    #endregion

    #region Public Load Method
    /// <exclude />
    /// <summary>
    ///     Load report data from file.
    /// </summary>
    /// <param name="strFileName">filename</param>
    /// <returns>true if successful, false otherwise</returns>
    public bool Load(string strFileName)
    {
        return Load(strFileName, Canvas.ImageConverterService);
    }

    /// <exclude />
    /// <summary>
    ///     Load report data from stream
    /// </summary>
    /// <param name="stm">stream</param>
    /// <returns>True if successful, false otherwise</returns>
    public bool Load(Stream stm)
    {
        return Load(stm, Canvas.ImageConverterService);
    }
    #endregion

    #region Public wrap methods
    /// <inheritdoc />
    public override object Clone()
    {
        // The clone gets this page's own service instances, not the shared cached pair, so a page
        // whose services were replaced keeps them in its copy.
        var newPage = new Page(_textLayoutService, _imageConverterService);
        FillCloneCore(newPage);

        // Each font is cloned into a new collection so the copy does not share font objects with
        // this page; when this page has no collection, the copy's collection is left as it is.
        if (Canvas.Fonts != null)
        {
            newPage.Canvas.Fonts = new FontsCollection();
            foreach (Font font in Canvas.Fonts)
            {
                newPage.Canvas.Fonts.Add(font.Clone() as Font);
            }
        }
        // Copies the text state, then derives kinsoku from the wrap mode: it is off only for
        // CharWrap.
        newPage.State = State.Clone();
        // Any EnableKinsoku value held in the source state is overwritten here.
        newPage.State.EnableKinsoku= State.WrapMode != WrapMode.CharWrap;
        return newPage;
    }

    #endregion
}

/// <summary>
///     A collection of a reported pages
/// </summary>
public class PagesCollection : GrapeCity.ActiveReports.Core.Document.PagesCollection<Page>
{
    /// <exclude />
    public PagesCollection()
    {
    }

    /// <exclude />
    public PagesCollection(SectionDocument? document) : base(document)
    {
    }

    /// <summary>
    ///     Returns a range of reported pages.
    /// </summary>
    /// <param name="index">Index from the start of colection</param>
    /// <param name="count">Count pages from index</param>
    /// <returns>Pages collection</returns>
    public PagesCollection GetRange(int index, int count)
    {
        // Rejects a negative index and any range that ends past Count; a count of zero at a valid
        // index returns an empty collection.
        if (index < 0 || index + count > Count)
            throw new ArgumentOutOfRangeException(nameof(index),
                "The combination of the index and count value are out of the range of the PagesCollection");

        var newCollection = new PagesCollection();
        // Pages are read under the collection lock so the range comes from one consistent view;
        // index is reused as the loop cursor up to index + count.
        lock (_lock)
            for (var i = index + count; index < i; ++index)
            {
                var page = this[index];
                // Pages are added by reference under their identifiers and are not cloned, so the
                // range shares page objects with this collection.
                newCollection.Add(page.Identifier, page);
            }

        return newCollection;
    }

    /// <inheritdoc />
    public override object Clone()
    {
        // The new collection has no document attached; FillCloneCore fills in its contents.
        var c=new PagesCollection();
        FillCloneCore(c);
        return c;
    }
}
