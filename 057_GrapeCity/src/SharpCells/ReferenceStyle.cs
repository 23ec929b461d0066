namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// How cell addresses are written and parsed (A1 or R1C1). Written from its callers; the
    /// numbers are the Excel constants.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ReferenceStyle
    {
        A1 = 1,
        R1C1 = -4150
    }
}
