namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Layout mode
    /// </summary>
    public enum LayoutMode
    {
        /// <summary>
        /// Galley writes one continuous layout; Paginated keeps the report's page breaks.
        /// </summary>
        Galley,
        Paginated
    }
}
