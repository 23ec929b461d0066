namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Kind of a palette entry: a plain colour taken in index order, or a colour bound to a data
    /// value.
    /// </summary>
    public enum PaletteItemType
    {
        Index,
        Data
    }
}
