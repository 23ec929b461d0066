namespace GrapeCity.SharpCells
{
    /// <summary>
    /// Represents the text type of the data label
    /// </summary>
    internal enum DataLabelsType
    {
        /// <summary>
        /// What text a data label shows.
        /// </summary>
        BubbleSizes = 0,
        LabelAndPercent = 1, // for pie chart only
        Percent = 2, // for pie chart only
        Label = 3,
        None = 4,
        Value = 5,
    }
}
