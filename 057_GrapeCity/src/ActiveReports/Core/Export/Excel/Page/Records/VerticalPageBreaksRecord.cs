/*
 * Writes and reads the worksheet's vertical page breaks as one record of column, first-row and
 * last-row triples, held as ColumnSpan entries in VPageBreaks. Write skips the record entirely
 * when there are no breaks; Read appends each triple to the existing list.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using System.Collections;
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class VerticalPageBreaksRecord : BiffRecord2
    {
        public VerticalPageBreaksRecord()
            : base(RecordId.VerticalPageBreaks)
        {
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            WorksheetContext context2 = (WorksheetContext)context;
            var binaryWriter = manager.BinaryWriter;
            ArrayList verticalPageBreaks = context2.Worksheet.VPageBreaks;
            if (verticalPageBreaks.Count > 0)
            {
                binaryWriter.Write((short)0x001A);
                // Length is 2 for the count plus 6 per break: two breaks give 14.
                binaryWriter.Write((short)(2 + verticalPageBreaks.Count * 6));
                binaryWriter.Write((short)verticalPageBreaks.Count);
                foreach (ColumnSpan element in verticalPageBreaks)
                {
                    binaryWriter.Write((short)element.Column);
                    binaryWriter.Write((short)element.FirstRow);
                    binaryWriter.Write((short)element.LastRow);
                }
            }
        }
        public override void Read(RecordManager manager, RecordContext context)
        {
            var context2 = (WorksheetContext)context;
            var binaryReader = manager.BinaryReader;
            // The stored length is read and dropped; the count alone decides how many triples are
            // read.
            binaryReader.ReadInt16();
            int num = binaryReader.ReadInt16();
            int num2 = 0;
            while (num2 < num)
            {
                int pos = binaryReader.ReadInt16();
                int firstRow = binaryReader.ReadInt16();
                int lastRow = binaryReader.ReadInt16();
                context2.Worksheet.VPageBreaks.Add(new ColumnSpan(pos, firstRow, lastRow));
                num2++;
            }
        }
    }
}
