namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {
        
        internal static string Op_Equal {
            get {
                return ResourceManager.GetString("Op_Equal", resourceCulture);
            }
        }
        
        internal static string Op_GreaterThan {
            get {
                return ResourceManager.GetString("Op_GreaterThan", resourceCulture);
            }
        }
        
        internal static string Op_GreaterThanOrEqual {
            get {
                return ResourceManager.GetString("Op_GreaterThanOrEqual", resourceCulture);
            }
        }
        
        internal static string Op_In {
            get {
                return ResourceManager.GetString("Op_In", resourceCulture);
            }
        }
        
        internal static string Op_LessThan {
            get {
                return ResourceManager.GetString("Op_LessThan", resourceCulture);
            }
        }
        
        internal static string Op_LessThanOrEqual {
            get {
                return ResourceManager.GetString("Op_LessThanOrEqual", resourceCulture);
            }
        }
        
        internal static string Op_Like {
            get {
                return ResourceManager.GetString("Op_Like", resourceCulture);
            }
        }
        
        internal static string Op_NotEqual {
            get {
                return ResourceManager.GetString("Op_NotEqual", resourceCulture);
            }
        }
        
        internal static string Op_TopN {
            get {
                return ResourceManager.GetString("Op_TopN", resourceCulture);
            }
        }
        
        internal static string Op_TopPercent {
            get {
                return ResourceManager.GetString("Op_TopPercent", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_AggregateType_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_AggregateType_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Axis_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Axis_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_BackwardForecastPeriod_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_BackwardForecastPeriod_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_DetailLevel_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_DetailLevel_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_DisplayType_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_DisplayType_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_End_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_End_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Field_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Field_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_ForwardForecastPeriod_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_ForwardForecastPeriod_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Intercept_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Intercept_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_LegendLabel_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_LegendLabel_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Order_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Order_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Period_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Period_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Start_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Start_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Type_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Type_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesigner_Value_Description {
            get {
                return ResourceManager.GetString("OverlayDesigner_Value_Description", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerAggregateTypeLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerAggregateTypeLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerAverageLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerAverageLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerAxisLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerAxisLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerBackwardForecastPeriodLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerBackwardForecastPeriodLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerDetailLevelLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerDetailLevelLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerDisplayLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerDisplayLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerEndLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerEndLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerFieldLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerFieldLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerForwardForecastPeriodLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerForwardForecastPeriodLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerFrontLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerFrontLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerInterceptLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerInterceptLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerLegendLabelLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerLegendLabelLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerLinearTrendlineLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerLinearTrendlineLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerOrderLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerOrderLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerPeriodLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerPeriodLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerReferenceBandLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerReferenceBandLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerReferenceLineLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerReferenceLineLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerStartLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerStartLabel", resourceCulture);
            }
        }
        
        internal static string OverlayDesignerTotalLabel {
            get {
                return ResourceManager.GetString("OverlayDesignerTotalLabel", resourceCulture);
            }
        }
        
        internal static string PageBreak_BreakLocation_Description {
            get {
                return ResourceManager.GetString("PageBreak_BreakLocation_Description", resourceCulture);
            }
        }
        
        internal static string PageBreak_BreakLocation_DisplayName {
            get {
                return ResourceManager.GetString("PageBreak_BreakLocation_DisplayName", resourceCulture);
            }
        }
        
        internal static string PageBreak_Disabled_Description {
            get {
                return ResourceManager.GetString("PageBreak_Disabled_Description", resourceCulture);
            }
        }
        
        internal static string PageBreak_Disabled_DisplayName {
            get {
                return ResourceManager.GetString("PageBreak_Disabled_DisplayName", resourceCulture);
            }
        }
        
        internal static string PageBreak_ResetPageNumber_Description {
            get {
                return ResourceManager.GetString("PageBreak_ResetPageNumber_Description", resourceCulture);
            }
        }
        
        internal static string PageBreak_ResetPageNumber_DisplayName {
            get {
                return ResourceManager.GetString("PageBreak_ResetPageNumber_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotAction_BookmarkLink_Description {
            get {
                return ResourceManager.GetString("PlotAction_BookmarkLink_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Drillthrough_Description {
            get {
                return ResourceManager.GetString("PlotAction_Drillthrough_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Hyperlink_Description {
            get {
                return ResourceManager.GetString("PlotAction_Hyperlink_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Name_Description {
            get {
                return ResourceManager.GetString("PlotAction_Name_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Omit_Description {
            get {
                return ResourceManager.GetString("PlotAction_Omit_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Type_Description {
            get {
                return ResourceManager.GetString("PlotAction_Type_Description", resourceCulture);
            }
        }
        
        internal static string PlotAction_Value_Description {
            get {
                return ResourceManager.GetString("PlotAction_Value_Description", resourceCulture);
            }
        }
        
        internal static string PlotAreaDesigner_Axes_Description {
            get {
                return ResourceManager.GetString("PlotAreaDesigner_Axes_Description", resourceCulture);
            }
        }
        
        internal static string PlotAreaDesigner_Axes_DisplayName {
            get {
                return ResourceManager.GetString("PlotAreaDesigner_Axes_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Bar_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Bar_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Bar_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Bar_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_BarLines_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_BarLines_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_BarLines_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_BarLines_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_BarLinesStyle_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_BarLinesStyle_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_BarLinesStyle_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_BarLinesStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_CategoryGroups_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_CategoryGroups_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_CategoryGroups_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_CategoryGroups_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ClippingMode_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ClippingMode_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ClippingMode_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ClippingMode_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ColorSeries_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ColorSeries_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ColorSeries_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ColorSeries_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_CustomLabels_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_CustomLabels_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_CustomLabels_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_CustomLabels_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_DataSeries_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_DataSeries_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_DataSeries_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_DataSeries_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_InnerRadius_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_InnerRadius_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_InnerRadius_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_InnerRadius_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_LegendSeries_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_LegendSeries_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_LineAspect_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_LineAspect_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_LineAspect_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_LineAspect_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Offset_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Offset_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_Auto {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_Auto", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_Hide {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_Hide", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_Reposition {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_Reposition", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_OverlappingLabels_Show {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_OverlappingLabels_Show", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Overlays_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Overlays_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Overlays_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Overlays_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Pointers_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Pointers_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Pointers_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Pointers_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SeriesArrangement_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SeriesArrangement_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SeriesArrangement_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SeriesArrangement_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SeriesGroups_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SeriesGroups_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SeriesGroups_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SeriesGroups_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ShapeSeries_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ShapeSeries_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ShapeSeries_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ShapeSeries_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ShowNulls_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ShowNulls_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_ShowNulls_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_ShowNulls_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SizeSeries_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SizeSeries_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SizeSeries_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SizeSeries_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_StartAngle_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_StartAngle_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_StartAngle_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_StartAngle_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SwapAxes_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SwapAxes_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_SwapAxes_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_SwapAxes_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Sweep_Description {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Sweep_Description", resourceCulture);
            }
        }
        
        internal static string PlotConfigDesigner_Sweep_DisplayName {
            get {
                return ResourceManager.GetString("PlotConfigDesigner_Sweep_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_DataCollectionName_Description {
            get {
                return ResourceManager.GetString("PlotDesigner_DataCollectionName_Description", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_DataCollectionName_DisplayName {
            get {
                return ResourceManager.GetString("PlotDesigner_DataCollectionName_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_Name_Description {
            get {
                return ResourceManager.GetString("PlotDesigner_Name_Description", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("PlotDesigner_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_PlotType_Description {
            get {
                return ResourceManager.GetString("PlotDesigner_PlotType_Description", resourceCulture);
            }
        }
        
        internal static string PlotDesigner_PlotType_DisplayName {
            get {
                return ResourceManager.GetString("PlotDesigner_PlotType_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("PointDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string PointDesigner_Name_Description {
            get {
                return ResourceManager.GetString("PointDesigner_Name_Description", resourceCulture);
            }
        }
        
        internal static string PointDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("PointDesigner_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_PointTemplate_Description {
            get {
                return ResourceManager.GetString("PointDesigner_PointTemplate_Description", resourceCulture);
            }
        }
        
        internal static string PointDesigner_PointTemplate_DisplayName {
            get {
                return ResourceManager.GetString("PointDesigner_PointTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_UseCustomPointTemplate_Description {
            get {
                return ResourceManager.GetString("PointDesigner_UseCustomPointTemplate_Description", resourceCulture);
            }
        }
        
        internal static string PointDesigner_UseCustomPointTemplate_DisplayName {
            get {
                return ResourceManager.GetString("PointDesigner_UseCustomPointTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_VectorData_Description {
            get {
                return ResourceManager.GetString("PointDesigner_VectorData_Description", resourceCulture);
            }
        }
        
        internal static string PointDesigner_VectorData_DisplayName {
            get {
                return ResourceManager.GetString("PointDesigner_VectorData_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_X_Description {
            get {
                return ResourceManager.GetString("PointDesigner_X_Description", resourceCulture);
            }
        }
        
        internal static string PointDesigner_X_DisplayName {
            get {
                return ResourceManager.GetString("PointDesigner_X_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointDesigner_Y_Description {
            get {
                return ResourceManager.GetString("PointDesigner_Y_Description", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_End_Description {
            get {
                return ResourceManager.GetString("PointerDesigner_End_Description", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_End_DisplayName {
            get {
                return ResourceManager.GetString("PointerDesigner_End_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_NeedlePinWidth_Description {
            get {
                return ResourceManager.GetString("PointerDesigner_NeedlePinWidth_Description", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_NeedlePinWidth_DisplayName {
            get {
                return ResourceManager.GetString("PointerDesigner_NeedlePinWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_NeedleWidth_Description {
            get {
                return ResourceManager.GetString("PointerDesigner_NeedleWidth_Description", resourceCulture);
            }
        }
        
        internal static string PointerDesigner_NeedleWidth_DisplayName {
            get {
                return ResourceManager.GetString("PointerDesigner_NeedleWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_LayerData_Description {
            get {
                return ResourceManager.GetString("PointLayerDesigner_LayerData_Description", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_LayerData_DisplayName {
            get {
                return ResourceManager.GetString("PointLayerDesigner_LayerData_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_PointRules_Description {
            get {
                return ResourceManager.GetString("PointLayerDesigner_PointRules_Description", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_PointRules_DisplayName {
            get {
                return ResourceManager.GetString("PointLayerDesigner_PointRules_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_PointTemplate_Description {
            get {
                return ResourceManager.GetString("PointLayerDesigner_PointTemplate_Description", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_PointTemplate_DisplayName {
            get {
                return ResourceManager.GetString("PointLayerDesigner_PointTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_SpatialData_Description {
            get {
                return ResourceManager.GetString("PointLayerDesigner_SpatialData_Description", resourceCulture);
            }
        }
        
        internal static string PointLayerDesigner_SpatialData_DisplayName {
            get {
                return ResourceManager.GetString("PointLayerDesigner_SpatialData_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointLayerSpatialDataDesigner_Points_Description {
            get {
                return ResourceManager.GetString("PointLayerSpatialDataDesigner_Points_Description", resourceCulture);
            }
        }
        
        internal static string PointLayerSpatialDataDesigner_Points_DisplayName {
            get {
                return ResourceManager.GetString("PointLayerSpatialDataDesigner_Points_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_ColorRule_Description {
            get {
                return ResourceManager.GetString("PointRulesDesigner_ColorRule_Description", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_ColorRule_DisplayName {
            get {
                return ResourceManager.GetString("PointRulesDesigner_ColorRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_MarkerRule_Description {
            get {
                return ResourceManager.GetString("PointRulesDesigner_MarkerRule_Description", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_MarkerRule_DisplayName {
            get {
                return ResourceManager.GetString("PointRulesDesigner_MarkerRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_SizeRule_Description {
            get {
                return ResourceManager.GetString("PointRulesDesigner_SizeRule_Description", resourceCulture);
            }
        }
        
        internal static string PointRulesDesigner_SizeRule_DisplayName {
            get {
                return ResourceManager.GetString("PointRulesDesigner_SizeRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("PolygonDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_CenterPointRules_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_CenterPointRules_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_CenterPointRules_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_CenterPointRules_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_CenterPointTemplate_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_CenterPointTemplate_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_CenterPointTemplate_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_CenterPointTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_LayerData_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_LayerData_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_LayerData_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_LayerData_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_PolygonRules_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_PolygonRules_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_PolygonRules_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_PolygonRules_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_PolygonTemplate_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_PolygonTemplate_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_PolygonTemplate_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_PolygonTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_SpatialData_Description {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_SpatialData_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerDesigner_SpatialData_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerDesigner_SpatialData_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonLayerSpatialDataDesigner_Polygons_Description {
            get {
                return ResourceManager.GetString("PolygonLayerSpatialDataDesigner_Polygons_Description", resourceCulture);
            }
        }
        
        internal static string PolygonLayerSpatialDataDesigner_Polygons_DisplayName {
            get {
                return ResourceManager.GetString("PolygonLayerSpatialDataDesigner_Polygons_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonRulesDesigner_ColorRule_Description {
            get {
                return ResourceManager.GetString("PolygonRulesDesigner_ColorRule_Description", resourceCulture);
            }
        }
        
        internal static string PolygonRulesDesigner_ColorRule_DisplayName {
            get {
                return ResourceManager.GetString("PolygonRulesDesigner_ColorRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonTemplateDesigner_Action_Description {
            get {
                return ResourceManager.GetString("PolygonTemplateDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string PolygonTemplateDesigner_Action_DisplayName {
            get {
                return ResourceManager.GetString("PolygonTemplateDesigner_Action_DisplayName", resourceCulture);
            }
        }
        
        internal static string PolygonTemplateDesigner_TextColor_Description {
            get {
                return ResourceManager.GetString("PolygonTemplateDesigner_TextColor_Description", resourceCulture);
            }
        }
        
        internal static string PolygonTemplateDesigner_TextColor_DisplayName {
            get {
                return ResourceManager.GetString("PolygonTemplateDesigner_TextColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string PropertyAccessibleDescription {
            get {
                return ResourceManager.GetString("PropertyAccessibleDescription", resourceCulture);
            }
        }
        
        internal static string PropertyAccessibleDescriptionDescription {
            get {
                return ResourceManager.GetString("PropertyAccessibleDescriptionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyAction {
            get {
                return ResourceManager.GetString("PropertyAction", resourceCulture);
            }
        }
        
        internal static string PropertyActionDescription {
            get {
                return ResourceManager.GetString("PropertyActionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyAngle {
            get {
                return ResourceManager.GetString("PropertyAngle", resourceCulture);
            }
        }
        
        internal static string PropertyAngleDescription {
            get {
                return ResourceManager.GetString("PropertyAngleDescription", resourceCulture);
            }
        }

        internal static string PropertyAuthor {
            get {
                return ResourceManager.GetString("PropertyAuthor", resourceCulture);
            }
        }
    }
}
