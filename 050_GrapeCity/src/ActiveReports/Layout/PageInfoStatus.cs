namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Represents the status of retrieving page information.
    /// </summary>
    public enum PageInfoStatus
    {
        /// <summary>
        /// Retrieving page information failed.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Layout being processed. Page info expressions must be rerun when layout is finished.
        /// </summary>
        Pending = 1,
        /// <summary>
        /// Retrieving page information was successful.
        /// </summary>
        Valid = 2
    }
}
