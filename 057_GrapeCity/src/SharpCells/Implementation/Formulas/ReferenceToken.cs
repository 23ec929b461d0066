using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// BIFF8 ptgRef / ptgRefErr / ptgRefN: one cell of the formula's own sheet. Read and written by
    /// ReferenceTokenSerializer; moved by the formula when cells of its sheet are inserted or
    /// deleted.
    /// </summary>
    internal class ReferenceToken : CellReferenceToken, ICellReferenceUpdater
    {
        private const int RefN = 0x2C;

        public ReferenceToken(FormulaTokenId id)
            : base(id)
        {
        }

        private bool IsShared
        {
            get { return FormulaTokenSerializer.BaseIdOf(Id) == RefN; }
        }

        /// <summary>Shared-formula offsets are left alone; ConvertToAbsolute turns them into cells first.</summary>
        public void Update(CellRange4 cellReference, ShiftDirection shift, bool grow)
        {
            if (!IsShared)
                UpdateCell(cellReference, shift, grow);
        }

        /// <summary>
        /// Turns a shared-formula reference (ptgRefN, relative parts stored as offsets from the
        /// cell that uses the formula) into a plain ptgRef for that cell.
        /// </summary>
        public void ConvertToAbsolute(CellRange4.Cell baseCell)
        {
            if (!IsShared)
                return;
            if (RowRelative)
                Row = AbsoluteRow(Row, baseCell.Row.Index);
            if (ColumnRelative)
                Column = AbsoluteColumn(Column, baseCell.Col.Index);
            Id = WithoutSharedBit(Id);
        }
    }
}
