/*
 * Implements a section-report barcode control that holds the data, the symbology and one option
 * set per symbology, keeps its own size in step with the data, draws itself onto a page canvas and
 * persists itself in binary and XML form. Most content setters call UpdateContentSize. When
 * AutoSize is on and the report is not initializing, it measures the symbol through a configured
 * BarEngine and resizes the control. Render converts the inch bounds to twips, picks a drawing
 * device and passes one or two engines to RenderBarEngine, which can also place an EAN-2/EAN-5
 * supplement. GetBarEngine copies every option onto a cached engine on each call.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using MivoVia;
using GrapeCity.ActiveReports.AR.BarCodes.Resources;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.BarCodes.Drawing;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.SectionReportModel.Drawing;
using GrapeCity.ActiveReports.Tools;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using static GrapeCity.ActiveReports.BarCodes.BarEngine;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>Represents a barcode on the report or section.</summary>
  [DefaultSize(1.5f, 0.5f)]
  [DefaultProperty("Style")]
  [ToolboxItem(false)]
  [ToolboxBitmap(typeof(Barcode), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Barcode.bmp")]
  [DescriptionKey("Desc_Barcode")]
  [Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
  [DisplayNameKey("BarcodeDisplayName")]
  public sealed class Barcode : ARControl, IRenderableControl
  {
    /// <summary>
    /// Exception for bad barcode data. The protected constructor at the end rebuilds an instance
    /// from serialized state, which [Serializable] requires.
    /// </summary>
    [Serializable]
    public class BarCodeDataException : ApplicationException
    {
      public BarCodeDataException()
      {
      }

      public BarCodeDataException(string message)
        : base(message)
      {
      }

      public BarCodeDataException(string message, Exception innerException)
        : base(message, innerException)
      {
      }

      protected BarCodeDataException(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      }
    }

    /// <summary>
    /// Default control size in inches, 1.5 by 0.5, passed to the base constructor so a new control
    /// starts at the size the DefaultSize attribute advertises.
    /// </summary>
    private static readonly SizeF DefaultSize = new SizeF(1.5f, 0.5f);

    /// <summary>
    /// Default caption and bar colour. WriteXml writes ForeColor only when it differs from this
    /// value.
    /// </summary>
    private static readonly Color DefaultForeColor = Color.Black;

    /// <summary>
    /// Transparent, like Color.Empty, means Render paints no background and WriteXml writes no
    /// BackColor attribute.
    /// </summary>
    private static readonly Color DefaultBackColor = Color.Transparent;

    /// <summary>
    /// Current symbology. The Style setter re-applies the GS1 and Code49 adjustments after a
    /// change, but ReadXml and QuickLoad assign this field directly and skip them.
    /// </summary>
    private BarCodeStyle _barcodeStyle = BarCodeStyle.Ansi39;

    private const BarCodeStyle DefaultStyle = BarCodeStyle.Ansi39;

    private const StringAlignment DefaultAlignment = StringAlignment.Center;

    private const Rotation DefaultRotation = Rotation.None;

    private const bool DefaultCaptionGrouping = true;

    /// <summary>
    /// Defaults used by WriteXml to leave out unchanged caption positions and by ReadXml when the
    /// attribute is absent: no main caption, and the supplement caption above.
    /// </summary>
    private const BarCodeCaptionPosition DefaultCaptionPosition = BarCodeCaptionPosition.None;
    private const BarCodeCaptionPosition DefaultSupplementCaptionPosition = BarCodeCaptionPosition.Above;

    private const float DefaultDpi = 96f;

    /// <summary>
    /// Control geometry is in inches and BarEngine works in twips, so values are multiplied by this
    /// on the way in and divided on the way out; 1.5 in becomes 2160 twips.
    /// </summary>
    private const float TwipsPerInch = 1440f;

    private string _text = string.Empty;

    /// <summary>
    /// When false, UpdateContentSize returns at once and the control keeps whatever size it is
    /// given.
    /// </summary>
    private bool _autoSize = true;

    /// <summary>
    /// Bar height in inches. 0 means fill the space left after the quiet zones; a non-zero value is
    /// capped at that space and centred in it by GetBarcodeBounds.
    /// </summary>
    private float _barHeight;

    /// <summary>
    /// Either 0 or a value from 2 to 3, as the NWRatio setter enforces; copied unchanged to the
    /// engine.
    /// </summary>
    private float _nwRatio;

    /// <summary>
    /// Backing field shared by BarWidth and NarrowBarWidth, kept in 0..100 by both setters;
    /// GetBarEngine scales it by STANDARD_BARWIDTH and TwipsPerInch.
    /// </summary>
    private float _barWidth;
    
    /// <summary>
    /// Quiet zones are in inches and kept non-negative by their setters. They are subtracted from
    /// the control area, and GetBarcodeBounds swaps left/right or top/bottom by rotation.
    /// </summary>
    private float _quietZoneLeft;

    private float _quietZoneRight;

    private float _quietZoneTop;

    private float _quietZoneBottom;

    /// <summary>
    /// Upper limit, in inches, for the supplement's thickness across the bars; 0 leaves it uncapped
    /// in SplitBarcodesBounds.
    /// </summary>
    private float _supplementBarHeight;

    /// <summary>
    /// Created on first use and reused; because GetBarEngine rewrites every setting each time, no
    /// option survives from a previous call.
    /// </summary>
    private BarEngine _barEngine;

    /// <summary>
    /// Engine for the GS1 composite component, created on first use by GetBarEngineDependent and
    /// reused afterwards.
    /// </summary>
    private BarEngine _barEngineDependent;

    /// <summary>
    /// Supplement data. A non-empty value, together with a style AllowsSupplementBarcode accepts,
    /// makes RenderBarEngine draw a second symbol.
    /// </summary>
    private string _supplementText = string.Empty;

    private string _supplementDataField;

    /// <summary>
    /// Gap between main and supplement symbol in inches; the setter clamps negatives to 0.
    /// </summary>
    private float _supplementSpacing;
    
    /// <summary>
    /// Binary payload. When non-empty, TextToRender decodes it instead of using Text. When merely
    /// non-null, GetBarEngine switches the engine to Binary mode.
    /// </summary>
    private byte[] _valueBinary;

    private bool _captionGrouping = true;

    private BarCodeCaptionPosition _supplementCaptionPos = BarCodeCaptionPosition.Above;

    /// <summary>
    /// Option sets start as default instances. Their string properties, Reset methods and ReadXml
    /// replace them with new objects rather than editing them.
    /// </summary>
    private QRCodeOptions _qrOptions = new QRCodeOptions();

    private MicroQRCodeOptions _microQrOptions = new MicroQRCodeOptions();

    private Code49Options _code49Options = new Code49Options();

    private PDF417Options _pdf417Options = new PDF417Options();

    private MicroPDF417Options _microPDF417Options = new MicroPDF417Options();

    private GS1CompositeOptions _gs1CompositeOptions = new GS1CompositeOptions();

    private Code128Options _code128Options = new Code128Options();

    private RssExpandedStackedOptions _rssExpandedStackedOptions = new RssExpandedStackedOptions();

    private  DataMatrixOptions _dataMatrixOptions = new DataMatrixOptions();

    private MaxiCodeOptions _maxiCodeOptions = new MaxiCodeOptions();

    private AztecOptions _aztecOptions = new AztecOptions();

    /// <summary>
    /// Rotation of the whole symbol. 90 and 270 degrees count as vertical, which swaps width and
    /// height throughout the layout code.
    /// </summary>
    private Rotation _barcodeRotation;

    /// <summary>
    /// Instance field, and WriteXml compares _font with it by reference, so only this exact object
    /// counts as the default font.
    /// </summary>
    private readonly Font DefaultFont = new Font("Courier New", 8f);

    private Font _font;

    private  BarCodeCaptionPosition _captionPos;

    /// <summary>
    /// Caption line height in inches. 0 means not cached. Font and SetStyleSheet clear it, and
    /// QuickLoad can restore a non-zero value.
    /// </summary>
    private float _cachedLineHeight;

    /// <summary>
    /// Wraps the resize in UpdateContentSize so that resizing does not trigger another nested
    /// resize through InternalSizeChanged.
    /// </summary>
    private readonly Latch _sizeChangingLatch = new Latch();

    static Barcode()
    {
      // Registers the barcode resource strings once per type, before any instance reads Resources
      // for error texts or limits.
      EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources));
    }

    ///<summary>Initializes a new instance of the Barcode class. </summary>
    public Barcode()
      : base(DefaultSize)
    {
      // Colours, checksum and alignment are auto-properties, so these assignments have no side
      // effects.
      ForeColor = DefaultForeColor;
      BackColor = DefaultBackColor;
      CheckSumEnabled = true;
      Alignment = StringAlignment.Center;
      // Assigned to the field, not the Font setter, so construction raises no component-change
      // events.
      _font = DefaultFont;
    }

    /// <summary>
    /// Gets the flag, read from resources, that is passed to the bar engine for the EAN13 checksum caption.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool ForceEan13BarcodeChecksumCaption
    {
      get
      {
        // The resource string is parsed as a bool; if it is missing or unparsable the result is
        // false. The value goes into every BarEngine this class constructs.
        if (bool.TryParse(GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.ForceEan13BarcodeChecksumCaption, out var val))
          return val;
        else
          return false;
      }
    }


    /// <summary>
    /// Vertical rotations lay the bars along the control's height, so callers swap axes when this
    /// is true.
    /// </summary>
    private bool IsVertical =>
      _barcodeRotation == Rotation.Rotate270Degrees ||
      _barcodeRotation == Rotation.Rotate90Degrees;

    /// <summary>
    /// Gets or sets value of flag determines whether barcode human readable
    /// caption placed as bar group or as individual chars.
    /// </summary>
    [DefaultValue(DefaultCaptionGrouping)]
    [DescriptionKey("Desc_Barcode_CaptionGrouping")]
    [Category("Appearance")]
    public bool CaptionGrouping
    {
      get { return _captionGrouping; }
      set
      {
        // Skips re-measuring when nothing changed.
        if (value == _captionGrouping)
          return;
        _captionGrouping = value;
        // Grouping changes the caption layout, so the symbol is measured again.
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets or sets value of human readable caption position relative to barcode.
    /// </summary>
    [DefaultValue(DefaultCaptionPosition)]
    [DescriptionKey("Desc_Barcode_CaptionPosition")]
    [Category("Appearance")]
    public BarCodeCaptionPosition CaptionPosition
    {
      get { return _captionPos; }
      set
      {
        // Old position is kept to work out how much caption space to add or remove.
        var prev = _captionPos;
        // Code49 cannot take a caption above, so Above is stored as Below for that style.
        if (_barcodeStyle == BarCodeStyle.Code49 && value == BarCodeCaptionPosition.Above )
        {
          _captionPos = BarCodeCaptionPosition.Below; //Code49 doen't support caption above 
        }
        else
          _captionPos = value;

        // When the requested value equals the old one, no resize follows.
        if (value == prev)
          return;

        // Example with a horizontal barcode and a 0.15 in line height: None to Below gives
        // adjustment 1, so the size grows by (0, 0.15). Below to None gives -1 and shrinks it by
        // the same amount. Above to Below gives 0.
        var adjustment = GetCaptionAdjustment(prev, value);
        UpdateContentSize(PlatformInfo.Scale(CaptionSize, adjustment));
      }
    }

    /// <summary>
    /// Returns the factor for caption space: -1 when a caption is removed, 1 when one is added, 0
    /// otherwise.
    /// </summary>
    private static int GetCaptionAdjustment(BarCodeCaptionPosition oldValue, BarCodeCaptionPosition newValue)
    {
      switch (newValue)
      {
        case BarCodeCaptionPosition.None:
          return oldValue == BarCodeCaptionPosition.None ? 0 : -1;
        case BarCodeCaptionPosition.Above:
        case BarCodeCaptionPosition.Below:
          return oldValue == BarCodeCaptionPosition.None ? 1 : 0;
      }
      // Reached for any new position other than None, Above or Below.
      throw new ArgumentException($"Unexpected combination of positions: old = {oldValue}, new = {newValue}");
    }

    /// <summary>
    /// The caption takes height when the bars are horizontal and width when they are vertical, so
    /// the line height goes on the matching axis and 0 on the other.
    /// </summary>
    private SizeF CaptionSize
    {
      get
      {
        var size = CalculateFontHeight();
        var height = IsVertical ? 0.0F : size;
        var width = IsVertical ? size : 0.0F;

        return new SizeF(width, height);
      }
    }

    /// <summary>
    /// A zero cache means measuring through TextLayout as an ITextLineHeightService; the measured
    /// value is returned but not stored.
    /// </summary>
    private float CalculateFontHeight()
    {
      return _cachedLineHeight == 0
        ? ((ITextLineHeightService)TextLayout).GetLineHeight(Font)
        : _cachedLineHeight;
    }

    /// <summary>
    /// Gets or sets the <see cref="Color" /> of the background of this line.
    /// </summary>
    [TypeConverter(typeof(ColorWithTransparentTypeConverter))]
    [Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
    [DefaultValue(typeof(Color), "Transparent")]
    [DescriptionKey("Desc_Barcode_BackColor")]
    [Category("Appearance")]
    public Color BackColor { get; set; }
    
    /// <summary>Gets or sets the foreColor of the bar or text if no bar code</summary>
    [TypeConverter(typeof(ColorTypeConverter))]
    [Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
    [DefaultValue(typeof(Color), "Black")]
    [DescriptionKey("Desc_Barcode_ForeColor")]
    [Category("Appearance")]
    public Color ForeColor { get; set; }

    /// <summary>Gets or sets a string value that indicates the Barcode control display.</summary>
    [DefaultValue("")]
    [DescriptionKey("Desc_Barcode_Text")]
    [Category("Data")]
    [Localizable(true)]
    [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public string Text
    {
      get { return _text; }
      set
      {
        // There is no equality check, so every assignment, including one with the same text,
        // triggers a re-measure.
        _text = value; 
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets or sets barcode value in binary format.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    [Localizable(false)]
    public byte[] ValueBinary 
    { 
      // Replacing the payload changes the engine mode and the measured size, hence the re-measure.
      get { return _valueBinary; } 
      set 
      { 
        _valueBinary = value; 
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets value barcode will be rendered as.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TextToRender
    {
      get
      {
        // With no binary payload, the plain Text is what gets encoded.
        if (_valueBinary == null || _valueBinary.Length == 0)
          return _text;
        // 2D symbologies decode the bytes with the code page from their own option set, so
        // changing that EncodingCodePage changes the string produced here.
        switch (_barcodeStyle)
        {
          case BarCodeStyle.QRCode:
            return GetDecodedStringWithEncoding(QRCode.EncodingCodePage);
          case BarCodeStyle.Pdf417:
            return GetDecodedStringWithEncoding(PDF417.EncodingCodePage);
          case BarCodeStyle.DataMatrix:
            return GetDecodedStringWithEncoding(DataMatrix.EncodingCodePage);
          case BarCodeStyle.MicroPDF417:
            return GetDecodedStringWithEncoding(MicroPDF417.EncodingCodePage);
          case BarCodeStyle.Aztec:
            return GetDecodedStringWithEncoding(Aztec.EncodingCodePage);
          default:
            // Other styles decode regular barcodes as ASCII, which turns bytes above 127 into '?',
            // and the rest with the options' default encoding.
            var isRegular = BarEngine.IsRegularBarcode(_barcodeStyle);
            return !isRegular 
              ? BarCodeOptionsBase.DEFAULT_ENCODING.GetString(_valueBinary) 
              : System.Text.Encoding.ASCII.GetString(_valueBinary);
        }
      }
    }

    /// <summary>
    /// Gets or sets the name of the column in a data source to which the data field of a control is bound.
    /// </summary>
    [DefaultValue(null)]
    [TypeConverter(typeof(ReportFieldNameConverter))]
    [DescriptionKey("Desc_ARControl_DataField")]
    [Category("Data")]
    public override string DataField
    {
      get { return base.DataField; }
      set
      {
        // Base value is stored first so the re-measure sees the new binding.
        base.DataField = value;
        UpdateContentSize();
      }
    }

    internal override void InternalSizeChanged()
    {
      // Any size change from the base class leads to a re-measure when AutoSize is on.
      UpdateContentSize();
    }

    /// <summary>Gets or sets whether or not to automatically size the control to fit the data.</summary>
    [DefaultValue(true)]
    [DescriptionKey("Desc_Barcode_AutoSize")]
    [Category("Behavior")]
    public bool AutoSize
    {
      get { return _autoSize; }
      set
      {
        // Turning AutoSize on measures at once; turning it off leaves the current size.
        _autoSize = value;
        UpdateContentSize();
      }
    }

    void IRenderableControl.SetStyleSheet(StyleSheet sheet)
    {
      // For dynamic change Font by CSS
      _cachedLineHeight = 0;
    }

    void IRenderableControl.SetDefaultBoundValue(object val)
    {
      // Null and DBNull become an empty string. The field is written directly, so binding a record
      // does not resize the control.
      if (val == null || val is DBNull)
        _text = "";
      else
        _text = val.ToString();
    }

    void IRenderableControl.SetSecondaryBoundValue(object val)
    {
      // Same rule for the supplement: null or DBNull gives an empty string, with no re-measure.
      if (val == null || val is DBNull)
        _supplementText = "";
      else
        _supplementText = val.ToString();
    }

    /// <summary>Gets or sets whether to show or hide the checksum of generated barcode, if applied.</summary>
    [DefaultValue(true)]
    [DescriptionKey("Desc_Barcode_CheckSumEnabled")]
    [Category("Behavior")]
    public bool CheckSumEnabled { get; set; }

    /// <summary> Gets or sets the Barcode style.</summary>
    [DefaultValue(DefaultStyle)]
    [DescriptionKey("Desc_Barcode_Style")]
    [Category("Appearance")]
    [TypeConverterAttribute(typeof(SortedEnumConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public BarCodeStyle Style
    {
      get { return _barcodeStyle; }
      set
      {
        // The new style is stored first because the setters called next read it.
        _barcodeStyle = value;
        if (value == BarCodeStyle.GS1DataMatrix)
          DataMatrix = DataMatrix;
        if (value == BarCodeStyle.GS1QRCode)
          QRCode = QRCode;
        // Reruns the CaptionPosition setter so a Code49 style turns an Above caption into Below.
        CaptionPosition = CaptionPosition;
        UpdateContentSize();
      }
    }

    /// <summary>Gets or sets the direction.</summary>
    [DefaultValue(BarCodeDirection.LeftToRight)]
    [DescriptionKey("Desc_Barcode_Direction")]
    [Category("Appearance")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Obsolete("Superceded by Rotation property")]
    public BarCodeDirection Direction
    {
      // Converts by numeric value between BarCodeDirection and Rotation; both properties share
      // _barcodeRotation.
      get { return (BarCodeDirection)_barcodeRotation; }
      set
      {
        // Writes the same field as Rotation and re-measures in the same way.
        _barcodeRotation = (Rotation)value;
        UpdateContentSize();
      }
    }

    /// <summary>Gets or sets the direction.</summary>
    [TypeConverter(typeof(BarcodeRotationConverter))]
    [DefaultValue(DefaultRotation)]
    [DescriptionKey("Desc_Barcode_Rotation")]
    [Category("Appearance")]
    public Rotation Rotation
    {
      get { return _barcodeRotation; }
      set
      {
        _barcodeRotation = value;
        // Rotation swaps the measured axes, so the size is recomputed.
        UpdateContentSize();
      }
    }

    /// <summary>Gets or sets the Narrow to Wide Bar Width Ratio.</summary>
    [DefaultValue(0.0f)]
    [DescriptionKey("Desc_Barcode_NWRatio")]
    [Category("Appearance")]
    public float NWRatio
    {
      get { return _nwRatio; }
      set
      {
        // 0 stands for the engine default. Example: 2.5 is accepted, while 1.5 or 3.5 throw. The
        // setter does not re-measure.
        if (value != 0.0F && (value < 2.0F || value > 3.0F))
          throw new ArgumentOutOfRangeException(nameof(value), Resources.NWRatioOutOfRange);
        _nwRatio = value;
      }
    }

    /// <summary>Gets or sets the bar width.</summary>
    [DefaultValue(0.0F)]
    [DescriptionKey("Desc_Barcode_BarWidth")]
    [Category("Appearance")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Obsolete("Use NarrowBarWidth instead")]
    public float BarWidth
    {
      get { return _barWidth; }
      set
      {
        // Accepts 0 through 100 inclusive and, like NarrowBarWidth, writes _barWidth without
        // re-measuring.
        if (value < 0 || value > 100)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.BarWidthOutOfRange);
        _barWidth = value;
      }
    }

    /// <summary>Gets or sets the bar width in percentage if more then one bar have identical pattern then this setting doesn't have affect.</summary>
    [DefaultValue(0.0F)]
    [DescriptionKey("Desc_Barcode_BarWidth")]
    [Category("Appearance")]
    public float NarrowBarWidth
    {
      get { return _barWidth; }
      set
      {
        // Same range and field as BarWidth; the value is later scaled by STANDARD_BARWIDTH in
        // GetBarEngine.
        if (value < 0 || value > 100)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.BarWidthOutOfRange);
        _barWidth = value;
      }
    }

    /// <summary>Gets or sets the Height of the Barcode control will auto set the size if the size == 0.</summary>
    [DefaultValue(0.0F)]
    [DescriptionKey("Desc_Barcode_BarHeight")]
    [Category("Appearance")]
    public float BarHeight
    {
      get { return _barHeight; }
      set
      {
        // Negative heights throw; 0 is valid and means fill the available height.
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.BarHeightOutOfRange);
        _barHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets value of human readable caption 
    /// position alignment.
    /// </summary>
    [DefaultValue(DefaultAlignment)]
    [DescriptionKey("Desc_Barcode_Alignment")]
    [Category("Appearance")]
    public StringAlignment Alignment { get; set; }

    /// <summary> Gets or sets the font of the barcode caption.</summary>
    [Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
    [DefaultValue("Courier New, 8.0")]
    [DescriptionKey("Desc_Barcode_Font")]
    [Category("Appearance")]
    [Browsable(true)]
    public Font Font
    {
      get { return _font; }
      set
      {
        // Null is rejected, and so are World, Display and Document units, which throw
        // NotSupportedException.
        if (value == null)
          throw new ArgumentNullException(nameof(value));

        if (value.Unit == GraphicsUnit.World ||
            value.Unit == GraphicsUnit.Display ||
            value.Unit == GraphicsUnit.Document)
          throw new NotSupportedException(string.Format(Resources.CSSException_InvalidFontUnits, value.Unit));
        // Changing and Changed events bracket the assignment. Clearing the line-height cache makes
        // the next CalculateFontHeight measure the new font. No re-measure of the control happens
        // here.
        RaiseOnComponentChanging();
        _font = value;
        _cachedLineHeight = 0;
        RaiseOnComponentChanged();
      }
    }

    /// <summary>
    /// Gets or sets the bar additional space from top.
    /// </summary>
    [DescriptionKey("Desc_Barcode_QuietZoneTop")]
    [Category("Appearance")]
    [Browsable(false)]
    public float QuietZoneTop
    {
      get { return _quietZoneTop; }
      set
      {
        // Negative values throw. None of the four quiet-zone setters re-measures the control.
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.QuietZoneTopOutOfRange);
        _quietZoneTop = value;
      }
    }

    /// <summary>
    /// Gets or sets the bar additional space from bottom.
    /// </summary>
    [DescriptionKey("Desc_Barcode_QuietZoneBottom")]
    [Category("Appearance")]
    [Browsable(false)]
    public float QuietZoneBottom
    {
      get { return _quietZoneBottom; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.QuietZoneBottomOutOfRange);
        _quietZoneBottom = value;
      }
    }

    /// <summary>
    /// Gets or sets the bar additional space from left.
    /// </summary>
    [DescriptionKey("Desc_Barcode_QuietZoneLeft")]
    [Category("Appearance")]
    [Browsable(false)]
    public float QuietZoneLeft
    {
      get { return _quietZoneLeft; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.QuietZoneLeftOutOfRange);
        _quietZoneLeft = value;
      }
    }

    /// <summary>
    /// Gets or sets the bar additional space from right.
    /// </summary>
    [DescriptionKey("Desc_Barcode_QuietZoneRight")]
    [Category("Appearance")]
    [Browsable(false)]
    public float QuietZoneRight
    {
      get { return _quietZoneRight; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.QuietZoneRightOutOfRange);
        _quietZoneRight = value;
      }
    }

    /// <summary>
    /// Gets or sets the supplement barcode <see cref="Barcode.BarHeight"/>.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(0.0F)]
    [Browsable(false)]
    public float SupplementBarHeight
    {
      get { return _supplementBarHeight; }
      set
      {
        // Negative values throw with the same message as BarHeight.
        if (value < 0)
          throw new ArgumentOutOfRangeException(nameof(value), Resources.BarHeightOutOfRange);
        _supplementBarHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets value of human readable caption 
    /// position relative to primary barcode.
    /// </summary>
    [DefaultValue(DefaultSupplementCaptionPosition)]
    [Category("Appearance")]
    [Browsable(false)]
    public BarCodeCaptionPosition SupplementCaptionPosition
    {
      get { return _supplementCaptionPos; }
      set
      {
        // The supplement caption position changes the measured layout, so the symbol is measured
        // again.
        _supplementCaptionPos = value;
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets or sets supplement barcode data.
    /// </summary>
    [Category("Data")]
    [Localizable(true)]
    [DefaultValue("")]
    [Browsable(false)]
    public string SupplementText
    {
      get { return _supplementText; }
      set
      {
        // New supplement data can switch between EAN-2 and EAN-5 and change the split, hence the
        // re-measure.
        _supplementText = value;
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets or sets supplement barcode data bound column.
    /// </summary>
    [DefaultValue(null)]
    [TypeConverter(typeof(ReportFieldNameConverter))]
    [Category("Data")]
    [Browsable(false)]
    public string SupplementDataField
    {
      get { return _supplementDataField; }
      set
      {
        // Field binding only stores the name; data arrives later through SetSecondaryBoundValue.
        _supplementDataField = value;
        UpdateContentSize();
      }
    }

    /// <summary>
    /// Gets or sets the size of space between barcodes.
    /// </summary>
    /// <remarks>
    /// Measured in inches and defaults to zero (0.0).<br />
    /// Has effect only when supplementation barcode was specified.
    /// </remarks>
    [DefaultValue(0.0F)]
    [Category("Layout")]
    [Browsable(false)]
    public float SupplementSpacing
    {
      get { return _supplementSpacing; }
      set
      {
        // Negative spacing is clamped to 0 instead of throwing.
        if (value < 0)
          value = 0.0F;
        _supplementSpacing = value;
      }
    }

    /// <summary>
    /// Gets or sets <see cref="Code49Options"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Code49Options Code49
    {
      // Object form, hidden from designer serialization; the string form below is what the
      // designer writes.
      get => _code49Options;
      set => _code49Options = value;
    }

    /// <summary>
    /// Gets or sets <see cref="Code49Options"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string Code49Options
    {
      get => _code49Options.ToString();
      // Parsing builds a new options object, discarding the previous instance and any references
      // to it.
      set => _code49Options = new Code49Options(value);
    }

    private bool ShouldSerializeCode49()
    {
      // Follows the component-model ShouldSerialize/Reset pair: Code49 options count as changed
      // when a group number is set or grouping is on.
      return Code49.Group != 0 || Code49.Grouping;
    }

    private void ResetCode49()
    {
      Code49 = new Code49Options();
    }
    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.QRCodeOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public QRCodeOptions QRCode
    {
      get => _qrOptions;
      set
      {
        if (_barcodeStyle == BarCodeStyle.GS1QRCode)
        {
          // Only for GS1QRCode: if connection is on or the model is not Model2, the passed object
          // is changed in place to Model2 without connection. It keeps the previous Version, or -1
          // when there were no previous options.
          if (value.Connection || value.Model != QRCodeModel.Model2)
          {
            value.Model = QRCodeModel.Model2;
            value.Connection = false;
            value.Version = _qrOptions?.Version ?? -1;
          }

          // GS1QRCode always gets connection number 0, even when nothing else needed coercing.
          value.ConnectionNumber = 0;
        }

        _qrOptions = value;
      }
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.QRCodeOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string QRCodeOptions
    {
      get => _qrOptions.ToString();
      // Parsing bypasses the QRCode setter, so GS1 coercion does not happen on this path.
      set => _qrOptions = new QRCodeOptions(value);
    }

    private bool ShouldSerializeQRCode()
    {
      // Any field that differs from its default marks the QR options for serialization.
      return QRCode.Connection ||
             QRCode.ConnectionNumber != 0 ||
             QRCode.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage ||
             QRCode.ErrorLevel != QRCodeErrorLevel.L ||
             QRCode.Mask != QRCodeMask.Auto ||
             QRCode.Model != QRCodeModel.Model2 ||
             QRCode.Version != -1;
    }

    private void ResetQRCode()
    {
      QRCode = new QRCodeOptions();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MicroQRCodeOptions MicroQRCode
    {
      get => _microQrOptions;
      set => _microQrOptions = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string MicroQRCodeOptions
    {
      get => _microQrOptions.ToString();
      set => _microQrOptions = new MicroQRCodeOptions(value);
    }

    private bool ShouldSerializeMicroQRCode()
    {
      // Micro QR options are serialized when encoding, error level, mask or version differ from
      // their defaults.
      return MicroQRCode.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage ||
             MicroQRCode.ErrorLevel != MicroQRCodeErrorLevel.L ||
             MicroQRCode.Mask != QRCodeMask.Auto ||
             MicroQRCode.Version != QRCodeVersions.AutoDetect;
    }

    private void ResetMicroQRCode()
    {
      MicroQRCode = new MicroQRCodeOptions();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.PDF417Options"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PDF417Options PDF417
    {
      get => _pdf417Options;
      set => _pdf417Options = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.PDF417Options"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string PDF417Options
    {
      get => _pdf417Options.ToString();
      set => _pdf417Options = new PDF417Options(value);
    }

    private bool ShouldSerializePDF417()
    {
      // PDF417 uses -1 as the automatic value for column, row and error level.
      return PDF417.Column != -1 ||
             PDF417.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage ||
             PDF417.ErrorLevel != -1 ||
             PDF417.Row != -1 ||
             PDF417.Type != PDF417Type.Default;
    }

    private void ResetPDF417()
    {
      PDF417 = new PDF417Options();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MicroPDF417Options"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MicroPDF417Options MicroPDF417
    {
      get => _microPDF417Options;
      set => _microPDF417Options = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MicroPDF417Options"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string MicroPDF417Options
    {
      get => _microPDF417Options.ToString();
      set => _microPDF417Options = new MicroPDF417Options(value);
    }

    private bool ShouldSerializeMicroPDF417()
    {
      // Serialized when any MicroPDF417 setting differs from its default.
      return MicroPDF417.CompactionMode != MicroPDF417SymbolCompactionMode.None ||
             MicroPDF417.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage ||
             MicroPDF417.FileID != 0 ||
             MicroPDF417.SegmentCount != 0 ||
             MicroPDF417.SegmentIndex != 0 ||
             MicroPDF417.Version != MicroPDF417SymbolVersions.AutoDetect;

    }

    private void ResetMicroPDF417()
    {
      MicroPDF417 = new MicroPDF417Options();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.GS1CompositeOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public GS1CompositeOptions GS1Composite
    {
      get => _gs1CompositeOptions;
      set => _gs1CompositeOptions = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.GS1CompositeOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string GS1CompositeOptions
    {
      get => _gs1CompositeOptions.ToString();
      set => _gs1CompositeOptions = new GS1CompositeOptions(value);
    }

    private bool ShouldSerializeGS1Composite()
    {
      // A composite needs either a type or a value before it is serialized.
      return GS1Composite.Type != GS1CompositeType.None || !string.IsNullOrEmpty(GS1Composite.Value);
    }

    private void ResetGS1Composite()
    {
      GS1Composite = new GS1CompositeOptions();
    }
    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.Code128Options"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Code128Options Code128
    {
      get => _code128Options;
      set => _code128Options = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.Code128Options"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string Code128Options
    {
      get => _code128Options.ToString();
      set => _code128Options = new Code128Options(value);
    }

    private bool ShouldSerializeCode128()
    {
      // Code128 options are serialized when any of their three numeric settings is non-zero.
      return Code128.BarAdjust != 0 ||
        Code128.Dpi != 0 ||
        Code128.ModuleSize != 0;
    }

    private void ResetCode128()
    {
      Code128 = new Code128Options();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RssExpandedStackedOptions RssExpandedStacked
    {
      get => _rssExpandedStackedOptions;
      set => _rssExpandedStackedOptions = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.RssExpandedStackedOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string RssExpandedStackedOptions
    {
      get => _rssExpandedStackedOptions.ToString();
      set => _rssExpandedStackedOptions = new RssExpandedStackedOptions(value);
    }

    private bool ShouldSerializeRssExpandedStacked()
    {
      // Two rows is the default, so any other count is serialized.
      return RssExpandedStacked.RowCount != 2;
    }

    private void ResetRssExpandedStacked()
    {
      RssExpandedStacked = new RssExpandedStackedOptions();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.DataMatrixOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DataMatrixOptions DataMatrix
    {
      get => _dataMatrixOptions;
      set
      {
        if (_barcodeStyle == BarCodeStyle.GS1DataMatrix)
        {
          // GS1DataMatrix requires ECC200. When another mode was set, symbol size and encoding
          // mode are also reset to Auto and ASCII, so no setting meant for the old mode remains.
          if (value.EccMode != DataMatrixEccMode.Ecc200)
          {
            value.EccMode = DataMatrixEccMode.Ecc200;
            value.Ecc200SymbolSize = DataMatrixEcc200SymbolSize.Auto;
            value.Ecc200EncodingMode = DataMatrixEcc200EncodingMode.ASCII;
          }
        }

        _dataMatrixOptions = value;
      }
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.DataMatrixOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string DataMatrixOptions
    {
      get => _dataMatrixOptions.ToString();
      // Parsing bypasses the DataMatrix setter, so the GS1 coercion runs only when Style or
      // DataMatrix is assigned.
      set => _dataMatrixOptions = new DataMatrixOptions(value);
    }

    private bool ShouldSerializeDataMatrix()
    {
      // The DataMatrix defaults checked here are Auto sizes and mode, ECC200, the default code
      // page and no structured append.
      return DataMatrix.Ecc000_140SymbolSize != DataMatrixEcc000_140SymbolSize.Auto ||
             DataMatrix.Ecc200EncodingMode != DataMatrixEcc200EncodingMode.Auto ||
             DataMatrix.Ecc200SymbolSize != DataMatrixEcc200SymbolSize.Auto ||
             DataMatrix.EccMode != DataMatrixEccMode.Ecc200 ||
             DataMatrix.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage ||
             DataMatrix.FileIdentifier != 0 ||
             DataMatrix.StructureNumber != 0 ||
             DataMatrix.StructuredAppend;

    }

    private void ResetDataMatrix()
    {
      DataMatrix = new DataMatrixOptions();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MaxiCodeOptions MaxiCode
    {
      get => _maxiCodeOptions;
      set => _maxiCodeOptions = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.MaxiCodeOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string MaxiCodeOptions
    {
      get => _maxiCodeOptions.ToString();
      set => _maxiCodeOptions = new MaxiCodeOptions(value);
    }

    private bool ShouldSerializeMaxiCode()
    {
      // Mode4 is the default MaxiCode mode.
      return MaxiCode.Mode != MaxiCodeMode.Mode4;
    }

    private void ResetMaxiCode()
    {
      MaxiCode = new MaxiCodeOptions();
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.AztecOptions"/> of a barcode.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AztecOptions Aztec
    {
      get => _aztecOptions;
      set => _aztecOptions = value;
    }

    /// <summary>
    /// Gets or sets <see cref="GrapeCity.ActiveReports.BarCodes.AztecOptions"/> of a barcode as string.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string AztecOptions
    {
      get => _aztecOptions.ToString();
      set => _aztecOptions = new AztecOptions(value);
    }

    private bool ShouldSerializeAztec()
    {
      // 33 is the default Aztec error correction; 0 layers means automatic.
      return Aztec.ErrorCorrection != 33 ||
             Aztec.Layers != 0 ||
             Aztec.EncodingCodePage != BarCodeOptionsBase.DEFAULT_ENCODING.CodePage;
    }

    private void ResetAztec()
    {
      Aztec = new AztecOptions();
    }

    /// <summary>
    /// Splits the twips bounds along the bar axis between main and supplement, in proportion to
    /// their data lengths, after removing the spacing. Example: a 2160-twip width, 0.1 in spacing
    /// (144 twips), 12 and 5 characters give capacity 2016, a main width of about 1423 and a
    /// supplement width of about 593.
    /// </summary>
    internal void SplitBarcodesBounds(string barcodeData, string supplementBarcodeData, RectangleF barcodeBounds,
      out RectangleF mainBounds, out RectangleF supplementBounds)
    {
      mainBounds = barcodeBounds;
      supplementBounds = barcodeBounds;

      var spacing = SupplementSpacing*TwipsPerInch;
      var supplementMaxHeight = SupplementBarHeight*TwipsPerInch;

      // Length available along the bars; if the spacing alone exceeds it, both areas come back
      // empty.
      var capacity = (IsVertical ? barcodeBounds.Height : barcodeBounds.Width) - spacing;
      if (capacity < 0)
      {
        mainBounds = RectangleF.Empty;
        supplementBounds = RectangleF.Empty;
        return;
      }

      // The caller only splits when the supplement text is non-empty, so the denominator is at
      // least 1.
      var r = (float)barcodeData.Length / (barcodeData.Length + supplementBarcodeData.Length);
      var first = capacity*r;
      var second = capacity - first;

      if (IsVertical)
      {
        mainBounds.Height = first;
        supplementBounds.Height = second;
        if (supplementMaxHeight != 0)
          supplementBounds.Width = Math.Min(supplementBounds.Width, supplementMaxHeight);

        // At 90 degrees the supplement follows the main symbol downwards. At 270 it comes first
        // and is pushed to the far edge of the main symbol's width.
        if (_barcodeRotation == Rotation.Rotate90Degrees)
          supplementBounds.Y = mainBounds.Bottom + spacing;
        else
        {
          mainBounds.Y = supplementBounds.Bottom + spacing;
          supplementBounds.X += mainBounds.Width - supplementBounds.Width;
        }
      }
      else
      {
        mainBounds.Width = first;
        supplementBounds.Width = second;
        if (supplementMaxHeight != 0)
          supplementBounds.Height = Math.Min(supplementBounds.Height, supplementMaxHeight);

        // Unrotated, the supplement sits to the right and is aligned to the bottom. Otherwise (180
        // degrees) it sits to the left and the main symbol follows it.
        if (_barcodeRotation == Rotation.None)
        {
          supplementBounds.X = mainBounds.Right + spacing;
          supplementBounds.Y += mainBounds.Height - supplementBounds.Height;
        }
        else
          mainBounds.X = supplementBounds.Right + spacing;
      }
    }

	protected override ControlType ControlType => ControlType.Barcode;

	/// <summary>
	/// Uses the background rectangle shifted by the page offset; startPos and endPos play no part.
	/// </summary>
	protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
    {
      var devBgRect = GetBgBounds();
      devBgRect.Offset(pageOffset);

      return devBgRect;
    }

    void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
    {
      var devBgRect = GetBgBounds();
      devBgRect.Offset(pageOffset);
      // Only a visible colour is painted, so Transparent and Empty leave the page untouched.
      if(BackColor != Color.Transparent && BackColor != Color.Empty)
      {
        page.BackColor = BackColor;
        page.FillRect(devBgRect);
      }

      var barcodeBounds = GetBarcodeBounds();
      barcodeBounds.Offset(pageOffset);

      var textToRender = TextToRender;
      // With nothing to encode, only the background is drawn.
      if (string.IsNullOrEmpty(textToRender))
        return;
      try
      {
        // With a caption, drawing is clipped to the barcode bounds so caption text cannot spill
        // into the quiet zones. The finally block restores the clip under the same condition.
        if (_captionPos != BarCodeCaptionPosition.None)
        {
          page.SaveClip();
          page.IntersectClip(barcodeBounds);
        }
        // Inches to twips for BarEngine; an X of 0.5 in becomes 720.
        var twipsBounds = new RectangleF(barcodeBounds.X * TwipsPerInch, barcodeBounds.Y * TwipsPerInch,
          barcodeBounds.Width * TwipsPerInch, barcodeBounds.Height * TwipsPerInch);
        RenderImpl(
          twipsBounds,
          dcBounds =>
          {
            // MaxiCode in ReportServer compatibility mode is drawn through a bitmap device. Every
            // other case draws straight to the page, and both devices get the same alignment,
            // font, colour and rotation.
            if (CompatibilityMode == CompatibilityMode.ReportServer && Style == BarCodeStyle.MaxiCode)
              return new BitmapDrawingDevice(TextLayout, page, ToTextAlign(Alignment), Font, ForeColor, _barcodeRotation, dcBounds);
            return new PageDrawingDevice(TextLayout, page, ToTextAlign(Alignment), Font, ForeColor, _barcodeRotation, dcBounds);
          },
          () => 
            RenderError(
              page, 
              Resources.ErrBarcodeFit, 
              Color.White, Color.Black, 
              devBgRect));
      }
      catch (Exception ex)
      {
        // Any exception from encoding or drawing becomes an error text, black on white over the
        // whole background. The fit error from RenderBarEngine instead uses white on black.
        var msg = GetErrorMessage(ex);
        RenderError(page, msg, Color.Black, Color.White, devBgRect);
      }
      finally
      {
        if (_captionPos != BarCodeCaptionPosition.None)
          page.RestoreClip();
      }

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static string GetErrorMessage(Exception innerExp)
    {
      // Exceptions that are not BarCodeException get the generic invalid-data message.
      var ex = innerExp as BarCodeException;
      return ex == null ? Resources.BarCodeErrorInvalidData : GetBarCodeExceptionMessage(ex);
    }

    private static string GetBarCodeExceptionMessage(BarCodeException barCodeException)
    {
      // Codes without a localized text fall back to the generic message. Formatting arguments
      // stored in the exception's Data are applied to the localized pattern.
      var msg = GetLocalizedError(barCodeException.ErrorCode);
      if (string.IsNullOrEmpty(msg))
        return Resources.BarCodeErrorInvalidData;
      if (barCodeException.Data.Contains("MessageFormattingArguments"))
        msg = string.Format(msg, (object[])barCodeException.Data["MessageFormattingArguments"]);
      return msg;
    }

    /// <summary>
    /// Maps each known error code to its resource string and returns null for any other, which
    /// sends the caller to the generic message.
    /// </summary>
    private static string GetLocalizedError(BarCodeException.ErrorCodes code)
    {
      string s;
      switch (code)
      {
        case BarCodeException.ErrorCodes.AztecErrorCorrection:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_AztecErrorCorrection;
          break;
        case BarCodeException.ErrorCodes.AztecLayers:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_AztecLayers;
          break;
        case BarCodeException.ErrorCodes.BadValue:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_BadValue;
          break;
        case BarCodeException.ErrorCodes.Code49GroupNo:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_Code49GroupNo;
          break;
        case BarCodeException.ErrorCodes.Code128Selector:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_Code128Selector;
          break;
        case BarCodeException.ErrorCodes.DataMatrixFileIdentifier:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_DataMatrixFileIdentifier;
          break;
        case BarCodeException.ErrorCodes.DataMatrixStructureNumber:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_DataMatrixStructureNumber;
          break;
        case BarCodeException.ErrorCodes.HaveNoValue:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_HaveNoValue;
          break;
        case BarCodeException.ErrorCodes.IncorrectValueLength:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_IncorrectValueLength;
          break;
        case BarCodeException.ErrorCodes.MicroPDF417SegmentCount:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_MicroPDF417SegmentCount;
          break;
        case BarCodeException.ErrorCodes.MicroPDF417SegmentIndex:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_MicroPDF417SegmentIndex;
          break;
        case BarCodeException.ErrorCodes.MicroPDF417SegmentIndexCount:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_MicroPDF417SegmentIndexCount;
          break;
        case BarCodeException.ErrorCodes.MicroPDF417FileID:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_MicroPDF417FileID;
          break;
        case BarCodeException.ErrorCodes.MicroPDF417CompactionMode:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_MicroPDF417CompactionMode;
          break;
        case BarCodeException.ErrorCodes.NoEncoding:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_NoEncoding;
          break;
        case BarCodeException.ErrorCodes.NoMoreConnectionThanTheMaximum:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_NoMoreConnection;
          break;
        case BarCodeException.ErrorCodes.NoMoreGroup:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_NoMoreGroup;
          break;
        case BarCodeException.ErrorCodes.OverConnection:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_OverConnection;
          break;
        case BarCodeException.ErrorCodes.ParameterError:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_ParameterError;
          break;
        case BarCodeException.ErrorCodes.PDF417Col:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_PDF417Col;
          break;
        case BarCodeException.ErrorCodes.PDF417Row:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_PDF417Row;
          break;
        case BarCodeException.ErrorCodes.PDF417ErrorLevel:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_PDF417ErrorLevel;
          break;
        case BarCodeException.ErrorCodes.QRCodeConnectionNo:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_QRCodeConnectionNo;
          break;
        case BarCodeException.ErrorCodes.QRCodeModel1Version:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_QRCodeModel1Version;
          break;
        case BarCodeException.ErrorCodes.QRCodeModel2Version:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_QRCodeModel2Version;
          break;
        case BarCodeException.ErrorCodes.RSSExpandedStackedCount:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_RSSExpandedStackedCount;
          break;
        case BarCodeException.ErrorCodes.TooBigValue:
          s = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.Error_TooBigValue;
          break;
        default:
          s = null;
          break;
      }
      return s;
    }

    private void RenderError(DrawCanvas page, string message, Color foreColor, Color backColor, RectangleF devBgRect)
    {
      // The canvas keeps text state from earlier drawing, such as angle, vertical text and
      // spacing. It is reset so the message prints as plain wrapped, top-left text.
      page.CharacterSpacing = 0.0F;
      page.LineSpacing = 0.0F;
      page.TextAngle = 0;
      page.TextRenderHint = GrapeCity.ActiveReports.Document.Section.TextRenderHint.SystemDefault;
      page.VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment.Top;
      page.VerticalText = false;
      page.RightToLeft = false;
      page.WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
      page.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
      
      // The error fully covers the background rectangle before the message is drawn with the
      // caption font.
      page.BackColor = backColor;
      page.FillRect(devBgRect);

      page.Font = Font;
      page.ForeColor = foreColor;
      page.DrawText(message, devBgRect);
    }

    private bool IsCompositeBarcode()
    {
      // A composite needs both a type and a value; without either, the symbol is drawn as a plain
      // barcode.
      if (_gs1CompositeOptions.Type == GS1CompositeType.None || string.IsNullOrEmpty(_gs1CompositeOptions.Value))
        return false;

      // Only RSS14Stacked and RSSLimited are treated as composites here.
      return _barcodeStyle == BarCodeStyle.RSS14Stacked || _barcodeStyle == BarCodeStyle.RSSLimited;
    }

    /// <summary>
    /// Column count passed to the dependent engine for the composite component. Styles not listed
    /// get 0.
    /// </summary>
    private int GetCompositeColumn()
    {
      switch (_barcodeStyle)
      {
        case BarCodeStyle.RSS14Stacked:
        case BarCodeStyle.RSS14StackedOmnidirectional:
          return 2;
        case BarCodeStyle.RSSLimited:
          return 3;
        case BarCodeStyle.RSS14:
        case BarCodeStyle.RSS14Truncated:
        case BarCodeStyle.RSSExpanded:
        case BarCodeStyle.RSSExpandedStacked:
          return 4;
        default:
          return 0;
      }
    }

    private BarEngine GetBarEngineDependent()
    {
      // Created once and reused. Only CCA and CCB set the style, so any other type leaves the
      // style from the previous call.
      var barEngineDependent = _barEngineDependent ?? (_barEngineDependent = new BarEngine(ForceEan13BarcodeChecksumCaption));
      switch (_gs1CompositeOptions.Type)
      {
        case GS1CompositeType.CCA:
          barEngineDependent.Style = BarEngine.BarStyle.CompositeCCA;
          break;
        case GS1CompositeType.CCB:
          barEngineDependent.Style = BarEngine.BarStyle.CompositeCCB;
          break;
      }

      barEngineDependent.GS1CompositeColumn = GetCompositeColumn();

      barEngineDependent.IsAutoModuleSize = false;
      // Fixed module size of 200; RenderImpl replaces it with the size computed for the actual
      // bounds.
      barEngineDependent.FixedModuleSize = 200d;
      return barEngineDependent;
    }

    /// <summary>
    /// Draws into bounds given in twips. createDevice builds a device for a sub-rectangle, and
    /// renderError is called when a regular barcode does not fit.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void RenderImpl(RectangleF bounds, Func<RectangleF, IDrawingDevice> createDevice, Action renderError)
    {
      if (IsCompositeBarcode())
      {
        var barEngineDependent = GetBarEngineDependent();
        var barEngine = GetBarEngine();
        var barEngines = new[] { barEngineDependent, barEngine };

        var barcodes = new[] { _gs1CompositeOptions.Value, TextToRender };

        // Rotated first so the composite layout is computed in the symbol's own orientation.
        bounds = Rotate(bounds);
        var captionHeight = CalculateFontHeight()*TwipsPerInch;
        RectangleF[] areas;
        double moduleSizeMillimeters;

        // Lays out both components with no caption and returns their areas, [0] for the dependent
        // component and [1] for the main symbol, plus one module size shared by both.
        BarEngine.CalculateCompositeBarcodeSize(
            bounds, 
            BarCodeCaptionPosition.None,
            captionHeight, 
            _barcodeRotation, 
            barEngines, 
            barcodes,
            false, 
            out areas,
            out moduleSizeMillimeters);

        // Both engines use the same module size so the stacked component and the main symbol have
        // matching module widths.
        barEngineDependent.FixedModuleSize = moduleSizeMillimeters;
        barEngine.FixedModuleSize = moduleSizeMillimeters;

        switch (CaptionPosition)
        {
          case BarCodeCaptionPosition.Above:
            // With the caption above, the dependent engine prints the main data's caption label,
            // taken from the main engine with the same alignment, and the main engine prints none.
            barEngineDependent.CaptionPos = BarCodeCaptionPosition.Above;
            barEngineDependent.CaptionAlign = barEngine.CaptionAlign;
            barEngineDependent.CompositeCaptionLabel = barEngine.GetCaption(TextToRender);
            barEngine.CaptionPos = BarCodeCaptionPosition.None;
            break;
          case BarCodeCaptionPosition.Below:
            barEngineDependent.CaptionPos = BarCodeCaptionPosition.None;
            barEngine.CaptionPos = BarCodeCaptionPosition.Below;
            break;
          default:
            barEngineDependent.CaptionPos = BarCodeCaptionPosition.None;
            barEngine.CaptionPos = BarCodeCaptionPosition.None;
            break;
        }

        var mainBounds = areas[1];
        var dependentBounds = areas[0];

        // Main symbol first, then the composite component, each in its own area and with its own
        // device.
        RenderBarEngine(barEngine, mainBounds, TextToRender, createDevice, renderError);
        RenderBarEngine(barEngineDependent, dependentBounds, _gs1CompositeOptions.Value, createDevice, renderError);
      }
      else
      {
        var barEngine = GetBarEngine();
        // Plain barcode: one engine fills the whole bounds.
        RenderBarEngine(barEngine, bounds, TextToRender, createDevice, renderError);
      }
    }

    private void RenderBarEngine(BarEngine barEngine, RectangleF bounds, string barcodeData,
      Func<RectangleF, IDrawingDevice> createDevice, Action renderError)
    {
      // Supplements are drawn only for UPC-A, UPC-E, EAN-13, EAN-8 and ISSN, and only with
      // non-empty supplement text.
      var renderSupplement = AllowsSupplementBarcode(Style) && !string.IsNullOrEmpty(SupplementText);

      RectangleF primaryBounds;
      var tooSmall = false;
      if (renderSupplement)
      {
        SplitBarcodesBounds(TextToRender, SupplementText, bounds, out primaryBounds, out var supplementBounds);
        barEngine.CaptionPos = SupplementCaptionPosition;
        // Two characters select EAN-2, any other length EAN-5. The engine's style and caption
        // position are swapped for this draw and restored after it.
        barEngine.Style = SupplementText.Length == 2 ? BarStyle.EAN2 : BarStyle.EAN5;
        // The device is built from the unrotated area; the engine then gets the rotated rectangle.
        using var secondaryDevice = createDevice(supplementBounds);
        supplementBounds = Rotate(supplementBounds);
        // When the main caption is below and the supplement's is not, the supplement loses the
        // height of one measured main caption line.
        if (CaptionPosition == BarCodeCaptionPosition.Below &&
            SupplementCaptionPosition != BarCodeCaptionPosition.Below &&
            !string.IsNullOrEmpty(TextToRender))
        {
          var primarySize = secondaryDevice.MeasureString(TextToRender);
          supplementBounds.Height -= primarySize.Height;
        }

        // The too-small check applies only to regular barcodes; 2D symbologies are always drawn.
        tooSmall = BarEngine.IsRegularBarcode(_barcodeStyle) &&
                   IsAreaTooSmall(secondaryDevice, barEngine, SupplementText, supplementBounds);

        if (!tooSmall)
          barEngine.DrawEx(secondaryDevice, supplementBounds, SupplementText);

        // Restores the main symbol's settings before drawing it with the same engine.
        barEngine.CaptionPos = CaptionPosition;
        barEngine.Style = _barcodeStyle;

      }
      else
      {
        primaryBounds = bounds;
      }

      using var dc = createDevice(primaryBounds);
      primaryBounds = Rotate(primaryBounds);

      // The check short-circuits, so if the supplement did not fit, the main symbol is skipped too
      // and a single error is shown.
      tooSmall = tooSmall ||
                 BarEngine.IsRegularBarcode(_barcodeStyle) &&
                 IsAreaTooSmall(dc, barEngine, TextToRender, primaryBounds);

      if (!tooSmall)
        barEngine.DrawEx(dc, primaryBounds, barcodeData);

      if (tooSmall)
        renderError();
    }

    /// <summary>
    /// Near maps to Left, Far to Right, and everything else to Center, for the drawing device.
    /// </summary>
    private static GrapeCity.ActiveReports.Document.Section.TextAlignment ToTextAlign(StringAlignment align)
    {
      switch (align)
      {
        case StringAlignment.Near:
          return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
        case StringAlignment.Far:
          return GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
        default:
          return GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
      }
    }

    /// <summary>
    /// Same mapping into the caption alignment type BarEngine uses.
    /// </summary>
    private static GrapeCity.ActiveReports.Drawing.TextAlignment ToCaptionTextAlign(StringAlignment align)
    {
      switch (align)
      {
        case StringAlignment.Near:
          return GrapeCity.ActiveReports.Drawing.TextAlignment.Left;
        case StringAlignment.Far:
          return GrapeCity.ActiveReports.Drawing.TextAlignment.Right;
        default:
          return GrapeCity.ActiveReports.Drawing.TextAlignment.Center;
      }
    }

    /// <summary>
    /// For vertical rotation, swaps width and height about the same centre. Example: (0, 0, 200,
    /// 100) gives delta 50 and (50, -50, 100, 200), and the centre stays at (100, 50).
    /// </summary>
    private RectangleF Rotate(RectangleF bounds)
    {
      if (IsVertical)
      {
        var delta = (bounds.Width - bounds.Height)/2;
        return new RectangleF(bounds.X + delta, bounds.Y - delta, bounds.Height, bounds.Width);
      }
      return bounds;
    }

    /// <summary>
    /// Control rectangle minus the quiet zones. The bar band is centred across the bars when
    /// BarHeight is smaller. Example: horizontal, size 1.5 by 0.5, no quiet zones, BarHeight 0.3
    /// gives Y offset 0.1 and height 0.3.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF GetBarcodeBounds()
    {
      if (IsVertical)
      {
        // Vertical: the bar height runs along X, and which quiet zone leads depends on whether the
        // rotation is 90 or 270 degrees.
        var rectWidth = Size.Width - (_quietZoneBottom + _quietZoneTop);
        var barcodeWidth = _barHeight == 0.0F ? rectWidth : Math.Min(_barHeight, rectWidth);
        return new RectangleF(
          Location.X + (_barcodeRotation == Rotation.Rotate90Degrees ? _quietZoneBottom : _quietZoneTop) +
          (rectWidth - barcodeWidth)/2,
          Location.Y +
          (_barcodeRotation == Rotation.Rotate90Degrees ? _quietZoneLeft : _quietZoneRight),
          barcodeWidth,
          Size.Height - (_quietZoneLeft + _quietZoneRight));
      }

      // Horizontal: at 180 degrees the right and bottom quiet zones lead instead of left and top.
      var rectHeight = Size.Height - (_quietZoneBottom + _quietZoneTop);
      var barcodeHeight = _barHeight == 0.0F ? rectHeight : Math.Min(_barHeight, rectHeight);
      return new RectangleF(
        Location.X +
        (_barcodeRotation == Rotation.None ? _quietZoneLeft : _quietZoneRight),
        Location.Y +
        (_barcodeRotation == Rotation.None ? _quietZoneTop : _quietZoneBottom) +
        (rectHeight - barcodeHeight)/2,
        Size.Width - (_quietZoneLeft + _quietZoneRight),
        barcodeHeight);
    }

    /// <summary>
    /// In both branches the centring term is zero, so the result is the control's own location and
    /// size.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF GetBgBounds()
    {
      if (IsVertical)
      {
        var height = Size.Width;
        return new RectangleF(
          Location.X + (Size.Width - height)/2,
          Location.Y,
          height,
          Size.Height);
      }

      var width = Size.Height;
      return new RectangleF(
        Location.X,
        Location.Y + (Size.Height - width)/2,
        Size.Width,
        width);
    }

    private void UpdateContentSize()
    {
      // Plain re-measure with no caption space added.
      UpdateContentSize(SizeF.Empty);
    }

    private void UpdateContentSize(SizeF captionSize)
    {
      // Does nothing while AutoSize is off.
      if (!AutoSize)
        return;

      // Prevent updating content while report is initializing (because of possible charset mismatch it may cause exceptions).
      var report = m_theReport as SectionReport;
      // A control not attached to a SectionReport is not resized either.
      if (report == null || report.Initializing)
        return;

      _sizeChangingLatch.ExecuteIfOpen(() =>
      {
        // New size is the measured symbol plus the caption change from CaptionPosition, which is
        // empty for every other caller.
        var detectedSize = GetAdjustedBarcodeSize(Size);
        Size = new SizeF(detectedSize.Width + captionSize.Width, detectedSize.Height + captionSize.Height);
      });
    }

    /// <summary>
    /// Returns the size, in inches, that fits the current data. Measuring failures and empty
    /// results keep originalSize.
    /// </summary>
    private SizeF GetAdjustedBarcodeSize(SizeF originalSize)
    {
      try
      {
        var sideSpace = _quietZoneLeft + _quietZoneRight;
        var vertSpace = _quietZoneTop + _quietZoneBottom;

        // Example: a 1.5 by 0.5 control with 0.1 in left and right zones, unrotated, gives a bar
        // area of 1.3 by 0.5 in, which is 1872 by 720 twips.
        var barSize = PlatformInfo.Scale(GetRotatedSize(originalSize.Width - sideSpace, originalSize.Height - vertSpace), TwipsPerInch);

        SizeF measuredSize;
        if (IsCompositeBarcode())
        {
          var barEngineDependent = GetBarEngineDependent();
          var barEngine = GetBarEngine();
          var barEngines = new[] { barEngineDependent, barEngine };

          var barcodes = new[] { _gs1CompositeOptions.Value, TextToRender };
          // The composite measure uses no caption and zero caption height; only the returned size
          // is kept.
          measuredSize = BarEngine.CalculateCompositeBarcodeSize(
            new RectangleF(new PointF(0, 0), barSize), 
            BarCodeCaptionPosition.None, 
            0, 
            _barcodeRotation, 
            barEngines, 
            barcodes, 
            true, 
            out var unused,
            out var moduleSizeMillimeters);
        }
        else
        {
          var barEngine = GetBarEngine();
          // Measures Text or ValueBinary according to the mode GetBarEngine just set.
          measuredSize = barEngine.Mode == EncodingMode.Binary
            ? barEngine.CalculateSize(ValueBinary, barSize)
            : barEngine.CalculateSize(Text, barSize);
        }

        // An empty measurement keeps the current size.
        if (measuredSize.IsEmpty) return originalSize;
        measuredSize = PlatformInfo.Scale(measuredSize, 1.0f / TwipsPerInch);

        // Back to inches, quiet zones added back, and axes swapped back for vertical rotation.
        return GetRotatedSize(measuredSize.Width + sideSpace, measuredSize.Height + vertSpace);
      }
      catch
      {
        return originalSize;
      }
    }

    private SizeF GetRotatedSize(float width, float height)
    {
      // Swaps width and height for vertical rotation, so one helper converts sizes in both
      // directions.
      return IsVertical ? new SizeF(height, width) : new SizeF(width, height);
    }

    private BarEngine GetBarEngine()
    {
      var barEngine = _barEngine ?? (_barEngine = new BarEngine(ForceEan13BarcodeChecksumCaption));
      // Example: NarrowBarWidth 1 gives 1 × 0.012 × 1440 = 17.28 twips. At the default 0 the width
      // is left to the engine.
      barEngine.BarWidth = _barWidth * STANDARD_BARWIDTH * TwipsPerInch;
      barEngine.CaptionGrouping = CaptionGrouping;
      barEngine.CaptionPos = CaptionPosition;
      barEngine.CaptionAlign = ToCaptionTextAlign(Alignment);

      // Any non-null ValueBinary, even an empty array, switches the engine to Binary mode.
      barEngine.Mode = ValueBinary != null ? BarEngine.EncodingMode.Binary : BarEngine.EncodingMode.Auto;
      barEngine.Style = _barcodeStyle;

      barEngine.PDF417Col = _pdf417Options.Column;
      barEngine.PDF417Row = _pdf417Options.Row;
      barEngine.PDF417ErrorLevel = _pdf417Options.ErrorLevel;
      barEngine.PDF417Type = (int)_pdf417Options.Type;
      // Encoding.GetEncoding throws for an unknown code page. Render and GetAdjustedBarcodeSize
      // catch that around their engine calls.
      barEngine.PDF417Encoding = System.Text.Encoding.GetEncoding(_pdf417Options.EncodingCodePage);

      barEngine.MicroPDF417CompactionMode = _microPDF417Options.CompactionMode;
      barEngine.MicroPDF417FileID = _microPDF417Options.FileID;
      barEngine.MicroPDF417SegmentCount = _microPDF417Options.SegmentCount;
      barEngine.MicroPDF417SegmentIndex = _microPDF417Options.SegmentIndex;
      barEngine.MicroPDF417Version = _microPDF417Options.Version;
      barEngine.MicroPDF417Encoding = System.Text.Encoding.GetEncoding(_microPDF417Options.EncodingCodePage);

      var isCompositeBarcode = IsCompositeBarcode();
      barEngine.GS1CompositeType = isCompositeBarcode ? _gs1CompositeOptions.Type : GS1CompositeType.None;

      // Plain barcodes size their modules automatically. Composites start from the maximum module
      // size and have it replaced with the computed one in RenderImpl.
      barEngine.IsAutoModuleSize = !isCompositeBarcode;
      barEngine.FixedModuleSize = isCompositeBarcode ? MaximumSizeMillimeters : MinimumSizeMillimeters;

      barEngine.QRCodeModel = (int)_qrOptions.Model;
      barEngine.QRCodeMask = (int)_qrOptions.Mask;
      barEngine.QRVersion = _qrOptions.Version;
      barEngine.QRConnection = _qrOptions.Connection;
      barEngine.QRConnectionNo = _qrOptions.ConnectionNumber;
      barEngine.QRErrorLevel = (int)_qrOptions.ErrorLevel;
      barEngine.QRCodeEncoding = System.Text.Encoding.GetEncoding(_qrOptions.EncodingCodePage);

      barEngine.microQRMask = (int)_microQrOptions.Mask;
      barEngine.microQRVersion = (int)_microQrOptions.Version;
      barEngine.microQRErrorLevel = (int)_microQrOptions.ErrorLevel;
      barEngine.microQREncoding = _microQrOptions.EncodingCodePage;

      barEngine.Code49Group = _code49Options.Group;
      barEngine.Code49Grouping = _code49Options.Grouping;

      barEngine.CheckSum = CheckSumEnabled;

      barEngine.Code128Dpi = _code128Options.Dpi;
      // Device pixels to twips. Example: ModuleSize 2 at 96 dpi gives 2 × 1440 / 96 = 30 twips,
      // truncated to an int.
      barEngine.Code128ModuleSize = (int)(_code128Options.ModuleSize * TwipsPerInch / DeviceInfo.DpiX);
      barEngine.Code128BarAdjust = (int)(_code128Options.BarAdjust * TwipsPerInch / DeviceInfo.DpiX);

      barEngine.RSSRowCount = _rssExpandedStackedOptions.RowCount;

      barEngine.DataMatrixEcc000_140SymbolSize = _dataMatrixOptions.Ecc000_140SymbolSize;
      barEngine.DataMatrixEcc200EncodingMode = _dataMatrixOptions.Ecc200EncodingMode;
      barEngine.DataMatrixEcc200SymbolSize = _dataMatrixOptions.Ecc200SymbolSize;
      barEngine.DataMatrixEccMode = _dataMatrixOptions.EccMode;
      barEngine.DataMatrixFileIdentifier = _dataMatrixOptions.FileIdentifier;
      barEngine.DataMatrixStructureNumber = _dataMatrixOptions.StructureNumber;
      barEngine.DataMatrixStructuredAppend = _dataMatrixOptions.StructuredAppend;
      barEngine.DataMatrixEncoding = System.Text.Encoding.GetEncoding(_dataMatrixOptions.EncodingCodePage);

      barEngine.MaxiCodeMode = _maxiCodeOptions.Mode;

      barEngine.AztecErrorCorrection = _aztecOptions.ErrorCorrection;
      barEngine.AztecLayers = _aztecOptions.Layers;
      barEngine.AztecEncoding = System.Text.Encoding.GetEncoding(_aztecOptions.EncodingCodePage);

      barEngine.NWRatio = _nwRatio;

      return barEngine;
    }

    /// <summary>
    /// Styles that may carry an EAN-2 or EAN-5 supplement.
    /// </summary>
    private static bool AllowsSupplementBarcode(BarCodeStyle symbology)
      => symbology == BarCodeStyle.UPCA ||
        symbology == BarCodeStyle.UPCE ||
        symbology == BarCodeStyle.EAN13 ||
        symbology == BarCodeStyle.EAN8 ||
        symbology == BarCodeStyle.ISSN;

    /// <summary>
    /// Applies only when a fixed bar width is set. The area is too small when the bars measured at
    /// that width are wider than the rectangle.
    /// </summary>
    internal static bool IsAreaTooSmall(IDrawingDevice dc, BarEngine barEngine, string text, RectangleF rect)
    {
      var barWidth = barEngine.MeasureBarWidth(dc, rect, text);
      return barEngine.BarWidth > 0 && barWidth > rect.Width;
    }

    /// <summary>
    /// Binary snapshot of the barcode fields after the base data. QuickLoad reads in exactly this
    /// order and with the same types, so any change must be made to both.
    /// </summary>
    protected override void QuickSave(BinaryWriter binWriter)
    {
      base.QuickSave(binWriter);
      // Placeholder value; QuickLoad reads and discards it.
      binWriter.Write((uint)0); // for compatibility
      binWriter.Write((short)Alignment);
      binWriter.Write(_barWidth);
      binWriter.Write((short)_barcodeRotation);
      binWriter.Write((short)_barcodeStyle);
      binWriter.Write(CheckSumEnabled);
      binWriter.Write(_text);
      binWriter.Write(BackColor.ToArgb());
      binWriter.Write(ForeColor.ToArgb());
      binWriter.Write((short)_captionPos);
      
      binWriter.Write(_barHeight);
      binWriter.Write(_quietZoneLeft);
      binWriter.Write(_quietZoneRight);
      binWriter.Write(_quietZoneTop);
      binWriter.Write(_quietZoneBottom);
      binWriter.Write(_nwRatio);

      binWriter.Write(_supplementBarHeight);
      binWriter.Write((short)_supplementCaptionPos);
      binWriter.Write(_supplementText);
      binWriter.Write(_supplementSpacing);

      binWriter.Write(_captionGrouping);

      // Length prefix first. The bytes follow only when there are any, and QuickLoad turns a zero
      // length back into null.
      binWriter.Write(_valueBinary == null ? 0 : _valueBinary.Length);
      if (_valueBinary != null && _valueBinary.Length > 0)
        binWriter.Write(_valueBinary);

      // The cached line height is saved, so a loaded control can skip re-measuring the font.
      binWriter.Write(_cachedLineHeight);
    }

    /// <summary>
    /// Mirrors QuickSave field by field. It assigns fields directly, so no setter validation, GS1
    /// coercion or resize runs.
    /// </summary>
    protected override void QuickLoad(BinaryReader binReader)
    {
      base.QuickLoad(binReader);
      binReader.ReadUInt32(); // for compatibility
      Alignment = (StringAlignment)binReader.ReadInt16();
      _barWidth = binReader.ReadSingle();
      _barcodeRotation = (Rotation)binReader.ReadInt16();
      _barcodeStyle = (BarCodeStyle)binReader.ReadInt16();
      CheckSumEnabled = binReader.ReadBoolean();
      _text = binReader.ReadString();
      BackColor = ReadColor(binReader);
      ForeColor = ReadColor(binReader);
      _captionPos = (BarCodeCaptionPosition)binReader.ReadInt16();
      _barHeight = binReader.ReadSingle();
      _quietZoneLeft = binReader.ReadSingle();
      _quietZoneRight = binReader.ReadSingle();
      _quietZoneTop = binReader.ReadSingle();
      _quietZoneBottom = binReader.ReadSingle();
      _nwRatio = binReader.ReadSingle();

      _supplementBarHeight = binReader.ReadSingle();
      _supplementCaptionPos = (BarCodeCaptionPosition)binReader.ReadInt16();
      _supplementText = binReader.ReadString();
      _supplementSpacing = binReader.ReadSingle();

      _captionGrouping = binReader.ReadBoolean();

      var valueBinaryLength = binReader.ReadInt32();
      // A zero length restores null, not an empty array, which keeps TextToRender on Text and the
      // engine in Auto mode.
      _valueBinary = valueBinaryLength > 0 ? binReader.ReadBytes(valueBinaryLength) : null;

      _cachedLineHeight = binReader.ReadSingle();
    }

    /// <summary>
    /// Writes only values that differ from their defaults. ReadXml resets every field before
    /// reading, so a missing attribute and a default value load the same way.
    /// </summary>
    protected override bool WriteXml(XmlElement controlNode)
    {
      // Type is written before the base data. If the base fails, nothing more is written and false
      // is returned.
      PlatformInfo.WriteStringAttr(controlNode, "Type", @"AR.Barcode");
      if (!base.WriteXml(controlNode)) return false;

      if (Alignment != DefaultAlignment)
        PlatformInfo.WriteI4Attr(controlNode, "Alignment", (int)Alignment);

      if (BackColor != Color.Transparent && BackColor != Color.Empty)
        PlatformInfo.WriteColorAttr(controlNode, "BackColor", BackColor);

      if (_barWidth != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "BarWidth", _barWidth);

      if (_barcodeStyle != DefaultStyle)
        PlatformInfo.WriteI4Attr(controlNode, "BarStyle", (short)_barcodeStyle);

      if (ForeColor != DefaultForeColor)
        PlatformInfo.WriteColorAttr(controlNode, "ForeColor", ForeColor);

      if (_text?.Length != 0)
        PlatformInfo.WriteStringAttr(controlNode, "Text", _text);

      if (_captionPos != DefaultCaptionPosition)
        PlatformInfo.WriteI4Attr(controlNode, "CaptionPos", (int)_captionPos);

      if (_barcodeRotation != DefaultRotation)
        PlatformInfo.WriteI4Attr(controlNode, "Direction", (int)_barcodeRotation);

      if (CheckSumEnabled != true)
        PlatformInfo.WriteBoolAttr(controlNode, "Checksum", CheckSumEnabled);

      if (_autoSize != true)
        PlatformInfo.WriteBoolAttr(controlNode, "AutoSize", false);

      // Any font object other than the DefaultFont instance is written, even one with the same
      // face and size.
      if (!ReferenceEquals(_font, DefaultFont))
        PlatformInfo.WriteFontAttr(controlNode, _font);

      // Each option set writes its string form only when that form is not empty.
      var barcodeOptions = _qrOptions.ToString();
      if (barcodeOptions.Length > 0)
        PlatformInfo.WriteStringAttr(controlNode, "QRCode", barcodeOptions);

      barcodeOptions = _microQrOptions.ToString();
      if (barcodeOptions.Length > 0)
        PlatformInfo.WriteStringAttr(controlNode, "MicroQRCode", barcodeOptions);

      barcodeOptions = _pdf417Options.ToString();
      if (barcodeOptions.Length > 0)
        PlatformInfo.WriteStringAttr(controlNode, "PDF417", barcodeOptions);

      barcodeOptions = _microPDF417Options.ToString();
      if (barcodeOptions.Length > 0)
        PlatformInfo.WriteStringAttr(controlNode, "MicroPDF417", barcodeOptions);

      barcodeOptions = _code49Options.ToString();
      if (barcodeOptions.Length > 0)
        PlatformInfo.WriteStringAttr(controlNode, "CODE49", barcodeOptions);


      // Code128 options write their own attributes.
      _code128Options.WriteXml(controlNode);

      barcodeOptions = _rssExpandedStackedOptions.ToString();
      if (!string.IsNullOrEmpty(barcodeOptions))
        PlatformInfo.WriteStringAttr(controlNode, "RSSExpandedStacked", barcodeOptions);


      barcodeOptions = _dataMatrixOptions.ToString();
      if (!string.IsNullOrEmpty(barcodeOptions))
        PlatformInfo.WriteStringAttr(controlNode, "DataMatrix", barcodeOptions);

      barcodeOptions = _maxiCodeOptions.ToString();
      if (!string.IsNullOrEmpty(barcodeOptions))
        PlatformInfo.WriteStringAttr(controlNode, "MaxiCode", barcodeOptions);

            barcodeOptions = _aztecOptions.ToString();
            if (!string.IsNullOrEmpty(barcodeOptions))
                PlatformInfo.WriteStringAttr(controlNode, "Aztec", barcodeOptions);

      var gs1CompositeType = _gs1CompositeOptions.Type;
      if (gs1CompositeType != GS1CompositeType.None)
        PlatformInfo.WriteI4Attr(controlNode, "GS1CompositeType", (int)gs1CompositeType);

      var gs1CompositeValue = _gs1CompositeOptions.Value;
      if (!string.IsNullOrEmpty(gs1CompositeValue))
        PlatformInfo.WriteStringAttr(controlNode, "GS1CompositeValue", gs1CompositeValue);

      if (_barHeight != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "BarHeight", _barHeight);

      if (_quietZoneLeft != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "QuietZoneLeft", _quietZoneLeft);

      if (_quietZoneRight != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "QuietZoneRight", _quietZoneRight);

      if (_quietZoneTop != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "QuietZoneTop", _quietZoneTop);

      if (_quietZoneBottom != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "QuietZoneBottom", _quietZoneBottom);
      
      if (_nwRatio != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "NWRatio", _nwRatio);

      if (_supplementBarHeight != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "SupplementBarHeight", _supplementBarHeight);

      if (_supplementCaptionPos != DefaultSupplementCaptionPosition)
        PlatformInfo.WriteI4Attr(controlNode, "SupplementCaptionPos", (int)_supplementCaptionPos);

      if (!string.IsNullOrEmpty(_supplementText))
        PlatformInfo.WriteStringAttr(controlNode, "SupplementText", _supplementText);

      if (!string.IsNullOrEmpty(_supplementDataField))
        PlatformInfo.WriteStringAttr(controlNode, "SupplementDataField", _supplementDataField);

      if (_supplementSpacing != 0)
        PlatformInfo.WriteSingleAttr(controlNode, "SupplementSpacing", _supplementSpacing);

      if (_captionGrouping != DefaultCaptionGrouping)
        PlatformInfo.WriteBoolAttr(controlNode, "CaptionGrouping", _captionGrouping);

      // Binary data is stored as Base64.
      if (_valueBinary != null && _valueBinary.Length != 0)
        PlatformInfo.WriteStringAttr(controlNode, "ValueBinary", Convert.ToBase64String(_valueBinary));

      return true;
    }

    /// <summary>
    /// Resets each field to its default and then overwrites it when the attribute exists. Fields
    /// are assigned directly, so setters, coercion and resizing do not run. Component-changed is
    /// raised whether or not the base read succeeds.
    /// </summary>
    protected override bool ReadXml(XmlNode controlNode)
    {
      if (!base.ReadXml(controlNode))
      {
        RaiseOnComponentChanged();
        return false;
      }

      var value = 0;
      // Alignment is reset first so that a missing attribute gives Center.
      Alignment = StringAlignment.Center;
      if (XmlAttributeReader.ReadInt32(controlNode, "Alignment", ref value))
        Alignment = (StringAlignment)value;

      if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref value))
        BackColor = PlatformInfo.RGBIntToColor(value);
      else
        BackColor = DefaultBackColor;

      _barWidth = 0f;
      XmlAttributeReader.ReadSingle(controlNode, "BarWidth", ref _barWidth);

      _barcodeStyle = DefaultStyle;
      if (XmlAttributeReader.ReadInt32(controlNode, "BarStyle", ref value))
        _barcodeStyle = (BarCodeStyle)(short)value;

      ForeColor = DefaultForeColor;
      if (XmlAttributeReader.ReadInt32(controlNode, "ForeColor", ref value))
        ForeColor = PlatformInfo.RGBIntToColor(value);

      _text = "";
      XmlAttributeReader.ReadString(controlNode, "Text", ref _text);

      _captionPos = BarCodeCaptionPosition.None;
      if (XmlAttributeReader.ReadInt32(controlNode, "CaptionPos", ref value))
        _captionPos = (BarCodeCaptionPosition)value;

      _barcodeRotation = DefaultRotation;
      if (XmlAttributeReader.ReadInt32(controlNode, "Direction", ref value))
        _barcodeRotation = (Rotation)value;
      
      // Falls back to the shared DefaultFont instance, which keeps WriteXml's reference check
      // treating it as default.
      if (!PlatformInfo.ReadFont(controlNode, ref _font))
        _font = DefaultFont;

      var checksum = true;
      XmlAttributeReader.ReadBool(controlNode, "Checksum", ref checksum);
      CheckSumEnabled = checksum;

      _autoSize = true;
      XmlAttributeReader.ReadBool(controlNode, "AutoSize", ref _autoSize);

      var barcodeOptions = "";
      // The same string variable is reused for each option set. A present attribute is parsed;
      // otherwise a new default set is created.
      _qrOptions = XmlAttributeReader.ReadString(controlNode, "QRCode", ref barcodeOptions) 
        ? new QRCodeOptions(barcodeOptions)
        : new QRCodeOptions();

      _microQrOptions = XmlAttributeReader.ReadString(controlNode, "MicroQRCode", ref barcodeOptions)
        ? new MicroQRCodeOptions(barcodeOptions)
        : new MicroQRCodeOptions();

      _pdf417Options = XmlAttributeReader.ReadString(controlNode, "PDF417", ref barcodeOptions) 
        ? new PDF417Options(barcodeOptions)
        : new PDF417Options();

      _microPDF417Options = XmlAttributeReader.ReadString(controlNode, "MicroPDF417", ref barcodeOptions) 
        ? new MicroPDF417Options(barcodeOptions)
        : new MicroPDF417Options();

      _code49Options = XmlAttributeReader.ReadString(controlNode, "CODE49", ref barcodeOptions) 
        ? new Code49Options(barcodeOptions)
        : new Code49Options();

      // Code128 options read their own attributes into the existing object.
      _code128Options.ReadXml(controlNode);

      _rssExpandedStackedOptions = XmlAttributeReader.ReadString(controlNode, "RSSExpandedStacked", ref barcodeOptions)
        ? new RssExpandedStackedOptions(barcodeOptions)
        : new RssExpandedStackedOptions();

      _dataMatrixOptions = XmlAttributeReader.ReadString(controlNode, "DataMatrix", ref barcodeOptions)
        ? new DataMatrixOptions(barcodeOptions)
        : new DataMatrixOptions();

      _maxiCodeOptions = XmlAttributeReader.ReadString(controlNode, "MaxiCode", ref barcodeOptions)
        ? new MaxiCodeOptions(barcodeOptions)
        : new MaxiCodeOptions();

      _aztecOptions = XmlAttributeReader.ReadString(controlNode, "Aztec", ref barcodeOptions)
        ? new AztecOptions(barcodeOptions)
        : new AztecOptions();

      var gs1CompositeType = (int)GS1CompositeType.None;
      var gs1CompositeValue = string.Empty;
      XmlAttributeReader.ReadInt32(controlNode, "GS1CompositeType", ref gs1CompositeType);
      XmlAttributeReader.ReadString(controlNode, "GS1CompositeValue", ref gs1CompositeValue);
      // The composite is rebuilt from two separate attributes, with type None and an empty value
      // when they are absent.
      _gs1CompositeOptions = new GS1CompositeOptions((GS1CompositeType)gs1CompositeType, gs1CompositeValue);

      _barHeight = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "BarHeight", ref _barHeight);

      _quietZoneLeft = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "QuietZoneLeft", ref _quietZoneLeft);

      _quietZoneRight = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "QuietZoneRight", ref _quietZoneRight);

      _quietZoneTop = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "QuietZoneTop", ref _quietZoneTop);

      _quietZoneBottom = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "QuietZoneBottom", ref _quietZoneBottom);

      _nwRatio = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "NWRatio", ref _nwRatio);

      _supplementBarHeight = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "SupplementBarHeight", ref _supplementBarHeight);

      // The supplement caption defaults to Above, the same as the field initializer.
      _supplementCaptionPos = BarCodeCaptionPosition.Above;
      if (XmlAttributeReader.ReadInt32(controlNode, "SupplementCaptionPos", ref value))
        _supplementCaptionPos = (BarCodeCaptionPosition)value;

      _supplementText = string.Empty;
      XmlAttributeReader.ReadString(controlNode, "SupplementText", ref _supplementText);

      _supplementDataField = null;
      XmlAttributeReader.ReadString(controlNode, "SupplementDataField", ref _supplementDataField);

      _supplementSpacing = 0.0F;
      XmlAttributeReader.ReadSingle(controlNode, "SupplementSpacing", ref _supplementSpacing);

      _captionGrouping = DefaultCaptionGrouping;
      XmlAttributeReader.ReadBool(controlNode, "CaptionGrouping", ref _captionGrouping);

      _valueBinary = null;
      var valueBinaryString = (string)null;
      XmlAttributeReader.ReadString(controlNode, "ValueBinary", ref valueBinaryString);
      // An empty or missing string leaves _valueBinary null. Malformed Base64 makes
      // Convert.FromBase64String throw out of this method.
      if (!string.IsNullOrEmpty(valueBinaryString))
        _valueBinary = Convert.FromBase64String(valueBinaryString);

      // Notifies listeners once after all fields are loaded.
      RaiseOnComponentChanged();
      return true;
    }
    
    /// <summary>
    /// Decodes the binary payload with the given code page. An unsupported code page makes
    /// Encoding.GetEncoding throw.
    /// </summary>
    private string GetDecodedStringWithEncoding(int encodingCodePage)
    {
      return System.Text.Encoding.GetEncoding(encodingCodePage).GetString(_valueBinary);
    }

    /// <summary>
    /// Inches of bar width per unit of NarrowBarWidth, used in GetBarEngine; 1 gives 0.012 in.
    /// </summary>
    private const float STANDARD_BARWIDTH = 0.012F;
  }
}
