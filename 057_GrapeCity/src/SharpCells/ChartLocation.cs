namespace GrapeCity.SharpCells
{
    /// <summary>
    /// Represents the location of embedded chart
    /// </summary>
    internal enum ChartLocation
    {
        /// <summary>
        /// Where the chart is placed: on its own sheet, embedded as an object, or chosen
        /// automatically.
        /// </summary>
        LocationAsNewSheet = 0,
        LocationAsObject = 1,
        LocationAutomatic = 2,
    }
}
