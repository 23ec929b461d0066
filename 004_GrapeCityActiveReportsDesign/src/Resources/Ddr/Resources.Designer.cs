namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.Ddr.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ActionDesigner_ActionType_Description {
            get {
                return ResourceManager.GetString("ActionDesigner_ActionType_Description", resourceCulture);
            }
        }
        
        internal static string ActionDesigner_ActionType_DisplayName {
            get {
                return ResourceManager.GetString("ActionDesigner_ActionType_DisplayName", resourceCulture);
            }
        }
        
        internal static string AutoSizeDesigner_Auto_Description {
            get {
                return ResourceManager.GetString("AutoSizeDesigner_Auto_Description", resourceCulture);
            }
        }
        
        internal static string AutoSizeDesigner_Auto_DisplayName {
            get {
                return ResourceManager.GetString("AutoSizeDesigner_Auto_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_AxisLine_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_AxisLine_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_AxisLine_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_AxisLine_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_DateMode_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_DateMode_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_DateMode_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_DateMode_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Height_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Height_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Height_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Height_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelAngle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelAngle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelAngle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelAngle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelLayout_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelLayout_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelLayout_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelLayout_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelRowCount_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelRowCount_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelRowCount_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelRowCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Labels_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Labels_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Labels_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Labels_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelStyle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelStyle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LabelStyle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_LabelStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LogBase_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_LogBase_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_LogBase_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_LogBase_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorGrid_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorGrid_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorGrid_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorGridStyle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorGridStyle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorGridStyle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorGridStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTicks_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTicks_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTicks_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTicks_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTickSize_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTickSize_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTickSize_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTickSize_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTickStyle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTickStyle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorTickStyle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorTickStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorUnit_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorUnit_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MajorUnit_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MajorUnit_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Max_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Max_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Max_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Max_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MaxHeight_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MaxHeight_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MaxHeight_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MaxHeight_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MaxWidth_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MaxWidth_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MaxWidth_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MaxWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Min_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Min_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Min_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Min_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorGrid_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorGrid_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorGrid_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorGridStyle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorGridStyle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorGridStyle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorGridStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTicks_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTicks_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTicks_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTicks_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTickSize_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTickSize_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTickSize_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTickSize_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTickStyle_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTickStyle_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorTickStyle_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorTickStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorUnit_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorUnit_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_MinorUnit_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_MinorUnit_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Origin_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Origin_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Origin_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Origin_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_OverlappingLabels_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_OverlappingLabels_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_OverlappingLabels_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_OverlappingLabels_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Plots_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Plots_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Plots_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Plots_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Position_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Position_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Position_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Position_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Reversed_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Reversed_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Reversed_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Reversed_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Scale_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Scale_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Scale_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Scale_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Type_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Type_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Type_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Type_DisplayName", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Width_Description {
            get {
                return ResourceManager.GetString("AxisDesigner_Width_Description", resourceCulture);
            }
        }
        
        internal static string AxisDesigner_Width_DisplayName {
            get {
                return ResourceManager.GetString("AxisDesigner_Width_DisplayName", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyAztecOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyAztecOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyAztecOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyAztecOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyBarHeight {
            get {
                return ResourceManager.GetString("BarcodePropertyBarHeight", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyBarHeightDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyBarHeightDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCaptionGrouping {
            get {
                return ResourceManager.GetString("BarcodePropertyCaptionGrouping", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCaptionGroupingDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyCaptionGroupingDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCaptionLocation {
            get {
                return ResourceManager.GetString("BarcodePropertyCaptionLocation", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCaptionLocationDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyCaptionLocationDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCheckSum {
            get {
                return ResourceManager.GetString("BarcodePropertyCheckSum", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCheckSumDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyCheckSumDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCode49Options {
            get {
                return ResourceManager.GetString("BarcodePropertyCode49Options", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyCode49OptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyCode49OptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyDataMatrixOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyDataMatrixOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyDataMatrixOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyDataMatrixOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyEan128Fnc1Options {
            get {
                return ResourceManager.GetString("BarcodePropertyEan128Fnc1Options", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyEan128Fnc1OptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyEan128Fnc1OptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyGS1CompositeOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyGS1CompositeOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyGS1CompositeOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyGS1CompositeOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyInvalidBarcodeText {
            get {
                return ResourceManager.GetString("BarcodePropertyInvalidBarcodeText", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyInvalidBarcodeTextDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyInvalidBarcodeTextDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMaxiCodeOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyMaxiCodeOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMaxiCodeOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyMaxiCodeOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMicroPDF417Options {
            get {
                return ResourceManager.GetString("BarcodePropertyMicroPDF417Options", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMicroPDF417OptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyMicroPDF417OptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMicroQRCodeOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyMicroQRCodeOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyMicroQRCodeOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyMicroQRCodeOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyNarrowBarWidth {
            get {
                return ResourceManager.GetString("BarcodePropertyNarrowBarWidth", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyNarrowBarWidthDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyNarrowBarWidthDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyNWRatio {
            get {
                return ResourceManager.GetString("BarcodePropertyNWRatio", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyNWRatioDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyNWRatioDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyPdf417Options {
            get {
                return ResourceManager.GetString("BarcodePropertyPdf417Options", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyPdf417OptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyPdf417OptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyQRCodeOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyQRCodeOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyQRCodeOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyQRCodeOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyQuietZone {
            get {
                return ResourceManager.GetString("BarcodePropertyQuietZone", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyQuietZoneDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyQuietZoneDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyRotation {
            get {
                return ResourceManager.GetString("BarcodePropertyRotation", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyRotationDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyRotationDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyRssExpandedStackedOptions {
            get {
                return ResourceManager.GetString("BarcodePropertyRssExpandedStackedOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyRssExpandedStackedOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyRssExpandedStackedOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertySupplementOptions {
            get {
                return ResourceManager.GetString("BarcodePropertySupplementOptions", resourceCulture);
            }
        }
        
        internal static string BarcodePropertySupplementOptionsDescription {
            get {
                return ResourceManager.GetString("BarcodePropertySupplementOptionsDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertySymbology {
            get {
                return ResourceManager.GetString("BarcodePropertySymbology", resourceCulture);
            }
        }
        
        internal static string BarcodePropertySymbologyDescription {
            get {
                return ResourceManager.GetString("BarcodePropertySymbologyDescription", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyValue {
            get {
                return ResourceManager.GetString("BarcodePropertyValue", resourceCulture);
            }
        }
        
        internal static string BarcodePropertyValueDescription {
            get {
                return ResourceManager.GetString("BarcodePropertyValueDescription", resourceCulture);
            }
        }
        
        internal static string BarDesigner_BottomWidth_Description {
            get {
                return ResourceManager.GetString("BarDesigner_BottomWidth_Description", resourceCulture);
            }
        }
        
        internal static string BarDesigner_BottomWidth_DisplayName {
            get {
                return ResourceManager.GetString("BarDesigner_BottomWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string BarDesigner_NeckHeight_Description {
            get {
                return ResourceManager.GetString("BarDesigner_NeckHeight_Description", resourceCulture);
            }
        }
        
        internal static string BarDesigner_NeckHeight_DisplayName {
            get {
                return ResourceManager.GetString("BarDesigner_NeckHeight_DisplayName", resourceCulture);
            }
        }
        
        internal static string BarDesigner_Overlap_Description {
            get {
                return ResourceManager.GetString("BarDesigner_Overlap_Description", resourceCulture);
            }
        }
        
        internal static string BarDesigner_Overlap_DisplayName {
            get {
                return ResourceManager.GetString("BarDesigner_Overlap_DisplayName", resourceCulture);
            }
        }
        
        internal static string BarDesigner_TopWidth_Description {
            get {
                return ResourceManager.GetString("BarDesigner_TopWidth_Description", resourceCulture);
            }
        }
        
        internal static string BarDesigner_TopWidth_DisplayName {
            get {
                return ResourceManager.GetString("BarDesigner_TopWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string BarDesigner_Width_Description {
            get {
                return ResourceManager.GetString("BarDesigner_Width_Description", resourceCulture);
            }
        }
        
        internal static string BarDesigner_Width_DisplayName {
            get {
                return ResourceManager.GetString("BarDesigner_Width_DisplayName", resourceCulture);
            }
        }
        
        internal static string BindingFieldDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("BindingFieldDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string BorderColorDesigner_Bottom_Description {
            get {
                return ResourceManager.GetString("BorderColorDesigner_Bottom_Description", resourceCulture);
            }
        }
        
        internal static string BorderColorDesigner_Default_Description {
            get {
                return ResourceManager.GetString("BorderColorDesigner_Default_Description", resourceCulture);
            }
        }
        
        internal static string BorderColorDesigner_Left_Description {
            get {
                return ResourceManager.GetString("BorderColorDesigner_Left_Description", resourceCulture);
            }
        }
        
        internal static string BorderColorDesigner_Right_Description {
            get {
                return ResourceManager.GetString("BorderColorDesigner_Right_Description", resourceCulture);
            }
        }
        
        internal static string BorderColorDesigner_Top_Description {
            get {
                return ResourceManager.GetString("BorderColorDesigner_Top_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDashed {
            get {
                return ResourceManager.GetString("BorderStyleDashed", resourceCulture);
            }
        }
        
        internal static string BorderStyleDesigner_Bottom_Description {
            get {
                return ResourceManager.GetString("BorderStyleDesigner_Bottom_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDesigner_Default_Description {
            get {
                return ResourceManager.GetString("BorderStyleDesigner_Default_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDesigner_Left_Description {
            get {
                return ResourceManager.GetString("BorderStyleDesigner_Left_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDesigner_Right_Description {
            get {
                return ResourceManager.GetString("BorderStyleDesigner_Right_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDesigner_Top_Description {
            get {
                return ResourceManager.GetString("BorderStyleDesigner_Top_Description", resourceCulture);
            }
        }
        
        internal static string BorderStyleDotted {
            get {
                return ResourceManager.GetString("BorderStyleDotted", resourceCulture);
            }
        }
        
        internal static string BorderStyleDouble {
            get {
                return ResourceManager.GetString("BorderStyleDouble", resourceCulture);
            }
        }
        
        internal static string BorderStyleGroove {
            get {
                return ResourceManager.GetString("BorderStyleGroove", resourceCulture);
            }
        }
        
        internal static string BorderStyleInset {
            get {
                return ResourceManager.GetString("BorderStyleInset", resourceCulture);
            }
        }
        
        internal static string BorderStyleNone {
            get {
                return ResourceManager.GetString("BorderStyleNone", resourceCulture);
            }
        }
        
        internal static string BorderStyleOutset {
            get {
                return ResourceManager.GetString("BorderStyleOutset", resourceCulture);
            }
        }
        
        internal static string BorderStyleRidge {
            get {
                return ResourceManager.GetString("BorderStyleRidge", resourceCulture);
            }
        }
        
        internal static string BorderStyleSolid {
            get {
                return ResourceManager.GetString("BorderStyleSolid", resourceCulture);
            }
        }
        
        internal static string BorderStyleWindowInset {
            get {
                return ResourceManager.GetString("BorderStyleWindowInset", resourceCulture);
            }
        }
        
        internal static string BorderWidthDesigner_Bottom_Description {
            get {
                return ResourceManager.GetString("BorderWidthDesigner_Bottom_Description", resourceCulture);
            }
        }
        
        internal static string BorderWidthDesigner_Default_Description {
            get {
                return ResourceManager.GetString("BorderWidthDesigner_Default_Description", resourceCulture);
            }
        }
        
        internal static string BorderWidthDesigner_Left_Description {
            get {
                return ResourceManager.GetString("BorderWidthDesigner_Left_Description", resourceCulture);
            }
        }
        
        internal static string BorderWidthDesigner_Right_Description {
            get {
                return ResourceManager.GetString("BorderWidthDesigner_Right_Description", resourceCulture);
            }
        }
        
        internal static string BorderWidthDesigner_Top_Description {
            get {
                return ResourceManager.GetString("BorderWidthDesigner_Top_Description", resourceCulture);
            }
        }
        
        internal static string CalculatedField {
            get {
                return ResourceManager.GetString("CalculatedField", resourceCulture);
            }
        }
        
        internal static string CategoriesGlyphLabel {
            get {
                return ResourceManager.GetString("CategoriesGlyphLabel", resourceCulture);
            }
        }
        
        internal static string CategoryExportedPdf {
            get {
                return ResourceManager.GetString("CategoryExportedPdf", resourceCulture);
            }
        }
        
        internal static string CategoryExpressionDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("CategoryExpressionDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Grouping_Description {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Grouping_Description", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Grouping_DisplayName {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Grouping_DisplayName", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Label_Description {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Label_Description", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Label_DisplayName {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Label_DisplayName", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Sorting_Description {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Sorting_Description", resourceCulture);
            }
        }
        
        internal static string CategoryGroupingDesigner_Sorting_DisplayName {
            get {
                return ResourceManager.GetString("CategoryGroupingDesigner_Sorting_DisplayName", resourceCulture);
            }
        }
        
        internal static string CategoryLabels {
            get {
                return ResourceManager.GetString("CategoryLabels", resourceCulture);
            }
        }
        
        internal static string CategoryLayout {
            get {
                return ResourceManager.GetString("CategoryLayout", resourceCulture);
            }
        }
        
        internal static string CategoryTitle {
            get {
                return ResourceManager.GetString("CategoryTitle", resourceCulture);
            }
        }
        
        internal static string ChartSelectorBar {
            get {
                return ResourceManager.GetString("ChartSelectorBar", resourceCulture);
            }
        }
        
        internal static string ChartSelectorColumn {
            get {
                return ResourceManager.GetString("ChartSelectorColumn", resourceCulture);
            }
        }
        
        internal static string ChartSelectorDotPlot {
            get {
                return ResourceManager.GetString("ChartSelectorDotPlot", resourceCulture);
            }
        }
        
        internal static string ChartSelectorLine {
            get {
                return ResourceManager.GetString("ChartSelectorLine", resourceCulture);
            }
        }
        
        internal static string ChartSelectorScatter {
            get {
                return ResourceManager.GetString("ChartSelectorScatter", resourceCulture);
            }
        }
        
        internal static string ChartSelectorTitle {
            get {
                return ResourceManager.GetString("ChartSelectorTitle", resourceCulture);
            }
        }
        
        internal static string CollectionEditorNotUniqueKey {
            get {
                return ResourceManager.GetString("CollectionEditorNotUniqueKey", resourceCulture);
            }
        }
        
        internal static string CollectionEditorTitle {
            get {
                return ResourceManager.GetString("CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string ColorExpressionDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("ColorExpressionDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string ColorLegendGlyphLabel {
            get {
                return ResourceManager.GetString("ColorLegendGlyphLabel", resourceCulture);
            }
        }
        
        internal static string ColorLegendName {
            get {
                return ResourceManager.GetString("ColorLegendName", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_CustomColors_Description {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_CustomColors_Description", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_CustomColors_DisplayName {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_CustomColors_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_DataValue_Description {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_DataValue_Description", resourceCulture);
            }
        }
    }
}
