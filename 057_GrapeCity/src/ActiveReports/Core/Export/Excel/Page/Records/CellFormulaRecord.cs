/*
 * Writes one cell's formula record and reads one back. Write reserves two length fields, emits the
 * cell and formula header, then has the manager's FormulaSerializer emit the formula. It then
 * seeks back to fill both lengths and returns to the end. Read always keeps the formula as raw
 * bytes.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for CellFormulaRecord.
	/// </summary>
	internal class CellFormulaRecord : BiffRecord2
	{
		public CellFormulaRecord()
			: base(GrapeCity.SharpCells.Implementation.Biff.RecordId.FormulaRecord)
		{
		}

		#region Write & Read

		public override void Write(RecordManager manager, RecordContext context)
		{
            CellRecordContext cf = (CellRecordContext)context;
            BinaryWriter bw = manager.BinaryWriter;

            WorksheetCell c = cf.Cell;

            bw.Write(this.Id);
            // Position of the record length placeholder written next; it is patched once the
            // formula bytes are known.
            long pos = bw.BaseStream.Position;
            bw.Write((ushort)0);// size of record
			// CELL PART
			bw.Write((ushort) c.Row);// row
			bw.Write((ushort) c.Column);// column
			bw.Write((ushort) c.Format.Index);// xf index

            // FORMULA PART
            // result of formula
            bw.Write((int)0);
            // Eight zero bytes fill the cached result, followed by the fixed flags value 3 and
            // four reserved zero bytes.
            bw.Write((int)0);

            // grbit
            bw.Write((short)3);

            // not used by Excel but for compatibility
            bw.Write((int)0);

            // formula length
            long stringLen = bw.BaseStream.Position;
            // Placeholder for the formula length, patched below; stringLen remembers where it
            // sits.
            bw.Write((short)0);

            // Emits tokens when the formula is parsed, or the stored bytes verbatim when it is
            // not.
            manager.Formulas.Write(manager, c.ParsedFormula);

            long endPos = bw.BaseStream.Position;

            bw.BaseStream.Seek(pos, SeekOrigin.Begin);
            // Subtracting 2 excludes the length field itself, so a body of 30 bytes after that
            // field gets 30.
            bw.Write((short)(endPos - pos - 2));

            bw.BaseStream.Seek(stringLen, SeekOrigin.Begin);
            // A raw formula may carry trailing record bytes beyond its tokens, so its length comes
            // from the stored FormulaLength rather than from the bytes written.
            if (c.ParsedFormula.IsParsed)
                bw.Write((short)(endPos - stringLen - 2));
            else
                bw.Write((short)c.ParsedFormula.Data.FormulaLength);

            // Returning to the end lets the next record follow this one instead of overwriting it.
            bw.BaseStream.Seek(endPos, SeekOrigin.Begin);
		}

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorksheetContext cif = (WorksheetContext)context;
            BinaryReader br = manager.BinaryReader;

            // Read starts at the length field, matching what Write emits after the id.
            short length = br.ReadInt16();
            long pos = br.BaseStream.Position;

            ushort row = br.ReadUInt16();
            ushort col = br.ReadUInt16();
            ushort xfIndex = br.ReadUInt16();
            // Skips the cached result, flags and reserved bytes; the reads mirror the sizes Write
            // uses.
            br.ReadInt32();
            br.ReadInt32();
            br.ReadUInt16();
            br.ReadInt32();

            ushort formulaSize = br.ReadUInt16();

            WorksheetCell cell = cif.Worksheet.GetOrCreateCell(row, col);
            cell.Format.Reset((int)xfIndex);

            long afterPos = br.BaseStream.Position;
            // Bytes left in the record after the fixed 22-byte part: a length of 30 leaves 8. This
            // covers the tokens plus any trailing data.
            int ostLen = (int)(length - (afterPos - pos));

			// Passing false makes FormulaSerializer.Read skip token parsing and keep all ostLen
			// bytes as raw data, with formulaSize recorded as the formula length.
			Formula2 f = manager.Formulas.Read(manager, cif.Workbook, formulaSize, ostLen, false);
			
            cell.Value = f;
        }

		#endregion
	}
}
