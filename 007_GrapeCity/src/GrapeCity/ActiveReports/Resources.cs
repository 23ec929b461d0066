namespace GrapeCity.ActiveReports {
    /// <summary>
    ///   The string table of the section report (Resources.resx beside this file, embedded as
    ///   GrapeCity.ActiveReports.Resources.resources), written from its callers: each member reads the
    ///   entry of its own name. The tree does not hold the original table; the .resx holds only what
    ///   a run needs as data, so other lookups read null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ReportScriptCompileErrorDetailedFormat {
            get {
                return ResourceManager.GetString("ReportScriptCompileErrorDetailedFormat", resourceCulture);
            }
        }
        
        internal static string DataSourcesException1 {
            get {
                return ResourceManager.GetString("DataSourcesException1", resourceCulture);
            }
        }
        
        internal static string DataSourcesException2 {
            get {
                return ResourceManager.GetString("DataSourcesException2", resourceCulture);
            }
        }
        
        internal static string DataSourcesException3 {
            get {
                return ResourceManager.GetString("DataSourcesException3", resourceCulture);
            }
        }
        
        internal static string DataSourcesException4 {
            get {
                return ResourceManager.GetString("DataSourcesException4", resourceCulture);
            }
        }
        
        internal static string ReportScriptCompileErrorFormat {
            get {
                return ResourceManager.GetString("ReportScriptCompileErrorFormat", resourceCulture);
            }
        }
        
        internal static string ScriptCompileErrorInAddedItemFormat {
            get {
                return ResourceManager.GetString("ScriptCompileErrorInAddedItemFormat", resourceCulture);
            }
        }
        
        internal static string ScriptCompileErrorInControlExpressionFormat {
            get {
                return ResourceManager.GetString("ScriptCompileErrorInControlExpressionFormat", resourceCulture);
            }
        }
        
        internal static string ShapeDisplayName {
            get {
                return ResourceManager.GetString("ShapeDisplayName", resourceCulture);
            }
        }
        
        internal static string CSSException1 {
            get {
                return ResourceManager.GetString("CSSException1", resourceCulture);
            }
        }
        
        internal static string CSSException2 {
            get {
                return ResourceManager.GetString("CSSException2", resourceCulture);
            }
        }
        
        internal static string CSSException3 {
            get {
                return ResourceManager.GetString("CSSException3", resourceCulture);
            }
        }
        
        internal static string CSSException5 {
            get {
                return ResourceManager.GetString("CSSException5", resourceCulture);
            }
        }
        
        internal static string CSSException6 {
            get {
                return ResourceManager.GetString("CSSException6", resourceCulture);
            }
        }
        
        internal static string CSSException7 {
            get {
                return ResourceManager.GetString("CSSException7", resourceCulture);
            }
        }
        
        internal static string CSSException8 {
            get {
                return ResourceManager.GetString("CSSException8", resourceCulture);
            }
        }
        
        internal static string CSSException9 {
            get {
                return ResourceManager.GetString("CSSException9", resourceCulture);
            }
        }
        
        internal static string CSSException10 {
            get {
                return ResourceManager.GetString("CSSException10", resourceCulture);
            }
        }
        
        internal static string CSSException11 {
            get {
                return ResourceManager.GetString("CSSException11", resourceCulture);
            }
        }
        
        internal static string CSSException12 {
            get {
                return ResourceManager.GetString("CSSException12", resourceCulture);
            }
        }
        
        internal static string CSSException14 {
            get {
                return ResourceManager.GetString("CSSException14", resourceCulture);
            }
        }
        
        internal static string CSSException15 {
            get {
                return ResourceManager.GetString("CSSException15", resourceCulture);
            }
        }
        
        internal static string pDeclaration_null_Exception {
            get {
                return ResourceManager.GetString("pDeclaration_null_Exception", resourceCulture);
            }
        }
        
        internal static string CSSException_InvalidFontUnits {
            get {
                return ResourceManager.GetString("CSSException_InvalidFontUnits", resourceCulture);
            }
        }
        
        internal static string StyleException1 {
            get {
                return ResourceManager.GetString("StyleException1", resourceCulture);
            }
        }
        
        internal static string StyleException2 {
            get {
                return ResourceManager.GetString("StyleException2", resourceCulture);
            }
        }
        
        internal static string StyleException3 {
            get {
                return ResourceManager.GetString("StyleException3", resourceCulture);
            }
        }
        
        internal static string StyleException4 {
            get {
                return ResourceManager.GetString("StyleException4", resourceCulture);
            }
        }
        
        internal static string StyleException5 {
            get {
                return ResourceManager.GetString("StyleException5", resourceCulture);
            }
        }
        
        internal static string StyleException6 {
            get {
                return ResourceManager.GetString("StyleException6", resourceCulture);
            }
        }
        
        internal static string StyleException7 {
            get {
                return ResourceManager.GetString("StyleException7", resourceCulture);
            }
        }
    }
}
