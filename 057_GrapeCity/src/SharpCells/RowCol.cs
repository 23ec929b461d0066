namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Whether chart series run along rows or columns of the source range. Written from its
    /// callers (chart series collection Add); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum RowCol
    {
        Rows = 1,
        Columns = 2
    }
}
