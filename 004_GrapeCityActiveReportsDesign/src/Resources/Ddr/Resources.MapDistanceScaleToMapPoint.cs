namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    internal partial class Resources {

        internal static string MapDistanceScale_Position_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_Position_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_RightMargin_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_RightMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_RightMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_RightMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_ScaleBorderColor_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_ScaleBorderColor_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_ScaleBorderColor_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_ScaleBorderColor_DisplayName", resourceCulture);
            }
        }

        internal static string MapDistanceScale_ScaleColor_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_ScaleColor_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_ScaleColor_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_ScaleColor_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_ToolTip_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_ToolTip_Description", resourceCulture);
            }
        }

        internal static string MapDistanceScale_ToolTip_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_ToolTip_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_TopMargin_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_TopMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_TopMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_TopMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapDistanceScale_ZIndex_Description {
            get {
                return ResourceManager.GetString("MapDistanceScale_ZIndex_Description", resourceCulture);
            }
        }
        
        internal static string MapDistanceScale_ZIndex_DisplayName {
            get {
                return ResourceManager.GetString("MapDistanceScale_ZIndex_DisplayName", resourceCulture);
            }
        }

        internal static string MapFieldDefinitionDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("MapFieldDefinitionDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string MapFieldDefinitionDesigner_DataType_Description {
            get {
                return ResourceManager.GetString("MapFieldDefinitionDesigner_DataType_Description", resourceCulture);
            }
        }
        
        internal static string MapFieldDefinitionDesigner_DataType_DisplayName {
            get {
                return ResourceManager.GetString("MapFieldDefinitionDesigner_DataType_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapFieldDefinitionDesigner_Name_Description {
            get {
                return ResourceManager.GetString("MapFieldDefinitionDesigner_Name_Description", resourceCulture);
            }
        }
        
        internal static string MapFieldDefinitionDesigner_Name_DisplayName {
            get {
                return ResourceManager.GetString("MapFieldDefinitionDesigner_Name_DisplayName", resourceCulture);
            }
        }

        internal static string MapGridLines_Hidden_Description {
            get {
                return ResourceManager.GetString("MapGridLines_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapGridLines_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapGridLines_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapGridLines_Interval_Description {
            get {
                return ResourceManager.GetString("MapGridLines_Interval_Description", resourceCulture);
            }
        }
        
        internal static string MapGridLines_Interval_DisplayName {
            get {
                return ResourceManager.GetString("MapGridLines_Interval_DisplayName", resourceCulture);
            }
        }

        internal static string MapGridLines_LabelPosition_Description {
            get {
                return ResourceManager.GetString("MapGridLines_LabelPosition_Description", resourceCulture);
            }
        }
        
        internal static string MapGridLines_LabelPosition_DisplayName {
            get {
                return ResourceManager.GetString("MapGridLines_LabelPosition_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapGridLines_ShowLabels_Description {
            get {
                return ResourceManager.GetString("MapGridLines_ShowLabels_Description", resourceCulture);
            }
        }
        
        internal static string MapGridLines_ShowLabels_DisplayName {
            get {
                return ResourceManager.GetString("MapGridLines_ShowLabels_DisplayName", resourceCulture);
            }
        }

        internal static string MapLayer_MaximumZoom_Description {
            get {
                return ResourceManager.GetString("MapLayer_MaximumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapLayer_MaximumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapLayer_MaximumZoom_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLayer_MinimumZoom_Description {
            get {
                return ResourceManager.GetString("MapLayer_MinimumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapLayer_MinimumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapLayer_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapLayer_Transparency_Description {
            get {
                return ResourceManager.GetString("MapLayer_Transparency_Description", resourceCulture);
            }
        }
        
        internal static string MapLayer_Transparency_DisplayName {
            get {
                return ResourceManager.GetString("MapLayer_Transparency_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLayer_VisibilityMode_Description {
            get {
                return ResourceManager.GetString("MapLayer_VisibilityMode_Description", resourceCulture);
            }
        }
        
        internal static string MapLayer_VisibilityMode_DisplayName {
            get {
                return ResourceManager.GetString("MapLayer_VisibilityMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_AutoFitTextDisabled_Description {
            get {
                return ResourceManager.GetString("MapLegend_AutoFitTextDisabled_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_AutoFitTextDisabled_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_AutoFitTextDisabled_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_BottomMargin_Description {
            get {
                return ResourceManager.GetString("MapLegend_BottomMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_BottomMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_BottomMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_DockOutsideViewport_Description {
            get {
                return ResourceManager.GetString("MapLegend_DockOutsideViewport_Description", resourceCulture);
            }
        }

        internal static string MapLegend_DockOutsideViewport_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_DockOutsideViewport_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_EquallySpacedItems_Description {
            get {
                return ResourceManager.GetString("MapLegend_EquallySpacedItems_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_EquallySpacedItems_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_EquallySpacedItems_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_Hidden_Description {
            get {
                return ResourceManager.GetString("MapLegend_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_InterlacedRows_Description {
            get {
                return ResourceManager.GetString("MapLegend_InterlacedRows_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_InterlacedRows_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_InterlacedRows_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_InterlacedRowsColor_Description {
            get {
                return ResourceManager.GetString("MapLegend_InterlacedRowsColor_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_InterlacedRowsColor_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_InterlacedRowsColor_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_Layout_Description {
            get {
                return ResourceManager.GetString("MapLegend_Layout_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_Layout_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_Layout_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_LeftMargin_Description {
            get {
                return ResourceManager.GetString("MapLegend_LeftMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_LeftMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_LeftMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_MinFontSize_Description {
            get {
                return ResourceManager.GetString("MapLegend_MinFontSize_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_MinFontSize_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_MinFontSize_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegend_Name_Description {
            get {
                return ResourceManager.GetString("MapLegend_Name_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_Name_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_Position_Description {
            get {
                return ResourceManager.GetString("MapLegend_Position_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_Position_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_Position_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_RightMargin_Description {
            get {
                return ResourceManager.GetString("MapLegend_RightMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_RightMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_RightMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_TextWrapThreshold_Description {
            get {
                return ResourceManager.GetString("MapLegend_TextWrapThreshold_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_TextWrapThreshold_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_TextWrapThreshold_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_ToolTip_Description {
            get {
                return ResourceManager.GetString("MapLegend_ToolTip_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_ToolTip_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_ToolTip_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_TopMargin_Description {
            get {
                return ResourceManager.GetString("MapLegend_TopMargin_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_TopMargin_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_TopMargin_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegend_ZIndex_Description {
            get {
                return ResourceManager.GetString("MapLegend_ZIndex_Description", resourceCulture);
            }
        }
        
        internal static string MapLegend_ZIndex_DisplayName {
            get {
                return ResourceManager.GetString("MapLegend_ZIndex_DisplayName", resourceCulture);
            }
        }

        internal static string MapLegendTitle_Caption_Description {
            get {
                return ResourceManager.GetString("MapLegendTitle_Caption_Description", resourceCulture);
            }
        }
        
        internal static string MapLegendTitle_Caption_DisplayName {
            get {
                return ResourceManager.GetString("MapLegendTitle_Caption_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegendTitle_TitleSeparator_Description {
            get {
                return ResourceManager.GetString("MapLegendTitle_TitleSeparator_Description", resourceCulture);
            }
        }
        
        internal static string MapLegendTitle_TitleSeparator_DisplayName {
            get {
                return ResourceManager.GetString("MapLegendTitle_TitleSeparator_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLegendTitle_TitleSeparatorColor_Description {
            get {
                return ResourceManager.GetString("MapLegendTitle_TitleSeparatorColor_Description", resourceCulture);
            }
        }
        
        internal static string MapLegendTitle_TitleSeparatorColor_DisplayName {
            get {
                return ResourceManager.GetString("MapLegendTitle_TitleSeparatorColor_DisplayName", resourceCulture);
            }
        }

        internal static string MapLimits_MaximumX_Description {
            get {
                return ResourceManager.GetString("MapLimits_MaximumX_Description", resourceCulture);
            }
        }
        
        internal static string MapLimits_MaximumX_DisplayName {
            get {
                return ResourceManager.GetString("MapLimits_MaximumX_DisplayName", resourceCulture);
            }
        }

        internal static string MapLimits_MaximumY_Description {
            get {
                return ResourceManager.GetString("MapLimits_MaximumY_Description", resourceCulture);
            }
        }
        
        internal static string MapLimits_MaximumY_DisplayName {
            get {
                return ResourceManager.GetString("MapLimits_MaximumY_DisplayName", resourceCulture);
            }
        }

        internal static string MapLimits_MinimumX_Description {
            get {
                return ResourceManager.GetString("MapLimits_MinimumX_Description", resourceCulture);
            }
        }
        
        internal static string MapLimits_MinimumX_DisplayName {
            get {
                return ResourceManager.GetString("MapLimits_MinimumX_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLimits_MinimumY_Description {
            get {
                return ResourceManager.GetString("MapLimits_MinimumY_Description", resourceCulture);
            }
        }
        
        internal static string MapLimits_MinimumY_DisplayName {
            get {
                return ResourceManager.GetString("MapLimits_MinimumY_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineLayer_MaximumZoom_Description {
            get {
                return ResourceManager.GetString("MapLineLayer_MaximumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_MaximumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapLineLayer_MaximumZoom_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_MinimumZoom_Description {
            get {
                return ResourceManager.GetString("MapLineLayer_MinimumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_MinimumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapLineLayer_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineLayer_Name_Description {
            get {
                return ResourceManager.GetString("MapLineLayer_Name_Description", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_Name_DisplayName {
            get {
                return ResourceManager.GetString("MapLineLayer_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_Transparency_Description {
            get {
                return ResourceManager.GetString("MapLineLayer_Transparency_Description", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_Transparency_DisplayName {
            get {
                return ResourceManager.GetString("MapLineLayer_Transparency_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_VisibilityMode_Description {
            get {
                return ResourceManager.GetString("MapLineLayer_VisibilityMode_Description", resourceCulture);
            }
        }
        
        internal static string MapLineLayer_VisibilityMode_DisplayName {
            get {
                return ResourceManager.GetString("MapLineLayer_VisibilityMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_DataElementLabel_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementLabel_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_DataElementLabel_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementLabel_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_DataElementName_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementName_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_DataElementName_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementName_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_DataElementOutput_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementOutput_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_DataElementOutput_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_DataElementOutput_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_Hidden_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_Label_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_Label_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_Label_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_Label_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_LabelPlacement_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_LabelPlacement_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_LabelPlacement_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_LabelPlacement_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_OffsetX_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_OffsetX_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_OffsetX_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_OffsetX_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_OffsetY_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_OffsetY_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_OffsetY_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_OffsetY_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_ToolTip_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_ToolTip_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_ToolTip_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_ToolTip_DisplayName", resourceCulture);
            }
        }

        internal static string MapLineTemplate_Width_Description {
            get {
                return ResourceManager.GetString("MapLineTemplate_Width_Description", resourceCulture);
            }
        }
        
        internal static string MapLineTemplate_Width_DisplayName {
            get {
                return ResourceManager.GetString("MapLineTemplate_Width_DisplayName", resourceCulture);
            }
        }

        internal static string MapLocation_Left_Description {
            get {
                return ResourceManager.GetString("MapLocation_Left_Description", resourceCulture);
            }
        }
        
        internal static string MapLocation_Left_DisplayName {
            get {
                return ResourceManager.GetString("MapLocation_Left_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLocation_Top_Description {
            get {
                return ResourceManager.GetString("MapLocation_Top_Description", resourceCulture);
            }
        }
        
        internal static string MapLocation_Top_DisplayName {
            get {
                return ResourceManager.GetString("MapLocation_Top_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapLocation_Unit_Description {
            get {
                return ResourceManager.GetString("MapLocation_Unit_Description", resourceCulture);
            }
        }
        
        internal static string MapLocation_Unit_DisplayName {
            get {
                return ResourceManager.GetString("MapLocation_Unit_DisplayName", resourceCulture);
            }
        }

        internal static string MapLocationDesigner_Docked_Description {
            get {
                return ResourceManager.GetString("MapLocationDesigner_Docked_Description", resourceCulture);
            }
        }
        
        internal static string MapLocationDesigner_Docked_DisplayName {
            get {
                return ResourceManager.GetString("MapLocationDesigner_Docked_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerImage_MIMEType_Description {
            get {
                return ResourceManager.GetString("MapMarkerImage_MIMEType_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_MIMEType_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerImage_MIMEType_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_ResizeMode_Description {
            get {
                return ResourceManager.GetString("MapMarkerImage_ResizeMode_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_ResizeMode_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerImage_ResizeMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerImage_Source_Description {
            get {
                return ResourceManager.GetString("MapMarkerImage_Source_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_Source_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerImage_Source_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_TransparentColor_Description {
            get {
                return ResourceManager.GetString("MapMarkerImage_TransparentColor_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_TransparentColor_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerImage_TransparentColor_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerImage_Value_Description {
            get {
                return ResourceManager.GetString("MapMarkerImage_Value_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerImage_Value_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerImage_Value_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerRule_BucketCount_Description {
            get {
                return ResourceManager.GetString("MapMarkerRule_BucketCount_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_BucketCount_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerRule_BucketCount_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_EndValue_Description {
            get {
                return ResourceManager.GetString("MapMarkerRule_EndValue_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_EndValue_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerRule_EndValue_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_LegendName_Description {
            get {
                return ResourceManager.GetString("MapMarkerRule_LegendName_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_LegendName_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerRule_LegendName_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerRule_LegendText_Description {
            get {
                return ResourceManager.GetString("MapMarkerRule_LegendText_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_LegendText_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerRule_LegendText_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_StartValue_Description {
            get {
                return ResourceManager.GetString("MapMarkerRule_StartValue_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerRule_StartValue_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerRule_StartValue_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_DataElementLabel_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementLabel_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_DataElementLabel_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementLabel_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_DataElementName_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementName_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_DataElementName_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementName_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_DataElementOutput_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementOutput_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_DataElementOutput_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_DataElementOutput_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_Hidden_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Hidden_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_Hidden_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Hidden_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_Label_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Label_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_Label_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Label_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_LabelPlacement_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_LabelPlacement_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_LabelPlacement_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_LabelPlacement_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_OffsetX_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_OffsetX_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_OffsetX_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_OffsetX_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_OffsetY_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_OffsetY_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_OffsetY_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_OffsetY_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_Size_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Size_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_Size_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_Size_DisplayName", resourceCulture);
            }
        }

        internal static string MapMarkerTemplate_ToolTip_Description {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_ToolTip_Description", resourceCulture);
            }
        }
        
        internal static string MapMarkerTemplate_ToolTip_DisplayName {
            get {
                return ResourceManager.GetString("MapMarkerTemplate_ToolTip_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointLayer_MaximumZoom_Description {
            get {
                return ResourceManager.GetString("MapPointLayer_MaximumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_MaximumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapPointLayer_MaximumZoom_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_MinimumZoom_Description {
            get {
                return ResourceManager.GetString("MapPointLayer_MinimumZoom_Description", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_MinimumZoom_DisplayName {
            get {
                return ResourceManager.GetString("MapPointLayer_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointLayer_Name_Description {
            get {
                return ResourceManager.GetString("MapPointLayer_Name_Description", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_Name_DisplayName {
            get {
                return ResourceManager.GetString("MapPointLayer_Name_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_Transparency_Description {
            get {
                return ResourceManager.GetString("MapPointLayer_Transparency_Description", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_Transparency_DisplayName {
            get {
                return ResourceManager.GetString("MapPointLayer_Transparency_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_VisibilityMode_Description {
            get {
                return ResourceManager.GetString("MapPointLayer_VisibilityMode_Description", resourceCulture);
            }
        }
        
        internal static string MapPointLayer_VisibilityMode_DisplayName {
            get {
                return ResourceManager.GetString("MapPointLayer_VisibilityMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_DataElementLabel_Description {
            get {
                return ResourceManager.GetString("MapPointTemplate_DataElementLabel_Description", resourceCulture);
            }
        }
        
        internal static string MapPointTemplate_DataElementLabel_DisplayName {
            get {
                return ResourceManager.GetString("MapPointTemplate_DataElementLabel_DisplayName", resourceCulture);
            }
        }
        
        internal static string MapPointTemplate_DataElementName_Description {
            get {
                return ResourceManager.GetString("MapPointTemplate_DataElementName_Description", resourceCulture);
            }
        }
        
        internal static string MapPointTemplate_DataElementName_DisplayName {
            get {
                return ResourceManager.GetString("MapPointTemplate_DataElementName_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_DataElementOutput_Description {
            get {
                return ResourceManager.GetString("MapPointTemplate_DataElementOutput_Description", resourceCulture);
            }
        }
    }
}
