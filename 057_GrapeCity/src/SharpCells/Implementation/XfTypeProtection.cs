namespace GrapeCity.SharpCells.Implementation
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The low bits of the BIFF8 XF type/protection word. Written from its callers: XfTable's
    /// Locked, Hidden and IsStyle clear them with the masks 0xFE, 0xFD and 0xFB, and the XF writer
    /// ORs <c>(byte)Protection</c> into the word.
    /// </summary>
    [Flags]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum XfTypeProtection : byte
    {
        Locked = 0x01,
        Hidden = 0x02,
        Style = 0x04
    }
}
