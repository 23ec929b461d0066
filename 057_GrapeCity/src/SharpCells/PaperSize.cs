namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Paper size of a sheet's page setup. Written from its callers: the SETUP record reads and
    /// writes the value as the BIFF8 paper code (the Windows paper numbers), so any code read from a
    /// file is kept; only the size the callers name is listed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PaperSize
    {
        A4 = 9
    }
}
