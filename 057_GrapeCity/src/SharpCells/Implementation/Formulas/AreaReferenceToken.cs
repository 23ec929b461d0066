using System.IO;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// What the range reference tokens share (ptgArea, ptgAreaErr, ptgAreaN, ptgArea3d,
    /// ptgAreaErr3d): first and last row and column (0-based; offsets for ptgAreaN) with the
    /// relative flags of each corner.
    /// </summary>
    internal abstract class AreaReferenceToken : FormulaToken
    {
        protected AreaReferenceToken(FormulaTokenId id)
            : base(id)
        {
        }

        public int FirstRow { get; set; }

        public int LastRow { get; set; }

        public int FirstColumn { get; set; }

        public int LastColumn { get; set; }

        public bool FirstRowRelative { get; set; }

        public bool FirstColumnRelative { get; set; }

        public bool LastRowRelative { get; set; }

        public bool LastColumnRelative { get; set; }

        internal void ReadArea(BinaryReader reader)
        {
            FirstRow = reader.ReadUInt16();
            LastRow = reader.ReadUInt16();
            int column;
            bool rowRelative, columnRelative;
            CellReferenceToken.SplitColumnWord(reader.ReadUInt16(), out column, out rowRelative, out columnRelative);
            FirstColumn = column;
            FirstRowRelative = rowRelative;
            FirstColumnRelative = columnRelative;
            CellReferenceToken.SplitColumnWord(reader.ReadUInt16(), out column, out rowRelative, out columnRelative);
            LastColumn = column;
            LastRowRelative = rowRelative;
            LastColumnRelative = columnRelative;
        }

        internal void WriteArea(BinaryWriter writer)
        {
            writer.Write((ushort)FirstRow);
            writer.Write((ushort)LastRow);
            writer.Write(CellReferenceToken.ColumnWord(FirstColumn, FirstRowRelative, FirstColumnRelative));
            writer.Write(CellReferenceToken.ColumnWord(LastColumn, LastRowRelative, LastColumnRelative));
        }

        /// <summary>Moves both corners as CellRange4.Cell.Update moves cells for an insert or delete.</summary>
        protected void UpdateArea(CellRange4 cellReference, ShiftDirection shift, bool grow)
        {
            CellRange4.Cell first = new CellRange4.Cell(FirstColumn, FirstColumnRelative, FirstRow, FirstRowRelative);
            CellRange4.Cell last = new CellRange4.Cell(LastColumn, LastColumnRelative, LastRow, LastRowRelative);
            first.Update(cellReference, shift, grow);
            last.Update(cellReference, shift, grow);
            FirstRow = first.Row.Index;
            FirstColumn = first.Col.Index;
            LastRow = last.Row.Index;
            LastColumn = last.Col.Index;
        }
    }
}
