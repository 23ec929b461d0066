/*
 * Holds a barcode control's settings, resizes the control to fit the encoded content, draws the
 * symbol onto a page canvas, and saves and loads its settings in binary and XML form. Most
 * property setters call UpdateContentSize. When AutoSize is on and the owning report is not
 * initializing, that method asks a lazily created BarEngine for the content's natural size and
 * resizes the control through a latch. At render time the quiet zones are taken out of the control
 * rectangle. RenderImpl then takes either the single-symbol path or the GS1 composite path, and
 * RenderBarEngine may split the area for an EAN/UPC supplement before each engine draws on a
 * device from the caller's factory. GetBarEngine copies the current options onto the shared engine
 * each time it is called, and drawing failures are painted as an error message over the
 * background.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Tools;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Document.Section;
using MivoVia;
using JetBrains.Annotations;
using GrapeCity.ActiveReports.Core.Document;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;
using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// A section report control that is used to inserts bar codes into a report and display linear and two-dimensional bar codes. 
	/// </summary>
	[DefaultSize(1.5f, 0.5f),
	 DefaultProperty("Style"),
	 ToolboxItem(false),
	 ToolboxBitmap(typeof(Resources), @"Resources.Barcode.bmp"),
	 LocalizedDescription("Desc_Barcode"),
	 Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		typeof(System.ComponentModel.Design.IDesigner))]
	[LocalizedDisplayName("BarcodeDisplayName")]
	public sealed class Barcode : ARControl, IRenderableItem
	{
		/// <summary>
		/// Matches the DefaultSize attribute on the class and is passed to the base constructor.
		/// Sizes are in the control's own units, which are multiplied by TwipsPerInch before they
		/// reach the engine.
		/// </summary>
		private static readonly SizeF DefaultSize = new SizeF(1.5f, 0.5f);
		private static readonly Color DefaultForeColor = Color.Black;
		private static readonly Color DefaultBackColor = Color.Transparent;
		/// <summary>
		/// ReadXml resets the style to this value when no BarStyle attribute is present.
		/// </summary>
		private const BarCodeStyle DefaultStyle = BarCodeStyle.Ansi39;
		private const StringAlignment DefaultAlignment = StringAlignment.Center;
		private const Rotation DefaultRotation = Rotation.None;
		private const bool DefaultCaptionGrouping = true;
		/// <summary>
		/// Both caption defaults are used by WriteXml to skip default values and by ReadXml to fill
		/// in missing attributes, so the two must stay equal to the field initializers below.
		/// </summary>
		private const BarCodeCaptionPosition DefaultCaptionPosition = BarCodeCaptionPosition.None;
		private const BarCodeCaptionPosition DefaultSupplementCaptionPosition = BarCodeCaptionPosition.Above;
		private const float DefaultDpi = 96;
		/// <summary>
		/// Converts control units to the twips the engine works in. For example, a 1.5-wide control
		/// becomes 2160 twips and a 0.1 supplement spacing becomes 144.
		/// </summary>
		private const float TwipsPerInch = 1440f;
		/// <summary>
		/// GetBarEngine multiplies NarrowBarWidth by this factor and then by TwipsPerInch. For
		/// example, NarrowBarWidth 2 gives 2 × 0.012 × 1440 = 34.56 twips for the engine's
		/// BarWidth.
		/// </summary>
		private const float STANDARD_BARWIDTH = 0.012f;

		/// <summary>
		/// This is an instance field, not a static one. WriteXml compares _font to it by reference,
		/// so a different Font object with the same face and size is still written to XML.
		/// </summary>
		private readonly Font DefaultFont = new Font("Courier New", 8f);
		/// <summary>
		/// UpdateContentSize runs its resize through ExecuteIfOpen on this latch. Setting Size can
		/// lead back into UpdateContentSize through InternalSizeChanged, and the latch is the gate
		/// that separates that nested call from the outer resize.
		/// </summary>
		private readonly Latch _sizeChangingLatch = new Latch();

		private string _text = string.Empty;
		private bool _autoSize = true;
		/// <summary>
		/// A value of 0 means the bars fill the whole inner height in GetBarcodeBounds. A larger
		/// value is clamped to the inner height there.
		/// </summary>
		private float _barHeight;
		/// <summary>
		/// Either 0, or a value from 2 to 3 inclusive when set through NWRatio. QuickLoad and
		/// ReadXml assign the field directly without that check.
		/// </summary>
		private float _nwRatio;

		/// <summary>
		/// Backing store shared by the obsolete BarWidth and by NarrowBarWidth. A value of 0 leaves
		/// bar width to the engine, and IsAreaTooSmall then always reports false.
		/// </summary>
		private float _barWidth = 0;
		/// <summary>
		/// The four quiet zones are subtracted from the control size in GetBarcodeBounds and
		/// GetAdjustedBarcodeSize. Their setters reject negative values, but the loaders assign
		/// them unchecked.
		/// </summary>
		private float _quietZoneLeft = 0;
		private float _quietZoneRight = 0;
		private float _quietZoneTop = 0;
		private float _quietZoneBottom = 0;

		private BarCodeStyle _barcodeStyle = BarCodeStyle.Ansi39;
		private float _supplementBarHeight;
		private string _supplementText = string.Empty;
		private BarCodeCaptionPosition _supplementCaptionPos = BarCodeCaptionPosition.Above;
		/// <summary>
		/// Both engines are created on first use and reused afterwards. GetBarEngine and
		/// GetBarEngineDependent reconfigure them on every call, so values left over from an
		/// earlier call do not carry into the next one for any property those methods set.
		/// </summary>
		private BarEngine _barEngine;
		private BarEngine _barEngineDependent;
		private string _supplementDataField;
		private float _supplementSpacing;
		/// <summary>
		/// A non-null array switches GetBarEngine to Binary mode, and TextToRender decodes it for
		/// display and measurement.
		/// </summary>
		private byte[] _valueBinary;
		private bool _captionGrouping = DefaultCaptionGrouping;
		private Rotation _barcodeRotation = DefaultRotation;
		private Font _font;
		private BarCodeCaptionPosition _captionPos = BarCodeCaptionPosition.None;

		/// <summary>
		/// The options objects are created up front, so the getters and the GetBarEngine copy never
		/// see null unless a caller assigns null through a setter.
		/// </summary>
		private QRCodeOptions _qrOptions = new QRCodeOptions();
		private MicroQRCodeOptions _microQrOptions = new MicroQRCodeOptions();
		private Code49Options _code49Options = new Code49Options();
		private PDF417Options _pdf417Options = new PDF417Options();
		private MicroPDF417Options _microPDF417Options = new MicroPDF417Options();
		private GS1CompositeOptions _gs1CompositeOptions = new GS1CompositeOptions();
		private Code128Options _code128Options = new Code128Options();
		private RssExpandedStackedOptions _rssExpandedStackedOptions = new RssExpandedStackedOptions();
		private DataMatrixOptions _dataMatrixOptions = new DataMatrixOptions();
		private MaxiCodeOptions _maxiCodeOptions = new MaxiCodeOptions();
		private AztecOptions _aztecOptions = new AztecOptions();

		/// <summary>
		/// A value of 0 means nothing is cached, and CalculateFontHeight then asks TextLayout. The
		/// Font setter and SetStyleSheet clear it. QuickSave stores it and QuickLoad restores it.
		/// </summary>
		private float _cachedLineHeight;

		#region Constructors
		/// <summary>
		/// Runs once before the type is first used. It registers the barcode resource type with
		/// EmbeddedResourceManager, and the resource strings read later in this class come from
		/// that type.
		/// </summary>
		static Barcode()
		{
			EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources));
		}

		/// <summary>
		/// Initializes a new instance of the Barcode class.
		/// </summary>
		public Barcode()
			: base(DefaultSize)
		{
			// DefaultValue attributes only inform designers and serializers, so these assignments
			// make the runtime values match them. Without them, for example, CheckSumEnabled would
			// start as false and BackColor as Color.Empty.
			ForeColor = DefaultForeColor;
			BackColor = DefaultBackColor;
			CheckSumEnabled = true;
			Alignment = DefaultAlignment;
			// Assigning the shared DefaultFont instance lets WriteXml's reference check leave the
			// font out of XML until a caller replaces it.
			_font = DefaultFont;
		}
		#endregion // Constructors

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ForceEan13BarcodeChecksumCaption
		{
			// The flag is read from a resource string parsed as a bool on every access. A missing
			// or unparseable value yields false. GetBarEngine and GetBarEngineDependent pass it to
			// each BarEngine they create.
			get
			{
				bool result;
				if (!bool.TryParse(GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.ForceEan13BarcodeChecksumCaption, out result))
				{
					return false;
				}
				return result;
			}
		}

		#region Properties
		private bool IsVertical
		{
			get
			{
				// A 90° or 270° rotation swaps the roles of width and height in CaptionSize,
				// Rotate, GetRotatedSize and both bounds methods.
				return _barcodeRotation == Rotation.Rotate270Degrees || _barcodeRotation == Rotation.Rotate90Degrees;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the captions of overlapping caption texts are to be placed in one string.
		/// </summary>
		[DefaultValue(DefaultCaptionGrouping)]
		[LocalizedDescription("Desc_Barcode_CaptionGrouping")]
		[Category("Appearance")]
		public bool CaptionGrouping
		{
			get { return _captionGrouping; }
			set
			{
				// Skipping an unchanged value avoids a resize pass. Most other setters in this
				// class resize even when the value is the same.
				if (value == _captionGrouping)
				{
					return;
				}

				_captionGrouping = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the position of the barcode legend (caption).
		/// </summary>
		[DefaultValue(typeof(BarCodeCaptionPosition), "None")]
		[LocalizedDescription("Desc_Barcode_CaptionPosition")]
		[Category("Appearance")]
		public BarCodeCaptionPosition CaptionPosition
		{
			get
			{
				return _captionPos;
			}
			set
			{
				// The early return compares the requested value with the old one, not the value
				// actually stored. The Code 49 substitution therefore happens even when nothing
				// else changes.
				var oldPosition = _captionPos;

				// Code 49 cannot show its caption above the bars.
				if (_barcodeStyle == BarCodeStyle.Code49 && value == BarCodeCaptionPosition.Above)
				{
					_captionPos = BarCodeCaptionPosition.Below;
				}
				else
				{
					_captionPos = value;
				}

				// For example, Style switched to Code49 with the caption Above: Style reassigns
				// Above, Below is stored, and the method returns because the requested Above
				// equals the old Above. With old None and new Above, the adjustment is +1, so the
				// control grows by one caption line.
				if (value == oldPosition) return;

				//When changing the caption of a barcode, the size of the barcode is also changed.
				int captioDirection = GetCaptionAdjustment(oldPosition, value);
				// The caption extent is scaled by −1, 0 or +1, and UpdateContentSize adds the
				// result to the engine's size. The caption line is added, removed or left alone as
				// the position moves to or from None.
				var captionSize = ReportUtilities.Scale(CaptionSize, captioDirection);
				UpdateContentSize(captionSize);
			}
		}

		/// <summary>
		/// Returns −1 when the caption is turned off, +1 when it is turned on from None, and 0 for
		/// no change or for a move between Above and Below. Any new position other than None, Above
		/// or Below throws ArgumentException.
		/// </summary>
		private static int GetCaptionAdjustment(BarCodeCaptionPosition a, BarCodeCaptionPosition b)
		{
			switch (b)
			{
				case BarCodeCaptionPosition.None:
					if (a != BarCodeCaptionPosition.None)
					{
						return -1;
					}
					return 0;
				case BarCodeCaptionPosition.Above:
				case BarCodeCaptionPosition.Below:
					return a == BarCodeCaptionPosition.None ? 1 : 0;
				default:
					throw new ArgumentException("Unexpected combination of positions: old = " + a + ", new = " + b);
			}
		}

		private SizeF CaptionSize
		{
			get
			{
				// The caption adds one line of text. That line runs along the height for
				// horizontal bars and along the width when the symbol is rotated.
				var h = CalculateFontHeight();
				return new SizeF(IsVertical ? h : 0, IsVertical ? 0 : h);
			}
		}

		private float CalculateFontHeight()
		{
			// Returns the cached height when one is set. Otherwise it queries TextLayout through
			// ITextLineHeightService, and that cast throws InvalidCastException if TextLayout does
			// not implement it. The queried value is not stored back into the cache here.
			if (_cachedLineHeight != 0f)
				return _cachedLineHeight;

			return ((ITextLineHeightService)TextLayout).GetLineHeight(Font);
		}


		/// <summary>
		/// Gets or sets the background color of this control.
		/// </summary>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Transparent")]
		[LocalizedDescription("Desc_Barcode_BackColor")]
		[Category("Appearance")]
		public Color BackColor { get; set; }

		/// <summary>
		/// Gets or sets the foreground color of this control.
		/// </summary>
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Desc_Barcode_ForeColor")]
		[Category("Appearance")]
		public Color ForeColor { get; set; }

		/// <summary>
		/// Gets or sets the value that to be output in barcode format.
		/// </summary>
		[DefaultValue("")]
		[LocalizedDescription("Desc_Barcode_Text")]
		[Category("Data")]
		[Localizable(true)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public string Text
		{
			get { return _text; }
			set
			{
				// There is no equality check, so every assignment triggers a resize pass. Data
				// binding at render time bypasses this setter through SetDefaultBoundValue.
				_text = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the BinaryData to be output in barcode format.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		[Localizable(false)]
		public byte[] ValueBinary
		{
			get { return _valueBinary; }
			set
			{
				// Only null counts as "no binary" in GetBarEngine's mode test. An empty array
				// still selects Binary mode there, while TextToRender treats an empty array as
				// absent and falls back to Text.
				_valueBinary = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets a value that corresponds to the property Text or ValueBinary.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TextToRender
		{
			get
			{
				// If the specified ValueBinary, processing branches to a different object that does not have ValueBinary.
				if (_valueBinary == null || _valueBinary.Length == 0)
				{
					return _text;
				}

				// Linear styles decode the bytes as ASCII. For example, bytes 0x41 0x42 give "AB".
				if (BarEngine.IsRegularBarcode((BarEngine.BarStyle)_barcodeStyle))
				{
					return Encoding.ASCII.GetString(_valueBinary);
				}

				// Two-dimensional styles decode with the code page set in that style's own options
				// object, such as QRCode.EncodingCodePage. Any other style falls back to
				// BarCodeOptionsBase.DEFAULT_ENCODING.
				switch (_barcodeStyle)
				{
					case BarCodeStyle.QRCode:
						return ConvertAsCodePage(QRCode.EncodingCodePage);
					case BarCodeStyle.Pdf417:
						return ConvertAsCodePage(PDF417.EncodingCodePage);
					case BarCodeStyle.Aztec:
						return ConvertAsCodePage(Aztec.EncodingCodePage);
					case BarCodeStyle.DataMatrix:
						return ConvertAsCodePage(DataMatrix.EncodingCodePage);
					case BarCodeStyle.MicroPDF417:
						return ConvertAsCodePage(MicroPDF417.EncodingCodePage);
					default:
						return BarCodeOptionsBase.DEFAULT_ENCODING.GetString(_valueBinary);
				}

				string ConvertAsCodePage(int codePage) => Encoding.GetEncoding(codePage).GetString(_valueBinary);
			}
		}

		/// <summary>
		/// Gets or sets the data source field that the control should be bound to.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(DataFieldConverter))]
		[LocalizedDescription("Desc_ARControl_DataField")]
		[Category("Data")]
		public override string DataField
		{
			get { return base.DataField; }
			set
			{
				// Changing the bound field can change what the control shows, so the control is
				// resized the same way as after a Text change.
				base.DataField = value;
				UpdateContentSize();
			}
		}

		internal override void InternalSizeChanged()
		{
			// Re-runs auto-sizing after any size change. UpdateContentSize does nothing when
			// AutoSize is off or the report is still initializing.
			UpdateContentSize();
		}
		/// <summary>
		/// Gets or sets a value indicating whether the barcode should be sized according to the text.
		/// </summary>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_Barcode_AutoSize")]
		[Category("Behavior")]
		public bool AutoSize
		{
			get { return _autoSize; }
			set
			{
				// Turning the flag on resizes the control at once. Turning it off leaves the
				// current size in place.
				_autoSize = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates if checksum for the barcode should be created.
		/// </summary>
		[DefaultValue(true)]
		[LocalizedDescription("Desc_Barcode_CheckSumEnabled")]
		[Category("Behavior")]
		public bool CheckSumEnabled { get; set; }

		/// <summary>
		/// Gets or sets the style for the barcode.
		/// </summary>
		[DefaultValue(DefaultStyle)]
		[LocalizedDescription("Desc_Barcode_Style")]
		[Category("Appearance")]
		[TypeConverter(typeof(BarCodeStyleConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public BarCodeStyle Style
		{
			get { return _barcodeStyle; }
			set
			{
				// The style is stored first because the DataMatrix, QRCode and CaptionPosition
				// setters all test _barcodeStyle. Assigning a property to itself makes its setter
				// re-run the new style's rules on the current object.
				_barcodeStyle = value;
				
				// If the Style is changed to GS1DataMatrix, GS1QRCode, the DataMatrix, QRCode settings are overridden.
				if (value == BarCodeStyle.GS1DataMatrix)
				{
					// For example, switching to GS1DataMatrix with ECC000 options forces ECC200,
					// SquareAuto and ASCII. Options already in ECC200 mode are kept.
					DataMatrix = DataMatrix;
				}
				if (value == BarCodeStyle.GS1QRCode)
				{
					QRCode = QRCode;
				}

				// code49 cannot be displayed with caption.
				CaptionPosition = CaptionPosition;

				//When changing the style of a Barcode, the size of the Barcode is also changed.
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the direction of the barcode.
		/// </summary>
		[DefaultValue(BarCodeDirection.LeftToRight),
		LocalizedDescription("Desc_Barcode_Direction"),
		Category("Appearance"),
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Obsolete("Superceded by Rotation property")]
		public BarCodeDirection Direction
		{
			// Obsolete alias of Rotation. The two enums are converted by their underlying values
			// in both directions.
			get { return (BarCodeDirection)_barcodeRotation; }
			set
			{
				_barcodeRotation = (Rotation)value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets an enumerated constant that defines the direction of the barcode.
		/// </summary>
		[TypeConverter(typeof(RotationConverter))]
		[DefaultValue(DefaultRotation)]
		[LocalizedDescription("Desc_Barcode_Rotation")]
		[Category("Appearance")]
		public Rotation Rotation
		{
			get { return _barcodeRotation; }
			set
			{
				_barcodeRotation = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the width ratio between the narrow bar and wide bar.
		/// </summary>
		[DefaultValue(0f)]
		[LocalizedDescription("Desc_Barcode_NWRatio")]
		[Category("Appearance")]
		public float NWRatio
		{
			get { return _nwRatio; }
			set
			{
				// Zero passes through as "not set" and is left out of XML. Any other value outside
				// the inclusive range 2 to 3 throws; for example, 1.5 and 3.5 both throw. This
				// setter does not trigger a resize.
				if (value != 0)
				{
					if (value < 2 || value > 3)
					{
						throw new ArgumentOutOfRangeException("value", Resources.NWRatioOutOfRange);
					}
				}
				_nwRatio = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the bar code. 
		/// </summary>
		[DefaultValue(0f)]
		[LocalizedDescription("Desc_Barcode_BarWidth")]
		[Category("Appearance"),
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Obsolete("Use NarrowBarWidth instead")]
		public float BarWidth
		{
			get { return _barWidth; }
			set
			{
				// Accepts 0 to 100 inclusive and writes the same field as NarrowBarWidth. It does
				// not trigger a resize.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", Resources.BarWidthOutOfRange);
				}
				_barWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the bar code. 
		/// </summary>
		[DefaultValue(0f)]
		[LocalizedDescription("Desc_Barcode_BarWidth")]
		[Category("Appearance")]
		public float NarrowBarWidth
		{
			get { return _barWidth; }
			set
			{
				// Same range check as the obsolete BarWidth. Values from 0 to 100 inclusive are
				// accepted and stored unscaled; GetBarEngine converts them to twips.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", Resources.BarWidthOutOfRange);
				}
				_barWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the height that is to be used for the bar code.
		/// </summary>
		[DefaultValue(0f)]
		[LocalizedDescription("Desc_Barcode_BarHeight")]
		[Category("Appearance")]
		public float BarHeight
		{
			get { return _barHeight; }
			set
			{
				// A value of 0 means the bars fill the inner height. Any positive value is clamped
				// to the inner height when bounds are computed. Negative values throw.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.BarHeightOutOfRange);
				}
				_barHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the string alignment.
		/// </summary>
		[DefaultValue(DefaultAlignment)]
		[LocalizedDescription("Desc_Barcode_Alignment")]
		[Category("Appearance")]
		public StringAlignment Alignment { get; set; }

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DefaultValue("Courier New, 8.0")]
		[LocalizedDescription("Desc_Barcode_Font")]
		[Category("Appearance"), Browsable(true)]
		public Font Font
		{
			get { return _font; }
			set
			{
				// Null is rejected before any change notification is raised, so a failed
				// assignment leaves no half-open change. The line-height cache is cleared so the
				// next caption measurement uses the new font. The control is not resized here.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				RaiseOnComponentChanging();
				_font = value;
				_cachedLineHeight = 0;
				RaiseOnComponentChanged();
			}
		}


		/// <summary>
		/// Gets or sets the distance between the starting coordinates of the barcode and the position of the bar code.
		/// </summary>
		[LocalizedDescription("Desc_Barcode_QuietZoneTop")]
		[Category("Appearance")]
		[Browsable(false)]
		public float QuietZoneTop
		{
			get { return _quietZoneTop; }
			set
			{
				// Negative quiet zones throw. None of the quiet-zone setters trigger a resize; the
				// new value takes effect on the next size or bounds computation.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.QuietZoneTopOutOfRange);
				}
				_quietZoneTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the distance between the starting coordinates of the barcode and the position of the bar code.
		/// </summary>
		[LocalizedDescription("Desc_Barcode_QuietZoneBottom")]
		[Category("Appearance")]
		[Browsable(false)]
		public float QuietZoneBottom
		{
			get { return _quietZoneBottom; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.QuietZoneBottomOutOfRange);
				}
				_quietZoneBottom = value;
			}
		}

		/// <summary>
		/// Gets or sets the distance between the starting coordinates of the barcode and the position of the bar code.
		/// </summary>
		[LocalizedDescription("Desc_Barcode_QuietZoneLeft")]
		[Category("Appearance")]
		[Browsable(false)]
		public float QuietZoneLeft
		{
			get { return _quietZoneLeft; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.QuietZoneLeftOutOfRange);
				}
				_quietZoneLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the distance between the starting coordinates of the barcode and the position of the bar code.
		/// </summary>
		[LocalizedDescription("Desc_Barcode_QuietZoneRight")]
		[Category("Appearance")]
		[Browsable(false)]
		public float QuietZoneRight
		{
			get { return _quietZoneRight; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.QuietZoneRightOutOfRange);
				}
				_quietZoneRight = value;
			}
		}
		#endregion // Properties

		#region Supplement Barcode Properties

		/// <summary>
		/// Gets or sets the barcode's supplement bar height.
		/// </summary>
		/// <remarks>
		/// This is usually somewhat shorter than the main bar code's height.
		/// </remarks>
		[DefaultValue(0f)]
		[Category("Appearance")]
		[Browsable(false)]
		public float SupplementBarHeight
		{
			get { return _supplementBarHeight; }
			set
			{
				// A value of 0 lets SplitBarcodesBounds give the supplement the full bar height; a
				// non-zero value caps it in twips.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.BarHeightOutOfRange);
				}
				_supplementBarHeight = value;
			}
		}

		/// <summary>
		/// The place to put the supplement barcode's text output.
		/// </summary>
		[DefaultValue(BarCodeCaptionPosition.Above)]
		[Category("Appearance")]
		[Browsable(false)]
		public BarCodeCaptionPosition SupplementCaptionPosition
		{
			get { return _supplementCaptionPos; }
			set
			{
				// The supplement's caption position is applied to the engine only while the
				// supplement is drawn in RenderBarEngine, and then the main position is restored.
				_supplementCaptionPos = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the string which describe in the barcode's supplement bar.
		/// </summary>
		[DefaultValue("")]
		[Category("Data")]
		[Localizable(true)]
		[Browsable(false)]
		public string SupplementText
		{
			get { return _supplementText; }
			set
			{
				// RenderBarEngine treats a non-empty value as the request to draw a supplement
				// when the style allows one.
				_supplementText = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the supplement's data field.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(DataFieldConverter))]
		[Category("Data")]
		[Browsable(false)]
		public string SupplementDataField
		{
			get { return _supplementDataField; }
			set
			{
				_supplementDataField = value;
				UpdateContentSize();
			}
		}

		/// <summary>
		/// Gets or sets the space between the barcode and its supplement bar.
		/// </summary>
		[DefaultValue(0f)]
		[Category("Layout")]
		[Browsable(false)]
		public float SupplementSpacing
		{
			get { return _supplementSpacing; }
			set
			{
				// Negative spacing is clamped to 0 instead of throwing, unlike the other
				// supplement setters.
				if (value < 0)
				{
					value = 0f;
				}
				_supplementSpacing = value;
			}
		}
		#endregion // Supplement Barcode Properties

		#region Barcode Options Properties
		/// <summary>
		/// Gets or sets Code 49 options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Code49Options Code49
		{
			// Each options kind is exposed twice. The object property is hidden from designer
			// serialization, and its string twin is the one persisted. The string setter builds a
			// fresh options object and bypasses any rules in the object setter.
			get { return _code49Options; }
			set { _code49Options = value; }
		}
		/// <summary>
		/// Gets or sets Code49 options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Code49Options
		{
			get { return _code49Options.ToString(); }
			set { _code49Options = new Code49Options(value); }
		}

		private bool ShouldSerializeCode49()
		{
			// The component model finds ShouldSerializeX and ResetX by name for property X. Here
			// Code 49 counts as changed when a group number is set or grouping is on.
			return Code49.Group != 0 || Code49.Grouping;
		}

		private void ResetCode49()
		{
			// Reset replaces the options object rather than clearing it, so any caller still
			// holding the old object no longer affects the control.
			Code49 = new Code49Options();
		}

		/// <summary>
		/// Gets or sets QR Code options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public QRCodeOptions QRCode
		{
			get { return _qrOptions; }
			set
			{
				// If _barcodeStyle is QRCode, the base-class property value is not changed.
				if (_barcodeStyle == BarCodeStyle.GS1QRCode)
				{
					if (value.Connection || value.Model != QRCodeModel.Model2)
					{
						value.Model = QRCodeModel.Model2;
						value.Connection = false;
						// For example, a Model1 value with Version 5, assigned while the stored
						// options have Version 3, is stored as Model2, unconnected, Version 3,
						// ConnectionNumber 0.
						value.Version = _qrOptions?.Version ?? -1;
					}

					value.ConnectionNumber = 0;
				}
				_qrOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets QR Code options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string QRCodeOptions
		{
			get { return _qrOptions.ToString(); }
			// This setter does not apply the GS1QRCode coercion. The Style setter reapplies it
			// through the QRCode self-assignment.
			set { _qrOptions = new QRCodeOptions(value); }
		}

		private bool ShouldSerializeQRCode()
		{
			// Reports a change when any field differs from the listed defaults: unconnected,
			// default encoding, level L, automatic mask, Model2 and Version −1.
			return !(QRCode.Connection == false
				&& QRCode.ConnectionNumber == 0
				&& QRCode.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage
				&& QRCode.ErrorLevel == QRCodeErrorLevel.L
				&& QRCode.Mask == QRCodeMask.Auto
				&& QRCode.Model == QRCodeModel.Model2
				&& QRCode.Version == -1);
		}

		private void ResetQRCode()
		{
			QRCode = new QRCodeOptions();
		}

		/// <summary>
		/// Gets or sets Micro QR Code options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MicroQRCodeOptions MicroQRCode
		{
			get { return _microQrOptions; }
			set { _microQrOptions = value; }
		}

		/// <summary>
		/// Gets or sets Micro QR Code options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MicroQRCodeOptions
		{
			get { return _microQrOptions.ToString(); }
			set { _microQrOptions = new MicroQRCodeOptions(value); }
		}

		private bool ShouldSerializeMicroQRCode()
		{
			// Micro QR counts as unchanged only with the default code page, level L, automatic
			// mask and automatic version.
			return !(MicroQRCode.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage
				&& MicroQRCode.ErrorLevel == MicroQRCodeErrorLevel.L
				&& MicroQRCode.Mask == MicroQRCodeMask.Auto
				&& MicroQRCode.Version == MicroQRVersion.Auto);
		}

		private void ResetMicroQRCode()
		{
			MicroQRCode = new MicroQRCodeOptions();
		}

		/// <summary>
		/// Gets or sets PDF417 options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PDF417Options PDF417
		{
			get { return _pdf417Options; }
			set { _pdf417Options = value; }
		}

		/// <summary>
		/// Gets or sets PDF417 options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string PDF417Options
		{
			get { return _pdf417Options.ToString(); }
			set { _pdf417Options = new PDF417Options(value); }
		}

		private bool ShouldSerializePDF417()
		{
			// PDF417 uses −1 for automatic column, row and error level. Any explicit value, or a
			// non-Normal type, marks the options as changed.
			return !(PDF417.Column == -1
				&& PDF417.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage
				&& PDF417.ErrorLevel == -1
				&& PDF417.Row == -1
				&& PDF417.Type == PDF417Type.Normal);
		}

		private void ResetPDF417()
		{
			PDF417 = new PDF417Options();
		}

		/// <summary>
		/// Gets or sets MicroPDF417 options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MicroPDF417Options MicroPDF417
		{
			get { return _microPDF417Options; }
			set { _microPDF417Options = value; }
		}

		/// <summary>
		/// Gets or sets MicroPDF417 options.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MicroPDF417Options
		{
			get { return _microPDF417Options.ToString(); }
			set { _microPDF417Options = new MicroPDF417Options(value); }
		}

		private bool ShouldSerializeMicroPDF417()
		{
			// MicroPDF417 is at its defaults only with automatic compaction, the default code
			// page, zero file id, segment count and index, and automatic column-first version.
			return !(MicroPDF417.CompactionMode == MicroPDF417SymbolCompactionMode.Auto
				&& MicroPDF417.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage
				&& MicroPDF417.FileID == 0
				&& MicroPDF417.SegmentCount == 0
				&& MicroPDF417.SegmentIndex == 0
				&& MicroPDF417.Version == MicroPDF417SymbolVersion.ColumnPriorAuto);
		}

		private void ResetMicroPDF417()
		{
			MicroPDF417 = new MicroPDF417Options();
		}

		/// <summary>
		/// Gets or sets GS1 Composite options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GS1CompositeOptions GS1Composite
		{
			get { return _gs1CompositeOptions; }
			set { _gs1CompositeOptions = value; }
		}

		/// <summary>
		/// Gets or sets the GS1 Composite options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string GS1CompositeOptions
		{
			get { return _gs1CompositeOptions.ToString(); }
			set { _gs1CompositeOptions = new GS1CompositeOptions(value); }
		}
	
		private bool ShouldSerializeGS1Composite()
		{
			// Either a composite type or a non-empty composite value is enough to persist. Drawing
			// a composite needs both, as IsCompositeBarcode shows.
			return GS1Composite.Type != GS1CompositeType.None || !string.IsNullOrEmpty(GS1Composite.Value);
		}
	
		private void ResetGS1Composite()
		{
			GS1Composite = new GS1CompositeOptions();
		}

		/// <summary>
		/// Gets or sets Code 128 options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Code128Options Code128
		{
			get { return _code128Options; }
			set { _code128Options = value; }
		}

		/// <summary>
		/// Gets or sets Code 128 options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Code128Options
		{
			get { return _code128Options.ToString(); }
			set { _code128Options = new Code128Options(value); }
		}

		private bool ShouldSerializeCode128()
		{
			// All three Code 128 adjustments default to 0. GetBarEngine converts ModuleSize and
			// BarAdjust from device pixels to twips.
			return !(Code128.BarAdjust == 0
				&& Code128.Dpi == 0
				&& Code128.ModuleSize == 0);
		}

		private void ResetCode128()
		{
			Code128 = new Code128Options();
		}

		/// <summary>
		/// Gets or sets RSS Expanded Stacked options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RssExpandedStackedOptions RssExpandedStacked
		{
			get { return _rssExpandedStackedOptions; }
			set { _rssExpandedStackedOptions = value; }
		}

		/// <summary>
		/// Gets or sets RSS Expanded Stacked options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RssExpandedStackedOptions
		{
			get { return _rssExpandedStackedOptions.ToString(); }
			set { _rssExpandedStackedOptions = new RssExpandedStackedOptions(value); }
		}

		private bool ShouldSerializeRssExpandedStacked()
		{
			// Two rows is the default for RSS Expanded Stacked. Any other row count marks the
			// options as changed.
			return !(RssExpandedStacked.RowCount == 2);
		}

		private void ResetRssExpandedStacked()
		{
			RssExpandedStacked = new RssExpandedStackedOptions();
		}

		/// <summary>
		/// Gets or sets DataMatrix options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataMatrixOptions DataMatrix
		{
			get { return _dataMatrixOptions; }
			set
			{
				// If the value of Style property is BarCodeStyle.GS1DataMatrix,
				// EccMode, Ecc200SymbolSize, Ecc200EncodingMode cannot be set to any value other than the default value.
				if (_barcodeStyle == BarCodeStyle.GS1DataMatrix)
				{
					if (value.EccMode != DataMatrixEccMode.ECC200)
					{
						value.EccMode = DataMatrixEccMode.ECC200;
						value.Ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
						value.Ecc200EncodingMode = DataMatrixEcc200EncodingMode.ASCII;
					}
				}

				_dataMatrixOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets DataMatrix options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string DataMatrixOptions
		{
			get { return _dataMatrixOptions.ToString(); }
			set { _dataMatrixOptions = new DataMatrixOptions(value); }
		}

		private bool ShouldSerializeDataMatrix()
		{
			// Every listed DataMatrix field must be at its default for the options to count as
			// unchanged, including ECC200 mode and no structured append.
			return !(DataMatrix.Ecc000_140SymbolSize == DataMatrixEcc000_140SymbolSize.Auto
				&& DataMatrix.Ecc200EncodingMode == DataMatrixEcc200EncodingMode.Auto
				&& DataMatrix.Ecc200SymbolSize == DataMatrixEcc200SymbolSize.SquareAuto
				&& DataMatrix.EccMode == DataMatrixEccMode.ECC200
				&& DataMatrix.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage
				&& DataMatrix.FileIdentifier == 0
				&& DataMatrix.StructureNumber == 0
				&& DataMatrix.StructuredAppend == false);
		}

		private void ResetDataMatrix()
		{
			DataMatrix = new DataMatrixOptions();
		}

		/// <summary>
		/// Gets or sets MaxiCode options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MaxiCodeOptions MaxiCode
		{
			get { return _maxiCodeOptions; }
			set { _maxiCodeOptions = value; }
		}

		/// <summary>
		/// Gets or sets MaxiCode options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MaxiCodeOptions
		{
			get { return _maxiCodeOptions.ToString(); }
			set { _maxiCodeOptions = new MaxiCodeOptions(value); }
		}

		private bool ShouldSerializeMaxiCode()
		{
			// MaxiCode is considered default only in Mode 4.
			return !(MaxiCode.Mode == MaxiCodeMode.Mode4);
		}

		private void ResetMaxiCode()
		{
			MaxiCode = new MaxiCodeOptions();
		}

		/// <summary>
		/// Gets or sets Aztec options.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AztecOptions Aztec
		{
			get { return _aztecOptions; }
			set { _aztecOptions = value; }
		}

		/// <summary>
		/// Gets or sets Aztec options as a string value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AztecOptions
		{
			get { return _aztecOptions.ToString(); }
			set { _aztecOptions = new AztecOptions(value); }
		}

		private bool ShouldSerializeAztec()
		{
			// Aztec defaults are error correction 33, layers 0 (automatic) and the default code
			// page.
			return !(Aztec.ErrorCorrection == 33
				&& Aztec.Layers == 0
				&& Aztec.EncodingCodePage == BarCodeOptionsBase.DEFAULT_ENCODING.CodePage);
		}

		private void ResetAztec()
		{
			Aztec = new AztecOptions();
		}

		#endregion // Barcode Options

		/// <summary>
		/// Divides the available length between the main symbol and its supplement in proportion to
		/// their text lengths, after removing the spacing. Bounds are in twips. For example, width
		/// 2880, spacing 144, 13-character main text and 5-character supplement give 2736 × 13/18 =
		/// 1976 and 760.
		/// </summary>
		internal void SplitBarcodesBounds(string text1, string text2, RectangleF bounds, out RectangleF bounds1, out RectangleF bounds2)
		{
			bounds1 = bounds;
			bounds2 = bounds;

			float sup_spacing = SupplementSpacing * TwipsPerInch;
			float sup_height = SupplementBarHeight * TwipsPerInch;

			float width = (IsVertical ? bounds.Height : bounds.Width) - sup_spacing;
			// Spacing longer than the available length yields two empty rectangles instead of
			// negative widths.
			if (width < 0)
			{
				bounds1 = RectangleF.Empty;
				bounds2 = RectangleF.Empty;
				return;
			}

			// RenderBarEngine calls this only when SupplementText is non-empty, so the divisor is
			// at least 1.
			var divide_ratio = ((float)text1.Length) / (text1.Length + text2.Length);
			var width1 = width * divide_ratio;
			var width2 = width - width1;
			if (IsVertical)
			{
				bounds1.Height = width1;
				bounds2.Height = width2;
				if (sup_height != 0)
				{
					bounds2.Width = Math.Min(bounds2.Width, sup_height);
				}

				// At 90° the supplement follows the main symbol downward. At any other vertical
				// rotation the supplement comes first, and it is shifted right so that its edge
				// lines up with the main symbol when its height is capped.
				if (_barcodeRotation == Rotation.Rotate90Degrees)
				{
					bounds2.Y = bounds1.Bottom + sup_spacing;
				}
				else
				{
					bounds1.Y = bounds2.Bottom + sup_spacing;
					bounds2.X += bounds1.Width - bounds2.Width;
				}
			}
			else
			{
				bounds1.Width = width1;
				bounds2.Width = width2;
				if (sup_height != 0)
				{
					bounds2.Height = Math.Min(bounds2.Height, sup_height);
				}

				// With no rotation the supplement sits to the right, dropped so that its bottom
				// lines up with the main bars when its height is capped. Other horizontal
				// rotations put it on the left.
				if (_barcodeRotation == Rotation.None)
				{
					bounds2.X = bounds1.Right + sup_spacing;
					bounds2.Y += bounds1.Height - bounds2.Height;
				}
				else
				{
					bounds1.X = bounds2.Right + sup_spacing;
				}
			}
		}

		protected override GrapeCity.ActiveReports.Document.Section.ControlType ControlType
		{
			get { return ControlType.Barcode; }
		}

		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			// The control's bounds are the whole background rectangle moved by the page offset.
			// startPos and endPos are not used.
			RectangleF bgBounds = GetBgBounds();
			bgBounds.Offset(pageOffset);
			return bgBounds;
		}

		void IRenderableItem.SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			// Clearing cache when the style sheet is set
			_cachedLineHeight = 0f;
		}

		void IRenderableItem.SetDefaultBoundValue(object val)
		{
			// Writes the field directly, so binding during rendering does not trigger a resize. A
			// null or DBNull value becomes an empty string, which makes Render skip drawing.
			if (val == null || val is DBNull)
			{
				_text = "";
				return;
			}
			_text = val.ToString();
		}

		void IRenderableItem.SetSecondaryBoundValue(object val)
		{
			// A null or DBNull value clears the supplement, so RenderBarEngine draws no supplement
			// for that record.
			if (val == null || val is DBNull)
			{
				_supplementText = "";
				return;
			}
			_supplementText = val.ToString();
		}

		void IRenderableItem.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// The background is filled before the empty-text check, so a control without data
			// still shows its back color.
			RectangleF devBgRect = GetBgBounds();
			devBgRect.Offset(pageOffset);
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				page.BackColor = BackColor;
				page.FillRect(devBgRect);
			}

			RectangleF bounds = GetBarcodeBounds();
			bounds.Offset(pageOffset);

			if (string.IsNullOrEmpty(TextToRender))
				return;

			try
			{
				// Clipping is applied only when a caption is shown, which keeps the caption text
				// inside the barcode area. The finally block restores the clip under the same
				// condition, so each SaveClip has a matching RestoreClip.
				if (_captionPos != BarCodeCaptionPosition.None)
				{
					page.SaveClip();
					page.IntersectClip(bounds);
				}

				// RenderImpl and the engine work in twips, so the page-unit bounds are multiplied
				// by 1440 on every side.
				var beforeDrawing = new RectangleF(bounds.X * TwipsPerInch, bounds.Y * TwipsPerInch, bounds.Width * TwipsPerInch, bounds.Height * TwipsPerInch);

				RenderImpl(beforeDrawing,
					bnds =>
					{
						// Cross-platform mode draws MaxiCode through an image device. Every other
						// case uses the page drawing device, and each is built for the rectangle
						// the engine asks for.
						if (CompatibilityMode == CompatibilityModes.CrossPlatform && Style == BarCodeStyle.MaxiCode)
							return new ImageDrawingDevice(TextLayout, page,
								ToTextAlign(Alignment), Font, ForeColor, (GrapeCity.ActiveReports.BarCodes.Direction)_barcodeRotation, bnds);
						return new GrapeCity.ActiveReports.BarCodes.Drawing.PageDrawingDevice(TextLayout, page,
							ToTextAlign(Alignment), Font, ForeColor, (GrapeCity.ActiveReports.BarCodes.Direction)_barcodeRotation, bnds);
					},
					() => RenderError(page, Resources.ErrBarcodeFit, Color.White, Color.Black, devBgRect));
			}
			catch (Exception ex)
			{
				// Any exception from drawing is shown as black text on white over the full
				// background. The area-too-small callback instead draws white text on black.
				string errMsg = GetErrorMessage(ex);
				this.RenderError(page, errMsg, Color.Black, Color.White, devBgRect);
			}
			finally
			{
				if (_captionPos != BarCodeCaptionPosition.None)
				{
					page.RestoreClip();
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetErrorMessage(Exception innerExp)
		{
			// Any exception that is not a BarCodeException maps to the generic invalid-data
			// message.
			var exp = innerExp as BarCodeException;
			if (exp == null)
			{
				return Resources.BarCodeErrorInvalidData;
			}

			return GetBarCodeExceptionMessage(exp);
		}

		/// <summary>
		/// Returns error message for barcode exception.
		/// </summary>
		private static string GetBarCodeExceptionMessage(BarCodeException exception)
		{
			// The key is "Error_" followed by the exception's error code; for example, code 5
			// looks up "Error_5". A missing or empty entry falls back to the generic message.
			var error = GrapeCity.ActiveReports.AR.BarCodes.Resources.Resources.ResourceManager
				.GetString("Error_" + exception.ErrorCode);

			if (string.IsNullOrEmpty(error))
			{
				return Resources.BarCodeErrorInvalidData;
			}

			// Error message format string may contain placeholders that should
			// be arguments for 'String.Format()'.
			if (exception.Data.Contains("MessageFormattingArguments"))
			{
				// The arguments stored in the exception's Data fill the placeholders. Without that
				// entry the format string is returned unformatted.
				error = string.Format(error,
					(object[])exception.Data["MessageFormattingArguments"]);
			}

			return error;
		}

		private void RenderError(DrawCanvas page, string errMsg, Color fc, Color bc, RectangleF devBgRect)
		{
			// The canvas keeps its text state between controls, so every setting that could
			// distort the message is reset before filling the background and drawing left-aligned,
			// word-wrapped text in the control's Font.
			page.CharacterSpacing = 0;
			page.LineSpacing = 0;
			page.TextAngle = 0;
			page.TextRenderHint = TextRenderHint.None;
			page.VerticalTextAlignment = VerticalTextAlignment.Top;
			page.VerticalText = false;
			page.RightToLeft = false;
			page.WrapMode = WrapMode.WordWrap;
			page.TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
			page.BackColor = bc;
			page.FillRect(devBgRect);
			page.Font = Font;
			page.ForeColor = fc;
			page.DrawText(errMsg, devBgRect);
		}

		private bool IsCompositeBarcode()
		{
			// A composite needs both a type and a non-empty value, and only RSS-14 Stacked and RSS
			// Limited take the composite path in this method.
			if (_gs1CompositeOptions.Type == GS1CompositeType.None
				|| string.IsNullOrEmpty(_gs1CompositeOptions.Value))
			{
				return false;
			}
			switch (_barcodeStyle)
			{
				case BarCodeStyle.RSS14Stacked:
				case BarCodeStyle.RSSLimited:
					return true;
				default:
					return false;
			}
		}

		private int GetCompositeColumn()
		{
			// Returns the column count given to the composite component for each RSS style: 2, 3
			// or 4, or 0 for any other style.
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
			// Sets the style only for CCA or CCB. The fixed module size of 200 is a starting value
			// that RenderImpl overwrites with the shared module width it computes.
			var result = _barEngineDependent ?? (_barEngineDependent = new BarEngine(ForceEan13BarcodeChecksumCaption));
			switch (_gs1CompositeOptions.Type)
			{
				case GS1CompositeType.CCA:
					result.Style = BarEngine.BarStyle.cbsCCA;
					break;
				case GS1CompositeType.CCB:
					result.Style = BarEngine.BarStyle.cbsCCB;
					break;
			}

			result.GS1CompositeColumn = GetCompositeColumn();
			result.IsAutoModuleSize = false;
			result.FixedModuleSize = 200.0;  // ModuleSize of Gs1
			return result;
		}

		/// <summary>
		/// Provides a method for rendering the barcode.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenderImpl(RectangleF bounds, Func<RectangleF, IDrawingDevice> createDevice, Action renderError)
		{

			// The composite component and the linear symbol are sized together so that they share
			// one module width and line up. The composite value goes first in both arrays, so
			// bounds_list[0] belongs to the composite engine.
			if (IsCompositeBarcode())
			{
				var depEngine = GetBarEngineDependent();
				var engine = GetBarEngine();
				var barEngines = new[] { depEngine, engine };
				var texts = new[] { _gs1CompositeOptions.Value, TextToRender };

				// Bounds are rotated into unrotated orientation before layout, because the
				// composite size calculation works on an upright rectangle.
				bounds = Rotate(bounds);
				// The line height is in control units and is scaled to twips to match the bounds.
				var fontHeight = CalculateFontHeight() * TwipsPerInch; //LineHeight need for multiple Lines

				RectangleF[] bounds_list;
				double mod_width;
				BarEngine.CalculateCompositeBarcodeSize(bounds, (Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition)CaptionPosition, fontHeight, (GrapeCity.ActiveReports.BarCodes.Direction)_barcodeRotation, barEngines, texts,
					false, out bounds_list, out mod_width);
				depEngine.FixedModuleSize = mod_width;
				engine.FixedModuleSize = mod_width;
				
				// With the caption Above, the composite component at the top prints the main
				// symbol's caption text and the main symbol prints none. With the caption Below,
				// only the main symbol shows it.
				switch (CaptionPosition)
				{
					case BarCodeCaptionPosition.Above:
						depEngine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.Above;
						depEngine.CaptionAlign = engine.CaptionAlign;
						depEngine.CompositeCaptionLabel = engine.GetCaption(TextToRender);
						engine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.None;
						break;
					case BarCodeCaptionPosition.Below:
						depEngine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.None;
						engine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.Below;
						break;
					case BarCodeCaptionPosition.None:
						depEngine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.None;
						engine.CaptionPos = Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.None;
						break;
				}

				var depBounds = bounds_list[0];
				var engBounds = bounds_list[1];

				// The main symbol is drawn before the composite component. Each call gets its own
				// device and its own area check.
				RenderBarEngine(engine, engBounds, TextToRender, createDevice, renderError);
				RenderBarEngine(depEngine, depBounds, _gs1CompositeOptions.Value, createDevice, renderError);
			}
			else
			{
				var engine = GetBarEngine();
				RenderBarEngine(engine, bounds, TextToRender, createDevice, renderError);
			}
		}

		private void RenderBarEngine(BarEngine engine, RectangleF bounds, string text, Func<RectangleF, IDrawingDevice> createDevice,
			Action renderError)
		{
			// Supplements are drawn only for EAN/UPC styles with a non-empty SupplementText. The
			// split always uses TextToRender for the main length.
			var s2D = AllowsSupplementBarcode(this.Style) && !string.IsNullOrEmpty(SupplementText);
			RectangleF bounds1;
			var areaTooSmall = false;
			if (s2D)
			{
				RectangleF bounds2;
				SplitBarcodesBounds(TextToRender, SupplementText, bounds, out bounds1, out bounds2);

				engine.CaptionPos = (Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition)SupplementCaptionPosition;
				// For the supplement pass the engine is temporarily given the supplement's caption
				// position and a supplement style chosen by length: exactly 2 characters selects
				// the positional style, any other length the non-positional one. Both are restored
				// after the pass.
				engine.Style = SupplementText.Length == 2 ? BarEngine.BarStyle.cbs2D_Positional : BarEngine.BarStyle.cbs2D_NonPos;
				// The device is created with the unrotated rectangle, and the engine then draws
				// into the rotated one. The using block disposes the device after each pass.
				using (var dev = createDevice(bounds2))
				{
					bounds2 = Rotate(bounds2);

					// Shortening area available for barcode drawing when:
					// caption position of primary barcode is set to Below
					// and secondary barcode doesn't have caption
					// and primary barcode has caption
					if (CaptionPosition == BarCodeCaptionPosition.Below
						&& SupplementCaptionPosition != BarCodeCaptionPosition.Below
						&& !String.IsNullOrEmpty(TextToRender))
					{
						var tsize = dev.MeasureString(TextToRender);
						bounds2.Height -= tsize.Height;
					}

					// Only regular linear styles are checked for fit. If the supplement does not
					// fit, the main symbol is skipped too, and the error callback runs once after
					// both passes.
					areaTooSmall = BarEngine.IsRegularBarcode((BarEngine.BarStyle)_barcodeStyle) && IsAreaTooSmall(dev, engine, SupplementText, bounds2);
					if (!areaTooSmall)
					{
						engine.DrawEx(dev, bounds2, SupplementText);
					}
				}
				engine.CaptionPos = (Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition)CaptionPosition;
				engine.Style = (BarEngine.BarStyle)_barcodeStyle;
			}
			else
			{
				bounds1 = bounds;
			}

			using (var device = createDevice(bounds1))
			{
				// we need rotated bounds to measure the area
				bounds1 = Rotate(bounds1);
				// A supplement that did not fit short-circuits this check, so the main symbol is
				// not measured.
				areaTooSmall = areaTooSmall || (BarEngine.IsRegularBarcode((BarEngine.BarStyle)_barcodeStyle) && IsAreaTooSmall(device, engine, TextToRender, bounds1));
				if (!areaTooSmall)
				{
					engine.DrawEx(device, bounds1, text);
				}
			}

			if (areaTooSmall)
			{
				renderError();
			}
		}

		/// <summary>
		/// Near maps to Left and Far to Right; Center or any other value gives Center. Two
		/// converters are needed because the canvas and the engine caption use different
		/// TextAlignment enums.
		/// </summary>
		private static GrapeCity.ActiveReports.Document.Section.TextAlignment ToTextAlign(StringAlignment a)
		{
			switch (a)
			{
				case StringAlignment.Far:
					return GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
				case StringAlignment.Near:
					return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
				default:
					return GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
			}
		}

		private static GrapeCity.ActiveReports.Drawing.TextAlignment ToCaptionTextAlign(StringAlignment a)
		{
			switch (a)
			{
				case StringAlignment.Far:
					return GrapeCity.ActiveReports.Drawing.TextAlignment.Right;
				case StringAlignment.Near:
					return GrapeCity.ActiveReports.Drawing.TextAlignment.Left;
				default:
					return GrapeCity.ActiveReports.Drawing.TextAlignment.Center;
			}
		}

		/// <summary>
		/// For vertical rotations this swaps width and height around the same center. For example,
		/// (0, 0, 720, 2880) gives h = −1080 and becomes (−1080, 1080, 2880, 720), keeping the
		/// center at (360, 1440).
		/// </summary>
		private RectangleF Rotate(RectangleF a)
		{
			if (IsVertical)
			{
				var h = (a.Width - a.Height) / 2;
				return new RectangleF(a.X + h, a.Y - h, a.Height, a.Width);
			}
			return a;
		}

		/// <summary>
		/// Gets the bounds for the component to be processed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF GetBarcodeBounds()
		{
			// Returns the area left for the bars after the quiet zones, in control units relative
			// to the control's location. The bar height is centered across the remaining
			// thickness.
			float y, x;

			if (IsVertical)
			{
				// When vertical, the control's width carries the symbol's top and bottom quiet
				// zones, and the control's height carries the left and right ones. The rotation
				// decides which zone of each pair comes first.
				var innerHeight = Size.Width - (_quietZoneBottom + _quietZoneTop);
				y = (_barHeight == 0) ? innerHeight : Math.Min(_barHeight, innerHeight);
				float offsetX = m_location.X + (_barcodeRotation == Rotation.Rotate90Degrees ? _quietZoneBottom : _quietZoneTop) + ((innerHeight - y) / 2);
				float offsetY = m_location.Y + (_barcodeRotation == Rotation.Rotate90Degrees ? _quietZoneLeft : _quietZoneRight);
				float width = y;
				x = Size.Height - (_quietZoneLeft + _quietZoneRight);
				return new RectangleF(offsetX, offsetY, width, x);
			}
			// For example, size 1.5 × 0.5, top and bottom zones 0.05 each and BarHeight 0.3 give
			// an inner height of 0.4. Bars start 0.05 + 0.05 = 0.1 below the top. At a non-zero
			// rotation the bottom and right zones lead instead.
			var innerWidth = Size.Height - (_quietZoneBottom + _quietZoneTop);
			y = (_barHeight == 0) ? innerWidth : Math.Min(_barHeight, innerWidth);
			float x_rotationZero = m_location.X + ((_barcodeRotation == Rotation.None) ? _quietZoneLeft : _quietZoneRight);
			float y_rotationZero = m_location.Y + ((_barcodeRotation == Rotation.None) ? _quietZoneTop : _quietZoneBottom) + ((innerWidth - y) / 2);
			float width_rotationZero = Size.Width - (_quietZoneLeft + _quietZoneRight);
			return new RectangleF(x_rotationZero, y_rotationZero, width_rotationZero, y);
		}

		/// <summary>
		/// Get the bounds of the background.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF GetBgBounds()
		{
			// In both branches the offsets work out to zero, so the result is the control's own
			// rectangle. For example, location (1, 2) and size 1.5 × 0.5 give (1, 2, 1.5, 0.5).
			if (IsVertical)
			{
				float height = Size.Width;
				float x2 = m_location.X + (Size.Width - height) / 2;
				float y2 = m_location.Y;
				float width = height;
				float x = Size.Height;
				return new RectangleF(x2, y2, width, x);
			}
			float width2 = Size.Height;
			float x3 = m_location.X;
			float y3 = m_location.Y + (Size.Height - width2) / 2;
			float width_rotationZero = Size.Width;
			float x_rotationZero = width2;
			return new RectangleF(x3, y3, width_rotationZero, x_rotationZero);
		}

		private void UpdateContentSize()
		{
			// An empty caption delta means only the engine-computed size is applied.
			UpdateContentSize(SizeF.Empty);
		}

		private void UpdateContentSize(SizeF captionSize)
		{
			// Auto-sizing is skipped when it is off, when the control is not in a SectionReport,
			// and while that report is initializing, so loading a layout never resizes controls.
			if (!AutoSize)
			{
				return;
			}

			SectionReport report = m_theReport as SectionReport;

			if (report == null || report.Initializing)
			{
				return;
			}

			_sizeChangingLatch.ExecuteIfOpen(() =>
			{
				// The current size is the available area for the engine. The new size is the
				// content size plus the caption delta, which can be negative when a caption is
				// removed.
				SizeF barcodeSize = GetAdjustedBarcodeSize(Size);
				Size = new SizeF(barcodeSize.Width + captionSize.Width, barcodeSize.Height + captionSize.Height);
			});
		}

		private SizeF GetAdjustedBarcodeSize(SizeF size)
		{
			try
			{
				// The quiet zones are removed before measuring and added back afterwards, so the
				// engine only measures the symbol itself.
				var zoneHor = _quietZoneLeft + _quietZoneRight;
				var zoneVer = _quietZoneTop + _quietZoneBottom;

				// The area is turned into unrotated orientation and converted to twips. For
				// example, 1.5 × 0.5 with no zones becomes 2160 × 720.
				var rs = ReportUtilities.Scale(GetRotatedSize(size.Width - zoneHor,
					size.Height - zoneVer), TwipsPerInch);

				SizeF res;
				if (IsCompositeBarcode())
				{
					// Sizes of Gs1 composite bar and second bar must be the same vertical size.
					var depEngine = GetBarEngineDependent();
					var engine = GetBarEngine();
					var barEngines = new[] { depEngine, engine };
					var texts = new[] { _gs1CompositeOptions.Value, TextToRender };

					RectangleF[] bounds_list;
					double mod_width;
					// Composite sizing is done without caption and with zero font height, so the
					// caption extent is left to CaptionPosition's delta.
					res = BarEngine.CalculateCompositeBarcodeSize(
						new RectangleF(new PointF(0, 0), rs), Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition.None, 0, (GrapeCity.ActiveReports.BarCodes.Direction)_barcodeRotation, barEngines,
						texts, true, out bounds_list, out mod_width);
				}
				else
				{
					var engine = GetBarEngine();
					// The single-symbol path measures Text or ValueBinary directly, not
					// TextToRender.
					res = engine.Mode == BarEngine.EncodingMode.Binary
						? engine.CalculateSize(ValueBinary, rs)
						: engine.CalculateSize(Text, rs);
				}
				// An empty result means the engine could not size the content, and the current
				// size is kept.
				if (res.IsEmpty)
				{
					return size;
				}

				// 1440 / 2073600 equals 1/1440, which turns twips back into control units. For
				// example, 1440 × 720 becomes 1.0 × 0.5, which then gets the quiet zones and
				// rotation back.
				res = ReportUtilities.Scale(res, 1440 / 2073600.0f);
				return GetRotatedSize(res.Width + zoneHor, res.Height + zoneVer);
			}
			catch
			{
				return size;
			}
		}

		private SizeF GetRotatedSize(float width, float height)
		{
			// Swapping is its own inverse, so the same call maps both into and out of the
			// unrotated orientation.
			if (IsVertical)
			{
				return new SizeF(height, width);
			}

			return new SizeF(width, height);
		}

		/// <summary>
		/// Gets barengine instance.
		/// </summary>
		private BarEngine GetBarEngine()
		{
			// The options objects are mutable and handed out by their getters, so everything is
			// copied onto the engine on every call. Changes made through those objects take effect
			// on the next sizing or render.
			var result = _barEngine ?? (_barEngine = new BarEngine(ForceEan13BarcodeChecksumCaption));
			result.BarWidth = (_barWidth * STANDARD_BARWIDTH) * TwipsPerInch;
			result.CaptionGrouping = CaptionGrouping;
			result.CaptionPos = (Extensibility.Rendering.Components.Barcode.BarCodeCaptionPosition)CaptionPosition;
			result.CaptionAlign = ToCaptionTextAlign(Alignment);
			// Binary mode is chosen whenever the array is non-null, even when it is empty.
			result.Mode = (_valueBinary == null) ? BarEngine.EncodingMode.Char : BarEngine.EncodingMode.Binary;
			result.Style = (BarEngine.BarStyle)_barcodeStyle;
			result.PDF417Col = _pdf417Options.Column;
			result.PDF417Row = _pdf417Options.Row;
			result.PDF417ErrorLevel = _pdf417Options.ErrorLevel;
			result.PDF417Type = (int)_pdf417Options.Type;
			result.PDF417Encoding = System.Text.Encoding.GetEncoding(_pdf417Options.EncodingCodePage);
			result.MicroPDF417CompactionMode = _microPDF417Options.CompactionMode;
			result.MicroPDF417FileID = _microPDF417Options.FileID;
			result.MicroPDF417SegmentCount = _microPDF417Options.SegmentCount;
			result.MicroPDF417SegmentIndex = _microPDF417Options.SegmentIndex;
			result.MicroPDF417Version = _microPDF417Options.Version;
			result.MicroPDF417Encoding = System.Text.Encoding.GetEncoding(_microPDF417Options.EncodingCodePage);
			var isComposite = IsCompositeBarcode();
			result.GS1CompositeType = isComposite ? _gs1CompositeOptions.Type : GS1CompositeType.None;
			// Composite symbols use a fixed module size, which RenderImpl replaces with the shared
			// computed width. All other symbols size their modules automatically.
			result.IsAutoModuleSize = !isComposite;
			result.FixedModuleSize = 200.0;  // ModuleSize of Gs1
			result.QRCodeModel = (int)_qrOptions.Model;
			result.QRCodeMask = (int)_qrOptions.Mask;
			result.QRVersion = _qrOptions.Version;
			result.QRConnection = _qrOptions.Connection;
			result.QRConnectionNo = _qrOptions.ConnectionNumber;
			result.QRErrorLevel = (int)_qrOptions.ErrorLevel;
			result.QRCodeEncoding = System.Text.Encoding.GetEncoding(_qrOptions.EncodingCodePage);
			result.microQRMask = (int)_microQrOptions.Mask;
			result.microQRVersion = (int)_microQrOptions.Version;
			result.microQRErrorLevel = (int)_microQrOptions.ErrorLevel;
			result.microQREncoding = _microQrOptions.EncodingCodePage;
			result.Code49Group = _code49Options.Group;
			result.Code49Grouping = _code49Options.Grouping;
			result.CheckSum = CheckSumEnabled;
			result.Code128Dpi = _code128Options.Dpi;
			// ModuleSize and BarAdjust are given in device pixels and converted to twips at the
			// device's horizontal DPI. For example, ModuleSize 2 at 96 DPI gives 2 × 1440 / 96 =
			// 30, truncated to an int.
			result.Code128ModuleSize = (int)(_code128Options.ModuleSize * TwipsPerInch / DeviceInfo.DpiX);
			result.Code128BarAdjust = (int)(_code128Options.BarAdjust * TwipsPerInch / DeviceInfo.DpiX);
			result.RSSRowCount = _rssExpandedStackedOptions.RowCount;
			result.DataMatrixEcc000_140SymbolSize = _dataMatrixOptions.Ecc000_140SymbolSize;
			result.DataMatrixEcc200EncodingMode = _dataMatrixOptions.Ecc200EncodingMode;
			result.DataMatrixEcc200SymbolSize = _dataMatrixOptions.Ecc200SymbolSize;
			result.DataMatrixEccMode = _dataMatrixOptions.EccMode;
			result.DataMatrixFileIdentifier = _dataMatrixOptions.FileIdentifier;
			result.DataMatrixStructureNumber = _dataMatrixOptions.StructureNumber;
			result.DataMatrixStructuredAppend = _dataMatrixOptions.StructuredAppend;
			result.DataMatrixEncoding = System.Text.Encoding.GetEncoding(_dataMatrixOptions.EncodingCodePage);
			result.MaxiCodeMode = _maxiCodeOptions.Mode;
			result.AztecErrorCorrection = _aztecOptions.ErrorCorrection;
			result.AztecLayers = _aztecOptions.Layers;
			result.AztecEncoding = System.Text.Encoding.GetEncoding(_aztecOptions.EncodingCodePage);
			result.NWRatio = _nwRatio;
			return result;
		}

		private static bool AllowsSupplementBarcode(BarCodeStyle style)
		{
			// Only EAN-8, EAN-13, UPC-A, UPC-E0 and UPC-E1 accept a supplement symbol; every other
			// style returns false.
			switch (style)
			{
				case BarCodeStyle.EAN_8:
				case BarCodeStyle.EAN_13:
				case BarCodeStyle.UPC_A:
				case BarCodeStyle.UPC_E0:
				case BarCodeStyle.UPC_E1:
					return true;
			}
			return false;
		}

		internal static bool IsAreaTooSmall(IDrawingDevice dev, BarEngine engine, string text, RectangleF bounds)
		{
			// The bars are always measured, but only an explicit BarWidth can fail the check. For
			// example, a measured width of 3000 in 2880-wide bounds returns true when BarWidth >
			// 0; with BarWidth 0 the result is always false.
			var barWidth = engine.MeasureBarWidth(dev, bounds, text);
			return engine.BarWidth > 0 && barWidth > bounds.Width;
		}

		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			// A zero placeholder that QuickLoad reads and discards. The fields that follow must be
			// read back in exactly this order and with the same widths.
			binWriter.Write((uint)0);
			binWriter.Write((Int16)Alignment);
			binWriter.Write(_barWidth);
			binWriter.Write((Int16)_barcodeRotation);
			binWriter.Write((Int16)_barcodeStyle);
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

			// The array is stored with a length prefix. Null and empty both write a length of 0
			// and no bytes, and both load back as null.
			var valueLen = (_valueBinary == null) ? 0 : _valueBinary.Length;
			binWriter.Write(valueLen);
			if ((_valueBinary != null) && (_valueBinary.Length != 0))
			{
				binWriter.Write(_valueBinary);
			}
			// The options objects, Font, AutoSize and SupplementDataField are not written by this
			// method, so this round trip does not restore them.
			binWriter.Write(_cachedLineHeight);
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			base.QuickLoad(binReader);
			// Discards the placeholder written by QuickSave.
			binReader.ReadUInt32();
			Alignment = (StringAlignment)binReader.ReadInt16();
			// Fields are set directly, which skips setter validation, GS1 coercion and auto-sizing
			// while loading.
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

			var valueLen = binReader.ReadInt32();
			_valueBinary = (valueLen > 0) ? binReader.ReadBytes(valueLen) : null;
			_cachedLineHeight = binReader.ReadSingle();
		}

		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base call, so it is present even when the
			// base writer fails.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Barcode");

			if (!base.WriteXml(controlNode))
			{
				return false;
			}

			// Only values that differ from their defaults are written. ReadXml resets every field
			// to its default before reading, so a missing attribute restores the default.
			if (Alignment != DefaultAlignment)
			{
				ReportUtilities.WriteI4Attr(controlNode, "Alignment", (int)Alignment);
			}

			// Both Transparent and Empty count as "no back color" and are left out. On reading, a
			// missing attribute restores Transparent.
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				ReportUtilities.WriteColorAttr(controlNode, "BackColor", BackColor);
			}

			if (_barWidth != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "BarWidth", _barWidth);
			}

			if (_barcodeStyle != BarCodeStyle.Ansi39)
			{
				ReportUtilities.WriteI4Attr(controlNode, "BarStyle", (int)_barcodeStyle);
			}

			if (ForeColor != DefaultForeColor)
			{
				ReportUtilities.WriteColorAttr(controlNode, "ForeColor", ForeColor);
			}

			if (_text?.Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "Text", _text);
			}

			if (_captionPos != DefaultCaptionPosition)
			{
				ReportUtilities.WriteI4Attr(controlNode, "CaptionPos", (int)_captionPos);
			}

			if (_barcodeRotation != DefaultRotation)
			{
				ReportUtilities.WriteI4Attr(controlNode, "Direction", (int)_barcodeRotation);
			}

			if (CheckSumEnabled != true)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "Checksum", CheckSumEnabled);
			}

			if (AutoSize == false)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "AutoSize", false);
			}

			// The check is by reference, so only a font that replaced the initial DefaultFont
			// instance is written.
			if (!ReferenceEquals(_font, DefaultFont))
			{
				ReportUtilities.WriteFontAttr(controlNode, _font);
			}

			string tmpString;
			// Each options object's string form is written only when it is non-empty, and ReadXml
			// builds default options when the attribute is missing.
			if ((tmpString = _qrOptions.ToString()).Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "QRCode", tmpString);
			}

			if ((tmpString = _microQrOptions.ToString()).Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "MicroQRCode", tmpString);
			}

			if ((tmpString = _pdf417Options.ToString()).Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "PDF417", tmpString);
			}

			if ((tmpString = _microPDF417Options.ToString()).Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "MicroPDF417", tmpString);
			}

			if ((tmpString = _code49Options.ToString()).Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "CODE49", tmpString);
			}

			// Code 128 options write their own attributes onto the node.
			_code128Options.WriteXml(controlNode);

			if (!string.IsNullOrEmpty((tmpString = _rssExpandedStackedOptions.ToString())))
			{
				ReportUtilities.WriteStringAttr(controlNode, "RSSExpandedStacked", tmpString);
			}

			if (!string.IsNullOrEmpty(tmpString = _dataMatrixOptions.ToString()))
			{
				ReportUtilities.WriteStringAttr(controlNode, "DataMatrix", tmpString);
			}

			if (!string.IsNullOrEmpty(tmpString = _maxiCodeOptions.ToString()))
			{
				ReportUtilities.WriteStringAttr(controlNode, "MaxiCode", tmpString);
			}

			if (!string.IsNullOrEmpty(tmpString = _aztecOptions.ToString()))
			{
				ReportUtilities.WriteStringAttr(controlNode, "Aztec", tmpString);
			}

			// The composite type and value are stored as separate attributes, and ReadXml rebuilds
			// one options object from both.
			var gs1Type = _gs1CompositeOptions.Type;
			if (gs1Type != GS1CompositeType.None)
			{
				ReportUtilities.WriteI4Attr(controlNode, "GS1CompositeType", (int)gs1Type);
			}

			tmpString = _gs1CompositeOptions.Value;
			if (!string.IsNullOrEmpty(tmpString))
			{
				ReportUtilities.WriteStringAttr(controlNode, "GS1CompositeValue", tmpString);
			}

			if (_barHeight != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "BarHeight", _barHeight);
			}

			if (_quietZoneLeft != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "QuietZoneLeft", _quietZoneLeft);
			}

			if (_quietZoneRight != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "QuietZoneRight", _quietZoneRight);
			}

			if (_quietZoneTop != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "QuietZoneTop", _quietZoneTop);
			}

			if (_quietZoneBottom != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "QuietZoneBottom", _quietZoneBottom);
			}

			if (_nwRatio != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "NWRatio", _nwRatio);
			}

			if (_supplementBarHeight != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "SupplementBarHeight", _supplementBarHeight);
			}

			if (_supplementCaptionPos != DefaultSupplementCaptionPosition)
			{
				ReportUtilities.WriteI4Attr(controlNode, "SupplementCaptionPos", (int)_supplementCaptionPos);
			}

			if (!string.IsNullOrEmpty(_supplementText))
			{
				ReportUtilities.WriteStringAttr(controlNode, "SupplementText", _supplementText);
			}

			if (!string.IsNullOrEmpty(_supplementDataField))
			{
				ReportUtilities.WriteStringAttr(controlNode, "SupplementDataField", _supplementDataField);
			}

			if (_supplementSpacing != 0)
			{
				ReportUtilities.WriteSingleAttr(controlNode, "SupplementSpacing", _supplementSpacing);
			}

			if (_captionGrouping != DefaultCaptionGrouping)
			{
				ReportUtilities.WriteBoolAttr(controlNode, "CaptionGrouping", _captionGrouping);
			}

			if (_valueBinary != null && _valueBinary.Length != 0)
			{
				// Binary data is stored as Base64, and ReadXml decodes it with
				// Convert.FromBase64String.
				ReportUtilities.WriteStringAttr(controlNode, "ValueBinary", Convert.ToBase64String(_valueBinary));
			}

			return true;
		}

		protected override bool ReadXml(XmlNode controlNode)
		{
			// Even when the base reader fails, the change notification is raised before returning
			// false.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}

			int temp = 0;

			//Alignment
			Alignment = DefaultAlignment;
			// The shared temp variable keeps whatever the last read left in it, but it is used
			// only inside branches where the read reported success.
			if (PropertyNames2.ReadInt32(controlNode, "Alignment", ref temp))
			{
				Alignment = (StringAlignment)temp;
			}

			//BackColor
			if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref temp))
			{
				// The back color is read as an integer and converted with RGBIntToColor. A missing
				// attribute restores Transparent.
				BackColor = ReportUtilities.RGBIntToColor(temp);
			}
			else
			{
				BackColor = DefaultBackColor;
			}

			//BarWidth
			_barWidth = 0;
			PropertyNames2.ReadSingle(controlNode, "BarWidth", ref _barWidth);

			//BarStyle
			_barcodeStyle = DefaultStyle;
			if (PropertyNames2.ReadInt32(controlNode, "BarStyle", ref temp))
			{
				// The style value is narrowed through Int16 before the enum cast.
				_barcodeStyle = (BarCodeStyle)(Int16)temp;
			}

			//ForeColor
			ForeColor = DefaultForeColor;
			if (PropertyNames2.ReadInt32(controlNode, "ForeColor", ref temp))
			{
				ForeColor = ReportUtilities.RGBIntToColor(temp);
			}

			//Text
			_text = "";
			PropertyNames2.ReadString(controlNode, "Text", ref _text);

			//CaptionPos
			_captionPos = DefaultCaptionPosition;
			if (PropertyNames2.ReadInt32(controlNode, "CaptionPos", ref temp))
			{
				_captionPos = (BarCodeCaptionPosition)temp;
			}

			//Direction
			_barcodeRotation = DefaultRotation;
			if (PropertyNames2.ReadInt32(controlNode, "Direction", ref temp))
			{
				_barcodeRotation = (Rotation)temp;
			}

			// A font that cannot be read falls back to the shared DefaultFont instance, so a later
			// WriteXml again leaves it out.
			if (!ReportUtilities.ReadFont(controlNode, ref _font))
			{
				_font = DefaultFont;
			}

			//Checksum
			bool temp1 = true;
			// Checksum defaults to true when the attribute is missing, matching WriteXml, which
			// writes it only when false.
			PropertyNames2.ReadBool(controlNode, "Checksum", ref temp1);

			CheckSumEnabled = temp1;

			_autoSize = true;
			PropertyNames2.ReadBool(controlNode, "AutoSize", ref _autoSize);

			string tmpString = "";
			// A missing options attribute yields fresh default options rather than keeping the
			// previous object.
			_qrOptions = PropertyNames2.ReadString(controlNode, "QRCode", ref tmpString)
				? new QRCodeOptions(tmpString)
				: new QRCodeOptions();

			_microQrOptions = PropertyNames2.ReadString(controlNode, "MicroQRCode", ref tmpString)
				? new MicroQRCodeOptions(tmpString)
				: new MicroQRCodeOptions();

			_pdf417Options = PropertyNames2.ReadString(controlNode, "PDF417", ref tmpString)
				? new PDF417Options(tmpString)
				: new PDF417Options();

			_microPDF417Options = PropertyNames2.ReadString(controlNode, "MicroPDF417", ref tmpString)
				? new MicroPDF417Options(tmpString)
				: new MicroPDF417Options();

			_code49Options = PropertyNames2.ReadString(controlNode, "CODE49", ref tmpString)
				? new Code49Options(tmpString)
				: new Code49Options();

			_code128Options.ReadXml(controlNode);

			_rssExpandedStackedOptions = PropertyNames2.ReadString(controlNode, "RSSExpandedStacked", ref tmpString)
				? new RssExpandedStackedOptions(tmpString)
				: new RssExpandedStackedOptions();

			_dataMatrixOptions = PropertyNames2.ReadString(controlNode, "DataMatrix", ref tmpString)
				? new DataMatrixOptions(tmpString)
				: new DataMatrixOptions();

			_maxiCodeOptions = PropertyNames2.ReadString(controlNode, "MaxiCode", ref tmpString)
				? new MaxiCodeOptions(tmpString)
				: new MaxiCodeOptions();

			_aztecOptions = PropertyNames2.ReadString(controlNode, "Aztec", ref tmpString)
				? new AztecOptions(tmpString)
				: new AztecOptions();

			{
				var tmp_type = 0;
				var tmp_value = string.Empty;
				PropertyNames2.ReadInt32(controlNode, "GS1CompositeType", ref tmp_type);
				PropertyNames2.ReadString(controlNode, "GS1CompositeValue", ref tmp_value);
				// A missing type reads as 0 and a missing value as an empty string, and both go
				// into a new options object.
				_gs1CompositeOptions = new GS1CompositeOptions((GS1CompositeType)tmp_type, tmp_value);
			}

			//BarHeight
			_barHeight = 0;
			PropertyNames2.ReadSingle(controlNode, "BarHeight", ref _barHeight);

			//QuietZoneLeft
			_quietZoneLeft = 0;
			PropertyNames2.ReadSingle(controlNode, "QuietZoneLeft", ref _quietZoneLeft);

			//QuietZoneRight
			_quietZoneRight = 0;
			PropertyNames2.ReadSingle(controlNode, "QuietZoneRight", ref _quietZoneRight);

			//QuietZoneTop
			_quietZoneTop = 0;
			PropertyNames2.ReadSingle(controlNode, "QuietZoneTop", ref _quietZoneTop);

			//QuietZoneBottom
			_quietZoneBottom = 0;
			PropertyNames2.ReadSingle(controlNode, "QuietZoneBottom", ref _quietZoneBottom);

			//NarrowWideRatio
			_nwRatio = 0;
			PropertyNames2.ReadSingle(controlNode, "NWRatio", ref _nwRatio);

			//SupplementBarHeight
			_supplementBarHeight = 0;
			PropertyNames2.ReadSingle(controlNode, "SupplementBarHeight", ref _supplementBarHeight);

			//Caption Position
			_supplementCaptionPos = DefaultSupplementCaptionPosition;
			if (PropertyNames2.ReadInt32(controlNode, "SupplementCaptionPos", ref temp))
			{
				_supplementCaptionPos = (BarCodeCaptionPosition)temp;
			}

			//SupplementText
			_supplementText = string.Empty;
			PropertyNames2.ReadString(controlNode, "SupplementText", ref _supplementText);

			//SupplementDataField
			_supplementDataField = null;
			PropertyNames2.ReadString(controlNode, "SupplementDataField", ref _supplementDataField);

			//Supplement Spacing
			_supplementSpacing = 0;
			PropertyNames2.ReadSingle(controlNode, "SupplementSpacing", ref _supplementSpacing);

			//CaptionGrouping 
			_captionGrouping = DefaultCaptionGrouping;
			PropertyNames2.ReadBool(controlNode, "CaptionGrouping", ref _captionGrouping);

			//ValueBinary
			_valueBinary = null;
			string base64 = null;
			PropertyNames2.ReadString(controlNode, "ValueBinary", ref base64);
			if (!string.IsNullOrEmpty(base64))
			{
				// Invalid Base64 makes Convert.FromBase64String throw FormatException, which
				// leaves the load unfinished and skips the final change notification.
				_valueBinary = Convert.FromBase64String(base64);
			}

			// One change notification covers all the fields assigned directly above. No resize is
			// run here.
			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// An exception type nested in the control, with the usual four constructors. The protected
		/// one is the deserialization constructor used by runtime serialization of a [Serializable]
		/// exception.
		/// </summary>
		[Serializable]
		public class BarCodeDataException : ApplicationException
		{
			public BarCodeDataException()
				: base()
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

			protected BarCodeDataException(
				System.Runtime.Serialization.SerializationInfo info,
				System.Runtime.Serialization.StreamingContext context) : base(info, context)
			{
			}
		}
	}
}
