/*
 * Reads and writes LabelSST cells, which store an index into the shared string table rather than
 * the text itself.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class LabelSstRecord : BiffRecord2
	{
        public LabelSstRecord() : base(RecordId.LabelSST)
		{
		}
		
		public override void Read(RecordManager manager, RecordContext context)
		{
			System.IO.BinaryReader reader = manager.BinaryReader;
			WorksheetContext worksheetContext = (WorksheetContext) context;
			reader.ReadInt16(); //size
			ushort row = reader.ReadUInt16();
			ushort col = reader.ReadUInt16();
			ushort format = reader.ReadUInt16();
			int sstInd = reader.ReadInt32();

			WorksheetCell cell = worksheetContext.Worksheet.GetOrCreateCell(row, col);

			// The cell's value comes from the shared string table at the stored index, and its
			// format is reset from the XF number read above.
			cell.Value = ((WorkbookContext) context).Sst[sstInd];
			cell.Format.Reset(format);
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			CellRecordContext labelContext = (CellRecordContext) context;
			
			WorksheetCell cell = labelContext.Cell;
			
			writer.Write(Id);
			// The length is fixed at 10: row, column and XF index (2 bytes each) plus the 4-byte
			// string index.
			writer.Write((short) 10);
			writer.Write((ushort) cell.Row);
			writer.Write((ushort) cell.Column);
			ushort xf = (ushort) cell.Format.Index;
			writer.Write(xf);
			// The cell text must already be in Sst; otherwise IndexOf returns -1, and -1 is what
			// gets written.
			int labelInd = labelContext.Sst.IndexOf((string)cell.Value);

			writer.Write(labelInd);
		}
	}
}
