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
    }
}
