namespace GrapeCity.ActiveReports.Licensing.Resources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LicenseResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LicenseResource() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Licensing.Resources.LicenseResource", typeof(LicenseResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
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
        
        internal static string About_AssemblyVersionPrompt {
            get {
                return ResourceManager.GetString("About_AssemblyVersionPrompt", resourceCulture);
            }
        }
        
        internal static string About_DialogTitle {
            get {
                return ResourceManager.GetString("About_DialogTitle", resourceCulture);
            }
        }
        
        internal static string About_FileVersionPrompt {
            get {
                return ResourceManager.GetString("About_FileVersionPrompt", resourceCulture);
            }
        }
        
        internal static string About_LawInformation {
            get {
                return ResourceManager.GetString("About_LawInformation", resourceCulture);
            }
        }
        
        internal static string About_OKButtonCaption {
            get {
                return ResourceManager.GetString("About_OKButtonCaption", resourceCulture);
            }
        }
        
        internal static string About_ProductName {
            get {
                return ResourceManager.GetString("About_ProductName", resourceCulture);
            }
        }
        
        internal static string About_VersionPrompt {
            get {
                return ResourceManager.GetString("About_VersionPrompt", resourceCulture);
            }
        }
        
        internal static string AboutButtonText {
            get {
                return ResourceManager.GetString("AboutButtonText", resourceCulture);
            }
        }
        
        internal static string ActiveReportsProfessionalComponnetsMessage {
            get {
                return ResourceManager.GetString("ActiveReportsProfessionalComponnetsMessage", resourceCulture);
            }
        }
        
        internal static string BlazorComponent {
            get {
                return ResourceManager.GetString("BlazorComponent", resourceCulture);
            }
        }
        
        internal static string BlazorDesigner {
            get {
                return ResourceManager.GetString("BlazorDesigner", resourceCulture);
            }
        }
        
        internal static string ContactSalesLink {
            get {
                return ResourceManager.GetString("ContactSalesLink", resourceCulture);
            }
        }
        
        internal static string DesignInvalidBody {
            get {
                return ResourceManager.GetString("DesignInvalidBody", resourceCulture);
            }
        }
        
        internal static string DesignLinkActivation {
            get {
                return ResourceManager.GetString("DesignLinkActivation", resourceCulture);
            }
        }
        
        internal static string DesignLinkFAQ {
            get {
                return ResourceManager.GetString("DesignLinkFAQ", resourceCulture);
            }
        }
        
        internal static string DesignLinkShop {
            get {
                return ResourceManager.GetString("DesignLinkShop", resourceCulture);
            }
        }
        
        internal static string DesignInvalidHeader {
            get {
                return ResourceManager.GetString("DesignInvalidHeader", resourceCulture);
            }
        }
        
        internal static string DesignLinkRunActivateTool {
            get {
                return ResourceManager.GetString("DesignLinkRunActivateTool", resourceCulture);
            }
        }
        
        internal static string DesignNotExistBody {
            get {
                return ResourceManager.GetString("DesignNotExistBody", resourceCulture);
            }
        }
        
        internal static string DesignNotExistHeader {
            get {
                return ResourceManager.GetString("DesignNotExistHeader", resourceCulture);
            }
        }
        
        internal static string DesignSubscriptionExpiredBody {
            get {
                return ResourceManager.GetString("DesignSubscriptionExpiredBody", resourceCulture);
            }
        }
        
        internal static string DesignSubscriptionExpiredHeader {
            get {
                return ResourceManager.GetString("DesignSubscriptionExpiredHeader", resourceCulture);
            }
        }
        
        internal static string DesignTrialExpiredBody {
            get {
                return ResourceManager.GetString("DesignTrialExpiredBody", resourceCulture);
            }
        }
        
        internal static string DesignTrialExpiredHeader {
            get {
                return ResourceManager.GetString("DesignTrialExpiredHeader", resourceCulture);
            }
        }
        
        internal static string DesignTrialNeverExpiredBody {
            get {
                return ResourceManager.GetString("DesignTrialNeverExpiredBody", resourceCulture);
            }
        }
        
        internal static string DesignTrialNeverExpiredHeader {
            get {
                return ResourceManager.GetString("DesignTrialNeverExpiredHeader", resourceCulture);
            }
        }
        
        internal static string DesignTrialNotExpiredBodyShop {
            get {
                return ResourceManager.GetString("DesignTrialNotExpiredBodyShop", resourceCulture);
            }
        }
        
        internal static string DesignTrialNotExpiredHeader {
            get {
                return ResourceManager.GetString("DesignTrialNotExpiredHeader", resourceCulture);
            }
        }
        
        internal static string DialogText {
            get {
                return ResourceManager.GetString("DialogText", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream DocxExport {
            get {
                return ResourceManager.GetStream("DocxExport", resourceCulture);
            }
        }
        
        internal static string DocxExportComponent {
            get {
                return ResourceManager.GetString("DocxExportComponent", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream error {
            get {
                return ResourceManager.GetStream("error", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream info {
            get {
                return ResourceManager.GetStream("info", resourceCulture);
            }
        }
        
        internal static string LicenseManagerNotFound {
            get {
                return ResourceManager.GetString("LicenseManagerNotFound", resourceCulture);
            }
        }
        
        internal static string LicensingDocumentation {
            get {
                return ResourceManager.GetString("LicensingDocumentation", resourceCulture);
            }
        }
        
        internal static string LicensingFAQ {
            get {
                return ResourceManager.GetString("LicensingFAQ", resourceCulture);
            }
        }
        
        internal static string OKButtonText {
            get {
                return ResourceManager.GetString("OKButtonText", resourceCulture);
            }
        }
        
        internal static string OrderOnlineText {
            get {
                return ResourceManager.GetString("OrderOnlineText", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream PDFExport {
            get {
                return ResourceManager.GetStream("PDFExport", resourceCulture);
            }
        }
        
        internal static string PDFExportComponent {
            get {
                return ResourceManager.GetString("PDFExportComponent", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream ReportDesigner {
            get {
                return ResourceManager.GetStream("ReportDesigner", resourceCulture);
            }
        }
        
        internal static string ReportDesignerComponent {
            get {
                return ResourceManager.GetString("ReportDesignerComponent", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream ReportJSViewer {
            get {
                return ResourceManager.GetStream("ReportJSViewer", resourceCulture);
            }
        }
        
        internal static string ReportJSViewerComponent {
            get {
                return ResourceManager.GetString("ReportJSViewerComponent", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream ReportWebDesigner {
            get {
                return ResourceManager.GetStream("ReportWebDesigner", resourceCulture);
            }
        }
        
        internal static string ReportWebDesignerComponent {
            get {
                return ResourceManager.GetString("ReportWebDesignerComponent", resourceCulture);
            }
        }
        
        internal static string RunInvalidBody {
            get {
                return ResourceManager.GetString("RunInvalidBody", resourceCulture);
            }
        }
        
        internal static string RunInvalidHeader {
            get {
                return ResourceManager.GetString("RunInvalidHeader", resourceCulture);
            }
        }
        
        internal static string RunNoLicenseBody {
            get {
                return ResourceManager.GetString("RunNoLicenseBody", resourceCulture);
            }
        }
        
        internal static string RunNoLicenseHeader {
            get {
                return ResourceManager.GetString("RunNoLicenseHeader", resourceCulture);
            }
        }
        
        internal static string RunNotExistBody {
            get {
                return ResourceManager.GetString("RunNotExistBody", resourceCulture);
            }
        }
        
        internal static string RunNotExistHeader {
            get {
                return ResourceManager.GetString("RunNotExistHeader", resourceCulture);
            }
        }
        
        internal static string RunTrialExpiredBody {
            get {
                return ResourceManager.GetString("RunTrialExpiredBody", resourceCulture);
            }
        }
        
        internal static string RunTrialExpiredHeader {
            get {
                return ResourceManager.GetString("RunTrialExpiredHeader", resourceCulture);
            }
        }
        
        internal static string RunTrialNeverExpiredBody {
            get {
                return ResourceManager.GetString("RunTrialNeverExpiredBody", resourceCulture);
            }
        }
        
        internal static string RunTrialNeverExpiredHeader {
            get {
                return ResourceManager.GetString("RunTrialNeverExpiredHeader", resourceCulture);
            }
        }
        
        internal static string RunTrialNotExpiredBody {
            get {
                return ResourceManager.GetString("RunTrialNotExpiredBody", resourceCulture);
            }
        }
        
        internal static string RunTrialNotExpiredHeader {
            get {
                return ResourceManager.GetString("RunTrialNotExpiredHeader", resourceCulture);
            }
        }
        
        internal static string TrialVersion {
            get {
                return ResourceManager.GetString("TrialVersion", resourceCulture);
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream warning {
            get {
                return ResourceManager.GetStream("warning", resourceCulture);
            }
        }
    }
}
