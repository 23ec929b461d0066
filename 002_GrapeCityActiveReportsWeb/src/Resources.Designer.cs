namespace GrapeCity.ActiveReports.Web {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Этот класс был автоматически создан пакетом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурсов (.resx) и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Web.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo ResourceCulture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string InvalidSnapshotDigitalSignature {
            get {
                return ResourceManager.GetString("Errors_InvalidSnapshotDigitalSignature", resourceCulture);
            }
        }
        
        internal static string LocalizationNotAvailable {
            get {
                return ResourceManager.GetString("Errors_LocalizationNotAvailable", resourceCulture);
            }
        }
        
        internal static string ReportNotAvailable {
            get {
                return ResourceManager.GetString("Errors_ReportNotAvailable", resourceCulture);
            }
        }
        
        internal static string ReportNotAvailableNoName {
            get {
                return ResourceManager.GetString("Errors_ReportNotAvailable_NoName", resourceCulture);
            }
        }
        
        internal static string ReportTypeUnknown {
            get {
                return ResourceManager.GetString("Errors_ReportTypeIsUnknown", resourceCulture);
            }
        }
        
        internal static string SnapshotHighVersion {
            get {
                return ResourceManager.GetString("Errors_SnapshotHighVersion", resourceCulture);
            }
        }
        
        internal static string WebCache {
            get {
                return ResourceManager.GetString("Errors_WebCache", resourceCulture);
            }
        }
        
        internal static string WebCacheKeyGenerating {
            get {
                return ResourceManager.GetString("Errors_WebCacheKeyGenerating", resourceCulture);
            }
        }
        
        internal static string Rendering {
            get {
                return ResourceManager.GetString("Messages_Rendering", resourceCulture);
            }
        }
        
        internal static string LastPageLessStartPage {
            get {
                return ResourceManager.GetString("WebViewerExceptions_LastPageLessStartPage", resourceCulture);
            }
        }
        
        internal static string StartPageOverEndPage {
            get {
                return ResourceManager.GetString("WebViewerExceptions_StartPageOverEndPage", resourceCulture);
            }
        }
    }
}
