namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// How error values are printed. Written from its callers: the SETUP record reads and writes the
    /// value as the 2-bit BIFF8 field at bit 10 (0 displayed, 1 blank, 2 dashes, 3 #N/A).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PrintError
    {
        Displayed = 0,
        Blank = 1,
        Dash = 2,
        NotAvailable = 3
    }
}
