/*
 * Reads a SupBook external-reference block from the template and stores it in
 * context.ExternalData. The SST handler writes that data back out later.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class SupBookRecordHandler: BiffRecordHandler
	{
		public SupBookRecordHandler(): base(RecordId.SupBook)
		{
		}

		#region BiffRecordHandler Members

        public override void Process(BiffWriteContext context)
		{
            // Steps back over the record id just read, so SupBookData.FromStream sees the record
            // from its start.
            context.Input.BaseStream.Position -= 2;
			SupBookData edb = SupBookData.FromStream(context.Input);
			context.ExternalData = edb.ToExternalDataBlock(context.Sheets);
		}

		#endregion
	}
}
