using System.Drawing;
using GrapeCity.SpreadBuilder.Imaging;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A picture of a sheet as the writers need it: the EMF or PNG data and its blip type, its OBJ
    /// record parts, border and fill, size, cropping, hyperlink and the drawing properties built
    /// for it. GetCRC identifies equal pictures so that each is stored once.
    /// </summary>
    internal sealed class ObjectImage
    {
        public readonly byte[] pmf;
        public readonly MSOBLIPTYPE ImageType;
        public Rectangle bounds;
        public AnchorRecord head = new AnchorRecord();
        public LineTailRecord tail = new LineTailRecord();
        public AnchorType AnchorType;
        public ushort linecolorindex;
        public ushort backcolorindex;
        public string m_hyperlink = "";
        public PaletteColor biff8linecolor;
        public PaletteColor biff8backcolor;
        public byte biff8lineweight;
        public int biff8linestyle;
        public int displayWidth;
        public int displayHeight;
        public float cropFromTop;
        public float cropFromBottom;
        public float cropFromLeft;
        public float cropFromRight;
        public int lineWidth;
        public int top;
        public int left;
        public byte[] MsofbtOPT;
        private byte[] crc;

        public ObjectImage(byte[] data, MSOBLIPTYPE type)
        {
            pmf = data;
            ImageType = type;
            SizeF size = ImageDimensions.GetSizeInPoints(data);
            bounds = new Rectangle(0, 0, (int)size.Width, (int)size.Height);
        }

        /// <summary>
        /// Size of the drawing properties with their 8-byte header, as the writer stores it.
        /// </summary>
        public int MsofbtOPTSize;

        /// <summary>
        /// 16-byte digest of the picture data; it is also the blip's unique id in the drawing
        /// group.
        /// </summary>
        public byte[] GetCRC()
        {
            if (crc == null)
                crc = EncryptionHelper.ComputeMd5Hash(pmf);
            return crc;
        }
    }
}
