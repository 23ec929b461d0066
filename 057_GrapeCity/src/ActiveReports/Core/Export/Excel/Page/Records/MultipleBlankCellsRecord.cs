/*
 * Reads and writes a run of blank cells in one row, storing only each cell's format index.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for MultipleBlankCellsRecord.
	/// </summary>
	internal class MultipleBlankCellsRecord : BiffRecord2
	{
		public MultipleBlankCellsRecord()
			: base(RecordId.MulBlankRecord)
		{
		}

        #region Write & Read

        public override void Read(RecordManager manager, RecordContext context)
        {
            WorksheetContext cif = (WorksheetContext)context;
            BinaryReader br = manager.BinaryReader;

            // The body is row, first column, one index per cell and last column: 6 fixed bytes. A
            // length of 12 gives (12 - 6) / 2 = 3 cells.
            ushort count = (ushort)((br.ReadUInt16() - 6) / 2);
            ushort row   = br.ReadUInt16();
            ushort col   = br.ReadUInt16();

            ushort xfIndex = 0;
            
            for (int i = 0; i < count; i++)
            {
                xfIndex= br.ReadUInt16();

                // Cells are created at consecutive columns from the first one; the trailing last
                // column is read and ignored.
                cif.Worksheet.GetOrCreateCell(row, col + i).Format.Reset((int)xfIndex);
            }

            // last column
            br.ReadUInt16();
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            BinaryWriter bw = manager.BinaryWriter;
            System.Collections.Generic.IList<WorksheetCell> c = ((MultiCellContext)context).Cells;

            bw.Write(this.Id);
            // Row and start column come from the first cell and end column from the last. The
            // cells between add only their format index, so Read puts them back correctly only
            // when they lie in that row at consecutive columns.
            bw.Write((short)(c.Count * 2 + 6));
            bw.Write((ushort)c[0].Row);
            bw.Write((ushort)c[0].Column);
            for (int i = 0; i < c.Count; i++)
            {
                bw.Write((ushort)c[i].Format.Index);
            }
            bw.Write((ushort)c[c.Count-1].Column);
        }

        #endregion
	}
}
