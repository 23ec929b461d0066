/*
 * Draws a design-time preview of a barcode report item onto a caller-supplied Graphics.
 * BarcodeDesignHelper holds the item definition and an expression evaluator. Render builds a
 * private adapter that presents the item's "dd:" custom properties and its style through the
 * barcode interface the shared graphical renderer expects. The adapter reads each setting on every
 * getter call through CustomPropertyReader, which parses stored text into a length, number, flag,
 * enum or encoding, and returns a default from BarcodeDefaults when the key is missing or cannot
 * be read. Only constant expressions are evaluated, so a data-bound value is previewed with sample
 * data chosen by symbology. Render draws inside a saved graphics state and turns a
 * BarCodeException into a localized error message instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design;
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
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.PageReportModel.DataElementStyle;
	/// <summary>
	/// Contains the business logic of the helper class used by the Report Designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class BarcodeDesignHelper
	{
		/// <summary>
		/// The report item definition that feeds every adapter getter through its CustomProperties,
		/// Style and position and size. Code in this class only reads it.
		/// </summary>
		private readonly CustomReportItem _barcode;

		/// <summary>
		/// Evaluator for constant expressions. Evaluate and EvaluateAsString call it, and each
		/// adapter also hands it to DesignStyle for resolving style values.
		/// </summary>
		private readonly IExpressionEvaluatorService _expressionContext;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.BarcodeDesignHelper" /> class.
		/// </summary>
		/// <param name="reportItemDefinition">The report item definition.</param>
		/// <param name="expressionContext">The expression context.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="reportItemDefinition" /> is null or empty.</exception>
		public BarcodeDesignHelper(CustomReportItem reportItemDefinition, IExpressionEvaluatorService expressionContext)
		{
			// The check runs at construction because the adapter reads the definition's
			// CustomProperties and Style as soon as Render creates it.
			if (reportItemDefinition == null)
			{
				throw new ArgumentNullException(nameof(reportItemDefinition), "DesignerHelper: reportItemDefinition is not specified");
			}
			_barcode = reportItemDefinition;
			_expressionContext = expressionContext;
		}

		/// <summary>
		/// Renders a barcode object.
		/// </summary>
		/// <param name="graphics">Graphics to draw with.</param>
		/// <param name="fontsFactory">Factory for getting Fonts.</param>
		/// <param name="textMetricsProvider">Provider of text metrics.</param>
		/// <param name="size">Size of the drawing area.</param>
		/// <param name="errorMessage">Error message if rendering was not successful.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="graphics" /> is null or empty.</exception>
		public void Render(Graphics graphics, IFontsFactory fontsFactory, ITextMetricsProvider textMetricsProvider, SizeF size, out string errorMessage)
		{
			// This check runs before the out parameter is assigned, so a null graphics gives the
			// caller an exception and no message.
			if (graphics == null)
			{
				throw new ArgumentNullException(nameof(graphics), "DesignerHelper: graphics is null");
			}
			// An empty message means the barcode was drawn. It changes only when a
			// BarCodeException is caught below.
			errorMessage = string.Empty;
			// A new adapter per call captures the current CustomProperties collection and builds a
			// new DesignStyle. Style edits made between two renders are therefore seen, and every
			// custom property is read again on each getter access.
			IBarcodeReportItem barcodeReportItem = new BarcodeReportItemAdapter(this);
			// The state is saved here so the finally block undoes any transform or clipping the
			// renderer leaves behind. This happens whether drawing succeeds, ends in a handled
			// barcode error, or throws some other exception that propagates to the caller.
			GraphicsState gstate = graphics.Save();
			try
			{
				// The whole surface is painted white first, so nothing drawn earlier on this
				// Graphics stays visible behind the barcode or after a failure.
				graphics.Clear(Color.White);
				IStyle styleEvaluator = barcodeReportItem.StyleEvaluator;
				// The data area is the full size minus the padding on each side, with the padding
				// converted by ToTwips. For example, a width of 2000 with left and right padding
				// of 100 each gives a rectangle that starts at x 100 and is 1800 wide. Padding
				// larger than the size produces a negative width or height, which is passed on
				// unchanged.
				RectangleF dataRect = new RectangleF(styleEvaluator.PaddingLeft.ToTwips(), styleEvaluator.PaddingTop.ToTwips(), size.Width - (styleEvaluator.PaddingLeft.ToTwips() + styleEvaluator.PaddingRight.ToTwips()), size.Height - (styleEvaluator.PaddingTop.ToTwips() + styleEvaluator.PaddingBottom.ToTwips()));
				// Only the line-breaking setting is taken from the configuration. It goes into the
				// canvas settings used to lay out caption text.
				IConfigurationManager configuration = GlobalServices.Instance.EnsureConfigurationManager(null);
				// The renderer receives the padded data rectangle, the whole unpadded area, a
				// point-based canvas over the caller's Graphics, the text metrics provider, and
				// the ErrBarcodeFit resource text.
				BarcodeGraphicalRenderer.RenderBarcode(barcodeReportItem, dataRect, new RectangleF(PointF.Empty, size), GraphicsCanvasFactory.Create(graphics, fontsFactory, new GraphicsCanvasFactory.CanvasSettings
				{
					GraphicsUnit = GraphicsUnit.Point,
					LineBreaking = configuration.GetLineBreaking()
				}), textMetricsProvider, CommonResources.ErrBarcodeFit);
			}
			catch (BarCodeException value)
			{
				// The resource key is "BarcodeError_" followed by the string form of the
				// exception's error code. When no resource has that key, GetString returns null
				// and the caller receives null as the message.
				errorMessage = CommonResources.ResourceManager.GetString("BarcodeError_" + value.ErrorCode);
				// Placeholders are filled only when the text was found and the exception's Data
				// holds an object array under MessageFormattingArguments. Otherwise the resource
				// text is reported as it stands.
				if (!string.IsNullOrEmpty(errorMessage) && value.Data.Contains("MessageFormattingArguments"))
				{
					errorMessage = string.Format(errorMessage, (object[])value.Data["MessageFormattingArguments"]);
				}
			}
			finally
			{
				graphics.Restore(gstate);
			}
		}

		/// <summary>Evaluates the specified <see cref="T:GrapeCity.Enterprise.Data.Expressions.ExpressionInfo" />.</summary>
		/// <param name="expression">The expression to evaluate.</param>
		/// <returns>The evaluation result.</returns>
		internal object Evaluate(ExpressionInfo expression)
		{
			// A null expression yields null. This happens, for example, when a custom property
			// exists but stores no expression.
			if (expression == null)
			{
				return null;
			}
			// Only constant expressions reach the evaluator. Any other expression returns null,
			// and the adapter's Value getter treats null as a reason to substitute sample data.
			if (expression.IsConstant)
			{
				return _expressionContext.Evaluate(expression);
			}
			return null;
		}

		/// <summary>Evaluates the specified <see cref="T:GrapeCity.Enterprise.Data.Expressions.ExpressionInfo" />.</summary>
		/// <param name="expression">The expression to evaluate.</param>
		/// <returns>The evaluation result object converted to string with <see cref="F:System.Globalization.CultureInfo.CurrentCulture" />.</returns>
		internal string EvaluateAsString(ExpressionInfo expression)
		{
			// Follows the same rule as Evaluate, but returns an empty string where Evaluate
			// returns null. The constant result is converted with the current culture, so a
			// numeric constant 1.5 becomes "1,5" under a culture whose decimal separator is a
			// comma.
			if (expression == null)
			{
				return string.Empty;
			}
			if (expression.IsConstant)
			{
				return Convert.ToString(_expressionContext.Evaluate(expression), CultureInfo.CurrentCulture);
			}
			return string.Empty;
		}

		/// <summary>
		// Barcode implementation based on barcode CRI specification.
		// </summary>
		private sealed class BarcodeReportItemAdapter : IBarcodeReportItem, IAztecBarcode
		{
			/// <summary>
			/// Back-reference used to reach the definition and the constant-only evaluation
			/// methods.
			/// </summary>
			private readonly BarcodeDesignHelper _helper;

			/// <summary>
			/// Captured once in the constructor. The reader helpers treat a null collection the
			/// same as a collection in which every key is missing.
			/// </summary>
			private readonly CustomPropertyDefinitionCollection _customProperties;

			/// <summary>
			/// Design-time style wrapper returned by StyleEvaluator. Padding in Render, font,
			/// alignment and value formatting all come from this one instance.
			/// </summary>
			private readonly IStyle _style;

			/// <summary>
			/// Formats values for captions. It is created from the style's Language, so _style must
			/// be assigned before it.
			/// </summary>
			private readonly ITextLayoutService _textLayoutService;

			public BarcodeReportItemAdapter(BarcodeDesignHelper helper)
			{
				_helper = helper;
				_customProperties = _helper._barcode.CustomProperties;
				_style = new DesignStyle(_helper._barcode.Style, _helper._expressionContext);
				_textLayoutService = new TextLayoutService(_style.Language);
			}

			/// <summary>
			/// Formats the resolved Value, which may be sample data, using the format and language
			/// held by the style.
			/// </summary>
			public string FormattedValue => ((IFormattingService)_textLayoutService).Format(Value, StyleEvaluator);

			public string FormattedSupplementValue => ((IFormattingService)_textLayoutService).Format(SupplementValue, StyleEvaluator);

			/// <summary>
			/// Maps the style's TextAlign to a caption alignment. The mapping table is described at
			/// GetHorizontalAlignment.
			/// </summary>
			public StringAlignmentEx CaptionAlignment => CustomPropertyReader.GetHorizontalAlignment(StyleEvaluator);

			/// <summary>
			/// The font size is converted to points, which matches the point-based canvas set up in
			/// Render.
			/// </summary>
			public FontInfo FontInfo => new FontInfo(StyleEvaluator.FontFamily, StyleEvaluator.FontSize.ToPoints(), StyleEvaluator.FontStyle, StyleEvaluator.FontWeight, StyleEvaluator.TextDecoration);

			/// <summary>
			/// Parsed with the invariant culture. A missing or unreadable value gives
			/// NWRatioDefault, which the static constructor sets to 0.
			/// </summary>
			public float NWRatio => CustomPropertyReader.GetCustomPropertyAsFloat("dd:NWRatio", CustomPropertyReader.BarcodeDefaults.NWRatioDefault, _customProperties);

			public Encoding QRCodeEncoding
			{
				get
				{
					// The property holds a code page number. Missing or non-numeric text falls
					// back to the code page of BarCodeEncodingDefault.
					int customPropertyAsInteger = CustomPropertyReader.GetCustomPropertyAsInteger("dd:QRCodeOptions.Encoding", CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						// A code page that GetEncoding rejects with an ArgumentException, such as
						// a negative number, ends in BarCodeEncodingDefault instead of failing the
						// render.
						return Encoding.GetEncoding(customPropertyAsInteger);
					}
					catch (ArgumentException)
					{
					}
					return CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			/// <summary>
			/// A missing key yields Length.Empty. A present value is passed as text to the Length
			/// constructor.
			/// </summary>
			public Length SupplementSpacing => CustomPropertyReader.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementSpacing", Length.Empty, _customProperties);

			/// <summary>
			/// Position and size come straight from the definition, not from custom properties.
			/// </summary>
			public Length Left => _helper._barcode.Left;

			public Length Top => _helper._barcode.Top;

			public Length Width => _helper._barcode.Width;

			public Length Height => _helper._barcode.Height;

			/// <summary>
			/// Left and right quiet zones share QuietZoneDefault. Top and bottom each use their own
			/// default.
			/// </summary>
			public Length QuietZoneLeft => CustomPropertyReader.GetCustomPropertyAsLength("dd:QuietZone.Left", CustomPropertyReader.BarcodeDefaults.QuietZoneDefault, _customProperties);

			public Length QuietZoneRight => CustomPropertyReader.GetCustomPropertyAsLength("dd:QuietZone.Right", CustomPropertyReader.BarcodeDefaults.QuietZoneDefault, _customProperties);

			public Length QuietZoneTop => CustomPropertyReader.GetCustomPropertyAsLength("dd:QuietZone.Top", CustomPropertyReader.BarcodeDefaults.QuietZoneTopDefault, _customProperties);

			public Length QuietZoneBottom => CustomPropertyReader.GetCustomPropertyAsLength("dd:QuietZone.Bottom", CustomPropertyReader.BarcodeDefaults.QuietZoneBottomDefault, _customProperties);

			/// <summary>
			/// These three lengths have no stored default; an absent key returns Length.Empty.
			/// </summary>
			public Length NarrowBarWidth => CustomPropertyReader.GetCustomPropertyAsLength("dd:NarrowBarWidth", Length.Empty, _customProperties);

			public Length BarHeight => CustomPropertyReader.GetCustomPropertyAsLength("dd:BarHeight", Length.Empty, _customProperties);

			public Length SupplementBarHeight => CustomPropertyReader.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementBarHeight", Length.Empty, _customProperties);

			public object Value
			{
				get
				{
					// Missing dd:Value falls back to the ExpressionInfo.EmptyString expression,
					// which is then evaluated under the constant-only rule.
					object obj = EvaluateCustomPropertyAsObject("dd:Value", ExpressionInfo.EmptyString);
					// A null result, which is what any non-constant expression produces, or an
					// empty string is replaced by a sample string for the current symbology. For
					// example, a QRCode item whose value is not a constant is previewed as
					// "SAMPLE". A non-empty constant is passed through unchanged.
					if (obj == null || (obj is string text && text.Length == 0))
					{
						return CustomPropertyReader.GetSampleBarcodeData(Symbology);
					}
					return obj;
				}
			}

			/// <summary>
			/// Unlike Value, the supplement gets no sample substitute. A non-constant setting stays
			/// null, and a missing one evaluates the empty-string expression.
			/// </summary>
			public object SupplementValue => EvaluateCustomPropertyAsObject("dd:SupplementOptions.SupplementValue", ExpressionInfo.EmptyString);

			/// <summary>
			/// The default is the localized bad-value resource text wrapped as an expression, so it
			/// goes through the same constant-only evaluation path. A non-constant setting yields
			/// an empty string.
			/// </summary>
			public string InvalidBarcodeText => EvaluateCustomPropertyAsString("dd:InvalidBarcodeText", ExpressionInfo.FromString(CommonResources.BarcodeError_BadValue));

			/// <summary>
			/// Picks the stored expression, or defaultValue when the key is absent, and evaluates
			/// it through the helper's constant-only rule.
			/// </summary>
			private object EvaluateCustomPropertyAsObject(string customPropertyName, ExpressionInfo defaultValue)
			{
				ExpressionInfo customPropertyAsExpression = CustomPropertyReader.GetCustomPropertyAsExpression(customPropertyName, defaultValue, _customProperties);
				return _helper.Evaluate(customPropertyAsExpression);
			}

			/// <summary>
			/// String counterpart of the method above. It returns an empty string instead of null
			/// and formats with the current culture.
			/// </summary>
			private string EvaluateCustomPropertyAsString(string customPropertyName, ExpressionInfo defaultValue)
			{
				ExpressionInfo customPropertyAsExpression = CustomPropertyReader.GetCustomPropertyAsExpression(customPropertyName, defaultValue, _customProperties);
				return _helper.EvaluateAsString(customPropertyAsExpression);
			}

			public void Render(Func<RectangleF, IDrawingDevice> barcodeDeviceGetter, RectangleF rect, Action<string, Color, Color, IStyle> onTextControlRender)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Boolean getters parse text with Convert.ToBoolean, so only "true" or "false" in any
			/// letter case are accepted. Text such as "1", "yes" or an empty string falls back to
			/// the given default.
			/// </summary>
			public bool CaptionGrouping => CustomPropertyReader.GetCustomPropertyAsBoolean("dd:CaptionGrouping", true, _customProperties);

			public bool CheckSum => CustomPropertyReader.GetCustomPropertyAsBoolean("dd:ComputeChecksum", true, _customProperties);

			public bool Code49Grouping => CustomPropertyReader.GetCustomPropertyAsBoolean("dd:Code49Options.Grouping", false, _customProperties);

			public bool QRCodeConnection => CustomPropertyReader.GetCustomPropertyAsBoolean("dd:QRCodeOptions.Connection", false, _customProperties);

			/// <summary>
			/// Integer getters return their default when the key is missing or the text is not a
			/// number. The PDF417 column and row counts and the QR version default to -1, while
			/// most other counts default to 0.
			/// </summary>
			public int RssExpandedStackedRowCount => CustomPropertyReader.GetCustomPropertyAsInteger("dd:RssExpandedStacked.RowCount", 2, _customProperties);

			/// <summary>
			/// The resolution setting defaults to 96 when it is absent or unreadable.
			/// </summary>
			public int Ean128Fnc1Dpi => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Resolution", 96, _customProperties);

			public int Pdf417OptionsColumns => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Pdf417Options.Columns", -1, _customProperties);

			public int Pdf417OptionsRows => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Pdf417Options.Rows", -1, _customProperties);

			public int QRCodeConnectionNumber => CustomPropertyReader.GetCustomPropertyAsInteger("dd:QRCodeOptions.ConnectionNumber", 0, _customProperties);

			public int QRCodeVersion => CustomPropertyReader.GetCustomPropertyAsInteger("dd:QRCodeOptions.Version", -1, _customProperties);

			public int Ean128Fnc1ModuleSize => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.ModuleSize", 0, _customProperties);

			public int Ean128Fnc1BarAdjust => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.BarAdjust", 0, _customProperties);

			public int Code49GroupNumber => CustomPropertyReader.GetCustomPropertyAsInteger("dd:Code49Options.GroupNumber", 0, _customProperties);

			/// <summary>
			/// Goes through the generic enum reader: names are matched ignoring case, and a missing
			/// or unknown name gives None.
			/// </summary>
			public BarCodeCaptionPosition CaptionLocation => CustomPropertyReader.GetCustomPropertyAsEnum("dd:CaptionLocation", BarCodeCaptionPosition.None, _customProperties);

			public BarCodeStyle Symbology
			{
				get
				{
					// A missing key gives an empty string, which skips parsing and returns Ansi39.
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:Symbology", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// The text is first compared, ignoring case, with the names in the
							// Symbology enum. On a match it is parsed as Symbology and cast to
							// BarCodeStyle by numeric value, so that cast depends on the two enums
							// keeping corresponding numbers for shared entries.
							if (Enum.GetNames(typeof(Symbology)).Any((string name) => name.Equals(customPropertyAsString, StringComparison.OrdinalIgnoreCase)))
							{
								return (BarCodeStyle)(Symbology)Enum.Parse(typeof(Symbology), customPropertyAsString, ignoreCase: true);
							}
							// A name not found in Symbology is parsed directly as a BarCodeStyle
							// name. An unknown name throws ArgumentException, which is swallowed
							// so the getter returns Ansi39.
							return (BarCodeStyle)Enum.Parse(typeof(BarCodeStyle), customPropertyAsString, ignoreCase: true);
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
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:Rotation", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// Same pattern as the generic enum reader, written out for this
							// property. Empty text or an unknown name returns Rotation.None.
							return (Rotation)Enum.Parse(typeof(Rotation), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return Rotation.None;
				}
			}

			/// <summary>
			/// The supplement caption sits Above by default, unlike the main caption, whose default
			/// is None.
			/// </summary>
			public BarCodeCaptionPosition SupplementCaptionLocation => CustomPropertyReader.GetCustomPropertyAsEnum("dd:SupplementOptions.SupplementCaptionLocation", BarCodeCaptionPosition.Above, _customProperties);

			public Pdf417Type Pdf417OptionsType
			{
				get
				{
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:Pdf417Options.Type", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// An unknown or empty type name gives Pdf417Type.Normal.
							return (Pdf417Type)Enum.Parse(typeof(Pdf417Type), customPropertyAsString, ignoreCase: true);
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
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:Pdf417Options.ErrorCorrectionLevel", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// An unknown or empty level name gives Level0.
							return (ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), customPropertyAsString, ignoreCase: true);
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
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:QRCodeOptions.ErrorLevel", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// The QR error level, model and mask follow the same rule. An unknown
							// or empty name gives L, Model2 or Auto respectively.
							return (QRCodeErrorLevel)Enum.Parse(typeof(QRCodeErrorLevel), customPropertyAsString, ignoreCase: true);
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
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:QRCodeOptions.Model", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							return (Model)Enum.Parse(typeof(Model), customPropertyAsString, ignoreCase: true);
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
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:QRCodeOptions.Mask", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							return (Mask)Enum.Parse(typeof(Mask), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return Mask.Auto;
				}
			}

			/// <summary>
			/// Returns the cached style, so Render's padding calculation and every caption property
			/// read the same object.
			/// </summary>
			public IStyle StyleEvaluator => _style;

			/// <summary>
			/// The DataMatrix enum options use the generic reader, so each unknown name returns
			/// that option's Auto, SquareAuto or ECC200 default.
			/// </summary>
			public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize => CustomPropertyReader.GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc000_140SymbolSize", DataMatrixEcc000_140SymbolSize.Auto, _customProperties);

			public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode => CustomPropertyReader.GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc200EncodingMode", DataMatrixEcc200EncodingMode.Auto, _customProperties);

			public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize => CustomPropertyReader.GetCustomPropertyAsEnum("dd:DataMatrixOptions.Ecc200SymbolSize", DataMatrixEcc200SymbolSize.SquareAuto, _customProperties);

			public DataMatrixEccMode DataMatrixEccMode => CustomPropertyReader.GetCustomPropertyAsEnum("dd:DataMatrixOptions.EccMode", DataMatrixEccMode.ECC200, _customProperties);

			/// <summary>
			/// Parsed as a byte. Text outside 0 to 255 raises an overflow, and that exception type
			/// is not among those the reader catches.
			/// </summary>
			public byte DataMatrixFileIdentifier => CustomPropertyReader.GetCustomPropertyAsByte("dd:DataMatrixOptions.FileIdentifier", 0, _customProperties);

			public int DataMatrixStructureNumber => CustomPropertyReader.GetCustomPropertyAsInteger("dd:DataMatrixOptions.StructureNumber", 0, _customProperties);

			public bool DataMatrixStructuredAppend => CustomPropertyReader.GetCustomPropertyAsBoolean("dd:DataMatrixOptions.StructuredAppend", false, _customProperties);

			public Encoding DataMatrixEncoding
			{
				get
				{
					// Resolves the code page exactly as QRCodeEncoding does, including the
					// fallback to BarCodeEncodingDefault.
					int customPropertyAsInteger = CustomPropertyReader.GetCustomPropertyAsInteger("dd:DataMatrixOptions.Encoding", CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						return Encoding.GetEncoding(customPropertyAsInteger);
					}
					catch (ArgumentException)
					{
					}
					return CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			/// <summary>
			/// The MicroPDF417 enums default to Auto and ColumnPriorAuto, and the three integer
			/// settings default to 0.
			/// </summary>
			public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode => CustomPropertyReader.GetCustomPropertyAsEnum("dd:MicroPDF417Options.CompactionMode", MicroPDF417SymbolCompactionMode.Auto, _customProperties);

			public MicroPDF417SymbolVersion MicroPDF417Version => CustomPropertyReader.GetCustomPropertyAsEnum("dd:MicroPDF417Options.Version", MicroPDF417SymbolVersion.ColumnPriorAuto, _customProperties);

			public int MicroPDF417SegmentIndex => CustomPropertyReader.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentIndex", 0, _customProperties);

			public int MicroPDF417SegmentCount => CustomPropertyReader.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentCount", 0, _customProperties);

			public int MicroPDF417FileID => CustomPropertyReader.GetCustomPropertyAsInteger("dd:MicroPDF417Options.FileID", 0, _customProperties);

			public GS1CompositeType GS1CompositeType => CustomPropertyReader.GetCustomPropertyAsEnum("dd:GS1CompositeOptions.Type", GS1CompositeType.None, _customProperties);

			/// <summary>
			/// Evaluated under the constant-only rule, like SupplementValue, with no sample
			/// fallback.
			/// </summary>
			public object GS1CompositeValue => EvaluateCustomPropertyAsObject("dd:GS1CompositeOptions.Value", ExpressionInfo.EmptyString);

			/// <summary>
			/// Formats the composite value with the same style-driven formatting as the main value.
			/// </summary>
			public string FormattedGS1CompositeValue => ((IFormattingService)_textLayoutService).Format(GS1CompositeValue, StyleEvaluator);

			public MicroQRCodeErrorLevel MicroQrErrorLevel
			{
				get
				{
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:MicroQRCodeOptions.ErrorLevel", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// The MicroQR error level, mask and version each parse by name
							// ignoring case. Empty text or an unknown name gives L, Auto and Auto.
							return (MicroQRCodeErrorLevel)Enum.Parse(typeof(MicroQRCodeErrorLevel), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return MicroQRCodeErrorLevel.L;
				}
			}

			public MicroQRCodeMask MicroQrMask
			{
				get
				{
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:MicroQRCodeOptions.Mask", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							return (MicroQRCodeMask)Enum.Parse(typeof(MicroQRCodeMask), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return MicroQRCodeMask.Auto;
				}
			}

			public MicroQRVersion MicroQrVersion
			{
				get
				{
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:MicroQRCodeOptions.Version", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							return (MicroQRVersion)Enum.Parse(typeof(MicroQRVersion), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return MicroQRVersion.Auto;
				}
			}

			/// <summary>
			/// Returned as a plain code page number rather than an Encoding. It is the default
			/// encoding's code page when unset or unreadable, and the number is not checked against
			/// the available encodings here.
			/// </summary>
			public int MicroQrEncoding => CustomPropertyReader.GetCustomPropertyAsInteger("dd:MicroQRCodeOptions.Encoding", CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);

			public MaxiCodeMode MaxiCodeMode
			{
				get
				{
					string customPropertyAsString = CustomPropertyReader.GetCustomPropertyAsString("dd:MaxiCodeOptions.Mode", _customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							// An unknown or empty mode name gives Mode4.
							return (MaxiCodeMode)Enum.Parse(typeof(MaxiCodeMode), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return MaxiCodeMode.Mode4;
				}
			}

			/// <summary>
			/// Missing or unreadable Aztec settings give 33 for error correction and 0 for layers.
			/// </summary>
			public int AztecErrorCorrection => CustomPropertyReader.GetCustomPropertyAsInteger("dd:AztecOptions.ErrorCorrection", 33, _customProperties);

			public int AztecLayers => CustomPropertyReader.GetCustomPropertyAsInteger("dd:AztecOptions.Layers", 0, _customProperties);

			public Encoding AztecEncoding
			{
				get
				{
					int customPropertyAsInteger = CustomPropertyReader.GetCustomPropertyAsInteger("dd:AztecOptions.Encoding", CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault.CodePage, _customProperties);
					try
					{
						return Encoding.GetEncoding(customPropertyAsInteger);
					}
					catch (NotSupportedException)
					{
						throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, customPropertyAsInteger);
					}
					catch (ArgumentException)
					{
					}
					return CustomPropertyReader.BarcodeDefaults.BarCodeEncodingDefault;
				}
			}

			/// <summary>
			/// Static parsing helpers shared by the adapter. Each takes the property collection as
			/// an argument, treats a null collection or an absent key as missing, and returns the
			/// caller's default for missing input.
			/// </summary>
			internal static class CustomPropertyReader
			{

				/// <summary>
				/// Fixed preview strings chosen by symbology, used when dd:Value yields null or an
				/// empty string. Several symbologies share a string, and any symbology without its
				/// own case, Ansi39 among them, gets "1234567".
				/// </summary>
				internal static string GetSampleBarcodeData(BarCodeStyle symbology)
				{
					switch (symbology)
					{
					case BarCodeStyle.Pharmacode:
						return "3";
					case BarCodeStyle.PostNet:
						return "43231";
					case BarCodeStyle.Code39:
					case BarCodeStyle.Code39x:
					case BarCodeStyle.Code_93:
					case BarCodeStyle.Code93x:
					case BarCodeStyle.RM4SCC:
					case BarCodeStyle.QRCode:
					case BarCodeStyle.Code49:
					case BarCodeStyle.Pdf417:
					case BarCodeStyle.MicroPDF417:
					case BarCodeStyle.MicroQRCode:
					case BarCodeStyle.Aztec:
						return "SAMPLE";
					case BarCodeStyle.EAN_13:
						return "012345678901";
					case BarCodeStyle.ISBN:
						return "0123456789";
					case BarCodeStyle.ISSN:
						return "1234567";
					case BarCodeStyle.GS1QRCode:
					case BarCodeStyle.GS1DataMatrix:
					case BarCodeStyle.ISMN:
						return "12345678";
					case BarCodeStyle.UPC_A:
						return "12345678901";
					case BarCodeStyle.Code_2_of_5:
					case BarCodeStyle.Code25intlv:
					case BarCodeStyle.Code_128_C:
						return "12345678";
					case BarCodeStyle.PZN:
						return "1234567";
					case BarCodeStyle.UPC_E0:
						return "123456";
					case BarCodeStyle.IntelligentMail:
						return "83670525309322821845";
					case BarCodeStyle.IntelligentMailPackage:
						return "9212391234567812345671";
					case BarCodeStyle.RSSExpanded:
					case BarCodeStyle.RSSExpandedStacked:
						return "01906141410000153202000150";
					case BarCodeStyle.SSCC_18:
						return "01234567890123456";
					case BarCodeStyle.HIBCCode128:
					case BarCodeStyle.HIBCCode39:
						return "A12345/$3C001L";
					case BarCodeStyle.ITF14:
						return "04601234567893";
					case BarCodeStyle.MaxiCode:
						return "123456789840000";
					default:
						return "1234567";
					}
				}

				/// <summary>
				/// Empty text, "General" or any unrecognized value centers the caption. "Right"
				/// maps to Far and "Left" to Near. Comparison ignores case under the invariant
				/// culture, so "RIGHT" and "right" both give Far.
				/// </summary>
				internal static StringAlignmentEx GetHorizontalAlignment(IStyle nodeStyle)
				{
					if (nodeStyle == null)
					{
						throw new ArgumentNullException("style");
					}
					string textAlign = nodeStyle.TextAlign;
					if (string.IsNullOrEmpty(textAlign) || string.Compare(textAlign, "General", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Center;
					}
					if (string.Compare(textAlign, "Right", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Far;
					}
					if (string.Compare(textAlign, "Left", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
					{
						return StringAlignmentEx.Near;
					}
					return StringAlignmentEx.Center;
				}

				/// <summary>
				/// Returns the stored expression itself without evaluating it. The caller chooses
				/// how to evaluate it, as the adapter's two evaluation helpers do.
				/// </summary>
				internal static ExpressionInfo GetCustomPropertyAsExpression(string customPropertyName, ExpressionInfo defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							return customPropertyDefinition.Value;
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// The expression's string form is passed unchanged to the Length constructor, so
				/// how unreadable text behaves is decided by Length.
				/// </summary>
				internal static Length GetCustomPropertyAsLength(string customPropertyName, Length defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							return new Length(customPropertyDefinition.Value.ToString());
						}
					}
					return defaultValue;
				}

				/// <summary>
				/// Signals a missing key with an empty string, not null. Every enum getter tests
				/// for this with IsNullOrEmpty before parsing.
				/// </summary>
				internal static string GetCustomPropertyAsString(string customPropertyName, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							return customPropertyDefinition.Value.ToString();
						}
					}
					return string.Empty;
				}

				/// <summary>
				/// Generic form of the enum getters. An unknown name, or a T that is not an enum
				/// type, makes Enum.Parse raise ArgumentException, and the method then returns
				/// defaultValue.
				/// </summary>
				internal static T GetCustomPropertyAsEnum<T>(string customPropertyName, T defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					string customPropertyAsString = GetCustomPropertyAsString(customPropertyName, customProperties);
					if (!string.IsNullOrEmpty(customPropertyAsString))
					{
						try
						{
							return (T)Enum.Parse(typeof(T), customPropertyAsString, ignoreCase: true);
						}
						catch (ArgumentException)
						{
						}
					}
					return defaultValue;
				}

				internal static bool GetCustomPropertyAsBoolean(string customPropertyName, bool defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							try
							{
								// Only FormatException and InvalidCastException are caught. Any
								// other failure propagates to the getter and from there out of
								// Render.
								return Convert.ToBoolean(customPropertyDefinition.Value.ToString());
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

				internal static int GetCustomPropertyAsInteger(string customPropertyName, int defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							try
							{
								// Convert.ToInt32 on a string uses the current culture. A number
								// beyond the Int32 range raises OverflowException, which is not
								// among the caught types.
								return Convert.ToInt32(customPropertyDefinition.Value.ToString());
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

				internal static byte GetCustomPropertyAsByte(string customPropertyName, byte defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							try
							{
								// Converts the same way as the integer reader but into a byte, so
								// text outside 0 to 255 raises an uncaught overflow.
								return Convert.ToByte(customPropertyDefinition.Value.ToString());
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

				internal static float GetCustomPropertyAsFloat(string customPropertyName, float defaultValue, CustomPropertyDefinitionCollection customProperties)
				{
					if (customProperties != null)
					{
						CustomPropertyDefinition customPropertyDefinition = customProperties[customPropertyName];
						if (customPropertyDefinition != null)
						{
							try
							{
								// Unlike the integer and byte readers, this one uses the invariant
								// culture, so "2.5" reads as 2.5 whatever the user's culture is.
								return Convert.ToSingle(customPropertyDefinition.Value.ToString(), CultureInfo.InvariantCulture);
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
				/// Central list of property keys and default values. The adapter getters spell the
				/// same keys as string literals, so changing a key here does not change what those
				/// getters read.
				/// </summary>
				internal static class BarcodeDefaults
				{
					/// <summary>
					// Common properties.
					// </summary>
					internal static readonly Encoding BarCodeEncodingDefault;

					internal const string NWRatioPropertyName = "dd:NWRatio";

					/// <summary>
					/// Not constant. Its value is assigned in the static constructor rather than in
					/// this declaration.
					/// </summary>
					internal static float NWRatioDefault;

					internal const string QuietZoneLeftPropertyName = "dd:QuietZone.Left";

					internal const string QuietZoneRightPropertyName = "dd:QuietZone.Right";

					internal const string QuietZoneTopPropertyName = "dd:QuietZone.Top";

					internal const string QuietZoneBottomPropertyName = "dd:QuietZone.Bottom";

					/// <summary>
					/// Static length defaults for the quiet zones. Left and right share this one,
					/// and top and bottom have separate fields.
					/// </summary>
					internal static Length QuietZoneDefault = new Length("0.0in");

					internal static Length QuietZoneTopDefault = new Length("0in");

					internal static Length QuietZoneBottomDefault = new Length("0in");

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

					/// <summary>
					// MicroQRcode properties.
					// </summary>
					internal const string MicroQRCodeEncodingPropertyName = "dd:MicroQRCodeOptions.Encoding";

					internal const string MicroQRCodeVersionPropertyName = "dd:MicroQRCodeOptions.Version";

					internal const MicroQRVersion MicroQRCodeVersionDefault = MicroQRVersion.Auto;

					internal const string MicroQrMaskPropertyName = "dd:MicroQRCodeOptions.Mask";

					internal const MicroQRCodeMask MicroQRCodeMaskDefault = MicroQRCodeMask.Auto;

					internal const string MicroQRCodeErrorLevelPropertyName = "dd:MicroQRCodeOptions.ErrorLevel";

					internal const MicroQRCodeErrorLevel MicroQRCodeErrorLevelDefault = MicroQRCodeErrorLevel.L;

					/// <summary>
					// MaxiCode properties.
					// </summary>
					internal const string MaxiCodeModePropertyName = "dd:MaxiCodeOptions.Mode";

					internal const MaxiCodeMode MaxiCodeModeDefault = MaxiCodeMode.Mode4;

					/// <summary>
					// Aztec properties.
					// </summary>
					internal const string AztecErrorCorrectionPropertyName = "dd:AztecOptions.ErrorCorrection";

					internal const string AztecLayersPropertyName = "dd:AztecOptions.Layers";

					internal const string AztecEncodingPropertyName = "dd:AztecOptions.Encoding";

					internal const int AztecErrorCorrectionDefault = 33;

					internal const int AztecLayersDefault = 0;

					/// <summary>
					/// Runs before the first use of any static member of BarcodeDefaults, after
					/// field initializers such as the quiet-zone lengths. The encoding is assigned
					/// here because it is a readonly field with no initializer.
					/// </summary>
					static BarcodeDefaults()
					{
						NWRatioDefault = 0f;
						BarCodeEncodingDefault = Encoding.GetEncoding(65001);
					}
				}
			}

		}
	}
}
