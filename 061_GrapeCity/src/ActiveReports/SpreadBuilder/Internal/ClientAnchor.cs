namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Cell anchor of a drawing shape: top-left and bottom-right cells with offsets.
    /// </summary>
    internal sealed class ClientAnchor
    {
        public int colL;
        public short dxL;
        public int rwT;
        public short dyT;
        public int colR;
        public short dxR;
        public int rwB;
        public short dyB;
    }
}
