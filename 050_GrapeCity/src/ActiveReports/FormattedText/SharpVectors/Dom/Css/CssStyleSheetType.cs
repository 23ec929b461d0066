namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Determines the style sheet type.
    /// </summary>
    internal enum CssStyleSheetType
    {
        /// <summary>
        /// User agent style sheet.
        /// </summary>
        UserAgent = 0,

        /// <summary>
        /// Author style sheet.
        /// </summary>
        Author,

        /// <summary>
        /// User style sheet.
        /// </summary>
        User,

        /// <summary>
        /// Inline style sheet.
        /// </summary>
        Inline,

        /// <summary>
        /// Style sheet in HTML/SVG presentational hints.
        /// </summary>
        NonCssPresentationalHints,

        /// <summary>
        /// Collector style sheet.
        /// </summary>
        Collector,

        /// <summary>
        /// Unknown style sheet type.
        /// </summary>
        Unknown,
    }
}
