using System;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
  /// <summary>
  /// Exporter for Excel rendered output. Supports XLS and XLSX
  /// </summary>
	public class ExcelExport
	{
    /// <summary>
    /// Text Metrics provider <see cref="ExcelExport(ITextMetricsProvider, IRenderersFactory, Action{Stream, Stream, string})"/>
    /// </summary>
    private readonly ITextMetricsProvider _metricsProvider;

    /// <summary>
    /// Additional renderers for custom items. Null value means no custom items allowed so in this case exception will be thrown.
    /// <see cref="ExcelExport(ITextMetricsProvider, IRenderersFactory, Action{Stream, Stream, string})"/>
    /// </summary>
    private readonly IRenderersFactory _renderersFactory;

    /// <summary>
    /// Resolution of rendered output in excel file.
    /// </summary>
    private static readonly float DpiX = 96;
    private static readonly float DpiY = 96;

    private readonly Action<Stream, Stream, string> _encryptionTool;

    /// <summary>
    /// Creates new instance of ExcelExporter.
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
    /// Action, that encrypts source stream and writes the result to a target one with a specified password.  <seealso cref="ExcelSecuritySettings.Password"/>
    /// </param>
    public ExcelExport(ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, Action<Stream, Stream, string> encryptionTool = null)
    {
      _metricsProvider = metricsProvider;
      _renderersFactory = renderersFactory;
      _encryptionTool = encryptionTool;
    }

    /// <summary>
    /// Exports report to selected Excel format. 
    /// </summary>
    /// <param name="report">Rendered report to be exported.</param>
    /// <param name="stream">Stream to export to.</param>
    /// <param name="settings">Settings to be applied. If set to null, the default settings will be used. <see cref="ExcelExportSettings"/></param>
    public void Export(IReport report, Stream stream, ExcelExportSettings settings = null)
    {
      Export(report, stream, CancellationToken.None, progress: null, settings);
    }
    /// <summary>
    /// Exports report to selected Excel format. 
    /// </summary>
    /// <param name="report">Rendered report to be exported.</param>
    /// <param name="stream">Stream to export to.</param>
    /// <param name="cancel">The <see cref="CancellationToken"/> to monitor for cancellation requests.</param>
    /// <param name="settings">Settings to be applied. If set to null, the default settings will be used. <see cref="ExcelExportSettings"/></param>
    public void Export(IReport report, Stream stream, CancellationToken cancel, ExcelExportSettings settings = null)
    {
      Export(report, stream, cancel, progress: null, settings);
    }

    /// <summary>
    /// Exports report to selected Excel format. 
    /// </summary>
    /// <param name="report">Rendered report to be exported.</param>
    /// <param name="stream">Stream to export to.</param>
    /// <param name="cancel">The <see cref="CancellationToken"/> to monitor for cancellation requests.</param>
    /// <param name="progress">The value that is returned through <see cref="IProgress{T}"/></param>
    /// <param name="settings">Settings to be applied. If set to null, the default settings will be used. <see cref="ExcelExportSettings"/></param>
    public void Export(IReport report, Stream stream, CancellationToken cancel, IProgress<ProgressInfo> progress, ExcelExportSettings settings = null)
    {
      if (settings == null)
        settings = new ExcelExportSettings();
      // Validation runs before any layout work, so a bad sheet name fails fast with a
      // SheetNameValidationException and nothing is written.
      new SheetNameValidator("SheetName").ValidateAndTrow(settings.SheetName);
      var targetDevice = CreateTargetDevice(report, settings);
      var layoutInfo = new LayoutInfo(report, targetDevice, _metricsProvider);
      var layout = LayoutEngineFactory.GetLayoutEngine().BuildReportLayout(layoutInfo);
      var evalSettings = new EvaluationSettings { EvaluationMessage = layout.EvaluationMessage, EvaluationPosition = report.EvaluationPosition };
      // Pages are buffered into a list only when the report has delayed visibility, style, value
      // (the total page count ...) or page name, so that later pages can settle earlier ones before
      // sheets are built; otherwise the layout pages stay lazy and are pulled as sheets are written.
      var canUseStreaming = report.HasDelayedVisibility() || report.HasDelayedStyle() || report.HasDelayedContent() || report.HasDelayedPageName();
      IEnumerable<ILayoutPage> pages = layout.Pages.WithCancellation(cancel);
      if (canUseStreaming)
      {
        pages = pages.ToList();
        // Buffering consumes the whole sequence, and a cancellation seen there ends the export
        // without writing anything to the stream.
        if (cancel.IsCancellationRequested)
        {
          return;
        }
      }

      if (progress != null)
      {
        // Progress wraps the sequence after buffering, so it reports as pages are consumed by the
        // exporter, not while the list above is filled.
        pages = pages.WithProgress(progress, page => new ProgressInfo(page.PageNumber, page.IsLastInDocument));
      }

      //Bookmark Service
      var bookmarkService = new BookmarkService(layout.MetadataDictionary, report.StartPageNumber);
      var paperSize = GetPaperSize(report);

      // Every format except Biff2 goes through the workbook exporter, which also applies the
      // optional encryption tool; the Biff2 path below never encrypts.
      if (settings.OutputFormat != ExcelOutputFormat.Biff)
      {
        var context = new PageExportContext(settings, _metricsProvider, _renderersFactory, paperSize.PaperSize, bookmarkService);
        EncryptedWorkbookExporter.Export(context, pages, evalSettings, stream, _encryptionTool);
        return;
      }
      var exportContext = new ExportContext(settings, _metricsProvider, _renderersFactory , paperSize.PaperSize, bookmarkService);
      // Used as the relative part URI when saving; an empty or null report name falls back to a
      // fixed file name.
      var thisReportName = !string.IsNullOrEmpty(report.Name) ? report.Name : "file.xls";
      BiffExport(exportContext, pages, evalSettings, stream, thisReportName, cancel);
    }

    private static void BiffExport(ExportContext context, IEnumerable<ILayoutPage> pages, EvaluationSettings evalSettings, Stream stream, string reportName, CancellationToken cancel)
    {
      var settings = context.Settings;
      var sheets = SheetBuilder.BuildSheets(evalSettings, pages, settings);
      foreach (var sheetInfo in sheets)
      {
        ProcessWorksheet(context, sheetInfo, evalSettings.EvaluationMessage, cancel);
      }
      // Delayed content is flushed only after every sheet has been processed, and before saving,
      // so the workbook holds the final values.
      context.FlushDelayed();
      context.Workbook.SaveToStream(stream, new Uri(reportName, UriKind.Relative));
    }

    private static void ProcessWorksheet(ExportContext context, PageSection sheetInfo, string evaluationMessage, CancellationToken cancel)
    {
      sheetInfo.Worksheet = SheetBuilder.OpenSheet(context, sheetInfo);
      EvaluationMessageWriter.AddEvaluationMessageWorksheet(sheetInfo, evaluationMessage);
      var renderingContext = new TraversalState();
      var traverser = new PageTraverser(new TraversalVisitor(context, renderingContext));

      foreach (var pageArea in sheetInfo.PageAreas.WithCancellation(cancel))
      {
        // The page map must be set before traversing each page area, since the visitor reads it
        // through the shared traversal state.
        renderingContext.CurrentPageMap = pageArea.Map;
        LayoutTraverser.Traverse(traverser, pageArea.LayoutPage);
      }
    }

    private ITargetDevice CreateTargetDevice(IReport report, ExcelExportSettings settings)
    {
      // An unset (default) paper size is turned into zero length, which is passed on to the device
      // as a zero page size in twips.
      var paperWidth = settings.PageSettings.PaperWidth == default ? Length.Zero : settings.PageSettings.PaperWidth;
      var paperHeight = settings.PageSettings.PaperHeight == default ? Length.Zero : settings.PageSettings.PaperHeight;
      var device = new TargetDevice(settings.Target, InteractivityType.None, new SupportedPageInfo((int)paperWidth.ToTwips(), (int)paperHeight.ToTwips()) { MarginsApplyMode = MarginsApplyMode.Body },
        report.IsFixedPage() || settings.LayoutMode == LayoutMode.Paginated, false);
      device.AddFeature(Features.FeatureResoluton, new DeviceCapabilities(true, new System.Drawing.SizeF(DpiX, DpiY)));
      device.AddFeature(Features.CollapsibleRows, new DeviceCapabilities(settings.EnableToggles, null));
      return device;
    }

    /// <summary>
    /// Picks the paper size from the largest visible page, with landscape pages swapped to portrait
    /// dimensions. For example, pages of 8.5x11 in and 11x8.5 in landscape both count as
    /// 12240x15840 twips.
    /// </summary>
    private static PaperSizesProvider.PaperDescriptor GetPaperSize(IReport report)
    {
      float width = report.PageWidth.ToTwips();
      float height = report.PageHeight.ToTwips();
      if (report.PaperOrientation == PaperOrientation.Landscape)
      {
        var tmp = height;
        height = width;
        width = tmp;
      }

      // The first visible page replaces the report-level size instead of being compared with it;
      // the report size is used only when there are no visible pages.
      bool firstPageHandled = true;
      // The cast assumes the report derives from ReportBase; any other IReport throws
      // InvalidCastException here.
      foreach (var page in ((ReportBase)report).VisibleReportSections.SelectMany(s => s.VisiblePages))
      {
        if (firstPageHandled)
        {
          width = page.PageWidth.ToTwips();
          height = page.PageHeight.ToTwips();
          if (page.PaperOrientation == PaperOrientation.Landscape)
          {
            var tmp = height;
            height = width;
            width = tmp;
          }

          firstPageHandled = false;
          continue;
        }

        var w = page.PageWidth.ToTwips();
        var h = page.PageHeight.ToTwips();
        if (page.PaperOrientation == PaperOrientation.Landscape)
        {
          var tmp = h;
          h = w;
          w = tmp;
        }

        width = Math.Max(width, w);
        height = Math.Max(height, h);
      }

      var widthLength = Length.FromTwips(width, Length.Unit.Points);
      var heightLength = Length.FromTwips(height, Length.Unit.Points);
      // When no known size matches, the measured width and height are kept with an Unknown paper
      // kind.
      var paper = PaperSizesProvider.GetAllSizes(widthLength, heightLength).FirstOrDefault();
      return paper.PaperSize == PaperSizesProvider.PaperSizes.Unknown ? new PaperSizesProvider.PaperDescriptor(PaperSizesProvider.PaperSizes.Unknown, widthLength, heightLength) : paper;
    }
  }
}
