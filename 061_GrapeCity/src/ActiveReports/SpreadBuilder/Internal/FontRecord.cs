using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Fields of a BIFF8 FONT record in their written form.
    /// </summary>
    internal sealed class FontRecord
    {
        public ushort dyHeight;
        public ushort grbit;
        public ushort icv;
        public ushort bls;
        public BiffFont_ScriptStyles sss;
        public BiffFont_UnderlineStyles uls;
        public byte bFamily;
        public byte bCharSet;
        public byte reserved;
        public byte cch;
        public string rgch_FontName;
    }
}
