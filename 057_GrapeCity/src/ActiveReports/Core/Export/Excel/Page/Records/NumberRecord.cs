/*
 * Reads and writes one numeric cell as row, column, format index and an eight-byte double.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for NumberRecord.
	/// </summary>
	internal class NumberRecord : BiffRecord2
	{
		public NumberRecord()
			: base(RecordId.NumberRecord)
		{
		}

        #region Read & Write

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorksheetContext cif = (WorksheetContext)context;
            BinaryReader br = manager.BinaryReader;

            // Skips the length; the body is 2 + 2 + 2 + 8 = 14 bytes, the value Write emits.
            br.ReadInt16();
            ushort row   = br.ReadUInt16();
            ushort col   = br.ReadUInt16();
            ushort xfIdx = br.ReadUInt16();

            double val = br.ReadDouble();

            WorksheetCell cell = cif.Worksheet.GetOrCreateCell(row, col);
            cell.Value = val;
            cell.Format.Reset((int)xfIdx);
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            // For any other context type nothing is written, not even the record id.
            if (context is CellRecordContext)
            {
                CellRecordContext cf = (CellRecordContext)context;
                BinaryWriter bw = manager.BinaryWriter;

                bw.Write(this.Id);
                bw.Write((short)14);
                bw.Write((ushort)cf.Cell.Row);
                bw.Write((ushort)cf.Cell.Column);
                bw.Write((ushort)cf.Cell.Format.Index);
                // The value is unboxed straight to double, so a cell holding another boxed type
                // throws InvalidCastException.
                bw.Write((double)cf.Cell.Value);
            }
        }

        #endregion
	}
}
