/*
 * Splits the text lines of the first OCR page into lines that belong to table cells and lines
 * outside them, all during construction. A cell's lines are the page lines whose polygons lie
 * inside the cell's first bounding region. For a cell with none, a line is built from the cell's
 * content instead, and page lines whose first span intersects the cell's first span are removed
 * from the external set. External lines are page lines in no cell and inside no priority polygon.
 * Each cell's lines are merged into one `DocumentLine`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Extensions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Maps
{
    internal sealed class TextItemsMap
    {
        private readonly ReportImageOcrResult _ocrResult;
        /// <summary>
        /// These empty defaults remain when the OCR result has no page.
        /// </summary>
        private IEnumerable<DocumentLine> _externalItems = Enumerable.Empty<DocumentLine>();
        private IDictionary<DocumentTableCell, DocumentLine> _tableItems = new Dictionary<DocumentTableCell, DocumentLine>();


        public TextItemsMap(ReportImageOcrResult reportImageOcrResult)
        {
            _ocrResult = reportImageOcrResult ?? throw new ArgumentNullException(nameof(reportImageOcrResult));

            InitializeMap();
        }

        public IEnumerable<DocumentLine> ExternalItems => _externalItems;

        public IDictionary<DocumentTableCell, DocumentLine> TableItems => _tableItems;

        private void InitializeMap()
        {
            var page = _ocrResult.Pages?.FirstOrDefault();

            if (page == null)
            {
                return;
            }

            var tableElementsMap = GetTableItemsMap(page, out var tableItemLines);

            // `GetExternalElements` is an iterator and `Except` is deferred, so each enumeration
            // of `ExternalItems` repeats the priority-polygon search.
            _externalItems = GetExternalElements(tableElementsMap, page)
                .Except(tableItemLines);

            _tableItems = GetTableItems(tableElementsMap);
        }

        private IEnumerable<DocumentLine> GetExternalElements(IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> tableElements, DocumentPage page)
        {
            var allTableElements = page.Lines?.Except(tableElements.Values.SelectMany(x => x)) ?? Enumerable.Empty<DocumentLine>();
            var hashMap = PriorityPolygonsTools.GetPriorityPolygons(_ocrResult);

            foreach (var externalTextItem in allTableElements)
            {
                // A line contained by any priority polygon is treated as claimed elsewhere and
                // skipped; only unclaimed lines are yielded.
                var element = hashMap.FirstOrDefault(x => x.Contains(externalTextItem.Polygon));
                if (element == null)
                {
                    yield return externalTextItem;
                }
            }
        }

        private IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> GetTableItemsMap(DocumentPage page, out List<DocumentLine> linesToRemove)
        {
            linesToRemove = new List<DocumentLine>();

            // Only cells of tables that have cells, and only cells with at least one bounding
            // region, are considered; when `Tables` is null there are no cells.
            var cells = _ocrResult.Tables?
                .Where(t => t.Cells != null && t.Cells.Any())
                .SelectMany(t => t.Cells
                        .Where(tc => tc.BoundingRegions != null && tc.BoundingRegions.Any()))
                ?? Enumerable.Empty<DocumentTableCell>();

            var tableItems = new Dictionary<DocumentTableCell, IEnumerable<DocumentLine>>();

            foreach (var cell in cells)
            {
                // Only the first bounding region is used for containment.
                var cellPolygon = cell.BoundingRegions.First();
                var cellTextItems = page.Lines?.Where(l => cellPolygon.Contains(l.Polygon)).ToList() ?? new List<DocumentLine>();

                if (!cellTextItems.Any())
                {
                    if (cell.Spans == null || !cell.Spans.Any())
                    {
                        continue;
                    }

                    // Compares only the first span of each line with the first span of the cell.
                    // This query is deferred and is evaluated again by `AddRange`, `Any` and
                    // `Max`.
                    var intersectedTextItems = page.Lines?.Where(l => l.Spans != null && l.Spans.Any() && l.Spans.First().IsIntersected(cell.Spans.First())) ?? Enumerable.Empty<DocumentLine>();
                    linesToRemove.AddRange(intersectedTextItems);

                    // The built line carries the cell text at zero position and zero width. Its
                    // height is the tallest intersecting line, or the cell's own height when no
                    // line intersects.
                    var intersectedDocumentLine = new DocumentLine(cell.Content, new Polygon(
                        0,
                        0,
                        0,
                        intersectedTextItems?.Any() is true
                            ? intersectedTextItems.Max(l => l.Polygon.Height)
                            : cellPolygon.Height));

                    cellTextItems.Add(intersectedDocumentLine);
                }

                // `Dictionary.Add` throws if the same cell key appears twice.
                tableItems.Add(cell, cellTextItems);
            }

            return tableItems;
        }

        private IDictionary<DocumentTableCell, DocumentLine> GetTableItems(IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> map)
        {
            var result = new Dictionary<DocumentTableCell, DocumentLine>();

            foreach (var item in map)
            {
                var mergedContent = MergeCellContent(item.Value);

                result.Add(item.Key, mergedContent);
            }

            return result;
        }

        /// <summary>
        /// Joins the contents with single spaces, sums the widths and keeps the largest height. For
        /// example, "Total" 40x12 and "Due" 30x14 give "Total Due" at 70x14. An empty or null input
        /// gives empty content with a polygon built from null points.
        /// </summary>
        private DocumentLine MergeCellContent(IEnumerable<DocumentLine> cellContentLines)
        {
            if (cellContentLines == null || !cellContentLines.Any())
            {
                return new DocumentLine(string.Empty, new Polygon((IEnumerable<float>)null));
            }

            var content = string.Empty;
            var maxHeight = 0f;
            var totalWidth = 0f;

            foreach (var item in cellContentLines)
            {
                // Each item adds a leading space; the trim below removes the first one.
                content = $"{content} {item.Content}";

                if (item.Polygon.Height > maxHeight)
                {
                    maxHeight = item.Polygon.Height;
                }

                totalWidth += item.Polygon.Width;
            }

            var bounds = new Polygon(0, 0, totalWidth, maxHeight);

            return new DocumentLine(content.Trim(), bounds);
        }
    }
}
