namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// How to show the Map View item.
    /// </summary>
    internal enum ViewType
    {
        /// <summary>
        /// Only position it, the same size.
        /// </summary>
        Custom,
        /// <summary>
        /// Fit it in the element and stretch.
        /// </summary>
        Element,
        /// <summary>
        /// Fit it in the element and keep it proportional
        /// </summary>
        DataBound
    }
}
