namespace GrapeCity.SharpCells.Implementation
{
    using System.ComponentModel;

    /// <summary>
    /// Kind of value a cell holds. Written from its callers (cell values report it; the sheet writer
    /// picks the BIFF record by it; Merged marks a cell covered by a merged area, LabelSst a string
    /// kept in the shared string table).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum CellType
    {
        Blank = 0,
        Number = 1,
        Label = 2,
        LabelSst = 3,
        Boolean = 4,
        Error = 5,
        Formula = 6,
        Merged = 7
    }
}
