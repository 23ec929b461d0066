using GrapeCity.ActiveReports.Core.Export.Excel.Page;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Text;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  using FontInfo = GrapeCity.ActiveReports.Drawing.FontInfo;

  /// <summary>
  /// Provides methods to save a report in DataCsv, DataXml, DataXlsx format.
  /// </summary>
  public class DataExcelExport
  {
    /// <summary>
    /// Text Metrics provider <see cref="DataExcelExport(ITextMetricsProvider, IRenderersFactory, Action{Stream, Stream, string})"/>
    /// </summary>
    private readonly ITextMetricsProvider _metricsProvider;

    /// <summary>
    /// Additional renderers for custom items. Null value means no custom items allowed so in this case export will fail.
    /// <see cref="DataExcelExport(ITextMetricsProvider, IRenderersFactory, Action{Stream, Stream, string})"/>
    /// </summary>
    private readonly IRenderersFactory _renderersFactory;
    private readonly Action<Stream, Stream, string> _encryptionTool;


    /// <summary>
    /// Creates an instance of the class.
    /// </summary>
    /// <param name="metricsProvider">
    /// Text Metrics provider. Implementation of <see cref="ITextMetricsProvider"/> interface for measuring user input texts.
    /// </param>
    /// <param name="renderersFactory">
    /// Additional renderers for custom items. 
    /// Provide an instance of <see cref="IRenderersFactory"/> containing additional custom renderers for e.g. Custom item type.
    /// Null value means no custom items allowed so in this case exception will be thrown.
    /// </param>
    /// <param name="encryptionTool">
    /// Action, that encrypts source stream and writes the result to a target one with a specified password.  <seealso cref="DataXlsxSettings.Password"/>
    /// </param>
    public DataExcelExport(ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, Action<Stream, Stream, string> encryptionTool = null)
    {
      _metricsProvider = metricsProvider;
      _renderersFactory = renderersFactory;
      _encryptionTool = encryptionTool;
    }

    /// <summary>
    /// Exports a report to CSV (comma separated values) file.
    /// </summary>
    /// <param name="report">Rendered report to be exported.</param>
    /// <param name="streams">A function that returns a stream for the first sheet.</param>
    /// <param name="settings">Settings to be applied. If set to null, the default settings will be used. <see cref="DataCsvSettings"/></param>
    /// <param name="cancel">The <see cref="CancellationToken"/> to monitor for cancellation requests.</param>
    public void ExportToCsv(IReport report, Func<string, TextWriter> streams, DataCsvSettings settings = null, CancellationToken cancel = default(CancellationToken))
    {
      settings = settings ?? new DataCsvSettings();
      var service = new TextLayoutService(System.Globalization.CultureInfo.InvariantCulture);

      var writers = new List<TextWriter>();
      try
      {
        // Each writer the context asks for is recorded so that all of them are flushed in finally,
        // even when the export throws or is cancelled.
        using (var c = new CsvExportContext(name =>
        {
          var wr = streams(name);
          writers.Add(wr);
          return wr;
        }, settings, service))
        {
          ReportVisitor.Visit(report, new VisitContext(c, null, SizeF.Empty, false, null), cancel);
        }
      }
      finally
      {
        foreach (var tw in writers)
        {
          // Writers are flushed but not disposed, because the caller owns them.
          tw.Flush(); // the stream can be left open by a calling assembly
        }
      }
    }

    /// <summary>
    /// Exports a report to XLSX file.
    /// </summary>
    /// <param name="report">Rendered report to be exported.</param>
    /// <param name="stream">Stream to export to.</param>
    /// <param name="settings">Settings to be applied. If set to null, the default settings will be used. <see cref="DataXlsxSettings"/></param>
    /// <param name="cancel">The <see cref="CancellationToken"/> to monitor for cancellation requests.</param>
    public void ExportToXlsx(IReport report, Stream stream, DataXlsxSettings settings = null, CancellationToken cancel = default(CancellationToken))
    {
      settings = settings ?? new DataXlsxSettings();

      // encryption requires a temp stream
      var password = settings.Password;
      // A temporary memory stream is used when the output must be encrypted or the target cannot
      // seek, because the transitional patch rewrites the written package in place. A password
      // with no encryption tool writes the file unencrypted.
      if (!string.IsNullOrEmpty(password) && _encryptionTool != null || !stream.CanSeek)
      {
        using (Stream rawStream = new MemoryStream())
        {
          ExportToXlsxStream(report, rawStream, settings, cancel);
          // After cancellation, nothing is copied to the target, so it stays untouched.
          if (cancel.IsCancellationRequested)
            return;
          // The buffer is rewound so that encryption or copying reads from the start.
          rawStream.Position = 0;

          if (!string.IsNullOrEmpty(password) && _encryptionTool != null)
          {
            _encryptionTool(rawStream, stream, password);
          }
          else
          {
            rawStream.CopyTo(stream);
          }
        }
      }
      else
      {
        ExportToXlsxStream(report, stream, settings, cancel);
      }
    }

    private void ExportToXlsxStream(IReport report, Stream stream, DataXlsxSettings settings, CancellationToken cancel = default(CancellationToken))
    {
      // Reports at the Professional license level get no watermark; all others get the evaluation
      // message as a wrapper writer.
      string evalMsg = report.LicenseLevel != LicenseLevel.Professional ? report.GetEvaluationMessage(true) : string.Empty;
      float cellDefaultWidth = CalculateCharactersPerInchX(_metricsProvider, new FontInfo("Arial", 10));
      ExcelWriter rdrCtx = new XlsxWriter(stream, cellDefaultWidth, settings);
      if (!string.IsNullOrEmpty(evalMsg))
      {
        rdrCtx = new EvaluationWatermarkWriter(rdrCtx, evalMsg, report.EvaluationPosition == EvalPosition.Top);
      }
      // The writer must be disposed, which completes the package, before the patch below reads the
      // stream.
      using (rdrCtx)
      {
        ReportVisitor.Visit(report, new VisitContext(rdrCtx, _renderersFactory, new SizeF(96f, 96f), settings.RightToLeft, _metricsProvider as IFontNameResolver), cancel);
      }
      if (settings == null || settings.OpenXmlStandard == OpenXmlStandard.Transitional)
        OpenXmlTransitionalPatcher.Patch(stream, OpenXmlTransitionalPatchSettings.All);
    }

    /// <summary>
    /// Calculates the maximum quantity of characters that may be placed in an inch
    /// by dividing an inch with maximum digit width for the font that is used by default for the text cells.
    /// </summary>
    private static float CalculateCharactersPerInchX(ITextMetricsProvider metricsProvider, FontInfo fontInfo)
    {
      var sf = StringFormatEx.GetGenericTypographic;
      sf.MeasureTrailingSpaces = true;
      // The widest digit of the font, rounded to whole units, sets the cell width unit. For
      // example, a digit 7 units wide gives 1440 / 7 = 205 by integer division.
      int maxDigitWidth = (int)Math.Round("0123456789".Max(d => metricsProvider.MeasureString(fontInfo, d.ToString(), sf, float.MaxValue, float.MaxValue).Width));
      // Returns zero when no digit has a measurable width, which avoids dividing by zero.
      return maxDigitWidth > 0 ? 1440 / maxDigitWidth : 0;
    }
  }
}
