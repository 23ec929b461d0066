/*
 * Serializes PageSetup.CenterVertically as record 132, with a 2-byte body holding 1 or 0.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class VerticalCenterRecord : BiffRecord2
  {
    public VerticalCenterRecord()
      : base((GrapeCity.SharpCells.Implementation.Biff.RecordId) (short) 132)
    {
    }

    /// <summary>
    /// Skips the 16-bit size and treats any nonzero value as true, so a stored 2 also turns
    /// centering on.
    /// </summary>
    public override void Read(RecordManager manager, RecordContext context)
    {
      SheetContext sheetContext = (SheetContext) context;
      BinaryReader binaryReader = manager.BinaryReader;
      PageSetup pageSetup = sheetContext.Sheet.PageSetup;
      binaryReader.ReadInt16();
      int num = (int) binaryReader.ReadInt16();
      pageSetup.CenterVertically = num != 0 ? true : false;
    }

    public override void Write(RecordManager manager, RecordContext context)
    {
      BinaryWriter binaryWriter = manager.BinaryWriter;
      PageSetup pageSetup = ((SheetContext) context).Sheet.PageSetup;
      binaryWriter.Write(this.Id);
      binaryWriter.Write((short) 2);
      binaryWriter.Write(pageSetup.CenterVertically ? (short) 1 : (short) 0);
    }
  }
}
