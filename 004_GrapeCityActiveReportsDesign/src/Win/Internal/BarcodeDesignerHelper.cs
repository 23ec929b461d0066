/*
 * Draws a preview of a custom barcode report item onto a GDI+ Graphics surface and turns barcode
 * renderer failures into a localized message. The outer helper holds the item definition and an
 * expression evaluator. Render builds a fresh adapter over them, and the adapter exposes each
 * barcode setting by reading the item's custom properties by key, parsing the text, and falling
 * back to a default when a key is missing or cannot be parsed. Expressions are evaluated only when
 * constant, so a non-constant or empty barcode value is replaced by sample data chosen for the
 * symbology. The adapter's style supplies padding, font and alignment. The renderer receives the
 * adapter, a padded canvas rectangle and a graphics canvas configured from global settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IExpressionEvaluatorService = global::GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
	/// <summary>
	/// Helper methods and constants for rendering a barcode preview in the designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	sealed class BarcodeDesignerHelper
	{
		#region methods
		/// <summary>
		/// Initiates a new instance of BarcodeDesignerHelper
		/// </summary>
		/// <param name="reportItemDefinition">barcode for which helper is initiated.</param>
		/// <param name="expressionContext">The expression service being used to evaluate properties</param>
		/// <exception cref="ArgumentNullException">reportItemDefinition is null.</exception>
		public BarcodeDesignerHelper(CustomReportItem reportItemDefinition, IExpressionEvaluatorService expressionContext)
		{
			// Only the definition is checked. expressionContext is stored as given, so a null
			// service makes the adapter throw as soon as it evaluates a constant expression.
			if (reportItemDefinition == null)
				throw new ArgumentNullException("reportItemDefinition", "DesignerHelper: reportItemDefinition is not specified");

			_barcode = reportItemDefinition;
			_expressionContext = expressionContext;
		}

		/// <summary>
		/// Helper method that takes a Graphics object and draws a barcode into it.
		/// </summary>
		/// <param name="graphics">Graphics object to draw in.</param>
		/// <param name="fontsFactory">Provides createion of font instances.</param>
		/// <param name="metricsProvider">Provides information about text metrics.</param>
		/// <param name="size">Surface size.</param>
		/// <param name="errorMessage">Out parameter with error message.</param>
		/// <exception cref="ArgumentNullException">Graphics object is null.</exception>
		public void Render(Graphics graphics, IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, SizeF size, out string errorMessage)
		{
			// Only graphics is validated here; fontsFactory and metricsProvider are handed
			// straight to the canvas factory and the renderer.
			if (graphics == null)
				throw new ArgumentNullException("graphics", "DesignerHelper: graphics is null");

			// Cleared first so a successful render reports an empty message. The catch below
			// overwrites it, and an error code with no mapping leaves it null rather than empty.
			errorMessage = string.Empty;
			// A new adapter is built on every call, so each setting is re-read from the custom
			// properties. Edits made since the previous render are therefore picked up with no
			// cache to invalidate.
			var barcode = new BarcodeReportItemAdapter(this);
			// The graphics state is saved before any drawing, so the finally block can undo
			// transforms or clipping the renderer applies, even when it throws.
			GraphicsState gs = graphics.Save();
			try
			{
				// The whole surface is painted white before drawing, including the padding band
				// that lies outside the barcode canvas.
				graphics.Clear(Color.White);
				IStyle style = barcode.StyleEvaluator;
				// Padding is subtracted from the surface size to form the barcode area. For
				// example, a 1440 by 720 surface with padding of 72 left, 72 right, 36 top and 36
				// bottom gives a rectangle at (72, 36) sized 1296 by 648. Padding wider than the
				// surface yields a negative width, which is passed to the renderer unchanged.
				var renderCanvas = new RectangleF(
					style.PaddingLeft.ToTwips(),
					style.PaddingTop.ToTwips(),
					size.Width - (style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips()),
					size.Height - (style.PaddingTop.ToTwips() + style.PaddingBottom.ToTwips()));
				// The configuration manager obtained from the global services supplies the
				// line-breaking and TrueType hinting flags that are copied into the canvas
				// settings below.
				var ConfigurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
				// The renderer receives the padded area, the full surface as a second rectangle, a
				// point-unit canvas over the same Graphics, the metrics provider, and the
				// localized fit-error text.
				BarcodeGraphicalRenderer.RenderBarcode(barcode, renderCanvas, new RectangleF(PointF.Empty, size),
						GraphicsCanvasFactory.Create(graphics, fontsFactory, new GraphicsCanvasFactory.CanvasSettings()
						{
							GraphicsUnit = GraphicsUnit.Point,
							LineBreaking = ConfigurationManager.GetLineBreaking(),
							FontHinting = ConfigurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueTypeFontHinting : FontHinting.None
						}),
						metricsProvider, CommonResources.ErrBarcodeFit);
			}
			catch (BarCodeException bce)
			{
				// Only BarCodeException is handled. Any other exception escapes Render after the
				// finally block restores the graphics state. The error code is mapped to its
				// localized resource string.
				errorMessage = GetLocalizedError(bce.ErrorCode);

				// Formatting is skipped for unmapped codes, so a null message is returned as is
				// instead of being passed to string.Format, which throws on a null format string.
				if (!string.IsNullOrEmpty(errorMessage))
				{
					// When the thrower attached formatting arguments under this Data key, the
					// stored value is cast to object[] and its items fill the placeholders in the
					// localized text.
					if (bce.Data.Contains("MessageFormattingArguments"))
						errorMessage = string.Format(errorMessage, (object[])bce.Data["MessageFormattingArguments"]);
				}
			}
			finally
			{
				// Runs on success and failure alike, so the caller's Graphics returns to the state
				// it had before Clear and the render.
				graphics.Restore(gs);
			}
		}

		/// <summary>
		/// Translates a renderer error code into its localized message through a one-to-one switch,
		/// in which each listed code has its own resource string.
		/// </summary>
		string GetLocalizedError(BarCodeException.ErrorCodes code)
		{
			switch (code)
			{
				case BarCodeException.ErrorCodes.BarCodeException_AztecErrorCorrection:
					return CommonResources.BarcodeError_AztecErrorCorrection;
				case BarCodeException.ErrorCodes.BarCodeException_AztecLayers:
					return CommonResources.BarcodeError_AztecLayers;
				case BarCodeException.ErrorCodes.BarCodeException_BadValue:
					return CommonResources.BarcodeError_BadValue;
				case BarCodeException.ErrorCodes.BarCodeException_Code49GroupNo:
					return CommonResources.BarcodeError_Code49GroupNo;
				case BarCodeException.ErrorCodes.BarCodeException_Code128Selector:
					return CommonResources.BarcodeError_Code128Selector;
				case BarCodeException.ErrorCodes.BarCodeException_DataMatrixFileIdentifier:
					return CommonResources.BarcodeError_DataMatrixFileIdentifier;
				case BarCodeException.ErrorCodes.BarCodeException_DataMatrixStructureNumber:
					return CommonResources.BarcodeError_DataMatrixStructureNumber;
				case BarCodeException.ErrorCodes.BarCodeException_HaveNoValue:
					return CommonResources.BarcodeError_HaveNoValue;
				case BarCodeException.ErrorCodes.BarCodeException_IncorrectValueLength:
					return CommonResources.BarcodeError_IncorrectValueLength;
				case BarCodeException.ErrorCodes.BarCodeException_MicroPDF417SegmentCount:
					return CommonResources.BarcodeError_MicroPDF417SegmentCount;
				case BarCodeException.ErrorCodes.BarCodeException_MicroPDF417SegmentIndex:
					return CommonResources.BarcodeError_MicroPDF417SegmentIndex;
				case BarCodeException.ErrorCodes.BarCodeException_MicroPDF417SegmentIndexCount:
					return CommonResources.BarcodeError_MicroPDF417SegmentIndexCount;
				case BarCodeException.ErrorCodes.BarCodeException_MicroPDF417FileID:
					return CommonResources.BarcodeError_MicroPDF417FileID;
				case BarCodeException.ErrorCodes.BarCodeException_MicroPDF417CompactionMode:
					return CommonResources.BarcodeError_MicroPDF417CompactionMode;
				case BarCodeException.ErrorCodes.BarCodeException_NoEncoding:
					return CommonResources.BarcodeError_NoEncoding;
				case BarCodeException.ErrorCodes.BarCodeException_NoMoreConnection:
					return CommonResources.BarcodeError_NoMoreConnection;
				case BarCodeException.ErrorCodes.BarCodeException_NoMoreGroup:
					return CommonResources.BarcodeError_NoMoreGroup;
				case BarCodeException.ErrorCodes.BarCodeException_OverConnection:
					return CommonResources.BarcodeError_OverConnection;
				case BarCodeException.ErrorCodes.BarCodeException_ParameterError:
					return CommonResources.BarcodeError_ParameterError;
				case BarCodeException.ErrorCodes.BarCodeException_PDF417Col:
					return CommonResources.BarcodeError_PDF417Col;
				case BarCodeException.ErrorCodes.BarCodeException_PDF417Row:
					return CommonResources.BarcodeError_PDF417Row;
				case BarCodeException.ErrorCodes.BarCodeException_PDF417ErrorLevel:
					return CommonResources.BarcodeError_PDF417ErrorLevel;
				case BarCodeException.ErrorCodes.BarCodeException_QRCodeConnectionNo:
					return CommonResources.BarcodeError_QRCodeConnectionNo;
				case BarCodeException.ErrorCodes.BarCodeException_QRCodeModel1Version:
					return CommonResources.BarcodeError_QRCodeModel1Version;
				case BarCodeException.ErrorCodes.BarCodeException_QRCodeModel2Version:
					return CommonResources.BarcodeError_QRCodeModel2Version;
				case BarCodeException.ErrorCodes.BarCodeException_RSSExpandedStackedCount:
					return CommonResources.BarcodeError_RSSExpandedStackedCount;
				case BarCodeException.ErrorCodes.BarCodeException_TooBigValue:
					return CommonResources.BarcodeError_TooBigValue;
			}
			// Codes without a case fall through to null, which Render then hands back as a null
			// error message.
			return null;
		}

		/// <summary>
		/// Returns the value of a constant expression, or null for a missing or non-constant one.
		/// Values that depend on data or runtime context therefore never reach the evaluator.
		/// </summary>
		internal object Evaluate(ExpressionInfo exInfo)
		{
			if (exInfo == null)
			{
				return null;
			}
			// Non-constant expressions are not evaluated. For the barcode value, this null makes
			// the adapter substitute sample data.
			if (!exInfo.IsConstant)
			{
				return null;
			}
			return _expressionContext.Evaluate(exInfo);
		}

		/// <summary>
		/// String counterpart of Evaluate: missing and non-constant expressions give an empty
		/// string instead of null.
		/// </summary>
		internal string EvaluateAsString(ExpressionInfo exInfo)
		{
			if (exInfo == null)
			{
				return string.Empty;
			}
			if (!exInfo.IsConstant)
				return string.Empty;
			var result = _expressionContext.Evaluate(exInfo);
			// Convert.ToString turns a null result into an empty string. It formats numbers with
			// the current thread culture, so 1.5 becomes "1,5" under a culture that uses a comma
			// as the decimal separator.
			return Convert.ToString(result, CultureInfo.CurrentCulture);
		}

		#endregion methods

		/// <summary>
		/// The report item definition whose custom properties and style the adapter reads; it is
		/// never null after construction.
		/// </summary>
		private readonly CustomReportItem _barcode;
		/// <summary>
		/// The evaluator used for constant custom-property expressions and passed on to the design
		/// style; it is stored without a null check.
		/// </summary>
		private readonly IExpressionEvaluatorService _expressionContext;
		#region BarcodeReportItemAdapter helper class

		/// <summary>
		/// Helper class that provides access to CustomReportItem element properties.
		/// </summary>
		private sealed class BarcodeReportItemAdapter : IBarcodeReportItem, IAztecBarcode
		{
			/// <summary>
			/// Lets the renderer read the barcode item through the barcode and Aztec interfaces.
			/// Every getter reads its value fresh from the custom property collection; only the
			/// style and the text layout service are fixed at construction.
			/// </summary>
			private readonly BarcodeDesignerHelper _helper;
			/// <summary>
			/// Captured once from the definition. The helper methods tolerate null here, and every
			/// lookup then returns its default.
			/// </summary>
			private readonly CustomPropertyDefinitionCollection _customProperties;
			private readonly IStyle _style;
			private readonly  ITextLayoutService _textLayoutService;
			public BarcodeReportItemAdapter(BarcodeDesignerHelper helper)
			{
				_helper = helper;
				_customProperties = _helper._barcode.CustomProperties;
				// The design-time style wraps the item's style and evaluates it with the same
				// service. It supplies padding, fonts, alignment and formatting.
				_style = new DesignStyle(_helper._barcode.Style, _helper._expressionContext);
				// The text layout service is bound to the style's language once, so every
				// formatted getter uses that language on each format call.
				_textLayoutService = new TextLayoutService(_style.Language);
			}

			/// <summary>
			/// Formats Value through the style, so sample data substituted by Value is formatted
			/// the same way as real data.
			/// </summary>
			public string FormattedValue
			{
				get { return _textLayoutService.Format(Value, StyleEvaluator); }
			}

			public string FormattedSupplementValue
			{
				get { return _textLayoutService.Format(SupplementValue, StyleEvaluator); }
			}

			/// <summary>
			/// Caption alignment follows the style's TextAlign rather than a custom property;
			/// GetHorizontalAlignment does the mapping.
			/// </summary>
			public StringAlignmentEx CaptionAlignment
			{
				get { return CustomPropertyHelpers.GetHorizontalAlignment(StyleEvaluator); }
			}

			/// <summary>
			/// Builds a new FontInfo on each read, with the style's font size converted to points.
			/// </summary>
			public FontInfo FontInfo
			{
				get
				{
					return new FontInfo(StyleEvaluator.FontFamily, StyleEvaluator.FontSize.ToPoints(), StyleEvaluator.FontStyle, StyleEvaluator.FontWeight, StyleEvaluator.TextDecoration);
				}
			}

			/// <summary>
			/// Parsed with invariant culture, so a stored "2.5" reads as 2.5 whatever the machine
			/// culture is. Missing or unparsable text gives the default.
			/// </summary>
			public float NWRatio
			{
				get { return CustomPropertyHelpers.GetCustomPropertyAsFloat(CustomPropertyHelpers.BarcodeDefaults.NWRatioPropertyName, CustomPropertyHelpers.BarcodeDefaults.NWRatioDefault, _customProperties); }
			}

			/// <summary>
			/// Reads a code page number and resolves it to an Encoding. When the key is missing, it
			/// uses the code page of the shared default encoding.
			/// </summary>
			public Encoding QRCodeEncoding
			{
				get
				{
					int encodingCodePage = CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.QRCodeEncodingPropertyName, CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						// An out-of-range code page throws ArgumentOutOfRangeException, an
						// ArgumentException that is caught below. A valid but unsupported page
						// throws NotSupportedException, which this getter does not catch.
						return Encoding.GetEncoding(encodingCodePage);
					}
					catch (ArgumentException)
					{ 
					}
					// Reached only after an ArgumentException; it returns the encoding that
					// BarcodeDefaults resolved once.
					return CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			/// <summary>
			/// This getter and the bar-size getters below default to Length.Empty, whereas the
			/// quiet zones default to explicit zero lengths.
			/// </summary>
			public Length SupplementSpacing
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.SupplementSpacingPropertyName,
						Length.Empty, _customProperties);
				}
			}

			public Length Left
			{
				get { return _helper._barcode.Left; }
			}

			public Length Top
			{
				get { return _helper._barcode.Top; }
			}

			public Length Width
			{
				get { return _helper._barcode.Width; }
			}

			public Length Height
			{
				get { return _helper._barcode.Height; }
			}

			/// <summary>
			/// The left and right quiet zones share one default, while the top and bottom zones
			/// each have their own constant.
			/// </summary>
			public Length QuietZoneLeft
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.QuietZoneLeftPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QuietZoneDefault, _customProperties);
				}
			}

			public Length QuietZoneRight
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.QuietZoneRightPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QuietZoneDefault, _customProperties);
				}
			}

			public Length QuietZoneTop
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.QuietZoneTopPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QuietZoneTopDefault, _customProperties);
				}
			}

			public Length QuietZoneBottom
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.QuietZoneBottomPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QuietZoneBottomDefault, _customProperties);
				}
			}

			public Length NarrowBarWidth
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.NarrowBarWidthPropertyName,
						Length.Empty, _customProperties);
				}
			}

			public Length BarHeight
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.BarHeightPropertyName,
						Length.Empty, _customProperties);
				}
			}

			public Length SupplementBarHeight
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsLength(CustomPropertyHelpers.BarcodeDefaults.SupplementBarHeightPropertyName,
						Length.Empty, _customProperties);
				}
			}

			/// <summary>
			/// Returns the evaluated barcode data, or a sample for the current symbology, so the
			/// preview always has something to encode.
			/// </summary>
			public object Value
			{
				get
				{
					var result = EvaluateCustomPropertyAsObject(CustomPropertyHelpers.BarcodeDefaults.ValuePropertyName, ExpressionInfo.EmptyString);
					// Null covers a missing property, a non-constant expression and a null result.
					// An empty string is also replaced, but a whitespace-only string is kept. For
					// example, with EAN_13 selected and no value set, the preview encodes
					// "012345678901".
					if ((result == null) || ((result is string) && (((string)result).Length == 0)))
					{
						return CustomPropertyHelpers.GetSampleBarcodeData(Symbology);
					}
					return result;
				}
			}

			/// <summary>
			/// Unlike Value, an empty or non-constant supplement is not replaced by sample data and
			/// may come back null.
			/// </summary>
			public object SupplementValue
			{
				get
				{
					return EvaluateCustomPropertyAsObject(CustomPropertyHelpers.BarcodeDefaults.SupplementValuePropertyName, ExpressionInfo.EmptyString);
				}
			}

			/// <summary>
			/// When no text is configured, the localized bad-value message is wrapped as an
			/// expression and used as the default.
			/// </summary>
			public string InvalidBarcodeText
			{
				get
				{
					return this.EvaluateCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.InvalidBarcodeTextPropertyName,
						ExpressionInfo.FromString(CommonResources.BarcodeError_BadValue));
				}
			}

			/// <summary>
			/// Looks up the property's expression, or uses the given default when the key is
			/// absent, then evaluates it under the outer helper's constant-only rule.
			/// </summary>
			private object EvaluateCustomPropertyAsObject(string propertyName, ExpressionInfo defaultValue)
			{
				ExpressionInfo value = CustomPropertyHelpers.GetCustomPropertyAsExpression(propertyName, defaultValue, _customProperties);
				return _helper.Evaluate(value);
			}

			/// <summary>
			/// Uses the same lookup as EvaluateCustomPropertyAsObject, but the result goes through
			/// EvaluateAsString, so a non-constant expression gives an empty string rather than
			/// null.
			/// </summary>
			private string EvaluateCustomPropertyAsString(string propertyName, ExpressionInfo defaultValue)
			{
				ExpressionInfo value = CustomPropertyHelpers.GetCustomPropertyAsExpression(propertyName, defaultValue,
					_customProperties);
				return _helper.EvaluateAsString(value);
			}

			/// <summary>
			/// Boolean getters read the stored text through Convert.ToBoolean; this one defaults to
			/// true when the key is unset.
			/// </summary>
			public bool CaptionGrouping
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsBoolean(CustomPropertyHelpers.BarcodeDefaults.CaptionGroupingPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.CaptionGroupingDefault, _customProperties);
				}
			}

			public bool CheckSum
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsBoolean(CustomPropertyHelpers.BarcodeDefaults.CheckSumPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.CheckSumDefault, _customProperties);
				}
			}

			public bool Code49Grouping
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsBoolean(CustomPropertyHelpers.BarcodeDefaults.Code49GroupingPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.Code49GroupingDefault, _customProperties);
				}
			}

			public bool QRCodeConnection
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsBoolean(CustomPropertyHelpers.BarcodeDefaults.QRCodeConnectionPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QRCodeConnectionDefault, _customProperties);
				}
			}

			/// <summary>
			/// Integer getters such as this one parse with Convert.ToInt32, so missing or
			/// non-numeric text yields the default, which here is 2 rows.
			/// </summary>
			public int RssExpandedStackedRowCount
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.RssExpandedStackedRowCountPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.RssExpandedStackedRowCountDefault, _customProperties);
				}
			}

			public int Ean128Fnc1Dpi
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1DpiPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1DpiDefault, _customProperties);
				}
			}

			public int Pdf417OptionsColumns
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.ColumnsPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.ColumnsDefault, _customProperties);
				}
			}

			public int Pdf417OptionsRows
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.RowsPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.RowsDefault, _customProperties);
				}
			}

			public int QRCodeConnectionNumber
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.QRCodeConnectionNumberPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QRCodeConnectionNumberDefault, _customProperties);
				}
			}

			public int QRCodeVersion
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.QRCodeVersionPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.QRCodeVersionDefault, _customProperties);
				}
			}

			public int Ean128Fnc1ModuleSize
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1ModuleSizePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1ModuleSizeDefault, _customProperties);
				}
			}

			public int Ean128Fnc1BarAdjust
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1BarAdjustPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.Ean128Fnc1BarAdjustDefault, _customProperties);
				}
			}

			public int Code49GroupNumber
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.Code49GroupNumberPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.Code49GroupNumberDefault, _customProperties);
				}
			}

			/// <summary>
			/// Uses generic enum parsing: a case-insensitive name such as "above" maps to Above,
			/// and unparsable text gives None.
			/// </summary>
			public BarCodeCaptionPosition CaptionLocation
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.CaptionLocationPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.CaptionLocationDefault, _customProperties);
				}
			}

			/// <summary>
			/// Reads the symbology as text and resolves it against two enums. It falls back to the
			/// default style when the text is empty or cannot be parsed.
			/// </summary>
			public BarCodeStyle Symbology
			{
				get
				{
					// An empty result covers both a missing key and a null collection, and either
					// skips straight to the default.
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.SymbologyPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							// A name matching a Symbology member, ignoring case, is parsed as that
							// member, and its numeric value is reinterpreted as BarCodeStyle
							// through a short cast. Any other text, including numeric text, is
							// parsed as a BarCodeStyle name or number. A failed parse lands in the
							// catch.
							if (Enum.GetNames(typeof(Symbology)).Any(n => n.Equals(str, StringComparison.OrdinalIgnoreCase)))
								return (BarCodeStyle)(short)(Symbology)Enum.Parse(typeof(Symbology), str, true);
							else
								return (BarCodeStyle)Enum.Parse(typeof(BarCodeStyle), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					// Reached for an empty property or for text that neither enum accepts.
					return CustomPropertyHelpers.BarcodeDefaults.SymbologyDefault;
				}
			}

			/// <summary>
			/// Follows the same parse-or-default pattern as the generic enum helper, written out
			/// inline. Numeric text parses to that underlying value even if no member has it.
			/// </summary>
			public Rotation Rotation
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.RotationPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (Rotation)Enum.Parse(typeof(Rotation), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.RotationDefault;
				}
			}

			public BarCodeCaptionPosition SupplementCaptionLocation
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.SupplementOptionsCaptionLocationPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.SupplementCaptionLocationDefault, _customProperties);
				}
			}

			public Pdf417Type Pdf417OptionsType
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.Pdf417TypePropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (Pdf417Type)Enum.Parse(typeof(Pdf417Type), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.Pdf417TypeDefault;
				}
			}

			public ErrorCorrectionLevel Pdf417ErrorCorrectionLevel
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.ErrorCorrectionLevelPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.ErrorCorrectionLevelDefault;
				}
			}

			public QRCodeErrorLevel QRCodeErrorLevel
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.QRCodeErrorLevelPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (QRCodeErrorLevel)Enum.Parse(typeof(QRCodeErrorLevel), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.QRCodeErrorLevelDefault;
				}
			}

			public Model QRCodeModel
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.QRCodeModelPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (Model)Enum.Parse(typeof(Model), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.QRCodeModelDefault;
				}
			}

			public Mask QRCodeMask
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.QRCodeMaskPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (Mask)Enum.Parse(typeof(Mask), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.QRCodeMaskDefault;
				}
			}

			/// <summary>
			/// The single style instance created in the constructor. Render reads the padding from
			/// it, and the formatting getters pass it to the text layout service.
			/// </summary>
			public IStyle StyleEvaluator
			{
				get { return _style; }
			}

			public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize
			{
				get
					{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc000_140SymbolSizePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc000_140SymbolSizeDefault, _customProperties);
				}
			}

			public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc200EncodingModePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc200EncodingModeDefault, _customProperties);
				}
			}

			public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc200SymbolSizePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixEcc200SymbolSizeDefault, _customProperties);
				}
			}

			public DataMatrixEccMode DataMatrixEccMode
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.DataMatrixEccModePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixEccModeDefault, _customProperties);
				}
			}

			/// <summary>
			/// Parsed with Convert.ToByte, so text outside 0 to 255 raises OverflowException, which
			/// passes through instead of falling back to the default.
			/// </summary>
			public byte DataMatrixFileIdentifier
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsByte(CustomPropertyHelpers.BarcodeDefaults.DataMatrixFileIdentifierPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixFileIdentifierDefault, _customProperties);
				}
			}

			public int DataMatrixStructureNumber
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.DataMatrixStructureNumberPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixStructureNumberDefault, _customProperties);
				}
			}

			public bool DataMatrixStructuredAppend
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsBoolean(CustomPropertyHelpers.BarcodeDefaults.DataMatrixStructuredAppendPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.DataMatrixStructuredAppendDefault, _customProperties);
				}
			}

			/// <summary>
			/// Resolves the code page the same way as QRCodeEncoding but under the DataMatrix key;
			/// an out-of-range code page falls back to the default encoding.
			/// </summary>
			public Encoding DataMatrixEncoding
			{
				get
				{
					int encodingCodePage = CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.DataMatrixEncodingPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						return Encoding.GetEncoding(encodingCodePage);
					}
					catch (ArgumentException)
					{
					}
					return CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.MicroPDF417CompactionModePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.MicroPDF417CompactionModeDefault, _customProperties);
				}
			}

			public MicroPDF417SymbolVersion MicroPDF417Version
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.MicroPDF417VersionPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.MicroPDF417VersionDefault, _customProperties);
				}
			}

			public int MicroPDF417SegmentIndex
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.MicroPDF417SegmentIndexPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.MicroPDF417SegmentIndexDefault, _customProperties);
				}
			}

			public int MicroPDF417SegmentCount
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.MicroPDF417SegmentCountPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.MicroPDF417SegmentCountDefault, _customProperties);
				}
			}

			public int MicroPDF417FileID
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.MicroPDF417FileIDPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.MicroPDF417FileIDDefault, _customProperties);
				}
			}

			public GS1CompositeType GS1CompositeType
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsEnum(CustomPropertyHelpers.BarcodeDefaults.GS1CompositeTypePropertyName,
						CustomPropertyHelpers.BarcodeDefaults.GS1CompositeTypeDefault, _customProperties);
				}
			}

			/// <summary>
			/// Evaluated like SupplementValue. No sample is substituted, so a missing or
			/// non-constant composite value is null.
			/// </summary>
			public object GS1CompositeValue
			{
				get
				{
					return EvaluateCustomPropertyAsObject(CustomPropertyHelpers.BarcodeDefaults.GS1CompositeValuePropertyName, ExpressionInfo.EmptyString);
				}
			}

			/// <summary>
			/// Formats the composite value with the same style and language as the main value.
			/// </summary>
			public string FormattedGS1CompositeValue
			{
				get
				{
					return _textLayoutService.Format(GS1CompositeValue, StyleEvaluator);
				}
			}

			public MicroQRCodeErrorLevel MicroQrErrorLevel
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeErrorLevelPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (MicroQRCodeErrorLevel)Enum.Parse(typeof(MicroQRCodeErrorLevel), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeErrorLevelDefault;
				}
			}

			public MicroQRCodeMask MicroQrMask
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.MicroQrMaskPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (MicroQRCodeMask)Enum.Parse(typeof(MicroQRCodeMask), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeMaskDefault;
				}
			}

			public MicroQRVersion MicroQrVersion
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeVersionPropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (MicroQRVersion)Enum.Parse(typeof(MicroQRVersion), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeVersionDefault;
				}
			}

			/// <summary>
			/// Unlike the other encoding getters, this one returns the raw code page number without
			/// checking it against the available encodings.
			/// </summary>
			public int MicroQrEncoding
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.MicroQRCodeEncodingPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
				}
			}

			public MaxiCodeMode MaxiCodeMode
			{
				get
				{
					string str = CustomPropertyHelpers.GetCustomPropertyAsString(CustomPropertyHelpers.BarcodeDefaults.MaxiCodeModePropertyName, _customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (MaxiCodeMode)Enum.Parse(typeof(MaxiCodeMode), str, true);
						}
						catch (ArgumentException)
						{ }
					}
					return CustomPropertyHelpers.BarcodeDefaults.MaxiCodeModeDefault;
				}
			}

			public int AztecErrorCorrection
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.AztecErrorCorrectionPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.AztecErrorCorrectionDefault, _customProperties);
				}
			}

			public int AztecLayers
			{
				get
				{
					return CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.AztecLayersPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.AztecLayersDefault, _customProperties);
				}
			}

			/// <summary>
			/// Aztec is the only encoding getter that turns an unsupported code page into a barcode
			/// error instead of letting the exception escape.
			/// </summary>
			public Encoding AztecEncoding
			{
				get
				{
					int encodingCodePage = CustomPropertyHelpers.GetCustomPropertyAsInteger(CustomPropertyHelpers.BarcodeDefaults.AztecEncodingPropertyName,
						CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						return Encoding.GetEncoding(encodingCodePage);
					}
					catch (NotSupportedException)
					{
						// Converting the failure to a BarCodeException that carries the code page
						// lets Render catch it and show the localized no-encoding message.
						throw new BarCodeException(BarCodeException.ErrorCodes.BarCodeException_NoEncoding, encodingCodePage);
					}
					catch (ArgumentException)
					{
					}
					// Reached only after an ArgumentException, such as a negative code page.
					return CustomPropertyHelpers.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			#region CustomPropertyHelpers helper class

			/// <summary>
			/// Helper class that provides access to custom properties of a CustomReportItem element.
			/// </summary>
			internal static class CustomPropertyHelpers
			{
				/// <summary>
				/// Every helper in this class returns the caller's default when the collection is
				/// null or the key is absent. This one returns the stored expression unevaluated,
				/// leaving evaluation and its constant-only rule to the caller.
				/// </summary>
				internal static ExpressionInfo GetCustomPropertyAsExpression(string propertyName, ExpressionInfo defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							return customProperty.Value;
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Builds a Length from the string form of the stored value. The text is not
				/// checked here, so the Length constructor's parsing rules apply.
				/// </summary>
				internal static Length GetCustomPropertyAsLength(string propertyName, Length defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							return new Length(customProperty.Value.ToString());
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Returns an empty string, not null, when the collection or key is missing; the
				/// enum getters treat this the same as no value.
				/// </summary>
				internal static string GetCustomPropertyAsString(string propertyName, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							return customProperty.Value.ToString();
						}
					}
					return string.Empty;
				}

				/// <summary>
				/// Parses case-insensitively, so "auto" and "AUTO" both match Auto. Text naming no
				/// member throws ArgumentException and yields the default, as does a T that is not
				/// an enum type. Numeric text is accepted as an underlying value.
				/// </summary>
				internal static T GetCustomPropertyAsEnum<T>(string propertyName, T defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					string str = GetCustomPropertyAsString(propertyName, customProperties);
					if (!string.IsNullOrEmpty(str))
					{
						try
						{
							return (T)Enum.Parse(typeof(T), str, true);
						}
						catch (ArgumentException)
						{}
					}
					return defaultValue;
				}

				/// <summary>
				/// Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding
				/// whitespace allowed. Text such as "1" or "yes" throws FormatException and gives
				/// the default.
				/// </summary>
				internal static bool GetCustomPropertyAsBoolean(string propertyName, bool defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							try
							{
								return Convert.ToBoolean(customProperty.Value.ToString());
							}
							catch (FormatException)
							{ }
							catch (InvalidCastException)
							{ }
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Convert.ToInt32 parses with the current culture. Text such as "abc" gives the
				/// default, but digits beyond the int range throw OverflowException, which is not
				/// among the caught types and propagates to the caller.
				/// </summary>
				internal static int GetCustomPropertyAsInteger(string propertyName, int defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							try
							{
								return Convert.ToInt32(customProperty.Value.ToString());
							}
							catch (FormatException)
							{ }
							catch (InvalidCastException)
							{ }
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Follows the integer helper's pattern but is limited to 0 through 255; "256"
				/// raises OverflowException rather than returning the default.
				/// </summary>
				internal static byte GetCustomPropertyAsByte(string propertyName, byte defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							try
							{
								return Convert.ToByte(customProperty.Value.ToString());
							}
							catch (FormatException)
							{ }
							catch (InvalidCastException)
							{ }
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Parses with invariant culture, so the decimal separator is always a period. Text
				/// that fails to parse gives the default.
				/// </summary>
				internal static float GetCustomPropertyAsFloat(string propertyName, float defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customProperty = customProperties[propertyName];

						if (customProperty != null)
						{
							try
							{
								return Convert.ToSingle(customProperty.Value.ToString(),
											System.Globalization.CultureInfo.InvariantCulture);
							}
							catch (FormatException)
							{ }
							catch (InvalidCastException)
							{ }
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Supplies placeholder data, chosen per symbology, for when the barcode has no
				/// usable value. Several symbologies share one string, and any symbology not listed
				/// gets "1234567".
				/// </summary>
				internal static string GetSampleBarcodeData(BarCodeStyle symbology)
				{
					switch (symbology)
					{
						case BarCodeStyle.SimpleAztec:
							return "3";
						case BarCodeStyle.PostNet:
							return "43231";
						case BarCodeStyle.Code_39:
						case BarCodeStyle.Extended_Code_39:
						case BarCodeStyle.Code_93:
						case BarCodeStyle.Code_93_Extended:
						case BarCodeStyle.RM4SCC:
						case BarCodeStyle.QRCode:
						case BarCodeStyle.Code49:
						case BarCodeStyle.Pdf417:
						case BarCodeStyle.MicroPDF417:
						case BarCodeStyle.MicroQRCode:
						case BarCodeStyle.MaxiCode:
							return "SAMPLE";
						case BarCodeStyle.EAN_13:
							return "012345678901";
						case BarCodeStyle.EAN128Fnc1:
							return "0123456789";
						case BarCodeStyle.GS1_128WithCCA:
							return "1234567";
						case BarCodeStyle.EAN8:
						case BarCodeStyle.EAN8With2DigitsAddOn:
						case BarCodeStyle.GS1_128WithCCC:
							return "12345678";
						case BarCodeStyle.UPC_A:
							return "12345678901";
						case BarCodeStyle.Code_2_of_5:
						case BarCodeStyle.Code_Interleaved_2_of_5:
						case BarCodeStyle.Code_128_C:
							return "12345678";
						case BarCodeStyle.GS1128REVERSE:
							return "1234567";
						case BarCodeStyle.UPC_E0:
							return "123456";
						case BarCodeStyle.GS1DataBarLimited:
							return "83670525309322821845";
						case BarCodeStyle.RSSDataMatrix:
							return "9212391234567812345671";
						case BarCodeStyle.RSSExpanded:
						case BarCodeStyle.RSSExpandedStacked:
							return "01906141410000153202000150";
						case BarCodeStyle.ITF14:
							return "01234567890123456";
						case BarCodeStyle.CodabarA:
						case BarCodeStyle.CodabarC:
							return "A12345/$3C001L";
						case BarCodeStyle.EAN13With2DigitsAddOn:
							return "04601234567893";
						case BarCodeStyle.GS1DataBarExpanded:
							return "123456789840000";
						default:
							return "1234567";
					}
				}

				/// <summary>
				/// Maps the style's TextAlign text to a caption alignment: Right becomes Far, Left
				/// becomes Near, and anything else becomes Center. A null style throws.
				/// </summary>
				internal static GrapeCity.ActiveReports.Drawing.StringAlignmentEx GetHorizontalAlignment(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style)
				{
					if (style == null)
						throw new ArgumentNullException("style");

					string alignStr = style.TextAlign;
					// Comparisons are case-insensitive under invariant culture, and both an empty
					// value and "General" centre the caption.
					if (string.IsNullOrEmpty(alignStr) || string.Compare(alignStr, "General", true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Center;
					}
					if (string.Compare(alignStr, "Right", true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Far;
					}
					if (string.Compare(alignStr, "Left", true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Near;
					}
					// Any other text, such as "Justify" or "Center", also maps to Center.
					return StringAlignmentEx.Center;
				}

				#region constants
				/// <summary>
				/// Barcode custom property names and their default values.
				/// </summary>
				internal static class BarcodeDefaults
				{
					/// <summary>
					/// Holds the key names under which the item's custom properties are stored,
					/// each paired with the value used when its key is missing or the text fails to
					/// parse. Renaming a key stops properties stored under the old name from being
					/// read. The default encoding is resolved once, at type initialization, from
					/// code page 65001.
					/// </summary>
					internal static readonly Encoding BarCodeEncodingDefault = Encoding.GetEncoding(65001);
					internal const string NWRatioPropertyName = "dd:NWRatio";
					internal static float NWRatioDefault = 0f;
					internal const string QuietZoneLeftPropertyName = "dd:QuietZone.Left";
					internal const string QuietZoneRightPropertyName = "dd:QuietZone.Right";
					internal const string QuietZoneTopPropertyName = "dd:QuietZone.Top";
					internal const string QuietZoneBottomPropertyName = "dd:QuietZone.Bottom";
					internal static Length QuietZoneDefault = (Length)"0.0in";
					internal static Length QuietZoneTopDefault = (Length)"0in";
					internal static Length QuietZoneBottomDefault = (Length)"0in";
					internal const string NarrowBarWidthPropertyName = "dd:NarrowBarWidth";
					internal const string BarHeightPropertyName = "dd:BarHeight";
					internal const string SupplementBarHeightPropertyName = "dd:SupplementOptions.SupplementBarHeight";
					internal const string SupplementSpacingPropertyName = "dd:SupplementOptions.SupplementSpacing";
					internal const string InvalidBarcodeTextPropertyName = "dd:InvalidBarcodeText";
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
					internal const string Ean128Fnc1DpiPropertyName = "dd:Resolution";
					internal const int Ean128Fnc1DpiDefault = 96;
					internal const string ColumnsPropertyName = "dd:Pdf417Options.Columns";
					/// <summary>
					/// The Pdf417 columns and rows default to -1, and the integer getters return
					/// that value unchanged when the keys are unset.
					/// </summary>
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
					/// <summary>
					/// The symbology falls back to ANSI3of9 whenever the stored text is empty or
					/// neither enum accepts it.
					/// </summary>
					internal const BarCodeStyle SymbologyDefault = BarCodeStyle.ANSI3of9;
					internal const string RotationPropertyName = "dd:Rotation";
					internal const Rotation RotationDefault = Rotation.None;
					internal const string SupplementOptionsCaptionLocationPropertyName = "dd:SupplementOptions.SupplementCaptionLocation";
					internal const string Pdf417TypePropertyName = "dd:Pdf417Options.Type";
					internal const Pdf417Type Pdf417TypeDefault = Pdf417Type.Normal;
					internal const string ErrorCorrectionLevelPropertyName = "dd:Pdf417Options.ErrorCorrectionLevel";
					internal const ErrorCorrectionLevel ErrorCorrectionLevelDefault = ErrorCorrectionLevel.Level0;
					internal const string DataElementStylePropertyName = "dd:DataElementStyle";
					internal const GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle DataElementStyleDefault = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle.Auto;
					internal const string QRCodeErrorLevelPropertyName = "dd:QRCodeOptions.ErrorLevel";
					internal const QRCodeErrorLevel QRCodeErrorLevelDefault = QRCodeErrorLevel.M;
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
					internal const string DataMatrixEncodingPropertyName = "dd:DataMatrixOptions.Encoding";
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
					internal const MicroQRCodeErrorLevel MicroQRCodeErrorLevelDefault = MicroQRCodeErrorLevel.M;
					internal const string MaxiCodeModePropertyName = "dd:MaxiCodeOptions.Mode";
					internal const MaxiCodeMode MaxiCodeModeDefault = MaxiCodeMode.Mode4;
					internal const string AztecErrorCorrectionPropertyName = "dd:AztecOptions.ErrorCorrection";
					internal const string AztecLayersPropertyName = "dd:AztecOptions.Layers";
					internal const string AztecEncodingPropertyName = "dd:AztecOptions.Encoding";
					/// <summary>
					/// The integer getters pass these Aztec defaults through unchanged when their
					/// keys are absent.
					/// </summary>
					internal const int AztecErrorCorrectionDefault = 33;
					internal const int AztecLayersDefault = 0;
				} // end of BarcodeDefaults
				#endregion constants
			} // end of CustomPropertyHelpers
			#endregion CustomPropertyHelpers helper class
		} // end of BarcodeReportItemAdapter 
		#endregion	BarcodeReportItemAdapter helper class
	} // end of BarcodeDesignerHelper
}
