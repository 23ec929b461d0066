namespace GrapeCity.ActiveReports.Win.DDWord
{
    /// <summary>
    /// WhitespaceHandling
    /// </summary>
    internal enum WhitespaceHandling
    {
        /// <summary>
        /// All
        /// </summary>
        All,
        /// <summary>
        /// Significant
        /// </summary>
        Significant,
        /// <summary>
        /// None
        /// </summary>
        None,
    }
}
