namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Where cell comments are printed. Written from its callers (the SETUP record maps the values
    /// to its flag bits itself); the numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PrintLocation
    {
        NoComments = -4142,
        SheetEnd = 1,
        InPlace = 16
    }
}
