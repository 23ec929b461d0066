namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// BIFF8 WINDOW2 record of a sheet: options, top row and left column shown, header colour and
    /// zooms of the page break preview, normal and page layout views.
    /// </summary>
    internal struct WindowRecord
    {
        public Window2Flags options;
        public ushort rwTop;
        public ushort colLeft;
        public uint rgbHdr;
        public ushort wScaleSLV;
        public ushort wScaleNormal;
        public ushort wScalePLV;
        public uint reserved;
    }
}
