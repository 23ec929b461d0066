namespace GrapeCity.ActiveReports.Design.Resources.Ddr
{
    internal partial class Resources
    {
        internal static string MapPointTemplate_DataElementOutput_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_DataElementOutput_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_Hidden_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_Hidden_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_Hidden_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_Hidden_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_Label_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_Label_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_Label_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_Label_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_LabelPlacement_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_LabelPlacement_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_LabelPlacement_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_LabelPlacement_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_OffsetX_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_OffsetX_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_OffsetX_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_OffsetX_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_OffsetY_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_OffsetY_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_OffsetY_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_OffsetY_DisplayName", resourceCulture);
            }
        }

        internal static string MapPointTemplate_ToolTip_Description
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_ToolTip_Description", resourceCulture);
            }
        }

        internal static string MapPointTemplate_ToolTip_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPointTemplate_ToolTip_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_MaximumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_MaximumZoom_Description", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_MaximumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_MaximumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_MinimumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_MinimumZoom_Description", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_MinimumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_Name_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_Name_Description", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_Name_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_Name_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_Transparency_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_Transparency_Description", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_Transparency_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_Transparency_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_VisibilityMode_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_VisibilityMode_Description", resourceCulture);
            }
        }

        internal static string MapPolygonLayer_VisibilityMode_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonLayer_VisibilityMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_CenterPointOffsetX_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_CenterPointOffsetX_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_CenterPointOffsetX_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_CenterPointOffsetX_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_CenterPointOffsetY_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_CenterPointOffsetY_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_CenterPointOffsetY_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_CenterPointOffsetY_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementLabel_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementLabel_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementLabel_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementLabel_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementName_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementName_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementName_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementName_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementOutput_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementOutput_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_DataElementOutput_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_DataElementOutput_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_Hidden_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_Hidden_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_Hidden_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_Hidden_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_Label_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_Label_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_Label_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_Label_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_LabelPlacement_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_LabelPlacement_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_LabelPlacement_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_LabelPlacement_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_OffsetX_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_OffsetX_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_OffsetX_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_OffsetX_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_OffsetY_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_OffsetY_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_OffsetY_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_OffsetY_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ScaleFactor_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ScaleFactor_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ScaleFactor_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ScaleFactor_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ShowLabel_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ShowLabel_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ShowLabel_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ShowLabel_DisplayName", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ToolTip_Description
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ToolTip_Description", resourceCulture);
            }
        }

        internal static string MapPolygonTemplate_ToolTip_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapPolygonTemplate_ToolTip_DisplayName", resourceCulture);
            }
        }

        internal static string MapShapefile_MapFieldNames_Description
        {
            get
            {
                return ResourceManager.GetString("MapShapefile_MapFieldNames_Description", resourceCulture);
            }
        }

        internal static string MapShapefile_MapFieldNames_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapShapefile_MapFieldNames_DisplayName", resourceCulture);
            }
        }

        internal static string MapShapefile_Source_Description
        {
            get
            {
                return ResourceManager.GetString("MapShapefile_Source_Description", resourceCulture);
            }
        }

        internal static string MapShapefile_Source_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapShapefile_Source_DisplayName", resourceCulture);
            }
        }

        internal static string MapSize_Height_Description
        {
            get
            {
                return ResourceManager.GetString("MapSize_Height_Description", resourceCulture);
            }
        }

        internal static string MapSize_Height_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSize_Height_DisplayName", resourceCulture);
            }
        }

        internal static string MapSize_Unit_Description
        {
            get
            {
                return ResourceManager.GetString("MapSize_Unit_Description", resourceCulture);
            }
        }

        internal static string MapSize_Unit_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSize_Unit_DisplayName", resourceCulture);
            }
        }

        internal static string MapSize_Width_Description
        {
            get
            {
                return ResourceManager.GetString("MapSize_Width_Description", resourceCulture);
            }
        }

        internal static string MapSize_Width_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSize_Width_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeDesigner_Auto_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeDesigner_Auto_Description", resourceCulture);
            }
        }

        internal static string MapSizeDesigner_Auto_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeDesigner_Auto_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_BucketCount_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_BucketCount_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_BucketCount_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_BucketCount_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_EndSize_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_EndSize_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_EndSize_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_EndSize_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_EndValue_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_EndValue_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_EndValue_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_EndValue_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_LegendName_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_LegendName_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_LegendName_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_LegendName_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_LegendText_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_LegendText_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_LegendText_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_LegendText_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_StartSize_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_StartSize_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_StartSize_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_StartSize_DisplayName", resourceCulture);
            }
        }

        internal static string MapSizeRule_StartValue_Description
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_StartValue_Description", resourceCulture);
            }
        }

        internal static string MapSizeRule_StartValue_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSizeRule_StartValue_DisplayName", resourceCulture);
            }
        }

        internal static string MapSpatialDataRegion_VectorData_Description
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataRegion_VectorData_Description", resourceCulture);
            }
        }

        internal static string MapSpatialDataRegion_VectorData_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataRegion_VectorData_DisplayName", resourceCulture);
            }
        }

        internal static string MapSpatialDataSet_DataSetName_Description
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataSet_DataSetName_Description", resourceCulture);
            }
        }

        internal static string MapSpatialDataSet_DataSetName_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataSet_DataSetName_DisplayName", resourceCulture);
            }
        }

        internal static string MapSpatialDataSet_SpatialField_Description
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataSet_SpatialField_Description", resourceCulture);
            }
        }

        internal static string MapSpatialDataSet_SpatialField_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapSpatialDataSet_SpatialField_DisplayName", resourceCulture);
            }
        }

        internal static string MapTileLayer_MaximumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_MaximumZoom_Description", resourceCulture);
            }
        }

        internal static string MapTileLayer_MaximumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_MaximumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapTileLayer_MinimumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_MinimumZoom_Description", resourceCulture);
            }
        }

        internal static string MapTileLayer_MinimumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapTileLayer_Name_Description
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_Name_Description", resourceCulture);
            }
        }

        internal static string MapTileLayer_Name_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_Name_DisplayName", resourceCulture);
            }
        }

        internal static string MapTileLayer_Transparency_Description
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_Transparency_Description", resourceCulture);
            }
        }

        internal static string MapTileLayer_Transparency_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_Transparency_DisplayName", resourceCulture);
            }
        }

        internal static string MapTileLayer_VisibilityMode_Description
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_VisibilityMode_Description", resourceCulture);
            }
        }

        internal static string MapTileLayer_VisibilityMode_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTileLayer_VisibilityMode_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_Angle_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Angle_Description", resourceCulture);
            }
        }

        internal static string MapTitle_Angle_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Angle_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_BottomMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_BottomMargin_Description", resourceCulture);
            }
        }

        internal static string MapTitle_BottomMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_BottomMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_DockOutsideViewport_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_DockOutsideViewport_Description", resourceCulture);
            }
        }

        internal static string MapTitle_DockOutsideViewport_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_DockOutsideViewport_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_Hidden_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Hidden_Description", resourceCulture);
            }
        }

        internal static string MapTitle_Hidden_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Hidden_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_LeftMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_LeftMargin_Description", resourceCulture);
            }
        }

        internal static string MapTitle_LeftMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_LeftMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_Name_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Name_Description", resourceCulture);
            }
        }

        internal static string MapTitle_Name_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Name_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_Position_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Position_Description", resourceCulture);
            }
        }

        internal static string MapTitle_Position_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Position_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_RightMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_RightMargin_Description", resourceCulture);
            }
        }

        internal static string MapTitle_RightMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_RightMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_Text_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Text_Description", resourceCulture);
            }
        }

        internal static string MapTitle_Text_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_Text_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_TextShadowOffset_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_TextShadowOffset_Description", resourceCulture);
            }
        }

        internal static string MapTitle_TextShadowOffset_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_TextShadowOffset_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_ToolTip_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_ToolTip_Description", resourceCulture);
            }
        }

        internal static string MapTitle_ToolTip_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_ToolTip_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_TopMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_TopMargin_Description", resourceCulture);
            }
        }

        internal static string MapTitle_TopMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_TopMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitle_ZIndex_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitle_ZIndex_Description", resourceCulture);
            }
        }

        internal static string MapTitle_ZIndex_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitle_ZIndex_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Action_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Action_Description", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Action_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Action_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_CollectionEditorTitle
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_CollectionEditorTitle", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Location_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Location_Description", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Location_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Location_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Margin_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Margin_Description", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Margin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Margin_DisplayName", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Size_Description
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Size_Description", resourceCulture);
            }
        }

        internal static string MapTitleDesigner_Size_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapTitleDesigner_Size_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_BottomMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_BottomMargin_Description", resourceCulture);
            }
        }

        internal static string MapViewport_BottomMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_BottomMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_ContentMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ContentMargin_Description", resourceCulture);
            }
        }

        internal static string MapViewport_ContentMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ContentMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_GridUnderContent_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_GridUnderContent_Description", resourceCulture);
            }
        }

        internal static string MapViewport_GridUnderContent_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_GridUnderContent_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_LeftMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_LeftMargin_Description", resourceCulture);
            }
        }

        internal static string MapViewport_LeftMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_LeftMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_MapProjection_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MapProjection_Description", resourceCulture);
            }
        }

        internal static string MapViewport_MapProjection_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MapProjection_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_MaximumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MaximumZoom_Description", resourceCulture);
            }
        }

        internal static string MapViewport_MaximumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MaximumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_MinimumZoom_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MinimumZoom_Description", resourceCulture);
            }
        }

        internal static string MapViewport_MinimumZoom_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_MinimumZoom_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_ProjectionCenterX_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ProjectionCenterX_Description", resourceCulture);
            }
        }

        internal static string MapViewport_ProjectionCenterX_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ProjectionCenterX_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_ProjectionCenterY_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ProjectionCenterY_Description", resourceCulture);
            }
        }

        internal static string MapViewport_ProjectionCenterY_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_ProjectionCenterY_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_RightMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_RightMargin_Description", resourceCulture);
            }
        }

        internal static string MapViewport_RightMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_RightMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_SimplificationResolution_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_SimplificationResolution_Description", resourceCulture);
            }
        }

        internal static string MapViewport_SimplificationResolution_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_SimplificationResolution_DisplayName", resourceCulture);
            }
        }

        internal static string MapViewport_TopMargin_Description
        {
            get
            {
                return ResourceManager.GetString("MapViewport_TopMargin_Description", resourceCulture);
            }
        }

        internal static string MapViewport_TopMargin_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MapViewport_TopMargin_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerDesigner_CollectionEditorTitle
        {
            get
            {
                return ResourceManager.GetString("MarkerDesigner_CollectionEditorTitle", resourceCulture);
            }
        }

        internal static string MarkerDesigner_MarkerStyle_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerDesigner_MarkerStyle_Description", resourceCulture);
            }
        }

        internal static string MarkerDesigner_MarkerStyle_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerDesigner_MarkerStyle_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_DataValue_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_DataValue_Description", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_DataValue_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_DataValue_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_DistributionType_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_DistributionType_Description", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_DistributionType_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_DistributionType_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_Enabled_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_Enabled_Description", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_Enabled_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_Enabled_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_Markers_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_Markers_Description", resourceCulture);
            }
        }

        internal static string MarkerRuleDesigner_Markers_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerRuleDesigner_Markers_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_Action_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_Action_Description", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_Action_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_Action_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_Marker_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_Marker_Description", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_Marker_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_Marker_DisplayName", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_TextColor_Description
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_TextColor_Description", resourceCulture);
            }
        }

        internal static string MarkerTemplateDesigner_TextColor_DisplayName
        {
            get
            {
                return ResourceManager.GetString("MarkerTemplateDesigner_TextColor_DisplayName", resourceCulture);
            }
        }

        internal static string NotAllowedInsideReportPart
        {
            get
            {
                return ResourceManager.GetString("NotAllowedInsideReportPart", resourceCulture);
            }
        }

        internal static string NotUniqueGroupingName
        {
            get
            {
                return ResourceManager.GetString("NotUniqueGroupingName", resourceCulture);
            }
        }

        internal static string NotUniqueItemName
        {
            get
            {
                return ResourceManager.GetString("NotUniqueItemName", resourceCulture);
            }
        }

        internal static string NotUniquePlotName
        {
            get
            {
                return ResourceManager.GetString("NotUniquePlotName", resourceCulture);
            }
        }

        internal static string One
        {
            get
            {
                return ResourceManager.GetString("One", resourceCulture);
            }
        }

        internal static string OneAndHalf
        {
            get
            {
                return ResourceManager.GetString("OneAndHalf", resourceCulture);
            }
        }

        internal static string OneHalf
        {
            get
            {
                return ResourceManager.GetString("OneHalf", resourceCulture);
            }
        }

        internal static string OneQuarter
        {
            get
            {
                return ResourceManager.GetString("OneQuarter", resourceCulture);
            }
        }

        internal static string Op_Between
        {
            get
            {
                return ResourceManager.GetString("Op_Between", resourceCulture);
            }
        }

        internal static string Op_BottomN
        {
            get
            {
                return ResourceManager.GetString("Op_BottomN", resourceCulture);
            }
        }

        internal static string Op_BottomPercent
        {
            get
            {
                return ResourceManager.GetString("Op_BottomPercent", resourceCulture);
            }
        }
    }
}
