/*
 * Writes an empty WriteProtect record, the id and a zero length, only when the workbook's CodePage
 * is non-zero; with CodePage 0 nothing is written.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class WriteProtectRecord : BiffRecord2
    {
        public WriteProtectRecord()
            : base(RecordId.WriteProtect)
        {
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            if (((WorkbookContext)context).Workbook.CodePage == 0)
            {
                return;
            }
            var binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            binaryWriter.Write((short)0x0000);
        }
    }
}
