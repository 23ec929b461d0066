namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Whether a sheet's tab shows. Written from its callers (the BOUNDSHEET writer maps the
    /// values to the BIFF bytes itself); the numbers are the Excel constants, Undefined is the -4142
    /// "not the same over the sheets" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SheetVisibility
    {
        Undefined = -4142,
        SheetVisible = -1,
        SheetHidden = 0,
        SheetVeryHidden = 2
    }
}
