namespace GrapeCity.ActiveReports.Design.Resources {
    internal partial class CommonResources {
        
        internal static string PropertyDataElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDataElementOutputDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDataElementStyle {
            get {
                return ResourceManager.GetString("PropertyDataElementStyle", resourceCulture);
            }
        }
        
        internal static string PropertyDataElementStyleDescription {
            get {
                return ResourceManager.GetString("PropertyDataElementStyleDescription", resourceCulture);
            }
        }

        internal static string PropertyDataInstanceElementOutput {
            get {
                return ResourceManager.GetString("PropertyDataInstanceElementOutput", resourceCulture);
            }
        }

        internal static string PropertyDataInstanceElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDataInstanceElementOutputDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDataInstanceName {
            get {
                return ResourceManager.GetString("PropertyDataInstanceName", resourceCulture);
            }
        }
        
        internal static string PropertyDataInstanceNameDescription {
            get {
                return ResourceManager.GetString("PropertyDataInstanceNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDataSchema {
            get {
                return ResourceManager.GetString("PropertyDataSchema", resourceCulture);
            }
        }
        
        internal static string PropertyDataSchemaDescription {
            get {
                return ResourceManager.GetString("PropertyDataSchemaDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDataSetName {
            get {
                return ResourceManager.GetString("PropertyDataSetName", resourceCulture);
            }
        }
        
        internal static string PropertyDataSetNameDescription {
            get {
                return ResourceManager.GetString("PropertyDataSetNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDataTransform {
            get {
                return ResourceManager.GetString("PropertyDataTransform", resourceCulture);
            }
        }
        
        internal static string PropertyDataTransformDescription {
            get {
                return ResourceManager.GetString("PropertyDataTransformDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDescription {
            get {
                return ResourceManager.GetString("PropertyDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDescriptionClassName {
            get {
                return ResourceManager.GetString("PropertyDescriptionClassName", resourceCulture);
            }
        }
        
        internal static string PropertyDescriptionDescription {
            get {
                return ResourceManager.GetString("PropertyDescriptionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataCollectionName {
            get {
                return ResourceManager.GetString("PropertyDetailDataCollectionName", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataCollectionNameDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataCollectionNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataElementName {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementName", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataElementNameDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataElementOutput {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementOutput", resourceCulture);
            }
        }
        
        internal static string PropertyDetailDataElementOutputDescription {
            get {
                return ResourceManager.GetString("PropertyDetailDataElementOutputDescription", resourceCulture);
            }
        }
        
        internal static string PropertyDetails {
            get {
                return ResourceManager.GetString("PropertyDetails", resourceCulture);
            }
        }
        
        internal static string PropertyDetailsDescription {
            get {
                return ResourceManager.GetString("PropertyDetailsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyEmbeddedImages {
            get {
                return ResourceManager.GetString("PropertyEmbeddedImages", resourceCulture);
            }
        }
        
        internal static string PropertyEmbeddedImagesDescription {
            get {
                return ResourceManager.GetString("PropertyEmbeddedImagesDescription", resourceCulture);
            }
        }
        
        internal static string PropertyEmbeddedStyleSheetsDescription {
            get {
                return ResourceManager.GetString("PropertyEmbeddedStyleSheetsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyFilterExpression {
            get {
                return ResourceManager.GetString("PropertyFilterExpression", resourceCulture);
            }
        }
        
        internal static string PropertyFilterOperator {
            get {
                return ResourceManager.GetString("PropertyFilterOperator", resourceCulture);
            }
        }
        
        internal static string PropertyFilters {
            get {
                return ResourceManager.GetString("PropertyFilters", resourceCulture);
            }
        }
        
        internal static string PropertyFiltersDescription {
            get {
                return ResourceManager.GetString("PropertyFiltersDescription", resourceCulture);
            }
        }
        
        internal static string PropertyFilterValues {
            get {
                return ResourceManager.GetString("PropertyFilterValues", resourceCulture);
            }
        }
        
        internal static string PropertyFontDescription {
            get {
                return ResourceManager.GetString("PropertyFontDescription", resourceCulture);
            }
        }
        
        internal static string PropertyFooter {
            get {
                return ResourceManager.GetString("PropertyFooter", resourceCulture);
            }
        }
        
        internal static string PropertyFooterDescription {
            get {
                return ResourceManager.GetString("PropertyFooterDescription", resourceCulture);
            }
        }
        
        internal static string PropertyFrozenColumns {
            get {
                return ResourceManager.GetString("PropertyFrozenColumns", resourceCulture);
            }
        }
        
        internal static string PropertyFrozenColumnsDescription {
            get {
                return ResourceManager.GetString("PropertyFrozenColumnsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyFrozenRows {
            get {
                return ResourceManager.GetString("PropertyFrozenRows", resourceCulture);
            }
        }
        
        internal static string PropertyFrozenRowsDescription {
            get {
                return ResourceManager.GetString("PropertyFrozenRowsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyGroupExpressions {
            get {
                return ResourceManager.GetString("PropertyGroupExpressions", resourceCulture);
            }
        }
        
        internal static string PropertyGroupExpressionsDescription {
            get {
                return ResourceManager.GetString("PropertyGroupExpressionsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyGrouping {
            get {
                return ResourceManager.GetString("PropertyGrouping", resourceCulture);
            }
        }
        
        internal static string PropertyGroupingDescription {
            get {
                return ResourceManager.GetString("PropertyGroupingDescription", resourceCulture);
            }
        }
        
        internal static string PropertyGroupsBeforeRowHeaders {
            get {
                return ResourceManager.GetString("PropertyGroupsBeforeRowHeaders", resourceCulture);
            }
        }
        
        internal static string PropertyGroupsBeforeRowHeadersDescription {
            get {
                return ResourceManager.GetString("PropertyGroupsBeforeRowHeadersDescription", resourceCulture);
            }
        }
        
        internal static string PropertyHeader {
            get {
                return ResourceManager.GetString("PropertyHeader", resourceCulture);
            }
        }
        
        internal static string PropertyHeaderDescription {
            get {
                return ResourceManager.GetString("PropertyHeaderDescription", resourceCulture);
            }
        }
        
        internal static string PropertyHeightDescription {
            get {
                return ResourceManager.GetString("PropertyHeightDescription", resourceCulture);
            }
        }
        
        internal static string PropertyHidden {
            get {
                return ResourceManager.GetString("PropertyHidden", resourceCulture);
            }
        }
        
        internal static string PropertyHiddenDescription {
            get {
                return ResourceManager.GetString("PropertyHiddenDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInheritStyleSheet {
            get {
                return ResourceManager.GetString("PropertyInheritStyleSheet", resourceCulture);
            }
        }
        
        internal static string PropertyInheritStyleSheetDescription {
            get {
                return ResourceManager.GetString("PropertyInheritStyleSheetDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInputFieldToolTipDescription {
            get {
                return ResourceManager.GetString("PropertyInputFieldToolTipDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_ControlsDescription {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_ControlsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_ControlsDisplayName {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_ControlsDisplayName", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_DisplayNameDescription {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_DisplayNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_DisplayNameDisplayName {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_DisplayNameDisplayName", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_ExpressionDescription {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_ExpressionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilter_ExpressionDisplayName {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilter_ExpressionDisplayName", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFilters {
            get {
                return ResourceManager.GetString("PropertyInteractiveFilters", resourceCulture);
            }
        }
        
        internal static string PropertyInteractiveFiltersDescription {
            get {
                return ResourceManager.GetString("PropertyInteractiveFiltersDescription", resourceCulture);
            }
        }
        
        internal static string PropertyKeepTogether {
            get {
                return ResourceManager.GetString("PropertyKeepTogether", resourceCulture);
            }
        }
        
        internal static string PropertyKeepTogetherDescription {
            get {
                return ResourceManager.GetString("PropertyKeepTogetherDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLabel {
            get {
                return ResourceManager.GetString("PropertyLabel", resourceCulture);
            }
        }
        
        internal static string PropertyLabelDescription {
            get {
                return ResourceManager.GetString("PropertyLabelDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLanguage {
            get {
                return ResourceManager.GetString("PropertyLanguage", resourceCulture);
            }
        }
        
        internal static string PropertyLanguageDescription {
            get {
                return ResourceManager.GetString("PropertyLanguageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLayerName {
            get {
                return ResourceManager.GetString("PropertyLayerName", resourceCulture);
            }
        }
        
        internal static string PropertyLayerNameDescription {
            get {
                return ResourceManager.GetString("PropertyLayerNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLayoutDirection {
            get {
                return ResourceManager.GetString("PropertyLayoutDirection", resourceCulture);
            }
        }
        
        internal static string PropertyLayoutDirectionDescription {
            get {
                return ResourceManager.GetString("PropertyLayoutDirectionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLegend {
            get {
                return ResourceManager.GetString("PropertyLegend", resourceCulture);
            }
        }
        
        internal static string PropertyLegendDescription {
            get {
                return ResourceManager.GetString("PropertyLegendDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLevelsDescription {
            get {
                return ResourceManager.GetString("PropertyLevelsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLinkToChild {
            get {
                return ResourceManager.GetString("PropertyLinkToChild", resourceCulture);
            }
        }
        
        internal static string PropertyLinkToChildDescription {
            get {
                return ResourceManager.GetString("PropertyLinkToChildDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNewSection {
            get {
                return ResourceManager.GetString("PropertyNewSection", resourceCulture);
            }
        }
        
        internal static string PropertyNewSectionDescription {
            get {
                return ResourceManager.GetString("PropertyNewSectionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNoRows {
            get {
                return ResourceManager.GetString("PropertyNoRows", resourceCulture);
            }
        }
        
        internal static string PropertyNoRowsDescription {
            get {
                return ResourceManager.GetString("PropertyNoRowsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNumberingStyleDescription {
            get {
                return ResourceManager.GetString("PropertyNumberingStyleDescription", resourceCulture);
            }
        }
        
        internal static string PropertyOverflowNameDescription {
            get {
                return ResourceManager.GetString("PropertyOverflowNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreak {
            get {
                return ResourceManager.GetString("PropertyPageBreak", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtChartEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtChartEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtChartStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtChartStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtEnd {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtEnd", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupEnd {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupEnd", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupStart {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupStart", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtListEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtListEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtListStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtListStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtStart {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtStart", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtTableEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtTableEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtTableStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtTableStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakDisabled {
            get {
                return ResourceManager.GetString("PropertyPageBreakDisabled", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakLocation {
            get {
                return ResourceManager.GetString("PropertyPageBreakLocation", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakLocationDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakLocationDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageName {
            get {
                return ResourceManager.GetString("PropertyPageName", resourceCulture);
            }
        }
        
        internal static string PropertyPageNameDescription {
            get {
                return ResourceManager.GetString("PropertyPageNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyParent {
            get {
                return ResourceManager.GetString("PropertyParent", resourceCulture);
            }
        }
        
        internal static string PropertyParentDescription {
            get {
                return ResourceManager.GetString("PropertyParentDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPlotArea {
            get {
                return ResourceManager.GetString("PropertyPlotArea", resourceCulture);
            }
        }
        
        internal static string PropertyPlotAreaDescription {
            get {
                return ResourceManager.GetString("PropertyPlotAreaDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPointWidth {
            get {
                return ResourceManager.GetString("PropertyPointWidth", resourceCulture);
            }
        }
        
        internal static string PropertyPointWidthDescription {
            get {
                return ResourceManager.GetString("PropertyPointWidthDescription", resourceCulture);
            }
        }
        
        internal static int PropertyPreviewPagesDefaultValue {
            get {
                return ((int)(ResourceManager.GetObject("PropertyPreviewPagesDefaultValue", resourceCulture)));
            }
        }
        
        internal static int PropertyPreviewPagesMaxValue {
            get {
                return ((int)(ResourceManager.GetObject("PropertyPreviewPagesMaxValue", resourceCulture)));
            }
        }
        
        internal static int PropertyPreviewPagesMinValue {
            get {
                return ((int)(ResourceManager.GetObject("PropertyPreviewPagesMinValue", resourceCulture)));
            }
        }

        internal static string PropertyPrintAtBottom {
            get {
                return ResourceManager.GetString("PropertyPrintAtBottom", resourceCulture);
            }
        }
        
        internal static string PropertyPrintAtBottomDescription {
            get {
                return ResourceManager.GetString("PropertyPrintAtBottomDescription", resourceCulture);
            }
        }

        internal static string PropertyPrintFooterAtBottom {
            get {
                return ResourceManager.GetString("PropertyPrintFooterAtBottom", resourceCulture);
            }
        }

        internal static string PropertyPrintOnFirstPage {
            get {
                return ResourceManager.GetString("PropertyPrintOnFirstPage", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnFirstPageDescription {
            get {
                return ResourceManager.GetString("PropertyPrintOnFirstPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnLastPage {
            get {
                return ResourceManager.GetString("PropertyPrintOnLastPage", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnLastPageDescription {
            get {
                return ResourceManager.GetString("PropertyPrintOnLastPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatOnNewPage {
            get {
                return ResourceManager.GetString("PropertyRepeatOnNewPage", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatOnNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatOnNewPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatToFillTablixDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatToFillTablixDescription", resourceCulture);
            }
        }
        
        internal static string PropertyReportParameters {
            get {
                return ResourceManager.GetString("PropertyReportParameters", resourceCulture);
            }
        }
        
        internal static string PropertyReportParametersDescription {
            get {
                return ResourceManager.GetString("PropertyReportParametersDescription", resourceCulture);
            }
        }
        
        internal static string PropertySortExpression {
            get {
                return ResourceManager.GetString("PropertySortExpression", resourceCulture);
            }
        }
        
        internal static string PropertySortExpressionDescription {
            get {
                return ResourceManager.GetString("PropertySortExpressionDescription", resourceCulture);
            }
        }
        
        internal static string PropertySortExpressionScopeDescription {
            get {
                return ResourceManager.GetString("PropertySortExpressionScopeDescription", resourceCulture);
            }
        }
        
        internal static string PropertySortOrder {
            get {
                return ResourceManager.GetString("PropertySortOrder", resourceCulture);
            }
        }
        
        internal static string PropertySortTargetDescription {
            get {
                return ResourceManager.GetString("PropertySortTargetDescription", resourceCulture);
            }
        }
        
        internal static string PropertyStartPageNumber {
            get {
                return ResourceManager.GetString("PropertyStartPageNumber", resourceCulture);
            }
        }
        
        internal static string PropertyStartPageNumberDescription {
            get {
                return ResourceManager.GetString("PropertyStartPageNumberDescription", resourceCulture);
            }
        }
        
        internal static string PropertyStyleDescription {
            get {
                return ResourceManager.GetString("PropertyStyleDescription", resourceCulture);
            }
        }
        
        internal static string PropertySubstituteThemeOnSubreport {
            get {
                return ResourceManager.GetString("PropertySubstituteThemeOnSubreport", resourceCulture);
            }
        }
        
        internal static string PropertySubstituteThemeOnSubreportDescription {
            get {
                return ResourceManager.GetString("PropertySubstituteThemeOnSubreportDescription", resourceCulture);
            }
        }
        
        internal static string PropertyTableGroup {
            get {
                return ResourceManager.GetString("PropertyTableGroup", resourceCulture);
            }
        }
        
        internal static string PropertyTableGroupDescription {
            get {
                return ResourceManager.GetString("PropertyTableGroupDescription", resourceCulture);
            }
        }
        
        internal static string PropertyTableGroups {
            get {
                return ResourceManager.GetString("PropertyTableGroups", resourceCulture);
            }
        }
        
        internal static string PropertyTableGroupsDescription {
            get {
                return ResourceManager.GetString("PropertyTableGroupsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyText {
            get {
                return ResourceManager.GetString("PropertyText", resourceCulture);
            }
        }
        
        internal static string PropertyTextDescription {
            get {
                return ResourceManager.GetString("PropertyTextDescription", resourceCulture);
            }
        }
        
        internal static string PropertyToggleImage {
            get {
                return ResourceManager.GetString("PropertyToggleImage", resourceCulture);
            }
        }
        
        internal static string PropertyToggleImageDescription {
            get {
                return ResourceManager.GetString("PropertyToggleImageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyToggleItem {
            get {
                return ResourceManager.GetString("PropertyToggleItem", resourceCulture);
            }
        }
        
        internal static string PropertyToggleItemDescription {
            get {
                return ResourceManager.GetString("PropertyToggleItemDescription", resourceCulture);
            }
        }
        
        internal static string PropertyToolTip {
            get {
                return ResourceManager.GetString("PropertyToolTip", resourceCulture);
            }
        }
        
        internal static string PropertyToolTipDescription {
            get {
                return ResourceManager.GetString("PropertyToolTipDescription", resourceCulture);
            }
        }
        
        internal static string PropertyUserSort {
            get {
                return ResourceManager.GetString("PropertyUserSort", resourceCulture);
            }
        }
        
        internal static string PropertyUserSortDescription {
            get {
                return ResourceManager.GetString("PropertyUserSortDescription", resourceCulture);
            }
        }
        
        internal static string PropertyWidthDescription {
            get {
                return ResourceManager.GetString("PropertyWidthDescription", resourceCulture);
            }
        }
        
        internal static string PropertyXAxis {
            get {
                return ResourceManager.GetString("PropertyXAxis", resourceCulture);
            }
        }
        
        internal static string PropertyXAxisDescription {
            get {
                return ResourceManager.GetString("PropertyXAxisDescription", resourceCulture);
            }
        }
        
        internal static string PropertyYAxis {
            get {
                return ResourceManager.GetString("PropertyYAxis", resourceCulture);
            }
        }
        
        internal static string PropertyYAxisDescription {
            get {
                return ResourceManager.GetString("PropertyYAxisDescription", resourceCulture);
            }
        }
        
        internal static string Pyramid {
            get {
                return ResourceManager.GetString("Pyramid", resourceCulture);
            }
        }
        
        internal static string QRCodeConnectionNoOutOfRange {
            get {
                return ResourceManager.GetString("QRCodeConnectionNoOutOfRange", resourceCulture);
            }
        }
        
        internal static string QRCodeModel1VersionOutOfRange {
            get {
                return ResourceManager.GetString("QRCodeModel1VersionOutOfRange", resourceCulture);
            }
        }
        
        internal static string QRCodeModel2VersionOutOfRange {
            get {
                return ResourceManager.GetString("QRCodeModel2VersionOutOfRange", resourceCulture);
            }
        }
        
        internal static string QueryBuilder {
            get {
                return ResourceManager.GetString("QueryBuilder", resourceCulture);
            }
        }
        
        internal static string QueryDesignerBtn_AccessibleName {
            get {
                return ResourceManager.GetString("QueryDesignerBtn.AccessibleName", resourceCulture);
            }
        }

        internal static string QueryDesignerTextExcel {
            get {
                return ResourceManager.GetString("QueryDesignerTextExcel", resourceCulture);
            }
        }
        
        internal static string QueryExpressionEditorBtn_AccessibleName {
            get {
                return ResourceManager.GetString("QueryExpressionEditorBtn.AccessibleName", resourceCulture);
            }
        }
        
        internal static string QueryHasDuplicateFields {
            get {
                return ResourceManager.GetString("QueryHasDuplicateFields", resourceCulture);
            }
        }
        
        internal static string QueryIsEmptyError {
            get {
                return ResourceManager.GetString("QueryIsEmptyError", resourceCulture);
            }
        }
        
        internal static string QueryValidateBtn_AccessibleName {
            get {
                return ResourceManager.GetString("QueryValidateBtn.AccessibleName", resourceCulture);
            }
        }
        
        internal static string RadarArea {
            get {
                return ResourceManager.GetString("RadarArea", resourceCulture);
            }
        }
        
        internal static string RadarBubble {
            get {
                return ResourceManager.GetString("RadarBubble", resourceCulture);
            }
        }
        
        internal static string RadarLine {
            get {
                return ResourceManager.GetString("RadarLine", resourceCulture);
            }
        }
        
        internal static string RadarScatter {
            get {
                return ResourceManager.GetString("RadarScatter", resourceCulture);
            }
        }
        
        internal static string RangeArea {
            get {
                return ResourceManager.GetString("RangeArea", resourceCulture);
            }
        }
        
        internal static string RangeBar {
            get {
                return ResourceManager.GetString("RangeBar", resourceCulture);
            }
        }
        
        internal static string RangeColumn {
            get {
                return ResourceManager.GetString("RangeColumn", resourceCulture);
            }
        }
        
        internal static string RdlDashboardReportsTabName {
            get {
                return ResourceManager.GetString("RdlDashboardReportsTabName", resourceCulture);
            }
        }

        internal static string RdlDashboardReportsTabNameEud {
            get {
                return ResourceManager.GetString("RdlDashboardReportsTabNameEud", resourceCulture);
            }
        }
        
        internal static string RdlDeleteSectionPage {
            get {
                return ResourceManager.GetString("RdlDeleteSectionPage", resourceCulture);
            }
        }
        
        internal static string RdlDeleteSectionPageTitle {
            get {
                return ResourceManager.GetString("RdlDeleteSectionPageTitle", resourceCulture);
            }
        }
        
        internal static string RdlMultiSectionReportsTabName {
            get {
                return ResourceManager.GetString("RdlMultiSectionReportsTabName", resourceCulture);
            }
        }

        internal static string RdlMultiSectionReportsTabNameEud {
            get {
                return ResourceManager.GetString("RdlMultiSectionReportsTabNameEud", resourceCulture);
            }
        }
        
        internal static string RdlReportLoadFilter {
            get {
                return ResourceManager.GetString("RdlReportLoadFilter", resourceCulture);
            }
        }
        
        internal static string RecordsetPatternIncorrect {
            get {
                return ResourceManager.GetString("RecordsetPatternIncorrect", resourceCulture);
            }
        }
        
        internal static string Redo {
            get {
                return ResourceManager.GetString("Redo", resourceCulture);
            }
        }
        
        internal static string RemoveParameter {
            get {
                return ResourceManager.GetString("RemoveParameter", resourceCulture);
            }
        }
        
        internal static string REMOVEROOTCOMPONENTERROR {
            get {
                return ResourceManager.GetString("REMOVEROOTCOMPONENTERROR", resourceCulture);
            }
        }

        internal static string RemoveStyle {
            get {
                return ResourceManager.GetString("RemoveStyle", resourceCulture);
            }
        }
        
        internal static string REORDERDIALOGTITLE {
            get {
                return ResourceManager.GetString("REORDERDIALOGTITLE", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon ReorderGroups {
            get {
                object obj = ResourceManager.GetObject("ReorderGroups", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string REPORTDATASOURCETITLE {
            get {
                return ResourceManager.GetString("REPORTDATASOURCETITLE", resourceCulture);
            }
        }
        
        internal static string ReportExplorerDeleteField {
            get {
                return ResourceManager.GetString("ReportExplorerDeleteField", resourceCulture);
            }
        }
        
        internal static string ReportExplorerXmlDocument {
            get {
                return ResourceManager.GetString("ReportExplorerXmlDocument", resourceCulture);
            }
        }
        
        internal static string ReportMenuAddReportSection {
            get {
                return ResourceManager.GetString("ReportMenuAddReportSection", resourceCulture);
            }
        }
        
        internal static string ReportMenuConvertToMaster {
            get {
                return ResourceManager.GetString("ReportMenuConvertToMaster", resourceCulture);
            }
        }
        
        internal static string ReportMenuFixedLayoutProperties {
            get {
                return ResourceManager.GetString("ReportMenuFixedLayoutProperties", resourceCulture);
            }
        }
        
        internal static string ReportMenuPageFooter {
            get {
                return ResourceManager.GetString("ReportMenuPageFooter", resourceCulture);
            }
        }
        
        internal static string ReportMenuPageHeader {
            get {
                return ResourceManager.GetString("ReportMenuPageHeader", resourceCulture);
            }
        }
        
        internal static string ReportMenuReportImages {
            get {
                return ResourceManager.GetString("ReportMenuReportImages", resourceCulture);
            }
        }
        
        internal static string ReportMenuReportParams {
            get {
                return ResourceManager.GetString("ReportMenuReportParams", resourceCulture);
            }
        }
        
        internal static string ReportMenuReportParts {
            get {
                return ResourceManager.GetString("ReportMenuReportParts", resourceCulture);
            }
        }
        
        internal static string ReportMenuReportProperties {
            get {
                return ResourceManager.GetString("ReportMenuReportProperties", resourceCulture);
            }
        }

        internal static string ReportMenuReportSlicers {
            get {
                return ResourceManager.GetString("ReportMenuReportSlicers", resourceCulture);
            }
        }
        
        internal static string ReportMenuSetMasterReport {
            get {
                return ResourceManager.GetString("ReportMenuSetMasterReport", resourceCulture);
            }
        }
        
        internal static string ReportMenuSetMasterReportFromFile {
            get {
                return ResourceManager.GetString("ReportMenuSetMasterReportFromFile", resourceCulture);
            }
        }
        
        internal static string ReportMenuStyleSheetEditor {
            get {
                return ResourceManager.GetString("ReportMenuStyleSheetEditor", resourceCulture);
            }
        }
        
        internal static string ReportMenuView {
            get {
                return ResourceManager.GetString("ReportMenuView", resourceCulture);
            }
        }
        
        internal static string ReportRichEditDesigner_OpenFileFilter {
            get {
                return ResourceManager.GetString("ReportRichEditDesigner_OpenFileFilter", resourceCulture);
            }
        }
        
        internal static string ReportSettings {
            get {
                return ResourceManager.GetString("ReportSettings", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ReportsLibrary {
            get {
                object obj = ResourceManager.GetObject("ReportsLibrary", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
