/*
 * Moves one boolean protection flag between this record and either a worksheet's IsProtected or a
 * workbook's Protect, chosen by the context type; BooleanRecordBase reads and writes the stored
 * value.
 */
using Biff = GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ProtectRecord : BooleanRecordBase
	{
		public ProtectRecord() : base((Biff.RecordId)(short)18){}
		public override void Read(RecordManager manager, RecordContext context)
		{
			base.Read(manager, context);
			// Any context that is not a WorksheetContext is cast to WorkbookContext, so Read needs
			// one of those two kinds.
			if(context is WorksheetContext)
				((WorksheetContext)context).Worksheet.IsProtected = this.booleanValue;
			else
				((WorkbookContext)context).Workbook.Protect = this.booleanValue;
		}
		public override void Write(RecordManager manager, RecordContext context)
		{
			if(context is WorksheetContext)
				this.booleanValue = ((WorksheetContext)context).Worksheet.IsProtected;
			else if(context is WorkbookContext)
				this.booleanValue = ((WorkbookContext)context).Workbook.Protect;
			else 
				this.booleanValue = false;
			base.Write(manager, context);
		}
	}
}
