namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Shrink To Fit.
        /// </summary>
        internal static string PropertyShrinkToFit {
            get {
                return ResourceManager.GetString("PropertyShrinkToFit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decreases the font size when the text size is too large to fit into the text box. DateTime values are not affected..
        /// </summary>
        internal static string PropertyShrinkToFitDescription {
            get {
                return ResourceManager.GetString("PropertyShrinkToFitDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        internal static string PropertySize {
            get {
                return ResourceManager.GetString("PropertySize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        internal static string PropertySizeAuto {
            get {
                return ResourceManager.GetString("PropertySizeAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the size of the picture should be automatically determined by the actual document content size.
        /// </summary>
        internal static string PropertySizeAutoDescription {
            get {
                return ResourceManager.GetString("PropertySizeAutoDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The height of the Image element. Percent not supported..
        /// </summary>
        internal static string PropertySizeDescription {
            get {
                return ResourceManager.GetString("PropertySizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size Source.
        /// </summary>
        internal static string PropertySizeSource {
            get {
                return ResourceManager.GetString("PropertySizeSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether Width and Height are determined by the picture embedded in the report or by external source.
        ///
        ///Can be EmbeddedImage, Database, External..
        /// </summary>
        internal static string PropertySizeSourceDescription {
            get {
                return ResourceManager.GetString("PropertySizeSourceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size Unit.
        /// </summary>
        internal static string PropertySizeUnit {
            get {
                return ResourceManager.GetString("PropertySizeUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the size unit of Width and Height is pixels or inches.
        /// </summary>
        internal static string PropertySizeUnitDescription {
            get {
                return ResourceManager.GetString("PropertySizeUnitDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sizing.
        /// </summary>
        internal static string PropertySizing {
            get {
                return ResourceManager.GetString("PropertySizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines how the image will be sized on the report (i.e. Clip, AutoSize, Fit, or Crop).
        /// </summary>
        internal static string PropertySizingDescription {
            get {
                return ResourceManager.GetString("PropertySizingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snap to Grid.
        /// </summary>
        internal static string PropertySnapToGrid {
            get {
                return ResourceManager.GetString("PropertySnapToGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines if components are resized or moved to snap to the closest grid position.
        /// </summary>
        internal static string PropertySnapToGridDescription {
            get {
                return ResourceManager.GetString("PropertySnapToGridDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snap to Lines.
        /// </summary>
        internal static string PropertySnapToLines {
            get {
                return ResourceManager.GetString("PropertySnapToLines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines if components are resized or moved to snap to the closest lines&apos; position. It has higher priority than Snap to Grid.
        /// </summary>
        internal static string PropertySnapToLinesDescription {
            get {
                return ResourceManager.GetString("PropertySnapToLinesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort.
        /// </summary>
        internal static string PropertySort {
            get {
                return ResourceManager.GetString("PropertySort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the set of grouping sort expressions.
        /// </summary>
        internal static string PropertySortDescription {
            get {
                return ResourceManager.GetString("PropertySortDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Expressions.
        /// </summary>
        internal static string PropertySortExpressions {
            get {
                return ResourceManager.GetString("PropertySortExpressions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort On and Sort Direction pair.
        /// </summary>
        internal static string PropertySortExpressionsDescription {
            get {
                return ResourceManager.GetString("PropertySortExpressionsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        internal static string PropertySource {
            get {
                return ResourceManager.GetString("PropertySource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the image is embedded in the report, in a database, or stored in an external location specified by the Value property.
        /// </summary>
        internal static string PropertySourceDescription {
            get {
                return ResourceManager.GetString("PropertySourceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Style.
        /// </summary>
        internal static string PropertyStyle {
            get {
                return ResourceManager.GetString("PropertyStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the localizable style properties.
        /// </summary>
        internal static string PropertyStyleDescription {
            get {
                return ResourceManager.GetString("PropertyStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string PropertyStyleName {
            get {
                return ResourceManager.GetString("PropertyStyleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The style name of an element.
        /// </summary>
        internal static string PropertyStyleNameDescription {
            get {
                return ResourceManager.GetString("PropertyStyleNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StyleSheet.
        /// </summary>
        internal static string PropertyStyleSheet {
            get {
                return ResourceManager.GetString("PropertyStyleSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allows you to determine whether report styles are to be substituted by styles of a parent report.
        /// </summary>
        internal static string PropertyStyleSheetDescription {
            get {
                return ResourceManager.GetString("PropertyStyleSheetDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Substitute Theme On Subreport.
        /// </summary>
        internal static string PropertySubstituteThemeOnSubreport {
            get {
                return ResourceManager.GetString("PropertySubstituteThemeOnSubreport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the master report theme or its own themes are used for this subreport.
        /// </summary>
        internal static string PropertySubstituteThemeOnSubreportDescription {
            get {
                return ResourceManager.GetString("PropertySubstituteThemeOnSubreportDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tab Index.
        /// </summary>
        internal static string PropertyTabIndex {
            get {
                return ResourceManager.GetString("PropertyTabIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tab order of the current report item relative to other report items on the page..
        /// </summary>
        internal static string PropertyTabIndexDescription {
            get {
                return ResourceManager.GetString("PropertyTabIndexDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Group.
        /// </summary>
        internal static string PropertyTableGroup {
            get {
                return ResourceManager.GetString("PropertyTableGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A group object.
        /// </summary>
        internal static string PropertyTableGroupDescription {
            get {
                return ResourceManager.GetString("PropertyTableGroupDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Groups.
        /// </summary>
        internal static string PropertyTableGroups {
            get {
                return ResourceManager.GetString("PropertyTableGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the set of table groups..
        /// </summary>
        internal static string PropertyTableGroupsDescription {
            get {
                return ResourceManager.GetString("PropertyTableGroupsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Template.
        /// </summary>
        internal static string PropertyTemplate {
            get {
                return ResourceManager.GetString("PropertyTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Align.
        /// </summary>
        internal static string PropertyTextAlign {
            get {
                return ResourceManager.GetString("PropertyTextAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the default horizontal alignment of the text within the element. It can be overridden by the expression that determines the value of the TextAlign style.
        /// </summary>
        internal static string PropertyTextAlignDescription {
            get {
                return ResourceManager.GetString("PropertyTextAlignDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Decoration.
        /// </summary>
        internal static string PropertyTextDecoration {
            get {
                return ResourceManager.GetString("PropertyTextDecoration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether some text will have decorations like underline, line-through or overline.
        /// </summary>
        internal static string PropertyTextDecorationDescription {
            get {
                return ResourceManager.GetString("PropertyTextDecorationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Indent.
        /// </summary>
        internal static string PropertyTextIndent {
            get {
                return ResourceManager.GetString("PropertyTextIndent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The spacing between the text lines, for example, double or sesquialteral..
        /// </summary>
        internal static string PropertyTextIndentDescription {
            get {
                return ResourceManager.GetString("PropertyTextIndentDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Justify.
        /// </summary>
        internal static string PropertyTextJustify {
            get {
                return ResourceManager.GetString("PropertyTextJustify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the text is aligned to both the left and right edge.
        /// </summary>
        internal static string PropertyTextJustifyDescription {
            get {
                return ResourceManager.GetString("PropertyTextJustifyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Orientation.
        /// </summary>
        internal static string PropertyTextOrientation {
            get {
                return ResourceManager.GetString("PropertyTextOrientation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the text orientation is 0, 90 or 270 degrees..
        /// </summary>
        internal static string PropertyTextOrientationDescription {
            get {
                return ResourceManager.GetString("PropertyTextOrientationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Style.
        /// </summary>
        internal static string PropertyTextStyle {
            get {
                return ResourceManager.GetString("PropertyTextStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The text mode of the text box. No styles allowed, Plaintext mode only..
        /// </summary>
        internal static string PropertyTextStyleDescription {
            get {
                return ResourceManager.GetString("PropertyTextStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Themes.
        /// </summary>
        internal static string PropertyThemes {
            get {
                return ResourceManager.GetString("PropertyThemes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Theme list..
        /// </summary>
        internal static string PropertyThemesDescription {
            get {
                return ResourceManager.GetString("PropertyThemesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3D Properties.
        /// </summary>
        internal static string PropertyThreeDProperties {
            get {
                return ResourceManager.GetString("PropertyThreeDProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the 3D properties of the chart.
        /// </summary>
        internal static string PropertyThreeDPropertiesDescription {
            get {
                return ResourceManager.GetString("PropertyThreeDPropertiesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If the map has no placeholders, an exception will be thrown..
        /// </summary>
        internal static string PropertyThrowIfPlaceHoldersEmptyDescription {
            get {
                return ResourceManager.GetString("PropertyThrowIfPlaceHoldersEmptyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ThrowIfPlaceHoldersEmpty.
        /// </summary>
        internal static string PropertyThrowIfPlaceHoldersEmptyName {
            get {
                return ResourceManager.GetString("PropertyThrowIfPlaceHoldersEmptyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string PropertyTitle {
            get {
                return ResourceManager.GetString("PropertyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the title of the chart.
        /// </summary>
        internal static string PropertyTitleDescription {
            get {
                return ResourceManager.GetString("PropertyTitleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title Position.
        /// </summary>
        internal static string PropertyTitlePosition {
            get {
                return ResourceManager.GetString("PropertyTitlePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the position of the title in reference to the chart plot area. 
        ///
        ///Values: Left, Right, Top, Bottom. Default value: Top..
        /// </summary>
        internal static string PropertyTitlePositionDescription {
            get {
                return ResourceManager.GetString("PropertyTitlePositionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title Style.
        /// </summary>
        internal static string PropertyTitleStyle {
            get {
                return ResourceManager.GetString("PropertyTitleStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies title styles such as font color and size.
        /// </summary>
        internal static string PropertyTitleStyleDescription {
            get {
                return ResourceManager.GetString("PropertyTitleStyleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Image.
        /// </summary>
        internal static string PropertyToggleImage {
            get {
                return ResourceManager.GetString("PropertyToggleImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the image is used as the toggle for expanding and collapsing grouped data rows or columns in the Tablix layout.
        /// </summary>
        internal static string PropertyToggleImageDescription {
            get {
                return ResourceManager.GetString("PropertyToggleImageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string PropertyType {
            get {
                return ResourceManager.GetString("PropertyType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The type of an element..
        /// </summary>
        internal static string PropertyTypeDescription {
            get {
                return ResourceManager.GetString("PropertyTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unicode Bidi.
        /// </summary>
        internal static string PropertyUnicodeBiDi {
            get {
                return ResourceManager.GetString("PropertyUnicodeBiDi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Truncates strings at nulls when a string is saved as the English-only Char instead of as StringWChar(at the standard Unicode two-byte character)..
        /// </summary>
        internal static string PropertyUnicodeBiDiDescription {
            get {
                return ResourceManager.GetString("PropertyUnicodeBiDiDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unpivot Data.
        /// </summary>
        internal static string PropertyUnpivotData {
            get {
                return ResourceManager.GetString("PropertyUnpivotData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upright In Vertical Text.
        /// </summary>
        internal static string PropertyUprightInVerticalText {
            get {
                return ResourceManager.GetString("PropertyUprightInVerticalText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the portion of text wider than one character must be drawn upright when the text direction is horizontal-tb (horizontal English text set from left to right). Can be True or False. Default value: False.
        /// </summary>
        internal static string PropertyUprightInVerticalTextDescription {
            get {
                return ResourceManager.GetString("PropertyUprightInVerticalTextDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Sort.
        /// </summary>
        internal static string PropertyUserSort {
            get {
                return ResourceManager.GetString("PropertyUserSort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the user sorting expression.
        /// </summary>
        internal static string PropertyUserSortDescription {
            get {
                return ResourceManager.GetString("PropertyUserSortDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string PropertyValue {
            get {
                return ResourceManager.GetString("PropertyValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value of an element..
        /// </summary>
        internal static string PropertyValueDescription {
            get {
                return ResourceManager.GetString("PropertyValueDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Values.
        /// </summary>
        internal static string PropertyValues {
            get {
                return ResourceManager.GetString("PropertyValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Picklist of values (functions may be used, for example, =Constants.Pie).
        /// </summary>
        internal static string PropertyValuesDescription {
            get {
                return ResourceManager.GetString("PropertyValuesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical Align.
        /// </summary>
        internal static string PropertyVerticalAlign {
            get {
                return ResourceManager.GetString("PropertyVerticalAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the default vertical alignment of the text within the element. It can be overridden by the expression that determines the value of the VerticalAlign style..
        /// </summary>
        internal static string PropertyVerticalAlignDescription {
            get {
                return ResourceManager.GetString("PropertyVerticalAlignDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visibility.
        /// </summary>
        internal static string PropertyVisibility {
            get {
                return ResourceManager.GetString("PropertyVisibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the element is visible or hidden..
        /// </summary>
        internal static string PropertyVisibilityDescription {
            get {
                return ResourceManager.GetString("PropertyVisibilityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        internal static string PropertyWidth {
            get {
                return ResourceManager.GetString("PropertyWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The width of an element. Percent not supported..
        /// </summary>
        internal static string PropertyWidthDescription {
            get {
                return ResourceManager.GetString("PropertyWidthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrap Mode.
        /// </summary>
        internal static string PropertyWrapMode {
            get {
                return ResourceManager.GetString("PropertyWrapMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the text is wrapped if the length is greater than the box width.
        /// </summary>
        internal static string PropertyWrapModeDescription {
            get {
                return ResourceManager.GetString("PropertyWrapModeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrapping.
        /// </summary>
        internal static string PropertyWrapping {
            get {
                return ResourceManager.GetString("PropertyWrapping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines whether the text is wrapped when rendered..
        /// </summary>
        internal static string PropertyWrappingDescription {
            get {
                return ResourceManager.GetString("PropertyWrappingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Writing Mode.
        /// </summary>
        internal static string PropertyWritingMode {
            get {
                return ResourceManager.GetString("PropertyWritingMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the direction and the line set of setting letters, e.g. histrop..
        /// </summary>
        internal static string PropertyWritingModeDescription {
            get {
                return ResourceManager.GetString("PropertyWritingModeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X Axis.
        /// </summary>
        internal static string PropertyXAxis {
            get {
                return ResourceManager.GetString("PropertyXAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the X Axis of the chart.
        /// </summary>
        internal static string PropertyXAxisDescription {
            get {
                return ResourceManager.GetString("PropertyXAxisDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y Axis.
        /// </summary>
        internal static string PropertyYAxis {
            get {
                return ResourceManager.GetString("PropertyYAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the Y Axis of the chart.
        /// </summary>
        internal static string PropertyYAxisDescription {
            get {
                return ResourceManager.GetString("PropertyYAxisDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ZIndex.
        /// </summary>
        internal static string PropertyZIndex {
            get {
                return ResourceManager.GetString("PropertyZIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to It specifies an element relative to other elements in the current layout if it is out of a defined style. The large value ZIndex is brought to the top; the smaller ZIndex element will be hidden behind the larger one. For example, if there are Rectangle and Textbox on the layout with ZIndex values of &quot;-1&quot; and &quot;1&quot; respectively, the Textbox will be displayed..
        /// </summary>
        internal static string PropertyZIndexDescription {
            get {
                return ResourceManager.GetString("PropertyZIndexDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AR.Json Query Designer.
        /// </summary>
        internal static string QueryDesignerTitleJson {
            get {
                return ResourceManager.GetString("QueryDesignerTitleJson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AR.Xml Query Designer.
        /// </summary>
        internal static string QueryDesignerTitleXml {
            get {
                return ResourceManager.GetString("QueryDesignerTitleXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the parameter range values to use for NOT or BETWEEN operation of the parameter..
        /// </summary>
        internal static string RangeOptionDesigner_Title_Description {
            get {
                return ResourceManager.GetString("RangeOptionDesigner_Title_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value2.
        /// </summary>
        internal static string RangeOptionDesigner_Title_DisplayName {
            get {
                return ResourceManager.GetString("RangeOptionDesigner_Title_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The default value from which to start..
        /// </summary>
        internal static string RangeOptionDesigner_To_Description {
            get {
                return ResourceManager.GetString("RangeOptionDesigner_To_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        internal static string RangeOptionDesigner_To_DisplayName {
            get {
                return ResourceManager.GetString("RangeOptionDesigner_To_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Code.
        /// </summary>
        internal static string ReportCustomCode {
            get {
                return ResourceManager.GetString("ReportCustomCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the report-scoped code defined by the report author..
        /// </summary>
        internal static string ReportCustomCodeDescription {
            get {
                return ResourceManager.GetString("ReportCustomCodeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A collection of data providers that the viewer can use to get the updated query results.
        /// </summary>
        internal static string ReportDesignerProperties_ReportSlicers_Description {
            get {
                return ResourceManager.GetString("ReportDesignerProperties_ReportSlicers_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Slicers.
        /// </summary>
        internal static string ReportDesignerProperties_ReportSlicers_DisplayName {
            get {
                return ResourceManager.GetString("ReportDesignerProperties_ReportSlicers_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Section....
        /// </summary>
        internal static string ReportMenuAddReportSection {
            get {
                return ResourceManager.GetString("ReportMenuAddReportSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Master Report....
        /// </summary>
        internal static string ReportMenuChangeMasterReport {
            get {
                return ResourceManager.GetString("ReportMenuChangeMasterReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed Page Layout Properties.
        /// </summary>
        internal static string ReportMenuFixedLayoutProperties {
            get {
                return ResourceManager.GetString("ReportMenuFixedLayoutProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Footer.
        /// </summary>
        internal static string ReportMenuPageFooter {
            get {
                return ResourceManager.GetString("ReportMenuPageFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Header.
        /// </summary>
        internal static string ReportMenuPageHeader {
            get {
                return ResourceManager.GetString("ReportMenuPageHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Images....
        /// </summary>
        internal static string ReportMenuReportImages {
            get {
                return ResourceManager.GetString("ReportMenuReportImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Parameters....
        /// </summary>
        internal static string ReportMenuReportParams {
            get {
                return ResourceManager.GetString("ReportMenuReportParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Parts....
        /// </summary>
        internal static string ReportMenuReportParts {
            get {
                return ResourceManager.GetString("ReportMenuReportParts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Properties.
        /// </summary>
        internal static string ReportMenuReportProperties {
            get {
                return ResourceManager.GetString("ReportMenuReportProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Slicers....
        /// </summary>
        internal static string ReportMenuReportSlicers {
            get {
                return ResourceManager.GetString("ReportMenuReportSlicers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set as Master Report.
        /// </summary>
        internal static string ReportMenuSetMasterReport {
            get {
                return ResourceManager.GetString("ReportMenuSetMasterReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Style Sheet....
        /// </summary>
        internal static string ReportMenuStyleSheetEditor {
            get {
                return ResourceManager.GetString("ReportMenuStyleSheetEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        internal static string ReportMenuView {
            get {
                return ResourceManager.GetString("ReportMenuView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the description of the report part..
        /// </summary>
        internal static string ReportPart_Description_Description {
            get {
                return ResourceManager.GetString("ReportPart_Description_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ReportPart_Description_DisplayName {
            get {
                return ResourceManager.GetString("ReportPart_Description_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the name of the report part when it displays in the Report Part Gallery..
        /// </summary>
        internal static string ReportPart_DisplayName_Description {
            get {
                return ResourceManager.GetString("ReportPart_DisplayName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display Name.
        /// </summary>
        internal static string ReportPart_DisplayName_DisplayName {
            get {
                return ResourceManager.GetString("ReportPart_DisplayName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the report part in the report definition..
        /// </summary>
        internal static string ReportPart_Name_Description {
            get {
                return ResourceManager.GetString("ReportPart_Name_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ReportPart_Name_DisplayName {
            get {
                return ResourceManager.GetString("ReportPart_Name_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the name of the report item that the ReportPart replaces the default part in a report..
        /// </summary>
        internal static string ReportPart_ReportItemName_Description {
            get {
                return ResourceManager.GetString("ReportPart_ReportItemName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of Item to Replace.
        /// </summary>
        internal static string ReportPart_ReportItemName_DisplayName {
            get {
                return ResourceManager.GetString("ReportPart_ReportItemName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shrink To Fit.
        /// </summary>
        internal static string ReportPart_SizeMode_Description {
            get {
                return ResourceManager.GetString("ReportPart_SizeMode_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size Mode.
        /// </summary>
        internal static string ReportPart_SizeMode_DisplayName {
            get {
                return ResourceManager.GetString("ReportPart_SizeMode_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the category type of the report part property. Valid values are: General, Data, Group, Fill, Font, Text Box, Bar or Column..
        /// </summary>
        internal static string ReportPartProperty_Category_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_Category_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        internal static string ReportPartProperty_Category_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_Category_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the default value for the report part property..
        /// </summary>
        internal static string ReportPartProperty_DefaultValue_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_DefaultValue_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default Value.
        /// </summary>
        internal static string ReportPartProperty_DefaultValue_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_DefaultValue_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the description of the report part property..
        /// </summary>
        internal static string ReportPartProperty_Description_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_Description_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ReportPartProperty_Description_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_Description_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the name of the report part property that displays in the BI Authoring UI..
        /// </summary>
        internal static string ReportPartProperty_DisplayName_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_DisplayName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display Name.
        /// </summary>
        internal static string ReportPartProperty_DisplayName_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_DisplayName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the name of the report part property..
        /// </summary>
        internal static string ReportPartProperty_Name_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_Name_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ReportPartProperty_Name_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_Name_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the category type of data for the report part property. Valid values are: Text, Number, Datetime, Boolean, Textbox, Image..
        /// </summary>
        internal static string ReportPartProperty_PropertyType_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_PropertyType_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property Type.
        /// </summary>
        internal static string ReportPartProperty_PropertyType_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_PropertyType_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Describes the type of the report part property. Valid values are: Style, Data..
        /// </summary>
        internal static string ReportPartProperty_Type_Description {
            get {
                return ResourceManager.GetString("ReportPartProperty_Type_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string ReportPartProperty_Type_DisplayName {
            get {
                return ResourceManager.GetString("ReportPartProperty_Type_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines a section label..
        /// </summary>
        internal static string ReportSection_Label_Description {
            get {
                return ResourceManager.GetString("ReportSection_Label_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Section Label.
        /// </summary>
        internal static string ReportSection_Label_DisplayName {
            get {
                return ResourceManager.GetString("ReportSection_Label_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provide resource name for save.
        /// </summary>
        internal static string ResourceIsEmpty {
            get {
                return ResourceManager.GetString("ResourceIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glyph Label.
        /// </summary>
        internal static string SeriesGlyphLabel {
            get {
                return ResourceManager.GetString("SeriesGlyphLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        internal static string SeriesGroupingDesigner_Grouping_Description {
            get {
                return ResourceManager.GetString("SeriesGroupingDesigner_Grouping_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        internal static string SeriesGroupingDesigner_Grouping_DisplayName {
            get {
                return ResourceManager.GetString("SeriesGroupingDesigner_Grouping_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorting.
        /// </summary>
        internal static string SeriesGroupingDesigner_Sorting_Description {
            get {
                return ResourceManager.GetString("SeriesGroupingDesigner_Sorting_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sorting.
        /// </summary>
        internal static string SeriesGroupingDesigner_Sorting_DisplayName {
            get {
                return ResourceManager.GetString("SeriesGroupingDesigner_Sorting_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glyph Label.
        /// </summary>
        internal static string SeriesGroupsGlyphLabel {
            get {
                return ResourceManager.GetString("SeriesGroupsGlyphLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glyph Label.
        /// </summary>
        internal static string ShapeLegendGlyphLabel {
            get {
                return ResourceManager.GetString("ShapeLegendGlyphLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShapeLegend1.
        /// </summary>
        internal static string ShapeLegendName {
            get {
                return ResourceManager.GetString("ShapeLegendName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 6.
        /// </summary>
        internal static string Six {
            get {
                return ResourceManager.GetString("Six", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Glyph Label.
        /// </summary>
        internal static string SizeLegendGlyphLabel {
            get {
                return ResourceManager.GetString("SizeLegendGlyphLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SizeLegend1.
        /// </summary>
        internal static string SizeLegendName {
            get {
                return ResourceManager.GetString("SizeLegendName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether data value should be derived from a data set field or provided as fixed numerical value..
        /// </summary>
        internal static string SizeRuleDesigner_DataValue_Description {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_DataValue_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Value.
        /// </summary>
        internal static string SizeRuleDesigner_DataValue_DisplayName {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_DataValue_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the distribution type to use when calculating the map size values..
        /// </summary>
        internal static string SizeRuleDesigner_DistributionType_Description {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_DistributionType_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribution Type.
        /// </summary>
        internal static string SizeRuleDesigner_DistributionType_DisplayName {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_DistributionType_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether size rule is enabled on a map layer..
        /// </summary>
        internal static string SizeRuleDesigner_Enabled_Description {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_Enabled_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        internal static string SizeRuleDesigner_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("SizeRuleDesigner_Enabled_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the direction in which this field should be sorted..
        /// </summary>
        internal static string SortBy_Direction_Description {
            get {
                return ResourceManager.GetString("SortBy_Direction_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direction.
        /// </summary>
        internal static string SortBy_Direction_DisplayName {
            get {
                return ResourceManager.GetString("SortBy_Direction_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the report item or expression to sort the visibility of the map layer..
        /// </summary>
        internal static string SortBy_SortExpression_Description {
            get {
                return ResourceManager.GetString("SortBy_SortExpression_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Expression.
        /// </summary>
        internal static string SortBy_SortExpression_DisplayName {
            get {
                return ResourceManager.GetString("SortBy_SortExpression_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the direction in which this field should be sorted..
        /// </summary>
        internal static string SortByDesigner_Direction_Description {
            get {
                return ResourceManager.GetString("SortByDesigner_Direction_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Direction.
        /// </summary>
        internal static string SortByDesigner_Direction_DisplayName {
            get {
                return ResourceManager.GetString("SortByDesigner_Direction_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SortExpression indication which report item or expression to sort. It will be null to use the SortTarget to determine it..
        /// </summary>
        internal static string SortByDesigner_SortExpression_Description {
            get {
                return ResourceManager.GetString("SortByDesigner_SortExpression_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Expression.
        /// </summary>
        internal static string SortByDesigner_SortExpression_DisplayName {
            get {
                return ResourceManager.GetString("SortByDesigner_SortExpression_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collection Editor.
        /// </summary>
        internal static string SortingDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("SortingDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spatial data is contained in the data set named.
        /// </summary>
        internal static string SpatialDataDesigner_DataSetName_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_DataSetName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Set.
        /// </summary>
        internal static string SpatialDataDesigner_DataSetName_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_DataSetName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For preview in report designer only.
        ///
        ///The maximum row count to use for spatial data designer preview features.
        ///
        ///If omitted, a maximum of one megabyte of spatial data is retrieved..
        /// </summary>
        internal static string SpatialDataDesigner_DesignerMaxRowCount_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_DesignerMaxRowCount_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max Row Count.
        /// </summary>
        internal static string SpatialDataDesigner_DesignerMaxRowCount_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_DesignerMaxRowCount_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collection of SpatialDataFieldDefinition elements.
        /// 
        ///Contains the names and types of each fields in the data set..
        /// </summary>
        internal static string SpatialDataDesigner_FieldDefinitions_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_FieldDefinitions_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Definitions.
        /// </summary>
        internal static string SpatialDataDesigner_FieldDefinitions_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_FieldDefinitions_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Collection of field names, comma separated..
        /// </summary>
        internal static string SpatialDataDesigner_FieldNames_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_FieldNames_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field Names.
        /// </summary>
        internal static string SpatialDataDesigner_FieldNames_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_FieldNames_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Embedded --&gt; Okay for read/write).
        ///
        ///Embedded spatial data is an embedded resource file (e.g. pre-set map file) for the map. 
        ///
        ///Embedded is not included in a dynamic map with an embedded data source connection..
        /// </summary>
        internal static string SpatialDataDesigner_Source_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_Source_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        internal static string SpatialDataDesigner_Source_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_Source_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether spatial data was embedded as a .SHP file  or from the spatial data layer..
        /// </summary>
        internal static string SpatialDataDesigner_Type_Description {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_Type_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string SpatialDataDesigner_Type_DisplayName {
            get {
                return ResourceManager.GetString("SpatialDataDesigner_Type_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines a name for the report item element..
        /// </summary>
        internal static string StyleTypedDesigner_Name_Description {
            get {
                return ResourceManager.GetString("StyleTypedDesigner_Name_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string StyleTypedDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("StyleTypedDesigner_Name_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum number of rows to show on a page..
        /// </summary>
        internal static string Table_MaxDetailsPerPage_Description {
            get {
                return ResourceManager.GetString("Table_MaxDetailsPerPage_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Details.
        /// </summary>
        internal static string Table_MaxDetailsPerPage_DisplayName {
            get {
                return ResourceManager.GetString("Table_MaxDetailsPerPage_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines whether a page break is rendered at the end of the Table of Contents. A page break is rendered only for a PDF format..
        /// </summary>
        internal static string TableOfContents_PageBreakAtEnd_Description {
            get {
                return ResourceManager.GetString("TableOfContents_PageBreakAtEnd_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Break At End.
        /// </summary>
        internal static string TableOfContents_PageBreakAtEnd_DisplayName {
            get {
                return ResourceManager.GetString("TableOfContents_PageBreakAtEnd_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines whether a page break is rendered at the beginning of the Table of Contents. A page break is rendered only in the PDF format..
        /// </summary>
        internal static string TableOfContents_PageBreakAtStart_Description {
            get {
                return ResourceManager.GetString("TableOfContents_PageBreakAtStart_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page Break At Start.
        /// </summary>
        internal static string TableOfContents_PageBreakAtStart_DisplayName {
            get {
                return ResourceManager.GetString("TableOfContents_PageBreakAtStart_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data element by which to group child sections and child levels..
        /// </summary>
        internal static string TableOfContentsLevel_DataElementName_Description {
            get {
                return ResourceManager.GetString("TableOfContentsLevel_DataElementName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Element Name.
        /// </summary>
        internal static string TableOfContentsLevel_DataElementName_DisplayName {
            get {
                return ResourceManager.GetString("TableOfContentsLevel_DataElementName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the table of contents level to show on the report..
        /// </summary>
        internal static string TableOfContentsLevel_Name_Description {
            get {
                return ResourceManager.GetString("TableOfContentsLevel_Name_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string TableOfContentsLevel_Name_DisplayName {
            get {
                return ResourceManager.GetString("TableOfContentsLevel_Name_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines cell merge behavior..
        /// </summary>
        internal static string TablixCell_AutoMergeMode_Description {
            get {
                return ResourceManager.GetString("TablixCell_AutoMergeMode_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Merge Mode.
        /// </summary>
        internal static string TablixCell_AutoMergeMode_DisplayName {
            get {
                return ResourceManager.GetString("TablixCell_AutoMergeMode_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Map name can&apos;t be empty..
        /// </summary>
        internal static string TextEmptyErrorMessage {
            get {
                return ResourceManager.GetString("TextEmptyErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3.
        /// </summary>
        internal static string Three {
            get {
                return ResourceManager.GetString("Three", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 0.75.
        /// </summary>
        internal static string ThreeQuarter {
            get {
                return ResourceManager.GetString("ThreeQuarter", resourceCulture);
            }
        }
    }
}
