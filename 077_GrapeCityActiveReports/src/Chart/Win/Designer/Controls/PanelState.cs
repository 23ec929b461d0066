namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    /// <summary>
    /// Представляет состояние панели
    /// </summary>
    internal enum PanelState
    {
        /// <summary>
        /// Развернута
        /// </summary>
        Expanded,
        /// <summary>
        /// Свернута
        /// </summary>
        Collapsed
    }
}
