namespace GrapeCity.ActiveReports.FormattedText.Layout.Boxes.Tables
{
    /// <summary>
    /// Defines the vertical alignments of table cell content.
    /// </summary>
    internal enum VerticalAlignment
    {
        /// <summary>
        /// Aligned at the baseline.
        /// </summary>
        Baseline = 0,

        /// <summary>
        /// Aligned at the top.
        /// </summary>
        Top = 1,

        /// <summary>
        /// Aligned at the bottom.
        /// </summary>
        Bottom = 2,

        /// <summary>
        /// Aligned at the middle.
        /// </summary>
        Middle = 3,
    }
}
