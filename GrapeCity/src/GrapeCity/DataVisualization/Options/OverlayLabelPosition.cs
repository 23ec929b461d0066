namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Position of the label of a reference line or band.
    /// </summary>
    public enum OverlayLabelPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
