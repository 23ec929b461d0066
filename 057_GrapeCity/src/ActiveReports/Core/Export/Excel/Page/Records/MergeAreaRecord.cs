/*
 * Reads a merged-cells record and adds each range to the current Worksheet2, keyed by the range's
 * top-left cell.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class MergeAreaRecord : BiffRecordProcessor
    {
        public MergeAreaRecord()
            : base(RecordId.MergeAreas)
        {
        }

        public override void Process(BiffContext context)
        {
            BinaryReader biffReader = context.Input;

            biffReader.ReadInt16(); // Ignore Length
            ushort count = biffReader.ReadUInt16(); // Range Count

            ushort firstRow, firstColumn, lastRow, lastColumn;
            for (int i = 0; i < count; i++)
            {
                // Each range is 8 bytes, in the order first row, last row, first column, last
                // column.
                firstRow = biffReader.ReadUInt16();
                lastRow = biffReader.ReadUInt16();
                firstColumn = biffReader.ReadUInt16();
                lastColumn = biffReader.ReadUInt16();

                ((Worksheet2) context.CurrentSheet).MergedAreas.Add(new CellAddress(firstRow, firstColumn), new CellRange(firstRow, lastRow, firstColumn, lastColumn));
            }
        }
    }
}
