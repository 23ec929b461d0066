using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller Workbook3.Save: writes a whole BIFF8 workbook stream. The workbook
	/// globals go through the WorkbookWriter in BIFF8 order, then each sheet's substream follows; the
	/// stream position of each sheet's BOF is written back into the four-byte placeholder its
	/// BOUNDSHEET record left (WorkbookContext.BoundSheetPositions, keyed by sheet index). A workbook
	/// with a password is encrypted last (Rc4Encryption).
	/// </summary>
	internal class Composer
	{
		private readonly WorkbookWriter writer;

		public Composer(WorkbookWriter writer)
		{
			this.writer = writer;
		}

		public void Compose(RecordManager manager, WorkbookContext context)
		{
			byte[] salt;
			long start = manager.BinaryWriter.BaseStream.Position;
			writer.WriteBOF(manager, context);
			writer.WriteSecurity(manager, context, out salt);
			writer.WriteInterface(manager, context);
			writer.WriteWorkbookOptions1(manager, context);
			writer.WriteWorkbook2000Options(manager, context);
			writer.WriteWorkbookOptions2(manager, context);
			writer.WriteFonts(manager, context);
			writer.WriteFormats(manager, context);
			writer.WriteXFs(manager, context);
			writer.WriteStyles(manager, context);
			writer.WritePalette(manager, context);
			writer.WriteUsesElfs(manager, context);
			writer.WriteBoundSheets(manager, context);
			writer.WriteWorkbookOptions3(manager, context);
			writer.WriteExternalData(manager, context);
			writer.WriteNames(manager, context);
			writer.WriteWorkbookOptions4(manager, context);
			writer.WriteSst(manager, context);
			writer.WriteEof(manager, context);

			BinaryWriter output = manager.BinaryWriter;
			for (int index = 0; index < context.Workbook.Sheets.Count; index++)
			{
				Worksheet3 sheet = context.Workbook.Sheets[index];
				PatchBoundSheet(output, context, index);
				if (sheet is ChartSheet chart)
				{
					ChartContext chartContext = new ChartContext(context);
					chartContext.Chart = chart;
					chartContext.SheetIndex = index;
					manager.CreateChartComposer().Compose(manager, chartContext);
				}
				else
				{
					WorksheetContext sheetContext = new WorksheetContext(context);
					sheetContext.Sheet = sheet;
					sheetContext.Worksheet = (Worksheet4)sheet;
					sheetContext.SheetIndex = index;
					manager.CreateSheetWriter().Write(manager, sheetContext);
				}
			}
			output.Flush();
			// A password put a FILEPASS record (with this salt) in the globals: the records after it
			// are encrypted now that all of them are written.
			if (salt != null)
			{
				Rc4Encryption.EncryptStream(output.BaseStream, start, salt, context.Workbook.Password);
			}
		}

		private static void PatchBoundSheet(BinaryWriter output, WorkbookContext context, int index)
		{
			if (!context.BoundSheetPositions.Contains(index))
			{
				return;
			}
			long bof = output.BaseStream.Position;
			output.BaseStream.Position = (long)context.BoundSheetPositions[index];
			output.Write((int)bof);
			output.BaseStream.Position = bof;
		}
	}
}
