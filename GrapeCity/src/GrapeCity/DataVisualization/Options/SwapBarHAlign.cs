namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Horizontal alignment of the labels of a swapped bar.
    /// </summary>
    public enum SwapBarHAlign
    {
        Auto,
        Left,
        Center,
        Right,
        Stack
    }
}
