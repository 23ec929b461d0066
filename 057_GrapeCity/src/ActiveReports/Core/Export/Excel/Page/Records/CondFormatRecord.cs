/*
 * Parses a conditional-format header and its rules and stores them on the current Worksheet2,
 * keyed by the top-left cell of the first range. Each rule's two formulas are made absolute
 * relative to that cell.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class CondFormatRecord : BiffRecordProcessor
    {
        public CondFormatRecord()
            : base(RecordId.CondFmt)
        {
        }

        public override void Process(BiffContext context)
        {
            BinaryReader biffReader = context.Input;

            biffReader.ReadUInt16(); // Length

            ushort rules = biffReader.ReadUInt16(); // Number of CF
            biffReader.ReadInt16(); // Not used
            CellRange range = new CellRange(biffReader); // location
            CellAddress parentCellRef = new CellAddress(range.FirstRow, range.FirstColumn);

            // Cell Range Address List
            ushort rangesCount = biffReader.ReadUInt16(); // Number of cell ranges
            // Further ranges are skipped at 8 bytes each; only the range read above is kept.
            for (int i = 0; i < rangesCount; i++)
            {
                biffReader.ReadBytes(8);
            }

            BiffRecordCollection condFormats = new BiffRecordCollection();
            // Each rule is read as two discarded bytes, a two-byte length, and then that many rule
            // bytes.
            for (int i = 0; i < rules; i++)
            {
                // Conditional Format Rule
                biffReader.ReadInt16();
                short rulelen = biffReader.ReadInt16();
                ConditionalFormatRule format = new ConditionalFormatRule(biffReader.ReadBytes(rulelen), context.BiffVersion, context.ExternalData);
                // Anchoring both formulas at the top-left cell makes their relative references
                // resolve from the range's first row and column.
                format.FirstFormula.ConvertToAbsolute(new CellRange4.Cell(parentCellRef.Column, parentCellRef.Row));
                format.SecondFormula.ConvertToAbsolute(new CellRange4.Cell(parentCellRef.Column, parentCellRef.Row));
                condFormats.Add(format);
            }

            ((Worksheet2) context.CurrentSheet).ConditionalFormats.Add(parentCellRef, new agf(range, rules, condFormats));
        }
    }
}
