using System.Drawing;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Header of a metafile blip: unique id, uncompressed size, bounds, size in EMUs, saved
    /// (compressed) size, compression and filter.
    /// </summary>
    internal sealed class BlipEmfRecord
    {
        public byte[] m_rgbUid;
        public int m_cb;
        public Rectangle m_rcBounds;
        public Point m_ptSize;
        public int m_cbSave;
        public MSOBLIPCOMPRESSION m_fCompression;
        public byte m_fFilter;
    }
}
