/*
 * One cmap encoding record, plus the subtable object CMapTable decoded from it.
 */
namespace CalroRenamics.JaldaFen.Ttf
{
	internal class EncodingHeader
	{
		#region Member Variables
		public object EncodeInfo;

        public ushort encodingID;
        public ushort platformID;
        public uint tableOffset;
		#endregion
	}
}
