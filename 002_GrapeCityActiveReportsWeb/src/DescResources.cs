#pragma warning disable
namespace GrapeCity.ActiveReports.Web {
    /// <summary>
    /// With DebuggerNonUserCode applied on the next line, a debugger using Just My Code steps over
    /// these getters instead of stopping inside them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class DescResources {

        /// <summary>
        /// Holds the one ResourceManager shared by every property. It stays null until the
        /// ResourceManager getter first runs, and it is never reset afterwards, so the manager's
        /// per-culture resource sets are loaded once and reused.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Culture passed to every GetString call. Null by default, which tells ResourceManager to
        /// use the current thread's CurrentUICulture; because the field is static, a value set here
        /// applies to all threads and all properties at once.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, so an instance carries no state. The constructor is internal,
        /// which keeps instances from being created outside this assembly.
        /// </summary>
        internal DescResources() {
        }

        /// <summary>
        /// EditorBrowsable(Advanced) hides this property from default IntelliSense lists; it still
        /// behaves as an ordinary internal static property.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the first read of any string property arrives here and builds the
                // manager. There is no lock, so two threads racing on the first read may each
                // build one. Both would point at the same base name and assembly, and the later
                // assignment simply replaces the earlier one.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded resource's namespace-qualified name
                    // without the .resources suffix, and typeof(DescResources).Assembly fixes
                    // where it is searched. If no neutral resources can be found for that name,
                    // GetString throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Web.DescResources", typeof(DescResources).Assembly);
                    resourceMan = temp;
                }
                // Returns the cached manager, so after the first call this getter does no further
                // work.
                return resourceMan;
            }
        }

        /// <summary>
        /// Also hidden from default IntelliSense; it exposes the culture that every string property
        /// below passes to GetString.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null unless a caller has set a culture, and null means the current UI
                // culture is used for lookups.
                return resourceCulture;
            }
            set {
                // Takes effect on the next property read, since no string is cached in this class.
                // For example, setting a French culture makes the next read search fr-FR, then fr,
                // then the neutral resources, returning the first entry found.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Categories_WebViewer is the only key here without the Properties_ prefix. Like every
        /// lookup in this class, it returns null when no culture in the fallback chain holds the
        /// key.
        /// </summary>
        internal static string CategoriesWebViewer {
            get {
                return ResourceManager.GetString("Categories_WebViewer", resourceCulture);
            }
        }

        /// <summary>
        /// Group entry for the animation keys that follow; each of its members extends this key
        /// with a HoverChart, HoverTable or LoadChart segment.
        /// </summary>
        internal static string AnimationOptions {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions", resourceCulture);
            }
        }

        /// <summary>
        /// Three-level key: option group, then HoverChart, then Enabled. The property name drops
        /// the Properties_ and Options parts, so search by the key string rather than the name when
        /// editing the resource file.
        /// </summary>
        internal static string AnimationHoverChartEnabled {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions_HoverChart_Enabled", resourceCulture);
            }
        }

        /// <summary>
        /// BackgroundColor under the HoverTable segment, which it shares with the Enabled and
        /// TextColor keys below.
        /// </summary>
        internal static string AnimationHoverTableBackgroundColor {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions_HoverTable_BackgroundColor", resourceCulture);
            }
        }

        /// <summary>
        /// Enabled under HoverTable. It is a separate entry from the HoverChart Enabled key above,
        /// even though the last segment is the same.
        /// </summary>
        internal static string AnimationHoverTableEnabled {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions_HoverTable_Enabled", resourceCulture);
            }
        }

        /// <summary>
        /// TextColor pairs with BackgroundColor above; both sit under the HoverTable segment.
        /// </summary>
        internal static string AnimationHoverTableTextColor {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions_HoverTable_TextColor", resourceCulture);
            }
        }

        /// <summary>
        /// LoadChart is the third animation segment, and this Enabled key is its only member here.
        /// </summary>
        internal static string AnimationLoadChartEnabled {
            get {
                return ResourceManager.GetString("Properties_AnimationOptions_LoadChart_Enabled", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level key with no group segment between Properties_ and the member name.
        /// </summary>
        internal static string AutoBackgroundColor {
            get {
                return ResourceManager.GetString("Properties_AutoBackgroundColor", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level key. Because it is read on every access rather than stored, a later change to
        /// Culture is seen by the very next read.
        /// </summary>
        internal static string AvailableExports {
            get {
                return ResourceManager.GetString("Properties_AvailableExports", resourceCulture);
            }
        }

        /// <summary>
        /// One of four typed DefaultExportSetting_Value keys. The Enum, Int and String variants
        /// appear further down, in alphabetical key order rather than next to this one.
        /// </summary>
        internal static string BoolDefaultExportSettingValue {
            get {
                return ResourceManager.GetString("Properties_BoolDefaultExportSetting_Value", resourceCulture);
            }
        }

        /// <summary>
        /// The key uses the singular DefaultExportSetting, unlike the plural DefaultExportSettings
        /// group that follows; the two spellings name separate entries.
        /// </summary>
        internal static string DefaultExportSettingVisible {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSetting_Visible", resourceCulture);
            }
        }

        /// <summary>
        /// Plural group entry. The per-format entries below (Csv, CsvData, Doc, Docx, Json, Mht,
        /// Pdf, Rtf, Tiff, Txt, Xls, XlsxData, Xlsx, Xml) all extend this key.
        /// </summary>
        internal static string DefaultExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// The key carries an extra BaseDefaultSettings segment, so it sits under no single format.
        /// The property name omits that segment.
        /// </summary>
        internal static string DefaultExportSettingsBaseFileName {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_BaseDefaultSettings_FileName", resourceCulture);
            }
        }

        /// <summary>
        /// CsvDataExportSettings is a separate entry from CsvExportSettings below, and no member
        /// keys extend it here.
        /// </summary>
        internal static string DefaultExportSettingsCsvDataExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvDataExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Group entry for the eight Csv member keys that follow, ColumnsDelimeter through
        /// RowsDelimeter.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// The key text must match the resource entry character for character, because the
        /// manager's IgnoreCase is left at its default of false; renaming the property does not
        /// change the key.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportColumnsDelimeter {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_ColumnsDelimeter", resourceCulture);
            }
        }

        /// <summary>
        /// DateTimeFormat member of the Csv group.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportDateTimeFormat {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_DateTimeFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Encoding under Csv. The Txt and Xml groups each have their own Encoding key, and each is
        /// looked up on its own.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportEncoding {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_Encoding", resourceCulture);
            }
        }

        /// <summary>
        /// NoHeader member of the Csv group.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportNoHeader {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_NoHeader", resourceCulture);
            }
        }

        /// <summary>
        /// NumericFormat member of the Csv group.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportNumericFormat {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_NumericFormat", resourceCulture);
            }
        }

        /// <summary>
        /// QuotationMode under Csv; the Txt group repeats this member name under its own key.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportQuotationMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_QuotationMode", resourceCulture);
            }
        }

        /// <summary>
        /// QuotationSymbol under Csv, paired with the QuotationMode key above; Txt has the same
        /// pair.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportQuotationSymbol {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_QuotationSymbol", resourceCulture);
            }
        }

        /// <summary>
        /// RowsDelimeter, spelled the same way as ColumnsDelimeter. The key string and the property
        /// name are independent, so changing one leaves the other as it is.
        /// </summary>
        internal static string DefaultExportSettingsCsvExportRowsDelimeter {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_CsvExportSettings_RowsDelimeter", resourceCulture);
            }
        }

        /// <summary>
        /// Doc group entry; seven member keys follow, Author through Title.
        /// </summary>
        internal static string DefaultExportSettingsDocExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Author under Doc. The Docx, Pdf, XlsxData, Xlsx and PdfExportOptions groups each have
        /// their own Author key.
        /// </summary>
        internal static string DefaultExportSettingsDocExportAuthor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_Author", resourceCulture);
            }
        }

        /// <summary>
        /// BaseHref appears only in the Doc group.
        /// </summary>
        internal static string DefaultExportSettingsDocExportBaseHref {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_BaseHref", resourceCulture);
            }
        }

        /// <summary>
        /// Categories under Doc; Docx, XlsxData and Xlsx repeat the member name under their own
        /// keys.
        /// </summary>
        internal static string DefaultExportSettingsDocExportCategories {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_Categories", resourceCulture);
            }
        }

        /// <summary>
        /// Generator appears only in the Doc group.
        /// </summary>
        internal static string DefaultExportSettingsDocExportGenerator {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_Generator", resourceCulture);
            }
        }

        /// <summary>
        /// PageHeight under Doc; PdfExportOptions has its own PageHeight key further down.
        /// </summary>
        internal static string DefaultExportSettingsDocExportPageHeight {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_PageHeight", resourceCulture);
            }
        }

        /// <summary>
        /// PageWidth, companion of the PageHeight key above.
        /// </summary>
        internal static string DefaultExportSettingsDocExportPageWidth {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_PageWidth", resourceCulture);
            }
        }

        /// <summary>
        /// Title under Doc, the last member of that group.
        /// </summary>
        internal static string DefaultExportSettingsDocExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// Docx group entry; its members run from Author through WritePassword.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Author member of the Docx group.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportAuthor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_Author", resourceCulture);
            }
        }

        /// <summary>
        /// Categories member of the Docx group.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportCategories {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_Categories", resourceCulture);
            }
        }

        /// <summary>
        /// CompanyName appears only under Docx.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportCompanyName {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_CompanyName", resourceCulture);
            }
        }

        /// <summary>
        /// DocumentCompatibilityVersion appears only under Docx.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportDocumentCompatibilityVersion {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_DocumentCompatibilityVersion", resourceCulture);
            }
        }

        /// <summary>
        /// DpiX under Docx; the Tiff group has its own DpiX and DpiY pair.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportDpiX {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_DpiX", resourceCulture);
            }
        }

        /// <summary>
        /// DpiY, paired with the DpiX key above.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportDpiY {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_DpiY", resourceCulture);
            }
        }

        /// <summary>
        /// FontEmbeddingMode member of the Docx group.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportFontEmbeddingMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_FontEmbeddingMode", resourceCulture);
            }
        }

        /// <summary>
        /// Orientation under Docx; the Xls group has its own Orientation key.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportOrientation {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_Orientation", resourceCulture);
            }
        }

        /// <summary>
        /// PaperSize under Docx; Xls also has one.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportPaperSize {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_PaperSize", resourceCulture);
            }
        }

        /// <summary>
        /// Like every member here, this returns the resource text stored for the Docx Password key,
        /// not any value configured at run time.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportPassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_Password", resourceCulture);
            }
        }

        /// <summary>
        /// ReadOnlyRecommended under Docx; the Xls group repeats it.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportReadOnlyRecommended {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_ReadOnlyRecommended", resourceCulture);
            }
        }

        /// <summary>
        /// Title member of the Docx group.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// The key spells TOCAutoUpdate in capitals while the property says TocAutoUpdate; only the
        /// key string decides the lookup.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportTocAutoUpdate {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_TOCAutoUpdate", resourceCulture);
            }
        }

        /// <summary>
        /// WritePassword is the last Docx member; Xls has a key of the same name.
        /// </summary>
        internal static string DefaultExportSettingsDocxExportWritePassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_DocxExportSettings_WritePassword", resourceCulture);
            }
        }

        /// <summary>
        /// Json group entry with two member keys.
        /// </summary>
        internal static string DefaultExportSettingsJsonExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_JsonExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Formatted member of the Json group.
        /// </summary>
        internal static string DefaultExportSettingsJsonExportFormatted {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_JsonExportSettings_Formatted", resourceCulture);
            }
        }

        /// <summary>
        /// QuotePropertyNames member of the Json group.
        /// </summary>
        internal static string DefaultExportSettingsJsonExportQuotePropertyNames {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_JsonExportSettings_QuotePropertyNames", resourceCulture);
            }
        }

        /// <summary>
        /// Mht group entry; fourteen member keys follow, BookmarkStyle through Title.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// BookmarkStyle appears only under Mht.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportBookmarkStyle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_BookmarkStyle", resourceCulture);
            }
        }

        /// <summary>
        /// CharacterSet member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportCharacterSet {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_CharacterSet", resourceCulture);
            }
        }

        /// <summary>
        /// CreateFramesetPage member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportCreateFramesetPage {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_CreateFramesetPage", resourceCulture);
            }
        }

        /// <summary>
        /// Fragment member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportFragment {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_Fragment", resourceCulture);
            }
        }

        /// <summary>
        /// IncludeHtmlHeader member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportIncludeHtmlHeader {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_IncludeHtmlHeader", resourceCulture);
            }
        }

        /// <summary>
        /// IncludePageMargins member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportIncludePageMargins {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_IncludePageMargins", resourceCulture);
            }
        }

        /// <summary>
        /// LinkTarget member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportLinkTarget {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_LinkTarget", resourceCulture);
            }
        }

        /// <summary>
        /// The key ends in plain Mode; the property name adds Export in front of it.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_Mode", resourceCulture);
            }
        }

        /// <summary>
        /// MultiPage member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportMultiPage {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_MultiPage", resourceCulture);
            }
        }

        /// <summary>
        /// The key spells OutputTOC in capitals, the property OutputToc; edit the key text only
        /// together with the resource entry.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportOutputToc {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_OutputTOC", resourceCulture);
            }
        }

        /// <summary>
        /// OutputType member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportOutputType {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_OutputType", resourceCulture);
            }
        }

        /// <summary>
        /// Pagination under Mht; the Rtf, Tiff, Xls and PdfExportOptions groups each have a
        /// Pagination key too.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportPagination {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_Pagination", resourceCulture);
            }
        }

        /// <summary>
        /// RemoveVerticalSpace member of the Mht group.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportRemoveVerticalSpace {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_RemoveVerticalSpace", resourceCulture);
            }
        }

        /// <summary>
        /// Title is the last Mht member.
        /// </summary>
        internal static string DefaultExportSettingsMhtExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_MhtExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// Pdf group under DefaultExportSettings, with twenty-two member keys. It is distinct from
        /// the PdfExportOptions entries further down, which share many member names.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Application under the Pdf default settings; PdfExportOptions has both Application and
        /// ApplicationName keys.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportApplication {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Application", resourceCulture);
            }
        }

        /// <summary>
        /// Author member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportAuthor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Author", resourceCulture);
            }
        }

        /// <summary>
        /// ConvertMetaToPng, repeated under PdfExportOptions with its own key.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportConvertMetaToPng {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_ConvertMetaToPng", resourceCulture);
            }
        }

        /// <summary>
        /// EmbedFonts appears only in this group; NeverEmbedFonts below appears in both Pdf groups.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportEmbedFonts {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_EmbedFonts", resourceCulture);
            }
        }

        /// <summary>
        /// Encrypt member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportEncrypt {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Encrypt", resourceCulture);
            }
        }

        /// <summary>
        /// ExportBookmarks member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportExportBookmarks {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_ExportBookmarks", resourceCulture);
            }
        }

        /// <summary>
        /// ImageInterpolation member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportImageInterpolation {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_ImageInterpolation", resourceCulture);
            }
        }

        /// <summary>
        /// ImageQuality member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportImageQuality {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_ImageQuality", resourceCulture);
            }
        }

        /// <summary>
        /// Keywords member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportKeywords {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Keywords", resourceCulture);
            }
        }

        /// <summary>
        /// NeverEmbedFonts member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportNeverEmbedFonts {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_NeverEmbedFonts", resourceCulture);
            }
        }

        /// <summary>
        /// OwnerPassword key text, looked up like any other label string.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportOwnerPassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_OwnerPassword", resourceCulture);
            }
        }

        /// <summary>
        /// Subject member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportSubject {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Subject", resourceCulture);
            }
        }

        /// <summary>
        /// Title member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// UserPassword, the counterpart of the OwnerPassword key above.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportUserPassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_UserPassword", resourceCulture);
            }
        }

        /// <summary>
        /// Version member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportVersion {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_Version", resourceCulture);
            }
        }

        /// <summary>
        /// The first of seven Watermark keys in this group: Angle, Color, FontName, FontSize,
        /// FontStyle, PrintOnly and Title.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkAngle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkAngle", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkColor member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkColor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkColor", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontName member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkFontName {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontName", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontSize member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkFontSize {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontSize", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontStyle member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkFontStyle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkFontStyle", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkPrintOnly member of the Pdf default settings.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkPrintOnly {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkPrintOnly", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkTitle, the last member of the Pdf default settings group.
        /// </summary>
        internal static string DefaultExportSettingsPdfExportWatermarkTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_PdfExportSettings_WatermarkTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Rtf group entry with two member keys.
        /// </summary>
        internal static string DefaultExportSettingsRtfExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_RtfExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// EnableShapes appears only under Rtf.
        /// </summary>
        internal static string DefaultExportSettingsRtfExportEnableShapes {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_RtfExportSettings_EnableShapes", resourceCulture);
            }
        }

        /// <summary>
        /// Pagination member of the Rtf group.
        /// </summary>
        internal static string DefaultExportSettingsRtfExportPagination {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_RtfExportSettings_Pagination", resourceCulture);
            }
        }

        /// <summary>
        /// Tiff group entry; six member keys follow.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Compression and CompressionScheme below are separate keys, each with its own entry.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportCompression {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_Compression", resourceCulture);
            }
        }

        /// <summary>
        /// CompressionScheme member of the Tiff group.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportCompressionScheme {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_CompressionScheme", resourceCulture);
            }
        }

        /// <summary>
        /// Dither member of the Tiff group.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportDither {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_Dither", resourceCulture);
            }
        }

        /// <summary>
        /// DpiX member of the Tiff group.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportDpiX {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_DpiX", resourceCulture);
            }
        }

        /// <summary>
        /// DpiY member of the Tiff group.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportDpiY {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_DpiY", resourceCulture);
            }
        }

        /// <summary>
        /// Pagination is the last Tiff member.
        /// </summary>
        internal static string DefaultExportSettingsTiffExportPagination {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TiffExportSettings_Pagination", resourceCulture);
            }
        }

        /// <summary>
        /// Txt group entry; seven member keys follow.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Encoding member of the Txt group.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportEncoding {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_Encoding", resourceCulture);
            }
        }

        /// <summary>
        /// The key spells PageDelimiter with an "i", unlike the Csv Delimeter keys; each key must
        /// match its own resource entry exactly.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportPageDelimiter {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_PageDelimiter", resourceCulture);
            }
        }

        /// <summary>
        /// PreserveHiddenText member of the Txt group.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportPreserveHiddenText {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_PreserveHiddenText", resourceCulture);
            }
        }

        /// <summary>
        /// QuotationMode member of the Txt group.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportQuotationMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_QuotationMode", resourceCulture);
            }
        }

        /// <summary>
        /// QuotationSymbol member of the Txt group.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportQuotationSymbol {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_QuotationSymbol", resourceCulture);
            }
        }

        /// <summary>
        /// SuppressEmptyLines member of the Txt group.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportSuppressEmptyLines {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_SuppressEmptyLines", resourceCulture);
            }
        }

        /// <summary>
        /// TextDelimiter is the last Txt member.
        /// </summary>
        internal static string DefaultExportSettingsTxtExportTextDelimiter {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_TxtExportSettings_TextDelimiter", resourceCulture);
            }
        }

        /// <summary>
        /// Xls group entry; eighteen member keys follow, AutoRowHeight through WritePassword.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// AutoRowHeight, in the singular; the XlsxData group uses AutoRowsHeight, which is a
        /// separate key.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportAutoRowHeight {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_AutoRowHeight", resourceCulture);
            }
        }

        /// <summary>
        /// DisplayGridLines member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportDisplayGridLines {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_DisplayGridLines", resourceCulture);
            }
        }

        /// <summary>
        /// EnableToggles member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportEnableToggles {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_EnableToggles", resourceCulture);
            }
        }

        /// <summary>
        /// FileFormat member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportFileFormat {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_FileFormat", resourceCulture);
            }
        }

        /// <summary>
        /// ImageDpi member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportImageDpi {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_ImageDpi", resourceCulture);
            }
        }

        /// <summary>
        /// LayoutMode member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportLayoutMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_LayoutMode", resourceCulture);
            }
        }

        /// <summary>
        /// MultiSheet member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportMultiSheet {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_MultiSheet", resourceCulture);
            }
        }

        /// <summary>
        /// Orientation member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportOrientation {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_Orientation", resourceCulture);
            }
        }

        /// <summary>
        /// Pagination member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportPagination {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_Pagination", resourceCulture);
            }
        }

        /// <summary>
        /// PaperSize member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportPaperSize {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_PaperSize", resourceCulture);
            }
        }

        /// <summary>
        /// Password member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportPassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_Password", resourceCulture);
            }
        }

        /// <summary>
        /// ProtectedBy appears only under Xls.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportProtectedBy {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_ProtectedBy", resourceCulture);
            }
        }

        /// <summary>
        /// ReadOnlyRecommended member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportReadOnlyRecommended {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_ReadOnlyRecommended", resourceCulture);
            }
        }

        /// <summary>
        /// RightToLeft member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportRightToLeft {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_RightToLeft", resourceCulture);
            }
        }

        /// <summary>
        /// SheetMode member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportSheetMode {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_SheetMode", resourceCulture);
            }
        }

        /// <summary>
        /// SheetName member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportSheetName {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_SheetName", resourceCulture);
            }
        }

        /// <summary>
        /// UseDefaultPalette member of the Xls group.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportUseDefaultPalette {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_UseDefaultPalette", resourceCulture);
            }
        }

        /// <summary>
        /// WritePassword is the last Xls member.
        /// </summary>
        internal static string DefaultExportSettingsXlsExportWritePassword {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsExportSettings_WritePassword", resourceCulture);
            }
        }

        /// <summary>
        /// XlsxData group entry; it sorts before Xlsx, and the two groups are separate despite
        /// overlapping member names.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// AllowImages appears only under XlsxData.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportAllowImages {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_AllowImages", resourceCulture);
            }
        }

        /// <summary>
        /// Author member of the XlsxData group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportAuthor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_Author", resourceCulture);
            }
        }

        /// <summary>
        /// AutoRowsHeight, the plural form, distinct from the Xls AutoRowHeight key.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportAutoRowsHeight {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_AutoRowsHeight", resourceCulture);
            }
        }

        /// <summary>
        /// Categories member of the XlsxData group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportCategories {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_Categories", resourceCulture);
            }
        }

        /// <summary>
        /// OpenXmlStandard member of the XlsxData group; Xlsx has one too.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportOpenXmlStandard {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_OpenXmlStandard", resourceCulture);
            }
        }

        /// <summary>
        /// Title member of the XlsxData group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// UseCompression member of the XlsxData group; Xlsx repeats it.
        /// </summary>
        internal static string DefaultExportSettingsXlsxDataExportUseCompression {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxDataExportSettings_UseCompression", resourceCulture);
            }
        }

        /// <summary>
        /// Xlsx group entry; six member keys follow.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Author member of the Xlsx group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportAuthor {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_Author", resourceCulture);
            }
        }

        /// <summary>
        /// Categories member of the Xlsx group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportCategories {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_Categories", resourceCulture);
            }
        }

        /// <summary>
        /// OpenXmlStandard member of the Xlsx group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportOpenXmlStandard {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_OpenXmlStandard", resourceCulture);
            }
        }

        /// <summary>
        /// OutputFormat appears only under Xlsx.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportOutputFormat {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_OutputFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Title member of the Xlsx group.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportTitle {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_Title", resourceCulture);
            }
        }

        /// <summary>
        /// UseCompression is the last Xlsx member.
        /// </summary>
        internal static string DefaultExportSettingsXlsxExportUseCompression {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XlsxExportSettings_UseCompression", resourceCulture);
            }
        }

        /// <summary>
        /// Xml group entry; Encoding below is its only member key.
        /// </summary>
        internal static string DefaultExportSettingsXmlExportSettings {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XmlExportSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Encoding under Xml, the last of the DefaultExportSettings entries.
        /// </summary>
        internal static string DefaultExportSettingsXmlExportEncoding {
            get {
                return ResourceManager.GetString("Properties_DefaultExportSettings_XmlExportSettings_Encoding", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level DisplayMode key, separate from the PdfExportOptions DisplayMode key further
        /// down.
        /// </summary>
        internal static string DisplayMode {
            get {
                return ResourceManager.GetString("Properties_DisplayMode", resourceCulture);
            }
        }

        /// <summary>
        /// Enum variant of the typed DefaultExportSetting_Value keys.
        /// </summary>
        internal static string EnumDefaultExportSettingValue {
            get {
                return ResourceManager.GetString("Properties_EnumDefaultExportSetting_Value", resourceCulture);
            }
        }

        /// <summary>
        /// The key splits InitialZoom and Mode with an underscore, while the property name joins
        /// them.
        /// </summary>
        internal static string InitialZoomMode {
            get {
                return ResourceManager.GetString("Properties_InitialZoom_Mode", resourceCulture);
            }
        }

        /// <summary>
        /// Percentage member of the InitialZoom keys.
        /// </summary>
        internal static string InitialZoomPercentage {
            get {
                return ResourceManager.GetString("Properties_InitialZoom_Percentage", resourceCulture);
            }
        }

        /// <summary>
        /// Int variant of the typed DefaultExportSetting_Value keys.
        /// </summary>
        internal static string IntDefaultExportSettingValue {
            get {
                return ResourceManager.GetString("Properties_IntDefaultExportSetting_Value", resourceCulture);
            }
        }

        /// <summary>
        /// The key spells LocaleURI in capitals, the property LocaleUri.
        /// </summary>
        internal static string LocaleUri {
            get {
                return ResourceManager.GetString("Properties_LocaleURI", resourceCulture);
            }
        }

        /// <summary>
        /// PageView group entry, with two member keys below.
        /// </summary>
        internal static string PageView {
            get {
                return ResourceManager.GetString("Properties_PageView", resourceCulture);
            }
        }

        /// <summary>
        /// HorizontalAlignment member of PageView.
        /// </summary>
        internal static string PageViewHorizontalAlignment {
            get {
                return ResourceManager.GetString("Properties_PageView_HorizontalAlignment", resourceCulture);
            }
        }

        /// <summary>
        /// ViewMode member of PageView.
        /// </summary>
        internal static string PageViewViewMode {
            get {
                return ResourceManager.GetString("Properties_PageView_ViewMode", resourceCulture);
            }
        }

        /// <summary>
        /// ParametersPanel has no group entry of its own here; only this Location key and the Open
        /// key below exist.
        /// </summary>
        internal static string ParametersPanelLocation {
            get {
                return ResourceManager.GetString("Properties_ParametersPanel_Location", resourceCulture);
            }
        }

        /// <summary>
        /// Open member of the ParametersPanel keys.
        /// </summary>
        internal static string ParametersPanelOpen {
            get {
                return ResourceManager.GetString("Properties_ParametersPanel_Open", resourceCulture);
            }
        }

        /// <summary>
        /// PdfExportOptions group entry. It is separate from the Pdf default settings group above,
        /// and its member keys run through WatermarkTitle.
        /// </summary>
        internal static string PdfExportOptions {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions", resourceCulture);
            }
        }

        /// <summary>
        /// Application and ApplicationName below are two distinct keys in this group.
        /// </summary>
        internal static string PdfExportOptionsApplication {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Application", resourceCulture);
            }
        }

        /// <summary>
        /// ApplicationName member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsApplicationName {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ApplicationName", resourceCulture);
            }
        }

        /// <summary>
        /// Author member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsAuthor {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Author", resourceCulture);
            }
        }

        /// <summary>
        /// CenterWindow member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsCenterWindow {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_CenterWindow", resourceCulture);
            }
        }

        /// <summary>
        /// ConvertMetaToPng member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsConvertMetaToPng {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ConvertMetaToPng", resourceCulture);
            }
        }

        /// <summary>
        /// DisplayMode member of PdfExportOptions, not the top-level DisplayMode key.
        /// </summary>
        internal static string PdfExportOptionsDisplayMode {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_DisplayMode", resourceCulture);
            }
        }

        /// <summary>
        /// DisplayTitle member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsDisplayTitle {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_DisplayTitle", resourceCulture);
            }
        }

        /// <summary>
        /// DocumentToAddAfterReport sorts before its Before counterpart because keys are in
        /// alphabetical order.
        /// </summary>
        internal static string PdfExportOptionsDocumentToAddAfterReport {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_DocumentToAddAfterReport", resourceCulture);
            }
        }

        /// <summary>
        /// DocumentToAddBeforeReport member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsDocumentToAddBeforeReport {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_DocumentToAddBeforeReport", resourceCulture);
            }
        }

        /// <summary>
        /// Encrypt member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsEncrypt {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Encrypt", resourceCulture);
            }
        }

        /// <summary>
        /// EndPage pairs with the StartPage key further down.
        /// </summary>
        internal static string PdfExportOptionsEndPage {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_EndPage", resourceCulture);
            }
        }

        /// <summary>
        /// ExportBookmarks member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsExportBookmarks {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ExportBookmarks", resourceCulture);
            }
        }

        /// <summary>
        /// FileName member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsFileName {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_FileName", resourceCulture);
            }
        }

        /// <summary>
        /// FitWindow member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsFitWindow {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_FitWindow", resourceCulture);
            }
        }

        /// <summary>
        /// FontFallback member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsFontFallback {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_FontFallback", resourceCulture);
            }
        }

        /// <summary>
        /// HideMenubar member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsHideMenubar {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_HideMenubar", resourceCulture);
            }
        }

        /// <summary>
        /// HideToolbar member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsHideToolbar {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_HideToolbar", resourceCulture);
            }
        }

        /// <summary>
        /// The key ends in HideWindowUI, the property in HideWindowUi.
        /// </summary>
        internal static string PdfExportOptionsHideWindowUi {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_HideWindowUI", resourceCulture);
            }
        }

        /// <summary>
        /// ImageInterpolation member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsImageInterpolation {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ImageInterpolation", resourceCulture);
            }
        }

        /// <summary>
        /// ImageQuality member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsImageQuality {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ImageQuality", resourceCulture);
            }
        }

        /// <summary>
        /// ImageResolution appears only in PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsImageResolution {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_ImageResolution", resourceCulture);
            }
        }

        /// <summary>
        /// Keywords member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsKeywords {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Keywords", resourceCulture);
            }
        }

        /// <summary>
        /// MarginBottom is the first of four margin keys: Bottom, Left, Right and Top.
        /// </summary>
        internal static string PdfExportOptionsMarginBottom {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_MarginBottom", resourceCulture);
            }
        }

        /// <summary>
        /// MarginLeft member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsMarginLeft {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_MarginLeft", resourceCulture);
            }
        }

        /// <summary>
        /// MarginRight member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsMarginRight {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_MarginRight", resourceCulture);
            }
        }

        /// <summary>
        /// MarginTop member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsMarginTop {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_MarginTop", resourceCulture);
            }
        }

        /// <summary>
        /// NeverEmbedFonts member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsNeverEmbedFonts {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_NeverEmbedFonts", resourceCulture);
            }
        }

        /// <summary>
        /// OnlyForPrint member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsOnlyForPrint {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_OnlyForPrint", resourceCulture);
            }
        }

        /// <summary>
        /// OwnerPassword member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsOwnerPassword {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_OwnerPassword", resourceCulture);
            }
        }

        /// <summary>
        /// PageHeight member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPageHeight {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PageHeight", resourceCulture);
            }
        }

        /// <summary>
        /// PageWidth member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPageWidth {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PageWidth", resourceCulture);
            }
        }

        /// <summary>
        /// Pagination member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPagination {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Pagination", resourceCulture);
            }
        }

        /// <summary>
        /// PdfReExclusiveSettings entry within PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPdfReExclusiveSettings {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PdfReExclusiveSettings", resourceCulture);
            }
        }

        /// <summary>
        /// PdfWatermarkSettings entry, separate from the individual Watermark keys at the end of
        /// this group.
        /// </summary>
        internal static string PdfExportOptionsPdfWatermarkSettings {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PdfWatermarkSettings", resourceCulture);
            }
        }

        /// <summary>
        /// Permissions member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPermissions {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Permissions", resourceCulture);
            }
        }

        /// <summary>
        /// PrintLayoutMode member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsPrintLayoutMode {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintLayoutMode", resourceCulture);
            }
        }

        /// <summary>
        /// PrintPresets subgroup entry; its five member keys follow under an extra PrintPresets
        /// segment.
        /// </summary>
        internal static string PdfExportOptionsPrintPresets {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets", resourceCulture);
            }
        }

        /// <summary>
        /// DuplexMode member of the PrintPresets subgroup.
        /// </summary>
        internal static string PdfExportOptionsPrintPresetsDuplexMode {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets_DuplexMode", resourceCulture);
            }
        }

        /// <summary>
        /// NumberOfCopies member of the PrintPresets subgroup.
        /// </summary>
        internal static string PdfExportOptionsPrintPresetsNumberOfCopies {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets_NumberOfCopies", resourceCulture);
            }
        }

        /// <summary>
        /// PageScaling member of the PrintPresets subgroup.
        /// </summary>
        internal static string PdfExportOptionsPrintPresetsPageScaling {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets_PageScaling", resourceCulture);
            }
        }

        /// <summary>
        /// PaperSourceByPageSize member of the PrintPresets subgroup.
        /// </summary>
        internal static string PdfExportOptionsPrintPresetsPaperSourceByPageSize {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets_PaperSourceByPageSize", resourceCulture);
            }
        }

        /// <summary>
        /// PrintPageRange is the last PrintPresets member.
        /// </summary>
        internal static string PdfExportOptionsPrintPresetsPrintPageRange {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_PrintPresets_PrintPageRange", resourceCulture);
            }
        }

        /// <summary>
        /// SizeToFit member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsSizeToFit {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_SizeToFit", resourceCulture);
            }
        }

        /// <summary>
        /// StartPage, paired with the EndPage key above.
        /// </summary>
        internal static string PdfExportOptionsStartPage {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_StartPage", resourceCulture);
            }
        }

        /// <summary>
        /// Subject member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsSubject {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Subject", resourceCulture);
            }
        }

        /// <summary>
        /// Title member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsTitle {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Title", resourceCulture);
            }
        }

        /// <summary>
        /// UserPassword member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsUserPassword {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_UserPassword", resourceCulture);
            }
        }

        /// <summary>
        /// Version member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsVersion {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_Version", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkAngle is the first of seven Watermark keys closing this group.
        /// </summary>
        internal static string PdfExportOptionsWatermarkAngle {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkAngle", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkColor member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsWatermarkColor {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkColor", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontName member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsWatermarkFontName {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkFontName", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontSize member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsWatermarkFontSize {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkFontSize", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkFontStyle member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsWatermarkFontStyle {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkFontStyle", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkPrintOnly member of PdfExportOptions.
        /// </summary>
        internal static string PdfExportOptionsWatermarkPrintOnly {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkPrintOnly", resourceCulture);
            }
        }

        /// <summary>
        /// WatermarkTitle is the last PdfExportOptions member.
        /// </summary>
        internal static string PdfExportOptionsWatermarkTitle {
            get {
                return ResourceManager.GetString("Properties_PdfExportOptions_WatermarkTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level RenderFormat key.
        /// </summary>
        internal static string RenderFormat {
            get {
                return ResourceManager.GetString("Properties_RenderFormat", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level RenderMode key.
        /// </summary>
        internal static string RenderMode {
            get {
                return ResourceManager.GetString("Properties_RenderMode", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level Report key.
        /// </summary>
        internal static string Report {
            get {
                return ResourceManager.GetString("Properties_Report", resourceCulture);
            }
        }

        /// <summary>
        /// ReportItemsStyles group entry, whose only member key is CssUri below.
        /// </summary>
        internal static string ReportItemsStyles {
            get {
                return ResourceManager.GetString("Properties_ReportItemsStyles", resourceCulture);
            }
        }

        /// <summary>
        /// CssUri member of ReportItemsStyles.
        /// </summary>
        internal static string ReportItemsStylesCssUri {
            get {
                return ResourceManager.GetString("Properties_ReportItemsStyles_CssUri", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level ReportService key.
        /// </summary>
        internal static string ReportService {
            get {
                return ResourceManager.GetString("Properties_ReportService", resourceCulture);
            }
        }

        /// <summary>
        /// SecurityToken is joined to ReportService without an underscore, so this is a top-level
        /// key rather than a member of ReportService.
        /// </summary>
        internal static string ReportServiceSecurityToken {
            get {
                return ResourceManager.GetString("Properties_ReportServiceSecurityToken", resourceCulture);
            }
        }

        /// <summary>
        /// ReportServiceUrl is likewise a top-level key with no group segment.
        /// </summary>
        internal static string ReportServiceUrl {
            get {
                return ResourceManager.GetString("Properties_ReportServiceUrl", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level ReportsFolder key.
        /// </summary>
        internal static string ReportsFolder {
            get {
                return ResourceManager.GetString("Properties_ReportsFolder", resourceCulture);
            }
        }

        /// <summary>
        /// String variant, the last of the four typed DefaultExportSetting_Value keys.
        /// </summary>
        internal static string StringDefaultExportSettingValue {
            get {
                return ResourceManager.GetString("Properties_StringDefaultExportSetting_Value", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level ViewerType key.
        /// </summary>
        internal static string ViewerType {
            get {
                return ResourceManager.GetString("Properties_ViewerType", resourceCulture);
            }
        }

        /// <summary>
        /// Top-level WebViewer key, the last lookup in this class; like the rest, it returns null
        /// when no culture in the fallback chain holds the key.
        /// </summary>
        internal static string WebViewer {
            get {
                return ResourceManager.GetString("Properties_WebViewer", resourceCulture);
            }
        }
    }
}
#pragma warning restore
