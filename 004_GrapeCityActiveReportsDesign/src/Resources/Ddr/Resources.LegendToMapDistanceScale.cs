namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    internal partial class Resources {
        
        internal static string LegendDesigner_Title_Description {
            get {
                return ResourceManager.GetString("LegendDesigner_Title_Description", resourceCulture);
            }
        }
        
        internal static string LegendDesigner_Title_DisplayName {
            get {
                return ResourceManager.GetString("LegendDesigner_Title_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Action_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Field_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Field_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Field_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Field_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Hidden_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_IconColor_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_IconColor_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_IconColor_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_IconColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_MaxHeight_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_MaxHeight_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_MaxHeight_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_MaxHeight_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_MaxWidth_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_MaxWidth_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_MaxWidth_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_MaxWidth_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_Custom_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_Custom_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_DataValues_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_DataValues_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_None_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_None_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Mode_SeriesGroups_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Mode_SeriesGroups_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Orientation_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Orientation_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Orientation_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Orientation_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Position_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Position_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Position_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Position_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Ranges_Description {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Ranges_Description", resourceCulture);
            }
        }
        
        internal static string LegendSeriesDesigner_Ranges_DisplayName {
            get {
                return ResourceManager.GetString("LegendSeriesDesigner_Ranges_DisplayName", resourceCulture);
            }
        }
        
        internal static string LegendsGlyphLabel {
            get {
                return ResourceManager.GetString("LegendsGlyphLabel", resourceCulture);
            }
        }
        
        internal static string LegendsPropertyGridCategoryGroup {
            get {
                return ResourceManager.GetString("LegendsPropertyGridCategoryGroup", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("LevelDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_DisplayFillCharacters_Description {
            get {
                return ResourceManager.GetString("LevelDesigner_DisplayFillCharacters_Description", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_DisplayFillCharacters_DisplayName {
            get {
                return ResourceManager.GetString("LevelDesigner_DisplayFillCharacters_DisplayName", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_DisplayPageNumber_Description {
            get {
                return ResourceManager.GetString("LevelDesigner_DisplayPageNumber_Description", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_DisplayPageNumber_DisplayName {
            get {
                return ResourceManager.GetString("LevelDesigner_DisplayPageNumber_DisplayName", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_TextIndent_Description {
            get {
                return ResourceManager.GetString("LevelDesigner_TextIndent_Description", resourceCulture);
            }
        }
        
        internal static string LevelDesigner_TextIndent_DisplayName {
            get {
                return ResourceManager.GetString("LevelDesigner_TextIndent_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("LineDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LayerData_Description {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LayerData_Description", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LayerData_DisplayName {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LayerData_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LineRules_Description {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LineRules_Description", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LineRules_DisplayName {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LineRules_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LineTemplate_Description {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LineTemplate_Description", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_LineTemplate_DisplayName {
            get {
                return ResourceManager.GetString("LineLayerDesigner_LineTemplate_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_SpatialData_Description {
            get {
                return ResourceManager.GetString("LineLayerDesigner_SpatialData_Description", resourceCulture);
            }
        }
        
        internal static string LineLayerDesigner_SpatialData_DisplayName {
            get {
                return ResourceManager.GetString("LineLayerDesigner_SpatialData_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineLayerSpatialDataDesigner_Lines_Description {
            get {
                return ResourceManager.GetString("LineLayerSpatialDataDesigner_Lines_Description", resourceCulture);
            }
        }
        
        internal static string LineLayerSpatialDataDesigner_Lines_DisplayName {
            get {
                return ResourceManager.GetString("LineLayerSpatialDataDesigner_Lines_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineRulesDesigner_ColorRule_Description {
            get {
                return ResourceManager.GetString("LineRulesDesigner_ColorRule_Description", resourceCulture);
            }
        }
        
        internal static string LineRulesDesigner_ColorRule_DisplayName {
            get {
                return ResourceManager.GetString("LineRulesDesigner_ColorRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineRulesDesigner_SizeRule_Description {
            get {
                return ResourceManager.GetString("LineRulesDesigner_SizeRule_Description", resourceCulture);
            }
        }
        
        internal static string LineRulesDesigner_SizeRule_DisplayName {
            get {
                return ResourceManager.GetString("LineRulesDesigner_SizeRule_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineStyleDesigner_LinePosition_Description {
            get {
                return ResourceManager.GetString("LineStyleDesigner_LinePosition_Description", resourceCulture);
            }
        }
        
        internal static string LineStyleDesigner_LinePosition_DisplayName {
            get {
                return ResourceManager.GetString("LineStyleDesigner_LinePosition_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_Action_Description {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_Action_Description", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_Action_DisplayName {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_Action_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_LineStyle_Description {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_LineStyle_Description", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_LineStyle_DisplayName {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_LineStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_TextColor_Description {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_TextColor_Description", resourceCulture);
            }
        }
        
        internal static string LineTemplateDesigner_TextColor_DisplayName {
            get {
                return ResourceManager.GetString("LineTemplateDesigner_TextColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MainMenuReport {
            get {
                return ResourceManager.GetString("MainMenuReport", resourceCulture);
            }
        }
        
        internal static string Map_AntiAliasing_Description {
            get {
                return ResourceManager.GetString("Map_AntiAliasing_Description", resourceCulture);
            }
        }
        
        internal static string Map_AntiAliasing_DisplayName {
            get {
                return ResourceManager.GetString("Map_AntiAliasing_DisplayName", resourceCulture);
            }
        }
        
        internal static string Map_MaximumSpatialElementCount_Description {
            get {
                return ResourceManager.GetString("Map_MaximumSpatialElementCount_Description", resourceCulture);
            }
        }
        
        internal static string Map_MaximumSpatialElementCount_DisplayName {
            get {
                return ResourceManager.GetString("Map_MaximumSpatialElementCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string Map_MaximumTotalPointCount_Description {
            get {
                return ResourceManager.GetString("Map_MaximumTotalPointCount_Description", resourceCulture);
            }
        }
        
        internal static string Map_MaximumTotalPointCount_DisplayName {
            get {
                return ResourceManager.GetString("Map_MaximumTotalPointCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string Map_ShadowIntensity_Description {
            get {
                return ResourceManager.GetString("Map_ShadowIntensity_Description", resourceCulture);
            }
        }
        
        internal static string Map_ShadowIntensity_DisplayName {
            get {
                return ResourceManager.GetString("Map_ShadowIntensity_DisplayName", resourceCulture);
            }
        }
        
        internal static string Map_TextAntiAliasingQuality_Description {
            get {
                return ResourceManager.GetString("Map_TextAntiAliasingQuality_Description", resourceCulture);
            }
        }
        
        internal static string Map_TextAntiAliasingQuality_DisplayName {
            get {
                return ResourceManager.GetString("Map_TextAntiAliasingQuality_DisplayName", resourceCulture);
            }
        }
        
        internal static string Map_TileLanguage_Description {
            get {
                return ResourceManager.GetString("Map_TileLanguage_Description", resourceCulture);
            }
        }
        
        internal static string Map_TileLanguage_DisplayName {
            get {
                return ResourceManager.GetString("Map_TileLanguage_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPair_BindingExpression_Description {
            get {
                return ResourceManager.GetString("MapBindingFieldPair_BindingExpression_Description", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPair_BindingExpression_DisplayName {
            get {
                return ResourceManager.GetString("MapBindingFieldPair_BindingExpression_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPair_FieldName_Description {
            get {
                return ResourceManager.GetString("MapBindingFieldPair_FieldName_Description", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPair_FieldName_DisplayName {
            get {
                return ResourceManager.GetString("MapBindingFieldPair_FieldName_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPairDesigner_BindingExpression_Description {
            get {
                return ResourceManager.GetString("MapBindingFieldPairDesigner_BindingExpression_Description", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPairDesigner_BindingExpression_DisplayName {
            get {
                return ResourceManager.GetString("MapBindingFieldPairDesigner_BindingExpression_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPairDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("MapBindingFieldPairDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPairDesigner_FieldName_Description {
            get {
                return ResourceManager.GetString("MapBindingFieldPairDesigner_FieldName_Description", resourceCulture);
            }
        }
        
        internal static string MapBindingFieldPairDesigner_FieldName_DisplayName {
            get {
                return ResourceManager.GetString("MapBindingFieldPairDesigner_FieldName_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_BucketCount_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_BucketCount_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_BucketCount_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_BucketCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_EndValue_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_EndValue_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_EndValue_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_EndValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_LegendName_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_LegendName_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_LegendName_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_LegendName_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_LegendText_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_LegendText_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_LegendText_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_LegendText_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_Palette_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_Palette_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_Palette_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_Palette_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_ShowInColorScale_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_ShowInColorScale_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_ShowInColorScale_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_ShowInColorScale_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_StartValue_Description {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_StartValue_Description", resourceCulture);
            }
        }
        
        internal static string MapColorPaletteRule_StartValue_DisplayName {
            get {
                return ResourceManager.GetString("MapColorPaletteRule_StartValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_BucketCount_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_BucketCount_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_BucketCount_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_BucketCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_EndColor_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_EndColor_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_EndColor_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_EndColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_EndValue_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_EndValue_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_EndValue_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_EndValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_LegendName_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_LegendName_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_LegendName_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_LegendName_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_LegendText_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_LegendText_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_LegendText_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_LegendText_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_MiddleColor_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_MiddleColor_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_MiddleColor_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_MiddleColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_ShowInColorScale_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_ShowInColorScale_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_ShowInColorScale_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_ShowInColorScale_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_StartColor_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_StartColor_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_StartColor_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_StartColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_StartValue_Description {
            get {
                return ResourceManager.GetString("MapColorRangeRule_StartValue_Description", resourceCulture);
            }
        }
        
        internal static string MapColorRangeRule_StartValue_DisplayName {
            get {
                return ResourceManager.GetString("MapColorRangeRule_StartValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_BottomMargin_Description {
            get {
                return ResourceManager.GetString("MapColorScale_BottomMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_BottomMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_BottomMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ColorBarBorderColor_Description {
            get {
                return ResourceManager.GetString("MapColorScale_ColorBarBorderColor_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ColorBarBorderColor_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_ColorBarBorderColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_DockOutsideViewport_Description {
            get {
                return ResourceManager.GetString("MapColorScale_DockOutsideViewport_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_DockOutsideViewport_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_DockOutsideViewport_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_Hidden_Description {
            get {
                return ResourceManager.GetString("MapColorScale_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_HideEndLabels_Description {
            get {
                return ResourceManager.GetString("MapColorScale_HideEndLabels_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_HideEndLabels_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_HideEndLabels_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelBehavior_Description {
            get {
                return ResourceManager.GetString("MapColorScale_LabelBehavior_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelBehavior_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_LabelBehavior_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelFormat_Description {
            get {
                return ResourceManager.GetString("MapColorScale_LabelFormat_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelFormat_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_LabelFormat_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelInterval_Description {
            get {
                return ResourceManager.GetString("MapColorScale_LabelInterval_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelInterval_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_LabelInterval_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelPlacement_Description {
            get {
                return ResourceManager.GetString("MapColorScale_LabelPlacement_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LabelPlacement_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_LabelPlacement_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LeftMargin_Description {
            get {
                return ResourceManager.GetString("MapColorScale_LeftMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_LeftMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_LeftMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_NoDataText_Description {
            get {
                return ResourceManager.GetString("MapColorScale_NoDataText_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_NoDataText_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_NoDataText_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_Position_Description {
            get {
                return ResourceManager.GetString("MapColorScale_Position_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_Position_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_Position_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_RangeGapColor_Description {
            get {
                return ResourceManager.GetString("MapColorScale_RangeGapColor_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_RangeGapColor_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_RangeGapColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_RightMargin_Description {
            get {
                return ResourceManager.GetString("MapColorScale_RightMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_RightMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_RightMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_TickMarkLength_Description {
            get {
                return ResourceManager.GetString("MapColorScale_TickMarkLength_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_TickMarkLength_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_TickMarkLength_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ToolTip_Description {
            get {
                return ResourceManager.GetString("MapColorScale_ToolTip_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ToolTip_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_ToolTip_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_TopMargin_Description {
            get {
                return ResourceManager.GetString("MapColorScale_TopMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_TopMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_TopMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ZIndex_Description {
            get {
                return ResourceManager.GetString("MapColorScale_ZIndex_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScale_ZIndex_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScale_ZIndex_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapColorScaleTitle_Caption_Description {
            get {
                return ResourceManager.GetString("MapColorScaleTitle_Caption_Description", resourceCulture);
            }
        }
        
        internal static string MapColorScaleTitle_Caption_DisplayName {
            get {
                return ResourceManager.GetString("MapColorScaleTitle_Caption_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("MapCustomColorDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_BucketCount_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_BucketCount_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_BucketCount_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_BucketCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_EndValue_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_EndValue_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_EndValue_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_EndValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_LegendName_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_LegendName_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_LegendName_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_LegendName_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_LegendText_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_LegendText_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_LegendText_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_LegendText_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_ShowInColorScale_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_ShowInColorScale_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_ShowInColorScale_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_ShowInColorScale_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_StartValue_Description {
            get {
                return ResourceManager.GetString("MapCustomColorRule_StartValue_Description", resourceCulture);
            }
        }
        
        internal static string MapCustomColorRule_StartValue_DisplayName {
            get {
                return ResourceManager.GetString("MapCustomColorRule_StartValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_BottomMargin_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_BottomMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_BottomMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_BottomMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_DockOutsideViewport_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_DockOutsideViewport_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_DockOutsideViewport_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_DockOutsideViewport_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_Hidden_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_LeftMargin_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_LeftMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_LeftMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_LeftMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_Position_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_Position_Description", resourceCulture);
            }
        }
    }
}
