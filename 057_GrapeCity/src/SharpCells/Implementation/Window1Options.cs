namespace GrapeCity.SharpCells.Implementation
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Option bits of the BIFF8 WINDOW1 record; the record reads and writes the value as its
    /// 16-bit option word. Written from its callers (scroll bars and the sheet tab bar).
    /// </summary>
    [Flags]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum Window1Options : short
    {
        DspHScroll = 0x08,
        DspVScroll = 0x10,
        BotAdorment = 0x20
    }
}
