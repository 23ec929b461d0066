/*
 * Reads and writes the workbook's drawing-object display setting as a record whose payload is one
 * 16-bit code: 0 for DisplayShapes, 1 for Placeholders and 2 for Hide.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class DrawingDisplayRecord : BiffRecord2
	{
        public DrawingDisplayRecord() : base(RecordId.Unknown_0x008d)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			WorkbookContext workbookContext = (WorkbookContext) context;
			System.IO.BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			// The payload length is fixed at 2 bytes, which is the single code written below.
			writer.Write((ushort) 2);
			switch (workbookContext.Workbook.DrawingObjectsDisplay)
			{
				case GrapeCity.SharpCells.DisplayDrawingObjects.DisplayShapes:
					writer.Write((ushort) 0);
					break;

				case GrapeCity.SharpCells.DisplayDrawingObjects.Placeholders:
					writer.Write((ushort) 1);
					break;

				case GrapeCity.SharpCells.DisplayDrawingObjects.Hide:
					writer.Write((ushort) 2);
					break;
			}
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			System.IO.BinaryReader reader = manager.BinaryReader;
			WorkbookContext workbookContext = (WorkbookContext) context;
			// The size is read before the code so that any bytes beyond the code can be skipped at
			// the end.
			ushort size = reader.ReadUInt16();
			ushort draw = reader.ReadUInt16();
			switch (draw)
			{
				case 0:
					workbookContext.Workbook.DrawingObjectsDisplay = GrapeCity.SharpCells.DisplayDrawingObjects.DisplayShapes;
					break;

				case 1:
					workbookContext.Workbook.DrawingObjectsDisplay = GrapeCity.SharpCells.DisplayDrawingObjects.Placeholders;
					break;

				case 2:
					workbookContext.Workbook.DrawingObjectsDisplay = GrapeCity.SharpCells.DisplayDrawingObjects.Hide;
					break;

				// Codes other than 0, 1 and 2 fall back to DisplayShapes, the same setting as code
				// 0.
				default:
					workbookContext.Workbook.DrawingObjectsDisplay = GrapeCity.SharpCells.DisplayDrawingObjects.DisplayShapes;
					break;
			}

			// This skips whatever follows the 2-byte code so the reader ends at the record
			// boundary, and a size of 2 skips nothing. A size below 2 gives a negative count,
			// which BinaryReader.ReadBytes rejects with an exception.
			reader.ReadBytes(size - 2);
		}
	}
}
