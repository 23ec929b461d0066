namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where the text of a data label is put relative to its point.
    /// </summary>
    public enum TextPosition
    {
        Auto,
        Inside,
        Outside,
        Center,
        Smart
    }
}
