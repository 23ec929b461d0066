using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller BiffWorkbookWriter.WriteExternalData: the EXTERNSHEET record, the list
	/// of (book, first sheet, last sheet) entries of the workbook's link table (ExternalBookTable).
	/// </summary>
	internal class ExternSheetListRecord : BiffRecord2
	{
		public ExternSheetListRecord()
			: base(RecordId.ExternSheet)
		{
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			ExternalBookTable table = (ExternalBookTable)((WorkbookContext)context).ExternalData;
			table.WriteExternSheet(manager.BinaryWriter);
		}

		public override void Read(RecordManager manager, RecordContext context)
		{
			ExternalBookTable table = ((WorkbookContext)context).ExternalData as ExternalBookTable;
			if (table == null)
			{
				EatRecord(manager);
				return;
			}
			table.ReadExternSheet(manager.BinaryReader);
		}
	}
}
