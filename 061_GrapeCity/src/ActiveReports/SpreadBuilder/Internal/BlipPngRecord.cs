namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Header of a PNG blip: its unique id and tag byte.
    /// </summary>
    internal sealed class BlipPngRecord
    {
        public byte[] m_rgbUid;
        public byte m_bTag;
    }
}
