namespace GrapeCity.ActiveReports.PageReportModel
{
    #region Class MapPolygonRules
    /// <summary>
    /// Specify settings for the map polygon based on the polygon color field value.
    /// </summary>
    public sealed class MapPolygonRules
    {
        /// <summary>
        /// Gets or sets the <see cref="MapColorRule"/>.
        /// </summary>
        public MapColorRule MapColorRule { get; set; }
    }
    #endregion
}
