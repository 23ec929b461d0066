using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The hints overload passes ZXing EncodeHintType options through, and each key's value must be
    /// of the type ZXing defines for that key.
    /// </summary>
    interface IBarcodeEncoder
    {
        EncodedBarcode encode(string contents);
        GrapeCity.ActiveReports.Core.Rendering.Internal.EncodedBarcode encode(string contents, System.Collections.Generic.IDictionary<ZXing.EncodeHintType, object> hints);
    }
    /// <summary>
    /// The value comes in as text or bytes through the two Init overloads, and Data and BinaryData
    /// expose those two forms. FixedModuleSize and IsAutoModuleSize are separate settable
    /// properties, and this interface does not link them.
    /// </summary>
    interface IBarCode
    {
        void Init(byte[] binaryValue, bool checkDigit);
        void Init(string value, bool checkDigit);
        string Data { get; }
        byte[] BinaryData { get; }
        string CaptionLabel { get; }
        bool HasFnc1Support { get; }
        GrapeCity.ActiveReports.BarCodes.BarCodeOptionsBase Options { get; }

        void Render(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice dc, System.Drawing.PointF location);
        System.Drawing.SizeF CalculateSize(System.Drawing.SizeF desiredSize);
        double FixedModuleSize { get; set; }
        bool IsAutoModuleSize { get; set; }
        GrapeCity.ActiveReports.BarCodes.GS1CompositeType GS1CompositeType { get; set; }
        GrapeCity.ActiveReports.BarCodes.BarEngine.EncodingMode Mode { get; set; }
    }
    interface ICssProperty
    {
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssStyleSheetType Origin { get; }
        string Name { get; }
        string Value { get; }
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PropertyPriority Priority { get; }
        /// <summary>
        /// In the CSS cascade, Origin and Priority are compared first. Specificity only decides
        /// between declarations that tie on both, and source order decides after that.
        /// </summary>
        int Specificity { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.CssValue CssValue { get; }
    }
    interface ICssPropertyCollector
    {
        /// <summary>
        /// This takes the same inputs a resolved ICssProperty exposes, one declaration per call.
        /// Only the parsed CssValue is passed, not the string Value.
        /// </summary>
        void CollectProperty(string name, int specificity, GrapeCity.ActiveReports.Core.Rendering.Internal.CssValue cssValue, GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssStyleSheetType origin, GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PropertyPriority priority);
    }
}
