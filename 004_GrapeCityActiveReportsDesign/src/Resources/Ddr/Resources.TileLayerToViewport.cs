namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    internal partial class Resources {
        
        internal static string TileLayerDesigner_Source_Description {
            get {
                return ResourceManager.GetString("TileLayerDesigner_Source_Description", resourceCulture);
            }
        }
        
        internal static string TileLayerDesigner_Source_DisplayName {
            get {
                return ResourceManager.GetString("TileLayerDesigner_Source_DisplayName", resourceCulture);
            }
        }
        
        internal static string TileLayerDesigner_TileStyle_Description {
            get {
                return ResourceManager.GetString("TileLayerDesigner_TileStyle_Description", resourceCulture);
            }
        }
        
        internal static string TileLayerDesigner_TileStyle_DisplayName {
            get {
                return ResourceManager.GetString("TileLayerDesigner_TileStyle_DisplayName", resourceCulture);
            }
        }
        
        internal static string TileLayerDesigner_UseSecureConnection_Description {
            get {
                return ResourceManager.GetString("TileLayerDesigner_UseSecureConnection_Description", resourceCulture);
            }
        }
        
        internal static string TileLayerDesigner_UseSecureConnection_DisplayName {
            get {
                return ResourceManager.GetString("TileLayerDesigner_UseSecureConnection_DisplayName", resourceCulture);
            }
        }
        
        internal static string TooltipConfig_Template_DisplayName {
            get {
                return ResourceManager.GetString("TooltipConfig_Template_DisplayName", resourceCulture);
            }
        }
        
        internal static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        internal static string TwoAndQuarter {
            get {
                return ResourceManager.GetString("TwoAndQuarter", resourceCulture);
            }
        }
        
        internal static string ValueBlank {
            get {
                return ResourceManager.GetString("ValueBlank", resourceCulture);
            }
        }
        
        internal static string ValueExpression {
            get {
                return ResourceManager.GetString("ValueExpression", resourceCulture);
            }
        }
        
        internal static string ValueExpressionDesigner_CollectionEditorTitle {
            get {
                return ResourceManager.GetString("ValueExpressionDesigner_CollectionEditorTitle", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Docked_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Docked_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Docked_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Docked_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Limits_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Limits_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Limits_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Limits_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Location_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Location_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Location_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Location_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_MapCoordinateSystem_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_MapCoordinateSystem_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_MapCoordinateSystem_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_MapCoordinateSystem_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Margin_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Margin_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Margin_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Margin_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Meridians_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Meridians_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Meridians_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Meridians_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Parallels_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Parallels_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Parallels_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Parallels_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Size_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_Size_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_Size_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_Size_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_View_Description {
            get {
                return ResourceManager.GetString("ViewportDesigner_View_Description", resourceCulture);
            }
        }
        
        internal static string ViewportDesigner_View_DisplayName {
            get {
                return ResourceManager.GetString("ViewportDesigner_View_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_BindingFields_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_BindingFields_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_BindingFields_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_BindingFields_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_CenterX_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_CenterX_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_CenterX_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_CenterX_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_CenterY_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_CenterY_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_CenterY_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_CenterY_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_LayerName_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_LayerName_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_LayerName_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_LayerName_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_ViewType_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_ViewType_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_ViewType_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_ViewType_DisplayName", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_Zoom_Description {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_Zoom_Description", resourceCulture);
            }
        }
        
        internal static string ViewportViewDesigner_Zoom_DisplayName {
            get {
                return ResourceManager.GetString("ViewportViewDesigner_Zoom_DisplayName", resourceCulture);
            }
        }
    }
}
