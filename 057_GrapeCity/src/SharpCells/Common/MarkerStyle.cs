namespace GrapeCity.SharpCells.Common
{
    using System.ComponentModel;

    /// <summary>
    /// Marker of a chart series or point. Written from its callers (series and points start from
    /// Automatic; the chart reader sets None); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MarkerStyle
    {
        Automatic = -4105,
        None = -4142
    }
}
