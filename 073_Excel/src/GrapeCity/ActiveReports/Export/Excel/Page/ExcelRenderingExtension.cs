/*
 * Renders a report into one spreadsheet stream, either BIFF .xls or Open XML .xlsx, by mapping the
 * caller's settings onto ExcelExportSettings and handing the report to ExcelExport. Every Render
 * overload ends in the one that takes ExcelRenderingExtensionSettings. That overload checks its
 * arguments, builds text-measurement and renderer helpers from the report's fonts, and maps the
 * settings. Write creates the primary stream if the provider has none, opens it, runs the export
 * and closes it afterward. On failure the provider is told to clean up and the exception is
 * rethrown, with sheet-name errors turned into ReportException.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Excel.Page.ExcelRe;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// A rendering extension that can render a page report as a Spreadsheet.
    /// </summary>
    public sealed class ExcelRenderingExtension : ITrackableRenderingExtension, IConfigurable
    {
        /// <summary>
        /// Shorter overloads supply empty settings, no cancellation and no progress reporter, then
        /// forward.
        /// </summary>
        public void Render(IReport report, StreamProvider streams)
        {
            Render(report, streams, new NameValueCollection(), CancellationToken.None, null);
        }

        public void Render(
            IReport report, StreamProvider streamProvider, NameValueCollection settings)
        {
            Render(report, streamProvider, settings, CancellationToken.None, null);
        }

        public void Render(
            IReport report,  StreamProvider streamProvider, NameValueCollection settings, CancellationToken cancel)
        {
            Render(report, streamProvider, settings, cancel, null);
        }

        /// <summary>
        /// The string settings are parsed by the ExcelRenderingExtensionSettings constructor.
        /// Because that builds a new object, the settings null check below never fires on this
        /// path.
        /// </summary>
        public void Render(
            IReport report, StreamProvider streamProvider, NameValueCollection settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            Render(report, streamProvider, new ExcelRenderingExtensionSettings(settings), cancel, progress);
        }

        public void Render(
            IReport report, StreamProvider streamProvider, ExcelRenderingExtensionSettings settings, CancellationToken cancel, IProgress<ProgressInfo> progress)
        {
            // The checks run before any stream is created, so a bad call leaves the provider
            // untouched.
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            if (streamProvider == null)
                throw new ArgumentNullException(nameof(streamProvider));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Fonts come from the report's IFontsFactory service when it returns one, and from
            // GlobalFonts.Fonts otherwise. The same factory feeds both the text metrics and the
            // renderers.
            var fontsFactory = (report as IServiceProvider).GetService(typeof(IFontsFactory)) as IFontsFactory ?? GlobalFonts.Fonts;
            var provider = new TextMetricsProvider(fontsFactory,
                new TextMetricsProvider.TextSettings()
                {
                    LineBreaking = report.GetLineBreaking(),
                });
            var factory = new DocRenderersFactory(fontsFactory);
            var export = new ExcelExport(provider, factory, EncryptedOpenXmlTools.Export);
            // FileFormat.Xls selects BIFF; otherwise OpenXmlStandard chooses Strict or
            // Transitional, so Xls combined with Strict still gives BIFF. The image DPI is used
            // for both axes and margins are always included. Pagination picks Paginated over
            // Galley layout and also forces EnableToggles off: Pagination true with EnableToggles
            // true gives false.
            var exportSettings = new ExcelExportSettings
            {
                DpiX = settings.ImageDpi,
                DpiY = settings.ImageDpi,
                SheetMode = settings.SheetMode,
                UseCompression = settings.UseCompression,
                UseDefaultPalette = settings.UseDefaultPalette,
                Author = settings.Author,
                Title = settings.Title,
                Categories = settings.Categories,
                SheetName = settings.SheetName,
                OutputFormat = settings.FileFormat == FileFormat.Xls
                    ? ExcelOutputFormat.Biff
                    : settings.OpenXmlStandard == OpenXmlStandard.Strict
                        ? ExcelOutputFormat.OpenXmlStrict
                    : ExcelOutputFormat.OpenXmlTransitional,
                PageSettings =
                {
                    Orientation = settings.PageSettings.Orientation,
                    PaperSize = settings.PageSettings.PaperSize,
                    IncludeMargins = true
                },
                Security =
                {
                    Password = settings.Security.Password,
                    ProtectedBy = settings.Security.ProtectedBy,
                    ReadOnlyRecommended = settings.Security.ReadOnlyRecommended,
                    WritePassword = settings.Security.WritePassword
                },
                EnableToggles = !settings.Pagination && settings.EnableToggles,
                RightToLeft = settings.RightToLeft,
                LayoutMode = settings.Pagination ? LayoutMode.Paginated : LayoutMode.Galley
            };

            // This catch covers failures from stream creation as well as from the export, so
            // partial output is discarded before the exception propagates.
            try
            {
                Write(streamProvider, exportSettings.OutputFormat,
                    stream =>
                    {
                        try
                        {
                            export.Export(report, stream, cancel, progress, exportSettings);
                        }
                        catch (SheetNameValidationException e)
                        {
                            // The exception is converted inside the callback, so it still passes
                            // through Write's cleanup.
                            throw SheetNameReportException(e);
                        }
                    });
            }
            catch
            {
                streamProvider.CleanUpOnError();
                throw;
            }
        }

        private void Write(StreamProvider streams, ExcelOutputFormat outputFormat, Action<Stream> write)
        {
            // A primary stream is created only when the provider has none, with the MIME type and
            // extension taken from the output format. A stream the caller already supplied is used
            // as is, whatever its extension.
            if (streams.GetPrimaryStream() == null)
            {
                if (outputFormat == ExcelOutputFormat.Biff)
                    streams.CreatePrimaryStream(@"application/vnd.ms-excel", ".xls");
                else
                    streams.CreatePrimaryStream(@"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx");
            }
            try
            {
                var primaryStream = streams.GetPrimaryStream();
                // Read again after creation; null here means the provider did not keep the stream
                // it was asked to create.
                if (primaryStream == null)
                    throw new InvalidOperationException("InvalidPrimaryStreamInfoErrorMessage");

                var stream = primaryStream.OpenStream();
                // A missing or non-writable stream is rejected before the export starts; the
                // message string is passed as written.
                if (stream == null || !stream.CanWrite)
                    throw new InvalidOperationException("InvalidStreamErrorMessage");

                try
                {
                    write(stream);
                }
                finally
                {
                    // The stream is closed whether the export completes, is cancelled or throws.
                    stream.Close();
                }
            }
            catch
            {
                streams.CleanUpOnError();
                throw;
            }
        }

        /// <summary>
        /// Maps the four known sheet-name error codes to resource messages that name the property
        /// given in e.Data["PropertyName"]. Any other code keeps the original message, and every
        /// branch keeps e as the inner exception.
        /// </summary>
        private static ReportException SheetNameReportException(SheetNameValidationException e)
        {
            switch (e.ErrorCode)
            {
                case ErrorCodes.EmptySheetName:
                    return new ReportException(
                        string.Format(ExcelREResources.EmptyPropertyValueMessage, e.Data[@"PropertyName"]), e);
                case ErrorCodes.SheetNameStartsWithQuote:
                    return new ReportException(
                        string.Format(ExcelREResources.SheetNameStartsWithQuoteMessage, e.Data[@"PropertyName"]), e);
                case ErrorCodes.LongSheetName:
                    return new ReportException(
                        string.Format(ExcelREResources.LongSheetNameMessage, e.Data[@"PropertyName"]), e);
                case ErrorCodes.SheetNameWithForbiddenCharacters:
                    return new ReportException(
                        string.Format(ExcelREResources.ForbiddenSheetNameCharactersMessage, e.Data[@"PropertyName"]), e);
                default:
                    return new ReportException(e.Message, e);
            }
        }

        /// <summary>
        /// Both overloads return a new default settings object, and the fpl argument is not read.
        /// </summary>
        public ISettings GetSupportedSettings(bool fpl) => new ExcelRenderingExtensionSettings();
        public ISettings GetSupportedSettings() => new ExcelRenderingExtensionSettings();
    }
}
