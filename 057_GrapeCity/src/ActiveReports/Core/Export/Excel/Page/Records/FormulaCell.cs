/*
 * Holds a formula cell as unparsed tokens and writes it back as a FORMULA record whose length is
 * patched once the body is written. Write embeds WriteFormula, which emits the token length and
 * bytes.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System;
    using System.IO;

    internal class FormulaCell : BiffCellRecordBase, IFormulaCell, ICloneable
    {
        private ushort implicitMask;
        private CellFormula _f; // formula
        public readonly int BiffVersion;
        private ExternalReferenceManager externalData;

        public FormulaCell(ushort row, ushort column, short xf, ushort grbit, byte[] formulaBytes, int biffVersion, ExternalReferenceManager externalData)
        {
            // Tokens are kept unparsed together with the BIFF version and the external-reference
            // data needed to read them.
            this._f = FormulaFactory.GetUnparsed(new FormulaData(biffVersion, formulaBytes.Length, formulaBytes), externalData);
            this.Row = row;
            this.Column = column;
            this.Xf = xf;
            this.implicitMask = grbit;
            this.BiffVersion = biffVersion;
            this.externalData = externalData;
        }

        public override void Write(BiffContext context)
        {
            BinaryWriter bw = context.Output;
            bw.Write((short)6);

            // The marker remembers where the length field starts; the zero written next is
            // replaced by the real body length at the end.
            RecordLengthMarker record = new RecordLengthMarker(bw.BaseStream.Position);
            bw.Write((short)0); // k

            bw.Write(this.Row); // rw

            bw.Write(this.Column); // col

            bw.Write(this.Xf); // ixfe

            // No cached result is written, and bits 0 and 1 are set in the flags on top of the
            // ones read.
            bw.Write(0d); // num

            bw.Write((ushort)(this.implicitMask | 3)); // grbit

            bw.Write(0); // not used
            this.WriteFormula(context);

            record.WriteInt16(bw);
        }

        public override object Clone()
        {
            // The token bytes are copied so the clone gets its own formula, while the
            // external-reference manager is shared.
            return new FormulaCell(
                this.Row,
                this.Column,
                this.Xf,
                this.implicitMask,
                (byte[])this._f.Data.Data.Clone(),
                this.BiffVersion,
                this.externalData);
        }

        public CellFormula Formula
        {
            get
            {
                return this._f;
            }
        }

        public void WriteFormula(BiffContext context)
        {
            BinaryWriter bw = context.Output;

            // The token length field is patched in the same way after the bytes are written.
            RecordLengthMarker record = new RecordLengthMarker(bw.BaseStream.Position);
            bw.Write((short)0);

            bw.Write(this._f.Data.Data);

            record.WriteInt16(bw);
        }
    }
}
