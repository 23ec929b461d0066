/*
 * Maps Workbook.WindowProtect to record 25, leaving the byte layout to BooleanRecordBase.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class WindowProtectRecord : BooleanRecordBase
  {
    public WindowProtectRecord()
      : base((GrapeCity.SharpCells.Implementation.Biff.RecordId) (short) 25)
    {
    }

    public override void Read(RecordManager manager, RecordContext context)
    {
      base.Read(manager, context);
      ((WorkbookContext) context).Workbook.WindowProtect = this.booleanValue;
    }

    /// <summary>
    /// booleanValue must be set before base.Write, which writes that field.
    /// </summary>
    public override void Write(RecordManager manager, RecordContext context)
    {
      this.booleanValue = ((WorkbookContext) context).Workbook.WindowProtect;
      base.Write(manager, context);
    }
  }
}
