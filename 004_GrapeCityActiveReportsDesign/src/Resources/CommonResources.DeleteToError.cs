namespace GrapeCity.ActiveReports.Design.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class CommonResources {

        /// <summary>
        ///   Looks up a localized string similar to Delete Selected Fields.
        /// </summary>
        internal static string DeleteFields {
            get {
                return ResourceManager.GetString("DeleteFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Section.
        /// </summary>
        internal static string DeleteSection {
            get {
                return ResourceManager.GetString("DeleteSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Selected Controls.
        /// </summary>
        internal static string DeletingControls {
            get {
                return ResourceManager.GetString("DeletingControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap desc {
            get {
                object obj = ResourceManager.GetObject("desc", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as 2-dimensional Aztec Code.
        /// </summary>
        internal static string Desc_Aztec {
            get {
                return ResourceManager.GetString("Desc_Aztec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the character encoding to be used.
        /// </summary>
        internal static string Desc_AztecOptions_Encoding {
            get {
                return ResourceManager.GetString("Desc_AztecOptions_Encoding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the number of ECC data bytes which is 23 times the value of {0}.
        /// </summary>
        internal static string Desc_AztecOptions_ErrorCorrection {
            get {
                return ResourceManager.GetString("Desc_AztecOptions_ErrorCorrection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the number of layers to be used in the Aztec symbol.
        /// </summary>
        internal static string Desc_AztecOptions_Layers {
            get {
                return ResourceManager.GetString("Desc_AztecOptions_Layers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the area on both the left and right sides of the barcode represented by the width of the double zero (00).
        /// </summary>
        internal static string Desc_Barcode_QuietZone {
            get {
                return ResourceManager.GetString("Desc_Barcode_QuietZone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the area on the bottom side of the barcode represented by the height of the double zero (00).
        /// </summary>
        internal static string Desc_Barcode_QuietZoneBottom {
            get {
                return ResourceManager.GetString("Desc_Barcode_QuietZoneBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the area on the left side of the barcode represented by the width of the double zero (00).
        /// </summary>
        internal static string Desc_Barcode_QuietZoneLeft {
            get {
                return ResourceManager.GetString("Desc_Barcode_QuietZoneLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the area on the right side of the barcode represented by the width of the double zero (00).
        /// </summary>
        internal static string Desc_Barcode_QuietZoneRight {
            get {
                return ResourceManager.GetString("Desc_Barcode_QuietZoneRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the area on the top side of the barcode represented by the height of the double zero (00).
        /// </summary>
        internal static string Desc_Barcode_QuietZoneTop {
            get {
                return ResourceManager.GetString("Desc_Barcode_QuietZoneTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the value of the supplement bar height relative to the primary bar height. The supplement bar height is calculated by multiplying the Height of the primary bar with this value..
        /// </summary>
        internal static string Desc_Barcode_SupplementBarHeight {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementBarHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the position of the caption of the supplementary barcode. This property is only effective when the SupplementDisplayText is set to true..
        /// </summary>
        internal static string Desc_Barcode_SupplementCaptionPosition {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementCaptionPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the value ensuring the data of the supplementary barcode is linked with other fields in the data set..
        /// </summary>
        internal static string Desc_Barcode_SupplementDataField {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementDataField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the value of the supplementary barcode..
        /// </summary>
        internal static string Desc_Barcode_SupplementOptions {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the gap between the primary barcode and the supplementary barcode. The default value is 1/2 inch (13mm)..
        /// </summary>
        internal static string Desc_Barcode_SupplementSpacing {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the value that indicates whether the supplementary barcode’s caption will be drawn..
        /// </summary>
        internal static string Desc_Barcode_SupplementText {
            get {
                return ResourceManager.GetString("Desc_Barcode_SupplementText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a custom height linear barcode as Code 128.
        /// </summary>
        internal static string Desc_Code128 {
            get {
                return ResourceManager.GetString("Desc_Code128", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value that adjusts the amount space between the bars of the barcode.
        /// </summary>
        internal static string Desc_Code128Options_BarAdjust {
            get {
                return ResourceManager.GetString("Desc_Code128Options_BarAdjust", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the DPI resolution to be used.
        /// </summary>
        internal static string Desc_Code128Options_Dpi {
            get {
                return ResourceManager.GetString("Desc_Code128Options_Dpi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the module size in pixels.
        /// </summary>
        internal static string Desc_Code128Options_ModuleSize {
            get {
                return ResourceManager.GetString("Desc_Code128Options_ModuleSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders linear barcodes using Code 49 format.
        /// </summary>
        internal static string Desc_Code49 {
            get {
                return ResourceManager.GetString("Desc_Code49", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the code49’s group information..
        /// </summary>
        internal static string Desc_Code49Options_Grouping {
            get {
                return ResourceManager.GetString("Desc_Code49Options_Grouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the value representing which group the code grouping code49 belongs to. Based on the group searching order..
        /// </summary>
        internal static string Desc_Code49Options_GroupNo {
            get {
                return ResourceManager.GetString("Desc_Code49Options_GroupNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as 2-dimensional Data Matrix Code.
        /// </summary>
        internal static string Desc_DataMatrix {
            get {
                return ResourceManager.GetString("Desc_DataMatrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a number representing the size and type of the ECC000_140 symbol.
        ///Values from 1 to 24 are sizes of SquareModules. Values from 25 to 48 are sizes of RectangularModules.
        ///Default value is 24.
        /// </summary>
        internal static string Desc_DataMatrix_Ecc000_140SymbolSize {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_Ecc000_140SymbolSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets encode mode for ECC 200 barcodes. Values are ASCII and C40.
        ///Default value is ASCII.
        /// </summary>
        internal static string Desc_DataMatrix_Ecc200EncodingMode {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_Ecc200EncodingMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the size of the ECC200 symbol. The default value is -1 represents the symbol size of square module..
        /// </summary>
        internal static string Desc_DataMatrix_Ecc200SymbolSize {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_Ecc200SymbolSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the ECC numer used for encoding. The default value is ECC200..
        /// </summary>
        internal static string Desc_DataMatrix_EccMode {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_EccMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indication whether the default encoding or UTF-8 is to be used for encoding of binary data. Binary data is byte values of 128 or larger..
        /// </summary>
        internal static string Desc_DataMatrix_Encoding {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_Encoding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the DataMatrix ECC200’s file ID if the current instance is in a structured append sequence..
        /// </summary>
        internal static string Desc_DataMatrix_FileIdentifier {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_FileIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value excluding whether the current symbol is part of a structured append sequence..
        /// </summary>
        internal static string Desc_DataMatrix_StructuredAppend {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_StructuredAppend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current structure number if the current symbol is part of a structured append symbol. The valid range is between 1 and the number of symbols in the total sequence..
        /// </summary>
        internal static string Desc_DataMatrix_StructureNumber {
            get {
                return ResourceManager.GetString("Desc_DataMatrix_StructureNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provides ActiveReports designer in embedded scenario..
        /// </summary>
        internal static string Desc_Designer {
            get {
                return ResourceManager.GetString("Desc_Designer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when the user mouse downs button on chart’s datasource icon..
        /// </summary>
        internal static string Desc_Designer_ChartDataSourceClicked {
            get {
                return ResourceManager.GetString("Desc_Designer_ChartDataSourceClicked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the color theme of the designer..
        /// </summary>
        internal static string Desc_Designer_ColorTheme {
            get {
                return ResourceManager.GetString("Desc_Designer_ColorTheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when the report desinger’s context menu is going to open..
        /// </summary>
        internal static string Desc_Designer_ContextMenuOpen {
            get {
                return ResourceManager.GetString("Desc_Designer_ContextMenuOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when clicking on a data element icon..
        /// </summary>
        internal static string Desc_Designer_DataSourceIconClick {
            get {
                return ResourceManager.GetString("Desc_Designer_DataSourceIconClick", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when a data element icon has been clicked..
        /// </summary>
        internal static string Desc_Designer_DataSourceIconClicked {
            get {
                return ResourceManager.GetString("Desc_Designer_DataSourceIconClicked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs after the report designer tab changed..
        /// </summary>
        internal static string Desc_Designer_DesignerTabChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_DesignerTabChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current active measurement unit..
        /// </summary>
        internal static string Desc_Designer_DesignUnits {
            get {
                return ResourceManager.GetString("Desc_Designer_DesignUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether a grid is drawn in the designer’s background..
        /// </summary>
        internal static string Desc_Designer_DrawGrid {
            get {
                return ResourceManager.GetString("Desc_Designer_DrawGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs after the designer has entered the edit layout mode..
        /// </summary>
        internal static string Desc_Designer_EditModeEntering {
            get {
                return ResourceManager.GetString("Desc_Designer_EditModeEntering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when exiting the layout Edit mode..
        /// </summary>
        internal static string Desc_Designer_EditModeLeaving {
            get {
                return ResourceManager.GetString("Desc_Designer_EditModeLeaving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the OLE object feature is enabled..
        /// </summary>
        internal static string Desc_Designer_EnableOleObject {
            get {
                return ResourceManager.GetString("Desc_Designer_EnableOleObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the ActiveReports designer can provide previews..
        /// </summary>
        internal static string Desc_Designer_EnablePreview {
            get {
                return ResourceManager.GetString("Desc_Designer_EnablePreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the script tab and scripting feature are enabled..
        /// </summary>
        internal static string Desc_Designer_EnableScripting {
            get {
                return ResourceManager.GetString("Desc_Designer_EnableScripting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enables users to set a font resolver for their reports in the designer..
        /// </summary>
        internal static string Desc_Designer_FontResolver {
            get {
                return ResourceManager.GetString("Desc_Designer_FontResolver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the designer shows a grid or hides it..
        /// </summary>
        internal static string Desc_Designer_GridMode {
            get {
                return ResourceManager.GetString("Desc_Designer_GridMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating the horizontal pitch of the designer’s grid..
        /// </summary>
        internal static string Desc_Designer_GridX {
            get {
                return ResourceManager.GetString("Desc_Designer_GridX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating the Y units of the designer’s grid..
        /// </summary>
        internal static string Desc_Designer_GridY {
            get {
                return ResourceManager.GetString("Desc_Designer_GridY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether there are unsaved changes of the report in the report designer..
        /// </summary>
        internal static string Desc_Designer_IsDirty {
            get {
                return ResourceManager.GetString("Desc_Designer_IsDirty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs after the report layout in the report designer changed..
        /// </summary>
        internal static string Desc_Designer_LayoutChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_LayoutChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs before the report layout changing in report designer..
        /// </summary>
        internal static string Desc_Designer_LayoutChanging {
            get {
                return ResourceManager.GetString("Desc_Designer_LayoutChanging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current behavior of the report designer layout..
        /// </summary>
        internal static string Desc_Designer_LayoutMode {
            get {
                return ResourceManager.GetString("Desc_Designer_LayoutMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This setting locks the size and position of the selected controls on the report layout..
        /// </summary>
        internal static string Desc_Designer_LockControls {
            get {
                return ResourceManager.GetString("Desc_Designer_LockControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page report specific actions in report designer, added in smart tag..
        /// </summary>
        internal static string Desc_Designer_PageReportDesignerActions {
            get {
                return ResourceManager.GetString("Desc_Designer_PageReportDesignerActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the zoom level in preview mode. The default value is 100..
        /// </summary>
        internal static string Desc_Designer_PreviewPages {
            get {
                return ResourceManager.GetString("Desc_Designer_PreviewPages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets whether to become a prompt or not..
        /// </summary>
        internal static string Desc_Designer_PromptUser {
            get {
                return ResourceManager.GetString("Desc_Designer_PromptUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A standard control that displays the properties of the selected objects on the report and allows users to edit common property values dynamically at design time..
        /// </summary>
        internal static string Desc_Designer_PropertyGrid {
            get {
                return ResourceManager.GetString("Desc_Designer_PropertyGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs before calling native verb in script tab, query if it is show checked in window menu..
        /// </summary>
        internal static string Desc_Designer_QueryActionChecked {
            get {
                return ResourceManager.GetString("Desc_Designer_QueryActionChecked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs before calling native verb in script tab, query if it is enabled in window menu..
        /// </summary>
        internal static string Desc_Designer_QueryActionEnabled {
            get {
                return ResourceManager.GetString("Desc_Designer_QueryActionEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the reotport definition to be displayed in the report designer..
        /// </summary>
        internal static string Desc_Designer_Report {
            get {
                return ResourceManager.GetString("Desc_Designer_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when name of report layout tab in designer changed..
        /// </summary>
        internal static string Desc_Designer_ReportNameChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_ReportNameChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the panel under the report layout and script is visible..
        /// </summary>
        internal static string Desc_Designer_ReportTabsPanelVisible {
            get {
                return ResourceManager.GetString("Desc_Designer_ReportTabsPanelVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the report tabs are visible in the designer..
        /// </summary>
        internal static string Desc_Designer_ReportTabsVisible {
            get {
                return ResourceManager.GetString("Desc_Designer_ReportTabsVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assigns values to the class properties..
        /// </summary>
        internal static string Desc_Designer_ResourceLocator {
            get {
                return ResourceManager.GetString("Desc_Designer_ResourceLocator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs after the script text in designer changed..
        /// </summary>
        internal static string Desc_Designer_ScriptChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_ScriptChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current scrolling behavior when controls are dragged to the designer’s edges..
        /// </summary>
        internal static string Desc_Designer_ScrollingMode {
            get {
                return ResourceManager.GetString("Desc_Designer_ScrollingMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents the current selection in the report designer..
        /// </summary>
        internal static string Desc_Designer_Selection {
            get {
                return ResourceManager.GetString("Desc_Designer_Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs after the selection of report elements in designer changed..
        /// </summary>
        internal static string Desc_Designer_SelectionChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_SelectionChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs when need show or hide data source icon..
        /// </summary>
        internal static string Desc_Designer_ShowDataSourceIcon {
            get {
                return ResourceManager.GetString("Desc_Designer_ShowDataSourceIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value indicating whether the controls are automatically snapped to the gridline when they are moved or sized on the report layout..
        /// </summary>
        internal static string Desc_Designer_SnapGrid {
            get {
                return ResourceManager.GetString("Desc_Designer_SnapGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Content of some element in temporary status changed in report desiger, for example, selection, dirty or specific element displayed in property grid, report designer only uses it to update property grid..
        /// </summary>
        internal static string Desc_Designer_StatusChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_StatusChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A standard control that displays the report component list at the left of report designer..
        /// </summary>
        internal static string Desc_Designer_Toolbox {
            get {
                return ResourceManager.GetString("Desc_Designer_Toolbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add extra tools besides the default report tool..
        /// </summary>
        internal static string Desc_Designer_ToolBoxItem {
            get {
                return ResourceManager.GetString("Desc_Designer_ToolBoxItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Occurs before changing the selected item in the report designer toolbox..
        /// </summary>
        internal static string Desc_Designer_ToolboxItemChanged {
            get {
                return ResourceManager.GetString("Desc_Designer_ToolboxItemChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents the tool panel control in report designer..
        /// </summary>
        internal static string Desc_Designer_ToolPanel {
            get {
                return ResourceManager.GetString("Desc_Designer_ToolPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents the list of the user operation in report designer..
        /// </summary>
        internal static string Desc_Designer_UndoManager {
            get {
                return ResourceManager.GetString("Desc_Designer_UndoManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current zoom level for report designer..
        /// </summary>
        internal static string Desc_Designer_Zoom {
            get {
                return ResourceManager.GetString("Desc_Designer_Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///Used to delete sections, create a report using a wizard, and create a new report layout using the New Report button..
        /// </summary>
        internal static string Desc_GroupEditor {
            get {
                return ResourceManager.GetString("Desc_GroupEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Represents linear and two-dimensional barcode. Renders the composite barcode when specifying this value to the BarcodeType property..
        /// </summary>
        internal static string Desc_GS1Composite {
            get {
                return ResourceManager.GetString("Desc_GS1Composite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the type of the linear barcode of composite barcode.
        ///Gets or sets the type of the two-dimensional barcode of composite barcode.
        /// </summary>
        internal static string Desc_GS1Composite_Type {
            get {
                return ResourceManager.GetString("Desc_GS1Composite_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the value of the linear barcode of composite barcode.
        ///Gets or sets the value of the two-dimensional barcode of composite barcode.
        /// </summary>
        internal static string Desc_GS1Composite_Value {
            get {
                return ResourceManager.GetString("Desc_GS1Composite_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provides a view of objects within the report you are creating..
        /// </summary>
        internal static string Desc_LayerList {
            get {
                return ResourceManager.GetString("Desc_LayerList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value that indicates whether the LayerList is visible.
        /// </summary>
        internal static string Desc_LayerList_ReportDesigner {
            get {
                return ResourceManager.GetString("Desc_LayerList_ReportDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear or two-dimensional barcode as MaxiCode..
        /// </summary>
        internal static string Desc_MaxiCode {
            get {
                return ResourceManager.GetString("Desc_MaxiCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the MaxiCodes mode.
        /// </summary>
        internal static string Desc_MaxiCode_Mode {
            get {
                return ResourceManager.GetString("Desc_MaxiCode_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a 2-dimensional barcode as a Micro PDF417 barcode..
        /// </summary>
        internal static string Desc_MicroPDF417 {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the value of data compaction mode to be used..
        /// </summary>
        internal static string Desc_MicroPDF417_CompactionMode {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417_CompactionMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the FileID of current symbol when current symbol is in a structured append sequence..
        /// </summary>
        internal static string Desc_MicroPDF417_FileID {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417_FileID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the total number of symbols in the structured append sequence.
        /// </summary>
        internal static string Desc_MicroPDF417_SegmentCount {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417_SegmentCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the current structure number when the current symbol is in a structured append sequence..
        /// </summary>
        internal static string Desc_MicroPDF417_SegmentIndex {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417_SegmentIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the size of the symbol. The value from 1 to 44 are available..
        /// </summary>
        internal static string Desc_MicroPDF417_SymbolVersion {
            get {
                return ResourceManager.GetString("Desc_MicroPDF417_SymbolVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as two-dimensional MicroQRCode barcode..
        /// </summary>
        internal static string Desc_MicroQRCode {
            get {
                return ResourceManager.GetString("Desc_MicroQRCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing character encoding of MicroQRCode symbol..
        /// </summary>
        internal static string Desc_microQRCodeOptions_Encoding {
            get {
                return ResourceManager.GetString("Desc_microQRCodeOptions_Encoding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing error correction level of MicroQRCode. The symbol with a higher error correction level will exclude more codeword blocks from the final symbol..
        /// </summary>
        internal static string Desc_microQRCodeOptions_ErrorLevel {
            get {
                return ResourceManager.GetString("Desc_microQRCodeOptions_ErrorLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or Sets a value representing the mask number of MicroQRCode. The value from 1 to 4 are available..
        /// </summary>
        internal static string Desc_microQRCodeOptions_Mask {
            get {
                return ResourceManager.GetString("Desc_microQRCodeOptions_Mask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the size of MicroQRCode..
        /// </summary>
        internal static string Desc_microQRCodeOptions_Version {
            get {
                return ResourceManager.GetString("Desc_microQRCodeOptions_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the specific name of the report conponents..
        /// </summary>
        internal static string Desc_NameExtenderProvider_GetName {
            get {
                return ResourceManager.GetString("Desc_NameExtenderProvider_GetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as PDF417 barcode..
        /// </summary>
        internal static string Desc_PDF417 {
            get {
                return ResourceManager.GetString("Desc_PDF417", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a number representing the number of columns. The value is between {0} and {1}.
        /// </summary>
        internal static string Desc_PDF417Options_Column {
            get {
                return ResourceManager.GetString("Desc_PDF417Options_Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a number representing the size of error correction correction information in the PDF417 barcode. The value is between 0 and 8..
        /// </summary>
        internal static string Desc_PDF417Options_ErrorLevel {
            get {
                return ResourceManager.GetString("Desc_PDF417Options_ErrorLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a number representing the number of rows. The value is between {0} and {1}.
        /// </summary>
        internal static string Desc_PDF417Options_Row {
            get {
                return ResourceManager.GetString("Desc_PDF417Options_Row", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the type of PDF417 barcode..
        /// </summary>
        internal static string Desc_PDF417Options_Type {
            get {
                return ResourceManager.GetString("Desc_PDF417Options_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as two-dimensional QR barcode..
        /// </summary>
        internal static string Desc_QRCode {
            get {
                return ResourceManager.GetString("Desc_QRCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the connection of the barcode..
        /// </summary>
        internal static string Desc_QRCodeOptions_Connection {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_Connection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the connection number..
        /// </summary>
        internal static string Desc_QRCodeOptions_ConnectionNumber {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_ConnectionNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing character encoding of QRCode symbol..
        /// </summary>
        internal static string Desc_QRCodeOptions_Encoding {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_Encoding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing error correction level of QRCode. The symbol with a higher error correction level will exclude more codeword blocks from the final symbol..
        /// </summary>
        internal static string Desc_QRCodeOptions_ErrorLevel {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_ErrorLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the mask number of QRCode. The value from 0 to 7 are available..
        /// </summary>
        internal static string Desc_QRCodeOptions_Mask {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_Mask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the module of QRCode symbol..
        /// </summary>
        internal static string Desc_QRCodeOptions_Model {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_Model", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value representing the version of QRCode..
        /// </summary>
        internal static string Desc_QRCodeOptions_Version {
            get {
                return ResourceManager.GetString("Desc_QRCodeOptions_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provides a view of objects within the report you are creating..
        /// </summary>
        internal static string Desc_ReportExplorer {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value that indicates whether the contents nodes are displayed or not..
        /// </summary>
        internal static string Desc_ReportExplorer_ContentsVisible {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer_ContentsVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets value indicating whether the current node is enabled..
        /// </summary>
        internal static string Desc_ReportExplorer_EnabledNodes {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer_EnabledNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the report explorer parent report to synchronize contents in the report explorer..
        /// </summary>
        internal static string Desc_ReportExplorer_Report {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the reportexplorer parent report designer to synchronize contents in the ReportExplorer..
        /// </summary>
        internal static string Desc_ReportExplorer_ReportDesigner {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer_ReportDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets a value that indicates whether the current node is visible..
        /// </summary>
        internal static string Desc_ReportExplorer_VisibleNodes {
            get {
                return ResourceManager.GetString("Desc_ReportExplorer_VisibleNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provides a component that automatically searches a specified library at startup to find and load previously prepared reports..
        /// </summary>
        internal static string Desc_ReportsLibrary {
            get {
                return ResourceManager.GetString("Desc_ReportsLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the report designer parent to synchronize display of the ReportsLibrary..
        /// </summary>
        internal static string Desc_ReportsLibrary_ReportDesigner {
            get {
                return ResourceManager.GetString("Desc_ReportsLibrary_ReportDesigner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renders a linear barcode as RSS Expanded barcode..
        /// </summary>
        internal static string Desc_RssExpandedStacked {
            get {
                return ResourceManager.GetString("Desc_RssExpandedStacked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets or sets the number of rows in the stacked symbol..
        /// </summary>
        internal static string Desc_RssExpandedStackedOptions_RowCount {
            get {
                return ResourceManager.GetString("Desc_RssExpandedStackedOptions_RowCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A standard control that provides a view into the target designer control..
        /// </summary>
        internal static string Desc_Toolbox {
            get {
                return ResourceManager.GetString("Desc_Toolbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displays the two elements in the tool panel at the same time..
        /// </summary>
        internal static string Desc_ToolPanelButton_All {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if dimension lines will be displayed; otherwise, False..
        /// </summary>
        internal static string Desc_ToolPanelButton_DimensionLines {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_DimensionLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if the grid appears in the layout designer, False if it does not..
        /// </summary>
        internal static string Desc_ToolPanelButton_GridMode {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_GridMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if the designer surface is locked so the user cannot insert objects and only selection is enabled; otherwise, False..
        /// </summary>
        internal static string Desc_ToolPanelButton_MouseMode {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_MouseMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hides the zoom slider options as well as dimension lines, snap lines, snap grid and grid options in the tool panel..
        /// </summary>
        internal static string Desc_ToolPanelButton_None {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if report layout snapping is enabled to gridline; otherwise, False..
        /// </summary>
        internal static string Desc_ToolPanelButton_SnapGrid {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_SnapGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if snap lines are displayed; otherwise, False..
        /// </summary>
        internal static string Desc_ToolPanelButton_SnapLines {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_SnapLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to True if zoom slider is displayed; otherwise, False..
        /// </summary>
        internal static string Desc_ToolPanelButton_ZoomSlider {
            get {
                return ResourceManager.GetString("Desc_ToolPanelButton_ZoomSlider", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Descending.
        /// </summary>
        internal static string Descending {
            get {
                return ResourceManager.GetString("Descending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Designer {
            get {
                object obj = ResourceManager.GetObject("Designer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Script Language Changed.
        /// </summary>
        internal static string Designer_ScriptLanguageChanged_Caption {
            get {
                return ResourceManager.GetString("Designer_ScriptLanguageChanged_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The script language of the report definition has changed{0}    from: {1}{0}    to: {2}{0}{0}Only the language specified in the report definition will be available in the script tab..
        /// </summary>
        internal static string Designer_ScriptLanguageChanged_Message {
            get {
                return ResourceManager.GetString("Designer_ScriptLanguageChanged_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Section Name Changed.
        /// </summary>
        internal static string Designer_SectionNameChanged_Caption {
            get {
                return ResourceManager.GetString("Designer_SectionNameChanged_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of a section used by a report part has changed. Code referring to this section must be manually updated to use the new name..
        /// </summary>
        internal static string Designer_SectionNameChanged_Message {
            get {
                return ResourceManager.GetString("Designer_SectionNameChanged_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quiet zone in bottom represents the height of the barcode and is 10.5x of X and no smaller than Width divided by 3..
        /// </summary>
        internal static string DesignerBottomQuietZoneDesc {
            get {
                return ResourceManager.GetString("DesignerBottomQuietZoneDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ActiveReports™ Design Tool (Evaluation) - Version {0} - Evaluation status ends in {1}.
        /// </summary>
        internal static string DesignerEvalBannerText {
            get {
                return ResourceManager.GetString("DesignerEvalBannerText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The height of the barcode. The value ranges from 0.05 inches to 20 inches and the default value is 0.5 inches..
        /// </summary>
        internal static string DesignerHeightDesc {
            get {
                return ResourceManager.GetString("DesignerHeightDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Components must have a name.
        /// </summary>
        internal static string DesignerHost_CheckName_Components_must_have_a_name {
            get {
                return ResourceManager.GetString("DesignerHost_CheckName_Components_must_have_a_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to We already have a component named {0}.
        /// </summary>
        internal static string DesignerHost_CheckName_We_already_have_a_component_named {
            get {
                return ResourceManager.GetString("DesignerHost_CheckName_We_already_have_a_component_named", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quiet zone in left represents the width of the barcode and is 10.5x of X and no smaller than Width divided by 3..
        /// </summary>
        internal static string DesignerLeftQuietZoneDesc {
            get {
                return ResourceManager.GetString("DesignerLeftQuietZoneDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quiet zone in right represents the width of the barcode and is 10.5x of X and no smaller than Width divided by 3..
        /// </summary>
        internal static string DesignerRightQuietZoneDesc {
            get {
                return ResourceManager.GetString("DesignerRightQuietZoneDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Designer.
        /// </summary>
        internal static string DesignerTabPage {
            get {
                return ResourceManager.GetString("DesignerTabPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quiet zone in top represents the height of the barcode and is 10.5x of X and no smaller than Width divided by 3..
        /// </summary>
        internal static string DesignerTopQuietZoneDesc {
            get {
                return ResourceManager.GetString("DesignerTopQuietZoneDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The width of the barcode. The width of the barcode is determined by the number of codewords. The valu is from 1.25 inches to 10 inches. Default value is 2.5 inches..
        /// </summary>
        internal static string DesignerWidthDesc {
            get {
                return ResourceManager.GetString("DesignerWidthDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The X dimension of the Barcode is average of bar width in barcode. The value ranges from 0.25 millimeters to 2 millimeters and the default value is 0.635 millimeters..
        /// </summary>
        internal static string DesignerXDesc {
            get {
                return ResourceManager.GetString("DesignerXDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X.
        /// </summary>
        internal static string DesignerYDesc {
            get {
                return ResourceManager.GetString("DesignerYDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid type 'System.Int32'. Only percentages are allowed..
        /// </summary>
        internal static string DesignerZoomValueException {
            get {
                return ResourceManager.GetString("DesignerZoomValueException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No design time constructor found for '{0}'..
        /// </summary>
        internal static string DESIGNNONE {
            get {
                return ResourceManager.GetString("DESIGNNONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A common error is NewPage properties that cause page breaks, and RepeatToFill properties that do not. It could also indicate that the detail section is taller than the body..
        /// </summary>
        internal static string Detail_RepeatToFill_NewPage_Exception {
            get {
                return ResourceManager.GetString("Detail_RepeatToFill_NewPage_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A common error is PageBreak properties that cause page breaks, and RepeatToFill properties that do not. It could also indicate that the detail section is taller than the body..
        /// </summary>
        internal static string Detail_RepeatToFill_PageBreak_Exception {
            get {
                return ResourceManager.GetString("Detail_RepeatToFill_PageBreak_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DimensionLines {
            get {
                object obj = ResourceManager.GetObject("DimensionLines", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        internal static string DocumentViewText {
            get {
                return ResourceManager.GetString("DocumentViewText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DoActionDefault_Caption.
        /// </summary>
        internal static string DoDefaultActionTransAction {
            get {
                return ResourceManager.GetString("DoDefaultActionTransAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DotPlot.
        /// </summary>
        internal static string DotPlot {
            get {
                return ResourceManager.GetString("DotPlot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Doughnut.
        /// </summary>
        internal static string Doughnut {
            get {
                return ResourceManager.GetString("Doughnut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] DragDropCopy {
            get {
                object obj = ResourceManager.GetObject("DragDropCopy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] DragEffectCopy {
            get {
                object obj = ResourceManager.GetObject("DragEffectCopy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] DragEffectMove {
            get {
                object obj = ResourceManager.GetObject("DragEffectMove", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are report items with same name in the selected controls, please specify another name, and ensure that all target names are not duplicated.
        /// </summary>
        internal static string DuplicatedFieldsError {
            get {
                return ResourceManager.GetString("DuplicatedFieldsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axis.
        /// </summary>
        internal static string DvChartAxis {
            get {
                return ResourceManager.GetString("DvChartAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DvChartCategory {
            get {
                object obj = ResourceManager.GetObject("DvChartCategory", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer.
        /// </summary>
        internal static string DvChartFooter {
            get {
                return ResourceManager.GetString("DvChartFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Legend.
        /// </summary>
        internal static string DvChartGlobalLegend {
            get {
                return ResourceManager.GetString("DvChartGlobalLegend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header.
        /// </summary>
        internal static string DvChartHeader {
            get {
                return ResourceManager.GetString("DvChartHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series.
        /// </summary>
        internal static string DvChartLegend {
            get {
                return ResourceManager.GetString("DvChartLegend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plot.
        /// </summary>
        internal static string DvChartPlot {
            get {
                return ResourceManager.GetString("DvChartPlot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plot Area.
        /// </summary>
        internal static string DvChartPlotArea {
            get {
                return ResourceManager.GetString("DvChartPlotArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DvChartValues {
            get {
                object obj = ResourceManager.GetObject("DvChartValues", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EditDataElement {
            get {
                object obj = ResourceManager.GetObject("EditDataElement", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Data Source....
        /// </summary>
        internal static string editDataSource {
            get {
                return ResourceManager.GetString("editDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        internal static string EditPaste {
            get {
                return ResourceManager.GetString("EditPaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EditSharedDataSource.
        /// </summary>
        internal static string EditSharedDataSourceTitle {
            get {
                return ResourceManager.GetString("EditSharedDataSourceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EnableMultiDataSetsMode.
        /// </summary>
        internal static string EnableMultiDatasetsMode {
            get {
                return ResourceManager.GetString("EnableMultiDatasetsMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EncodingTypeConverter received incorrect arguments.  Expected a type in context..
        /// </summary>
        internal static string EncodingTypeConverterArgumentError {
            get {
                return ResourceManager.GetString("EncodingTypeConverterArgumentError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Value in EnumConverter..
        /// </summary>
        internal static string EnumConverterException {
            get {
                return ResourceManager.GetString("EnumConverterException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The barcode does not fit the page due to small X, increase X, or decrease the width.
        ///Note: The page can only fit the element within the page height and width..
        /// </summary>
        internal static string ErrBarcodeFit {
            get {
                return ResourceManager.GetString("ErrBarcodeFit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap error {
            get {
                object obj = ResourceManager.GetObject("error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///    Looks up a localized string similar to For {0}, {1} is an invalid culture name..
        /// </summary>
        internal static string ERROR_INVALID_CULTURE {
            get {
                return ResourceManager.GetString("ERROR_INVALID_CULTURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The identifier is invalid..
        /// </summary>
        internal static string Error_InvalidIdentifier {
            get {
                return ResourceManager.GetString("Error_InvalidIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value must be a positive integer..
        /// </summary>
        internal static string Error_MustBePositiveInteger {
            get {
                return ResourceManager.GetString("Error_MustBePositiveInteger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name is null or empty; please enter a valid name such as datasource1..
        /// </summary>
        internal static string Error_NullOrEmptyIdentifier {
            get {
                return ResourceManager.GetString("Error_NullOrEmptyIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add New Report to Report Explorer Error.
        /// </summary>
        internal static string ErrorAddNewReport {
            get {
                return ResourceManager.GetString("ErrorAddNewReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ErrorCaption {
            get {
                return ResourceManager.GetString("ErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Image name {0} is duplicated to an existing image. This value is ignored. Ensure that you do not use duplicate image names..
        /// </summary>
        internal static string ErrorDublicateImageName {
            get {
                return ResourceManager.GetString("ErrorDublicateImageName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The DataSet name {0} is duplicated to an existing DataSet. This value is ignored. Ensure that you do not use duplicate DataSet names..
        /// </summary>
        internal static string ErrorDuplicateDataSetName {
            get {
                return ResourceManager.GetString("ErrorDuplicateDataSetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The DataSource name {0} is duplicated to an existing data source. This value is ignored. Ensure that you do not use duplicate data source names..
        /// </summary>
        internal static string ErrorDuplicateDataSourceName {
            get {
                return ResourceManager.GetString("ErrorDuplicateDataSourceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The DataField name {0} is duplicated to an existing DataField in the DataSet. This value is ignored. Ensure that you do not use duplicate DataField names..
        /// </summary>
        internal static string ErrorDuplicateFieldName {
            get {
                return ResourceManager.GetString("ErrorDuplicateFieldName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The MailMerge name {0} is duplicated to an existing MailMerge. This value is ignored. Ensure that you do not use duplicate MailMerge names..
        /// </summary>
        internal static string ErrorDuplicateMailMergeName {
            get {
                return ResourceManager.GetString("ErrorDuplicateMailMergeName", resourceCulture);
            }
        }
    }
}
