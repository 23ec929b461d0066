using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (WorkbookReader, ExcelWorkbook, which reads its blank template
	/// through it): reads a BIFF8 workbook stream - the globals substream, then each sheet substream
	/// after it. A record with a serializer is read by it; any other record is kept in the current
	/// context's record store (unless the manager denies it), tagged with the last known record so
	/// it can be written back in its place. When the sheets are read, the link table read with the
	/// globals becomes the workbook's external reference data.
	/// </summary>
	internal class WorkbookLoaderBase
	{
		private const short BofId = (short)RecordId.BofBiff8;
		private const short EofId = (short)RecordId.Eof;
		private const short ChartSubstream = 0x0020;

		public virtual void ReadWorkbook(RecordManager manager, WorkbookContext context)
		{
			ReadSubstream(manager, new IndexedWorkbookContext(context));
		}

		public virtual void ReadSheets(RecordManager manager, WorkbookContext context)
		{
			BinaryReader reader = manager.BinaryReader;
			Stream stream = reader.BaseStream;
			int index = 0;
			while (stream.Position + 4 <= stream.Length)
			{
				long start = stream.Position;
				short id = reader.ReadInt16();
				int length = reader.ReadUInt16();
				if (id != BofId)
				{
					// Anything between substreams (padding) is skipped.
					stream.Position = start + 4 + length;
					continue;
				}
				reader.ReadInt16();
				short type = reader.ReadInt16();
				stream.Position = start;
				if (type == ChartSubstream)
				{
					ChartContext chartContext = new ChartContext(context);
					chartContext.Chart = context.Workbook.AddChart();
					chartContext.SheetIndex = index;
					new ChartReader(new ChartStreamReader()).Read(manager, chartContext);
				}
				else
				{
					Worksheet4 worksheet = context.Workbook.AddWorksheet();
					IndexedWorksheetContext sheetContext = new IndexedWorksheetContext(context);
					sheetContext.Sheet = worksheet;
					sheetContext.Worksheet = worksheet;
					sheetContext.SheetIndex = index;
					new WorksheetReaderHost(new WorksheetReader()).Read(manager, sheetContext);
				}
				index++;
			}
			if (context.ExternalData != null)
			{
				context.Workbook.Context = context.ExternalData.ToExternalDataBlock(context.Workbook);
			}
		}

		/// <summary>Reads records from the BOF at the current position through the matching EOF.</summary>
		internal static void ReadSubstream(RecordManager manager, RecordContext context)
		{
			BinaryReader reader = manager.BinaryReader;
			Stream stream = reader.BaseStream;
			short previousId = -1;
			while (stream.Position + 4 <= stream.Length)
			{
				short id = reader.ReadInt16();
				if (id == EofId)
				{
					stream.Position += 2 + reader.ReadUInt16();
					return;
				}
				BiffRecord2 record = manager.GetSerializer(id);
				if (record != null)
				{
					record.Read(manager, context);
					previousId = id;
				}
				else
				{
					short length = reader.ReadInt16();
					byte[] data = reader.ReadBytes((ushort)length);
					if (!manager.DeniedRecords.Contains(id))
					{
						context.Storage.Store(id, length, previousId, data);
					}
				}
			}
		}
	}
}
