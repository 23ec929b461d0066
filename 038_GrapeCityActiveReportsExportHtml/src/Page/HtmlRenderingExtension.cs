using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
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
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.IO.Files;
using GrapeCity.ActiveReports.Rendering.IO.Mht;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;

namespace GrapeCity.ActiveReports.Export.Html.Page
{
    /// <summary>
    /// This class represents the Html rendering extension.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Rendering.ITrackableRenderingExtension" />
    public sealed class HtmlRenderingExtension : ITrackableRenderingExtension
    {
        #region IRenderingExtension

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <returns>The supported settings.</returns>
        public ISettings GetSupportedSettings()
        {
            // The non-FPL overload; both overloads return the same default Settings.
            return GetSupportedSettings(false);
        }

        /// <summary>
        /// Gets the supported settings.
        /// </summary>
        /// <param name="fpl">Is FPL report</param>
        /// <returns>The supported settings.</returns>
        public ISettings GetSupportedSettings(bool fpl) => new Settings();

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        public void Render(IReport report, StreamProvider streams)
        {
            // An empty collection means every setting takes its default value.
            Render(report, streams, new NameValueCollection(), CancellationToken.None, null);
        }

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        /// <param name="settings">The settings.</param>
        public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
        {
            Render(report, streams, settings, CancellationToken.None, null);
        }

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="cancel">The cancellation token.</param>
        public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
        {
            Render(report, streams, settings, cancel, null);
        }

        /// <summary>
        /// Renders the specified report and fills the streams dictionary with the result.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="streams">The streams.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="cancel">The cancellation token.</param>
        /// <param name="progress">The progress counter.</param>
        public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            // Works on a copy, so parsing never modifies the caller's collection.
            var settingsCache = new NameValueCollection(settings);

            // Whether the report is fixed-page is passed in, because fixed-page reports are always
            // forced to paginated mode.
            var htmlSettings = Settings.GetHtmlRenderingSettings(settingsCache, report.IsFixedPage());
            var searchSettings = GetHtmlSearchSettings(settingsCache);

            // Parsed separately only to get LineBreaking, which HtmlSettings does not carry.
            var rendererSettings = new Settings(settingsCache);

            Render(report, streams, htmlSettings, searchSettings, rendererSettings.LineBreaking, cancel, progress);
        }

        private void Render(IReport report, StreamProvider streams, HtmlSettings settings, SearchSettings searchSettings,
            LineBreakingAlgorithm? lineBreaking, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            // Arguments are checked before the try block, so a null streams never reaches
            // CleanUpOnError in the catch.
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            if (streams == null)
                throw new ArgumentNullException(nameof(streams));

            SvgRenderersFactory svgRenderersFactory = null;
            try
            {
                // An explicit LineBreaking setting wins; otherwise the report's own algorithm is
                // used.
                lineBreaking ??= report.GetLineBreaking();

                var fontsFactory = ((IServiceProvider)report).GetService(typeof(IFontsFactory)) as IFontsFactory ?? GrapeCity.ActiveReports.GlobalFonts.Fonts;
                var textMetricsProvider = new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings { LineBreaking = lineBreaking.Value });

                // Must be disposed on every path; the finally block takes care of that, which is
                // why the variable is declared outside the try.
                svgRenderersFactory = new SvgRenderersFactory(fontsFactory, new DocRenderersFactory(fontsFactory), new SvgRenderersFactory.ExportSettings
                {
                    ConverterService = ImageConverterService.InstanceExport,
                    LineBreaking = lineBreaking.Value,
                    EmbeddedImage = settings.EmbedImages,
                    DoNotSupportInteractiveParameters = true,
                });

                var htmlRendering = new HtmlRendering(textMetricsProvider, svgRenderersFactory, null);

                // For MHT output, pages are collected in a separate provider and packed into the
                // caller's streams at the end.
                var htmlStreams = settings.MhtOutput ? GetMhtStreamProvider(report) : streams;

                // A search is done only when streaming is off and a find string is given. It
                // returns early, so neither a render nor the MHT Finish step happens.
                if (!settings.PreviewSettings.StreamingEnabled && !string.IsNullOrEmpty(searchSettings.FindString))
                {
                    htmlRendering.Search(report, htmlStreams.ToGetStream(), settings, searchSettings, null);
                    return;
                }

                htmlRendering.Render(report, htmlStreams.ToGetStream(), settings, cancel, progress);
                (htmlStreams as MhtStreamProvider)?.Finish(streams, "message/rfc822", "mht");
            }
            catch
            {
                // Any failure, including cancellation, clears partly written streams before the
                // exception is rethrown unchanged.
                streams.CleanUpOnError();
                throw;
            }
            finally
            {
                ((IDisposable)svgRenderersFactory)?.Dispose();
            }
        }

        /// <summary>
        /// Names the archive after the report file name without its extension; an empty or missing
        /// name falls back to "MhtReport".
        /// </summary>
        private static MhtStreamProvider GetMhtStreamProvider(IReport report)
        {
            var reportName = Path.GetFileNameWithoutExtension(report.Name);
            if (string.IsNullOrEmpty(reportName))
                reportName = "MhtReport";
            return new MhtStreamProvider(reportName);
        }

        /// <summary>
        /// Fills SearchSettings from the same keys, such as the find string, using the flags passed
        /// to ApplyTo.
        /// </summary>
        private SearchSettings GetHtmlSearchSettings(NameValueCollection settingsCache)
        {
            var htmlSearchSettings = new SearchSettings();
            settingsCache.ApplyTo(htmlSearchSettings, false, true);
            return htmlSearchSettings;
        }
        #endregion
    }
}
