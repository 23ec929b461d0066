namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Direction in which cells move when a range is inserted or deleted. Written from its callers
    /// (range insert/delete and reference updating); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ShiftDirection
    {
        Down = -4121,
        Left = -4159,
        Right = -4161,
        Up = -4162
    }
}
