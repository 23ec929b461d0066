using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// What the one-cell reference tokens share (ptgRef, ptgRefErr, ptgRefN, ptgRef3d,
    /// ptgRefErr3d): Row and Column (0-based; offsets for ptgRefN) and the relative flags, kept in
    /// bits 14 and 15 of the stored column word.
    /// </summary>
    internal abstract class CellReferenceToken : FormulaToken
    {
        private const int ColumnMask = 0x3FFF;
        private const int ColumnRelativeBit = 0x4000;
        private const int RowRelativeBit = 0x8000;

        protected CellReferenceToken(FormulaTokenId id)
            : base(id)
        {
        }

        public int Row { get; set; }

        public int Column { get; set; }

        public bool RowRelative { get; set; }

        public bool ColumnRelative { get; set; }

        internal void ReadCell(BinaryReader reader)
        {
            Row = reader.ReadUInt16();
            int column;
            bool rowRelative, columnRelative;
            SplitColumnWord(reader.ReadUInt16(), out column, out rowRelative, out columnRelative);
            Column = column;
            RowRelative = rowRelative;
            ColumnRelative = columnRelative;
        }

        internal void WriteCell(BinaryWriter writer)
        {
            writer.Write((ushort)Row);
            writer.Write(ColumnWord(Column, RowRelative, ColumnRelative));
        }

        /// <summary>Moves the cell as CellRange4.Cell.Update moves cells for an insert or delete.</summary>
        protected void UpdateCell(CellRange4 cellReference, ShiftDirection shift, bool grow)
        {
            CellRange4.Cell cell = new CellRange4.Cell(Column, ColumnRelative, Row, RowRelative);
            cell.Update(cellReference, shift, grow);
            Row = cell.Row.Index;
            Column = cell.Col.Index;
        }

        internal static ushort ColumnWord(int column, bool rowRelative, bool columnRelative)
        {
            int word = column & ColumnMask;
            if (columnRelative)
                word |= ColumnRelativeBit;
            if (rowRelative)
                word |= RowRelativeBit;
            return (ushort)word;
        }

        internal static void SplitColumnWord(ushort word, out int column, out bool rowRelative, out bool columnRelative)
        {
            column = word & ColumnMask;
            columnRelative = (word & ColumnRelativeBit) != 0;
            rowRelative = (word & RowRelativeBit) != 0;
        }

        /// <summary>
        /// A relative row of a shared-formula token (ptgRefN / ptgAreaN) is a signed 16-bit offset
        /// from the base cell; the result is the absolute row.
        /// </summary>
        internal static int AbsoluteRow(int offset, int baseRow)
        {
            return (baseRow + (short)offset) & 0xFFFF;
        }

        /// <summary>
        /// A relative column of a shared-formula token is a signed 8-bit offset in the low byte of
        /// the column; the result is the absolute column.
        /// </summary>
        internal static int AbsoluteColumn(int offset, int baseColumn)
        {
            return (baseColumn + (sbyte)(offset & 0xFF)) & 0xFF;
        }

        /// <summary>ptgRefN / ptgAreaN (any class) become ptgRef / ptgArea: the ids differ by 8.</summary>
        internal static FormulaTokenId WithoutSharedBit(FormulaTokenId id)
        {
            return (FormulaTokenId)((byte)id - 0x08);
        }
    }
}
