/*
 * Writes and reads a worksheet's HPageBreaks record, with one 6-byte entry (row, first column,
 * last column) per RowRange3 in Worksheet.HPageBreaks.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class HorizontalPageBreaksRecord : BiffRecord2
	{
        public HorizontalPageBreaksRecord() : base(RecordId.HPageBreaks)
		{
		}
		
		public override void Write(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			System.Collections.ArrayList pageBreaks = worksheetContext.Worksheet.HPageBreaks;
			// With no page breaks, no record is written at all.
			if (pageBreaks.Count > 0)
			{
				writer.Write((short) 27);
				// The length is 2 count bytes plus 6 per break, so 3 breaks give 20.
				writer.Write((short) (2 + pageBreaks.Count * 6));
				writer.Write((short) pageBreaks.Count);
				foreach (RowRange3 pb in pageBreaks)
				{
					writer.Write((short) pb.Row);
					writer.Write((short) pb.FirstColumn);
					writer.Write((short) pb.LastColumn);
				}
			}
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			System.IO.BinaryReader reader = manager.BinaryReader;
			// The size is skipped; the count field alone decides how many entries are read.
			reader.ReadInt16();
			int count = reader.ReadInt16();
			for (int i = 0; i < count; i++)
			{
				int row = reader.ReadInt16();
				int firstCol = reader.ReadInt16();
				int lastCol = reader.ReadInt16();
				worksheetContext.Worksheet.HPageBreaks.Add(new RowRange3(row, firstCol, lastCol));
			}
		}
	}
}
