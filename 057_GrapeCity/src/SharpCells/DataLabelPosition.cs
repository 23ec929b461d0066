namespace GrapeCity.SharpCells
{
    internal enum DataLabelPosition
    {
        /// <summary>
        /// Each comment names the chart types that accept the position.
        /// </summary>
        Above = 0, // area chart, line chart, doughnut chart, scatter chart, surface chart
        BestFit = 1, // pie chart
        Custom = 2, // pie chart, line chart, doughnut chart, I don't know, not documented
        InsideEnd = 3, // pie chart, line chart, doughnut chart, scatter chart, surface chart
        Mixed = 4, // not documented, just refer to the different position for the different labels
        Right = 5, // pie chart
        Below = 6, // area chart, line chart, doughnut chart, scatter chart, surface chart
        Center = 7, // pie chart
        InsideBase = 8, // area chart, line chart, doughnut chart, scatter chart, surface chart
        Left = 9, // pie chart
        OutsideEnd = 10, // pie chart
    }
}
