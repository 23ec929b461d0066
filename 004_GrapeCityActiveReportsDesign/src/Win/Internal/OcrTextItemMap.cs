/*
 * Sorts the text lines of the OCR result's first page into table cell content and free-standing
 * lines. The constructor builds both collections at once. A line counts as belonging to a cell
 * when its polygon falls inside the cell's first bounding region. If no line does, the cell falls
 * back to span overlap and uses the cell's own text. The remaining lines become ExternalItems,
 * minus any inside priority polygons and any claimed through spans. Each cell's lines are merged
 * into one DocumentLine.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class OcrTextItemMap
    {
        private readonly ReportImageOcrResult _ocrResult;

        /// <summary>
        /// These defaults stay empty when the result has no pages.
        /// </summary>
        private IEnumerable<DocumentLine> _externalItems = Enumerable.Empty<DocumentLine>();
        private IDictionary<DocumentTableCell, DocumentLine> _tableItems = new Dictionary<DocumentTableCell, DocumentLine>();

        public OcrTextItemMap(ReportImageOcrResult reportImageOcrResult)
        {
            // A null result throws. Later pages are ignored.
            _ocrResult = reportImageOcrResult ?? throw new System.ArgumentNullException(nameof(reportImageOcrResult));
            InitializeMap();
        }

        public IEnumerable<DocumentLine> ExternalItems => _externalItems;

        public IDictionary<DocumentTableCell, DocumentLine> TableItems => _tableItems;

        private void InitializeMap()
        {
            var page = _ocrResult.Pages?.FirstOrDefault();
            if (page is null)
            {
                return;
            }

            var allTablesMap = GetTableItemsMap(page, out var linesToRemove);
            // Lines found through span overlap are removed here, because their polygons did not
            // fall inside the cell and so the earlier step did not exclude them. The Except is
            // lazy and runs again on each enumeration.
            _externalItems = GetExternalElements(allTablesMap, page).Except(linesToRemove);
            _tableItems = GetTableItems(allTablesMap);
        }

        private IEnumerable<DocumentLine> GetExternalElements(IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> tableElements, DocumentPage page)
        {
            // Lines that fall inside a priority polygon are skipped lazily, one at a time, as the
            // sequence is read.
            var externalTextItems = page.Lines?.Except(tableElements.Values.SelectMany(x => x)) ?? Enumerable.Empty<DocumentLine>();
            var priorityPolygons = PriorityPolygonSelector.GetPriorityPolygons(_ocrResult);
            foreach (var externalTextItem in externalTextItems)
            {
                if (priorityPolygons.FirstOrDefault(x => PolygonExtensions.Contains(x, externalTextItem.Polygon)) is not null)
                {
                    continue;
                }

                yield return externalTextItem;
            }
        }

        private IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> GetTableItemsMap(DocumentPage page, out List<DocumentLine> linesToRemove)
        {
            linesToRemove = new List<DocumentLine>();
            // Only tables that have cells, and cells that have at least one bounding region, are
            // considered.
            var allTablesValidCells = _ocrResult.Tables?.Where(t => t.Cells != null && t.Cells.Any()).SelectMany(t => t.Cells.Where(tc => tc.BoundingRegions != null && tc.BoundingRegions.Any())) ?? Enumerable.Empty<DocumentTableCell>();
            var allTablesMap = new Dictionary<DocumentTableCell, IEnumerable<DocumentLine>>();
            foreach (var cell in allTablesValidCells)
            {
                var cellPolygon = cell.BoundingRegions.First();
                var lines = page.Lines?.Where(l => PolygonExtensions.Contains(cellPolygon, l.Polygon)).ToList() ?? new List<DocumentLine>();
                // When no line lies inside the cell polygon, the fallback needs the cell to have
                // spans. A cell with neither lines nor spans is left out of the map entirely.
                if (!lines.Any())
                {
                    if (!cell.Spans.Any())
                    {
                        continue;
                    }
                    var linesByCell = page.Lines?.Where(l => SpanIntersectionExtensions.IsIntersected(l.Spans.First(), cell.Spans.First())) ?? Enumerable.Empty<DocumentLine>();
                    linesToRemove.AddRange(linesByCell);
                    // The synthetic line carries the cell's own text. Its height is the tallest
                    // overlapping line, or the cell polygon's height if none overlap.
                    var cellContent = new DocumentLine(cell.Content, new Polygon(0f, 0f, 0f, linesByCell?.Any() ==true ? linesByCell.Max(l => l.Polygon.Height) : cellPolygon.Height));
                    lines.Add(cellContent);
                }
                // Add throws if the same cell object appears twice.
                allTablesMap.Add(cell, lines);
            }

            return allTablesMap;
        }

        private IDictionary<DocumentTableCell, DocumentLine> GetTableItems(IDictionary<DocumentTableCell, IEnumerable<DocumentLine>> map)
        {
            var result = new Dictionary<DocumentTableCell, DocumentLine>();
            foreach (var item in map)
            {
                var cellLine = MergeCellContent(item.Value);
                result.Add(item.Key, cellLine);
            }

            return result;
        }

        /// <summary>
        /// Joins the lines with single spaces and trims the result. The width is the sum of the
        /// line widths and the height is the largest line height. For example, "A" (w 10, h 5) and
        /// "B" (w 20, h 8) become "A B" with width 30 and height 8. An empty input gives empty
        /// text.
        /// </summary>
        private DocumentLine MergeCellContent(IEnumerable<DocumentLine> cellContentLines)
        {
            if (cellContentLines is null || !cellContentLines.Any())
            {
                return new DocumentLine(string.Empty, new Polygon((IEnumerable<float>)null));
            }

            var cellContentResult = string.Empty;
            float cellHeight = 0;
            float cellWidth = 0;

            foreach (var cellContentLine in cellContentLines)
            {
                cellContentResult += " " + cellContentLine.Content;
                if (cellContentLine.Polygon.Height > cellHeight)
                {
                    cellHeight = cellContentLine.Polygon.Height;
                }
                cellWidth += cellContentLine.Polygon.Width;
            }

            var cellPolygon = new Polygon(0f, 0f, cellWidth, cellHeight);

            return new DocumentLine(cellContentResult.Trim(), cellPolygon);
        }
    }
}
