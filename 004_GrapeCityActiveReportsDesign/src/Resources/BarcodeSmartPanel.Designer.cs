// Written for the build: the generated resource class that the page designer's files read (declared in no file of
// the tree; its .resx, not in the tree either, is written beside it: texts from the member names, blank images), with
// only the members they read (the page designer's smart panel and the section designer's barcode wizard).
namespace GrapeCity.ActiveReports.Design.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BarcodeSmartPanel {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal BarcodeSmartPanel() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel", typeof(BarcodeSmartPanel).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap Appearance_16 {
            get {
                object obj = ResourceManager.GetObject("Appearance_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string AztecOptions {
            get {
                return ResourceManager.GetString("AztecOptions", resourceCulture);
            }
        }
        
        internal static string AztecOptionsEncoding {
            get {
                return ResourceManager.GetString("AztecOptionsEncoding", resourceCulture);
            }
        }
        
        internal static string AztecOptionsErrorCorrection {
            get {
                return ResourceManager.GetString("AztecOptionsErrorCorrection", resourceCulture);
            }
        }
        
        internal static string AztecOptionsLayers {
            get {
                return ResourceManager.GetString("AztecOptionsLayers", resourceCulture);
            }
        }
        
        internal static string BarHeight {
            get {
                return ResourceManager.GetString("BarHeight", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelAppearancePageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelAppearancePageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelAppearanceTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelDataOutputPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelDataOutputPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelDataOutputTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelDataOutputTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelFormatPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelFormatPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelFormatTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelFormatTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelGeneralPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelGeneralTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelGeneralTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelNavigationPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelNavigationPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelNavigationTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelNavigationTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelSettingsPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelSettingsPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelSettingsTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelSettingsTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelVisibilityPageTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelVisibilityPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeSmartPanelVisibilityTitle {
            get {
                return ResourceManager.GetString("BarcodeSmartPanelVisibilityTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeValue {
            get {
                return ResourceManager.GetString("BarcodeValue", resourceCulture);
            }
        }
        
        internal static string Caption {
            get {
                return ResourceManager.GetString("Caption", resourceCulture);
            }
        }
        
        internal static string CaptionGrouping {
            get {
                return ResourceManager.GetString("CaptionGrouping", resourceCulture);
            }
        }
        
        internal static string CaptionGroupingLabel {
            get {
                return ResourceManager.GetString("CaptionGroupingLabel", resourceCulture);
            }
        }
        
        internal static string CaptionLocation {
            get {
                return ResourceManager.GetString("CaptionLocation", resourceCulture);
            }
        }
        
        internal static string Checksum {
            get {
                return ResourceManager.GetString("Checksum", resourceCulture);
            }
        }
        
        internal static string Code49Options {
            get {
                return ResourceManager.GetString("Code49Options", resourceCulture);
            }
        }
        
        internal static string Code49OptionsGroupNumber {
            get {
                return ResourceManager.GetString("Code49OptionsGroupNumber", resourceCulture);
            }
        }
        
        internal static string Code49OptionsGrouping {
            get {
                return ResourceManager.GetString("Code49OptionsGrouping", resourceCulture);
            }
        }
        
        internal static string ComputeChecksum {
            get {
                return ResourceManager.GetString("ComputeChecksum", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptions {
            get {
                return ResourceManager.GetString("DataMatrixOptions", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsEcc000_140SymbolSize {
            get {
                return ResourceManager.GetString("DataMatrixOptionsEcc000_140SymbolSize", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsEcc200EncodingMode {
            get {
                return ResourceManager.GetString("DataMatrixOptionsEcc200EncodingMode", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsEcc200SymbolSize {
            get {
                return ResourceManager.GetString("DataMatrixOptionsEcc200SymbolSize", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsEccMode {
            get {
                return ResourceManager.GetString("DataMatrixOptionsEccMode", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsEncoding {
            get {
                return ResourceManager.GetString("DataMatrixOptionsEncoding", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsFileIdentifier {
            get {
                return ResourceManager.GetString("DataMatrixOptionsFileIdentifier", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsStructureNumber {
            get {
                return ResourceManager.GetString("DataMatrixOptionsStructureNumber", resourceCulture);
            }
        }
        
        internal static string DataMatrixOptionsStructuredAppend {
            get {
                return ResourceManager.GetString("DataMatrixOptionsStructuredAppend", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap DataOutput_16 {
            get {
                object obj = ResourceManager.GetObject("DataOutput_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Ean128Fnc1Options {
            get {
                return ResourceManager.GetString("Ean128Fnc1Options", resourceCulture);
            }
        }
        
        internal static string Ean128Fnc1OptionsBarAdjust {
            get {
                return ResourceManager.GetString("Ean128Fnc1OptionsBarAdjust", resourceCulture);
            }
        }
        
        internal static string Ean128Fnc1OptionsModuleSize {
            get {
                return ResourceManager.GetString("Ean128Fnc1OptionsModuleSize", resourceCulture);
            }
        }
        
        internal static string EanSupplementOptions {
            get {
                return ResourceManager.GetString("EanSupplementOptions", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Format_16 {
            get {
                object obj = ResourceManager.GetObject("Format_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string GS1CompositeOptions {
            get {
                return ResourceManager.GetString("GS1CompositeOptions", resourceCulture);
            }
        }
        
        internal static string GS1CompositeOptionsType {
            get {
                return ResourceManager.GetString("GS1CompositeOptionsType", resourceCulture);
            }
        }
        
        internal static string GS1CompositeOptionsValue {
            get {
                return ResourceManager.GetString("GS1CompositeOptionsValue", resourceCulture);
            }
        }
        
        internal static string GS1DataMatrixOptions {
            get {
                return ResourceManager.GetString("GS1DataMatrixOptions", resourceCulture);
            }
        }
        
        internal static string GS1QRCodeOptions {
            get {
                return ResourceManager.GetString("GS1QRCodeOptions", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap General_16 {
            get {
                object obj = ResourceManager.GetObject("General_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string InvalidBarcodeText {
            get {
                return ResourceManager.GetString("InvalidBarcodeText", resourceCulture);
            }
        }
        
        internal static string MaxiCodeOptions {
            get {
                return ResourceManager.GetString("MaxiCodeOptions", resourceCulture);
            }
        }
        
        internal static string MaxiCodeOptionsMode {
            get {
                return ResourceManager.GetString("MaxiCodeOptionsMode", resourceCulture);
            }
        }
        
        internal static string MicroPDF417Options {
            get {
                return ResourceManager.GetString("MicroPDF417Options", resourceCulture);
            }
        }
        
        internal static string MicroPDF417OptionsCompactionMode {
            get {
                return ResourceManager.GetString("MicroPDF417OptionsCompactionMode", resourceCulture);
            }
        }
        
        internal static string MicroPDF417OptionsFileID {
            get {
                return ResourceManager.GetString("MicroPDF417OptionsFileID", resourceCulture);
            }
        }
        
        internal static string MicroPDF417OptionsSegmentCount {
            get {
                return ResourceManager.GetString("MicroPDF417OptionsSegmentCount", resourceCulture);
            }
        }
        
        internal static string MicroPDF417OptionsSegmentIndex {
            get {
                return ResourceManager.GetString("MicroPDF417OptionsSegmentIndex", resourceCulture);
            }
        }
        
        internal static string MicroPDF417OptionsVersion {
            get {
                return ResourceManager.GetString("MicroPDF417OptionsVersion", resourceCulture);
            }
        }
        
        internal static string MicroQRCodeOptions {
            get {
                return ResourceManager.GetString("MicroQRCodeOptions", resourceCulture);
            }
        }
        
        internal static string NWRatio {
            get {
                return ResourceManager.GetString("NWRatio", resourceCulture);
            }
        }
        
        internal static string NarrowBarWidth {
            get {
                return ResourceManager.GetString("NarrowBarWidth", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Navigation_16 {
            get {
                object obj = ResourceManager.GetObject("Navigation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Pdf417Options {
            get {
                return ResourceManager.GetString("Pdf417Options", resourceCulture);
            }
        }
        
        internal static string Pdf417OptionsColumns {
            get {
                return ResourceManager.GetString("Pdf417OptionsColumns", resourceCulture);
            }
        }
        
        internal static string Pdf417OptionsErrorCorrectionLevel {
            get {
                return ResourceManager.GetString("Pdf417OptionsErrorCorrectionLevel", resourceCulture);
            }
        }
        
        internal static string Pdf417OptionsRows {
            get {
                return ResourceManager.GetString("Pdf417OptionsRows", resourceCulture);
            }
        }
        
        internal static string Pdf417OptionsType {
            get {
                return ResourceManager.GetString("Pdf417OptionsType", resourceCulture);
            }
        }
        
        internal static string QRCodeOptions {
            get {
                return ResourceManager.GetString("QRCodeOptions", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsConnection {
            get {
                return ResourceManager.GetString("QRCodeOptionsConnection", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsConnectionNumber {
            get {
                return ResourceManager.GetString("QRCodeOptionsConnectionNumber", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsEncoding {
            get {
                return ResourceManager.GetString("QRCodeOptionsEncoding", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsErrorLevel {
            get {
                return ResourceManager.GetString("QRCodeOptionsErrorLevel", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsMask {
            get {
                return ResourceManager.GetString("QRCodeOptionsMask", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsModel {
            get {
                return ResourceManager.GetString("QRCodeOptionsModel", resourceCulture);
            }
        }
        
        internal static string QRCodeOptionsVersion {
            get {
                return ResourceManager.GetString("QRCodeOptionsVersion", resourceCulture);
            }
        }
        
        internal static string QuietZone {
            get {
                return ResourceManager.GetString("QuietZone", resourceCulture);
            }
        }
        
        internal static string QuietZoneBottom {
            get {
                return ResourceManager.GetString("QuietZoneBottom", resourceCulture);
            }
        }
        
        internal static string QuietZoneLeft {
            get {
                return ResourceManager.GetString("QuietZoneLeft", resourceCulture);
            }
        }
        
        internal static string QuietZoneRight {
            get {
                return ResourceManager.GetString("QuietZoneRight", resourceCulture);
            }
        }
        
        internal static string QuietZoneTop {
            get {
                return ResourceManager.GetString("QuietZoneTop", resourceCulture);
            }
        }
        
        internal static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        internal static string Rotation {
            get {
                return ResourceManager.GetString("Rotation", resourceCulture);
            }
        }
        
        internal static string RssExpandedStackedOptions {
            get {
                return ResourceManager.GetString("RssExpandedStackedOptions", resourceCulture);
            }
        }
        
        internal static string RssExpandedStackedOptionsRowCount {
            get {
                return ResourceManager.GetString("RssExpandedStackedOptionsRowCount", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Settings_16 {
            get {
                object obj = ResourceManager.GetObject("Settings_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SupplementBarHeight {
            get {
                return ResourceManager.GetString("SupplementBarHeight", resourceCulture);
            }
        }
        
        internal static string SupplementCaptionLocation {
            get {
                return ResourceManager.GetString("SupplementCaptionLocation", resourceCulture);
            }
        }
        
        internal static string SupplementDataField {
            get {
                return ResourceManager.GetString("SupplementDataField", resourceCulture);
            }
        }
        
        internal static string SupplementSpacing {
            get {
                return ResourceManager.GetString("SupplementSpacing", resourceCulture);
            }
        }
        
        internal static string SupplementValue {
            get {
                return ResourceManager.GetString("SupplementValue", resourceCulture);
            }
        }
        
        internal static string Symbology {
            get {
                return ResourceManager.GetString("Symbology", resourceCulture);
            }
        }
        
        internal static string TextAlignment {
            get {
                return ResourceManager.GetString("TextAlignment", resourceCulture);
            }
        }
        
        internal static string UpcSupplementOptions {
            get {
                return ResourceManager.GetString("UpcSupplementOptions", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Visibility_16 {
            get {
                object obj = ResourceManager.GetObject("Visibility_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string AutosizeLabel {
            get {
                return ResourceManager.GetString("AutosizeLabel", resourceCulture);
            }
        }
        
        internal static string BarcodeAppearancePageTitle {
            get {
                return ResourceManager.GetString("BarcodeAppearancePageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeAppearanceTitle {
            get {
                return ResourceManager.GetString("BarcodeAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeFontPageTitle {
            get {
                return ResourceManager.GetString("BarcodeFontPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeFontTitle {
            get {
                return ResourceManager.GetString("BarcodeFontTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeGeneralPageTitle {
            get {
                return ResourceManager.GetString("BarcodeGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string BarcodeGeneralTitle {
            get {
                return ResourceManager.GetString("BarcodeGeneralTitle", resourceCulture);
            }
        }
        
        internal static string CaptionLabel {
            get {
                return ResourceManager.GetString("CaptionLabel", resourceCulture);
            }
        }
        
        internal static string ChecksumLabel {
            get {
                return ResourceManager.GetString("ChecksumLabel", resourceCulture);
            }
        }
        
        internal static string ForeColorLable {
            get {
                return ResourceManager.GetString("ForeColorLable", resourceCulture);
            }
        }
        
        internal static string LocationLabel {
            get {
                return ResourceManager.GetString("LocationLabel", resourceCulture);
            }
        }
        
        internal static string RotationLabel {
            get {
                return ResourceManager.GetString("RotationLabel", resourceCulture);
            }
        }
        
        internal static string StyleLabel {
            get {
                return ResourceManager.GetString("StyleLabel", resourceCulture);
            }
        }
        
        internal static string TextAlignmentLabel {
            get {
                return ResourceManager.GetString("TextAlignmentLabel", resourceCulture);
            }
        }
        
        internal static string TextLabel {
            get {
                return ResourceManager.GetString("TextLabel", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Font_16 {
            get {
                object obj = ResourceManager.GetObject("Font_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
    }
}
