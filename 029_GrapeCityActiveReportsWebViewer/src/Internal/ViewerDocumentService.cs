/*
 * Sends each viewer operation to one of two back ends, chosen by the runtime type of the report or
 * document object. Page reports, page Report models, report snapshots and RenderContext2 objects
 * go to ReportService. Section reports and section documents go to ReportRenderer. Every method
 * tests the types in a fixed order and throws InvalidOperationException when none of them match.
 * Both back ends are built once in the constructor, and the hooks object is kept so that render
 * tasks can receive its hyperlink callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using RenderFormat = GrapeCity.ActiveReports.Web.Viewer.Services.RenderFormat;
    using Action = System.Action;
    internal class ViewerDocumentService : IRenderingService
    {
        private readonly ReportHooks _reportHooks;

        private readonly ReportService _reportService;

        private readonly ReportRenderer _reportRenderer;

        /// <summary>
        /// rdlConfig configures ReportService and also supplies OnHyperlink to the render tasks.
        /// rpxConfig configures ReportRenderer.
        /// </summary>
        public ViewerDocumentService(ReportHooks rdlConfig, RenderContext rpxConfig)
        {
            _reportHooks = rdlConfig;
            _reportService = new ReportService(rdlConfig);
            _reportRenderer = new ReportRenderer(rpxConfig);
        }

        /// <summary>
        /// Only section content is accepted: a SectionReport is rendered through its Document
        /// property. Any other object, including page-report results, throws here.
        /// </summary>
        public void RenderView(object document, Func<HtmlStreamInfo, HtmlStream> getOutStream, ExportSettings settings, Action onPageReady, CancellationToken token)
        {
            GrapeCity.ActiveReports.Document.SectionDocument section;
            if ((section = document as GrapeCity.ActiveReports.Document.SectionDocument) != null)
            {
                _reportRenderer.RenderView(section, getOutStream, settings, onPageReady);
                return;
            }

            SectionReport sectionReport;
            if ((sectionReport = document as SectionReport) != null)
            {
                _reportRenderer.RenderView(sectionReport.Document, getOutStream, settings, onPageReady);
                return;
            }

            throw new InvalidOperationException("Unknown document type.");
        }

        /// <summary>
        /// A RenderContext2 is exported by ReportService. A SectionDocument is exported by
        /// ReportRenderer, with settings.ExportType choosing the format.
        /// </summary>
        public ExportFormatInfo Export(object document, Stream stream, ExportSettings settings, CancellationToken cancel)
        {
            RenderContext2 renderContext;
            if ((renderContext = (document as RenderContext2)) != null)
            {
                return _reportService.Export(renderContext, stream, settings, cancel);
            }

            GrapeCity.ActiveReports.Document.SectionDocument document2;
            if ((document2 = (document as GrapeCity.ActiveReports.Document.SectionDocument)) != null)
            {
                return _reportRenderer.Export(settings.ExportType, document2, stream, settings);
            }

            throw new InvalidOperationException("Unknown document type.");
        }

        /// <summary>
        /// The checks run in this order: PageReport, page Report model, ReportSnapshot,
        /// SectionReport, SectionDocument. Because the Report test is written as a null check, a
        /// match skips the block below and reaches the final return.
        /// </summary>
        public object RenderDocument(string reportId, object report, RenderSettings renderSettings, ResourceLocator resourceLocator, CancellationToken cancel, bool skipValidValues)
        {
            GrapeCity.ActiveReports.PageReportModel.Report report2;
            PageReport pageReport;
            if ((pageReport = (report as PageReport)) != null)
            {
                return _reportService.RenderDocument(reportId, pageReport, renderSettings, resourceLocator, cancel, skipValidValues);
            }

            ReportSnapshot renderData;
            if ((report2 = (report as GrapeCity.ActiveReports.PageReportModel.Report)) == null)
            {
                if ((renderData = (report as ReportSnapshot)) != null)
                {
                    return _reportService.RenderDocument(reportId, renderData, renderSettings, resourceLocator, cancel, skipValidValues);
                }

                SectionReport sectionReport;
                if ((sectionReport = (report as SectionReport)) != null)
                {
                    return _reportRenderer.RenderDocument(reportId, sectionReport, renderSettings, resourceLocator);
                }

                GrapeCity.ActiveReports.Document.SectionDocument sectionDocument;
                if ((sectionDocument = (report as GrapeCity.ActiveReports.Document.SectionDocument)) != null)
                {
                    // A font resolver is filled in only when the document has none, so a resolver
                    // the caller already set is kept.
                    if (sectionDocument.FontResolver == null)
                    {
                        sectionDocument.FontResolver = _reportRenderer.FontResolver;
                    }

                    // A SectionDocument is returned as it is without rendering again. First it is
                    // given reportId as its name if it still has the default name, and its
                    // compatibility mode and printer are updated.
                    DocumentNameExtensions.SetNameIfDefault(sectionDocument, reportId);
                    ViewerUtilities.UpdateReportCompatibilityMode(sectionDocument);
                    ViewerUtilities.UpdateReportPrinter(sectionDocument);
                    return sectionDocument;
                }

                throw new InvalidOperationException("Unknown report type.");
            }

            return _reportService.RenderDocument(reportId, report2, renderSettings, resourceLocator, cancel, skipValidValues);
        }

        public ReportInfoModel GetReportInfo(object report, bool skipValidValues)
        {
            GrapeCity.ActiveReports.PageReportModel.Report report2;
            PageReport pageReport;
            if ((pageReport = (report as PageReport)) != null)
            {
                // For a PageReport, the info comes from its inner Report model with the same
                // arguments used for a bare Report at the end.
                return _reportService.GetReportInfo(pageReport.Report, true, skipValidValues);
            }

            ReportSnapshot data;
            if ((report2 = (report as GrapeCity.ActiveReports.PageReportModel.Report)) == null)
            {
                if ((data = (report as ReportSnapshot)) != null)
                {
                    // A snapshot holds its template as text, so the template is parsed back into a
                    // Report model. Here the middle flag is false and skipValidValues is always
                    // true, whatever the caller passed.
                    report2 = PersistenceFilter.Load(new StringReader(data.Template), null, true);
                    return _reportService.GetReportInfo(report2, false, true);
                }

                SectionReport section;
                if ((section = (report as SectionReport)) != null)
                {
                    return _reportRenderer.GetReportInfo(section);
                }

                GrapeCity.ActiveReports.Document.SectionDocument document;
                if ((document = (report as GrapeCity.ActiveReports.Document.SectionDocument)) != null)
                {
                    return _reportRenderer.GetReportInfo(document);
                }

                throw new InvalidOperationException("Unknown report type.");
            }

            return _reportService.GetReportInfo(report2, true, skipValidValues);
        }

        /// <summary>
        /// This overload has no field mapping and passes null for parametersFields.
        /// </summary>
        public object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters, Dictionary<string, object[]> parametersValues)
        {
            return ParameterValues(report, resourceLocator, parameters, null, parametersValues);
        }

        /// <summary>
        /// Section reports receive only the parameter names and values, so resourceLocator and
        /// parametersFields are not passed for them. Snapshots and section documents are not
        /// accepted here and throw.
        /// </summary>
        public object ParameterValues(object report, ResourceLocator resourceLocator, string[] parameters, Dictionary<string, string[]> parametersFields, Dictionary<string, object[]> parametersValues)
        {
            GrapeCity.ActiveReports.PageReportModel.Report report2;
            PageReport pageReport;
            if ((pageReport = (report as PageReport)) != null)
            {
                return _reportService.ParameterValues((object)pageReport, resourceLocator, parameters, parametersFields, parametersValues);
            }

            SectionReport section;
            if ((report2 = (report as GrapeCity.ActiveReports.PageReportModel.Report)) != null)
            {
                return _reportService.ParameterValues((object)report2, resourceLocator, parameters, parametersFields, parametersValues);
            }

            if ((section = (report as SectionReport)) != null)
            {
                return _reportRenderer.ParameterValues(section, parameters, parametersValues);
            }

            throw new InvalidOperationException("Unknown report type.");
        }

        /// <summary>
        /// A ReportDocumentTask gets a PageRenderTask backed by the configured document store and
        /// renderings. Any other task gets an SvgPageRenderTask when SVG is requested and a
        /// PageRenderTask2 otherwise, and both of those receive the hyperlink hook.
        /// </summary>
        public RenderTask CreateRenderTask(Id<DocumentTask> documentId, ReportingServices config, DocumentTask documentTask, IStreamBuffer streamBuffer, ExportSettings exportSettings, RenderFormat renderFormat)
        {
            if (documentTask is ReportDocumentTask)
            {
                return new PageRenderTask(documentId, streamBuffer, exportSettings, config.DocumentsStore, config.Renderings);
            }

            if (renderFormat == RenderFormat.svg)
            {
                return new SvgPageRenderTask(documentId, streamBuffer, exportSettings, _reportHooks.OnHyperlink);
            }

            return new PageRenderTask2(documentId, streamBuffer, exportSettings, _reportHooks.OnHyperlink);
        }
    }
}
