namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How a symbol item is matched: by default, by index or by data.
    /// </summary>
    public enum SymbolItemType
    {
        Default,
        Index,
        Data
    }
}
