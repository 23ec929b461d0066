using System;
using System.Collections.Specialized;
using System.Net.Mail;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Html.Internal;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO.Files;
using GrapeCity.ActiveReports.Rendering.IO.Mht;
using GrapeCity.ActiveReports.ReportsCore.Tools;


namespace GrapeCity.ActiveReports.Export.Html.Page
{
    /// <summary>
    /// This class represents the Html-Email rendering extension.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension" />
    /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Rendering.IConfigurable" />
    public sealed class EmailRenderingExtension : IRenderingExtension, IConfigurable
    {
        /// <summary>
        /// Holds the renderer from the most recent Render call so that MailMessage can read its
        /// result afterwards; each render replaces it.
        /// </summary>
        private EmailRendering _emailRe;

        /// <summary>
        /// Builds a new EmailRendering for this report and stores it in _emailRe. Fonts come from
        /// the report's own IFontsFactory service when it offers one, else from the global fonts.
        /// </summary>
        private EmailRendering GetEmailRe(IReport report)
        {
            var fontsFactory = ((IServiceProvider)report).GetService(typeof(IFontsFactory)) as IFontsFactory ?? GrapeCity.ActiveReports.GlobalFonts.Fonts;
            var textMetrics = new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings { LineBreaking = report.GetLineBreaking() });
            return _emailRe = new EmailRendering(textMetrics, new DocRenderersFactory(fontsFactory));
        }

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <returns>The supported settings.</returns>
        public ISettings GetSupportedSettings() => new EmailRenderingExtensionSettings();

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <param name="fpl">Is FPL report</param>
        /// <returns>The supported settings.</returns>
        public ISettings GetSupportedSettings(bool fpl) => new EmailRenderingExtensionSettings();

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        public void Render(IReport report, StreamProvider streams)
        {
            // With no settings supplied, the defaults are used, and those always request mail
            // message output.
            GetEmailRe(report).Render(report, streams.ToGetStream(), new EmailRenderingExtensionSettings().CoreSettings);
        }

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        /// <param name="settings">The settings.</param>
        public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
        {
            // A null or partial collection is layered over the defaults; mail message output is
            // forced on regardless of what the collection says.
            GetEmailRe(report).Render(report, streams.ToGetStream(), new EmailRenderingExtensionSettings(settings).CoreSettings);
        }

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="cancel">The cancellation token.</param>
        public void Render(IReport report, StreamProvider streams, NameValueCollection settings, System.Threading.CancellationToken cancel)
        {
            GetEmailRe(report).Render(report, streams.ToGetStream(), new EmailRenderingExtensionSettings(settings).CoreSettings, cancel);
        }

        /// <summary>
        /// Gets the mail message that should be sent.
        /// </summary>
        /// <value>
        /// The mail message that should be sent.
        /// </value>
        public MailMessage MailMessage => _emailRe?.MailMessage ?? new MailMessage();
    }
}
