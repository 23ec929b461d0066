using System.Collections.Generic;

namespace GrapeCity.CompoundDocument.GcExcel
{
    /// <summary>
    /// Header of a compound file as the reader fills it and the writer writes it: signature,
    /// class id, versions, byte order, sector shifts, sector counts and first sector locations,
    /// and the DIFAT sectors found when reading.
    /// </summary>
    internal sealed class FileHeader
    {
        public byte[] HeaderSignature;
        public byte[] HeaderClsId;
        public short MinorVersion;
        public short MajorVersion;
        public short ByteOrder;
        public short SectorShift;
        public short MiniSectorShift;
        public byte[] Reserved;
        public int NumberOfDirectorySectors;
        public int NumberOfFatSectors;
        public int FirstDirectorySectorLocation;
        public int TransactionSignatureNumber;
        public int MiniStreamCutoffSize;
        public int FirstMiniFatSectorLocation;
        public int NumberOfMiniFatSectors;
        public int FirstDiFatSectorLocation;
        public int NumberOfDiFatSectors;
        public List<int> DiFatSectors = new List<int>();
    }
}
