namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Where the tick labels of a chart axis go. Written from its callers (the axis model defaults
    /// to NextToAxis); the number is the Excel constant.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum TickLabelPosition
    {
        NextToAxis = 4
    }
}
