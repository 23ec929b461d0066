namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Tick marks of a chart axis. Written from its callers (the axis model, major ticks default
    /// to Outside); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum TickMark
    {
        None = -4142,
        Inside = 2,
        Outside = 3,
        Cross = 4
    }
}
