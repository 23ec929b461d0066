namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Compression of a metafile blip.
    /// </summary>
    internal enum MSOBLIPCOMPRESSION : byte
    {
        msocompressionDeflate = 0,
        msocompressionNone = 0xFE
    }
}
