namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// One entry of the palette reduction in Workbook: a colour's hue, lightness (var) and
    /// saturation, and the bias that grows each time the entry absorbs a neighbour.
    /// </summary>
    internal struct ColorCluster
    {
        internal byte hue;

        internal byte var;

        internal byte sat;

        internal int bias;
    }
}
