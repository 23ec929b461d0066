namespace GrapeCity.ActiveReports.Design.Resources {
    using System;
    
    
    internal partial class CommonResources {

        /// <summary>
        ///   Looks up a localized string similar to Data Source (the section designer's data source command).
        /// </summary>
        internal static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unbound (a section report with no data source).
        /// </summary>
        internal static string UnboundDataSource {
            get {
                return ResourceManager.GetString("UnboundDataSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the designer's message box caption.
        /// </summary>
        internal static string DesignerCaption {
            get {
                return ResourceManager.GetString("DesignerCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the designer's font (read with FontConverter).
        /// </summary>
        internal static string ReportDesignerFont {
            get {
                return ResourceManager.GetString("ReportDesignerFont", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ReportSmartPanelResourcesIconSmall {
            get {
                object obj = ResourceManager.GetObject("ReportSmartPanelResourcesIconSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report title.
        /// </summary>
        internal static string ReportTitle {
            get {
                return ResourceManager.GetString("ReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request timed out.
        /// </summary>
        internal static string RequestTimedOut {
            get {
                return ResourceManager.GetString("RequestTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value of &apos;{0}&apos; cannot be less than 0..
        /// </summary>
        internal static string RequireNonNegativeValue {
            get {
                return ResourceManager.GetString("RequireNonNegativeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource &apos;{0}&apos; has not been found..
        /// </summary>
        internal static string ResourceNotFound {
            get {
                return ResourceManager.GetString("ResourceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieving JSON Schema....
        /// </summary>
        internal static string Retrieving_JSON_Schema {
            get {
                return ResourceManager.GetString("Retrieving_JSON_Schema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value of &apos;{0}&apos; is outside the valid range for the property..
        /// </summary>
        internal static string RoundingRadiusOutOfRange {
            get {
                return ResourceManager.GetString("RoundingRadiusOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;RowSlotExpandedStackedWidth&apos; value must be from {0} to {1}. The specified value {2} is out of bounds, the value would be resolved to default ({3})..
        /// </summary>
        internal static string RssExpandedStackedOutOfRange {
            get {
                return ResourceManager.GetString("RssExpandedStackedOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rtf (*.rtf)|*.rtf;*.doc;*.txt;*.xml|All Files (*.*)|*.*.
        /// </summary>
        internal static string rtfLoadFile {
            get {
                return ResourceManager.GetString("rtfLoadFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Sample reports directory path is null or report not found in directory.
        /// </summary>
        internal static string SampleReportNotSet {
            get {
                return ResourceManager.GetString("SampleReportNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SampleReports.
        /// </summary>
        internal static string SampleReportsFolderName {
            get {
                return ResourceManager.GetString("SampleReportsFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file is marked read-only on this computer; therefore, you must select another location from which to save. Click &quot;OK&quot; to save this file to another location, or click &quot;Cancel&quot; to discard your changes..
        /// </summary>
        internal static string SaveInNewLocation_NoDiscardsChanges {
            get {
                return ResourceManager.GetString("SaveInNewLocation_NoDiscardsChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SaveLayout.
        /// </summary>
        internal static string SAVELAYOUTNODETAIL {
            get {
                return ResourceManager.GetString("SAVELAYOUTNODETAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save of Read-Only File.
        /// </summary>
        internal static string SaveOfReadOnlyFileCaption {
            get {
                return ResourceManager.GetString("SaveOfReadOnlyFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file has been set to read-only. Click &quot;OK&quot; to open a &quot;Save File&quot; dialog so you can specify a different file name..
        /// </summary>
        internal static string SaveOfReadOnlyFileText {
            get {
                return ResourceManager.GetString("SaveOfReadOnlyFileText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Report (Rdlx-page)|*.rdlx;*.rdlx-master;*.rdlx-master-template|All Files (*.*)|*.*.
        /// </summary>
        internal static string SavePageReportFilter {
            get {
                return ResourceManager.GetString("SavePageReportFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dashboard report (*.rdlx-dashboard)|*.rdlx-dashboard|All Files (*.*)|*.*.
        /// </summary>
        internal static string SaveRdlDashboardReportFilter {
            get {
                return ResourceManager.GetString("SaveRdlDashboardReportFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MultiSection report (*.rdlx)|*.rdlx|All Files (*.*)|*.*.
        /// </summary>
        internal static string SaveRdlMultiSectionReportFilter {
            get {
                return ResourceManager.GetString("SaveRdlMultiSectionReportFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paginated Report (*.rdlx)|*.rdlx|Dashboard Report (*.rdlx-dashboard)|*.rdlx-dashboard|Master Report (*.rdlx-master)|*.rdlx-master|All Files (*.*)|*.*.
        /// </summary>
        internal static string SaveRdlReportFilter {
            get {
                return ResourceManager.GetString("SaveRdlReportFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Master report (*.rdlx-master)|*.rdlx-master|All Files (*.*)|*.*.
        /// </summary>
        internal static string SaveRdlReportMasterFilter {
            get {
                return ResourceManager.GetString("SaveRdlReportMasterFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RPX (*.rpx)|*.rpx.
        /// </summary>
        internal static string SaveRpxFilter {
            get {
                return ResourceManager.GetString("SaveRpxFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scatter.
        /// </summary>
        internal static string Scatter {
            get {
                return ResourceManager.GetString("Scatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while executing script. Check the script in the editor..
        /// </summary>
        internal static string ScriptEditor_ExceptionMessage {
            get {
                return ResourceManager.GetString("ScriptEditor_ExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scripts.
        /// </summary>
        internal static string ScriptTabPage {
            get {
                return ResourceManager.GetString("ScriptTabPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Image Files|*.gif;*.jpg;*.jpeg;*.jfif;*.jpe;*.bmp;*.png;*.tif;*.tiff;*.ico|Bitmaps (*.bmp)|*.bmp|GIF (*.gif)|*.gif|PNG (*.png)|*.png|JPEG (*.jpg, *.jpeg, *.jpe, *.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|TIFF (*.tif, *.tiff)|*.tif;*.tiff|Icon Files (*.ico)|*.ico|All Files (*.*)|*.*.
        /// </summary>
        internal static string SectionImageFilesFilter {
            get {
                return ResourceManager.GetString("SectionImageFilesFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file is larger than maximum size: {0}.
        /// </summary>
        internal static string ImageTooLargeMessage {
            get {
                return ResourceManager.GetString("ImageTooLargeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string ImageTooLargeCaption {
            get {
                return ResourceManager.GetString("ImageTooLargeCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selection Mode.
        /// </summary>
        internal static string SelectionMouseMode {
            get {
                return ResourceManager.GetString("SelectionMouseMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This functionality is not supported for reports created with the ActiveReports Server Report Project..
        /// </summary>
        internal static string ServerReportNotSupported {
            get {
                return ResourceManager.GetString("ServerReportNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are unable to attach a master report to your report, since they share a dataset with the same name.\r\nWould you like to rename your datasets so you can attach your master report?.
        /// </summary>
        internal static string SetMasterReprot_RenameDataSourcesQuestion {
            get {
                return ResourceManager.GetString("SetMasterReprot_RenameDataSourcesQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShareDataSource.
        /// </summary>
        internal static string ShareDataSource {
            get {
                return ResourceManager.GetString("ShareDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please open shared data source xml file.
        /// </summary>
        internal static string SharedDataSourceFileDialogTitle {
            get {
                return ResourceManager.GetString("SharedDataSourceFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos; (Slicers)&apos;.
        /// </summary>
        internal static string Slicers {
            get {
                return ResourceManager.GetString("Slicers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;&lt;{0}&gt;&gt;.
        /// </summary>
        internal static string SmartPanelLabelTemplate {
            get {
                return ResourceManager.GetString("SmartPanelLabelTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smooth.
        /// </summary>
        internal static string SmoothLine {
            get {
                return ResourceManager.GetString("SmoothLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ascending.
        /// </summary>
        internal static string SortingEditor_InitializeComponents_Ascending {
            get {
                return ResourceManager.GetString("SortingEditor_InitializeComponents_Ascending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Descending.
        /// </summary>
        internal static string SortingEditor_InitializeComponents_Descending {
            get {
                return ResourceManager.GetString("SortingEditor_InitializeComponents_Descending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Space Controls.
        /// </summary>
        internal static string SpaceCOntrols {
            get {
                return ResourceManager.GetString("SpaceCOntrols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SpinDown {
            get {
                object obj = ResourceManager.GetObject("SpinDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SpinUp {
            get {
                object obj = ResourceManager.GetObject("SpinUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spiral.
        /// </summary>
        internal static string Spiral {
            get {
                return ResourceManager.GetString("Spiral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets name of the application name as recorded in CONTEXT_INFO.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesApplicationNameDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesApplicationNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The connection&apos;s current language setting.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesCurrentLanguageDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesCurrentLanguageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The network address of the connection.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesNetworkAddressDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesNetworkAddressDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the name of the network library used to establish a connection to SQL server.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesNetworkLibraryDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesNetworkLibraryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The size in bytes of network packets used to communicate with an instance.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesPacketSizeDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesPacketSizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whether the connection will be a trusted connection..
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesTrustedConnectionDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesTrustedConnectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the name of the workstation connecting to SQL server.
        /// </summary>
        internal static string SqlConnectionAdvancedPropertiesWorkstationIDDescription {
            get {
                return ResourceManager.GetString("SqlConnectionAdvancedPropertiesWorkstationIDDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SQL database.
        /// </summary>
        internal static string SqlDBDataSource {
            get {
                return ResourceManager.GetString("SqlDBDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stacked.
        /// </summary>
        internal static string Stacked {
            get {
                return ResourceManager.GetString("Stacked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Static&gt;.
        /// </summary>
        internal static string StaticMemberLabel {
            get {
                return ResourceManager.GetString("StaticMemberLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Styles.
        /// </summary>
        internal static string Styles {
            get {
                return ResourceManager.GetString("Styles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap StyleSettings {
            get {
                object obj = ResourceManager.GetObject("StyleSettings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Styles.
        /// </summary>
        internal static string StylesFolderName {
            get {
                return ResourceManager.GetString("StylesFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSS Editor.
        /// </summary>
        internal static string StylesheetEditorTitle {
            get {
                return ResourceManager.GetString("StylesheetEditorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tableDetails {
            get {
                object obj = ResourceManager.GetObject("tableDetails", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tableFooter {
            get {
                object obj = ResourceManager.GetObject("tableFooter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tableHeader {
            get {
                object obj = ResourceManager.GetObject("tableHeader", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queries.
        /// </summary>
        internal static string TableOperationCaption {
            get {
                return ResourceManager.GetString("TableOperationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query is wrong..
        /// </summary>
        internal static string TableOperationRollbackMessage {
            get {
                return ResourceManager.GetString("TableOperationRollbackMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep with group.
        /// </summary>
        internal static string TablixMemberKeepWithGroup {
            get {
                return ResourceManager.GetString("TablixMemberKeepWithGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keeps this header or footer with its report section..
        /// </summary>
        internal static string TablixMemberKeepWithGroupDescription {
            get {
                return ResourceManager.GetString("TablixMemberKeepWithGroupDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When this is True, this detail section has page break enabled..
        /// </summary>
        internal static string TablixMemberRepeatOnNewPageDescription {
            get {
                return ResourceManager.GetString("TablixMemberRepeatOnNewPageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dataregions.
        /// </summary>
        internal static string TablixOperationCaption {
            get {
                return ResourceManager.GetString("TablixOperationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dataregion is wrong..
        /// </summary>
        internal static string TablixOperationRollbackMessage {
            get {
                return ResourceManager.GetString("TablixOperationRollbackMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find value in string.
        /// </summary>
        internal static string TextBoxValueErrorCaption {
            get {
                return ResourceManager.GetString("TextBoxValueErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies value in pattern &apos;{0}&apos;.
        /// </summary>
        internal static string TextBoxValueErrorMessageFormat {
            get {
                return ResourceManager.GetString("TextBoxValueErrorMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Theme_Colors {
            get {
                object obj = ResourceManager.GetObject("Theme_Colors", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ActiveReports Theme Editor.
        /// </summary>
        internal static string ThemeEditorFormText {
            get {
                return ResourceManager.GetString("ThemeEditorFormText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon ThemeImage {
            get {
                object obj = ResourceManager.GetObject("ThemeImage", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Themes.
        /// </summary>
        internal static string Themes {
            get {
                return ResourceManager.GetString("Themes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] Themes1 {
            get {
                object obj = ResourceManager.GetObject("Themes1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Themes.
        /// </summary>
        internal static string ThemesFolderName {
            get {
                return ResourceManager.GetString("ThemesFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit with Excel Designer.
        /// </summary>
        internal static string TipEditWithExcelDesigner {
            get {
                return ResourceManager.GetString("TipEditWithExcelDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit with Json Designer.
        /// </summary>
        internal static string TipEditWithJsonDesigner {
            get {
                return ResourceManager.GetString("TipEditWithJsonDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit with Query Designer.
        /// </summary>
        internal static string TipEditWithQueryDesigner {
            get {
                return ResourceManager.GetString("TipEditWithQueryDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit with Xml Designer.
        /// </summary>
        internal static string TipEditWithXmlDesigner {
            get {
                return ResourceManager.GetString("TipEditWithXmlDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no usable controls in this group. Drag an item onto the Toolbox.
        /// </summary>
        internal static string ToolBoxEmptyText {
            get {
                return ResourceManager.GetString("ToolBoxEmptyText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle grid lines on or off.
        /// </summary>
        internal static string ToolTipDimensionLines {
            get {
                return ResourceManager.GetString("ToolTipDimensionLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression Editor.
        /// </summary>
        internal static string ToolTipExressionEditor {
            get {
                return ResourceManager.GetString("ToolTipExressionEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dots.
        /// </summary>
        internal static string ToolTipGridDotsMode {
            get {
                return ResourceManager.GetString("ToolTipGridDotsMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lines.
        /// </summary>
        internal static string ToolTipGridLinesMode {
            get {
                return ResourceManager.GetString("ToolTipGridLinesMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide grid.
        /// </summary>
        internal static string ToolTipHideGridMode {
            get {
                return ResourceManager.GetString("ToolTipHideGridMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to an area.
        /// </summary>
        internal static string ToolTipMarqueeZoomMode {
            get {
                return ResourceManager.GetString("ToolTipMarqueeZoomMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Stylesheet.
        /// </summary>
        internal static string TooltipOpenStyleSheet {
            get {
                return ResourceManager.GetString("TooltipOpenStyleSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pan Mode.
        /// </summary>
        internal static string ToolTipPanMode {
            get {
                return ResourceManager.GetString("ToolTipPanMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Stylesheet.
        /// </summary>
        internal static string TooltipSaveStyleSheet {
            get {
                return ResourceManager.GetString("TooltipSaveStyleSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selection Mode.
        /// </summary>
        internal static string ToolTipSelectionMode {
            get {
                return ResourceManager.GetString("ToolTipSelectionMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize to grid size regardless of grid visibility.
        /// </summary>
        internal static string ToolTipSnapToGrid {
            get {
                return ResourceManager.GetString("ToolTipSnapToGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize to gridlines regardless of gridline visibility.
        /// </summary>
        internal static string ToolTipSnapToLines {
            get {
                return ResourceManager.GetString("ToolTipSnapToLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validate Designer.
        /// </summary>
        internal static string ToolTipValidateDataSet {
            get {
                return ResourceManager.GetString("ToolTipValidateDataSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alignment.
        /// </summary>
        internal static string Transaction_AlignmentChange {
            get {
                return ResourceManager.GetString("Transaction_AlignmentChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BackColor.
        /// </summary>
        internal static string Transaction_BackColorChange {
            get {
                return ResourceManager.GetString("Transaction_BackColorChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Class name.
        /// </summary>
        internal static string Transaction_ClassNameChange {
            get {
                return ResourceManager.GetString("Transaction_ClassNameChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FontName.
        /// </summary>
        internal static string Transaction_FontNameChange {
            get {
                return ResourceManager.GetString("Transaction_FontNameChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FontSize.
        /// </summary>
        internal static string Transaction_FontSizeChange {
            get {
                return ResourceManager.GetString("Transaction_FontSizeChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FontStyle.
        /// </summary>
        internal static string Transaction_FontStyleChange {
            get {
                return ResourceManager.GetString("Transaction_FontStyleChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ForeColor.
        /// </summary>
        internal static string Transaction_ForeColorChange {
            get {
                return ResourceManager.GetString("Transaction_ForeColorChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change the height in pixels of the Tray.
        /// </summary>
        internal static string TrayHeightDesc {
            get {
                return ResourceManager.GetString("TrayHeightDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whether to use large tray icons or not.
        /// </summary>
        internal static string TrayLargeIconDesc {
            get {
                return ResourceManager.GetString("TrayLargeIconDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control Labels Font.
        /// </summary>
        internal static string TypeSelectorLabelsFont {
            get {
                return ResourceManager.GetString("TypeSelectorLabelsFont", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to open master report.
        /// </summary>
        internal static string UnableOpenMasterReport {
            get {
                return ResourceManager.GetString("UnableOpenMasterReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load master report {0}..
        /// </summary>
        internal static string UnableToLoadMasterReportException {
            get {
                return ResourceManager.GetString("UnableToLoadMasterReportException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        internal static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply Report Settings.
        /// </summary>
        internal static string UndoApplyReportSettings {
            get {
                return ResourceManager.GetString("UndoApplyReportSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageHeaderFooter.
        /// </summary>
        internal static string UNDOINSERTPAGEHEADERFOOTER {
            get {
                return ResourceManager.GetString("UNDOINSERTPAGEHEADERFOOTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RegroupHeaderFooter.
        /// </summary>
        internal static string UNDOINSERTREGROUPHEADERFOOTER {
            get {
                return ResourceManager.GetString("UNDOINSERTREGROUPHEADERFOOTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReportHeaderFooter.
        /// </summary>
        internal static string UNDOINSERTREPORTHEADERFOOTER {
            get {
                return ResourceManager.GetString("UNDOINSERTREPORTHEADERFOOTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected end of JSONPath..
        /// </summary>
        internal static string UnexpectedEndOfJsonPath {
            get {
                return ResourceManager.GetString("UnexpectedEndOfJsonPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected end of node.
        /// </summary>
        internal static string UnexpectedEndOfNode {
            get {
                return ResourceManager.GetString("UnexpectedEndOfNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected symbol in connection string..
        /// </summary>
        internal static string UnexpectedSymbolInConnectionString {
            get {
                return ResourceManager.GetString("UnexpectedSymbolInConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected symbol in JSONPath..
        /// </summary>
        internal static string UnexpectedSymbolInJsonPath {
            get {
                return ResourceManager.GetString("UnexpectedSymbolInJsonPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cm.
        /// </summary>
        internal static string UnitCm {
            get {
                return ResourceManager.GetString("UnitCm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Argument &apos;{0}&apos; has wrong {1} value..
        /// </summary>
        internal static string UnitConverterArgumentError {
            get {
                return ResourceManager.GetString("UnitConverterArgumentError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In.
        /// </summary>
        internal static string UnitIn {
            get {
                return ResourceManager.GetString("UnitIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Dataset Error.
        /// </summary>
        internal static string UpdateDataSetErrorTitle {
            get {
                return ResourceManager.GetString("UpdateDataSetErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap validate {
            get {
                object obj = ResourceManager.GetObject("validate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validation Query Error.
        /// </summary>
        internal static string ValidateQueryErrorTitle {
            get {
                return ResourceManager.GetString("ValidateQueryErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;blank&gt;.
        /// </summary>
        internal static string ValueBlank {
            get {
                return ResourceManager.GetString("ValueBlank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value cannot be null or empty.
        /// </summary>
        internal static string ValueCannotBeEmpty {
            get {
                return ResourceManager.GetString("ValueCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value Expression.
        /// </summary>
        internal static string ValueExpression {
            get {
                return ResourceManager.GetString("ValueExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ViewportView.
        /// </summary>
        internal static string ViewportViewBindingField {
            get {
                return ResourceManager.GetString("ViewportViewBindingField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}ViewportView.
        /// </summary>
        internal static string ViewportViewBindingFieldTemplate {
            get {
                return ResourceManager.GetString("ViewportViewBindingFieldTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap wait {
            get {
                object obj = ResourceManager.GetObject("wait", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap WaitNotification {
            get {
                object obj = ResourceManager.GetObject("WaitNotification", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action required to configure the final or deploy connection..
        /// </summary>
        internal static string WarningCaption {
            get {
                return ResourceManager.GetString("WarningCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report is not opened..
        /// </summary>
        internal static string WarningReportIsNotOpen {
            get {
                return ResourceManager.GetString("WarningReportIsNotOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Web_Colors {
            get {
                object obj = ResourceManager.GetObject("Web_Colors", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Data Source.
        /// </summary>
        internal static string XMLDataSource {
            get {
                return ResourceManager.GetString("XMLDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML-source file specified in your design is no longer accessible. This file may have been deleted, renamed, or had its privileges changed. Please specify another file for XML-source or update the connection string..
        /// </summary>
        internal static string XmlDataSourceIsNotAccessible {
            get {
                return ResourceManager.GetString("XmlDataSourceIsNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Xml files (*.xml)|*.xml|All files (*.*)|*.*.
        /// </summary>
        internal static string XmlFileTypeEditor_Filter {
            get {
                return ResourceManager.GetString("XmlFileTypeEditor_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please open the Xml data file.
        /// </summary>
        internal static string XmlFileTypeEditor_OpenFileTitle {
            get {
                return ResourceManager.GetString("XmlFileTypeEditor_OpenFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file is marked read-only on this computer; therefore, you must select another location where to save a file. Click &quot;OK&quot; to save this file to another location, or click &quot;Cancel&quot; to discard your changes..
        /// </summary>
        internal static string XmlIsNotAccessibleReason {
            get {
                return ResourceManager.GetString("XmlIsNotAccessibleReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable auto preview mode, select other file, enable auto preview mode.
        /// </summary>
        internal static string XmlIsNotAccissibleAction {
            get {
                return ResourceManager.GetString("XmlIsNotAccissibleAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Xslt files (*.xslt)|*.xslt|All files (*.*)|*.*.
        /// </summary>
        internal static string XsltFileTypeEditor_Filter {
            get {
                return ResourceManager.GetString("XsltFileTypeEditor_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please open the Xslt data file.
        /// </summary>
        internal static string XsltFileTypeEditor_OpenFileTitle {
            get {
                return ResourceManager.GetString("XsltFileTypeEditor_OpenFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom.
        /// </summary>
        internal static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom In.
        /// </summary>
        internal static string ZoomIn {
            get {
                return ResourceManager.GetString("ZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom Out.
        /// </summary>
        internal static string ZoomOut {
            get {
                return ResourceManager.GetString("ZoomOut", resourceCulture);
            }
        }
    }
}
