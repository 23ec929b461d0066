/*
 * Represents a text cell that points into the shared string table. It is created either from a
 * LabelSst record that was read or from a modified cell with new text.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.IO;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class LabelSstCell : BiffCellRecordBase
    {
        public string s;
        public int index;

        // read
        public LabelSstCell(ushort row, ushort column, short xf, int index, string s)
        {
            this.Row = row;
            this.Column = column;
            this.Xf = xf;
            this.index = index;
            this.s = s;
        }

        // modification
        public LabelSstCell(agy.CellRecord field, string text)
        {
            this.s = text;
            this.Row = field.Row;
            this.Column = field.Column;
            this.Xf = field.Xf;
        }

        public override void Write(BiffContext context)
        {
            BinaryWriter bw = context.Output;

            bw.Write((short)RecordId.LabelSst);
            // Ten bytes: row, column and XF at two bytes each, plus a four-byte string index.
            bw.Write((short)10); // fixed length
            bw.Write((ushort)this.Row);
            bw.Write((ushort)this.Column);
            bw.Write(this.Xf);
            // The index is looked up from the text at write time rather than taken from the stored
            // index, so the text must be in Sst before writing.
            bw.Write(context.Sst.IndexOf(this.s));
        }

        public override object Clone()
        {
            return new LabelSstCell(this.Row, this.Column, this.Xf, this.index, this.s);
        }
    }
}
