/*
 * Maps OCR text items to the styles that overlap them, so a span's color, background, bold and
 * italic can be looked up. The constructor gathers the first span of each line on the first page
 * and of each table cell, then tests each against every span of every style. When several styles
 * intersect one item, they are folded into one entry. The map is built once at construction, and
 * GetValue only reads it.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal {

    internal sealed class OcrStyleMapper
    {

        private readonly ReportImageOcrResult _ocrResult;
        /// <summary>
        /// Holds the merged style for each item span. Items that no style intersects have no entry.
        /// </summary>
        private Dictionary<DocumentSpan, DocumentStyle> _styleMap = new();

        public OcrStyleMapper(ReportImageOcrResult reportImageOcrResult)
        {
            _ocrResult = reportImageOcrResult ?? throw new ArgumentNullException(nameof(reportImageOcrResult));
            BuildStyleMap();
        }

        private IEnumerable<DocumentSpan> GetItemSpans()
        {
            // Only the first page is read, and only the first span of each line. The result is
            // null when there are no pages.
            var spansFromLines = _ocrResult.Pages?.FirstOrDefault()?.Lines
                .Where(l => l.Spans?.Any() == true)
                .Select(x => x.Spans!.First());

            // This is null rather than empty when there are no tables, so the checks below can
            // tell the sources apart.
            var spansFromTables = _ocrResult.Tables?.Any() == true
            ? _ocrResult.Tables
                .Where(t => t.Cells?.Any() == true)
                .SelectMany(t => t.Cells!
                    .Where(tc => tc.Spans?.Any() == true)
                    .Select(tc => tc.Spans!.First()))
            : null;

            if (spansFromLines == null && spansFromTables == null) return Enumerable.Empty<DocumentSpan>();
            if (spansFromLines == null && spansFromTables != null) return spansFromTables;
            if (spansFromLines != null && spansFromTables == null) return spansFromLines;
            return spansFromLines!.Concat(spansFromTables!);
        }

        private void BuildStyleMap()
        {
            var itemSpans = GetItemSpans();
            foreach (var itemSpan in itemSpans)
            {
                foreach (var style in _ocrResult.Styles)
                {
                    foreach (var styleSpan in style.Spans) // A word in the document can be marked with multiple styles.
                    {
                        var isIntersected = itemSpan.IsIntersected(styleSpan);
                        if (isIntersected)
                        {
                            if (!_styleMap.ContainsKey(itemSpan))
                            {
                                _styleMap.Add(itemSpan, style);
                            }
                            else
                            {
                                // Styles are folded in order. With three matches, confidences 0.8
                                // and 0.6 give 0.7, then 0.7 and 1.0 give 0.85.
                                _styleMap[itemSpan] = MergeStyles(_styleMap[itemSpan], style);
                            }
                        }
                    }
                }
            }
        }

        private DocumentStyle MergeStyles(DocumentStyle firstStyle, DocumentStyle secondStyle)
        {
            if (firstStyle == null) return secondStyle;
            if (secondStyle == null) return firstStyle;

            // The first non-null color wins, while bold and italic are set if either style sets
            // them.
            var color = firstStyle.Color ?? secondStyle.Color;
            var backgroundColor = firstStyle.BackgroundColor ?? secondStyle.BackgroundColor;
            var bold = firstStyle.Bold || secondStyle.Bold;
            var italic = firstStyle.Italic || secondStyle.Italic;
            var confidence = (firstStyle.Confidence + secondStyle.Confidence) / 2f;

            return new DocumentStyle(color, backgroundColor, bold, italic, confidence);
        }

        /// <summary>
        /// Returns null for a span that matched no style.
        /// </summary>
        internal DocumentStyle? GetValue(DocumentSpan span)
        {
            if (_styleMap.TryGetValue(span, out var value))
            {
                return value;
            }
            return null;
        }

    }
}
