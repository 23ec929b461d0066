using System;
using System.Drawing;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using CustomPropertyDefinitionCollection = GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection;
using Rotation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.Rotation;
using Action = System.Action;
using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
using Direction = GrapeCity.ActiveReports.BarCodes.Direction;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
	/// <summary>
	/// Defines static utility methods for barcode components.
	/// </summary>
	public static class BarcodeUtils
	{
		/// <summary>
		/// Pixel values are treated as 96-dpi pixels when converted to twips.
		/// </summary>
		private const float DefaultDpi = 96.0f;
		//multiply the inch by this to get twips
		internal const float TwipsPerInch = 1440;

		/// <summary>
		/// Forces the Ean13 barcode checksum captions to be rendered.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static bool ForceEan13BarcodeChecksumCaption { get; set; }

		#region Barcode common
		/// <summary>
		/// Only Pdf417 is treated as 2D here. Every other symbology returns false.
		/// </summary>
		internal static bool Is2DBarcode(BarCodeStyle symbology)
		{
			if (symbology == BarCodeStyle.Pdf417)
				return true;
			return false;
		}

		/// <summary>
		/// Only these UPC/EAN styles can carry a 2- or 5-digit supplement. RenderBarEngine ignores
		/// supplement values for all others.
		/// </summary>
		internal static bool AllowsSupplementBarcode(BarCodeStyle symbology)
		{
			switch (symbology)
			{
				case BarCodeStyle.UPC_A:
				case BarCodeStyle.UPC_E0:
				case BarCodeStyle.UPC_E1:
				case BarCodeStyle.EAN_8:
				case BarCodeStyle.EAN_13:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the engine for the composite component drawn with the linear symbol. Composite
		/// types other than CCA or CCB leave the engine's default style. The fixed module size of
		/// 200 is replaced in RenderImpl once the real size is known.
		/// </summary>
		internal static BarEngine CreateBarEngineDependent(IBarcodeReportItem instance)
		{
			var result = new BarEngine(ForceEan13BarcodeChecksumCaption);

			switch (instance.GS1CompositeType)
			{
				case GS1CompositeType.CCA:
					result.Style = BarEngine.BarStyle.cbsCCA;
					break;
				case GS1CompositeType.CCB:
					result.Style = BarEngine.BarStyle.cbsCCB;
					break;
			}

			// The column count depends on the linear symbology. Symbologies not listed give 0.
			result.GS1CompositeColumn = GetCompositeColumn(instance.Symbology);

			result.IsAutoModuleSize = false;
			result.FixedModuleSize = 200;

			return result;
		}

		/// <summary>
		/// Copies every item option to a new engine. The Style cast relies on BarCodeStyle and
		/// BarStyle sharing numeric values.
		/// </summary>
		internal static BarEngine CreateBarEngine(IBarcodeReportItem instance)
		{
			var result = new BarEngine(ForceEan13BarcodeChecksumCaption);
			result.CheckSum = instance.CheckSum;
			result.Style = (BarEngine.BarStyle)instance.Symbology;
			result.NWRatio = instance.NWRatio;
			result.BarWidth = instance.NarrowBarWidth.ToTwips();
			result.PDF417Type = (int)instance.Pdf417OptionsType;
			result.PDF417Col = instance.Pdf417OptionsColumns;
			result.PDF417Row = instance.Pdf417OptionsRows;
			result.PDF417ErrorLevel = (int)instance.Pdf417ErrorCorrectionLevel;
			result.Code128Dpi = instance.Ean128Fnc1Dpi;
			// Pixels at 96 dpi become twips, truncated toward zero. For example, 2 px gives 2 *
			// 1440 / 96 = 30 twips.
			result.Code128BarAdjust = (int)(instance.Ean128Fnc1BarAdjust * TwipsPerInch / DefaultDpi);
			result.Code128ModuleSize = (int)(instance.Ean128Fnc1ModuleSize * TwipsPerInch / DefaultDpi);
			result.QRConnection = instance.QRCodeConnection;
			result.QRConnectionNo = instance.QRCodeConnectionNumber;
			result.QRErrorLevel = (int)instance.QRCodeErrorLevel;
			result.QRCodeMask = (int) instance.QRCodeMask;
			result.QRCodeModel = (int) instance.QRCodeModel;
			result.QRVersion = instance.QRCodeVersion;
			result.QRCodeEncoding = instance.QRCodeEncoding;
			result.Code49Grouping = instance.Code49Grouping;
			result.Code49Group = instance.Code49GroupNumber;
			result.RSSRowCount = instance.RssExpandedStackedRowCount;
			result.DataMatrixEcc000_140SymbolSize = instance.DataMatrixEcc000_140SymbolSize;
			result.DataMatrixEcc200EncodingMode = instance.DataMatrixEcc200EncodingMode;
			result.DataMatrixEcc200SymbolSize = instance.DataMatrixEcc200SymbolSize;
			result.DataMatrixEccMode = instance.DataMatrixEccMode;
			result.DataMatrixFileIdentifier = instance.DataMatrixFileIdentifier;
			result.DataMatrixStructureNumber = instance.DataMatrixStructureNumber;
			result.DataMatrixStructuredAppend = instance.DataMatrixStructuredAppend;
			result.DataMatrixEncoding = instance.DataMatrixEncoding;
			result.CaptionGrouping = instance.CaptionGrouping;
			result.CaptionPos = instance.CaptionLocation;
			result.CaptionAlign = ToTextAlign(instance.CaptionAlignment);
			result.MicroPDF417CompactionMode = instance.MicroPDF417CompactionMode;
			result.MicroPDF417FileID = instance.MicroPDF417FileID;
			result.MicroPDF417SegmentCount = instance.MicroPDF417SegmentCount;
			result.MicroPDF417SegmentIndex = instance.MicroPDF417SegmentIndex;
			result.MicroPDF417Version = instance.MicroPDF417Version;

			result.microQRMask = (int)instance.MicroQrMask;
			result.microQREncoding = instance.MicroQrEncoding;
			result.microQRErrorLevel = (int)instance.MicroQrErrorLevel;
			result.microQRVersion = (int)instance.MicroQrVersion;

			result.MaxiCodeMode = instance.MaxiCodeMode;
			// Aztec settings apply only when the item implements IAztecBarcode. Otherwise the
			// engine keeps its own defaults.
			if (instance is IAztecBarcode aztec)
			{
				result.AztecErrorCorrection = aztec.AztecErrorCorrection;
				result.AztecLayers = aztec.AztecLayers;
				result.AztecEncoding = aztec.AztecEncoding;
			}

			// A composite type is passed on only when IsCompositeBarcode holds, so a type set
			// without a value or on another symbology is ignored.
			var isCompositeBarcode = IsCompositeBarcode(instance);
			result.GS1CompositeType = isCompositeBarcode
				? instance.GS1CompositeType
				: GS1CompositeType.None;

			// Auto module sizing is off for composites because RenderImpl sets one shared size for
			// both engines.
			result.IsAutoModuleSize = !isCompositeBarcode;
			result.FixedModuleSize = 200;

			return result;
		}
		/// <summary>
		/// Any value other than Near or Far, including undefined ones, maps to Center.
		/// </summary>
		internal static TextAlignment ToTextAlign(StringAlignmentEx alignment)
		{
			switch (alignment)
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
		/// A missing collection or property yields the default. The text is parsed by Length with
		/// no exception handling here.
		/// </summary>
		internal static Length GetCustomPropertyAsLength(string name, Length defaultValue, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					return new Length(customProperty.Value.ToString());
				}
			}
			return defaultValue;
		}

		internal static ExpressionInfo
			GetCustomPropertyAsExpression(string name, ExpressionInfo defaultValue,
				CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					// The expression is returned as stored, not evaluated.
					return customProperty.Value;
				}
			}
			return defaultValue;
		}
		internal static bool
			GetCustomPropertyAsBoolean(string name, bool defaultValue,
				CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					try
					{
						return Convert.ToBoolean(customProperty.Value.ToString());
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
		internal static int
			GetCustomPropertyAsInteger(string name, int defaultValue,
				CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					try
					{
						// Text that fails to parse as an integer falls back to the default.
						return Convert.ToInt32(customProperty.Value.ToString());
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
		internal static byte
			GetCustomPropertyAsByte(string name, byte defaultValue,
				CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					try
					{
						return Convert.ToByte(customProperty.Value.ToString());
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
		internal static float
			GetCustomPropertyAsFloat(string name, float defaultValue,
				CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					try
					{
						// Invariant culture makes "1.5" parse the same on every machine locale.
						return Convert.ToSingle(customProperty.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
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
		/// A missing property yields an empty string, never null, so callers can test with
		/// IsNullOrEmpty.
		/// </summary>
		internal static string GetCustomPropertyAsString(string name, CustomPropertyDefinitionCollection customProperties)
		{
			if (customProperties != null)
			{
				var customProperty = customProperties[name];
				if (customProperty != null)
				{
					return customProperty.Value.ToString();
				}
			}
			return string.Empty;
		}

		internal static T GetCustomPropertyAsEnum<T>(
			string name,
			T defaultValue,
			CustomPropertyDefinitionCollection customProperties)
		{
			var value = GetCustomPropertyAsString(name, customProperties);
			if (!string.IsNullOrEmpty(value))
			{
				try
				{
					// Matching is case-insensitive. Enum.Parse also accepts numeric text and
					// comma-separated names. Unknown names fall back to the default.
					return (T)Enum.Parse(typeof(T), value, true);
				}
				catch (ArgumentException)
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Empty or "General" alignment centres the barcode, as do unrecognised values. Comparison
		/// ignores case.
		/// </summary>
		internal static StringAlignmentEx GetHorizontalAlignment(IStyle style)
		{
			if (style == null)
			{
				throw new ArgumentNullException("style");
			}
			var alignment = style.TextAlign;
			if (string.IsNullOrEmpty(alignment) || string.Compare(alignment, "General", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return StringAlignmentEx.Center;
			}
			if (string.Compare(alignment, "Right", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return StringAlignmentEx.Far;
			}
			if (string.Compare(alignment, "Left", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return StringAlignmentEx.Near;
			}
			return StringAlignmentEx.Center;
		}

		/// <summary>
		/// A composite requires a type other than None, a non-empty formatted value, and
		/// RSS14Stacked or RSSLimited. Other RSS styles have composite columns but are not treated
		/// as composites here.
		/// </summary>
		internal static bool IsCompositeBarcode(IBarcodeReportItem instance)
		{
			if (instance.GS1CompositeType == GS1CompositeType.None ||
				string.IsNullOrEmpty(instance.FormattedGS1CompositeValue))
			{
				return false;
			}

			switch (instance.Symbology)
			{
				case BarCodeStyle.RSS14Stacked:
				case BarCodeStyle.RSSLimited:
					return true;
				default:
					return false;
			}
		}

		private static int GetCompositeColumn(BarCodeStyle symbology)
		{
			switch (symbology)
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

		#endregion

		#region Draw barcodes
		internal static void RenderImpl(
			Func<RectangleF, IDrawingDevice> deviceFactory,
			Action reportWarning,
			IBarcodeReportItem instance,
			RectangleF bounds,
			string captionText,
			ITextMetricsProvider textMetricsProvider)
		{
			// Quiet zones and bar height are applied before any composite or supplement split, so
			// every later layout step works inside these reduced bounds.
			var modifiedBounds = ModifyBounds(bounds, instance, instance.BarHeight.ToTwips());

			if (BarcodeUtils.IsCompositeBarcode(instance))
			{
				var instanceDependent = CreateBarEngineDependent(instance);
				var instanceOwner = CreateBarEngine(instance);
				var barEngines = new[] { instanceDependent, instanceOwner };
				string[] barcodeValues = { instance.FormattedGS1CompositeValue, captionText };
				// In the composite path, rotation is applied here, before the size calculation.
				// The symbol rectangles therefore come back in rotated space.
				modifiedBounds = Rotate(modifiedBounds, instance);

				// Get properly sized symbol bounds
				var lineHeight = (float)Math.Ceiling(textMetricsProvider.MeasureString(
					instance.FontInfo,
					"M",
					new StringFormatEx {WrapMode = WrapMode.NoWrap}).Height);

				// Filled by CalculateCompositeBarcodeSize. Index 0 matches barEngines[0] (the
				// dependent engine) and index 1 matches the owner engine.
				RectangleF[] symbols;
				double minModuleSize;

				// Get best module size here
				BarEngine.CalculateCompositeBarcodeSize(
					modifiedBounds,
					instance.CaptionLocation,
					lineHeight,
					(Direction)instance.Rotation,
					barEngines,
					barcodeValues,
					false,
					out symbols,
					out minModuleSize);

				// Both engines get the same module size so the composite component and the linear
				// symbol are drawn at one scale. The 200 set at creation is only a starting value.
				instanceDependent.FixedModuleSize = minModuleSize;
				instanceOwner.FixedModuleSize = minModuleSize;

				// With the caption above, the dependent engine draws the owner's caption text and
				// alignment, so the text sits above the stacked pair. With the caption below, only
				// the owner draws it. Any other position leaves both engines as they were created.
				switch (instance.CaptionLocation)
				{
					case BarCodeCaptionPosition.Above:
						instanceDependent.CaptionPos = BarCodeCaptionPosition.Above;
						instanceDependent.CaptionAlign = instanceOwner.CaptionAlign;
						instanceDependent.CompositeCaptionLabel = instanceOwner.GetCaption(captionText);
						instanceOwner.CaptionPos = BarCodeCaptionPosition.None;
						break;

					case BarCodeCaptionPosition.Below:
						instanceDependent.CaptionPos = BarCodeCaptionPosition.None;
						instanceOwner.CaptionPos = BarCodeCaptionPosition.Below;
						break;
				}

				// The order follows the barEngines array passed above: [0] is the dependent
				// symbol, [1] is the owner.
				var innerBarcodeBounds = symbols[1];
				var outerBarcodeBounds = symbols[0];

				// Each call draws on its own device and may raise its own warning. Two warnings
				// are possible for one composite item.
				RenderBarEngine(instanceOwner, deviceFactory, reportWarning, instance, innerBarcodeBounds, captionText);
				RenderBarEngine(instanceDependent, deviceFactory, reportWarning, instance, outerBarcodeBounds,
					instance.FormattedGS1CompositeValue);
			}
			else
			{
				// Non-composite items use a single engine over the quiet-zone-adjusted bounds.
				var barEngine = CreateBarEngine(instance);
				RenderBarEngine(barEngine, deviceFactory, reportWarning, instance, modifiedBounds, captionText);
			}
		}

		/// <summary>
		/// Draws the barcode.
		/// Checks for AreaTooSmall condition and if it occurs, reports a warning.
		/// </summary>
		/// <param name="engine">Barcode engine.</param>
		/// <param name="deviceFactory">Delegate for creating drawing device.</param>
		/// <param name="reportWarning">Delegate for warning render.</param>
		/// <param name="instance">Barcode report item.</param>
		/// <param name="bounds">Barcode bounds.</param>
		/// <param name="captionText">Barcode caption text.</param>
		internal static void RenderBarEngine(
			BarEngine engine,
			Func<RectangleF, IDrawingDevice> deviceFactory,
			Action reportWarning,
			IBarcodeReportItem instance,
			RectangleF bounds,
			string captionText)
		{
			RectangleF modifiedBounds;
			var doRenderWarning = false;

			// Render supplement barcode (UPC/EAN only)
			var suppBarcodeValue = instance.FormattedSupplementValue;
			// A supplement is drawn when either the formatted value or the raw SupplementValue
			// string is non-empty. A raw value that is not a string counts as absent.
			if (AllowsSupplementBarcode(instance.Symbology) &&
				(!string.IsNullOrEmpty(suppBarcodeValue) || !string.IsNullOrEmpty(instance.SupplementValue as string)))
			{
				RectangleF suppBarcodeBounds;
				// The supplement and the main symbol each receive a slice of the bounds, separated
				// by SupplementSpacing.
				SplitBarcodesBounds(instance, captionText, suppBarcodeValue, bounds, out modifiedBounds, out suppBarcodeBounds);

				// Set style, caption position
				engine.CaptionPos = instance.SupplementCaptionLocation;
				// A two-character value selects the 2-digit supplement. Any other length,
				// including null, selects the 5-digit form.
				engine.Style = suppBarcodeValue != null && suppBarcodeValue.Length == 2 ? BarEngine.BarStyle.bsUPCSup2 : BarEngine.BarStyle.bsUPCSup5;

				// Draw Barcode
				using (var device = deviceFactory(suppBarcodeBounds))
				{
					// Rotate bounds
					suppBarcodeBounds = Rotate(suppBarcodeBounds, instance);

					// When the main caption is below and the supplement caption is not, the
					// supplement loses the caption height. This keeps its bars level with the main
					// bars rather than running into the caption band.
					if (instance.CaptionLocation == BarCodeCaptionPosition.Below &&
						instance.SupplementCaptionLocation != BarCodeCaptionPosition.Below &&
						!string.IsNullOrEmpty(captionText))
					{
						// The caption is measured on the supplement's own device, so font metrics
						// match that device.
						var sz = device.MeasureString(captionText);
						suppBarcodeBounds.Height -= sz.Height;
					}

					// Only regular barcodes are checked for size. The check measures
					// FormattedSupplementValue, while drawing uses suppBarcodeValue.
					doRenderWarning = BarEngine.IsRegularBarcode((BarEngine.BarStyle)instance.Symbology) && IsAreaTooSmall(device, engine, instance.FormattedSupplementValue, suppBarcodeBounds);

					if (!doRenderWarning)
					{
						// Drawing is skipped when the area is too small. Nothing partial is
						// rendered.
						engine.DrawEx(device, suppBarcodeBounds, suppBarcodeValue);
					}
				}

				// Reset style, caption position
				engine.CaptionPos = instance.CaptionLocation;
				// The engine is reused for the main symbol below, so its style and caption
				// position must be restored first. Otherwise the main bars would be drawn as a
				// supplement.
				engine.Style = (BarEngine.BarStyle)instance.Symbology;
			}
			else
			{
				// Without a supplement, the main symbol uses the whole bounds.
				modifiedBounds = bounds;
			}

			using (var device = deviceFactory(modifiedBounds))
			{
				// Rotate bounds
				modifiedBounds = Rotate(modifiedBounds, instance);

				// Once the supplement is too small, the main symbol is not drawn either. A single
				// warning covers both.
				doRenderWarning = doRenderWarning || (BarEngine.IsRegularBarcode((BarEngine.BarStyle)instance.Symbology) && IsAreaTooSmall(device, engine, captionText, modifiedBounds));
				if (!doRenderWarning)
				{
					engine.DrawEx(device, modifiedBounds, captionText);
				}
			}

			// The warning is raised after both devices are disposed, and at most once per call.
			if (doRenderWarning)
			{
				reportWarning();
			}
		}

		/// <summary>
		/// Subtracts quiet zones and, if a bar height is given, centres the bars across it. For
		/// example, with no rotation, bounds of 2880 x 1440 twips, left and right zones of 144 and
		/// bar height 720, the width becomes 2592, Y moves down by 360 and the height becomes 720.
		/// A height of zero or less keeps the full remaining height. Zones larger than the bounds
		/// leave a negative size.
		/// </summary>
		internal static RectangleF ModifyBounds(RectangleF bounds, IBarcodeReportItem instance, float height)
		{
			var left = instance.QuietZoneLeft.ToTwips();
			var right = instance.QuietZoneRight.ToTwips();
			var top = instance.QuietZoneTop.ToTwips();
			var bottom = instance.QuietZoneBottom.ToTwips();
			// For 90 and 270 degrees, the bar height runs along X. The quiet zones are mapped to
			// the sides they occupy after rotation.
			if (instance.Rotation == Rotation.Rotate270Degrees ||
				instance.Rotation == Rotation.Rotate90Degrees)
			{
				bounds.X += instance.Rotation == Rotation.Rotate90Degrees ? bottom : top;
				bounds.Y += instance.Rotation == Rotation.Rotate90Degrees ? left : right;
				bounds.Height -= (left + right);
				bounds.Width -= (top + bottom);
				// The bar height only shrinks the area, never enlarges it. A diff of zero or less
				// leaves the bounds unchanged.
				if (height > 0)
				{
					var diff = bounds.Width - height;
					if (diff > 0)
					{
						bounds.X += diff / 2;
						bounds.Width = height;
					}
				}
			}
			else
			{
				// At 180 degrees, the right and bottom zones become the leading offsets.
				bounds.X += instance.Rotation == Rotation.None ? left : right;
				bounds.Y += instance.Rotation == Rotation.None ? top : bottom;
				bounds.Width -= left + right;
				bounds.Height -= top + bottom;
				if (height > 0)
				{
					var diff = bounds.Height - height;
					if (diff > 0)
					{
						bounds.Y += diff / 2;
						bounds.Height = height;
					}
				}
			}
			return bounds;
		}

		/// <summary>
		/// Swaps width and height about the same centre. For example, 2000 x 1000 at 90 degrees
		/// gives diff 500, X + 500, Y - 500 and a size of 1000 x 2000. Other rotations are returned
		/// unchanged.
		/// </summary>
		internal static RectangleF Rotate(RectangleF bounds, IBarcodeReportItem instance)
		{
			switch (instance.Rotation)
			{
				case Rotation.Rotate90Degrees:
				case Rotation.Rotate270Degrees:
					var diff = (bounds.Width - bounds.Height) / 2;
					return new RectangleF(bounds.X + diff, bounds.Y - diff, bounds.Height, bounds.Width);
				default:
					return bounds;
			}
		}

		internal static bool IsAreaTooSmall(IDrawingDevice device, BarEngine barcode, string caption, RectangleF barcodeBounds)
		{
			var requiredWidth = barcode.MeasureBarWidth(device, barcodeBounds, caption);
			// A BarWidth of zero or less never counts as too small, whatever width the engine
			// requires.
			return barcode.BarWidth > 0 && requiredWidth > barcodeBounds.Width;
		}

		/// <summary>
		/// Divides the length along the bars between two symbols in proportion to their value
		/// lengths, leaving SupplementSpacing between them. Both strings must be non-null, and
		/// their combined length must be non-zero for the ratio to be finite. For example, with
		/// 3000 twips, spacing 0, a first value of 12 characters and a second of 4, ratio = 0.75:
		/// the first out rectangle gets 2250 and the second gets 750.
		/// </summary>
		internal static void SplitBarcodesBounds(IBarcodeReportItem instance, string mainBarcodeValue, string suppBarcodeValue, RectangleF inputBounds, out RectangleF suppBarcodeBounds, out RectangleF mainBarcodeBounds)
		{
			suppBarcodeBounds = inputBounds;
			mainBarcodeBounds = inputBounds;

			var rotation = instance.Rotation;
			var invertOrientation = rotation == Rotation.Rotate90Degrees || rotation == Rotation.Rotate270Degrees;

			// Calculate width available for barcodes
			var totalWidth = invertOrientation ? inputBounds.Height : inputBounds.Width;
			var suppSpacing = instance.SupplementSpacing.ToTwips();
			totalWidth -= suppSpacing;
			// When the spacing uses up all the room, both rectangles are empty and no other field
			// is set.
			if (totalWidth < 0)
			{
				suppBarcodeBounds = RectangleF.Empty;
				mainBarcodeBounds = RectangleF.Empty;
				return;
			}

			// Calculate main barcode bounds width depending on barcode values
			float ratio = (float)mainBarcodeValue.Length / (float)(mainBarcodeValue.Length + suppBarcodeValue.Length);
			// The share computed from the first value's length is assigned to suppBarcodeBounds.
			float width = totalWidth * ratio;

			// Rotate bounds if necessary
			var suppHeight = instance.SupplementBarHeight.ToTwips();
			// When rotated, the split runs along Y and the heights become widths.
			if (invertOrientation)
			{
				suppBarcodeBounds.Height = width;
				mainBarcodeBounds.Height = totalWidth - width;

				// A SupplementBarHeight of zero means no cap. Otherwise the cap narrows the
				// mainBarcodeBounds extent across the bars.
				if (suppHeight != 0)
				{
					mainBarcodeBounds.Width = Math.Min(mainBarcodeBounds.Width, suppHeight);
				}

				// At 90 degrees, suppBarcodeBounds comes first along Y. At 270 degrees the order
				// is reversed.
				if (rotation == Rotation.Rotate90Degrees)
				{
					mainBarcodeBounds.Y = suppBarcodeBounds.Bottom + suppSpacing;
				}
				else
				{
					// Shifting X keeps the narrowed rectangle flush with the far edge of the other
					// one.
					suppBarcodeBounds.Y = mainBarcodeBounds.Bottom + suppSpacing;

					// Reset X to match Supp barcode
					mainBarcodeBounds.X += suppBarcodeBounds.Width - mainBarcodeBounds.Width;
				}
			}
			else
			{
				// Without rotation, the split runs along X.
				suppBarcodeBounds.Width = width;
				mainBarcodeBounds.Width = totalWidth - width;

				// Caps the height of mainBarcodeBounds only.
				if (suppHeight != 0)
				{
					mainBarcodeBounds.Height = Math.Min(mainBarcodeBounds.Height, suppHeight);
				}

				// Reposition bounds
				if (rotation == Rotation.None)
				{
					// With no rotation, suppBarcodeBounds is on the left. At 180 degrees it is on
					// the right.
					mainBarcodeBounds.X = suppBarcodeBounds.Right + suppSpacing;

					// Reset Y to match Supp barcode
					mainBarcodeBounds.Y += suppBarcodeBounds.Height - mainBarcodeBounds.Height;
				}
				else
				{
					// At 180 degrees, the capped rectangle keeps its original Y, so it is aligned
					// to the top edge.
					suppBarcodeBounds.X = mainBarcodeBounds.Right + suppSpacing;
				}
			}
		}
		#endregion

		#region Component constants
		internal static class BarcodeConstants
		{
			/// <summary>
			/// Default encoding.
			/// </summary>
			internal static readonly System.Text.Encoding BarCodeEncodingDefault = System.Text.Encoding.GetEncoding(65001);

			/// <summary>
			/// The name of the NWRatio custom property
			/// </summary>
			internal const string NWRatioPropertyName = "dd:NWRatio";
			/// <summary>
			/// The default NWRatio value
			/// </summary>
			internal static float NWRatioDefault = 0f;
			/// <summary>
			/// The name of the QuietZone.Left custom property
			/// </summary>
			internal const string QuietZoneLeftPropertyName = "dd:QuietZone.Left";
			/// <summary>
			/// The name of the QuietZone.Right custom property
			/// </summary>
			internal const string QuietZoneRightPropertyName = "dd:QuietZone.Right";
			/// <summary>
			/// The name of the QuietZone.Top custom property
			/// </summary>
			internal const string QuietZoneTopPropertyName = "dd:QuietZone.Top";
			/// <summary>
			/// The name of the QuietZone.Bottom custom property
			/// </summary>
			internal const string QuietZoneBottomPropertyName = "dd:QuietZone.Bottom";
			/// <summary>
			/// The default QuietZone value for left and right properties
			/// </summary>
			internal static Length QuietZoneDefault = (Length)"0.0in";
			/// <summary>
			/// The default QuietZone value for top properties
			/// </summary>
			internal static Length QuietZoneTopDefault = (Length)"0in";
			/// <summary>
			/// The default QuietZone value for bottom properties
			/// </summary>
			internal static Length QuietZoneBottomDefault = (Length)"0in";
			/// <summary>
			/// The name of the NarrowBarWidth custom property
			/// </summary>
			internal const string NarrowBarWidthPropertyName = "dd:NarrowBarWidth";
			/// <summary>
			/// The name of the BarHeight custom property
			/// </summary>
			internal const string BarHeightPropertyName = "dd:BarHeight";
			/// <summary>
			/// The name of the SupplementBarHeight custom property
			/// </summary>
			internal const string SupplementBarHeightPropertyName = "dd:SupplementOptions.SupplementBarHeight";
			/// <summary>
			/// The name of the SupplementSpacing custom property
			/// </summary>
			internal const string SupplementSpacingPropertyName = "dd:SupplementOptions.SupplementSpacing";
			/// <summary>
			/// The property name of InvalidBarcodeText
			/// </summary>
			internal const string InvalidBarcodeTextPropertyName = "dd:InvalidBarcodeText";
			/// <summary>
			/// The default Invalid Barcode Text
			/// </summary>
			internal static string InvalidBarcodeTextDefault = "Invalid barcode data";
			/// <summary>
			/// The name of the Value custom property
			/// </summary>
			internal const string ValuePropertyName = "dd:Value";
			/// <summary>
			/// The name of the SupplementValue custom property
			/// </summary>
			internal const string SupplementValuePropertyName = "dd:SupplementOptions.SupplementValue";
			/// <summary>
			/// The name of the CheckSum custom property
			/// </summary>
			internal const string CheckSumPropertyName = "dd:ComputeChecksum";
			/// <summary>
			/// The default value of the CheckSum custom property
			/// </summary>
			internal const bool CheckSumDefault = true;
			/// <summary>
			/// The name of the QRCode.Connection custom property
			/// </summary>
			internal const string QRCodeConnectionPropertyName = "dd:QRCodeOptions.Connection";
			/// <summary>
			/// The default value of the QRCode.Connection custom property
			/// </summary>
			internal const bool QRCodeConnectionDefault = false;
			/// <summary>
			/// The name of the Code49.Grouping custom property
			/// </summary>
			internal const string Code49GroupingPropertyName = "dd:Code49Options.Grouping";
			/// <summary>
			/// The default value of the Code49.Grouping custom property
			/// </summary>
			internal const bool Code49GroupingDefault = false;
			/// <summary>
			/// The name of the RssExpandedStacked.RowCount custom property
			/// </summary>
			internal const string RssExpandedStackedRowCountPropertyName = "dd:RssExpandedStacked.RowCount";
			/// <summary>
			/// The default value of the RssExpandedStacked.RowCount custom property
			/// </summary>
			internal const int RssExpandedStackedRowCountDefault = 2;
			/// <summary>
			/// The name of the Ean128Fnc1Dpi custom property
			/// </summary>
			internal const string Ean128Fnc1DpiPropertyName = "dd:Resolution";
			/// <summary>
			/// The default value of the Ean128Fnc1Dpi custom property
			/// </summary>
			internal const int Ean128Fnc1DpiDefault = 96;
			/// <summary>
			/// The name of the Columns custom property
			/// </summary>
			internal const string ColumnsPropertyName = "dd:Pdf417Options.Columns";
			internal const int ColumnsDefault = -1;
			/// <summary>
			/// The name of the Rows custom property
			/// </summary>
			internal const string RowsPropertyName = "dd:Pdf417Options.Rows";
			internal const int RowsDefault = -1;

			/// <summary>
			/// The name of the Ean128Fnc1ModuleSize custom property
			/// </summary>
			internal const string Ean128Fnc1ModuleSizePropertyName = "dd:Ean128Fnc1Options.ModuleSize";
			/// <summary>
			/// The default value of the Ean128Fnc1ModuleSize custom property
			/// </summary>
			internal const int Ean128Fnc1ModuleSizeDefault = 0;
			/// <summary>
			/// The name of the Ean128Fnc1BarAdjust custom property
			/// </summary>
			internal const string Ean128Fnc1BarAdjustPropertyName = "dd:Ean128Fnc1Options.BarAdjust";
			/// <summary>
			/// The default value of the Ean128Fnc1BarAdjust custom property
			/// </summary>
			internal const int Ean128Fnc1BarAdjustDefault = 0;
			/// <summary>
			/// The name of the Code49.GroupNumber custom property
			/// </summary>
			internal const string Code49GroupNumberPropertyName = "dd:Code49Options.GroupNumber";
			/// <summary>
			/// The default value of the Code49.GroupNumber custom property
			/// </summary>
			internal const int Code49GroupNumberDefault = 0;
			/// <summary>
			/// The name of the QRCode.ConnectionNumber custom property
			/// </summary>
			internal const string QRCodeConnectionNumberPropertyName = "dd:QRCodeOptions.ConnectionNumber";
			/// <summary>
			/// The default value of the QRCode.ConnectionNumber custom property
			/// </summary>
			internal const int QRCodeConnectionNumberDefault = 0;
			/// <summary>
			/// The name of the QRCode.Version custom property
			/// </summary>
			internal const string QRCodeVersionPropertyName = "dd:QRCodeOptions.Version";
			/// <summary>
			/// The default value of the QRCode.Version custom property
			/// </summary>
			internal const int QRCodeVersionDefault = -1;
			/// <summary>
			/// The name of the CaptionGrouping custom property.
			/// </summary>
			internal const string CaptionGroupingPropertyName = "dd:CaptionGrouping";
			/// <summary>
			/// The default value of the CaptionGrouping custom property.
			/// </summary>
			internal const bool CaptionGroupingDefault = true;
			/// <summary>
			/// The name of the CaptionLocation custom property.
			/// </summary>
			internal const string CaptionLocationPropertyName = "dd:CaptionLocation";
			/// <summary>
			/// The default value of the CaptionLocation custom property.
			/// </summary>
			internal const BarCodeCaptionPosition CaptionLocationDefault = BarCodeCaptionPosition.None;

			/// <summary>
			/// The default value of the SupplementCaptionLocation custom property.
			/// </summary>
			internal const BarCodeCaptionPosition SupplementCaptionLocationDefault = BarCodeCaptionPosition.Above;

			/// <summary>
			/// The name of the Symbology custom property
			/// </summary>
			internal const string SymbologyPropertyName = "dd:Symbology";
			/// <summary>
			/// The default value of the Symbology custom property
			/// </summary>
			internal const BarCodeStyle SymbologyDefault = BarCodeStyle.Ansi39;
			/// <summary>
			/// The name of the Rotation custom property
			/// </summary>
			internal const string RotationPropertyName = "dd:Rotation";
			/// <summary>
			/// The default value of the Rotation custom property
			/// </summary>
			internal const Rotation RotationDefault = Rotation.None;
			/// <summary>
			/// The name of the SupplementCaptionLocation custom property
			/// </summary>
			internal const string SupplementOptionsCaptionLocationPropertyName = "dd:SupplementOptions.SupplementCaptionLocation";
			/// <summary>
			/// The name of the Pdf417Type custom property
			/// </summary>
			internal const string Pdf417TypePropertyName = "dd:Pdf417Options.Type";
			/// <summary>
			/// The default value of the Pdf417Type custom property
			/// </summary>
			internal const Pdf417Type Pdf417TypeDefault = Pdf417Type.Normal;
			/// <summary>
			/// The name of the ErrorCorrectionLevel custom property
			/// </summary>
			internal const string ErrorCorrectionLevelPropertyName = "dd:Pdf417Options.ErrorCorrectionLevel";
			/// <summary>
			/// The default value of the ErrorCorrectionLevel custom property
			/// </summary>
			internal const ErrorCorrectionLevel ErrorCorrectionLevelDefault = ErrorCorrectionLevel.Level0;
			/// <summary>
			/// The name of the DataElementStyle custom property
			/// </summary>
			internal const string DataElementStylePropertyName = "dd:DataElementStyle";
			/// <summary>
			/// The default value of the DataElementStyle custom property
			/// </summary>
			internal const DataElementStyle DataElementStyleDefault = DataElementStyle.AttributeNormal;
			/// <summary>
			/// The name of the QRCode.ErrorLevel custom property
			/// </summary>
			internal const string QRCodeErrorLevelPropertyName = "dd:QRCodeOptions.ErrorLevel";
			/// <summary>
			/// The default value of the QRCode.ErrorLevel custom property
			/// </summary>
			internal const QRCodeErrorLevel QRCodeErrorLevelDefault = QRCodeErrorLevel.L;
			/// <summary>
			/// The name of the QRCode.Mask custom property
			/// </summary>
			internal const string QRCodeMaskPropertyName = "dd:QRCodeOptions.Mask";
			/// <summary>
			/// The default value of the QRCode.Mask custom property
			/// </summary>
			internal const Mask QRCodeMaskDefault = Mask.Auto;
			/// <summary>
			/// The name of the QRCode.Model custom property
			/// </summary>
			internal const string QRCodeModelPropertyName = "dd:QRCodeOptions.Model";
			/// <summary>
			/// The default value of the QRCode.Model custom property
			/// </summary>
			internal const Model QRCodeModelDefault = Model.Model2;
			/// <summary>
			/// The name of the QRCode.Encoding custom property
			/// </summary>
			internal const string QRCodeEncodingPropertyName = "dd:QRCodeOptions.Encoding";
			/// <summary>
			/// The name of the DataMatrixEcc000_140SymbolSize custom property
			/// </summary>
			internal const string DataMatrixEcc000_140SymbolSizePropertyName = "dd:DataMatrixOptions.Ecc000_140SymbolSize";
			/// <summary>
			/// The default value of the DataMatrixEcc000_140SymbolSize custom property
			/// </summary>
			internal const DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSizeDefault = DataMatrixEcc000_140SymbolSize.Auto;
			/// <summary>
			/// The name of the DataMatrixEcc200EncodingMode custom property
			/// </summary>
			internal const string DataMatrixEcc200EncodingModePropertyName = "dd:DataMatrixOptions.Ecc200EncodingMode";
			/// <summary>
			/// The default value of the DataMatrixEcc200EncodingMode custom property
			/// </summary>
			internal const DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingModeDefault = DataMatrixEcc200EncodingMode.Auto;
			/// <summary>
			/// The name of the DataMatrixEcc200SymbolSize custom property
			/// </summary>
			internal const string DataMatrixEcc200SymbolSizePropertyName = "dd:DataMatrixOptions.Ecc200SymbolSize";
			/// <summary>
			/// The default value of the DataMatrixEcc200SymbolSize custom property
			/// </summary>
			internal const DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSizeDefault = DataMatrixEcc200SymbolSize.SquareAuto;
			/// <summary>
			/// The name of the DataMatrixEccMode custom property
			/// </summary>
			internal const string DataMatrixEccModePropertyName = "dd:DataMatrixOptions.EccMode";
			/// <summary>
			/// The default value of the DataMatrixEccMode custom property
			/// </summary>
			internal const DataMatrixEccMode DataMatrixEccModeDefault = DataMatrixEccMode.ECC200;
			/// <summary>
			/// The name of the DataMatrixFileIdentifier custom property
			/// </summary>
			internal const string DataMatrixFileIdentifierPropertyName = "dd:DataMatrixOptions.FileIdentifier";
			/// <summary>
			/// The default value of the DataMatrixFileIdentifier custom property
			/// </summary>
			internal const byte DataMatrixFileIdentifierDefault = 0;
			/// <summary>
			/// The name of the DataMatrixStructureNumber custom property
			/// </summary>
			internal const string DataMatrixStructureNumberPropertyName = "dd:DataMatrixOptions.StructureNumber";
			/// <summary>
			/// The default value of the DataMatrixStructureNumber custom property
			/// </summary>
			internal const int DataMatrixStructureNumberDefault = 0;
			/// <summary>
			/// The name of the DataMatrixStructuredAppend custom property
			/// </summary>
			internal const string DataMatrixStructuredAppendPropertyName = "dd:DataMatrixOptions.StructuredAppend";
			/// <summary>
			/// The default value of the DataMatrixStructuredAppend custom property
			/// </summary>
			internal const bool DataMatrixStructuredAppendDefault = false;
			/// <summary>
			/// The name of the DataMatrixEncoding custom property
			/// </summary>
			internal const string DataMatrixEncodingPropertyName = "dd:DataMatrixCodeOptions.Encoding";
			/// <summary>
			/// The name of the MicroPDF417CompactionMode custom property
			/// </summary>
			internal const string MicroPDF417CompactionModePropertyName = "dd:MicroPDF417Options.CompactionMode";
			/// <summary>
			/// The default value of the MicroPDF417CompactionMode custom property
			/// </summary>
			internal const MicroPDF417SymbolCompactionMode MicroPDF417CompactionModeDefault = MicroPDF417SymbolCompactionMode.Auto;
			/// <summary>
			/// The name of the MicroPDF417Version custom property
			/// </summary>
			internal const string MicroPDF417VersionPropertyName = "dd:MicroPDF417Options.Version";
			/// <summary>
			/// The default value of the MicroPDF417Version custom property
			/// </summary>
			internal const MicroPDF417SymbolVersion MicroPDF417VersionDefault = MicroPDF417SymbolVersion.ColumnPriorAuto;
			/// <summary>
			/// The name of the MicroPDF417SegmentIndex custom property
			/// </summary>
			internal const string MicroPDF417SegmentIndexPropertyName = "dd:MicroPDF417Options.SegmentIndex";
			/// <summary>
			/// The default value of the MicroPDF417SegmentIndex custom property
			/// </summary>
			internal const int MicroPDF417SegmentIndexDefault = 0;
			/// <summary>
			/// The name of the MicroPDF417SegmentCount custom property
			/// </summary>
			internal const string MicroPDF417SegmentCountPropertyName = "dd:MicroPDF417Options.SegmentCount";
			/// <summary>
			/// The default value of the MicroPDF417SegmentCount custom property
			/// </summary>
			internal const int MicroPDF417SegmentCountDefault = 0;
			/// <summary>
			/// The name of the MicroPDF417FileID custom property
			/// </summary>
			internal const string MicroPDF417FileIDPropertyName = "dd:MicroPDF417Options.FileID";
			/// <summary>
			/// The default value of the MicroPDF417FileID custom property
			/// </summary>
			internal const int MicroPDF417FileIDDefault = 0;
			/// <summary>
			/// The name of the MicroPDF417OptionalInformation custom property
			/// </summary>
			internal const string MicroPDF417OptionalInformationPropertyName = "dd:MicroPDF417Options.OptionalInformation";
			/// <summary>
			/// The name of the GS1CompositeType custom property.
			/// </summary>
			internal const string GS1CompositeTypePropertyName = "dd:GS1CompositeOptions.Type";
			/// <summary>
			/// The default value of the GS1CompositeType custom property.
			/// </summary>
			internal const GS1CompositeType GS1CompositeTypeDefault = GS1CompositeType.None;
			/// <summary>
			/// The name of the GS1CompositeValue custom property.
			/// </summary>
			internal const string GS1CompositeValuePropertyName = "dd:GS1CompositeOptions.Value";
			/// <summary>
			/// The name of the MicroQRCodeEncoding custom property
			/// </summary>
			internal const string MicroQRCodeEncodingPropertyName = "dd:MicroQRCodeOptions.Encoding";
			/// <summary>
			/// The name of the MicroQRCodeVersion custom property
			/// </summary>
			internal const string MicroQRCodeVersionPropertyName = "dd:MicroQRCodeOptions.Version";
			/// <summary>
			/// The default value of the MicroQRCodeVersion custom property
			/// </summary>
			internal const MicroQRVersion MicroQRCodeVersionDefault = MicroQRVersion.Auto;
			/// <summary>
			/// The name of the MicroQRCodeMask custom property
			/// </summary>
			internal const string MicroQrMaskPropertyName = "dd:MicroQRCodeOptions.Mask";
			/// <summary>
			/// The default value of the MicroQRCodeMask custom property
			/// </summary>
			internal const MicroQRCodeMask MicroQRCodeMaskDefault = MicroQRCodeMask.Auto;
			/// <summary>
			/// The name of the MicroQRCodeErrorLevel custom property
			/// </summary>
			internal const string MicroQRCodeErrorLevelPropertyName = "dd:MicroQRCodeOptions.ErrorLevel";
			/// <summary>
			/// The default value of the MicroQRCodeErrorLevel custom property
			/// </summary>
			internal const MicroQRCodeErrorLevel MicroQRCodeErrorLevelDefault = MicroQRCodeErrorLevel.L;
			/// <summary>
			/// The name of the MaxiCodeMode custom property
			/// </summary>
			internal const string MaxiCodeModePropertyName = "dd:MaxiCodeOptions.Mode";
			/// <summary>
			/// The default value of the MaxiCodeMode custom property
			/// </summary>
			internal const MaxiCodeMode MaxiCodeModeDefault = MaxiCodeMode.Mode4;

			/// <summary>
			/// The name of the AztecOptions.ErrorCorrection custom property
			/// </summary>
			internal const string AztecErrorCorrectionPropertyName = "dd:AztecOptions.ErrorCorrection";

			/// <summary>
			/// The name of the AztecOptions.Layers custom property
			/// </summary>
			internal const string AztecLayersPropertyName = "dd:AztecOptions.Layers";

			/// <summary>
			/// The name of the AztecOptions.Encoding custom property
			/// </summary>
			internal const string AztecEncodingPropertyName = "dd:AztecOptions.Encoding";

			/// <summary>
			/// The default value of the AztecOptions.ErrorCorrection custom property
			/// </summary>
			internal const Int32 AztecErrorCorrectionDefault = 33;

			/// <summary>
			/// The default value of the AztecOptions.Layers custom property
			/// </summary>
			internal const Int32 AztecLayersDefault = 0;
		}
		#endregion
	}
}
