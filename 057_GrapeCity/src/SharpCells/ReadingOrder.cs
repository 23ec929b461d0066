namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    /// <summary>
    /// Text direction of a cell. Written from its callers: the XF record reader keeps
    /// <c>MergeInfo &amp; 0xC0</c> and the writer ORs the value back into that byte, so the values are
    /// the BIFF8 bits 6-7 in place; Undefined is the -4142 "not the same over the range" marker.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ReadingOrder
    {
        Undefined = -4142,
        Context = 0x00,
        LeftToRight = 0x40,
        RightToLeft = 0x80
    }
}
