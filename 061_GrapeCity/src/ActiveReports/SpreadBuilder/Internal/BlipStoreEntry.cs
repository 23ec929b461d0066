using GrapeCity.SpreadBuilder.Imaging;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Blip store entry of the drawing group: blip types, unique id, size, reference count and
    /// usage of one stored picture.
    /// </summary>
    internal sealed class BlipStoreEntry
    {
        public MSOBLIPTYPE btWin32;
        public MSOBLIPTYPE btMacOS;
        public byte[] rgbUid;
        public ushort tag;
        public uint size;
        public uint cRef;
        public uint foDelay;
        public MSOBLIPUSAGE usage;
        public byte cbName;
        public byte unused2;
        public byte unused3;
    }
}
