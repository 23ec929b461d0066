/*
 * Export options for HTML rendering. The constructor sets the non-zero defaults that the
 * DefaultValue attributes describe: Mobile target, style stream on, TOC on, Mixed engine and
 * EndPage of -1. PreviewSettings always starts as a new object, because only the class itself can
 * replace it. The NameValueCollection constructor starts from those defaults and then applies the
 * collection through the ApplyTo extension. A null collection leaves the defaults as they are.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public sealed class HtmlSettings
    {
        public HtmlSettings()
        {
            Target = TargetDeviceKind.Mobile;
            StyleStream = true;
            OutputTOC = true;
            RenderingEngine = RenderingEngine.Mixed;
            EndPage = -1;
            PreviewSettings = new PreviewSettings();
        }

        public HtmlSettings(System.Collections.Specialized.NameValueCollection settings) : this()
        {
            settings = settings ?? new System.Collections.Specialized.NameValueCollection();
            settings.ApplyTo(this, true, true);
        }
        [DefaultValue(RenderMode.Paginated)]
        public RenderMode Mode
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public string LinkTarget
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool MhtOutput
        {
            get;
            set;
        }
        /// <summary>
        /// When true, HtmlPage writes neither the document start nor its end.
        /// </summary>
        [DefaultValue(false)]
        public bool Fragment
        {
            get;
            set;
        }

        /// <summary>
        /// Together with MhtOutput being off, this makes the rendering context write styles to a
        /// separate CSS stream and pages skip head/body spooling.
        /// </summary>
        [DefaultValue(true)]
        public bool StyleStream
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool EmbedImages
        {
            get;
            set;
        }
        [DefaultValue(true)]
        public bool OutputTOC
        {
            get;
            set;
        }
        public DataOutputType OutputChart
        {
            get;
            set;
        }
        [DefaultValue(RenderingEngine.Mixed)]
        public RenderingEngine RenderingEngine
        {
            get;
            set;
        }

        /// <summary>
        /// Read by DeviceCapabilityMap for paginated output. When off, zero margins are applied to
        /// the body; when on, margins stay with the report.
        /// </summary>
        public bool IncludePageMargins
        {
            get;
            set;
        }

        public int StartPage
        {
            get;
            set;
        }

        [DefaultValue(-1)]
        public int EndPage
        {
            get;
            set;
        }

        /// <summary>
        /// Also picked when no settings are given. Print adds the "printing-" style prefix.
        /// </summary>
        [DefaultValue(TargetDeviceKind.Mobile)]
        public TargetDeviceKind Target
        {
            get;
            set;
        }

        public bool ProfessionalEdition
        {
            get;
            set;
        }

        public PreviewSettings PreviewSettings
        {
            get;
            private set;
        }

        public string StylePrefix
        {
            get;
            set;
        }
    }
    public sealed class PreviewSettings
    {
        public int PreviewPages
        {
            get;
            set;
        }

        public bool StreamingEnabled
        {
            get;
            set;
        }

        public bool WebViewer
        {
            // Enables interactivity outside snapshots and mail messages, adds page suffixes to
            // image names, and turns on IncludeQueryString.
            get;
            set;
        }

        public string ClientId
        {
            get;
            set;
        }

        public bool FrozenEnabled { get; set; }
        }

    public sealed class SearchSettings
    {
        public string FindString
        {
            get;
            set;
        }

        public bool MatchWholeWord
        {
            get;
            set;
        }

        public bool MatchCase
        {
            get;
            set;
        }

        public bool MatchExact
        {
            get;
            set;
        }

        public int StartFind
        {
            get;
            set;
        }

        public int EndFind
        {
            get;
            set;
        }
        }
    }
