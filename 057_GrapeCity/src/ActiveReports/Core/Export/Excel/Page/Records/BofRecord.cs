using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (WorkbookWriter, WorksheetSerializer, ChartComposer, the readers): the
	/// BIFF8 BOF record that opens each substream. Its type follows the context: a chart context
	/// opens a chart (0x0020), any other sheet context a worksheet (0x0010), the workbook context
	/// the globals (0x0005). Reading skips the record.
	/// </summary>
	internal class BofRecord : BiffRecord2
	{
		private const short Biff8Version = 0x0600;
		private const short GlobalsType = 0x0005;
		private const short WorksheetType = 0x0010;
		private const short ChartType = 0x0020;
		private const short BuildNumber = 0x0DBB;
		private const short BuildYear = 0x07CC;

		public BofRecord()
			: base(RecordId.BofBiff8)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			short type = context is ChartContext ? ChartType : context is SheetContext ? WorksheetType : GlobalsType;
			BinaryWriter writer = manager.BinaryWriter;
			writer.Write(Id);
			writer.Write((short)16);
			writer.Write(Biff8Version);
			writer.Write(type);
			writer.Write(BuildNumber);
			writer.Write(BuildYear);
			// File history flags, and the lowest BIFF version that can read the file (BIFF8).
			writer.Write(0);
			writer.Write(6);
		}
	}
}
