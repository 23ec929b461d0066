/*
 * Represents a numeric cell and writes it as a Number record with a fixed 14-byte body.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class NumberCell : BiffCellRecordBase
    {
        private double number; // The number in Excel Number Format

        /// <summary>
        /// Takes the position and format from an existing cell record and pairs them with a new
        /// value.
        /// </summary>
        public NumberCell(agy.CellRecord record, double number)
        {
            this.Row = record.Row;
            this.Column = record.Column; // First Column Number
            this.Xf = record.Xf; // Extended Format Index
            this.edm = (ushort) RecordId.Number; // Record ID
            this.number = number;
        }

        public NumberCell(ushort row, ushort column, short xf, double number)
        {
            this.Row = row;
            this.Column = column; // First Column Number
            this.Xf = xf; // Extended Format Index
            this.number = number;
            this.edm = (ushort) RecordId.Number; // Record ID
        }

        public override void Write(BiffContext context)
        {
            BinaryWriter bw = context.Output;
            bw.Write(this.edm);
            // Fourteen bytes: row, column and XF at two bytes each, plus the eight-byte double.
            bw.Write((short)14);
            bw.Write(this.Row);
            bw.Write(this.Column);
            bw.Write(this.Xf);
            bw.Write(this.number);
        }

        public override object Clone()
        {
            // Clone goes through the second constructor, which sets edm to the Number id again.
            return new NumberCell(this.Row, this.Column, this.Xf, this.number);
        }
    }
}
