namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using System.Collections.Specialized;
    using System.ComponentModel;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.ImageRenderers.PageControl;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Export;
    using GrapeCity.ActiveReports.Rendering.Tools;

    /// <summary>
    /// Represents SVG export settings
    /// </summary>
    public sealed class SvgSettings : ISettings
    {
        /// <summary>
        /// Initializes a new instance of the SvgSettings class
        /// </summary>
        public SvgSettings()
        {
            // Defaults: full interactivity, the paginated SVG target and fresh page settings, so
            // PageSettings is non-null unless assigned null later.
            this.InteractivitySupport = InteractivityType.BuiltinHyperlinks;
            this.Target = TargetDeviceKind.PaginatedSvg;
            this.PageSettings = new PageControllerSettings();
        }

        /// <summary>
        /// Initializes a new instance of the SvgSettings class
        /// </summary>
        /// <param name="settings">Exporter settings</param>
        public SvgSettings(NameValueCollection settings)
            : this()
        {
            ((ISettings)this).ApplySettings(settings);
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether text should be converted to path/glyph as a vector image
        /// </summary>
        [DefaultValue(false)]
        public bool DrawTextAsPath { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value to control whether embed fonts or rely on them
        /// </summary>
        [DefaultValue(false)]
        public bool EmbedFonts { get; set; }

        /// <summary>
        /// Gets or sets a Title value
        /// </summary>
        [DefaultValue(null)]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether to include page margins
        /// </summary>
        [DefaultValue(false)]
        public bool IncludePageMargins { get; set; }

        /// <summary>
        /// Gets or sets a group of flags which support feature interactivity rendering in SVG
        /// </summary>
        [DefaultValue(InteractivityType.BuiltinHyperlinks)]
        public InteractivityType InteractivitySupport { get; set; }

        /// <summary>
        /// Gets or sets page rendering settings
        /// </summary>
        public PageControllerSettings PageSettings { get; set; }

        /// <summary>
        /// Gets or sets target device
        /// </summary>
        [DefaultValue(TargetDeviceKind.PaginatedSvg)]
        internal TargetDeviceKind Target { get; set; }

        /// <summary>
        /// Gets or sets whether write each page in separate stream
        /// </summary>
        public bool WriteEachPageInSeparateStream { get; set; }

        NameValueCollection ISettings.GetSettings()
        {
            var inset = new NameValueCollection();
            // Both this object's properties and the page settings are written into one collection,
            // so their keys share one namespace.
            inset.UpdateSettings(this);
            inset.UpdateSettings(this.PageSettings);
            return inset;
        }

        void ISettings.ApplySettings(NameValueCollection settings)
        {
            settings = settings ?? new NameValueCollection();

            // Unknown keys are ignored rather than rejected, so a collection made for another
            // exporter can be passed.
            settings.ApplyTo(this, suppressExceptions: true);
        }
    }
}
