/*
 * Packs a terminal index, a subtype and 16-bit flags into the four bytes of Value, so writing any
 * one field changes Value.
 */
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct TokenValue
    {
        [FieldOffset(0)]
        public int Value;
        [FieldOffset(0)]
        public byte TerminalIndex;
        [FieldOffset(1)]
        public byte TokenSubType;
        [FieldOffset(2)]
        public short TerminalFlags;
    }
}
