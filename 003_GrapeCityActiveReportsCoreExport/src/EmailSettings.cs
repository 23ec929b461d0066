// Written for the build: the settings of the page report's mail message rendering (EmailRenderingExtensionSettings
// wraps them; declared in no version of the tree): whether a mail message is made, and the pages it holds.
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public sealed class EmailSettings : ISettings
    {
        /// <summary>Whether the rendering makes a mail message (the HTML body with its pictures as linked parts).</summary>
        [DefaultValue(false)]
        public bool MailMessageOutput { get; set; }

        /// <summary>The first page rendered (one-based; zero for the first).</summary>
        [DefaultValue(0)]
        public int StartPage { get; set; }

        /// <summary>The last page rendered (zero or less for the last).</summary>
        [DefaultValue(-1)]
        public int EndPage { get; set; } = -1;

        NameValueCollection ISettings.GetSettings() => this.ToNameValueCollection();

        void ISettings.ApplySettings(NameValueCollection settings) => settings?.ApplyTo(this, false, true);

        /// <summary>The HTML settings of a mail body: paginated pages, styles and pictures as parts of the message.</summary>
        internal HtmlSettings ToHtmlSettings() => new HtmlSettings
        {
            Mode = RenderMode.Paginated,
            StyleStream = false,
            EmbedImages = false,
            OutputTOC = false,
            StartPage = StartPage,
            EndPage = EndPage,
        };
    }
}
