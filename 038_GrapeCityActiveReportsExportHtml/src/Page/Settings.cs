using System;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Html.Internal;
using GrapeCity.ActiveReports.Export.Html.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using CoreRenderMode = GrapeCity.ActiveReports.Core.Export.Html.Page.RenderMode;
using CoreRenderingEngine = GrapeCity.ActiveReports.Core.Export.Html.Page.RenderingEngine;
using LocalizedDisplayNameAttribute = GrapeCity.ActiveReports.Export.Html.Internal.LocalizedDisplayNameAttribute;
using CplOnlyAttribute = GrapeCity.ActiveReports.Internal.CplOnlyAttribute;

namespace GrapeCity.ActiveReports.Export.Html.Page
{
    /// <summary>
    /// This class represents the rendering settings of the <see cref="HtmlRenderingExtension"/>.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Rendering.ISettings" />
    public sealed class Settings : ISettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        public Settings()
        {
            // These defaults must match the DefaultValue attributes below, since the attributes do
            // not set values themselves.
            StyleStream = true;
            OutputTOC = true;
            RenderingEngine = RenderingEngine.Mixed;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public Settings(NameValueCollection settings) : this()
        {
            ((ISettings)this).ApplySettings(settings);
        }

        /// <summary>
        /// Gets or sets the output mode for the rendered report. RenderMode.Galley uses the document mode for the rendered report.
        /// RenderMode.Paginated (default is RenderMode.Galley, it renders the report as paginated with paging and cannot be easily customized via CSS.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        [DefaultValue(Page.RenderMode.Galley), LocalizedCategory("RenderingName")]
        [LocalizedDescriptionAttribute2("Desc_Mode")]
        [LocalizedDisplayName("ModeName"), TypeConverter(typeof(LocalizedEnumConverter))]
        [CplOnly]
        public RenderMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the target to include for links. Default null.
        /// </summary>
        /// <value>
        /// The frame or window name that has the target of an HTML link that renders from this report into HTML.
        /// </value>
        [DefaultValue(null), LocalizedCategory("RenderingName")]
        [LocalizedDescriptionAttribute2("Desc_LinkTarget")]
        [LocalizedDisplayName("LinkTargetName")]
        public string LinkTarget { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to combine the HTML into a single file with included image resources (MHtml [IE 6]) or single file with embedded images onto the page.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rendering (default is false) combines the HTML into a single file with included image resources - RTE versions.
        /// </value>
        [DefaultValue(false), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_MhtOutput"), LocalizedDisplayName("MhtOutputName"), TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool MhtOutput { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the resulting HTML only includes the Body HTML tag or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the resulting HTML only includes the Body HTML tag.
        /// </value>
        [DefaultValue(false), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_Fragment"), LocalizedDisplayName("FragmentName"), TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool Fragment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the style should be stored as a stream instead of writing the style to the page body.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the style should be stored as a stream instead of writing the style to the page body.
        /// </value>
        [DefaultValue(true), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_StyleStream"), LocalizedDisplayName("StyleStreamName"), TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool StyleStream { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether images should be embedded onto the page or stored as external images.
        /// </summary>
        /// <value>
        ///   <c>true</c> if images should be embedded onto the page or stored as external images.
        /// </value>
        [DefaultValue(false), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_EmbedImages"), LocalizedDisplayName("EmbedImagesName"), TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool EmbedImages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the document is exported to HTML.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the document map is exported to the HTML's TOC.
        /// </value>
        [DefaultValue(true), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_OutputTOC"), LocalizedDisplayName("OutputTOCName"), TypeConverter(typeof(LocalizedBooleanConverter))]
        public bool OutputTOC { get; set; }

        /// <summary>
        /// Gets or sets the rendering engine used to generate the HTML output.
        /// </summary>
        /// <value>
        /// The rendering engine (default is RenderingEngine.Mixed).
        /// </value>
        [DefaultValue(RenderingEngine.Mixed), LocalizedCategory("OutputName")]
        [LocalizedDescriptionAttribute2("Desc_RenderingEngine")]
        [LocalizedDisplayName("RenderingEngineName"), TypeConverter(typeof(LocalizedEnumConverter))]
        public RenderingEngine RenderingEngine { get; set; }

        /// <summary>
        /// Not exposed as a property. It travels only as the "LineBreaking" string key; null means
        /// the report's own setting applies.
        /// </summary>
        internal LineBreakingAlgorithm? LineBreaking { get; set; }

        /// <summary>
        /// Writes the mode under both "Mode" and "RenderMode", so that either key reads back the
        /// same value.
        /// </summary>
        NameValueCollection ISettings.GetSettings()
        {
            var cache = new NameValueCollection();
            cache.UpdateSettings(this);
            cache["RenderMode"] = cache["Mode"];
            if (LineBreaking.HasValue)
            {
                cache[nameof(LineBreaking)] = LineBreaking.Value.ToString();
            }
            return cache;
        }

        void ISettings.ApplySettings(NameValueCollection settings)
        {
            // A null collection is treated as empty, so all current values stay as they are.
            settings ??= new NameValueCollection();
            settings.ApplyTo(this, false, true);

            // An unknown or empty name is ignored without error and leaves the previous value in
            // place.
            var lineBreakingStr = settings[nameof(LineBreaking)];
            if (!string.IsNullOrEmpty(lineBreakingStr) && Enum.TryParse(lineBreakingStr, ignoreCase: true, out LineBreakingAlgorithm r))
            {
                LineBreaking = r;
            }

            // "RenderMode" takes precedence; "Mode" is read only when "RenderMode" is missing or
            // empty.
            var mode = settings.Get("RenderMode");
            if(string.IsNullOrEmpty(mode))
                mode = settings.Get(nameof(Mode));

            // Only "Paginated" or "Galley" (compared case-insensitively) change Mode; any other
            // text leaves it unchanged.
            if(mode!=null)
            {
                if (mode.Equals(RenderMode.Paginated.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    Mode=RenderMode.Paginated;
                if (mode.Equals(RenderMode.Galley.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    Mode=RenderMode.Galley;
            }
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Settings"/> to <see cref="NameValueCollection"/>.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// The <see cref="NameValueCollection"/> object.
        /// </returns>
        public static implicit operator NameValueCollection(Settings settings)
        {
            var nvc = ((ISettings)settings).GetSettings();
            // GetSettings has already written this key; Set overwrites it with the same text.
            if (settings.LineBreaking.HasValue)
            {
                nvc.Set(nameof(LineBreaking), settings.LineBreaking.Value.ToString());
            }
            return nvc;
        }

        /// <summary>
        /// Turns a raw collection into core HtmlSettings. Keys this class does not model are read
        /// straight from the collection, and a missing or invalid value falls back to a default.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), CLSCompliant(false)]
        public static HtmlSettings GetHtmlRenderingSettings(NameValueCollection settings, bool isFpl)
        {
            var settingsCache = new Settings(settings);

            // StartPage and EndPage accept decimal text and truncate it, so "3.7" gives 3; -1
            // means unset. A missing or unparsable PreviewPages gives 0, and an unknown Target
            // gives Export.
            var htmlSettings = new HtmlSettings()
            {
                EmbedImages = settingsCache.EmbedImages,
                EndPage = (int)(decimal.TryParse(settings["EndPage"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var ep) ? ep : -1),
                Fragment = settingsCache.Fragment,
                IncludePageMargins = string.Equals(settings["IncludePageMargins"], bool.TrueString,
                    StringComparison.InvariantCultureIgnoreCase),
                LinkTarget = settingsCache.LinkTarget,
                MhtOutput = settingsCache.MhtOutput,
                Mode = settingsCache.Mode == Page.RenderMode.Galley
                    ? CoreRenderMode.Galley
                    : CoreRenderMode.Paginated,
                OutputTOC = settingsCache.OutputTOC,
                PreviewSettings =
                {
                    PreviewPages = int.TryParse(settings["PreviewPages"], out var pp) ? pp : 0,
                    StreamingEnabled = bool.TryParse(settings["StreamingEnabled"], out var se) && se,
                    WebViewer = bool.TryParse(settings["WebViewer"], out var wv) && wv,
                    ClientId = settings["ClientId"]
                },
                ProfessionalEdition =
                    string.Equals(settings["ProfessionalEdition"], bool.TrueString,
                        StringComparison.InvariantCultureIgnoreCase),
                RenderingEngine = settingsCache.RenderingEngine == Page.RenderingEngine.Html
                    ? CoreRenderingEngine.Html
                    : CoreRenderingEngine.Mixed,
                StartPage = (int)(decimal.TryParse(settings["StartPage"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var sp) ? sp : -1),
                Target = Enum.TryParse<TargetDeviceKind>(settings["Target"], out var target) ? target : TargetDeviceKind.Export,
                StyleStream = settingsCache.StyleStream
            };
            // Streaming and MHT output both need styles written inline, so StyleStream is
            // overridden even when it was explicitly requested.
            if(htmlSettings.PreviewSettings.StreamingEnabled || htmlSettings.MhtOutput)
                htmlSettings.StyleStream = false;

            // Applied last, so a fixed-page report is paginated whatever the Mode setting says.
            if (isFpl)
                htmlSettings.Mode = CoreRenderMode.Paginated;

            return htmlSettings;
        }
    }
}
