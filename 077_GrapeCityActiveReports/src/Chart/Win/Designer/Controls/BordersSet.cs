namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    /// <summary>
    /// Enumerates possible borders sets.
    /// </summary>
    internal enum BordersSet
    {
        /// <summary>
        /// No borders.
        /// </summary>
        None,
        /// <summary>
        /// Only top border.
        /// </summary>
        Top,
        /// <summary>
        /// All borders.
        /// </summary>
        All,
    }

}
