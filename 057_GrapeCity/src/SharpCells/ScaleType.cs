namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Scale of a chart value axis. Written from its callers (the axis model keeps it); the numbers
    /// are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ScaleType
    {
        Linear = -4132,
        Logarithmic = -4133
    }
}
