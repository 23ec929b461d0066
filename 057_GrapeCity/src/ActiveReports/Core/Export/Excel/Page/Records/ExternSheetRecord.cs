/*
 * Reads an ExternSheet record and appends each reference's first sheet index to the context's
 * table, so a reference's position in the record is its index in that table.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;

    internal class ExternSheetRecord : BiffRecordProcessor
    {
        public ExternSheetRecord()
            : base(GrapeCity.SharpCells.Implementation.Biff.RecordId.ExternSheet)
        {
        }

        public override void Process(BiffContext context)
        {
            BinaryReader biffReader = context.Input;

            short length = biffReader.ReadInt16(); // Ignore Length
            short count = biffReader.ReadInt16(); // Reference Count

            // Length tracks the unread bytes: two for the count, six per reference, and whatever
            // remains is skipped at the end. For example, length 14 with two references leaves 0.
            length -= 2;
            for (int i = 0; i < count; i++)
            {
                biffReader.ReadInt16(); // SupBook Index
                short firstSheetInternalIndex = biffReader.ReadInt16();
                biffReader.ReadInt16(); // Last Extern Sheet Index

                length -= 6;

                context.ExternSheetTable.Add((int) firstSheetInternalIndex);
            }

            biffReader.ReadBytes(length);
        }
    }
}
