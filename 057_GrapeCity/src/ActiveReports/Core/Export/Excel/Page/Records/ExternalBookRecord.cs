/*
 * Reads and writes SupBook records for the workbook's external link table. Read parses one book
 * from the stream and appends it to the table held in the context's ExternalData, so books land in
 * file order; Write takes the book at the IndexedWorkbookContext's Index, which BiffWorkbookWriter
 * sets per book, and serializes it along with the worksheet count.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class ExternalBookRecord : BiffRecord2
    {
        public ExternalBookRecord()
            : base(RecordId.SupBook)
        {
        }

        public override void Read(RecordManager manager, RecordContext context)
        {
            ExternalBookTable fileSharingBlock = (ExternalBookTable)((WorkbookContext)context).ExternalData;
            ExternalBookTable.ExternalBook value = ExternalBookTable.ExternalBook.FromStream(manager.BinaryReader);
            fileSharingBlock.SupBooks.Add(value);
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            var context2 = (IndexedWorkbookContext)context;
            ExternalBookTable.ExternalBook value = (ExternalBookTable.ExternalBook)((ExternalBookTable)context2.ExternalData).SupBooks[context2.Index];
            var num = context2.Workbook.Worksheets.Count;
            value.ToStream(manager.BinaryWriter, num);
        }
    }
}
