using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Represents the readonly copy of bar code for rendering.
    /// </summary>
    public interface IBarcodeReportItem
    {
        /// <summary>
        /// The left edge of the barcode.
        /// </summary>
        Length Left { get; }
        /// <summary>
        /// The top edge of the barcode.
        /// </summary>
        Length Top { get; }
        /// <summary>
        /// The width of the barcode.
        /// </summary>
        Length Width { get; }
        /// <summary>
        /// The height of the barcode.
        /// </summary>
        Length Height { get; }
        /// <summary>
        /// The space to the left of the barcode.
        /// </summary>
        Length QuietZoneLeft { get; }
        /// <summary>
        /// The space to the right of the barcode.
        /// </summary>
        Length QuietZoneRight { get; }
        /// <summary>
        /// The height of the area above the bar code.
        /// </summary>
        Length QuietZoneTop { get; }
        /// <summary>
        /// The height of the area below the bar code.
        /// </summary>
        Length QuietZoneBottom { get; }
        /// <summary>
        /// The width of the thinnest bar within the barcode.
        /// </summary>
        Length NarrowBarWidth { get; }
        /// <summary>
        /// The height of the barcode.
        /// </summary>
        Length BarHeight { get; }
        /// <summary>
        /// The height of the area above and below the bar code.
        /// </summary>
        Length SupplementBarHeight { get; }
        /// <summary>
        /// The height of the area above and below the bar code.
        /// </summary>
        Length SupplementSpacing { get; }
        /// <summary>
        /// Ratio of the barcode's wide elements to its narrow elements.
        /// </summary>
        float NWRatio { get; }
        /// <summary>
        /// The value of the Value property.
        /// </summary>
        object Value { get; }
        /// <summary>
        /// The value that is actually rendered on the report, this may be processed from the Value, for example casting dates to strings.
        /// </summary>
        string FormattedValue { get; }
        /// <summary>
        /// The value of the SupplementValue property.
        /// </summary>
        object SupplementValue { get; }
        /// <summary>
        /// The value that is actually rendered on the report for the SupplementValue property.
        /// </summary>
        string FormattedSupplementValue { get; }
        /// <summary>
        /// The value of the InvalidBarcodeText property.
        /// </summary>
        string InvalidBarcodeText { get; }
        /// <summary>
        /// Whether the calculated checksum should be appended to the encoded content.
        /// </summary>
        bool CheckSum { get; }
        /// <summary>
        /// Whether the barcode contains grouping characters.
        /// </summary>
        bool Code49Grouping { get; }
        /// <summary>
        /// Whether the QRCode connection is enabled.
        /// </summary>
        bool QRCodeConnection { get; }
        /// <summary>
        /// The number of rows to use in a RSSExpandedStacked barcode.
        /// </summary>
        int RssExpandedStackedRowCount { get; }
        /// <summary>
        /// The value of DataMatrixEcc000_140SymbolSize property of RDL BarCode.
        /// </summary>
        DataMatrixEcc000_140SymbolSize DataMatrixEcc000_140SymbolSize { get; }
        /// <summary>
        /// The value of DataMatrixEcc200EncodingMode property of RDL BarCode.
        /// </summary>
        DataMatrixEcc200EncodingMode DataMatrixEcc200EncodingMode { get; }
        /// <summary>
        /// The value of DataMatrixEcc200SymbolSize property of RDL BarCode.
        /// </summary>
        DataMatrixEcc200SymbolSize DataMatrixEcc200SymbolSize { get; }
        /// <summary>
        /// The value of DataMatrixEccMode property of RDL BarCode.
        /// </summary>
        DataMatrixEccMode DataMatrixEccMode { get; }
        /// <summary>
        /// The value of DataMatrixFileIdentifier property of RDL BarCode.
        /// </summary>
        byte DataMatrixFileIdentifier { get; }
        /// <summary>
        /// The value of DataMatrixStructureNumber property of RDL BarCode.
        /// </summary>
        int DataMatrixStructureNumber { get; }
        /// <summary>
        /// The value of DataMatrixStructuredAppend property of RDL BarCode.
        /// </summary>
        bool DataMatrixStructuredAppend { get; }
        /// <summary>
        /// The value of DataMatrixEncoding property of RDL BarCode.
        /// </summary>
        Encoding DataMatrixEncoding { get; }
        /// <summary>
        /// The value of Ean128Fnc1Dpi property of RDL BarCode.
        /// </summary>
        int Ean128Fnc1Dpi { get; }
        /// <summary>
        /// The value of Pdf417OptionsColumns property of RDL BarCode.
        /// </summary>
        int Pdf417OptionsColumns { get; }
        /// <summary>
        /// The value of Pdf417OptionsRows property of RDL BarCode.
        /// </summary>
        int Pdf417OptionsRows { get; }
        /// <summary>
        /// The value of QRCodeConnectionNumber property of RDL BarCode.
        /// </summary>
        int QRCodeConnectionNumber { get; }
        /// <summary>
        /// The value of QRCodeVersion property of RDL BarCode.
        /// </summary>
        int QRCodeVersion { get; }
        /// <summary>
        /// The value of QRCodeEncoding property of RDL BarCode.
        /// </summary>
        Encoding QRCodeEncoding { get; }
        /// <summary>
        /// The value of Ean128Fnc1ModuleSize property of RDL BarCode.
        /// </summary>
        int Ean128Fnc1ModuleSize { get; }
        /// <summary>
        /// The value of Ean128Fnc1BarAdjust property of RDL BarCode.
        /// </summary>
        int Ean128Fnc1BarAdjust { get; }
        /// <summary>
        /// The value of Code49GroupNumber property of RDL BarCode.
        /// </summary>
        int Code49GroupNumber { get; }
        /// <summary>
        /// Whether the caption is grouped relative to the bar code.
        /// </summary>
        bool CaptionGrouping { get; }
        /// <summary>
        /// The value of CaptionLocation property of RDL BarCode.
        /// </summary>
        BarCodeCaptionPosition CaptionLocation { get; }
        /// <summary>
        /// The value of Symbology property of RDL BarCode.
        /// </summary>
        BarCodeStyle Symbology { get; }
        /// <summary>
        /// The value of Rotation property of RDL BarCode.
        /// </summary>
        Rotation Rotation { get; }
        /// <summary>
        /// The value of SupplementCaptionLocation property of RDL BarCode.
        /// </summary>
        BarCodeCaptionPosition SupplementCaptionLocation { get; }
        /// <summary>
        /// The value of Pdf417OptionsType property of RDL BarCode.
        /// </summary>
        Pdf417Type Pdf417OptionsType { get; }
        /// <summary>
        /// The value of Pdf417ErrorCorrectionLevel property of RDL BarCode.
        /// </summary>
        ErrorCorrectionLevel Pdf417ErrorCorrectionLevel { get; }
        /// <summary>
        /// The Style evaluator for visible Style properties.
        /// </summary>
        IStyle StyleEvaluator { get; }
        /// <summary>
        /// The value of CaptionAlignment property of RDL BarCode.
        /// </summary>
        StringAlignmentEx CaptionAlignment { get; }
        /// <summary>
        /// The value of FontInfo property of RDL BarCode.
        /// </summary>
        FontInfo FontInfo { get; }
        /// <summary>
        /// The value of QRCodeErrorLevel property of RDL BarCode.
        /// </summary>
        QRCodeErrorLevel QRCodeErrorLevel { get; }
        /// <summary>
        /// The value of QRCodeModel property of RDL BarCode.
        /// </summary>
        Model QRCodeModel { get; }
        /// <summary>
        /// The value of QRCodeMask property of RDL BarCode.
        /// </summary>
        Mask QRCodeMask { get; }
        /// <summary>
        /// The value of MicroPDF417CompactionMode property of RDL BarCode.
        /// </summary>
        MicroPDF417SymbolCompactionMode MicroPDF417CompactionMode { get; }
        /// <summary>
        /// The value of MicroPDF417Version property of RDL BarCode.
        /// </summary>
        MicroPDF417SymbolVersion MicroPDF417Version { get; }
        /// <summary>
        /// The value of MicroPDF417SegmentIndex property of RDL BarCode.
        /// </summary>
        int MicroPDF417SegmentIndex { get; }
        /// <summary>
        /// The value of MicroPDF417SegmentCount property of RDL BarCode.
        /// </summary>
        int MicroPDF417SegmentCount { get; }
        /// <summary>
        /// The value of MicroPDF417FileID property of RDL BarCode.
        /// </summary>
        int MicroPDF417FileID { get; }
        /// <summary>
        /// The value of GS1CompositeType property of RDL BarCode.
        /// </summary>
        GS1CompositeType GS1CompositeType { get; }
        /// <summary>
        /// The value of GS1CompositeValue property of RDL BarCode.
        /// </summary>
        object GS1CompositeValue { get; }
        /// <summary>
        /// The value that is actually rendered on the report for the GS1CompositeValue property.
        /// </summary>
        string FormattedGS1CompositeValue { get; }
        /// <summary>
        /// The value of MicroQRCodeErrorLevel property of RDL BarCode.
        /// </summary>
        MicroQRCodeErrorLevel MicroQrErrorLevel { get; }
        /// <summary>
        /// The value of MicroQRCodeMask property of RDL BarCode.
        /// </summary>
        MicroQRCodeMask MicroQrMask { get; }
        /// <summary>
        /// The value of MicroQRVersion property of RDL BarCode.
        /// </summary>
        MicroQRVersion MicroQrVersion { get; }
        /// <summary>
        /// The value of MicroQREncoding property of RDL BarCode.
        /// </summary>
        int MicroQrEncoding { get; }
        /// <summary>
        /// The value of MaxiCodeMode property of RDL BarCode.
        /// </summary>
        MaxiCodeMode MaxiCodeMode { get; }
    }
}
