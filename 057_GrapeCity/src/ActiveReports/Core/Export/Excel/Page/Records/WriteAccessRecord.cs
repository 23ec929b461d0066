/*
 * Stores the workbook's WriteAccess text in a WriteAccess record. Write always declares a 112-byte
 * body and passes the text, with null treated as empty, to the padding helper with 109 as its
 * width; Read reads the string, then skips to the end given by the length field so any padding is
 * consumed.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class WriteAccessRecord : BiffRecord2
    {
        public WriteAccessRecord()
            : base(RecordId.WriteAccess)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader binaryReader = manager.BinaryReader;
            WorkbookContext context2 = (WorkbookContext)context;
            short num = binaryReader.ReadInt16();
            // End of the body, so the skip below works whatever the string's length was.
            long num2 = binaryReader.BaseStream.Position + num;
            context2.Workbook.WriteAccess = BiffStringHelper.ReadN2UnicodeString(binaryReader);
            binaryReader.ReadBytes((int)(num2 - binaryReader.BaseStream.Position));
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            string text = ((WorkbookContext)context).Workbook.WriteAccess ?? string.Empty;
            BinaryWriter binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            binaryWriter.Write((short)112);
            BiffStringHelper.WriteUnicodeStringPadded(binaryWriter, text, 109, true);
        }
    }
}
