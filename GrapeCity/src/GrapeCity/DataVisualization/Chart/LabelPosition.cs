namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// NotSet is pinned at 0 so a default-initialised value means no position was chosen.
    /// </summary>
    public enum LabelPosition
    {
        NotSet = 0,
        Center = 1,
        /// <summary>
        /// Bar End为Inside
        /// </summary>
        Inside = 2,
        /// <summary>
        /// Bar End为Outside
        /// </summary>
        Outside = 3,
    }
}
