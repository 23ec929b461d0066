namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to A text that identifies the author of the report..
        /// </summary>
        internal static string PropertyAuthorDescription {
            get {
                return ResourceManager.GetString("PropertyAuthorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Refresh.
        /// </summary>
        internal static string PropertyAutoRefresh {
            get {
                return ResourceManager.GetString("PropertyAutoRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Amount of time (in seconds) to wait before automatically refreshing the report..
        /// </summary>
        internal static string PropertyAutoRefreshDescription {
            get {
                return ResourceManager.GetString("PropertyAutoRefreshDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Color.
        /// </summary>
        internal static string PropertyAxisColor {
            get {
                return ResourceManager.GetString("PropertyAxisColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line color of the Axis..
        /// </summary>
        internal static string PropertyAxisColorDescription {
            get {
                return ResourceManager.GetString("PropertyAxisColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Cap.
        /// </summary>
        internal static string PropertyAxisEndCap {
            get {
                return ResourceManager.GetString("PropertyAxisEndCap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The style of the Axis end cap..
        /// </summary>
        internal static string PropertyAxisEndCapDescription {
            get {
                return ResourceManager.GetString("PropertyAxisEndCapDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Style.
        /// </summary>
        internal static string PropertyAxisStyle {
            get {
                return ResourceManager.GetString("PropertyAxisStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line style of the Axis..
        /// </summary>
        internal static string PropertyAxisStyleDescription {
            get {
                return ResourceManager.GetString("PropertyAxisStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string PropertyAxisTitle {
            get {
                return ResourceManager.GetString("PropertyAxisTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The title text displayed along the Axis..
        /// </summary>
        internal static string PropertyAxisTitleDescription {
            get {
                return ResourceManager.GetString("PropertyAxisTitleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Background Color.
        /// </summary>
        internal static string PropertyBackgroundColor {
            get {
                return ResourceManager.GetString("PropertyBackgroundColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The background color of the element..
        /// </summary>
        internal static string PropertyBackgroundColorDescription {
            get {
                return ResourceManager.GetString("PropertyBackgroundColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gradient End Color.
        /// </summary>
        internal static string PropertyBackgroundGradientEndColor {
            get {
                return ResourceManager.GetString("PropertyBackgroundGradientEndColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The end color of a color gradient. The value of the BackgroundColor property is used as the start color..
        /// </summary>
        internal static string PropertyBackgroundGradientEndColorDescription {
            get {
                return ResourceManager.GetString("PropertyBackgroundGradientEndColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gradient Direction.
        /// </summary>
        internal static string PropertyBackgroundGradientType {
            get {
                return ResourceManager.GetString("PropertyBackgroundGradientType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The direction of the color gradient. Valid values are None, Left2Right, etc..
        /// </summary>
        internal static string PropertyBackgroundGradientTypeDescription {
            get {
                return ResourceManager.GetString("PropertyBackgroundGradientTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Background Image.
        /// </summary>
        internal static string PropertyBackgroundImage {
            get {
                return ResourceManager.GetString("PropertyBackgroundImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The background image for the element..
        /// </summary>
        internal static string PropertyBackgroundImageDescription {
            get {
                return ResourceManager.GetString("PropertyBackgroundImageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how the element&apos;s background image is repeated..
        /// </summary>
        internal static string PropertyBackgroundRepeatDescription {
            get {
                return ResourceManager.GetString("PropertyBackgroundRepeatDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CanGrow.
        /// </summary>
        internal static string PropertyBandCanGrow {
            get {
                return ResourceManager.GetString("PropertyBandCanGrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines if the height of the Band can be increased to accommodate more data than can be displayed in the Data Visualization item..
        /// </summary>
        internal static string PropertyBandCanGrowDescription {
            get {
                return ResourceManager.GetString("PropertyBandCanGrowDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CanShrink.
        /// </summary>
        internal static string PropertyBandCanShrink {
            get {
                return ResourceManager.GetString("PropertyBandCanShrink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the height of the Band can be shrunk to fit the data in the Data Visualization item..
        /// </summary>
        internal static string PropertyBandCanShrinkDescription {
            get {
                return ResourceManager.GetString("PropertyBandCanShrinkDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataSetName.
        /// </summary>
        internal static string PropertyBandedListDataSetName {
            get {
                return ResourceManager.GetString("PropertyBandedListDataSetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the name of the data set to use for populating this Data Visualization item..
        /// </summary>
        internal static string PropertyBandedListDataSetNameDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListDataSetNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details.
        /// </summary>
        internal static string PropertyBandedListDetail {
            get {
                return ResourceManager.GetString("PropertyBandedListDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the style of the details Band..
        /// </summary>
        internal static string PropertyBandedListDetailDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListDetailDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer.
        /// </summary>
        internal static string PropertyBandedListFooter {
            get {
                return ResourceManager.GetString("PropertyBandedListFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the style of the footer Band..
        /// </summary>
        internal static string PropertyBandedListFooterDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListFooterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Groups.
        /// </summary>
        internal static string PropertyBandedListGroups {
            get {
                return ResourceManager.GetString("PropertyBandedListGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opens the Group Maintenance dialog box..
        /// </summary>
        internal static string PropertyBandedListGroupsDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListGroupsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header.
        /// </summary>
        internal static string PropertyBandedListHeader {
            get {
                return ResourceManager.GetString("PropertyBandedListHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the style of the header Band..
        /// </summary>
        internal static string PropertyBandedListHeaderDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KeepTogether.
        /// </summary>
        internal static string PropertyBandedListKeepTogether {
            get {
                return ResourceManager.GetString("PropertyBandedListKeepTogether", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to allow the Band to split across a page boundary..
        /// </summary>
        internal static string PropertyBandedListKeepTogetherDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListKeepTogetherDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageBreakAtEnd.
        /// </summary>
        internal static string PropertyBandedListPageBreakAtEnd {
            get {
                return ResourceManager.GetString("PropertyBandedListPageBreakAtEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to insert a page break between the end of the Band and the next rendered item..
        /// </summary>
        internal static string PropertyBandedListPageBreakAtEndDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListPageBreakAtEndDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageBreakAtStart.
        /// </summary>
        internal static string PropertyBandedListPageBreakAtStart {
            get {
                return ResourceManager.GetString("PropertyBandedListPageBreakAtStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to insert a page break between the start of the Band and the previously rendered item..
        /// </summary>
        internal static string PropertyBandedListPageBreakAtStartDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListPageBreakAtStartDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PreventOrphanedFooter.
        /// </summary>
        internal static string PropertyBandedListPreventOrphanedFooter {
            get {
                return ResourceManager.GetString("PropertyBandedListPreventOrphanedFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevents a footer from being printed if it is alone on the last page of a report..
        /// </summary>
        internal static string PropertyBandedListPreventOrphanedFooterDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListPreventOrphanedFooterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PreventOrphanedHeader.
        /// </summary>
        internal static string PropertyBandedListPreventOrphanedHeader {
            get {
                return ResourceManager.GetString("PropertyBandedListPreventOrphanedHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevents a header from being printed if you are repeating headers on subsequent pages..
        /// </summary>
        internal static string PropertyBandedListPreventOrphanedHeaderDescription {
            get {
                return ResourceManager.GetString("PropertyBandedListPreventOrphanedHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        internal static string PropertyBandHeight {
            get {
                return ResourceManager.GetString("PropertyBandHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The vertical dimension of the Band..
        /// </summary>
        internal static string PropertyBandHeightDescription {
            get {
                return ResourceManager.GetString("PropertyBandHeightDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KeepTogether.
        /// </summary>
        internal static string PropertyBandKeepTogether {
            get {
                return ResourceManager.GetString("PropertyBandKeepTogether", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to allow the Band to split across a page boundary..
        /// </summary>
        internal static string PropertyBandKeepTogetherDescription {
            get {
                return ResourceManager.GetString("PropertyBandKeepTogetherDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageBreakAtEnd.
        /// </summary>
        internal static string PropertyBandPageBreakAtEnd {
            get {
                return ResourceManager.GetString("PropertyBandPageBreakAtEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to insert a page break between the end of the Band and the next rendered item..
        /// </summary>
        internal static string PropertyBandPageBreakAtEndDescription {
            get {
                return ResourceManager.GetString("PropertyBandPageBreakAtEndDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageBreakAtStart.
        /// </summary>
        internal static string PropertyBandPageBreakAtStart {
            get {
                return ResourceManager.GetString("PropertyBandPageBreakAtStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to insert a page break between the start of the Band and the previously rendered item..
        /// </summary>
        internal static string PropertyBandPageBreakAtStartDescription {
            get {
                return ResourceManager.GetString("PropertyBandPageBreakAtStartDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RepeatOnNewPage.
        /// </summary>
        internal static string PropertyBandRepeatOnNewPage {
            get {
                return ResourceManager.GetString("PropertyBandRepeatOnNewPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to repeat the Band on new pages..
        /// </summary>
        internal static string PropertyBandRepeatOnNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyBandRepeatOnNewPageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bookmark.
        /// </summary>
        internal static string PropertyBookmark {
            get {
                return ResourceManager.GetString("PropertyBookmark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The bookmark for the element..
        /// </summary>
        internal static string PropertyBookmarkDescription {
            get {
                return ResourceManager.GetString("PropertyBookmarkDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border.
        /// </summary>
        internal static string PropertyBorder {
            get {
                return ResourceManager.GetString("PropertyBorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Color.
        /// </summary>
        internal static string PropertyBorderColor {
            get {
                return ResourceManager.GetString("PropertyBorderColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The border color of the element..
        /// </summary>
        internal static string PropertyBorderColorDescription {
            get {
                return ResourceManager.GetString("PropertyBorderColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The borders around the element..
        /// </summary>
        internal static string PropertyBorderDescription {
            get {
                return ResourceManager.GetString("PropertyBorderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Style.
        /// </summary>
        internal static string PropertyBorderStyle {
            get {
                return ResourceManager.GetString("PropertyBorderStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The border style of the element..
        /// </summary>
        internal static string PropertyBorderStyleDescription {
            get {
                return ResourceManager.GetString("PropertyBorderStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Border Width.
        /// </summary>
        internal static string PropertyBorderWidth {
            get {
                return ResourceManager.GetString("PropertyBorderWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The border width of the element..
        /// </summary>
        internal static string PropertyBorderWidthDescription {
            get {
                return ResourceManager.GetString("PropertyBorderWidthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calendar.
        /// </summary>
        internal static string PropertyCalendar {
            get {
                return ResourceManager.GetString("PropertyCalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The calendar system to use for scaling the x-axis..
        /// </summary>
        internal static string PropertyCalendarDescription {
            get {
                return ResourceManager.GetString("PropertyCalendarDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CanGrow.
        /// </summary>
        internal static string PropertyCanGrow {
            get {
                return ResourceManager.GetString("PropertyCanGrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the height of the Data Visualization item can be increased to accommodate more text..
        /// </summary>
        internal static string PropertyCanGrowDescription {
            get {
                return ResourceManager.GetString("PropertyCanGrowDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CanShrink.
        /// </summary>
        internal static string PropertyCanShrink {
            get {
                return ResourceManager.GetString("PropertyCanShrink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the height of the Data Visualization item can be shrunk to fit the text..
        /// </summary>
        internal static string PropertyCanShrinkDescription {
            get {
                return ResourceManager.GetString("PropertyCanShrinkDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        internal static string PropertyCategory {
            get {
                return ResourceManager.GetString("PropertyCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies a category used to divide the report into multiple sections.
        ///
        ///Category grouping expression..
        /// </summary>
        internal static string PropertyCategoryDescription {
            get {
                return ResourceManager.GetString("PropertyCategoryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category Groupings.
        /// </summary>
        internal static string PropertyCategoryGroupings {
            get {
                return ResourceManager.GetString("PropertyCategoryGroupings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The collection of category groupings for the data..
        /// </summary>
        internal static string PropertyCategoryGroupingsDescription {
            get {
                return ResourceManager.GetString("PropertyCategoryGroupingsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CellDataElementName.
        /// </summary>
        internal static string PropertyCellDataElementName {
            get {
                return ResourceManager.GetString("PropertyCellDataElementName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name to use for the XML element that represents this cell that is emitted as data by the report..
        /// </summary>
        internal static string PropertyCellDataElementNameDescription {
            get {
                return ResourceManager.GetString("PropertyCellDataElementNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CellDataElementOutput.
        /// </summary>
        internal static string PropertyCellDataElementOutput {
            get {
                return ResourceManager.GetString("PropertyCellDataElementOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the Tablix cell emits an XML element in the XML that is produced when we render a report..
        /// </summary>
        internal static string PropertyCellDataElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyCellDataElementOutputDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CharacterSpacing.
        /// </summary>
        internal static string PropertyCharacterSpacing {
            get {
                return ResourceManager.GetString("PropertyCharacterSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Amount of space to add between characters. May be negative..
        /// </summary>
        internal static string PropertyCharacterSpacingDescription {
            get {
                return ResourceManager.GetString("PropertyCharacterSpacingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ChartCustomPaletteColors.
        /// </summary>
        internal static string PropertyChartCustomPaletteColors {
            get {
                return ResourceManager.GetString("PropertyChartCustomPaletteColors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the colors used on the chart..
        /// </summary>
        internal static string PropertyChartCustomPaletteColorsDescription {
            get {
                return ResourceManager.GetString("PropertyChartCustomPaletteColorsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data.
        /// </summary>
        internal static string PropertyChartData {
            get {
                return ResourceManager.GetString("PropertyChartData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the data to use for populating the chart..
        /// </summary>
        internal static string PropertyChartDataDescription {
            get {
                return ResourceManager.GetString("PropertyChartDataDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Palette.
        /// </summary>
        internal static string PropertyChartPalette {
            get {
                return ResourceManager.GetString("PropertyChartPalette", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the set of colors used on the chart..
        /// </summary>
        internal static string PropertyChartPaletteDescription {
            get {
                return ResourceManager.GetString("PropertyChartPaletteDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subtype.
        /// </summary>
        internal static string PropertyChartSubtype {
            get {
                return ResourceManager.GetString("PropertyChartSubtype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the subtype of the selected chart type..
        /// </summary>
        internal static string PropertyChartSubtypeDescription {
            get {
                return ResourceManager.GetString("PropertyChartSubtypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string PropertyChartTitle {
            get {
                return ResourceManager.GetString("PropertyChartTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turns on and off the title of the chart..
        /// </summary>
        internal static string PropertyChartTitleDescription {
            get {
                return ResourceManager.GetString("PropertyChartTitleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string PropertyChartType {
            get {
                return ResourceManager.GetString("PropertyChartType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the type of chart for rendering..
        /// </summary>
        internal static string PropertyChartTypeDescription {
            get {
                return ResourceManager.GetString("PropertyChartTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CheckStyle.
        /// </summary>
        internal static string PropertyCheckStyle {
            get {
                return ResourceManager.GetString("PropertyCheckStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The checkmark style to use for Excel spreadsheets..
        /// </summary>
        internal static string PropertyCheckStyleDescription {
            get {
                return ResourceManager.GetString("PropertyCheckStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Classes.
        /// </summary>
        internal static string PropertyClasses {
            get {
                return ResourceManager.GetString("PropertyClasses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The CSS style classes required by the items rendering..
        /// </summary>
        internal static string PropertyClassesDescription {
            get {
                return ResourceManager.GetString("PropertyClassesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CodeModules.
        /// </summary>
        internal static string PropertyCodeModules {
            get {
                return ResourceManager.GetString("PropertyCodeModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An array of code script modules required by the report..
        /// </summary>
        internal static string PropertyCodeModulesDescription {
            get {
                return ResourceManager.GetString("PropertyCodeModulesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        internal static string PropertyColor {
            get {
                return ResourceManager.GetString("PropertyColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The foreground color of the element..
        /// </summary>
        internal static string PropertyColorDescription {
            get {
                return ResourceManager.GetString("PropertyColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Columns.
        /// </summary>
        internal static string PropertyColumns {
            get {
                return ResourceManager.GetString("PropertyColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the number of columns the text must span..
        /// </summary>
        internal static string PropertyColumnsDescription {
            get {
                return ResourceManager.GetString("PropertyColumnsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column Spacing.
        /// </summary>
        internal static string PropertyColumnSpacing {
            get {
                return ResourceManager.GetString("PropertyColumnSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The distance between column definitions of the text..
        /// </summary>
        internal static string PropertyColumnSpacingDescription {
            get {
                return ResourceManager.GetString("PropertyColumnSpacingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column Width.
        /// </summary>
        internal static string PropertyColumnWidth {
            get {
                return ResourceManager.GetString("PropertyColumnWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The width of each column..
        /// </summary>
        internal static string PropertyColumnWidthDescription {
            get {
                return ResourceManager.GetString("PropertyColumnWidthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to White Space Handling.
        /// </summary>
        internal static string PropertyConsumeWhiteSpace {
            get {
                return ResourceManager.GetString("PropertyConsumeWhiteSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines if leading and trailing spaces, tabs and new line characters should be ignored..
        /// </summary>
        internal static string PropertyConsumeWhiteSpaceDescription {
            get {
                return ResourceManager.GetString("PropertyConsumeWhiteSpaceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        internal static string PropertyContentText {
            get {
                return ResourceManager.GetString("PropertyContentText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The main content of the element..
        /// </summary>
        internal static string PropertyContentTextDescription {
            get {
                return ResourceManager.GetString("PropertyContentTextDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CssClassNames.
        /// </summary>
        internal static string PropertyCssClassNames {
            get {
                return ResourceManager.GetString("PropertyCssClassNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSS class styles to be applied when HTML rendering..
        /// </summary>
        internal static string PropertyCssClassNamesDescription {
            get {
                return ResourceManager.GetString("PropertyCssClassNamesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataElementName.
        /// </summary>
        internal static string PropertyDataElementName {
            get {
                return ResourceManager.GetString("PropertyDataElementName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the XML element name to use when data is exported.
        ///
        ///The name of the element to use in the XML output..
        /// </summary>
        internal static string PropertyDataElementNameDescription {
            get {
                return ResourceManager.GetString("PropertyDataElementNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataElementOutput.
        /// </summary>
        internal static string PropertyDataElementOutput {
            get {
                return ResourceManager.GetString("PropertyDataElementOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to include or omit the specified element from the element lists and collections that are produced when a report is rendered..
        /// </summary>
        internal static string PropertyDataElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDataElementOutputDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataElementStyle.
        /// </summary>
        internal static string PropertyDataElementStyle {
            get {
                return ResourceManager.GetString("PropertyDataElementStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how the XML renderer names the XML elements it creates for the report items..
        /// </summary>
        internal static string PropertyDataElementStyleDescription {
            get {
                return ResourceManager.GetString("PropertyDataElementStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataInstanceElementOutput.
        /// </summary>
        internal static string PropertyDataInstanceElementOutput {
            get {
                return ResourceManager.GetString("PropertyDataInstanceElementOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether to include or omit the instance of the specified element from the element lists and collections that are produced when a report is rendered..
        /// </summary>
        internal static string PropertyDataInstanceElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDataInstanceElementOutputDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataInstanceName.
        /// </summary>
        internal static string PropertyDataInstanceName {
            get {
                return ResourceManager.GetString("PropertyDataInstanceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allows a report to specify a unique name that the consuming application can use to look up data output..
        /// </summary>
        internal static string PropertyDataInstanceNameDescription {
            get {
                return ResourceManager.GetString("PropertyDataInstanceNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataSchema.
        /// </summary>
        internal static string PropertyDataSchema {
            get {
                return ResourceManager.GetString("PropertyDataSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The XSD entity that defines the structure of the report..
        /// </summary>
        internal static string PropertyDataSchemaDescription {
            get {
                return ResourceManager.GetString("PropertyDataSchemaDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataSetName.
        /// </summary>
        internal static string PropertyDataSetName {
            get {
                return ResourceManager.GetString("PropertyDataSetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the dataset that supplies data to this data region..
        /// </summary>
        internal static string PropertyDataSetNameDescription {
            get {
                return ResourceManager.GetString("PropertyDataSetNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string PropertyDatasetParameterName {
            get {
                return ResourceManager.GetString("PropertyDatasetParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unique identifier for a dataset parameter..
        /// </summary>
        internal static string PropertyDatasetParameterNameDescription {
            get {
                return ResourceManager.GetString("PropertyDatasetParameterNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        internal static string PropertyDataSetParameters {
            get {
                return ResourceManager.GetString("PropertyDataSetParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The parameters to include in the result..
        /// </summary>
        internal static string PropertyDataSetParametersDescription {
            get {
                return ResourceManager.GetString("PropertyDataSetParametersDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string PropertyDatasetParameterValue {
            get {
                return ResourceManager.GetString("PropertyDatasetParameterValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An expression evaluated to produce a parameter value..
        /// </summary>
        internal static string PropertyDatasetParameterValueDescription {
            get {
                return ResourceManager.GetString("PropertyDatasetParameterValueDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DataTransform.
        /// </summary>
        internal static string PropertyDataTransform {
            get {
                return ResourceManager.GetString("PropertyDataTransform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The XSLT transform to use to transform the xml data before the report is rendered..
        /// </summary>
        internal static string PropertyDataTransformDescription {
            get {
                return ResourceManager.GetString("PropertyDataTransformDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string PropertyDescription {
            get {
                return ResourceManager.GetString("PropertyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A text description of the report..
        /// </summary>
        internal static string PropertyDescriptionDescription {
            get {
                return ResourceManager.GetString("PropertyDescriptionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DetailDataCollectionName.
        /// </summary>
        internal static string PropertyDetailDataCollectionName {
            get {
                return ResourceManager.GetString("PropertyDetailDataCollectionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name to use for the XML collection that contains the rendered elements..
        /// </summary>
        internal static string PropertyDetailDataCollectionNameDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataCollectionNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DetailDataElementName.
        /// </summary>
        internal static string PropertyDetailDataElementName {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name to use for the XML element that is emitted in a collection of data..
        /// </summary>
        internal static string PropertyDetailDataElementNameDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DetailDataElementOutput.
        /// </summary>
        internal static string PropertyDetailDataElementOutput {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the XML that is emitted in a collection of reports data is wrapped in an element..
        /// </summary>
        internal static string PropertyDetailDataElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementOutputDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Details.
        /// </summary>
        internal static string PropertyDetails {
            get {
                return ResourceManager.GetString("PropertyDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opens the Detail Dialog box..
        /// </summary>
        internal static string PropertyDetailsDescription {
            get {
                return ResourceManager.GetString("PropertyDetailsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension Lines.
        /// </summary>
        internal static string PropertyDimensionLines {
            get {
                return ResourceManager.GetString("PropertyDimensionLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displays lines at varying intervals on the x-axis..
        /// </summary>
        internal static string PropertyDimensionLinesDescription {
            get {
                return ResourceManager.GetString("PropertyDimensionLinesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direction.
        /// </summary>
        internal static string PropertyDirection {
            get {
                return ResourceManager.GetString("PropertyDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the direction in which categories are drawn on the x-axis..
        /// </summary>
        internal static string PropertyDirectionDescription {
            get {
                return ResourceManager.GetString("PropertyDirectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the character to use as a place holder for invisible data regions..
        /// </summary>
        internal static string PropertyDisplayFillCharactersDescription {
            get {
                return ResourceManager.GetString("PropertyDisplayFillCharactersDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DisplayFillCharacters.
        /// </summary>
        internal static string PropertyDisplayFillCharacterse {
            get {
                return ResourceManager.GetString("PropertyDisplayFillCharacterse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DisplayPageNumber.
        /// </summary>
        internal static string PropertyDisplayPageNumber {
            get {
                return ResourceManager.GetString("PropertyDisplayPageNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whether Web Viewer will show the page number (pages need to be pagenated to true)..
        /// </summary>
        internal static string PropertyDisplayPageNumberDescription {
            get {
                return ResourceManager.GetString("PropertyDisplayPageNumberDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Map.
        /// </summary>
        internal static string PropertyDocumentMap {
            get {
                return ResourceManager.GetString("PropertyDocumentMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Document Map type. Valid values are None, Manual..
        /// </summary>
        internal static string PropertyDocumentMapDescription {
            get {
                return ResourceManager.GetString("PropertyDocumentMapDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Draw Grid.
        /// </summary>
        internal static string PropertyDrawGrid {
            get {
                return ResourceManager.GetString("PropertyDrawGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the report will display gridlines..
        /// </summary>
        internal static string PropertyDrawGridDescription {
            get {
                return ResourceManager.GetString("PropertyDrawGridDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EmbeddedImages.
        /// </summary>
        internal static string PropertyEmbeddedImages {
            get {
                return ResourceManager.GetString("PropertyEmbeddedImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The embedded image controls that are linked to external image resources in a report..
        /// </summary>
        internal static string PropertyEmbeddedImagesDescription {
            get {
                return ResourceManager.GetString("PropertyEmbeddedImagesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enables/disables grid mode in the report..
        /// </summary>
        internal static string PropertyEnableGridModeDescription {
            get {
                return ResourceManager.GetString("PropertyEnableGridModeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EncodeMailMergeFields.
        /// </summary>
        internal static string PropertyEncodeMailMergeFields {
            get {
                return ResourceManager.GetString("PropertyEncodeMailMergeFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether or not the Mail Merge Field values should be Encoded..
        /// </summary>
        internal static string PropertyEncodeMailMergeFieldsDescription {
            get {
                return ResourceManager.GetString("PropertyEncodeMailMergeFieldsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Point.
        /// </summary>
        internal static string PropertyEndPoint {
            get {
                return ResourceManager.GetString("PropertyEndPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Endpoint of the line..
        /// </summary>
        internal static string PropertyEndPointDescription {
            get {
                return ResourceManager.GetString("PropertyEndPointDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression.
        /// </summary>
        internal static string PropertyExpression {
            get {
                return ResourceManager.GetString("PropertyExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The expression to resolve and display in the element..
        /// </summary>
        internal static string PropertyExpressionDescription {
            get {
                return ResourceManager.GetString("PropertyExpressionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FillPage.
        /// </summary>
        internal static string PropertyFillPage {
            get {
                return ResourceManager.GetString("PropertyFillPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the report should fill the page or not..
        /// </summary>
        internal static string PropertyFillPageDescription {
            get {
                return ResourceManager.GetString("PropertyFillPageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FilterExpression.
        /// </summary>
        internal static string PropertyFilterExpression {
            get {
                return ResourceManager.GetString("PropertyFilterExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An expression that indicates whether or not the dataset values can be included in the report..
        /// </summary>
        internal static string PropertyFilterExpressionDescription {
            get {
                return ResourceManager.GetString("PropertyFilterExpressionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FilterValues.
        /// </summary>
        internal static string PropertyFilterValues {
            get {
                return ResourceManager.GetString("PropertyFilterValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The list of expression values to be referenced in the filter expression..
        /// </summary>
        internal static string PropertyFilterValuesDescription {
            get {
                return ResourceManager.GetString("PropertyFilterValuesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FixedLayout.
        /// </summary>
        internal static string PropertyFixedLayout {
            get {
                return ResourceManager.GetString("PropertyFixedLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the rendering of the report is based on the sizes of the initial report items rather than their arrangement on the rendering surface..
        /// </summary>
        internal static string PropertyFixedLayoutDescription {
            get {
                return ResourceManager.GetString("PropertyFixedLayoutDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FixedSize.
        /// </summary>
        internal static string PropertyFixedSize {
            get {
                return ResourceManager.GetString("PropertyFixedSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size of header lines..
        /// </summary>
        internal static string PropertyFixedSizeDescription {
            get {
                return ResourceManager.GetString("PropertyFixedSizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        internal static string PropertyFont {
            get {
                return ResourceManager.GetString("PropertyFont", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the font for the text label..
        /// </summary>
        internal static string PropertyFontDescription {
            get {
                return ResourceManager.GetString("PropertyFontDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font Family.
        /// </summary>
        internal static string PropertyFontFamily {
            get {
                return ResourceManager.GetString("PropertyFontFamily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        internal static string PropertyFontSize {
            get {
                return ResourceManager.GetString("PropertyFontSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Style.
        /// </summary>
        internal static string PropertyFontStyle {
            get {
                return ResourceManager.GetString("PropertyFontStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weight.
        /// </summary>
        internal static string PropertyFontWeight {
            get {
                return ResourceManager.GetString("PropertyFontWeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer.
        /// </summary>
        internal static string PropertyFooter {
            get {
                return ResourceManager.GetString("PropertyFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opens the Footer Dialog box..
        /// </summary>
        internal static string PropertyFooterDescription {
            get {
                return ResourceManager.GetString("PropertyFooterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Format.
        /// </summary>
        internal static string PropertyFormat {
            get {
                return ResourceManager.GetString("PropertyFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how the value of the expression is displayed..
        /// </summary>
        internal static string PropertyFormatDescription {
            get {
                return ResourceManager.GetString("PropertyFormatDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frozen Columns.
        /// </summary>
        internal static string PropertyFrozenColumns {
            get {
                return ResourceManager.GetString("PropertyFrozenColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how many columns should be frozen..
        /// </summary>
        internal static string PropertyFrozenColumnsDescription {
            get {
                return ResourceManager.GetString("PropertyFrozenColumnsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frozen Rows.
        /// </summary>
        internal static string PropertyFrozenRows {
            get {
                return ResourceManager.GetString("PropertyFrozenRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how many rows should be frozen..
        /// </summary>
        internal static string PropertyFrozenRowsDescription {
            get {
                return ResourceManager.GetString("PropertyFrozenRowsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GridMode.
        /// </summary>
        internal static string PropertyGridMode {
            get {
                return ResourceManager.GetString("PropertyGridMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid mode in the report..
        /// </summary>
        internal static string PropertyGridModeDescription {
            get {
                return ResourceManager.GetString("PropertyGridModeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid Spacing.
        /// </summary>
        internal static string PropertyGridSpacing {
            get {
                return ResourceManager.GetString("PropertyGridSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Amount of space around each report item..
        /// </summary>
        internal static string PropertyGridSpacingDescription {
            get {
                return ResourceManager.GetString("PropertyGridSpacingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        internal static string PropertyGroup {
            get {
                return ResourceManager.GetString("PropertyGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The group boundaries..
        /// </summary>
        internal static string PropertyGroupDescription {
            get {
                return ResourceManager.GetString("PropertyGroupDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        internal static string PropertyGrouping {
            get {
                return ResourceManager.GetString("PropertyGrouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opens the Grouping Dialog box..
        /// </summary>
        internal static string PropertyGroupingDescription {
            get {
                return ResourceManager.GetString("PropertyGroupingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GroupingSorting.
        /// </summary>
        internal static string PropertyGroupingSorting {
            get {
                return ResourceManager.GetString("PropertyGroupingSorting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opens the GroupingSorting Dialog box..
        /// </summary>
        internal static string PropertyGroupingSortingDescription {
            get {
                return ResourceManager.GetString("PropertyGroupingSortingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use Bands as Row Headers.
        /// </summary>
        internal static string PropertyGroupsBeforeRowHeaders {
            get {
                return ResourceManager.GetString("PropertyGroupsBeforeRowHeaders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how many root groups to show before row headers instead of above the Tablix as column headers..
        /// </summary>
        internal static string PropertyGroupsBeforeRowHeadersDescription {
            get {
                return ResourceManager.GetString("PropertyGroupsBeforeRowHeadersDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GrowDirection.
        /// </summary>
        internal static string PropertyGrowDirection {
            get {
                return ResourceManager.GetString("PropertyGrowDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The direction for growth shown..
        /// </summary>
        internal static string PropertyGrowDirectionDescription {
            get {
                return ResourceManager.GetString("PropertyGrowDirectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header.
        /// </summary>
        internal static string PropertyHeader {
            get {
                return ResourceManager.GetString("PropertyHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the text to display..
        /// </summary>
        internal static string PropertyHeaderDescription {
            get {
                return ResourceManager.GetString("PropertyHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HeadingLevel.
        /// </summary>
        internal static string PropertyHeadingLevel {
            get {
                return ResourceManager.GetString("PropertyHeadingLevel", resourceCulture);
            }
        }
    }
}
