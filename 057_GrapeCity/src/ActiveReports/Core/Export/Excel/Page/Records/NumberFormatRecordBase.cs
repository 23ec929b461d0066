/*
 * Reads and writes a record that pairs a number format index with its format string. The string's
 * byte encoding is left to subclasses, whose WriteString must emit exactly the byte count
 * GetByteCount reports.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for NumberFormatRecordBase.
	/// </summary>
	internal abstract class NumberFormatRecordBase : BiffRecord2
	{
		public NumberFormatRecordBase()
			: base(GrapeCity.SharpCells.Implementation.Biff.RecordId.Format)
		{
		}

        #region Read & Write

        public override void Read(RecordManager manager, RecordContext context)
        {
            BinaryReader br = manager.BinaryReader;
            WorkbookContext workbook = (WorkbookContext)context;

            short u = br.ReadInt16(); // reserved
            short numberFormat = br.ReadInt16(); // index
            string format = ReadString(br); // format

            // Registers the format under the index read from the stream rather than under a newly
            // assigned one.
            workbook.Workbook.NumberFormatTable.CreateReserveNumberFormat(format, numberFormat);
        }

		public override void Write(RecordManager manager, RecordContext context)
		{
			BinaryWriter bw = manager.BinaryWriter;

			bw.Write(this.Id);
			// Write takes an IndexedWorkbookContext whose Index selects the table entry, while
			// Read takes a plain WorkbookContext.
			IndexedWorkbookContext nf = (IndexedWorkbookContext)context;
			string format = nf.Workbook.NumberFormatTable[nf.Index].Format;

			// Index bytes plus encoded string: with the ANSI subclass and AnsiCountBytes of 7, the
			// length is 2 + 7 + 1 = 10.
			bw.Write((short)(2 + GetByteCount(format))); // data length
			bw.Write((short)nf.Index); // index
			WriteString(bw, format);
		}

        protected abstract void WriteString(BinaryWriter p0, string p1);

        protected abstract string ReadString(BinaryReader p0);

        protected abstract int GetByteCount(string p0);

		#endregion
	}
}
