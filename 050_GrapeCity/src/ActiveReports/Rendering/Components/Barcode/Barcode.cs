/*
 * Turns a custom report item into a barcode source. After Initialize captures the definition's
 * custom property collection, each public property reads one "dd:" key through BarcodeUtils, then
 * parses or evaluates it, and returns a fixed default when the key is missing or cannot be parsed.
 * Only the text layout service is cached, so every read runs the lookup again, and the
 * expression-based values are evaluated again. Render converts the target rectangle to twips and
 * passes this object to BarcodeUtils.RenderImpl, and it sends failures to a caller-supplied
 * drawing callback. The same Value evaluation also supplies the exported data value and the
 * validation result.
 */
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    internal sealed partial class Barcode : ReportItem, IBarcodeReportItem, IAztecBarcode, ICustomReportItem, IReportItem, IValidationResult
    {
        #region Fields
        /// <summary>
        /// Custom properties of the item definition, assigned only in IReportItem.Initialize; most
        /// properties below read it, so Initialize must run before any of them is used.
        /// </summary>
        private CustomPropertyDefinitionCollection _customProperties;

        /// <summary>
        /// Backing field for TextLayoutService; it stays null until first access, and stays null if
        /// the rendering context offers no such service.
        /// </summary>
        private ITextLayoutService _textLayoutService;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Barcode"/> class.
        /// </summary>
        /// <param name="program">Program</param>
        /// <param name="dataScope">Data scope</param>
        public Barcode(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }

        internal string ErrorText { get; set; }

        #region implementation of IReportItem
        void IReportItem.Initialize(IDataScope dataContext, IPropertyBag properties)
        {
            Initialize(dataContext, properties);
            // The definition is cast to CustomReportItem, and its CustomProperties collection
            // becomes the source of every dd: lookup in this class.
            CustomReportItem reportItemDefinition = ReportItemDefinition as CustomReportItem;
            _customProperties = reportItemDefinition.CustomProperties;
        }
        #endregion implementation of IReportItem

        #region IStyleMap
        public IStyle StyleEvaluator => Style;
        #endregion // IStyleMap

        /// <summary>
        /// Resolved lazily from RenderingContext and cached; because ?? repeats the lookup whenever
        /// the field is null, a context without the service is asked again on every access and
        /// callers get null each time.
        /// </summary>
        private ITextLayoutService TextLayoutService => _textLayoutService ?? (_textLayoutService = RenderingContext.GetService(typeof(ITextLayoutService)) as ITextLayoutService);

        #region IBarcodeReportItem
        /// <summary>
        /// Value is evaluated once, then formatted with the item's style; if the service is missing
        /// or Format returns null, ToString is used instead, and a null Value gives null. For
        /// example, a Value of 123 with no layout service gives "123".
        /// </summary>
        public string FormattedValue => TextLayoutService?.Format(this.Value, this.StyleEvaluator) ?? this.Value?.ToString();

        /// <summary>
        /// Same fallback chain as FormattedValue, applied to the supplement expression.
        /// </summary>
        public string FormattedSupplementValue => TextLayoutService?.Format(this.SupplementValue, this.StyleEvaluator) ?? this.SupplementValue?.ToString();

        /// <summary>
        /// Caption alignment comes from the horizontal alignment in the style, not from a custom
        /// property.
        /// </summary>
        public StringAlignmentEx CaptionAlignment => BarcodeUtils.GetHorizontalAlignment(this.StyleEvaluator);

        /// <summary>
        /// A new FontInfo is built on every read, with the style's font size converted to points.
        /// </summary>
        public FontInfo FontInfo => new FontInfo(this.StyleEvaluator.FontFamily, this.StyleEvaluator.FontSize.ToPoints(), this.StyleEvaluator.FontStyle, this.StyleEvaluator.FontWeight, this.StyleEvaluator.TextDecoration);

        /// <summary>
        /// These read a dd: key as a number or Length and return the given default when the key is
        /// missing; defaults such as Length.Empty are passed on unchanged.
        /// </summary>
        public float NWRatio => BarcodeUtils.GetCustomPropertyAsFloat("dd:NWRatio", BarcodeUtils.BarcodeConstants.NWRatioDefault, _customProperties);

        public Length SupplementSpacing => BarcodeUtils.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementSpacing", Length.Empty, _customProperties);

        public Length QuietZoneLeft => BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Left", BarcodeUtils.BarcodeConstants.QuietZoneDefault, _customProperties);

        public Length QuietZoneRight => BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Right", BarcodeUtils.BarcodeConstants.QuietZoneDefault, _customProperties);

        public Length QuietZoneTop => BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Top", BarcodeUtils.BarcodeConstants.QuietZoneTopDefault, _customProperties);

        public Length QuietZoneBottom => BarcodeUtils.GetCustomPropertyAsLength("dd:QuietZone.Bottom", BarcodeUtils.BarcodeConstants.QuietZoneBottomDefault, _customProperties);

        public Length NarrowBarWidth => BarcodeUtils.GetCustomPropertyAsLength("dd:NarrowBarWidth", Length.Empty, _customProperties);

        public Length BarHeight => BarcodeUtils.GetCustomPropertyAsLength("dd:BarHeight", Length.Empty, _customProperties);

        public Length SupplementBarHeight => BarcodeUtils.GetCustomPropertyAsLength("dd:SupplementOptions.SupplementBarHeight", Length.Empty, _customProperties);

        #endregion

        #region IBarcodeRdfRenderer impl
        /// <summary>
        /// Evaluated anew on every read: the dd:Value expression, or an empty-string expression
        /// when the key is absent, goes through ExpressionEvaluator; DataElementValue and HasErrors
        /// test the raw result for VariantError.
        /// </summary>
        public object Value => this.EvaluateCustomPropertyAsObject("dd:Value", ExpressionInfo.EmptyString);

        public object SupplementValue => this.EvaluateCustomPropertyAsObject("dd:SupplementOptions.SupplementValue", ExpressionInfo.EmptyString);

        /// <summary>
        /// The fallback is the rendering options' generic error message converted to an expression;
        /// the direct cast needs RenderingContext to be a ReportRenderingContext whenever this is
        /// read.
        /// </summary>
        public string InvalidBarcodeText => this.EvaluateCustomPropertyAsString("dd:InvalidBarcodeText", (ExpressionInfo)((ReportRenderingContext)RenderingContext).RenderingOptions.ErrorGenericMessage);

        /// <summary>
        /// Shared by Value, SupplementValue and GS1CompositeValue: fetches the stored expression,
        /// or the default, and returns the evaluator's result without conversion.
        /// </summary>
        private object EvaluateCustomPropertyAsObject(string propertyName, ExpressionInfo defaultValue)
        {
            var expr = BarcodeUtils.GetCustomPropertyAsExpression(propertyName, defaultValue, this._customProperties);
            return this.ExpressionEvaluator.Evaluate(expr);
        }

        /// <summary>
        /// Like EvaluateCustomPropertyAsObject, but asks the evaluator for a string and passes
        /// string.Empty as the fallback value.
        /// </summary>
        private string EvaluateCustomPropertyAsString(string propertyName, ExpressionInfo defaultValue)
        {
            var expr = BarcodeUtils.GetCustomPropertyAsExpression(propertyName, defaultValue, this._customProperties);
            return this.ExpressionEvaluator.Evaluate<string>(expr, string.Empty);
        }

        /// <summary>
        /// These two flags default to true when the key is missing, unlike the other boolean
        /// options here; the checksum flag is stored under dd:ComputeChecksum.
        /// </summary>
        public bool CaptionGrouping => BarcodeUtils.GetCustomPropertyAsBoolean("dd:CaptionGrouping", true, _customProperties);

        public bool CheckSum => BarcodeUtils.GetCustomPropertyAsBoolean("dd:ComputeChecksum", true, _customProperties);

        public bool Code49Grouping => BarcodeUtils.GetCustomPropertyAsBoolean("dd:Code49Options.Grouping", false, _customProperties);

        public bool QRCodeConnection => BarcodeUtils.GetCustomPropertyAsBoolean("dd:QRCodeOptions.Connection", false, _customProperties);

        /// <summary>
        /// Integer options return the literal defaults shown when the key is missing; the -1
        /// defaults are passed on as they are.
        /// </summary>
        public int RssExpandedStackedRowCount => BarcodeUtils.GetCustomPropertyAsInteger("dd:RssExpandedStacked.RowCount", 2, _customProperties);

        /// <summary>
        /// The value is read from the general dd:Resolution key and defaults to 96.
        /// </summary>
        public int Ean128Fnc1Dpi => BarcodeUtils.GetCustomPropertyAsInteger("dd:Resolution", 96, _customProperties);

        public int Pdf417OptionsColumns => BarcodeUtils.GetCustomPropertyAsInteger("dd:Pdf417Options.Columns", -1, _customProperties);

        public int Pdf417OptionsRows => BarcodeUtils.GetCustomPropertyAsInteger("dd:Pdf417Options.Rows", -1, _customProperties);

        public int QRCodeConnectionNumber => BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.ConnectionNumber", 0, _customProperties);

        public int QRCodeVersion => BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.Version", -1, _customProperties);

        public int Ean128Fnc1ModuleSize => BarcodeUtils.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.ModuleSize", 0, _customProperties);

        public int Ean128Fnc1BarAdjust => BarcodeUtils.GetCustomPropertyAsInteger("dd:Ean128Fnc1Options.BarAdjust", 0, _customProperties);

        public int Code49GroupNumber => BarcodeUtils.GetCustomPropertyAsInteger("dd:Code49Options.GroupNumber", 0, _customProperties);

        public BarCodeCaptionPosition CaptionLocation => BarcodeUtils.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:CaptionLocation", BarCodeCaptionPosition.None, _customProperties);

        public BarCodeStyle Symbology
        {
            get
            {
                string symbologyString = BarcodeUtils.GetCustomPropertyAsString("dd:Symbology", _customProperties);
                if (!string.IsNullOrEmpty(symbologyString))
                {
                    try
                    {
                        // A case-insensitive name match against the Symbology enum is tried first;
                        // the parsed value is converted through its integer, so the result is the
                        // BarCodeStyle member with the same number.
                        if (Enum.GetNames(typeof(Symbology)).Any(n => n.Equals(symbologyString, StringComparison.OrdinalIgnoreCase)))
                        {
                            return (BarCodeStyle)(int)Enum.Parse(typeof(Symbology), symbologyString, true);
                        }
                        // Otherwise the text is parsed directly as a BarCodeStyle; Enum.Parse also
                        // accepts numeric text, so "7" gives (BarCodeStyle)7 whether or not such a
                        // member exists.
                        return (BarCodeStyle)Enum.Parse(typeof(BarCodeStyle), symbologyString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // Reached for a missing or empty key, and for text that names no member of either
                // enum, because the ArgumentException from Enum.Parse is swallowed; "foo" gives
                // Ansi39.
                return BarCodeStyle.Ansi39;
            }
        }

        public Rotation Rotation
        {
            get
            {
                // Each enum property below follows this pattern: a case-insensitive Enum.Parse of
                // the stored text, with an empty, missing or unknown value falling back to the
                // default after the ArgumentException is caught.
                string rotationString = BarcodeUtils.GetCustomPropertyAsString("dd:Rotation", _customProperties);
                if (!string.IsNullOrEmpty(rotationString))
                {
                    try
                    {
                        return (Rotation)Enum.Parse(typeof(Rotation), rotationString, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Rotation.None;
            }
        }

        /// <summary>
        /// Unlike CaptionLocation, which defaults to None, the supplement caption defaults to
        /// Above.
        /// </summary>
        public BarCodeCaptionPosition SupplementCaptionLocation => BarcodeUtils.GetCustomPropertyAsEnum<BarCodeCaptionPosition>("dd:SupplementOptions.SupplementCaptionLocation", BarCodeCaptionPosition.Above, _customProperties);

        public Pdf417Type Pdf417OptionsType
        {
            get
            {
                var bc = BarcodeUtils.GetCustomPropertyAsString("dd:Pdf417Options.Type", _customProperties);
                if (!string.IsNullOrEmpty(bc))
                {
                    try
                    {
                        return (Pdf417Type)Enum.Parse(typeof(Pdf417Type), bc, true);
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
                var bc = BarcodeUtils.GetCustomPropertyAsString("dd:Pdf417Options.ErrorCorrectionLevel", _customProperties);
                if (!string.IsNullOrEmpty(bc))
                {
                    try
                    {
                        return (ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), bc, true);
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
                var bc = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.ErrorLevel", _customProperties);
                if (!string.IsNullOrEmpty(bc))
                {
                    try
                    {
                        return (QRCodeErrorLevel)Enum.Parse(typeof(QRCodeErrorLevel), bc, true);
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
                var bc = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.Model", _customProperties);
                if (!string.IsNullOrEmpty(bc))
                {
                    try
                    {
                        return (Model)Enum.Parse(typeof(Model), bc, true);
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
                var bc = BarcodeUtils.GetCustomPropertyAsString("dd:QRCodeOptions.Mask", _customProperties);
                if (!string.IsNullOrEmpty(bc))
                {
                    try
                    {
                        return (Mask)Enum.Parse(typeof(Mask), bc, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                return Mask.Auto;
            }
        }

        /// <summary>
        /// The rotation's underlying integer value; dd:Rotation is parsed again on every read.
        /// </summary>
        public int Direction => (int)this.Rotation;

        public Encoding QRCodeEncoding
        {
            get
            {
                // The key holds a code page number and defaults to the default encoding's own code
                // page.
                int num = BarcodeUtils.GetCustomPropertyAsInteger("dd:QRCodeOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, this._customProperties);
                try
                {
                    return Encoding.GetEncoding(num);
                }
                catch (NotSupportedException)
                {
                    // An unsupported code page cannot be recovered here: it becomes a
                    // BarCodeException with the NoEncoding code and the number, and that exception
                    // propagates to the reader of the property.
                    throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, num);
                }
                catch (ArgumentException)
                {
                    // Any other rejection falls back to the default encoding without an error, for
                    // example a code page above 65535, which raises ArgumentOutOfRangeException, a
                    // subclass of ArgumentException.
                    return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
                }
            }
        }

        public Encoding DataMatrixEncoding
        {
            get
            {
                // Same code-page handling as QRCodeEncoding, read from the Data Matrix key.
                int num = BarcodeUtils.GetCustomPropertyAsInteger("dd:DataMatrixOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, this._customProperties);
                try
                {
                    return Encoding.GetEncoding(num);
                }
                catch (NotSupportedException)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, num);
                }
                catch (ArgumentException)
                {
                    return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
                }
            }
        }

        public DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize => BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc000_140SymbolSize>("dd:DataMatrixOptions.Ecc000_140SymbolSize", DataMatrixEcc000_140SymbolSize.Auto, _customProperties);

        public DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode => BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc200EncodingMode>("dd:DataMatrixOptions.Ecc200EncodingMode", DataMatrixEcc200EncodingMode.Auto, _customProperties);

        public DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize => BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEcc200SymbolSize>("dd:DataMatrixOptions.Ecc200SymbolSize", DataMatrixEcc200SymbolSize.SquareAuto, _customProperties);

        public DataMatrixEccMode DataMatrixEccMode => BarcodeUtils.GetCustomPropertyAsEnum<DataMatrixEccMode>("dd:DataMatrixOptions.EccMode", DataMatrixEccMode.ECC200, this._customProperties);

        public int DataMatrixStructureNumber => BarcodeUtils.GetCustomPropertyAsInteger("dd:DataMatrixOptions.StructureNumber", 0, _customProperties);

        /// <summary>
        /// Read through a byte-specific helper, with 0 when the key is missing.
        /// </summary>
        public byte DataMatrixFileIdentifier => BarcodeUtils.GetCustomPropertyAsByte("dd:DataMatrixOptions.FileIdentifier", 0, _customProperties);

        public bool DataMatrixStructuredAppend => BarcodeUtils.GetCustomPropertyAsBoolean("dd:DataMatrixOptions.StructuredAppend", false, _customProperties);

        #endregion IBarcodeRdfRenderer impl

        #region //ICustomReportItem
        /// <summary>
        /// This item exposes no custom data.
        /// </summary>
        CustomData ICustomReportItem.CustomData => null;

        string ICustomReportItem.DataElementValue
        {
            get
            {
                // An evaluation error is exported as the generic error message when the options
                // ask for generic messages, and as null otherwise; the non-error path evaluates
                // Value a second time.
                if (this.Value is VariantError)
                {
                    if (this.RenderingContext is ReportRenderingContext context 
                        && context.RenderingOptions?.ErrorsRenderingMode == ErrorsRenderingMode.GenericMessage)
                        return context.RenderingOptions.ErrorGenericMessage;
                    else
                        return null;
                }

                // Convert.ToString turns a null Value into an empty string and uses the value's
                // own conversion otherwise; 42 becomes "42".
                return Convert.ToString(this.Value);
            }
        }
        #endregion //ICustomReportItem

        public MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode => BarcodeUtils.GetCustomPropertyAsEnum<MicroPDF417SymbolCompactionMode>("dd:MicroPDF417Options.CompactionMode", MicroPDF417SymbolCompactionMode.Auto, this._customProperties);

        public MicroPDF417SymbolVersion MicroPDF417Version => BarcodeUtils.GetCustomPropertyAsEnum<MicroPDF417SymbolVersion>("dd:MicroPDF417Options.Version", MicroPDF417SymbolVersion.ColumnPriorAuto, this._customProperties);

        public int MicroPDF417SegmentIndex => BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentIndex", 0, _customProperties);

        public int MicroPDF417SegmentCount => BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.SegmentCount", 0, _customProperties);

        public int MicroPDF417FileID => BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroPDF417Options.FileID", 0, _customProperties);

        public GS1CompositeType GS1CompositeType => BarcodeUtils.GetCustomPropertyAsEnum<GS1CompositeType>("dd:GS1CompositeOptions.Type", GS1CompositeType.None, this._customProperties);

        public object GS1CompositeValue => this.EvaluateCustomPropertyAsObject("dd:GS1CompositeOptions.Value", ExpressionInfo.EmptyString);

        /// <summary>
        /// Same fallback chain as FormattedValue; GS1CompositeValue is evaluated once per read.
        /// </summary>
        public string FormattedGS1CompositeValue => TextLayoutService?.Format(this.GS1CompositeValue, this.StyleEvaluator) ?? this.GS1CompositeValue?.ToString();

        public MicroQRCodeErrorLevel MicroQrErrorLevel => BarcodeUtils.GetCustomPropertyAsEnum<MicroQRCodeErrorLevel>("dd:MicroQRCodeOptions.ErrorLevel", MicroQRCodeErrorLevel.L, this._customProperties);

        public MicroQRCodeMask MicroQrMask => BarcodeUtils.GetCustomPropertyAsEnum<MicroQRCodeMask>("dd:MicroQRCodeOptions.Mask", MicroQRCodeMask.Auto, this._customProperties);

        public MicroQRVersion MicroQrVersion => BarcodeUtils.GetCustomPropertyAsEnum<MicroQRVersion>("dd:MicroQRCodeOptions.Version", MicroQRVersion.Auto, this._customProperties);

        /// <summary>
        /// Unlike the other encoding properties, this returns the raw code page number and does not
        /// check it with Encoding.GetEncoding.
        /// </summary>
        public int MicroQrEncoding => BarcodeUtils.GetCustomPropertyAsInteger("dd:MicroQRCodeOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, _customProperties);

        public MaxiCodeMode MaxiCodeMode => BarcodeUtils.GetCustomPropertyAsEnum<MaxiCodeMode>("dd:MaxiCodeOptions.Mode", MaxiCodeMode.Mode4, this._customProperties);

        /// <summary>
        /// The literal defaults 33 and 0 are returned as they are when these keys are missing.
        /// </summary>
        public int AztecErrorCorrection => BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.ErrorCorrection", 33, _customProperties);

        public int AztecLayers => BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.Layers", 0, _customProperties);

        public Encoding AztecEncoding
        {
            get
            {
                // Same code-page handling as QRCodeEncoding, read from the Aztec key.
                int num = BarcodeUtils.GetCustomPropertyAsInteger("dd:AztecOptions.Encoding", BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault.CodePage, this._customProperties);
                try
                {
                    return Encoding.GetEncoding(num);
                }
                catch (NotSupportedException)
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.NoEncoding, num);
                }
                catch (ArgumentException)
                {
                    return BarcodeUtils.BarcodeConstants.BarCodeEncodingDefault;
                }
            }
        }

        /// <summary>
        /// Evaluates the definition's accessible description expression on every read; a null
        /// result gives null, not an empty string.
        /// </summary>
        public string AccessibleDescription =>
            ExpressionEvaluator
            .Evaluate(((CustomReportItem)this.ReportItemDefinition).AccessibleDescription)
            ?.ToString();

        #region IValidationResult
        /// <summary>
        /// True only when all three conditions hold: a ReportRenderingContext, the generic-message
        /// error mode, and a Value that is a VariantError. In any other error mode, an invalid
        /// value reports no error here.
        /// </summary>
        bool IValidationResult.HasErrors =>
            this.RenderingContext is ReportRenderingContext context
            && context.RenderingOptions?.ErrorsRenderingMode == ErrorsRenderingMode.GenericMessage
            && this.Value is VariantError;

        /// <summary>
        /// Comes from dd:InvalidBarcodeText, or from the generic error message when that key is
        /// absent.
        /// </summary>
        string IValidationResult.ErrorMessage => this.InvalidBarcodeText;
        #endregion IValidationResult
    }

    internal sealed partial class Barcode
    {
        /// <summary>
        /// Draws the barcode into bounds on devices made by createDevice; renderError draws
        /// fallback text with the given colors and style.
        /// </summary>
        public void Render(Func<RectangleF, IDrawingDevice> createDevice, RectangleF bounds, Action<string, Color, Color, IStyle> renderError)
        {
            // Multiplying by 1440 converts inches to twips, so a 2 by 0.5 inch area becomes 2880
            // by 720.
            RectangleF bounds2 = new RectangleF(bounds.X * 1440, bounds.Y * 1440, bounds.Width * 1440, bounds.Height * 1440); // create new rect with measurements in twips
            try
            {
                // RenderImpl takes this item as the source of every setting and the formatted
                // value as the data; the lambda lets it report a barcode error with the resource
                // message, and the last argument is passed as null.
                BarcodeUtils.RenderImpl(createDevice, 
                    () => renderError(Resources.str_BarCodeError, Color.White, Color.Black, this.Style) , //load white bg and black Barcode text
                    this,
                    bounds2,
                    this.FormattedValue, 
                    null);
            }
            catch (Exception)
            {
                // Any exception from RenderImpl is swallowed and replaced by drawing the
                // configurable InvalidBarcodeText in the same colors, so the caller sees fallback
                // text instead of the exception.
                renderError(this.InvalidBarcodeText, Color.White, Color.Black, this.Style);
            }
        }
    }
}
