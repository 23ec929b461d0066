/*
 * Patches a length field after its body has been written. It holds the field's position, later
 * writes the number of bytes that follow the field, and then returns the stream to where writing
 * had reached.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class RecordLengthMarker
    {
        protected long start;

        public RecordLengthMarker(long position)
        {
            this.start = position;
        }

        public virtual void WriteInt16(BinaryWriter bw)
        {
            long pos = bw.BaseStream.Position;
            // For example, a field at 100 with the writer at 112 gives 112 - 100 - 2 = 10.
            long len = pos - this.start - 2;

            bw.BaseStream.Position = this.start;
            bw.Write((ushort) (len));
            bw.BaseStream.Position = pos;
        }

        public virtual void WriteInt32(BinaryWriter bw)
        {
            long pos = bw.BaseStream.Position;
            long len = pos - this.start - 4;

            bw.BaseStream.Position = this.start;
            bw.Write((uint) (len));
            bw.BaseStream.Position = pos;
        }
    }
}
