/*
 * Builds configured BarEngine instances from a barcode report item and draws them into devices the
 * caller creates, plus helpers that read typed custom properties and compute layout rectangles in
 * twips. RenderImpl first trims the bounds for quiet zones, then draws either one engine or, for a
 * GS1 composite RSS symbol, a dependent and a main engine sized together. RenderBarEngine can draw
 * a UPC/EAN supplement beside the main symbol by splitting the area and temporarily switching the
 * engine's style and caption position. When a regular symbol is wider than its area, that part is
 * not drawn and the renderError callback runs.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
		public static class BarcodeUtils
	{
		/// <summary>
		/// Screen resolution used to turn pixel-based item values into twips.
		/// </summary>
		private const float DefaultDpi = 96;

		/// <summary>
		/// 72 points per inch times 20 twips per point gives 1440 twips per inch.
		/// </summary>
		internal const float TwipsPerInch = 72*20;

		/// <summary>
		/// Gets or sets whether to force the display of the checksum caption for the EAN-13 barcode. This property is obsolete and needed only for backward compatibility.
		/// By default ActiveReports will display the checksum caption if CheckSum is set to true. In the previous versions it used to be true by default because we had a bug.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ForceEan13BarcodeChecksumCaption { get; set; }

		/// <summary>
		/// Determines if the symbology is a 2D barcode type.
		/// </summary>
		/// <param name="symbology">The barcode symbology.</param>
		/// <returns>True if it's 2D barcode type; otherwise false.</returns>
		static internal bool Is2DBarcode(BarCodeStyle symbology)
		{
			// Only Pdf417 returns true; every other value falls through to the default and returns
			// false.
			switch (symbology)
			{
				case BarCodeStyle.Pdf417:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// RenderBarEngine uses this to decide whether a supplement symbol may be drawn beside the
		/// main one. Only these five UPC/EAN styles qualify.
		/// </summary>
		static internal bool AllowsSupplementBarcode(BarCodeStyle symbology)
		{
			switch (symbology)
			{
				case BarCodeStyle.UPCA:
				case BarCodeStyle.UPCE0:
				case BarCodeStyle.UPCE1:
				case BarCodeStyle.EAN8:
				case BarCodeStyle.EAN13:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds the engine for the 2D composite component that sits on top of the RSS symbol. The
		/// style is set only for CCA and CCB, so any other composite type keeps the style the
		/// BarEngine constructor sets. The column count comes from the main symbology. Automatic
		/// module sizing is off, and the 200 module size is a placeholder that RenderImpl replaces
		/// with the size computed for both engines. Checksum and caption settings are not copied
		/// here.
		/// </summary>
		static internal BarEngine CreateBarEngineDependent(IBarcodeReportItem barcode)
		{
			var barEngineClone = new BarEngine(ForceEan13BarcodeChecksumCaption);
			switch (barcode.GS1CompositeType)
			{
				case GS1CompositeType.CCA:
					barEngineClone.Style = BarEngine.BarStyle.cbsCCA;
					break;
				case GS1CompositeType.CCB:
					barEngineClone.Style = BarEngine.BarStyle.cbsCCB;
					break;
			}
			barEngineClone.GS1CompositeColumn = GetCompositeColumn(barcode.Symbology);
			barEngineClone.IsAutoModuleSize = false;
			barEngineClone.FixedModuleSize = 200d;
			return barEngineClone;
		}

		/// <summary>
		/// Copies every symbology setting of the report item onto a new engine, so one engine can
		/// draw any supported style. RenderBarEngine later changes and restores Style and
		/// CaptionPos on this same instance when it draws a supplement.
		/// </summary>
		static internal BarEngine CreateBarEngine(IBarcodeReportItem barcode)
		{
			BarEngine barEngine = new BarEngine(ForceEan13BarcodeChecksumCaption);
			barEngine.CheckSum = barcode.CheckSum;
			// The direct cast relies on BarCodeStyle and BarEngine.BarStyle sharing numeric
			// values.
			barEngine.Style = (BarEngine.BarStyle)barcode.Symbology;
			barEngine.NWRatio = barcode.NWRatio;
			barEngine.BarWidth = barcode.NarrowBarWidth.ToTwips();
			barEngine.PDF417Type = (int)barcode.Pdf417OptionsType;
			barEngine.PDF417Col = barcode.Pdf417OptionsColumns;
			barEngine.PDF417Row = barcode.Pdf417OptionsRows;
			barEngine.PDF417ErrorLevel = (int)barcode.Pdf417ErrorCorrectionLevel;
			barEngine.Code128Dpi = barcode.Ean128Fnc1Dpi;
			// Bar adjust and module size are pixel values at 96 dpi, converted to twips and
			// truncated: 2 px gives 2 * 1440 / 96 = 30 twips, and 1 px gives 15.
			barEngine.Code128BarAdjust = (int)((float)barcode.Ean128Fnc1BarAdjust * TwipsPerInch / DefaultDpi);
			barEngine.Code128ModuleSize = (int)((float)barcode.Ean128Fnc1ModuleSize * TwipsPerInch / DefaultDpi);
			barEngine.QRConnection = barcode.QRCodeConnection;
			barEngine.QRConnectionNo = barcode.QRCodeConnectionNumber;
			barEngine.QRErrorLevel = (int)barcode.QRCodeErrorLevel;
			barEngine.QRCodeMask = (int)barcode.QRCodeMask;
			barEngine.QRCodeModel = (int)barcode.QRCodeModel;
			barEngine.QRVersion = barcode.QRCodeVersion;
			barEngine.QRCodeEncoding = barcode.QRCodeEncoding;
			barEngine.Code49Grouping = barcode.Code49Grouping;
			barEngine.Code49Group = barcode.Code49GroupNumber;
			barEngine.RSSRowCount = barcode.RssExpandedStackedRowCount;
			barEngine.DataMatrixEcc000_140SymbolSize = barcode.DataMatrixEcc000_140SymbolSize;
			barEngine.DataMatrixEcc200EncodingMode = barcode.DataMatrixEcc200EncodingMode;
			barEngine.DataMatrixEcc200SymbolSize = barcode.DataMatrixEcc200SymbolSize;
			barEngine.DataMatrixEccMode = barcode.DataMatrixEccMode;
			barEngine.DataMatrixFileIdentifier = barcode.DataMatrixFileIdentifier;
			barEngine.DataMatrixStructureNumber = barcode.DataMatrixStructureNumber;
			barEngine.DataMatrixStructuredAppend = barcode.DataMatrixStructuredAppend;
			barEngine.DataMatrixEncoding = barcode.DataMatrixEncoding;
			barEngine.CaptionGrouping = barcode.CaptionGrouping;
			barEngine.CaptionPos = barcode.CaptionLocation;
			barEngine.CaptionAlign = ToTextAlign(barcode.CaptionAlignment);
			barEngine.MicroPDF417CompactionMode = barcode.MicroPDF417CompactionMode;
			barEngine.MicroPDF417FileID = barcode.MicroPDF417FileID;
			barEngine.MicroPDF417SegmentCount = barcode.MicroPDF417SegmentCount;
			barEngine.MicroPDF417SegmentIndex = barcode.MicroPDF417SegmentIndex;
			barEngine.MicroPDF417Version = barcode.MicroPDF417Version;
			barEngine.microQRMask = (int)barcode.MicroQrMask;
			barEngine.microQREncoding = barcode.MicroQrEncoding;
			barEngine.microQRErrorLevel = (int)barcode.MicroQrErrorLevel;
			barEngine.microQRVersion = (int)barcode.MicroQrVersion;
			barEngine.MaxiCodeMode = barcode.MaxiCodeMode;
			// Aztec settings are copied only when the item implements IAztecBarcode; otherwise the
			// engine keeps its own defaults.
			if (barcode is IAztecBarcode aztecBarcode)
			{
				barEngine.AztecErrorCorrection = aztecBarcode.AztecErrorCorrection;
				barEngine.AztecLayers = aztecBarcode.AztecLayers;
				barEngine.AztecEncoding = aztecBarcode.AztecEncoding;
			}
			// The composite type is passed only when IsCompositeBarcode agrees. In that case
			// automatic module sizing is switched off because RenderImpl sets one shared
			// FixedModuleSize on both engines.
			var isComposite = IsCompositeBarcode(barcode);
			barEngine.GS1CompositeType = isComposite ? barcode.GS1CompositeType : GS1CompositeType.None;
			barEngine.IsAutoModuleSize = !isComposite;
			barEngine.FixedModuleSize = 200d;
			return barEngine;
		}

		/// <summary>
		/// Near maps to Left and Far to Right; Center and any other value map to Center.
		/// </summary>
		static internal TextAlignment ToTextAlign(StringAlignmentEx align)
		{
			switch (align)
			{
				case StringAlignmentEx.Near:
					return TextAlignment.Left;
				case StringAlignmentEx.Far:
					return TextAlignment.Right;
				default:
					return TextAlignment.Center;
			}
		}


		/// <summary>
		/// Custom property keys, all prefixed "dd:", paired with the defaults that the
		/// GetCustomPropertyAs helpers below return when a key is absent or cannot be parsed.
		/// </summary>
		internal static class BarcodeConstants
		{


			#region Barcode properties
			/// <summary>
			/// Code page 65001 is UTF-8 in the .NET encoding registry.
			/// </summary>
			internal static readonly Encoding BarCodeEncodingDefault = Encoding.GetEncoding(65001);

			#region BarCode properties

			internal const string NWRatioPropertyName = "dd:NWRatio";
			/// <summary>
			/// Unlike most defaults here, this one and the Length and invalid-text defaults are
			/// static fields rather than constants, so other code can assign them.
			/// </summary>
			internal static float NWRatioDefault = 0.0f;

			internal const string QuietZoneLeftPropertyName = "dd:QuietZone.Left";
			internal const string QuietZoneRightPropertyName = "dd:QuietZone.Right";
			internal const string QuietZoneTopPropertyName = "dd:QuietZone.Top";
			internal const string QuietZoneBottomPropertyName = "dd:QuietZone.Bottom";

            /// <summary>
            /// Each Length is parsed from its unit string once, when the class is initialised.
            /// </summary>
            internal static Length QuietZoneDefault = (Length)"0.0in";
            internal static Length QuietZoneTopDefault = (Length)"0in";
            internal static Length QuietZoneBottomDefault = (Length)"0in";

            internal const string NarrowBarWidthPropertyName = "dd:NarrowBarWidth";
			internal const string BarHeightPropertyName = "dd:BarHeight";
			internal const string SupplementBarHeightPropertyName = "dd:SupplementOptions.SupplementBarHeight";
			internal const string SupplementSpacingPropertyName = "dd:SupplementOptions.SupplementSpacing";
			internal const string InvalidBarcodeTextPropertyName = "dd:InvalidBarcodeText";
			internal static string InvalidBarcodeTextDefault = "Invalid barcode data";
			internal const string ValuePropertyName = "dd:Value";
			internal const string SupplementValuePropertyName = "dd:SupplementOptions.SupplementValue";
			internal const string CheckSumPropertyName = "dd:ComputeChecksum";
			internal const bool CheckSumDefault = true;
			internal const string QRCodeConnectionPropertyName = "dd:QRCodeOptions.Connection";
			internal const bool QRCodeConnectionDefault = false;
			internal const string Code49GroupingPropertyName = "dd:Code49Options.Grouping";
			internal const bool Code49GroupingDefault = false;
			internal const string RssExpandedStackedRowCountPropertyName = "dd:RssExpandedStacked.RowCount";
			internal const int RssExpandedStackedRowCountDefault = 2;
			/// <summary>
			/// The key for the EAN-128 FNC1 resolution is "dd:Resolution", without an options
			/// prefix.
			/// </summary>
			internal const string Ean128Fnc1DpiPropertyName = "dd:Resolution";
			internal const int Ean128Fnc1DpiDefault = 96;
			internal const string ColumnsPropertyName = "dd:Pdf417Options.Columns";
			internal const int ColumnsDefault = -1;
			internal const string RowsPropertyName = "dd:Pdf417Options.Rows";
			internal const int RowsDefault = -1;
			internal const string Ean128Fnc1ModuleSizePropertyName = "dd:Ean128Fnc1Options.ModuleSize";
			internal const int Ean128Fnc1ModuleSizeDefault = 0;
			internal const string Ean128Fnc1BarAdjustPropertyName = "dd:Ean128Fnc1Options.BarAdjust";
			internal const int Ean128Fnc1BarAdjustDefault = 0;
			internal const string Code49GroupNumberPropertyName = "dd:Code49Options.GroupNumber";
			internal const int Code49GroupNumberDefault = 0;
			internal const string QRCodeConnectionNumberPropertyName = "dd:QRCodeOptions.ConnectionNumber";
			internal const int QRCodeConnectionNumberDefault = 0;
			internal const string QRCodeVersionPropertyName = "dd:QRCodeOptions.Version";
			internal const int QRCodeVersionDefault = -1;
			internal const string CaptionGroupingPropertyName = "dd:CaptionGrouping";
			internal const bool CaptionGroupingDefault = true;
			internal const string CaptionLocationPropertyName = "dd:CaptionLocation";
			internal const BarCodeCaptionPosition CaptionLocationDefault = BarCodeCaptionPosition.None;
			internal const BarCodeCaptionPosition SupplementCaptionLocationDefault = BarCodeCaptionPosition.Above;
			internal const string SymbologyPropertyName = "dd:Symbology";
			internal const BarCodeStyle SymbologyDefault = BarCodeStyle.Ansi39;
			internal const string RotationPropertyName = "dd:Rotation";
			internal const Rotation RotationDefault = Rotation.None;
			internal const string SupplementOptionsCaptionLocationPropertyName = "dd:SupplementOptions.SupplementCaptionLocation";
			internal const string Pdf417TypePropertyName = "dd:Pdf417Options.Type";
			internal const Pdf417Type Pdf417TypeDefault = Pdf417Type.Normal;
			internal const string ErrorCorrectionLevelPropertyName = "dd:Pdf417Options.ErrorCorrectionLevel";
			internal const ErrorCorrectionLevel ErrorCorrectionLevelDefault = ErrorCorrectionLevel.Level0;
			internal const string DataElementStylePropertyName = "dd:DataElementStyle";
			internal const DataElementStyle DataElementStyleDefault = DataElementStyle.AttributeNormal;
			internal const string QRCodeErrorLevelPropertyName = "dd:QRCodeOptions.ErrorLevel";
			internal const QRCodeErrorLevel QRCodeErrorLevelDefault = QRCodeErrorLevel.L;
			internal const string QRCodeMaskPropertyName = "dd:QRCodeOptions.Mask";
			internal const Mask QRCodeMaskDefault = Mask.Auto;
			internal const string QRCodeModelPropertyName = "dd:QRCodeOptions.Model";
			internal const Model QRCodeModelDefault = Model.Model2;
			internal const string QRCodeEncodingPropertyName = "dd:QRCodeOptions.Encoding";
			internal const string DataMatrixEcc000_140SymbolSizePropertyName = "dd:DataMatrixOptions.Ecc000_140SymbolSize";
			internal const DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSizeDefault = DataMatrixEcc000_140SymbolSize.Auto;
			internal const string DataMatrixEcc200EncodingModePropertyName = "dd:DataMatrixOptions.Ecc200EncodingMode";
			internal const DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingModeDefault = DataMatrixEcc200EncodingMode.Auto;
			internal const string DataMatrixEcc200SymbolSizePropertyName = "dd:DataMatrixOptions.Ecc200SymbolSize";
			internal const DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSizeDefault = DataMatrixEcc200SymbolSize.SquareAuto;
			internal const string DataMatrixEccModePropertyName = "dd:DataMatrixOptions.EccMode";
			internal const DataMatrixEccMode DataMatrixEccModeDefault = DataMatrixEccMode.ECC200;
			internal const string DataMatrixFileIdentifierPropertyName = "dd:DataMatrixOptions.FileIdentifier";
			internal const byte DataMatrixFileIdentifierDefault = 0;
			internal const string DataMatrixStructureNumberPropertyName = "dd:DataMatrixOptions.StructureNumber";
			internal const int DataMatrixStructureNumberDefault = 0;
			internal const string DataMatrixStructuredAppendPropertyName = "dd:DataMatrixOptions.StructuredAppend";
			internal const bool DataMatrixStructuredAppendDefault = false;
			internal const string DataMatrixEncodingPropertyName = "dd:DataMatrixCodeOptions.Encoding";
			internal const string MicroPDF417CompactionModePropertyName = "dd:MicroPDF417Options.CompactionMode";
			internal const MicroPDF417SymbolCompactionMode MicroPDF417CompactionModeDefault = MicroPDF417SymbolCompactionMode.Auto;
			internal const string MicroPDF417VersionPropertyName = "dd:MicroPDF417Options.Version";
			internal const MicroPDF417SymbolVersion MicroPDF417VersionDefault = MicroPDF417SymbolVersion.ColumnPriorAuto;
			internal const string MicroPDF417SegmentIndexPropertyName = "dd:MicroPDF417Options.SegmentIndex";
			internal const int MicroPDF417SegmentIndexDefault = 0;
			internal const string MicroPDF417SegmentCountPropertyName = "dd:MicroPDF417Options.SegmentCount";
			internal const int MicroPDF417SegmentCountDefault = 0;
			internal const string MicroPDF417FileIDPropertyName = "dd:MicroPDF417Options.FileID";
			internal const int MicroPDF417FileIDDefault = 0;
			internal const string MicroPDF417OptionalInformationPropertyName = "dd:MicroPDF417Options.OptionalInformation";
			internal const string GS1CompositeTypePropertyName = "dd:GS1CompositeOptions.Type";
			internal const GS1CompositeType GS1CompositeTypeDefault = GS1CompositeType.None;
			internal const string GS1CompositeValuePropertyName = "dd:GS1CompositeOptions.Value";
			internal const string MicroQRCodeEncodingPropertyName = "dd:MicroQRCodeOptions.Encoding";
			internal const string MicroQRCodeVersionPropertyName = "dd:MicroQRCodeOptions.Version";
			internal const MicroQRVersion MicroQRCodeVersionDefault = MicroQRVersion.Auto;
			internal const string MicroQrMaskPropertyName = "dd:MicroQRCodeOptions.Mask";
			internal const MicroQRCodeMask MicroQRCodeMaskDefault = MicroQRCodeMask.Auto;
			internal const string MicroQRCodeErrorLevelPropertyName = "dd:MicroQRCodeOptions.ErrorLevel";
			internal const MicroQRCodeErrorLevel MicroQRCodeErrorLevelDefault = MicroQRCodeErrorLevel.L;
			internal const string MaxiCodeModePropertyName = "dd:MaxiCodeOptions.Mode";
			internal const MaxiCodeMode MaxiCodeModeDefault = MaxiCodeMode.Mode4;

			internal const string AztecErrorCorrectionPropertyName = "dd:AztecOptions.ErrorCorrection";
			internal const string AztecLayersPropertyName = "dd:AztecOptions.Layers";
			internal const string AztecEncodingPropertyName = "dd:AztecOptions.Encoding";
			internal const int AztecErrorCorrectionDefault = 33;
			internal const int AztecLayersDefault = 0;
			#endregion
			#endregion
		}

		/// <summary>
		/// Order matters here. The bounds are reduced by the quiet zones and centred on the bar
		/// height first. Only then is the symbol drawn, either as one engine or as a composite
		/// pair. For a composite, both engines are sized together by
		/// BarEngine.CalculateCompositeBarcodeSize from the rotated area and one caption line
		/// height. Each engine is then drawn in its own sub-rectangle.
		/// </summary>
		static internal void RenderImpl(Func<RectangleF, IDrawingDevice> createDevice, Action renderError, IBarcodeReportItem barcode, RectangleF barcodeBounds, string barcodeData, ITextMetricsProvider metricsProvider)
		{
			var modifiedBounds = ModifyBounds(barcodeBounds, barcode, barcode.BarHeight.ToTwips());
			if (IsCompositeBarcode(barcode))
			{
				var barEngineDependent = CreateBarEngineDependent(barcode);
				var barEngineMain = CreateBarEngine(barcode);

				var barEngines = new[] { barEngineDependent, barEngineMain };
				var data = new[] { barcode.FormattedGS1CompositeValue, barcodeData };
                var symbologyRotatedBounds = Rotate(modifiedBounds, barcode);
				// The caption height is one unwrapped line of "M" in the item font, rounded up so
				// the size calculation reserves a whole unit.
				var captionHeight = (float)Math.Ceiling(metricsProvider.MeasureString(barcode.FontInfo, "M", new StringFormatEx { WrapMode = WrapMode.NoWrap }, 0, 0).Height);

				// CCX size calculation
				BarEngine.CalculateCompositeBarcodeSize(symbologyRotatedBounds, barcode.CaptionLocation, captionHeight, (Direction)barcode.Rotation, barEngines, data, false, out var barcodeBoundsPerBarCode, out var moduleSize);
				// Both engines get the same module size so the composite component lines up with
				// the RSS symbol under it.
				barEngineDependent.FixedModuleSize = moduleSize;
				barEngineMain.FixedModuleSize = moduleSize;
				// CCX uses only one caption for both barcodes
				switch (barcode.CaptionLocation)
				{
					// With the caption above, the top component draws it, using the main engine's
					// alignment and caption text for the main data, and the main symbol draws
					// none. With it below, only the main symbol draws it. Any other position
					// leaves both engines as they were configured.
					case BarCodeCaptionPosition.Above:
						barEngineDependent.CaptionPos = BarCodeCaptionPosition.Above;
						barEngineDependent.CaptionAlign = barEngineMain.CaptionAlign;
						barEngineDependent.CompositeCaptionLabel = barEngineMain.GetCaption(barcodeData);
						barEngineMain.CaptionPos = BarCodeCaptionPosition.None;
						break;
					case BarCodeCaptionPosition.Below:
						barEngineDependent.CaptionPos = BarCodeCaptionPosition.None;
						barEngineMain.CaptionPos = BarCodeCaptionPosition.Below;
						break;
				}

				// The indexes follow the order of the barEngines array: 0 is the dependent
				// component and 1 is the main symbol.
				var mainBarcodeBounds = barcodeBoundsPerBarCode[1];
				var dependentBarcodeBounds = barcodeBoundsPerBarCode[0];

				// Each call runs its own size check, so renderError can be invoked once for the
				// main symbol and again for the component.
				RenderBarEngine(barEngineMain, createDevice, renderError, barcode, mainBarcodeBounds, barcodeData);
				RenderBarEngine(barEngineDependent, createDevice, renderError, barcode, dependentBarcodeBounds, barcode.FormattedGS1CompositeValue);
			}
			else
			{
				RenderBarEngine(CreateBarEngine(barcode), createDevice, renderError, barcode, modifiedBounds, barcodeData);
			}
		}

		/// <summary>
		/// Draws one engine into bounds, optionally with a supplement beside it. Each part gets its
		/// own device, created on its unrotated rectangle; the rectangle is then rotated for
		/// drawing. A failed size check on the supplement also suppresses the main symbol, and
		/// renderError is called at most once.
		/// </summary>
		static internal void RenderBarEngine(BarEngine barEngine, Func<RectangleF, IDrawingDevice> createDevice, Action renderError, IBarcodeReportItem barcode, RectangleF bounds, string barcodeData)
		{
			var tooLarge = false;

			RectangleF mainBarcodeBounds;
			string supplementBarcode = barcode.FormattedSupplementValue;
			// The supplement path runs when either the formatted value or the raw SupplementValue
			// is non-empty. The formatted value can still be null or empty here, and then the
			// length split counts it as zero characters.
			if (AllowsSupplementBarcode(barcode.Symbology) && (!string.IsNullOrEmpty(supplementBarcode) || !string.IsNullOrEmpty(barcode.SupplementValue as string)))
			{

				// The area is split so that each symbol's share of the width follows its share of
				// the characters.
				SplitBarcodesBounds(barcode, barcodeData, supplementBarcode, bounds, out mainBarcodeBounds, out var supplementBarcodeBounds);

				barEngine.CaptionPos = barcode.SupplementCaptionLocation;
				// A two-character value selects the 2-digit add-on. Any other length, including a
				// null value, selects the 5-digit one.
				barEngine.Style = supplementBarcode != null && supplementBarcode.Length == 2 ? BarEngine.BarStyle.cbsSupplement2 : BarEngine.BarStyle.cbsSupplement5;

				using var device = createDevice(supplementBarcodeBounds);

				supplementBarcodeBounds = Rotate(supplementBarcodeBounds, barcode);
				// When the main caption is below and the supplement's is not, the supplement is
				// shortened by one measured line of main data so it ends above that caption.
				if (barcode.CaptionLocation == BarCodeCaptionPosition.Below && barcode.SupplementCaptionLocation != BarCodeCaptionPosition.Below && !string.IsNullOrEmpty(barcodeData))
				{
					var captMsr = device.MeasureString(barcodeData);
					supplementBarcodeBounds.Height -= captMsr.Height;
				}

				// Only styles BarEngine.IsRegularBarcode accepts are width-checked; others are
				// always drawn.
				tooLarge = BarEngine.IsRegularBarcode((BarEngine.BarStyle)barcode.Symbology) && IsAreaTooSmall(device, barEngine, barcode.FormattedSupplementValue, supplementBarcodeBounds);
				if (!tooLarge)
				{
					barEngine.DrawEx(device, supplementBarcodeBounds, supplementBarcode);
				}

				// Restores the main style and caption position, which the main drawing below
				// depends on after the supplement pass.
				barEngine.CaptionPos = barcode.CaptionLocation;
				barEngine.Style = (BarEngine.BarStyle)barcode.Symbology;
			}
			else
			{
				mainBarcodeBounds = bounds;
			}

			using var mainDevice = createDevice(mainBarcodeBounds);
			mainBarcodeBounds = Rotate(mainBarcodeBounds, barcode);
			// Because of short-circuiting, once the supplement failed the main symbol is neither
			// measured nor drawn.
			tooLarge = tooLarge || BarEngine.IsRegularBarcode((BarEngine.BarStyle)barcode.Symbology) && IsAreaTooSmall(mainDevice, barEngine, barcodeData, mainBarcodeBounds);
			if (!tooLarge)
			{
				barEngine.DrawEx(mainDevice, mainBarcodeBounds, barcodeData);
			}

			if (tooLarge)
			{
				renderError();
			}
		}


		/// <summary>
		/// Parses the property's value text as a Length. Unlike the numeric getters below, it
		/// catches no exceptions.
		/// </summary>
		static internal Length GetCustomPropertyAsLength(string propertyName, Length defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					return new Length(cpd.Value.ToString());
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Returns the stored expression without evaluating it.
		/// </summary>
		static internal ExpressionInfo GetCustomPropertyAsExpression(string propertyName, ExpressionInfo defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					return cpd.Value;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// A null collection or a missing key returns defaultValue; an InvalidCastException is
		/// swallowed the same way.
		/// </summary>
		static internal bool GetCustomPropertyAsBoolean(string propertyName, bool defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					try
					{
						// Convert.ToBoolean on a string throws FormatException for unrecognised
						// text, and then the default value is returned.
						return Convert.ToBoolean(cpd.Value.ToString());
					}
					catch (FormatException)
					{
					}
					catch (InvalidCastException)
					{
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Parses with the current culture; "12.5" throws FormatException and returns the default.
		/// Convert.ToInt32 throws OverflowException for "3000000000", which is not caught and
		/// reaches the caller.
		/// </summary>
		static internal int GetCustomPropertyAsInteger(string propertyName, int defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					try
					{
						return Convert.ToInt32(cpd.Value.ToString());
					}
					catch (FormatException)
					{
					}
					catch (InvalidCastException)
					{
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// "256" or "-1" make Convert.ToByte throw OverflowException, which is not caught and
		/// reaches the caller.
		/// </summary>
		static internal byte GetCustomPropertyAsByte(string propertyName, byte defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					try
					{
						return Convert.ToByte(cpd.Value.ToString());
					}
					catch (FormatException)
					{
					}
					catch (InvalidCastException)
					{
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The invariant culture makes "1.5" parse the same way whatever the thread locale is.
		/// </summary>
		static internal float GetCustomPropertyAsFloat(string propertyName, float defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					try
					{
						return Convert.ToSingle(cpd.Value.ToString(), CultureInfo.InvariantCulture);
					}
					catch (FormatException)
					{
					}
					catch (InvalidCastException)
					{
					}
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Returns an empty string rather than null when the property is missing, which
		/// GetCustomPropertyAsEnum treats as absent.
		/// </summary>
		static internal string GetCustomPropertyAsString(string propertyName, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var cpd = customProperties[propertyName];
				if (cpd != null)
				{
					return cpd.Value.ToString();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Names match case-insensitively. An unknown name throws ArgumentException, and this
		/// method then returns the default. Enum.Parse also accepts numeric text such as "7" even
		/// when no member has that value. If T is not an enum type, Enum.Parse throws
		/// ArgumentException, so the default is returned.
		/// </summary>
		static internal T GetCustomPropertyAsEnum<T>(string propertyName, T defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			var strResult = GetCustomPropertyAsString(propertyName, customProperties);
			if (!string.IsNullOrEmpty(strResult))
			{
				try
				{
					return (T)Enum.Parse(typeof(T), strResult, true);
				}
				catch (ArgumentException)
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Matches TextAlign case-insensitively. Right maps to Far and Left to Near. Empty,
		/// "General" and any other value, for example "Justify", map to Center. A null style
		/// throws.
		/// </summary>
		static internal StringAlignmentEx GetHorizontalAlignment(IStyle style)
		{
			if (style == null) throw new ArgumentNullException(nameof(style));
			string alignment = style.TextAlign;
			if (string.IsNullOrEmpty(alignment) || string.Compare(alignment, "General", true, CultureInfo.InvariantCulture) == 0)
				return StringAlignmentEx.Center;
			if (string.Compare(alignment, "Right", true, CultureInfo.InvariantCulture) == 0)
				return StringAlignmentEx.Far;
			if (string.Compare(alignment, "Left", true, CultureInfo.InvariantCulture) == 0)
				return StringAlignmentEx.Near;
			return StringAlignmentEx.Center;
		}

		/// <summary>
		/// True only when a composite type is chosen, the formatted composite value is non-empty,
		/// and the symbology is RSS14Stacked or RSSLimited. Other RSS styles listed in
		/// GetCompositeColumn still return false here.
		/// </summary>
		static internal bool IsCompositeBarcode(IBarcodeReportItem barcode)
		{
			if (barcode.GS1CompositeType == GS1CompositeType.None || string.IsNullOrEmpty(barcode.FormattedGS1CompositeValue)) return false;
			var symbology = barcode.Symbology;
			if (symbology == BarCodeStyle.RSS14Stacked || symbology == BarCodeStyle.RSSLimited)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Column count passed to the dependent engine for the composite component of each RSS
		/// style, or 0 for any style not listed.
		/// </summary>
		static private int GetCompositeColumn(BarCodeStyle symbology)
		{
			switch (symbology)
			{
				case BarCodeStyle.RSS14Stacked:
				case BarCodeStyle.RSS14StackedOmnidirectional:
					return 2;
				case BarCodeStyle.RSSLimited:
					return 3;
				case BarCodeStyle.RSSExpanded:
				case BarCodeStyle.RSSExpandedStacked:
				case BarCodeStyle.RSS14Truncated:
				case BarCodeStyle.RSS14:
					return 4;
				default:
					return 0;
			}
		}

		// Modifies input bounds based on the Top/Bottom/Left/Right quiet zones.
		static internal RectangleF ModifyBounds(RectangleF bounds, IBarcodeReportItem barcode, float barHeight)
		{
			// All four quiet zones are converted to twips, as the bounds are.
			var quietZoneLeftTwips = barcode.QuietZoneLeft.ToTwips();
			var quietZoneRightTwips = barcode.QuietZoneRight.ToTwips();
			var quietZoneBottomTwips = barcode.QuietZoneBottom.ToTwips();
			var quietZoneTopTwips = barcode.QuietZoneTop.ToTwips();

			// For 90 and 270 degrees the rectangle is still in the unrotated frame, so the left
			// and right zones shrink its height, the top and bottom zones shrink its width, and
			// the offsets are swapped according to the direction.
			if (barcode.Rotation == Rotation.Rotate270Degrees || barcode.Rotation == Rotation.Rotate90Degrees)
			{
				bounds.X += barcode.Rotation == Rotation.Rotate90Degrees ? quietZoneBottomTwips : quietZoneTopTwips;
				bounds.Y += barcode.Rotation == Rotation.Rotate90Degrees ? quietZoneLeftTwips : quietZoneRightTwips;
				bounds.Height -= quietZoneLeftTwips + quietZoneRightTwips;
				bounds.Width -= quietZoneTopTwips + quietZoneBottomTwips;
				// Align the bounds along X-axis with regards of numerical errors
				if (barHeight > 0)
				{
					var remainder = bounds.Width - barHeight;
					if (remainder > 0)
					{
						bounds.X += remainder / 2;
						bounds.Width = barHeight;
					}
				}
			}
			else
			{
				// Example with no rotation: bounds (0, 0, 3000, 1000), left and right zones 100,
				// top and bottom 50, barHeight 600. The zones give (100, 50, 2800, 900); the
				// remainder of 300 moves Y by 150, giving (100, 200, 2800, 600).
				bounds.X += barcode.Rotation == Rotation.None ? quietZoneLeftTwips : quietZoneRightTwips;
				bounds.Y += barcode.Rotation == Rotation.None ? quietZoneTopTwips : quietZoneBottomTwips;
				bounds.Width -= quietZoneLeftTwips + quietZoneRightTwips;
				bounds.Height -= quietZoneTopTwips + quietZoneBottomTwips;
				// Align the bounds along Y-axis with regards of numerical errors
				if (barHeight > 0)
				{
					var remainder = bounds.Height - barHeight;
					if (remainder > 0)
					{
						bounds.Y += remainder / 2;
						bounds.Height = barHeight;
					}
				}
			}
			return bounds;
		}

		/// <summary>
		/// Corrects the bounds for rotated barcodes.
		/// </summary>
		/// <param name="bounds">The rectangle to correct.</param>
		/// <param name="barcode">The barcode item.</param>
		/// <returns>The corrected rectangle.</returns>
		static internal RectangleF Rotate(RectangleF bounds, IBarcodeReportItem barcode)
		{
			switch (barcode.Rotation)
			{
				case Rotation.Rotate270Degrees:
				case Rotation.Rotate90Degrees:
					var delta = (bounds.Width - bounds.Height) / 2;
					// Swaps width and height about the same centre. (0, 0, 2000, 600) has a delta
					// of 700 and becomes (700, -700, 600, 2000), still centred at (1000, 300).
					return new RectangleF(bounds.X + delta, bounds.Y - delta, bounds.Height, bounds.Width);
				default:
					return bounds;
			}
		}

		/// <summary>
		/// Determines whether a bounds rectangle is too small for a barcode.
		/// </summary>
		/// <param name="dc">The drawing context.</param>
		/// <param name="barEngine">The barcode engine.</param>
		/// <param name="text">The barcode.</param>
		/// <param name="rect">The anchoring rectangle.</param>
		/// <returns>True if the barcode is wider than the rectangle; otherwise false.</returns>
		static internal bool IsAreaTooSmall(IDrawingDevice dc, BarEngine barEngine, string text, RectangleF rect)
		{
			// A zero or negative BarWidth makes this return false whatever the measured width is.
			var barcodeWidth = barEngine.MeasureBarWidth(dc, rect, text);

			return barEngine.BarWidth > 0 && barcodeWidth > rect.Width;
		}

		/// <summary>
		/// Splits barcodeBounds along the reading direction into a main part and a supplement part,
		/// separated by the supplement spacing. Example: width 3500, spacing 100, 12 main and 5
		/// supplement characters. The usable 3400 splits 12/17, giving 2400 to the main symbol and
		/// 1000 to the supplement.
		/// </summary>
		static internal void SplitBarcodesBounds(IBarcodeReportItem barcode, string barcodeData, string supplementBarcodeData, RectangleF barcodeBounds, out RectangleF mainBounds, out RectangleF supplementBounds)
		{
			mainBounds = barcodeBounds;
			supplementBounds = barcodeBounds;
			var rotation = barcode.Rotation;
			bool isRotated = rotation == Rotation.Rotate90Degrees || rotation == Rotation.Rotate270Degrees;

			var totalSpace = isRotated ? barcodeBounds.Height : barcodeBounds.Width;
			var spacing = barcode.SupplementSpacing.ToTwips();
			totalSpace -= spacing;
			// When the spacing is larger than the available length, both outputs are empty
			// rectangles.
			if (totalSpace < 0)
			{
				mainBounds = RectangleF.Empty;
				supplementBounds = RectangleF.Empty;
				return;
			}

			var mainPart = (float)barcodeData.Length / (barcodeData.Length + (supplementBarcodeData?.Length ?? 0));
			var mainSpace = totalSpace * mainPart;

			var suppBarHeight = barcode.SupplementBarHeight.ToTwips();
			if (isRotated)
			{
				mainBounds.Height = mainSpace;
				supplementBounds.Height = totalSpace - mainSpace;

				// A non-zero supplement bar height caps the supplement's cross dimension but never
				// enlarges it.
				if (suppBarHeight != 0) supplementBounds.Width = Math.Min(supplementBounds.Width, suppBarHeight);

				// At 90 degrees the supplement follows the main symbol downward. At 270 degrees
				// the main symbol follows the supplement, and the supplement is moved to the right
				// edge of the main area.
				if (rotation == Rotation.Rotate90Degrees)
				{
					supplementBounds.Y = mainBounds.Bottom + spacing;
				}
				else
				{
					mainBounds.Y = supplementBounds.Bottom + spacing;
					supplementBounds.X += mainBounds.Width - supplementBounds.Width; // align bounds
				}
			}
			else
			{
				mainBounds.Width = mainSpace;
				supplementBounds.Width = totalSpace - mainSpace;

				if (suppBarHeight != 0) supplementBounds.Height = Math.Min(supplementBounds.Height, suppBarHeight);

				// With no rotation the supplement sits right of the main symbol, bottom-aligned.
				// For the remaining rotation the main symbol is placed right of the supplement
				// instead.
				if (rotation == Rotation.None)
				{
					supplementBounds.X = mainBounds.Right + spacing;
					supplementBounds.Y += mainBounds.Height - supplementBounds.Height; // align bounds
				}
				else
				{
					mainBounds.X = supplementBounds.Right + spacing;
				}
			}
		}
	}
}
