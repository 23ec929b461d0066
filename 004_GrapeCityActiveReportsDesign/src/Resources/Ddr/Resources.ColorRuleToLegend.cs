namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    internal partial class Resources {
        
        internal static string ColorRuleDesigner_DataValue_DisplayName {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_DataValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_DistributionType_Description {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_DistributionType_Description", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_DistributionType_DisplayName {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_DistributionType_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_Enabled_Description {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_Enabled_Description", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_Enabled_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_Type_Description {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_Type_Description", resourceCulture);
            }
        }
        
        internal static string ColorRuleDesigner_Type_DisplayName {
            get {
                return ResourceManager.GetString("ColorRuleDesigner_Type_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Action_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Action_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Action_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Labels_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Labels_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Labels_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Labels_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Location_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Location_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Location_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Location_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Margin_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Margin_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Margin_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Margin_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Size_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Size_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Size_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Size_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Title_Description {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Title_Description", resourceCulture);
            }
        }
        
        internal static string ColorScaleDesigner_Title_DisplayName {
            get {
                return ResourceManager.GetString("ColorScaleDesigner_Title_DisplayName", resourceCulture);
            }
        }
        
        internal static string ColumnAutoWidth {
            get {
                return ResourceManager.GetString("ColumnAutoWidth", resourceCulture);
            }
        }
        
        internal static string ColumnAutoWidthDescription {
            get {
                return ResourceManager.GetString("ColumnAutoWidthDescription", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_OffsetX_Description {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_OffsetX_Description", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_OffsetX_DisplayName {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_OffsetX_DisplayName", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_OffsetY_Description {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_OffsetY_Description", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_OffsetY_DisplayName {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_OffsetY_DisplayName", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_Text_Description {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_Text_Description", resourceCulture);
            }
        }
        
        internal static string CustomLabelDesigner_Text_DisplayName {
            get {
                return ResourceManager.GetString("CustomLabelDesigner_Text_DisplayName", resourceCulture);
            }
        }
        
        internal static string CustomReportItemPropertyCustomProperties {
            get {
                return ResourceManager.GetString("CustomReportItemPropertyCustomProperties", resourceCulture);
            }
        }
        
        internal static string CustomReportItemPropertyCustomPropertiesDescription {
            get {
                return ResourceManager.GetString("CustomReportItemPropertyCustomPropertiesDescription", resourceCulture);
            }
        }
        
        internal static string DataSchemaIsEmptyError {
            get {
                return ResourceManager.GetString("DataSchemaIsEmptyError", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_BackgroundColor_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_BackgroundColor_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_BackgroundColor_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_BackgroundColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Border_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Border_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Border_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Border_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataLabel_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataLabel_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataLabel_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataLabel_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataToolTip_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataToolTip_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataToolTip_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataToolTip_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataValues_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataValues_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_DataValues_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_DataValues_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Marker_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Marker_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Marker_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Marker_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Name_Description {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Name_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesDesigner_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Border_Description {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Border_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Border_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Border_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Line_Description {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Line_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Line_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Line_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Offset_Description {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Offset_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Offset_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Offset_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_TextPosition_Description {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_TextPosition_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_TextPosition_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_TextPosition_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesLabelDesigner_Value_Description {
            get {
                return ResourceManager.GetString("DataSeriesLabelDesigner_Value_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Border_Description {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Border_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Border_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Border_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_BorderOpacity_Description {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_BorderOpacity_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_BorderOpacity_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_BorderOpacity_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Shape_Description {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Shape_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Shape_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Shape_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Size_Description {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Size_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Size_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Size_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Visible_Description {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Visible_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesMarkerDesigner_Visible_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesMarkerDesigner_Visible_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesValueDesigner_Caption_Description {
            get {
                return ResourceManager.GetString("DataSeriesValueDesigner_Caption_Description", resourceCulture);
            }
        }
        
        internal static string DataSeriesValueDesigner_Caption_DisplayName {
            get {
                return ResourceManager.GetString("DataSeriesValueDesigner_Caption_DisplayName", resourceCulture);
            }
        }
        
        internal static string DataSeriesValueDesigner_Value_Description {
            get {
                return ResourceManager.GetString("DataSeriesValueDesigner_Value_Description", resourceCulture);
            }
        }
        
        internal static string DbField {
            get {
                return ResourceManager.GetString("DbField", resourceCulture);
            }
        }
        
        internal static string DefaultPageReportExtension {
            get {
                return ResourceManager.GetString("DefaultPageReportExtension", resourceCulture);
            }
        }
        
        internal static string DefaultSectionReportExtension {
            get {
                return ResourceManager.GetString("DefaultSectionReportExtension", resourceCulture);
            }
        }
        
        internal static string DesignApplyParameter_EndEdit_Parameter_name_cannot_be_empty_ {
            get {
                return ResourceManager.GetString("DesignApplyParameter_EndEdit_Parameter_name_cannot_be_empty_", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_ColorScale_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_ColorScale_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_ColorScale_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_ColorScale_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_DistanceScale_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_DistanceScale_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_DistanceScale_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_DistanceScale_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_FixedHeight_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_FixedHeight_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_FixedHeight_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_FixedHeight_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Layers_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_Layers_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Layers_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_Layers_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Legends_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_Legends_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Legends_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_Legends_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_PageBreak_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_PageBreak_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_PageBreak_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_PageBreak_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Titles_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_Titles_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Titles_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_Titles_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Viewport_Description {
            get {
                return ResourceManager.GetString("DesignerImpl_Viewport_Description", resourceCulture);
            }
        }
        
        internal static string DesignerImpl_Viewport_DisplayName {
            get {
                return ResourceManager.GetString("DesignerImpl_Viewport_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignReportPart_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("DesignReportPart_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string DesignReportPart_Properties_Description {
            get {
                return ResourceManager.GetString("DesignReportPart_Properties_Description", resourceCulture);
            }
        }
        
        internal static string DesignReportPart_Properties_DisplayName {
            get {
                return ResourceManager.GetString("DesignReportPart_Properties_DisplayName", resourceCulture);
            }
        }
        
        internal static string DesignReportPartProperty_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("DesignReportPartProperty_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string DictionaryWrapperDesigner_Key_Description {
            get {
                return ResourceManager.GetString("DictionaryWrapperDesigner_Key_Description", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Action_Description {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Action_DisplayName {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Action_DisplayName", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Location_Description {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Location_Description", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Location_DisplayName {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Location_DisplayName", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Margin_Description {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Margin_Description", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Margin_DisplayName {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Margin_DisplayName", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Size_Description {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Size_Description", resourceCulture);
            }
        }
        
        internal static string DistanceScaleDesigner_Size_DisplayName {
            get {
                return ResourceManager.GetString("DistanceScaleDesigner_Size_DisplayName", resourceCulture);
            }
        }
        
        internal static string DocumentMap_NumberingStyle_Description {
            get {
                return ResourceManager.GetString("DocumentMap_NumberingStyle_Description", resourceCulture);
            }
        }
        
        internal static string DocumentMap_Source_Description {
            get {
                return ResourceManager.GetString("DocumentMap_Source_Description", resourceCulture);
            }
        }
        
        internal static string DocumentMapDesigner_Levels_Description {
            get {
                return ResourceManager.GetString("DocumentMapDesigner_Levels_Description", resourceCulture);
            }
        }
        
        internal static string DocumentMapLevelDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("DocumentMapLevelDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string DocumentMapLevelDesigner_NumberingStyle_Description {
            get {
                return ResourceManager.GetString("DocumentMapLevelDesigner_NumberingStyle_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_CustomPalette_Description {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_CustomPalette_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_CustomPalette_DisplayName {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_CustomPalette_DisplayName", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Footer_Description {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Footer_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Footer_DisplayName {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Footer_DisplayName", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Header_Description {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Header_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Header_DisplayName {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Header_DisplayName", resourceCulture);
            }
        }
        
        internal static string DVChartItemDesigner_PageBreakAtEnd_Description {
            get {
                return ResourceManager.GetString("DVChartItemDesigner_PageBreakAtEnd_Description", resourceCulture);
            }
        }
        
        internal static string DVChartItemDesigner_PageBreakAtStart_Description {
            get {
                return ResourceManager.GetString("DVChartItemDesigner_PageBreakAtStart_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_PlotArea_Description {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_PlotArea_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_PlotArea_DisplayName {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_PlotArea_DisplayName", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Plots_Description {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Plots_Description", resourceCulture);
            }
        }
        
        internal static string DvChartItemDesigner_Plots_DisplayName {
            get {
                return ResourceManager.GetString("DvChartItemDesigner_Plots_DisplayName", resourceCulture);
            }
        }
        
        internal static string ErrorExecutingQueryMessage {
            get {
                return ResourceManager.GetString("ErrorExecutingQueryMessage", resourceCulture);
            }
        }
        
        internal static string ErrorParsingConnectionMessage {
            get {
                return ResourceManager.GetString("ErrorParsingConnectionMessage", resourceCulture);
            }
        }
        
        internal static string ErrorReadingGeoDatasetDataMessage {
            get {
                return ResourceManager.GetString("ErrorReadingGeoDatasetDataMessage", resourceCulture);
            }
        }
        
        internal static string EudCodeTab {
            get {
                return ResourceManager.GetString("EudCodeTab", resourceCulture);
            }
        }
        
        internal static string EudLayoutTab {
            get {
                return ResourceManager.GetString("EudLayoutTab", resourceCulture);
            }
        }
        
        internal static string EudPreviewTab {
            get {
                return ResourceManager.GetString("EudPreviewTab", resourceCulture);
            }
        }
        
        internal static string ExpressionDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("ExpressionDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        internal static string FieldNameDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("FieldNameDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string FieldNameDesigner_FieldName_Description {
            get {
                return ResourceManager.GetString("FieldNameDesigner_FieldName_Description", resourceCulture);
            }
        }
        
        internal static string FieldNameDesigner_FieldName_DisplayName {
            get {
                return ResourceManager.GetString("FieldNameDesigner_FieldName_DisplayName", resourceCulture);
            }
        }
        
        internal static string Filter_Operator_Description {
            get {
                return ResourceManager.GetString("Filter_Operator_Description", resourceCulture);
            }
        }
        
        internal static string Filter_Operator_DisplayName {
            get {
                return ResourceManager.GetString("Filter_Operator_DisplayName", resourceCulture);
            }
        }
        
        internal static string FilterDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("FilterDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string FilterExpressionHeader {
            get {
                return ResourceManager.GetString("FilterExpressionHeader", resourceCulture);
            }
        }
        
        internal static string FilterOperatorHeader {
            get {
                return ResourceManager.GetString("FilterOperatorHeader", resourceCulture);
            }
        }
        
        internal static string FourAndHalf {
            get {
                return ResourceManager.GetString("FourAndHalf", resourceCulture);
            }
        }
        
        internal static string GaugeGlyphLabel {
            get {
                return ResourceManager.GetString("GaugeGlyphLabel", resourceCulture);
            }
        }
        
        internal static string GaugePointersGlyphLabel {
            get {
                return ResourceManager.GetString("GaugePointersGlyphLabel", resourceCulture);
            }
        }
        
        internal static string GaugeRangesGlyphLabel {
            get {
                return ResourceManager.GetString("GaugeRangesGlyphLabel", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderColor_Description {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderColor_Description", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderColor_DisplayName {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderStyle_Description {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderStyle_Description", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderStyle_DisplayName {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderWidth_Description {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderWidth_Description", resourceCulture);
            }
        }
        
        internal static string GridLinesDesigner_BorderWidth_DisplayName {
            get {
                return ResourceManager.GetString("GridLinesDesigner_BorderWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string Grouping_Enabled_Description {
            get {
                return ResourceManager.GetString("Grouping_Enabled_Description", resourceCulture);
            }
        }
        
        internal static string Grouping_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("Grouping_Enabled_DisplayName", resourceCulture);
            }
        }
        
        internal static string HeaderFooterDesigner_Height_Description {
            get {
                return ResourceManager.GetString("HeaderFooterDesigner_Height_Description", resourceCulture);
            }
        }
        
        internal static string HeaderFooterDesigner_Height_DisplayName {
            get {
                return ResourceManager.GetString("HeaderFooterDesigner_Height_DisplayName", resourceCulture);
            }
        }
        
        internal static string InternalError {
            get {
                return ResourceManager.GetString("InternalError", resourceCulture);
            }
        }
        
        internal static string InvalidRange {
            get {
                return ResourceManager.GetString("InvalidRange", resourceCulture);
            }
        }
        
        internal static string JsonDataSourceNotFound {
            get {
                return ResourceManager.GetString("JsonDataSourceNotFound", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerDataFieldVisible_Description {
            get {
                return ResourceManager.GetString("Layer_DesignerDataFieldVisible_Description", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerDataFieldVisible_DisplayName {
            get {
                return ResourceManager.GetString("Layer_DesignerDataFieldVisible_DisplayName", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerLock_Description {
            get {
                return ResourceManager.GetString("Layer_DesignerLock_Description", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerLock_DisplayName {
            get {
                return ResourceManager.GetString("Layer_DesignerLock_DisplayName", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerVisible_Description {
            get {
                return ResourceManager.GetString("Layer_DesignerVisible_Description", resourceCulture);
            }
        }
        
        internal static string Layer_DesignerVisible_DisplayName {
            get {
                return ResourceManager.GetString("Layer_DesignerVisible_DisplayName", resourceCulture);
            }
        }
        
        internal static string Layer_TargetDevice_Description {
            get {
                return ResourceManager.GetString("Layer_TargetDevice_Description", resourceCulture);
            }
        }
        
        internal static string Layer_TargetDevice_DisplayName {
            get {
                return ResourceManager.GetString("Layer_TargetDevice_DisplayName", resourceCulture);
            }
        }
        
        internal static string LayerDataDesigner_BindingFieldPairs_Description {
            get {
                return ResourceManager.GetString("LayerDataDesigner_BindingFieldPairs_Description", resourceCulture);
            }
        }
        
        internal static string LayerDataDesigner_BindingFieldPairs_DisplayName {
            get {
                return ResourceManager.GetString("LayerDataDesigner_BindingFieldPairs_DisplayName", resourceCulture);
            }
        }
        
        internal static string LayerDataDesigner_DataSetName_Description {
            get {
                return ResourceManager.GetString("LayerDataDesigner_DataSetName_Description", resourceCulture);
            }
        }
        
        internal static string LayerDataDesigner_DataSetName_DisplayName {
            get {
                return ResourceManager.GetString("LayerDataDesigner_DataSetName_DisplayName", resourceCulture);
            }
        }
        
        internal static string LayerDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("LayerDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string LayerDesigner_DesignerTransparency_Description {
            get {
                return ResourceManager.GetString("LayerDesigner_DesignerTransparency_Description", resourceCulture);
            }
        }
        
        internal static string LayerDesigner_DesignerTransparency_DisplayName {
            get {
                return ResourceManager.GetString("LayerDesigner_DesignerTransparency_DisplayName", resourceCulture);
            }
        }
        
        internal static string LayerDesigner_Name_Description {
            get {
                return ResourceManager.GetString("LayerDesigner_Name_Description", resourceCulture);
            }
        }
        
        internal static string LayerDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("LayerDesigner_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string LeaveEmptyToApplyPalette {
            get {
                return ResourceManager.GetString("LeaveEmptyToApplyPalette", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Action_Description {
            get {
                return ResourceManager.GetString("LegendDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Action_DisplayName {
            get {
                return ResourceManager.GetString("LegendDesigner_Action_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("LegendDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Location_Description {
            get {
                return ResourceManager.GetString("LegendDesigner_Location_Description", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Location_DisplayName {
            get {
                return ResourceManager.GetString("LegendDesigner_Location_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Margin_Description {
            get {
                return ResourceManager.GetString("LegendDesigner_Margin_Description", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Margin_DisplayName {
            get {
                return ResourceManager.GetString("LegendDesigner_Margin_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Size_Description {
            get {
                return ResourceManager.GetString("LegendDesigner_Size_Description", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Size_DisplayName {
            get {
                return ResourceManager.GetString("LegendDesigner_Size_DisplayName", resourceCulture);
            }
        }
    }
}
