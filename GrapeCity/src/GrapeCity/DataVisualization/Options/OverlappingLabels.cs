namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// What is done with labels that overlap each other.
    /// </summary>
    public enum OverlappingLabels
    {
        Auto,
        Show,
        Hide,
        HideAll,
        Smart
    }
}
