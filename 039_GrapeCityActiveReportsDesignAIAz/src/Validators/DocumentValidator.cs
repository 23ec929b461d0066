using System;
using System.Linq;
using Azure.AI.DocumentIntelligence;


namespace GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.Validators
{
    /// <summary>
    /// Validate Document Element.
    /// </summary>
    public static class DocumentValidator
    {
        /// <summary>
        /// Confidence threshold for validation (85%)
        /// </summary>
        private const float ConfidenceThreshold = 0.85f;

        /// <summary>
        /// Validates whether a table cell is checked/selected.
        /// </summary>
        /// <param name="cell">The table cell to validate.</param>
        /// <param name="value">The analysis result containing document data.</param>
        /// <returns>True if the cell is checked/selected, false otherwise.</returns>
        public static bool ValidateTableCell(DocumentTableCell cell, AnalyzeResult value)
        {
            // Parameters validation
            if (value is null)
            {
                // Without an analysis result there are no selection marks to consult, so the
                // cell's text is dropped rather than kept unconfirmed.
                return false;
            }

            var cellText = cell.Content;

            // Pre-filter: If cell text is not a checkbox, skip SelectionMark validation
            var isCheckboxLike = OcrSelectionDetector.IsTextIndicatingSelected(cellText) ||
                                   OcrSelectionDetector.IsTextIndicatingUnselected(cellText);

            // Ordinary text cells pass unchanged; only text that reads like a checkbox needs a
            // selection mark to back it.
            if (!isCheckboxLike)
            {
                // Not a checkbox, return early
                return true;
            }

            // Cell looks like a checkbox, validate with SelectionMarks
            var firstBoundRegion = cell.BoundingRegions?.FirstOrDefault();
            // A cell with no bounding region is looked up on page 1, so marks on other pages are
            // never seen for it.
            var pageNumber = firstBoundRegion?.PageNumber ?? 1;
            var page = value.Pages?.FirstOrDefault(p => p.PageNumber == pageNumber);
            var pageMarks = page?.SelectionMarks;

            // A checkbox-like cell with no confirming mark returns false, and the caller then
            // drops its text.
            if (ValidateCellSelection(cell, pageMarks))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates if the selection mark exists and is selected in the table cell.
        /// </summary>
        /// <param name="cell">The table cell to validate.</param>
        /// <param name="pageMarks">All page markings</param>
        /// <returns>True if the cell has a selected checkbox, false otherwise.</returns>
        private static bool ValidateCellSelection(DocumentTableCell cell, System.Collections.Generic.IReadOnlyList<DocumentSelectionMark>? pageMarks)
        {
            // No marks on the page means nothing can confirm the checkbox, so it counts as not
            // selected.
            if (pageMarks is null || !pageMarks.Any())
            {
                return false;
            }

            // Check if any selection mark overlaps with the cell's spans
            foreach (var span in cell.Spans)
            {
                var spanStart = span.Offset;
                // Spans are half-open: offset 10 with length 3 covers offsets 10, 11 and 12 but
                // not 13.
                var spanEnd = span.Offset + span.Length;

                foreach (var mark in pageMarks)
                {
                    // Check confidence threshold
                    if (mark.Confidence >= ConfidenceThreshold)
                    {
                        // Only the mark's start offset is compared, so a mark that starts before
                        // the cell's span never matches even if it overlaps it.
                        var markOffset = mark.Span.Offset;

                        // Check if selection mark falls within the cell's span range
                        if (markOffset >= spanStart && markOffset < spanEnd)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

    }
}
