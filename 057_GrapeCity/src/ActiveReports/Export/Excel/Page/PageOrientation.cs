namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Orientation of the results in Excel
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Report orientation is respected.
        /// </summary>
        Default,

        /// <summary>
        /// Portrait orientation.
        /// </summary>
        Portrait,

        /// <summary>
        /// Landscape orientation.
        /// </summary>
        Landscape
    }
}
