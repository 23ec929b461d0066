/*
 * Reads a run of RK-encoded numbers in one row, setting each cell's value and format index.
 * Writing this record is refused with NotSupportedException.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for MultipleRkCellsRecord.
	/// </summary>
	internal class MultipleRkCellsRecord : BiffRecord2
	{
		public MultipleRkCellsRecord()
			: base(RecordId.MulRkRecord)
		{
		}

        #region Write & Read

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorksheetContext cif = (WorksheetContext)context;
            BinaryReader br = manager.BinaryReader;

            ushort length = br.ReadUInt16();
            ushort row    = br.ReadUInt16();
            ushort col    = br.ReadUInt16();

            // Each entry is a 2-byte format index plus a 4-byte RK value, with 6 fixed bytes
            // around them. A length of 18 yields (18 - 6) / 6 = 2 cells.
            for (int i = 0; i < (length - 6) / 6; i++)
            {
                ushort xfIndex = br.ReadUInt16();
                // The 32-bit RK value is expanded to a double before it is stored as the cell
                // value.
                double val = BiffStringHelper.RkToDouble(br.ReadInt32());

                WorksheetCell cell = cif.Worksheet.GetOrCreateCell(row, col + i);
                cell.Value = val;
                cell.Format.Reset((int)xfIndex);
            }

            // last column
            br.ReadUInt16();
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidUsage"), "MulRk record", "Number record"));
        }

        #endregion
	}
}
