namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A built-in cell style of the BIFF8 STYLE record: its style XF index (with the built-in bit
    /// 0x8000), the built-in style number and the outline level.
    /// </summary>
    internal sealed class BuiltInStyle
    {
        public ushort indexXF;
        public byte builtInStyleNo;
        public byte level;
    }
}
