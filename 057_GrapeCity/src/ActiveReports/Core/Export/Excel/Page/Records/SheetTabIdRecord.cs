/*
 * Writes the TabId record listing each sheet's Index as a 16-bit value in collection order; on
 * read the record is consumed and discarded.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class SheetTabIdRecord : BiffRecord2
    {
        public SheetTabIdRecord()
            : base(RecordId.TabId)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            EatRecord(manager);
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            WorkbookContext context2 = (WorkbookContext)context;
            BinaryWriter binaryWriter = manager.BinaryWriter;
            binaryWriter.Write(Id);
            // Body length is two bytes per sheet, e.g. three sheets give 6.
            binaryWriter.Write((short)(2 * context2.Workbook.Sheets.Count));
            int num = 0;
            while (num < context2.Workbook.Sheets.Count)
            {
                binaryWriter.Write((short)context2.Workbook.Sheets[num].Index);
                num++;
            }
        }
    }
}
