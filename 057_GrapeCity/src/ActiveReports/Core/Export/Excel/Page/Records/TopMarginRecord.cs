/*
 * Serializes the sheet's top page margin as record 40. Write emits the id, a size of 8 and the
 * margin as a double. Read, starting after the id, skips the size and stores the double in
 * PageSetup.TopMargin.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class TopMarginRecord : BiffRecord2
  {
    public TopMarginRecord()
      : base((GrapeCity.SharpCells.Implementation.Biff.RecordId) (short) 40)
    {
    }

    public override void Read(RecordManager manager, RecordContext context)
    {
      manager.BinaryReader.ReadInt16();
      ((SheetContext) context).Sheet.PageSetup.TopMargin = manager.BinaryReader.ReadDouble();
    }

    public override void Write(RecordManager manager, RecordContext context)
    {
      manager.BinaryWriter.Write(this.Id);
      manager.BinaryWriter.Write((short) 8);
      manager.BinaryWriter.Write(((SheetContext) context).Sheet.PageSetup.TopMargin);
    }
  }
}
