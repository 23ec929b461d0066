namespace GrapeCity.SharpCells
{
    internal enum ChartSplitType
    {
        /// <summary>
        /// How points are moved to the second plot in pie-of-pie and bar-of-pie charts.
        /// </summary>
        SplitByCustomSplit = 0, // pie chart, diagram..
        SplitByPercentValue = 1, // pie chart, diagram..
        SplitByPosition = 2, // pie chart...
        SplitByValue = 3, // pie chart...
    }
}
