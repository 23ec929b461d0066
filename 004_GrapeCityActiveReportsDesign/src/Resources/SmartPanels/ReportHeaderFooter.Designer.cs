namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ReportHeaderFooter {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ReportHeaderFooter() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.ReportHeaderFooter", typeof(ReportHeaderFooter).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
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
        
        internal static string PrintAtBottomText {
            get {
                return ResourceManager.GetString("PrintAtBottomText", resourceCulture);
            }
        }
        
        internal static string ReportFooterAppearancePageTitle {
            get {
                return ResourceManager.GetString("ReportFooterAppearancePageTitle", resourceCulture);
            }
        }
        
        internal static string ReportFooterAppearanceTitle {
            get {
                return ResourceManager.GetString("ReportFooterAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string ReportFooterGeneralPageTitle {
            get {
                return ResourceManager.GetString("ReportFooterGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string ReportFooterGeneralTitle {
            get {
                return ResourceManager.GetString("ReportFooterGeneralTitle", resourceCulture);
            }
        }
        
        internal static string ReportFooterLayoutPageTitle {
            get {
                return ResourceManager.GetString("ReportFooterLayoutPageTitle", resourceCulture);
            }
        }
        
        internal static string ReportFooterLayoutTitle {
            get {
                return ResourceManager.GetString("ReportFooterLayoutTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderAppearancePageTitle {
            get {
                return ResourceManager.GetString("ReportHeaderAppearancePageTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderAppearanceTitle {
            get {
                return ResourceManager.GetString("ReportHeaderAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderGeneralPageTitle {
            get {
                return ResourceManager.GetString("ReportHeaderGeneralPageTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderGeneralTitle {
            get {
                return ResourceManager.GetString("ReportHeaderGeneralTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderLayoutPageTitle {
            get {
                return ResourceManager.GetString("ReportHeaderLayoutPageTitle", resourceCulture);
            }
        }
        
        internal static string ReportHeaderLayoutTitle {
            get {
                return ResourceManager.GetString("ReportHeaderLayoutTitle", resourceCulture);
            }
        }
    }
}
