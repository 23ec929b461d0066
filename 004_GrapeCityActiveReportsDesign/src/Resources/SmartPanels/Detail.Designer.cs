namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Detail {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Detail() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.Detail", typeof(Detail).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ColumnCount {
            get {
                return ResourceManager.GetString("ColumnCount", resourceCulture);
            }
        }
        
        internal static string ColumnDirection {
            get {
                return ResourceManager.GetString("ColumnDirection", resourceCulture);
            }
        }
        
        internal static string ColumnSpacing {
            get {
                return ResourceManager.GetString("ColumnSpacing", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelAppearancePageTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelAppearancePageTitle", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelAppearanceTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelGeneralPageTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelGeneralTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelGeneralTitle", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelLayoutPageTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelLayoutPageTitle", resourceCulture);
            }
        }
        
        internal static string DetailSmartPanelLayoutTitle {
            get {
                return ResourceManager.GetString("DetailSmartPanelLayoutTitle", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap General_16 {
            get {
                object obj = ResourceManager.GetObject("General_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap General_32 {
            get {
                object obj = ResourceManager.GetObject("General_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Layout_16 {
            get {
                object obj = ResourceManager.GetObject("Layout_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Layout_32 {
            get {
                object obj = ResourceManager.GetObject("Layout_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NewColumn {
            get {
                return ResourceManager.GetString("NewColumn", resourceCulture);
            }
        }
        
        internal static string RepeatToFill {
            get {
                return ResourceManager.GetString("RepeatToFill", resourceCulture);
            }
        }
        
        internal static string SectionHeight {
            get {
                return ResourceManager.GetString("SectionHeight", resourceCulture);
            }
        }
    }
}
