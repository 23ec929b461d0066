namespace GrapeCity.ActiveReports {
    /// <summary>
    ///   The string table of the section report (Resources.resx beside this file, embedded as
    ///   GrapeCity.ActiveReports.Resources.resources), written from its callers: each member reads the
    ///   entry of its own name. The tree does not hold the original table; the .resx holds only what
    ///   a run needs as data, so other lookups read null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ReportScriptCompileErrorDetailedFormat {
            get {
                return ResourceManager.GetString("ReportScriptCompileErrorDetailedFormat", resourceCulture);
            }
        }
        
        internal static string DataSourcesException1 {
            get {
                return ResourceManager.GetString("DataSourcesException1", resourceCulture);
            }
        }
        
        internal static string DataSourcesException2 {
            get {
                return ResourceManager.GetString("DataSourcesException2", resourceCulture);
            }
        }
        
        internal static string DataSourcesException3 {
            get {
                return ResourceManager.GetString("DataSourcesException3", resourceCulture);
            }
        }
        
        internal static string DataSourcesException4 {
            get {
                return ResourceManager.GetString("DataSourcesException4", resourceCulture);
            }
        }
        
        internal static string ReportScriptCompileErrorFormat {
            get {
                return ResourceManager.GetString("ReportScriptCompileErrorFormat", resourceCulture);
            }
        }
        
        internal static string ScriptCompileErrorInAddedItemFormat {
            get {
                return ResourceManager.GetString("ScriptCompileErrorInAddedItemFormat", resourceCulture);
            }
        }
        
        internal static string ScriptCompileErrorInControlExpressionFormat {
            get {
                return ResourceManager.GetString("ScriptCompileErrorInControlExpressionFormat", resourceCulture);
            }
        }
        
        internal static string ShapeDisplayName {
            get {
                return ResourceManager.GetString("ShapeDisplayName", resourceCulture);
            }
        }
        
        internal static string CSSException1 {
            get {
                return ResourceManager.GetString("CSSException1", resourceCulture);
            }
        }
        
        internal static string CSSException2 {
            get {
                return ResourceManager.GetString("CSSException2", resourceCulture);
            }
        }
        
        internal static string CSSException3 {
            get {
                return ResourceManager.GetString("CSSException3", resourceCulture);
            }
        }
        
        internal static string CSSException5 {
            get {
                return ResourceManager.GetString("CSSException5", resourceCulture);
            }
        }
        
        internal static string CSSException6 {
            get {
                return ResourceManager.GetString("CSSException6", resourceCulture);
            }
        }
        
        internal static string CSSException7 {
            get {
                return ResourceManager.GetString("CSSException7", resourceCulture);
            }
        }
        
        internal static string CSSException8 {
            get {
                return ResourceManager.GetString("CSSException8", resourceCulture);
            }
        }
        
        internal static string CSSException9 {
            get {
                return ResourceManager.GetString("CSSException9", resourceCulture);
            }
        }
        
        internal static string CSSException10 {
            get {
                return ResourceManager.GetString("CSSException10", resourceCulture);
            }
        }
        
        internal static string CSSException11 {
            get {
                return ResourceManager.GetString("CSSException11", resourceCulture);
            }
        }
        
        internal static string CSSException12 {
            get {
                return ResourceManager.GetString("CSSException12", resourceCulture);
            }
        }
        
        internal static string CSSException14 {
            get {
                return ResourceManager.GetString("CSSException14", resourceCulture);
            }
        }
        
        internal static string CSSException15 {
            get {
                return ResourceManager.GetString("CSSException15", resourceCulture);
            }
        }
        
        internal static string pDeclaration_null_Exception {
            get {
                return ResourceManager.GetString("pDeclaration_null_Exception", resourceCulture);
            }
        }
        
        internal static string CSSException_InvalidFontUnits {
            get {
                return ResourceManager.GetString("CSSException_InvalidFontUnits", resourceCulture);
            }
        }
        
        internal static string StyleException1 {
            get {
                return ResourceManager.GetString("StyleException1", resourceCulture);
            }
        }
        
        internal static string StyleException2 {
            get {
                return ResourceManager.GetString("StyleException2", resourceCulture);
            }
        }
        
        internal static string StyleException3 {
            get {
                return ResourceManager.GetString("StyleException3", resourceCulture);
            }
        }
        
        internal static string StyleException4 {
            get {
                return ResourceManager.GetString("StyleException4", resourceCulture);
            }
        }
        
        internal static string StyleException5 {
            get {
                return ResourceManager.GetString("StyleException5", resourceCulture);
            }
        }
        
        internal static string StyleException6 {
            get {
                return ResourceManager.GetString("StyleException6", resourceCulture);
            }
        }
        
        internal static string StyleException7 {
            get {
                return ResourceManager.GetString("StyleException7", resourceCulture);
            }
        }
        
        internal static string ARException1 {
            get {
                return ResourceManager.GetString("ARException1", resourceCulture);
            }
        }
        
        internal static string ARException2 {
            get {
                return ResourceManager.GetString("ARException2", resourceCulture);
            }
        }
        
        internal static string ARException3 {
            get {
                return ResourceManager.GetString("ARException3", resourceCulture);
            }
        }
        
        internal static string ARException4 {
            get {
                return ResourceManager.GetString("ARException4", resourceCulture);
            }
        }
        
        internal static string ARException5 {
            get {
                return ResourceManager.GetString("ARException5", resourceCulture);
            }
        }
        
        internal static string ARException7 {
            get {
                return ResourceManager.GetString("ARException7", resourceCulture);
            }
        }
        
        internal static string ARException8 {
            get {
                return ResourceManager.GetString("ARException8", resourceCulture);
            }
        }
        
        internal static string ARException9 {
            get {
                return ResourceManager.GetString("ARException9", resourceCulture);
            }
        }
        
        internal static string AggergatorException1 {
            get {
                return ResourceManager.GetString("AggergatorException1", resourceCulture);
            }
        }
        
        internal static string BarCodeErrorInvalidData {
            get {
                return ResourceManager.GetString("BarCodeErrorInvalidData", resourceCulture);
            }
        }
        
        internal static string BarHeightOutOfRange {
            get {
                return ResourceManager.GetString("BarHeightOutOfRange", resourceCulture);
            }
        }
        
        internal static string BarWidthOutOfRange {
            get {
                return ResourceManager.GetString("BarWidthOutOfRange", resourceCulture);
            }
        }
        
        internal static string ControlBoundsException {
            get {
                return ResourceManager.GetString("ControlBoundsException", resourceCulture);
            }
        }
        
        internal static string ControlException1 {
            get {
                return ResourceManager.GetString("ControlException1", resourceCulture);
            }
        }
        
        internal static string ControlMustHaveAName {
            get {
                return ResourceManager.GetString("ControlMustHaveAName", resourceCulture);
            }
        }
        
        internal static string ControlsException1 {
            get {
                return ResourceManager.GetString("ControlsException1", resourceCulture);
            }
        }
        
        internal static string ControlsException2 {
            get {
                return ResourceManager.GetString("ControlsException2", resourceCulture);
            }
        }
        
        internal static string ControlsException3 {
            get {
                return ResourceManager.GetString("ControlsException3", resourceCulture);
            }
        }
        
        internal static string ControlsException4 {
            get {
                return ResourceManager.GetString("ControlsException4", resourceCulture);
            }
        }
        
        internal static string ControlsException5 {
            get {
                return ResourceManager.GetString("ControlsException5", resourceCulture);
            }
        }
        
        internal static string CrossSectionControlRadiusException {
            get {
                return ResourceManager.GetString("CrossSectionControlRadiusException", resourceCulture);
            }
        }
        
        internal static string CrossSectionControlsInsertException {
            get {
                return ResourceManager.GetString("CrossSectionControlsInsertException", resourceCulture);
            }
        }
        
        internal static string DataFieldExecutionError {
            get {
                return ResourceManager.GetString("DataFieldExecutionError", resourceCulture);
            }
        }
        
        internal static string DataLayerException1 {
            get {
                return ResourceManager.GetString("DataLayerException1", resourceCulture);
            }
        }
        
        internal static string DefaultCredentialsPrompt {
            get {
                return ResourceManager.GetString("DefaultCredentialsPrompt", resourceCulture);
            }
        }
        
        internal static string DefaultGroupFooterName {
            get {
                return ResourceManager.GetString("DefaultGroupFooterName", resourceCulture);
            }
        }
        
        internal static string DefaultGroupHeaderFooterHeight {
            get {
                return ResourceManager.GetString("DefaultGroupHeaderFooterHeight", resourceCulture);
            }
        }
        
        internal static string DefaultGroupHeaderName {
            get {
                return ResourceManager.GetString("DefaultGroupHeaderName", resourceCulture);
            }
        }
        
        internal static string DefaultPageFooterName {
            get {
                return ResourceManager.GetString("DefaultPageFooterName", resourceCulture);
            }
        }
        
        internal static string DefaultPageHeaderFooterHeight {
            get {
                return ResourceManager.GetString("DefaultPageHeaderFooterHeight", resourceCulture);
            }
        }
        
        internal static string DefaultPageHeaderName {
            get {
                return ResourceManager.GetString("DefaultPageHeaderName", resourceCulture);
            }
        }
        
        internal static string DefaultReportFooterName {
            get {
                return ResourceManager.GetString("DefaultReportFooterName", resourceCulture);
            }
        }
        
        internal static string DefaultReportHeaderFooterHeight {
            get {
                return ResourceManager.GetString("DefaultReportHeaderFooterHeight", resourceCulture);
            }
        }
        
        internal static string DefaultReportHeaderName {
            get {
                return ResourceManager.GetString("DefaultReportHeaderName", resourceCulture);
            }
        }
        
        internal static string DefaultSectionHeight {
            get {
                return ResourceManager.GetString("DefaultSectionHeight", resourceCulture);
            }
        }
        
        internal static string DefaultSectionReportDocumentName {
            get {
                return ResourceManager.GetString("DefaultSectionReportDocumentName", resourceCulture);
            }
        }
        
        internal static string DefaultSectionReportPrintWidth {
            get {
                return ResourceManager.GetString("DefaultSectionReportPrintWidth", resourceCulture);
            }
        }
        
        internal static string DefaultSectionReportScriptLanguage {
            get {
                return ResourceManager.GetString("DefaultSectionReportScriptLanguage", resourceCulture);
            }
        }
        
        internal static string Desc_ActiveReport_LoadStyleError {
            get {
                return ResourceManager.GetString("Desc_ActiveReport_LoadStyleError", resourceCulture);
            }
        }
        
        internal static string Desc_ActiveReport_StreamIsNull {
            get {
                return ResourceManager.GetString("Desc_ActiveReport_StreamIsNull", resourceCulture);
            }
        }
        
        internal static string Desc_ActiveReport_WriteIsNull {
            get {
                return ResourceManager.GetString("Desc_ActiveReport_WriteIsNull", resourceCulture);
            }
        }
        
        internal static string Desc_Section_CurrentLocation_ErrorMessage {
            get {
                return ResourceManager.GetString("Desc_Section_CurrentLocation_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string DuplicateComponentNameException {
            get {
                return ResourceManager.GetString("DuplicateComponentNameException", resourceCulture);
            }
        }
        
        internal static string ERROR_INVALID_CULTURE {
            get {
                return ResourceManager.GetString("ERROR_INVALID_CULTURE", resourceCulture);
            }
        }
        
        internal static string ErrBarcodeFit {
            get {
                return ResourceManager.GetString("ErrBarcodeFit", resourceCulture);
            }
        }
        
        internal static string Exception_InputField_Invalid_Font {
            get {
                return ResourceManager.GetString("Exception_InputField_Invalid_Font", resourceCulture);
            }
        }
        
        internal static string LineLocationException {
            get {
                return ResourceManager.GetString("LineLocationException", resourceCulture);
            }
        }
        
        internal static string LineWeightException {
            get {
                return ResourceManager.GetString("LineWeightException", resourceCulture);
            }
        }
        
        internal static string MasterReportException {
            get {
                return ResourceManager.GetString("MasterReportException", resourceCulture);
            }
        }
        
        internal static string MinCondenseRate_ValidationError {
            get {
                return ResourceManager.GetString("MinCondenseRate_ValidationError", resourceCulture);
            }
        }
        
        internal static string NWRatioOutOfRange {
            get {
                return ResourceManager.GetString("NWRatioOutOfRange", resourceCulture);
            }
        }
        
        internal static string OleObjectException1 {
            get {
                return ResourceManager.GetString("OleObjectException1", resourceCulture);
            }
        }
        
        internal static string OleObjectException2 {
            get {
                return ResourceManager.GetString("OleObjectException2", resourceCulture);
            }
        }
        
        internal static string PageSettingsException1 {
            get {
                return ResourceManager.GetString("PageSettingsException1", resourceCulture);
            }
        }
        
        internal static string PageSettingsException2 {
            get {
                return ResourceManager.GetString("PageSettingsException2", resourceCulture);
            }
        }
        
        internal static string PageSettingsException3 {
            get {
                return ResourceManager.GetString("PageSettingsException3", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultBottomMargin {
            get {
                return ResourceManager.GetString("PageSettings_DefaultBottomMargin", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultGutter {
            get {
                return ResourceManager.GetString("PageSettings_DefaultGutter", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultLeftMargin {
            get {
                return ResourceManager.GetString("PageSettings_DefaultLeftMargin", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultMirrorMargins {
            get {
                return ResourceManager.GetString("PageSettings_DefaultMirrorMargins", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultRightMargin {
            get {
                return ResourceManager.GetString("PageSettings_DefaultRightMargin", resourceCulture);
            }
        }
        
        internal static string PageSettings_DefaultTopMargin {
            get {
                return ResourceManager.GetString("PageSettings_DefaultTopMargin", resourceCulture);
            }
        }
        
        internal static string ProcessReportException1 {
            get {
                return ResourceManager.GetString("ProcessReportException1", resourceCulture);
            }
        }
        
        internal static string ProcessReportException2 {
            get {
                return ResourceManager.GetString("ProcessReportException2", resourceCulture);
            }
        }
        
        internal static string QueryCreateParameterCannotRemove {
            get {
                return ResourceManager.GetString("QueryCreateParameterCannotRemove", resourceCulture);
            }
        }
        
        internal static string QuietZoneBottomOutOfRange {
            get {
                return ResourceManager.GetString("QuietZoneBottomOutOfRange", resourceCulture);
            }
        }
        
        internal static string QuietZoneLeftOutOfRange {
            get {
                return ResourceManager.GetString("QuietZoneLeftOutOfRange", resourceCulture);
            }
        }
        
        internal static string QuietZoneRightOutOfRange {
            get {
                return ResourceManager.GetString("QuietZoneRightOutOfRange", resourceCulture);
            }
        }
        
        internal static string QuietZoneTopOutOfRange {
            get {
                return ResourceManager.GetString("QuietZoneTopOutOfRange", resourceCulture);
            }
        }
        
        internal static string RepeatToFill_EnabledPageBreak {
            get {
                return ResourceManager.GetString("RepeatToFill_EnabledPageBreak", resourceCulture);
            }
        }
        
        internal static string RepeatToFill_NewColumn {
            get {
                return ResourceManager.GetString("RepeatToFill_NewColumn", resourceCulture);
            }
        }
        
        internal static string RepeatToFill_Newpage {
            get {
                return ResourceManager.GetString("RepeatToFill_Newpage", resourceCulture);
            }
        }
        
        internal static string RepeatToFill_SubReport {
            get {
                return ResourceManager.GetString("RepeatToFill_SubReport", resourceCulture);
            }
        }
        
        internal static string RoundingRadiusException {
            get {
                return ResourceManager.GetString("RoundingRadiusException", resourceCulture);
            }
        }
        
        internal static string RptFieldsException2 {
            get {
                return ResourceManager.GetString("RptFieldsException2", resourceCulture);
            }
        }
        
        internal static string RptFieldsException3 {
            get {
                return ResourceManager.GetString("RptFieldsException3", resourceCulture);
            }
        }
        
        internal static string SectionException2 {
            get {
                return ResourceManager.GetString("SectionException2", resourceCulture);
            }
        }
        
        internal static string SectionException3 {
            get {
                return ResourceManager.GetString("SectionException3", resourceCulture);
            }
        }
        
        internal static string SectionException4 {
            get {
                return ResourceManager.GetString("SectionException4", resourceCulture);
            }
        }
        
        internal static string SectionException5 {
            get {
                return ResourceManager.GetString("SectionException5", resourceCulture);
            }
        }
        
        internal static string SectionException6 {
            get {
                return ResourceManager.GetString("SectionException6", resourceCulture);
            }
        }
        
        internal static string SectionException8 {
            get {
                return ResourceManager.GetString("SectionException8", resourceCulture);
            }
        }
        
        internal static string SectionException9 {
            get {
                return ResourceManager.GetString("SectionException9", resourceCulture);
            }
        }
        
        internal static string SectionHeightException {
            get {
                return ResourceManager.GetString("SectionHeightException", resourceCulture);
            }
        }
        
        internal static string SectionReportNameIsNotValidFormat {
            get {
                return ResourceManager.GetString("SectionReportNameIsNotValidFormat", resourceCulture);
            }
        }
        
        internal static string Invalid_Resolution_Value_Exception {
            get {
                return ResourceManager.GetString("Invalid_Resolution_Value_Exception", resourceCulture);
            }
        }
        
        internal static string ArgumentCannotBeEmpty {
            get {
                return ResourceManager.GetString("ArgumentCannotBeEmpty", resourceCulture);
            }
        }
        
        internal static string BadRelativePath {
            get {
                return ResourceManager.GetString("BadRelativePath", resourceCulture);
            }
        }
        
        internal static string BigTiffExceptionMessage {
            get {
                return ResourceManager.GetString("BigTiffExceptionMessage", resourceCulture);
            }
        }
        
        internal static string Create_Bitmap_Exception {
            get {
                return ResourceManager.GetString("Create_Bitmap_Exception", resourceCulture);
            }
        }
        
        internal static string ExceptionNotSupportedReportsWithMaster {
            get {
                return ResourceManager.GetString("ExceptionNotSupportedReportsWithMaster", resourceCulture);
            }
        }
        
        internal static string ExceptionNotSupportedDashboardsCombination {
            get {
                return ResourceManager.GetString("ExceptionNotSupportedDashboardsCombination", resourceCulture);
            }
        }
    }

}
