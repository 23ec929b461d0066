using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (RecordManager.CreateSheetWriter, Composer): drives a
	/// WorksheetSerializer through one worksheet substream in BIFF8 order - BOF, INDEX, the sheet
	/// settings up to DIMENSIONS, page breaks, the row blocks (ROW records, their cells, DBCELL),
	/// drawings, the views and the other records after the cells, hyperlinks, EOF. The row blocks are
	/// taken from the worksheet before INDEX is written, as INDEX and DBCELL use them.
	/// </summary>
	internal class SheetRecordWriterHost
	{
		private readonly WorksheetSerializer writer;

		public SheetRecordWriterHost(WorksheetSerializer writer)
		{
			this.writer = writer;
		}

		public void Write(RecordManager manager, WorksheetContext context)
		{
			context.RowBlocks = context.Worksheet.GetRowBlocks();

			writer.WriteBof(manager, context);
			writer.WriteIndex(manager, context);
			writer.WriteOptions1(manager, context);
			writer.WritePageBreaks(manager, context);

			IList rowBlocks = context.RowBlocks;
			for (int i = 0; i < rowBlocks.Count; i++)
			{
				// One block context per block, so the cell positions DBCELL reads are this block's.
				SheetBlockContext block = new SheetBlockContext(context);
				block.Index = i;
				block.RowPosition = manager.BinaryWriter.BaseStream.Position;
				writer.WriteRowBlock(manager, block);
				writer.WriteCells(manager, block);
				writer.WriteDBCell(manager, block);
			}

			writer.WriteMsoDrawings(manager, context);
			writer.WriteOptions2(manager, context);
			writer.WriteHyperlinks(manager, context);
			writer.WriteEof(manager, context);
		}
	}
}
