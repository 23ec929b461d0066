/*
 * Platform 1 cmap subtable header plus its raw glyph-ID bytes, filled in by CMapTable.
 */
namespace CalroRenamics.JaldaFen.Ttf
{
	internal class AppleByteEncodeInfo
	{
		#region Member Variables
        public ushort Format;
        public byte[] GlyphIDs;
        public ushort Language;
        public ushort Length;
		#endregion			
	}
}
