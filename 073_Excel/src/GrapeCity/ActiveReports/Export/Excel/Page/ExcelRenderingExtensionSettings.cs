using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Export.Excel.DDR.ExcelRenderingExtension;
using GrapeCity.ActiveReports.Export.Excel.Page.ExcelRe;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Internal;
using CplOnlyAttribute = GrapeCity.ActiveReports.Internal.CplOnlyAttribute;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Defines settings for <see cref="ExcelRenderingExtension"/>.
    /// </summary>
    [TypeConverter(typeof(ExcelRenderingExtensionSettingsConverter))]
    public sealed class ExcelRenderingExtensionSettings : Extensibility.Rendering.ISettings
    {
        /// <summary>
        /// The same constant feeds both the DefaultValue attribute and the property initializer, so
        /// the two cannot drift apart.
        /// </summary>
        private const int DpiDefault = 96;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelRenderingExtensionSettings"/> class.
        /// </summary>
        public ExcelRenderingExtensionSettings()
        {
            // The nested objects must exist before ApplyDefaults runs and before any settings are
            // applied, because GetSettings and the collection reads go into them.
            Security = new ExcelRenderingExtensionSecurity();
            PageSettings = new ExcelRenderingExtensionPageSettings();
            // Defaults come from the DefaultValue attributes; properties without one, such as
            // Author, Title and Categories, are left as set by their initializers.
            this.ApplyDefaults();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelRenderingExtensionSettings"/> class.
        /// </summary>
        /// <param name="settings"><see cref="NameValueCollection"/> to initialize the object with.</param>
        public ExcelRenderingExtensionSettings(
            NameValueCollection settings) : this()
        {
            // The collection is applied first so an explicit MultiSheet value is known before the
            // fallback below is decided.
            ApplySettings(settings);
            // The legacy MultiSheet flag is honoured only when SheetMode was not supplied. For
            // example, "MultiSheet=False" alone gives OneSheetPerTableAndImage, while adding
            // "SheetMode=OneSheetPerPage" keeps that explicit mode. A null collection also counts
            // as SheetMode being absent.
            if (!MultiSheet && (settings == null || !settings.AllKeys.Contains("SheetMode")))
            {
                SheetMode = SheetMode.SingleSheet;
            }
        }

        /// <summary>
        /// This is internal, so it does not appear among the public settings shown to callers.
        /// </summary>
        [DefaultValue(TargetDeviceKind.Document)]
        internal TargetDeviceKind Target { get; set; }

        /// <summary>
        /// Whether to produce file with hard page breaks.
        /// </summary>
        [DefaultValue(true)]
        [ResourceDescription("Desc_Pagination")]
        [ResourceDisplayName("PaginationName")]
        [CplOnly]
        [RefreshProperties(RefreshProperties.All)]
        public bool Pagination { get; set; }

        /// <summary>
        /// Whether to produce each report page in a separate spreadsheet.
        /// </summary>
        [DefaultValue(true)]
        [ResourceDescription("Desc_MultiSheet")]
        [ResourceDisplayName("MultiSheetName")]
        [Obsolete("Use SheetMode instead.")]
        [Browsable(false)]
        public bool MultiSheet { get; set; }

        /// <summary>
        /// Mode of output to one or many sheets.
        /// </summary>
        [DefaultValue(SheetMode.PagePerSheet)]
        [ResourceDescription("Desc_SheetMode")]
        [ResourceDisplayName("SheetModeName")]
        public SheetMode SheetMode { get; set; }

        /// <summary>
        /// Prefix of spreadsheet name.
        /// </summary>
        [DefaultValue("Sheet")]
        [ResourceDescription("Desc_SheetName")]
        [ResourceDisplayName("SheetNameName")]
        public string SheetName { get; set; }

        /// <summary>
        /// The Format of Excel to output this as.
        /// </summary>
        [DefaultValue(FileFormat.Xlsx)]
        [ResourceDescription("Desc_FileFormat")]
        [ResourceDisplayName("FileFormatName")]
        public FileFormat FileFormat { get; set; }

        /// <summary>
        /// Flag to use the default color palette instead of the coullers from the renders.
        /// </summary>
        [DefaultValue(false)]
        [ResourceDescription("Desc_UseDefaultPalette")]
        [ResourceDisplayName("UseDefaultPaletteName")]
        public bool UseDefaultPalette { get; set; }

        /// <summary>
        /// Gets or sets the Excel output format.
        /// </summary>
        [DefaultValue(OpenXmlStandard.Transitional)]
        [ResourceDescription("Desc_OpenXmlStandard")]
        [ResourceDisplayName("OpenXmlStandardName")]
        public OpenXmlStandard OpenXmlStandard { get; set; }

        /// <summary>
        /// Flag to enable compression of resulting file.
        /// Default value is true.
        /// </summary>
        [DefaultValue(true)]
        [ResourceDescription("Desc_UseCompression")]
        [ResourceDisplayName("UseCompressionName")]
        public bool UseCompression { get; set; }

        /// <summary>
        /// Person or company name responsible for the creation of the document.
        /// </summary>
        [ResourceDescription("Desc_Author")]
        [ResourceDisplayName("AuthorName")]
        public string Author { get; set; }

        /// <summary>
        /// Title of the document.
        /// </summary>
        [ResourceDescription("Desc_Title")]
        [ResourceDisplayName("TitleName")]
        public string Title { get; set; }

        /// <summary>
        /// Categories to which the document belong.
        /// </summary>
        [ResourceDescription("Desc_Categories")]
        [ResourceDisplayName("CategoriesName")]
        public string Categories { get; set; }

        /// <summary>
        /// Gets the document security settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ResourceDescription("Desc_Security")]
        [ResourceDisplayName("SecurityName")]
        public ExcelRenderingExtensionSecurity Security { get; private set; }

        /// <summary>
        /// Gets the document page settings.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ResourceDescription("Desc_PageSettings")]
        [ResourceDisplayName("PageSettingsName")]
        public ExcelRenderingExtensionPageSettings PageSettings { get; private set; }

        /// <summary>
        /// Flag to enable toggles.
        /// </summary>
        [DefaultValue(false)]
        [ResourceDescription("Desc_EnableToggles")]
        [ResourceDisplayName("EnableTogglesName")]
        public bool EnableToggles { get; set; }

        /// <summary>
        /// Specifies whether to render the format that supports right-to-left text display.
        /// </summary>
        [DefaultValue(false)]
        [ResourceDescription("Desc_RightToLeft")]
        [ResourceDisplayName("RightToLeftName")]
        public bool RightToLeft { get; set; }

        /// <summary>
        /// Resolution of headers/footers and images in dots per inch.
        /// </summary>
        [DefaultValue(DpiDefault)]
        [ResourceDescription("Desc_ImageDpi")]
        [ResourceDisplayName("ImageDpiName")]
        public int ImageDpi { get; set; } = DpiDefault;

        /// <summary>
        /// Returns <see cref="NameValueCollection"/> built from <see cref="ExcelRenderingExtensionSettings"/> properties.
        /// </summary>
        /// <returns>A <see cref="NameValueCollection"/> built from <see cref="ExcelRenderingExtensionSettings"/> properties.</returns>
        public NameValueCollection GetSettings()
        {
            // The order of the three updates matters if keys overlap: a later object overwrites an
            // earlier value with the same key in the collection.
            var rv = new NameValueCollection();
            rv.UpdateSettings(this);
            rv.UpdateSettings(Security);
            rv.UpdateSettings(PageSettings);
            return rv;
        }

        /// <summary>
        /// Converts <see cref="ExcelRenderingExtensionSettings"/> object to <see cref="NameValueCollection"/>.
        /// </summary>
        /// <param name="settings"><see cref="ExcelRenderingExtensionSettings"/> object.</param>
        /// <returns><see cref="NameValueCollection"/> built from <paramref name="settings"/> properties.</returns>
        public static implicit operator NameValueCollection(ExcelRenderingExtensionSettings settings)
        {
            // A null settings object throws here because there is no null check before
            // GetSettings.
            return settings.GetSettings();
        }

        /// <summary>
        /// Applies settings contained in <paramref name="settings"/> collection to current <see cref="ExcelRenderingExtensionSettings"/> instance.
        /// </summary>
        /// <param name="settings"><see cref="NameValueCollection"/> to set properties from.</param>
        public void ApplySettings(NameValueCollection settings)
        {
            // Null is treated as an empty collection, so properties keep their current values.
            settings = settings ?? new NameValueCollection();
            settings.ApplyTo(this, true);
        }
    }
}
