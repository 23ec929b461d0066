/*
 * Reads and writes MergeCells records. Read marks every cell of each range, except the top-left
 * one, as merged into that top-left cell. Write sends the sheet's MergedRanges out in records of
 * at most 1024 ranges each.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class MergedCellsRecord : BiffRecord2
	{
        public MergedCellsRecord() : base(RecordId.MergeCells)
		{
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			System.IO.BinaryReader reader = manager.BinaryReader;
			// The size is skipped; the count field alone decides how many ranges are read.
			reader.ReadUInt16();

			ushort count = reader.ReadUInt16();
			for (int index = 0; index < count; index++)
			{
				// The field order is first row, last row, first column, last column, the same
				// order Write uses.
				ushort rowFirst = reader.ReadUInt16();
				ushort rowLast = reader.ReadUInt16();
				ushort colFirst = reader.ReadUInt16();
				ushort colLast = reader.ReadUInt16();

				SetRangesInCell(worksheetContext.Worksheet, rowFirst, colFirst, rowLast, colLast);
			}
		}

		private static void SetRangesInCell(Worksheet4 sheet, ushort rowFirst, ushort colFirst, ushort rowLast, ushort colLast)
		{
			// The top-left cell is the anchor and is not marked as merged itself.
			WorksheetCell mergedCell = sheet.GetCell(rowFirst, colFirst, true);

			// The bounds are inclusive, so rows 2 to 3 and columns 1 to 2 mark 3 cells.
			for (int i = rowFirst; i < rowLast + 1; i++)
			{
				for (int j = colFirst; j < colLast + 1; j++)
				{
					if (i != rowFirst || j != colFirst)
					{
						WorksheetCell cell = sheet.GetCell(i, j, true);
						cell.SetMerged(mergedCell);
					}
				}
			}
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			WorksheetContext worksheetContext = (WorksheetContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;

			// The ranges are copied into a list so they can be sliced by position into blocks of
			// 1024.
			System.Collections.Generic.List<Worksheet4.CellRange> mergedRanges = new System.Collections.Generic.List<Worksheet4.CellRange>((System.Collections.Generic.IEnumerable<Worksheet4.CellRange>) worksheetContext.Worksheet.MergedRanges.Values);

			// This is ceiling division: 2500 ranges give 3 records holding 1024, 1024 and 452
			// ranges, and 0 ranges give no record.
			int mergedCount = mergedRanges.Count / 1024 + ((mergedRanges.Count % 1024 != 0) ? 1 : 0);

			for (int j = 0; j < mergedCount; j++)
			{
				writer.Write(Id);
				// The length placeholder written next is patched once the block's ranges are
				// written.
				OffsetPatcher sizeRecorder = new OffsetPatcher(writer.BaseStream.Position);
				writer.Write((short) 0);

				writer.Write((ushort)System.Math.Min(1024, mergedRanges.Count - j * 1024));
				for (int i = j * 1024; (i < (j + 1) * 1024) && (i < mergedRanges.Count); i++)
				{
					Worksheet4.CellRange mergedRange = mergedRanges[i];
					writer.Write((ushort) mergedRange.FirstRow);
					writer.Write((ushort) mergedRange.LastRow);
					writer.Write((ushort) mergedRange.FirstColumn);
					writer.Write((ushort) mergedRange.LastColumn);
				}

				sizeRecorder.WriteInt16(writer);
			}
		}
	}
}
