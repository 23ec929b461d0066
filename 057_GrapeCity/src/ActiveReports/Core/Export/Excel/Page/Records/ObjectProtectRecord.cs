/*
 * Boolean record that Write always emits as true, whatever the context holds. Read leaves the
 * parsed value in the record without passing it to a sheet.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for ObjectProtectRecord.
	/// </summary>
	internal class ObjectProtectRecord : BooleanRecordBase
	{
		public ObjectProtectRecord():base(RecordId.ObjProtectRecord)
		{
		}
		#region overrided methods
		public override void Read(RecordManager manager, RecordContext context)
		{
            base.Read(manager, context);
		}

		public override void Write(RecordManager manager, RecordContext context)
		{
			booleanValue = true;
			base.Write(manager, context);
		}
		#endregion
	}
}
