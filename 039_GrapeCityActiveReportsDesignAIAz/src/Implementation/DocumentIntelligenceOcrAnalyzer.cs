/*
 * Sends a report image to Azure Document Intelligence's prebuilt layout model, with barcode and
 * font-styling detection turned on, and maps the result into the report-from-image contract types.
 * The constructor checks the settings and keeps the endpoint, key and timeout. Each analysis call
 * then builds a fresh client that makes no retries and has a time limit, and waits until the
 * long-running operation finishes. It converts pages, styles, figures, tables and warnings in
 * turn. Table cells go through DocumentValidator, which can blank out checkbox-like cell text, and
 * every missing source collection simply yields an empty result list.
 */
using Azure;
using Azure.AI.DocumentIntelligence;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.ErrorCodes;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.Validators;
using DocumentStyle = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentStyle;
using DocumentFigure = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentFigure;
using DocumentPage = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentPage;
using DocumentLine = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentLine;
using DocumentBarcode = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentBarcode;
using DocumentSpan = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentSpan;
using DocumentTable = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentTable;
using DocumentTableCell = GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.DocumentTableCell;

namespace GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.Implementation
{
    internal class DocumentIntelligenceOcrAnalyzer : IOcrReportImageAnalyzer
    {
        private const string PrebuildLayoutModelId = "prebuilt-layout";

        /// <summary>
        /// These names are shared with SettingsValidator, so the constructor reads exactly the keys
        /// that Validate has already checked.
        /// </summary>
        private const string ApiKeyAttribute = SettingsValidator.ApiKeyAttribute;
        private const string EndpointAttribute = SettingsValidator.EndpointAttribute;

        private readonly string _endpoint;
        private readonly string _apiKey;
        /// <summary>
        /// The timeout is in milliseconds and comes from the "Timeout" setting, or is 90000 when
        /// that setting cannot be parsed.
        /// </summary>
        private readonly double _timeout;

        public DocumentIntelligenceOcrAnalyzer(NameValueCollection settings)
        {
            // Validate throws ReportFromImageException when ApiKey or Endpoint is missing or
            // blank, which is why the null-forgiving reads below hold. The endpoint text is not
            // parsed here, so a malformed value only fails when AnalyzeReportImage builds the Uri.
            SettingsValidator.Validate(settings);
            _apiKey = settings[ApiKeyAttribute]!;
            _endpoint = settings[EndpointAttribute]!;
            _timeout = GetTimeout(settings);
        }

        /// <summary>
        /// A null cancellationToken is treated as CancellationToken.None. Each call builds its own
        /// credential, HttpClient and client, so calls share no connection state.
        /// </summary>
        public async Task<ReportImageOcrResult> AnalyzeReportImage(Stream image, CancellationToken? cancellationToken = default)
        {
            var azureKeyCredential = new AzureKeyCredential(_apiKey);
            var options = GetOptions();
            var client = new DocumentIntelligenceClient(new Uri(_endpoint), azureKeyCredential, options);
            // Buffers the stream in memory, reading from its current position to the end, before
            // the request is built.
            var input = await BinaryData.FromStreamAsync(image);
            // Barcodes is needed to fill page.Barcodes, and FontStyling to fill Styles with weight
            // and italic data; without them those lists come back empty.
            var analyzeDocumentOptions = new AnalyzeDocumentOptions(PrebuildLayoutModelId, input)
            {
                Features =
                {
                    DocumentAnalysisFeature.Barcodes,
                    DocumentAnalysisFeature.FontStyling
                }
            };

            // WaitUntil.Completed makes the SDK poll until the service finishes, so
            // operation.Value is complete when it is read.
            var operation = await client.AnalyzeDocumentAsync(WaitUntil.Completed, analyzeDocumentOptions, cancellationToken ?? CancellationToken.None);

            return FromAnalyzeResult(operation.Value);
        }

        /// <summary>
        /// Pins the API service version. The custom HttpClient applies the timeout to each HTTP
        /// request, including each poll. A RetryPolicy with zero retries means a failed or
        /// timed-out request is reported at once instead of being retried.
        /// </summary>
        private DocumentIntelligenceClientOptions GetOptions()
        {
            var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(_timeout) };
            var timeoutSettings = new DocumentIntelligenceClientOptions(DocumentIntelligenceClientOptions.ServiceVersion.V2024_11_30)
            {
                Transport = new Azure.Core.Pipeline.HttpClientTransport(client),
                RetryPolicy = new Azure.Core.Pipeline.RetryPolicy(0, delayStrategy: null)
            };
            return timeoutSettings;
        }

        /// <summary>
        /// Parses with the current culture. For example, "30000" gives a 30-second limit, while a
        /// missing or non-numeric value falls back to 90000 ms (90 s).
        /// </summary>
        private static double GetTimeout(NameValueCollection settings)
        {
            if (double.TryParse(settings["Timeout"], out var timeout))
            {
                return timeout;
            }
            else
            {
                return 90000; // Default timeout 
            }
        }

        /// <summary>
        /// Each top-level collection of the analysis result is optional and skipped when null. The
        /// table validator is a closure over the whole result, so it can look up the selection
        /// marks on the page of each cell.
        /// </summary>
        private ReportImageOcrResult FromAnalyzeResult(AnalyzeResult value)
        {
            var result = new ReportImageOcrResult();

            // Convert pages
            if (value.Pages is not null)
            {
                foreach (var page in value.Pages)
                {
                    // Width and height become 0 when the service omits them.
                    result.Pages.Add(CreatePage(page.Width ?? 0, page.Height ?? 0, page.Lines, page.Barcodes));
                }
            }

            // Convert styles
            if (value.Styles is not null)
            {
                foreach (var style in value.Styles)
                {
                    result.Styles.Add(ConvertStyle(style));
                }
            }

            // Convert figures
            if (value.Figures is not null)
            {
                foreach (var figure in value.Figures)
                {
                    result.Figures.Add(ConvertFigure(figure));
                }
            }

            // Convert tables
            if (value.Tables is not null)
            {
                foreach (var table in value.Tables)
                {
                    result.Tables.Add(ConvertTable(table, cell => DocumentValidator.ValidateTableCell(cell, value)));
                }
            }

            // Convert warnings
            if (value.Warnings is not null)
            {
                foreach (var warning in value.Warnings)
                {
                    // Warnings are copied as they are, so service diagnostics reach the caller.
                    result.Warnings.Add(new DocumentWarning(warning.Code, warning.Message, warning.Target));
                }
            }

            return result;
        }

        /// <summary>
        /// Bold is true only for the exact Bold weight, so other weights map to false. Italic is
        /// handled the same way. The spans are kept so that a style can be matched to content
        /// offsets.
        /// </summary>
        private DocumentStyle ConvertStyle(Azure.AI.DocumentIntelligence.DocumentStyle style)
        {
            var documentStyle = new DocumentStyle(
                style.Color,
                style.BackgroundColor,
                style.FontWeight == DocumentFontWeight.Bold,
                style.FontStyle == Azure.AI.DocumentIntelligence.DocumentFontStyle.Italic,
                style.Confidence);

            ConvertSpans(style.Spans, documentStyle.Spans);

            return documentStyle;
        }

        /// <summary>
        /// Only the bounding polygons of a figure are carried over.
        /// </summary>
        private DocumentFigure ConvertFigure(Azure.AI.DocumentIntelligence.DocumentFigure figure)
        {
            var documentFigure = new DocumentFigure();
            ConvertBoundingRegions(figure.BoundingRegions, documentFigure.BoundingRegions);

            return documentFigure;
        }

        /// <summary>
        /// Lines and barcodes are appended to the new page's own lists, and null inputs leave those
        /// lists empty.
        /// </summary>
        private DocumentPage CreatePage(float width, float height, 
            IEnumerable<Azure.AI.DocumentIntelligence.DocumentLine> lines, 
            IEnumerable<Azure.AI.DocumentIntelligence.DocumentBarcode> barcodes)
        {
            var documentPage = new DocumentPage(width, height);

            ConvertLines(lines, documentPage.Lines);
            ConvertBarcodes(barcodes, documentPage.Barcodes);

            return documentPage;
        }

        /// <summary>
        /// Each line keeps its text, polygon and spans. The span offsets point into the analysis
        /// result's full content string.
        /// </summary>
        private void ConvertLines(IEnumerable<Azure.AI.DocumentIntelligence.DocumentLine>? lines,
            IList<DocumentLine> resultLines)
        {
            if (lines is null)
            {
                return;
            }

            foreach (var line in lines)
            {
                var documentLine = new DocumentLine(
                    line.Content,
                    new Polygon(line.Polygon));
                ConvertSpans(line.Spans, documentLine.Spans);
                resultLines.Add(documentLine);
            }
        }

        private void ConvertBarcodes(IEnumerable<Azure.AI.DocumentIntelligence.DocumentBarcode>? barcodes,
            IList<DocumentBarcode> resultBarcodes)
        {
            if (barcodes is null)
            {
                return;
            }

            foreach (var barcode in barcodes)
            {
                // The barcode span is read without a null check, unlike the optional collections
                // elsewhere.
                var documentBarcode = new DocumentBarcode(
                    ConvertBarcodeKind(barcode.Kind),
                    barcode.Value,
                    new Polygon(barcode.Polygon),
                    barcode.Confidence,
                    new DocumentSpan(barcode.Span.Offset, barcode.Span.Length));
                resultBarcodes.Add(documentBarcode);
            }
        }

        /// <summary>
        /// Maps the kind by name, ignoring case. For example, a service kind whose name matches a
        /// BarcodeKind member is kept, and any unmatched name becomes Unknown instead of throwing.
        /// </summary>
        private BarcodeKind ConvertBarcodeKind(DocumentBarcodeKind kind)
        {
            if (!Enum.TryParse<BarcodeKind>(kind.ToString(), true, out var result))
            {
                return BarcodeKind.Unknown;
            }

            return result;
        }

        private void ConvertSpans(IEnumerable<Azure.AI.DocumentIntelligence.DocumentSpan>? spans, 
            IList<DocumentSpan> resultSpans)
        {
            if (spans is null)
            {
                return;
            }

            foreach (var span in spans)
            {
                resultSpans.Add(new DocumentSpan(
                    span.Offset,
                    span.Length));
            }
        }

        /// <summary>
        /// Keeps the polygon of each region and drops the page number of the region.
        /// </summary>
        private void ConvertBoundingRegions(IEnumerable<BoundingRegion>? boundingRegions,
            IList<Polygon> resultRegions)
        {
            if (boundingRegions is null)
            {
                return;
            }

            foreach (var region in boundingRegions)
            {
                resultRegions.Add(new Polygon(region.Polygon));
            }
        }

        /// <summary>
        /// A null source table yields an empty table. Null cells are skipped, and the remaining
        /// cells go through validateFunc, which decides whether their text survives.
        /// </summary>
        private DocumentTable ConvertTable(Azure.AI.DocumentIntelligence.DocumentTable? documentTable, Func<Azure.AI.DocumentIntelligence.DocumentTableCell, bool> validateFunc)
        {
            var table = new DocumentTable();
            ConvertBoundingRegions(documentTable?.BoundingRegions, table.BoundingRegions);

            if (documentTable?.Cells is not null)
            {
                foreach (var cell in documentTable.Cells)
                {
                    if (cell is not null)
                    {
                        table.Cells.Add(ConvertTableCell(cell, validateFunc));
                    }
                }

                // Keep one empty cell when every source cell is null
                if (documentTable.Cells.Count > 0 && table.Cells.Count == 0)
                {
                    // The placeholder sits at row 0, column 0 and spans one cell. It has null
                    // content because no validator is passed, the Content kind and no regions.
                    table.Cells.Add(ConvertTableCell(null, validateFunc: null));
                }
            }

            return table;
        }

        /// <summary>
        /// Builds a cell that also works when the source is null, by defaulting the indices to 0
        /// and the spans to 1.
        /// </summary>
        private DocumentTableCell ConvertTableCell(Azure.AI.DocumentIntelligence.DocumentTableCell? cell, Func<Azure.AI.DocumentIntelligence.DocumentTableCell, bool>? validateFunc)
        {
            int rowIndex = cell?.RowIndex ?? 0;
            int columnIndex = cell?.ColumnIndex ?? 0;
            int rowSpan = cell?.RowSpan ?? 1;
            int columnSpan = cell?.ColumnSpan ?? 1;
            // Text is kept only when the validator returns true; a null validator gives null
            // content. For example, "Total" is not checkbox-like and is kept, while "☑" is kept
            // only if a selection mark with confidence of at least 0.85 lies inside the cell's
            // spans.
            string? cellContent = validateFunc?.Invoke(cell) == true ? cell?.Content : null;
            // A null kind parses from an empty string, which fails, so the cell falls back to
            // CellKind.Content, as does any unmatched name.
            CellKind kind = Enum.TryParse<CellKind>(cell?.Kind?.ToString() ?? string.Empty, true, out var parsedKind) ? parsedKind : CellKind.Content;
            IEnumerable<Polygon>? boundingRegions = cell?.BoundingRegions?.Select(r => new Polygon(r.Polygon)) ?? Enumerable.Empty<Polygon>();

            var resultCell = new DocumentTableCell(rowIndex, columnIndex, rowSpan, columnSpan, cellContent, kind, boundingRegions);
            ConvertSpans(cell?.Spans, resultCell.Spans);

            return resultCell;
        }
    }
}
