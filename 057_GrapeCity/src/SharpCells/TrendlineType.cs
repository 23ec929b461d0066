namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Kind of a chart trendline. Written from its callers (chart trendline model, which starts
    /// from Linear); the number is the Excel constant.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum TrendlineType
    {
        Linear = -4132
    }
}
