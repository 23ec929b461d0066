/*
 * Exposes a report's barcode item to the renderer by turning the definition's "dd:"-prefixed
 * custom properties into typed settings, evaluating the data-bound ones (value, supplement,
 * composite value, error text) as expressions, and drawing the symbol through
 * BarcodeUtils.RenderImpl. IReportItem.Initialize must run before any getter, since it stores the
 * custom property collection that almost every getter reads. Getters hold no cached results: each
 * read looks the property up again and re-evaluates expressions, and only the text layout service
 * is fetched once and kept. Render converts the target rectangle, formats the value and sends any
 * failure to the caller's error callback.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
	using CustomData = GrapeCity.ActiveReports.Extensibility.Rendering.CustomData;
	/// <summary>
	/// One object answers several interfaces at once (barcode item, custom report item, document
	/// map, accessibility), so getters named by these interfaces all draw on the same custom
	/// property collection and style.
	/// </summary>
	internal sealed class Barcode : GrapeCity.ActiveReports.Core.Rendering.Internal.ReportItemProgramBase, IBarcodeReportItem, IAztecBarcode
		, ICustomReportItem, IDocumentMapItem, IBarcodeRdfRenderer
		, IStaticItem, IAccessibleItem
	{
		/// <summary>
		/// Filled only by IReportItem.Initialize; until then the getters have no collection to read
		/// from.
		/// </summary>
		private CustomPropertyDefinitionCollection _customProperties;
		/// <summary>
		/// Cache for the lazily fetched layout service; stays null while the rendering context does
		/// not supply one.
		/// </summary>
		private ITextLayoutService _textLayoutService;
		/// <summary>
		/// May be null; InvalidBarcodeText tolerates that through a null-conditional call.
		/// </summary>
		private ILocalizedTextService _localizationSvc;
		public Barcode(IReportItemProgram<ReportItem> program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
			// A direct cast rather than "as": a missing service stays null, but a service object
			// of another type would throw here.
			_localizationSvc = (ILocalizedTextService)program.RenderingContext.GetService(typeof(ILocalizedTextService));
		}

		internal string ErrorText { get; set; }

		/// <summary>
		/// Base initialization runs first so ReportItemDefinition is available; the definition must
		/// be a CustomReportItem, otherwise the "as" cast yields null and reading CustomProperties
		/// throws.
		/// </summary>
		void IReportItem.Initialize(IDataScope dataScope, IPropertyBag cache)
		{
			Initialize(dataScope, cache);
			var customReportItemDef = ReportItemDefinition as CustomReportItem;
			_customProperties = customReportItemDef.CustomProperties;
		}

		public IStyle StyleEvaluator
		{
			get
			{
				// Returns the base Style; formatting, alignment and font all read style values
				// through this property.
				return Style;
			}
		}

		private ITextLayoutService TextLayoutService
		{
			get
			{
				// A null result from GetService is not remembered, so while no service exists the
				// lookup repeats on every read.
				if (_textLayoutService == null)
				{
					_textLayoutService = RenderingContext.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
				}
				return _textLayoutService;
			}
		}

		public string FormattedValue
		{
			get
			{
				// Formats through the layout service when there is one; if the service is absent
				// or Format returns null, falls back to plain ToString, and a null Value yields
				// null. Value is an evaluated expression and can be evaluated twice in this chain.
				return TextLayoutService?.Format(Value, StyleEvaluator) ?? Value?.ToString();
			}
		}

		public string FormattedSupplementValue
		{
			get
			{
				return TextLayoutService?.Format(SupplementValue, StyleEvaluator) ?? SupplementValue?.ToString();
			}
		}

		public StringAlignmentEx CaptionAlignment
		{
			get
			{
				return BarcodeUtils.GetHorizontalAlignment(StyleEvaluator);
			}
		}

		public FontInfo FontInfo
		{
			get
			{
				// Builds a new FontInfo on each read, converting the style's font size to points.
				return new FontInfo(StyleEvaluator.FontFamily, StyleEvaluator.FontSize.ToPoints(), StyleEvaluator.FontStyle, StyleEvaluator.FontWeight, StyleEvaluator.TextDecoration);
			}
		}

		public float NWRatio
		{
			get
			{
				// The named constant is passed as the fallback value for the wide-to-narrow ratio.
				return BarcodeUtils.GetCustomPropertyAsFloat("dd:NWRatio", BarcodeUtils.BarcodeConstants.NWRatioDefault, _customProperties);
			}
		}

		public Length SupplementSpacing
		{
			get
			{
				// Spacing, narrow bar width, bar height and supplement bar height all pass
				// Length.Empty as their fallback, whereas the quiet zones pass named constants.
				return BarcodeUtils.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementSpacing", Length.Empty, _customProperties);
			}
		}

		public Length QuietZoneLeft
		{
			get
			{
				// Left and right share QuietZoneDefault; top and bottom each have their own
				// constant.
				return BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Left", BarcodeUtils.BarcodeConstants.QuietZoneDefault, _customProperties);
			}
		}
		public Length QuietZoneRight
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Right", BarcodeUtils.BarcodeConstants.QuietZoneDefault, _customProperties);
			}
		}
		public Length QuietZoneTop
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Top", BarcodeUtils.BarcodeConstants.QuietZoneTopDefault, _customProperties);
			}
		}
		public Length QuietZoneBottom
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Bottom", BarcodeUtils.BarcodeConstants.QuietZoneBottomDefault, _customProperties);
			}
		}
		public Length NarrowBarWidth
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:NarrowBarWidth", Length.Empty, _customProperties);
			}
		}
		public Length BarHeight
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:BarHeight", Length.Empty, _customProperties);
			}
		}
		public Length SupplementBarHeight
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementBarHeight", Length.Empty, _customProperties);
			}
		}

		public object Value
		{
			// The property holds an expression, so the result keeps its evaluated type (number,
			// date, text) until formatted; the empty-string expression is the fallback.
			get { return EvaluateCustomPropertyAsObject("dd:Value", ExpressionInfo.EmptyString); }
		}

		public object SupplementValue
		{
			get
			{
				return EvaluateCustomPropertyAsObject("dd:SupplementOptions.SupplementValue", ExpressionInfo.EmptyString);
			}
		}

		public string InvalidBarcodeText
		{
			get
			{
				// The fallback text is the localized "BarCodeErrorInvalidData" string, or the
				// constant when the service is missing or returns null; it is wrapped as a literal
				// expression so a report-supplied expression takes precedence.
				return EvaluateCustomPropertyAsString("dd:InvalidBarcodeText", ExpressionInfo.FromString(_localizationSvc?.GetLocalizedText("BarCodeErrorInvalidData") ?? BarcodeUtils.BarcodeConstants.InvalidBarcodeTextDefault));
			}
		}

		/// <summary>
		/// Looks the property up as an expression (or the given fallback) and evaluates it in this
		/// item's data scope.
		/// </summary>
		private object EvaluateCustomPropertyAsObject(string propertyName, ExpressionInfo defaultValue)
		{
			var exprInfo = BarcodeUtils.GetCustomPropertyAsExpression(propertyName, defaultValue, _customProperties);
			return ExpressionEvaluator.Evaluate(exprInfo);
		}

		private string EvaluateCustomPropertyAsString(string propertyName, ExpressionInfo defaultValue)
		{
			var exprInfo = BarcodeUtils.GetCustomPropertyAsExpression(propertyName, defaultValue, _customProperties);
			// Typed evaluation with string.Empty as the value used by the evaluator's default
			// argument.
			return ExpressionEvaluator.Evaluate<string>(exprInfo, string.Empty);
		}

		public bool CaptionGrouping
		{
			get
			{
				// CaptionGrouping and CheckSum fall back to true; the other boolean options fall
				// back to false.
				return BarcodeUtils.GetCustomPropertyAsBoolean("dd:CaptionGrouping", true, _customProperties);
			}
		}

		public bool CheckSum
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsBoolean("dd:ComputeChecksum", true, _customProperties);
			}
		}

		public bool Code49Grouping
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsBoolean("dd:Code49Options.Grouping", false, _customProperties);
			}
		}

		public bool QRCodeConnection
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsBoolean("dd:QRCodeOptions.Connection", false, _customProperties);
			}
		}

		public int RssExpandedStackedRowCount
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:RssExpandedStacked.RowCount", 2, _customProperties);
			}
		}

		public int Ean128Fnc1Dpi
		{
			get
			{
				// Read from the "dd:Resolution" key, with 96 as the fallback.
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Resolution", 96, _customProperties);
			}
		}
		public int Pdf417OptionsColumns
		{
			get
			{
				// The PDF417 column and row counts and the QR version fall back to -1, unlike the
				// other integer options, which fall back to 0.
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Pdf417Options.Columns", -1, _customProperties);
			}
		}
		public int Pdf417OptionsRows
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Pdf417Options.Rows", -1, _customProperties);
			}
		}
		public int QRCodeConnectionNumber
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.ConnectionNumber", 0, _customProperties);
			}
		}
		public int QRCodeVersion
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.Version", -1, _customProperties);
			}
		}
		public int Ean128Fnc1ModuleSize
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.ModuleSize", 0, _customProperties);
			}
		}
		public int Ean128Fnc1BarAdjust
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.BarAdjust", 0, _customProperties);
			}
		}
		public int Code49GroupNumber
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsInteger("dd:Code49Options.GroupNumber", 0, _customProperties);
			}
		}
		public BarCodeCaptionPosition CaptionLocation
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:CaptionLocation", BarCodeCaptionPosition.None, _customProperties);
			}
		}
		public BarCodeStyle Symbology
		{
			get
			{
				// An empty or missing string skips parsing and returns Ansi39.
				string styleStr = BarcodeUtils.GetCustomPropertyAsString("dd:Symbology", _customProperties);
				if (!string.IsNullOrEmpty(styleStr))
				{
					try
					{
						// The name is first matched case-insensitively against the local Symbology
						// enum; on a match it is parsed there and cast to BarCodeStyle by
						// underlying value, otherwise it is parsed as a BarCodeStyle name. An
						// unknown name such as "Foo" makes Enum.Parse throw ArgumentException,
						// which is swallowed so the getter returns Ansi39.
						return Enum.GetNames(typeof(global::GrapeCity.ActiveReports.Rendering.Components.Barcode.Symbology)).Any(x => x.Equals(styleStr, StringComparison.OrdinalIgnoreCase)) ?
							(BarCodeStyle)(global::GrapeCity.ActiveReports.Rendering.Components.Barcode.Symbology)Enum.Parse(typeof(global::GrapeCity.ActiveReports.Rendering.Components.Barcode.Symbology), styleStr, true) :
							(BarCodeStyle)Enum.Parse(typeof(BarCodeStyle), styleStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return BarCodeStyle.Ansi39;
			}
		}
		public Rotation Rotation
		{
			get
			{
				string rotationStr = BarcodeUtils.GetCustomPropertyAsString("dd:Rotation", _customProperties);
				if (!string.IsNullOrEmpty(rotationStr))
				{
					try
					{
						// Same parse-or-fallback pattern as the other enum getters below.
						// Enum.Parse also accepts numeric text, so "1" yields the value 1 whether
						// or not a member is defined for it.
						return (Rotation)Enum.Parse(typeof(Rotation), rotationStr, true);
					}
					catch (ArgumentException)
					{
					}
				}

				return Rotation.None;
			}
		}
		public BarCodeCaptionPosition SupplementCaptionLocation
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:SupplementOptions.SupplementCaptionLocation", BarCodeCaptionPosition.Above, _customProperties);
			}
		}
		public Pdf417Type Pdf417OptionsType
		{
			get
			{
				string valueStr = BarcodeUtils.GetCustomPropertyAsString("dd:Pdf417Options.Type", _customProperties);
				if (!string.IsNullOrEmpty(valueStr))
				{
					try
					{
						return (Pdf417Type)Enum.Parse(typeof(Pdf417Type), valueStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return Pdf417Type.Normal;
			}
		}
		public ErrorCorrectionLevel Pdf417ErrorCorrectionLevel
		{
			get
			{
				string valueStr = BarcodeUtils.GetCustomPropertyAsString("dd:Pdf417Options.ErrorCorrectionLevel", _customProperties);
				if (!string.IsNullOrEmpty(valueStr))
				{
					try
					{
						return (ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), valueStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return ErrorCorrectionLevel.Level0;
			}
		}
		public QRCodeErrorLevel QRCodeErrorLevel
		{
			get
			{
				string valueStr = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.ErrorLevel", _customProperties);
				if (!string.IsNullOrEmpty(valueStr))
				{
					try
					{
						return (QRCodeErrorLevel)Enum.Parse(typeof(QRCodeErrorLevel), valueStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return QRCodeErrorLevel.L;
			}
		}
		public Model QRCodeModel
		{
			get
			{
				string valueStr = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.Model", _customProperties);
				if (!string.IsNullOrEmpty(valueStr))
				{
					try
					{
						return (Model)Enum.Parse(typeof(Model), valueStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return Model.Model2;
			}
		}
		public Mask QRCodeMask
		{
			get
			{
				string valueStr = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.Mask", _customProperties);
				if (!string.IsNullOrEmpty(valueStr))
				{
					try
					{
						return (Mask)Enum.Parse(typeof(Mask), valueStr, true);
					}
					catch (ArgumentException)
					{
					}
				}
				return Mask.Auto;
			}
		}
		public int Direction
		{
			get
			{
				// Reads Rotation through the IBarcodeReportItem interface and returns its
				// underlying integer value.
				return (int)((IBarcodeReportItem)this).Rotation;
			}
		}
		public Encoding QRCodeEncoding
		{
			get
			{
				// The property stores a code page number; the default encoding's own code page is
				// the fallback.
				int codePage = BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, _customProperties);
				try
				{
					// Encoding.GetEncoding throws ArgumentException (its out-of-range subclass)
					// for numbers outside 0–65535, such as -1, and NotSupportedException for an
					// in-range page that is not available.
					return Encoding.GetEncoding(codePage);
				}
				catch (NotSupportedException)
				{
					// An unavailable code page is turned into a BarCodeException carrying the
					// number; out-of-range numbers instead fall through to the default encoding.
					throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, codePage);
				}
				catch (ArgumentException)
				{
				}

				return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
			}
		}
		public Encoding DataMatrixEncoding
		{
			get
			{
				// Same code page handling as QRCodeEncoding, on the Data Matrix key.
				int codePage = BarcodeUtils.GetCustomPropertyAsInteger("dd:DataMatrixOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, _customProperties);
				try
				{
					return Encoding.GetEncoding(codePage);
				}
				catch (NotSupportedException)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, codePage);
				}
				catch (ArgumentException)
				{
				}

				return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
			}
		}
		public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc000_140SymbolSize>("dd:DataMatrixOptions.Ecc000_140SymbolSize", DataMatrixEcc000_140SymbolSize.Auto, _customProperties);
			}
		}
		public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc200EncodingMode>("dd:DataMatrixOptions.Ecc200EncodingMode", DataMatrixEcc200EncodingMode.Auto, _customProperties);
			}
		}
		public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc200SymbolSize>("dd:DataMatrixOptions.Ecc200SymbolSize", DataMatrixEcc200SymbolSize.SquareAuto, _customProperties);
			}
		}
		public DataMatrixEccMode DataMatrixEccMode
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEccMode>("dd:DataMatrixOptions.EccMode", DataMatrixEccMode.ECC200, _customProperties);
			}
		}
		public int DataMatrixStructureNumber
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:DataMatrixOptions.StructureNumber", 0, _customProperties); }
		}
		public byte DataMatrixFileIdentifier
		{
			get { return BarcodeUtils.GetCustomPropertyAsByte("dd:DataMatrixOptions.FileIdentifier", 0, _customProperties); }
		}
		public bool DataMatrixStructuredAppend
		{
			get { return BarcodeUtils.GetCustomPropertyAsBoolean("dd:DataMatrixOptions.StructuredAppend", false, _customProperties); }
		}

		CustomData ICustomReportItem.CustomData
		{
			get
			{
				// This item never supplies custom data.
				return null;
			}
		}

		string ICustomReportItem.DataElementValue
		{
			get
			{
				// Uses the raw evaluated value, not FormattedValue; Convert.ToString turns a null
				// value into an empty string.
				return Convert.ToString(((IBarcodeReportItem)this).Value);
			}
		}

		public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<MicroPDF417SymbolCompactionMode>("dd:MicroPDF417Options.CompactionMode", MicroPDF417SymbolCompactionMode.Auto, _customProperties);
			}
		}

		public MicroPDF417SymbolVersion MicroPDF417Version
		{
			get
			{
				return BarcodeUtils.GetCustomPropertyAsEnum<MicroPDF417SymbolVersion>("dd:MicroPDF417Options.Version", MicroPDF417SymbolVersion.ColumnPriorAuto, _customProperties);
			}
		}

		public int MicroPDF417SegmentIndex
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentIndex", 0, _customProperties); }
		}

		public int MicroPDF417SegmentCount
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentCount", 0, _customProperties); }
		}

		public int MicroPDF417FileID
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.FileID", 0, _customProperties); }
		}

		public GS1CompositeType GS1CompositeType
		{
			get { return BarcodeUtils.GetCustomPropertyAsEnum<GS1CompositeType>("dd:GS1CompositeOptions.Type", GS1CompositeType.None, _customProperties); }
		}

		public object GS1CompositeValue
		{
			get { return EvaluateCustomPropertyAsObject("dd:GS1CompositeOptions.Value", ExpressionInfo.EmptyString); }
		}

		public string FormattedGS1CompositeValue
		{
			// Same format-or-ToString fallback as FormattedValue, applied to the composite value,
			// which may be evaluated twice.
			get { return TextLayoutService?.Format(((IBarcodeReportItem)this).GS1CompositeValue, StyleEvaluator) ?? ((IBarcodeReportItem)this).GS1CompositeValue?.ToString(); }
		}

		public MicroQRCodeErrorLevel MicroQrErrorLevel
		{
			get { return BarcodeUtils.GetCustomPropertyAsEnum<MicroQRCodeErrorLevel>("dd:MicroQRCodeOptions.ErrorLevel", MicroQRCodeErrorLevel.L, _customProperties); }
		}

		public MicroQRCodeMask MicroQrMask
		{
			get { return BarcodeUtils.GetCustomPropertyAsEnum<MicroQRCodeMask>("dd:MicroQRCodeOptions.Mask", MicroQRCodeMask.Auto, _customProperties); }
		}

		public MicroQRVersion MicroQrVersion
		{
			get { return BarcodeUtils.GetCustomPropertyAsEnum<MicroQRVersion>("dd:MicroQRCodeOptions.Version", MicroQRVersion.Auto, _customProperties); }
		}

		public int MicroQrEncoding
		{
			// Unlike the other encoding getters, this returns the code page number itself, with no
			// check that the page exists.
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroQRCodeOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, _customProperties); }
		}

		public MaxiCodeMode MaxiCodeMode
		{
			get { return BarcodeUtils.GetCustomPropertyAsEnum<MaxiCodeMode>("dd:MaxiCodeOptions.Mode", MaxiCodeMode.Mode4, _customProperties); }
		}

		public int AztecErrorCorrection
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.ErrorCorrection", 33, _customProperties); }
		}

		public int AztecLayers
		{
			get { return BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.Layers", 0, _customProperties); }
		}

		public Encoding AztecEncoding
		{
			get
			{
				// Same code page handling as QRCodeEncoding, on the Aztec key.
				int codePage = BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, _customProperties);
				try
				{
					return Encoding.GetEncoding(codePage);
				}
				catch (NotSupportedException)
				{
					throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, codePage);
				}
				catch (ArgumentException)
				{
				}

				return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
			}
		}

		public string AccessibleDescription
		{
			get
			{
				// The accessible description is an expression on the CustomReportItem definition;
				// a null result gives a null string.
				var description = ExpressionEvaluator.Evaluate(((CustomReportItem)ReportItemDefinition).AccessibleDescription);
				return description?.ToString();
			}
		}

		public void Render(Func<RectangleF, IDrawingDevice> newDevice, RectangleF location, Action<string, System.Drawing.Color, System.Drawing.Color, IStyle> renderError)
		{
			// Each coordinate is scaled by 1440 before rendering; for example (0.5, 1, 2, 0.75)
			// becomes (720, 1440, 2880, 1080).
			var loc = new RectangleF(location.X * 1440, location.Y * 1440, location.Width * 1440, location.Height * 1440);
			try
			{
				// RenderImpl gets the scaled rectangle, the formatted value and a callback that
				// reports the "barcode does not fit" resource text in white and black with this
				// item's style.
				BarcodeUtils.RenderImpl(newDevice, () => renderError(Rendering.Properties.Resources.ErrBarcodeFit, Color.White, Color.Black, Style), this, loc, FormattedValue, null);
			}
			catch (Exception)
			{
				// Any exception raised while rendering is reported through the same error
				// callback, showing InvalidBarcodeText instead of the fit message.
				renderError(((IBarcodeReportItem)this).InvalidBarcodeText, Color.White, Color.Black, Style);
			}
		}
	}
}
