using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Export.Excel.DDR.ExcelRenderingExtension;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.SpreadBuilder;
using GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// This class performes render report to Excel file stream.
    /// </summary>
    public class ExcelTransformationDevice : IRenderingExtension, IConfigurable
    {

        #region //Description: Render method

        /// <summary>
        /// Main method of this class. Performs render report to Excel file stream.
        /// </summary>
        /// <param name="report">Report that will be exported to Excel</param>
        /// <param name="streamProvider">Provide a primary output stream</param>
        public void Render(IReport report, StreamProvider streamProvider)
        {
            Render(report, streamProvider, new NameValueCollection(), CancellationToken.None);
        }

        /// <summary>
        /// Main method of this class. Performs render report to Excel file stream.
        /// </summary>
        /// <param name="report">Report that will be exported to Excel</param>
        /// <param name="streamProvider">Provide a primary output stream</param>
        /// <param name="cancel">CancellationToken</param>
        public void Render(IReport report, StreamProvider streamProvider, CancellationToken cancel)
        {
            Render(report, streamProvider, new NameValueCollection(), cancel);
        }

        /// <summary>
        /// Main method of this class. Performs render report to Excel file stream.
        /// </summary>
        /// <param name="report">Report that will be exported to Excel</param>
        /// <param name="streamProvider">Provide a primary output stream</param>
        /// <param name="settings">Named list of settings</param>
        public void Render(
            IReport report,
            StreamProvider streamProvider,
            NameValueCollection settings)
        {
            Render(report, streamProvider, settings, CancellationToken.None);
        }

        /// <summary>
        /// Main method of this class. Performs render report to Excel file stream.
        /// </summary>
        /// <param name="report">Report that will be exported to Excel</param>
        /// <param name="streamProvider">Provide a primary output stream</param>
        /// <param name="settings">Named list of settings</param>
        /// <param name="cancel">CancellationToken</param>
        public void Render(IReport report, StreamProvider streamProvider, NameValueCollection settings, CancellationToken cancel)
        {
            // These values are used only for the xlsx branch; CSV output uses its own per-table
            // content type and extension.
            const string contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            const string extension = ".xlsx";

            if (report == null)
                throw new ArgumentNullException(nameof(report));
            if (streamProvider == null)
                throw new ArgumentNullException(nameof(streamProvider));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Any failure, including cancellation, reaches the catch so that partly written
            // streams are cleaned up before the exception is rethrown.
            try
            {
                // Fonts registered with the report take precedence, and the global font set is
                // used only when the report supplies none.
                IFontsFactory fonts = report.GetService(typeof(IFontsFactory)) as IFontsFactory ?? GlobalFonts.Fonts;
                var metrics = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings { LineBreaking = report.GetLineBreaking() } );
                var exportService = new DataExcelExport(
                    metrics,
                    new DocRenderersFactory(fonts),
                    EncryptedOpenXmlTools.Export);

                // The typed Settings decides the branch and supplies the CSV encoding, while the
                // raw collection is applied separately to the format-specific settings below.
                Settings excelSettings = new Settings(settings);

                if (excelSettings.FileFormat == ExcelDataFileFormat.Xlsx)
                {
                    // A primary stream that already exists is reused; one is created only when
                    // none exists.
                    var outStream = streamProvider.GetPrimaryStream() ?? streamProvider.CreatePrimaryStream(contentType, extension);
                    var xlsxSettings = new DataXlsxSettings
                    {
                        TooManyRowsMessage = ExcelTdResources.TooManyRowsMessage
                    };
                    // checkKeys is false because the same collection carries keys meant for other
                    // settings objects, and those keys must not be rejected here.
                    settings.ApplyTo(xlsxSettings);
                    using (Stream stream = outStream.OpenStream())
                        exportService.ExportToXlsx(
                            report,
                            stream,
                            xlsxSettings,
                            cancel);
                }
                else
                {
                    var csvSetting = new DataCsvSettings();
                    settings.ApplyTo(csvSetting);
                    // Every stream opened by the callback is collected here so that all of them
                    // get disposed, even when the export fails part way through.
                    var streams = new List<Stream>();

                    try
                    {
                        exportService.ExportToCsv(
                            report,
                            (tableName) =>
                            {
                                // Create a secondary stream for each new data island instead of single primary stream.

                                var stream = streamProvider.
                                    CreateSecondaryStream(tableName, "text/csv", ".csv").
                                    OpenStream();

                                // The stream is recorded before the writer is returned. The writer
                                // is not disposed here, so disposing the stream in the finally
                                // block is what closes each file.
                                streams.Add(stream);
                                return new StreamWriter(stream, excelSettings.Csv.Encoding);
                            },
                            csvSetting,
                            cancel);
                    }
                    finally
                    {
                        // Disposal runs before the outer catch, so streams are closed before
                        // CleanUpOnError is called.
                        foreach (Stream s in streams)
                            s.Dispose();
                    }
                }
            }
            catch
            {
                // The exception is rethrown unchanged after cleanup, so callers still see the
                // original error.
                streamProvider.CleanUpOnError();
                throw;
            }
        }

        /// <summary>
        /// Template stream for Excel export.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This field can be removed in future.")]
        public Stream TemplateStream { get; set; }

        #endregion

        #region //Description: Extensibility.Rendering.IConfigurable implementation

        /// <inheritdoc/>
        public ISettings GetSupportedSettings()
        {
            return GetSupportedSettings(false);
        }

        /// <inheritdoc/>
        public ISettings GetSupportedSettings(bool fpl)
        {
            // The fpl flag has no effect here; both overloads return the same fresh default
            // settings.
            return new Settings();
        }

        #endregion
    }
}
