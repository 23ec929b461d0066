using System.Collections;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller WorksheetSerializer.WriteDBCell: the DBCELL record closing a row block.
	/// It gives the distance back to the block's first ROW record (SheetBlockContext.RowPosition) and,
	/// for each row, where its first cell record starts (SheetBlockContext.CellPositions): the first
	/// from the end of the first ROW record (ROW records are 20 bytes), the others from the previous
	/// row's first cell. The record's own position goes into the block's slot of the INDEX record.
	/// </summary>
	internal class DBCellRecord : BiffRecord2
	{
		private const int RowRecordSize = 20;
		// INDEX: id and length (4), reserved, first row, last row + 1, reserved (16), then the slots.
		private const int IndexSlotsOffset = 20;

		public DBCellRecord()
			: base(RecordId.DBCell)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			SheetBlockContext block = (SheetBlockContext)context;
			BinaryWriter writer = manager.BinaryWriter;
			long position = writer.BaseStream.Position;
			IList cells = block.CellPositions;

			writer.Write(Id);
			writer.Write((short)(4 + 2 * cells.Count));
			writer.Write((int)(position - block.RowPosition));
			long previous = block.RowPosition + RowRecordSize;
			foreach (long cell in cells)
			{
				writer.Write((ushort)(cell - previous));
				previous = cell;
			}

			if (block.IndexPosition >= 0)
			{
				long end = writer.BaseStream.Position;
				writer.BaseStream.Position = block.IndexPosition + IndexSlotsOffset + 4 * block.Index;
				writer.Write((int)position);
				writer.BaseStream.Position = end;
			}
		}
	}
}
