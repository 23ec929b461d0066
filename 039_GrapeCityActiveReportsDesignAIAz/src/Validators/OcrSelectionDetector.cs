using System;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.Validators
{
    /// <summary>
    /// Provides methods to detect selection state from OCR text content.
    /// </summary>
    public static class OcrSelectionDetector
    {
        /// <summary>
        /// Compiled regex pattern for detecting selected state indicators.
        /// Includes: :selected:, :crossed:, ☑, ☒, ✓, ✔, 🗹 (U+1F5F9), [x], [v], [+], [*], a single x or v
        /// </summary>
        private static readonly Regex SelectedRegex = new Regex(
            @"(?::selected:|:crossed:|[☑☒✓✔]|🗹|\[[xXvV\+\*]\]|^[xXvV]$)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Compiled regex pattern for detecting unselected state indicators.
        /// Includes: :unselected:, [ ], ☐
        /// </summary>
        private static readonly Regex UnselectedRegex = new Regex(
            @"(?::unselected:|[☐]|\[\s*\]|\[[_\s-]\]|^[oO0]$)",
            RegexOptions.Compiled);

        /// <summary>
        /// Determines if the text content indicates a selected checkbox.
        /// </summary>
        /// <param name="cellText">Text content to be checked.</param>
        /// <returns>True if selected markers are present, false otherwise.</returns>
        public static bool IsTextIndicatingSelected(string? cellText)
        {
            if (string.IsNullOrWhiteSpace(cellText))
            {
                return false;
            }

            // Trimming lets the anchored single-letter forms such as "x" or "o" match when OCR
            // adds surrounding spaces.
            return SelectedRegex.IsMatch(cellText.Trim());
        }

        /// <summary>
        /// Determines if the text content indicates an unselected checkbox.
        /// </summary>
        /// <param name="cellText">Text content to be checked.</param>
        /// <returns>True if unselected markers are present, false otherwise.</returns>
        public static bool IsTextIndicatingUnselected(string? cellText)
        {
            if (string.IsNullOrWhiteSpace(cellText))
            {
                return false;
            }

            // Unlike the selected pattern, this one is case-sensitive, but "o" and "O" are both
            // listed explicitly.
            return UnselectedRegex.IsMatch(cellText.Trim());
        }
    }
}
