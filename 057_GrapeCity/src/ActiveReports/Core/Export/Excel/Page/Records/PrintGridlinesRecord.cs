/*
 * Maps the sheet's PrintGridlines page setting to the boolean that BooleanRecordBase writes and
 * reads.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for PrintGridlinesRecord.
	/// </summary>
	internal class PrintGridlinesRecord:BooleanRecordBase
	{
		public PrintGridlinesRecord() : base(RecordId.PrintGridLinesRecord)
		{
		}

        #region Write & Read

        public override void Read(RecordManager manager, RecordContext context)
        {
            // The base read runs first because it sets booleanValue, which is then copied to the
            // page setup.
            base.Read(manager, context);

            SheetContext xlsheet = (SheetContext)context;
            xlsheet.Sheet.PageSetup.PrintGridlines = this.booleanValue;
        }

        public override void Write(RecordManager manager, RecordContext context)
        {
            // Set before base.Write, which emits booleanValue.
            this.booleanValue = ((SheetContext)context).Sheet.PageSetup.PrintGridlines;

            base.Write(manager, context);
        }

        #endregion
	}
}
