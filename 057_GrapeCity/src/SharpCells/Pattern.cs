namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Fill pattern of a cell. Written from its callers: the XF record reader casts the 6-bit BIFF8
    /// fill code to it (0 = none, 1 = solid, 2-18 the hatches, same order as SpreadBuilder's
    /// PatternType), and the style code tests 0 for "no pattern set". Automatic (the Excel constant)
    /// is what the style tables set when a fill colour is reset with no pattern; Undefined is the
    /// -4142 "not the same over the range" marker. Neither is a BIFF code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum Pattern
    {
        Undefined = -4142,
        Automatic = -4105,
        None = 0,
        Solid = 1
    }
}
