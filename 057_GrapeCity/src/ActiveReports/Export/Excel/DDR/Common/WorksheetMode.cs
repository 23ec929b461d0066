namespace GrapeCity.ActiveReports.Export.Excel.DDR.Common
{
    /// <summary>
    /// Sets whether the exported data goes to one worksheet or is split over several.
    /// </summary>
    internal enum WorksheetMode
    {
        /// <summary>
        /// Single sheet data exchange.
        /// </summary>
        Single,
        /// <summary>
        /// Multiple sheets data exchange.
        /// </summary>
        Multiple
    }
}
