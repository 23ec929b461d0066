namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Unit or kind of the number held by a value option.
    /// </summary>
    public enum ValueOptionType
    {
        Pixel,
        Percentage,
        Number,
        Date,
        Enum,
        Available,
        Null
    }
}
