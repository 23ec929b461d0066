/*
 * Serializes one workbook window's position, size, options and tab state as record 61. Read
 * appends a new WindowSettings to Workbook.Windows for each record, and Write takes the window at
 * the indexed context's Index, so record order follows that list.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class Window1Record : BiffRecord2
  {
    public Window1Record()
      : base((GrapeCity.SharpCells.Implementation.Biff.RecordId) (short) 61)
    {
    }

    /// <summary>
    /// If the selected tab's sheet is hidden, selects the first visible sheet: stores its Index - 1
    /// as both the selected and displayed tab and sets the selected count to 1. With no visible
    /// sheet, nothing changes.
    /// </summary>
    private void SelectVisibleSheet(ref WindowSettings window, Workbook3 workbook)
    {
      if (workbook.Sheets[(int) window.SelectedTabIndex].Visibility == GrapeCity.SharpCells.SheetVisibility.SheetVisible)
        return;
      foreach (Worksheet3 sheet in workbook.Sheets)
      {
        if (sheet.Visibility == GrapeCity.SharpCells.SheetVisibility.SheetVisible)
        {
          window.SelectedTabIndex = (ushort) (sheet.Index - 1);
          window.DisplayedTabIndex = window.SelectedTabIndex;
          window.SelectedTabsCount = (short) 1;
          break;
        }
      }
    }

    public override void Write(RecordManager manager, RecordContext context)
    {
      BinaryWriter binaryWriter = manager.BinaryWriter;
      binaryWriter.Write(this.Id);
      IndexedWorkbookContext indexedContext = (IndexedWorkbookContext) context;
      WindowSettings window = (WindowSettings) indexedContext.Workbook.Windows[indexedContext.Index];
      this.SelectVisibleSheet(ref window, indexedContext.Workbook);
      // 18 bytes: four 16-bit position and size values, then options, selected tab, displayed tab,
      // selected count and tab ratio at two bytes each.
      binaryWriter.Write((ushort) 18);
      binaryWriter.Write(window.X);
      binaryWriter.Write(window.Y);
      binaryWriter.Write(window.Width);
      binaryWriter.Write(window.Height);
      binaryWriter.Write((short) window.Options);
      binaryWriter.Write((short) window.SelectedTabIndex);
      binaryWriter.Write(window.DisplayedTabIndex);
      binaryWriter.Write(window.SelectedTabsCount);
      binaryWriter.Write(window.TabRatio);
    }

    public override void Read(RecordManager manager, RecordContext context)
    {
      WorkbookContext workbookContext = (WorkbookContext) context;
      BinaryReader binaryReader = manager.BinaryReader;
      // Skips the 16-bit size; the fields follow in the order Write emits them.
      binaryReader.ReadInt16();
      WindowSettings windowSettings = new WindowSettings();
      windowSettings.X = binaryReader.ReadUInt16();
      windowSettings.Y = binaryReader.ReadUInt16();
      windowSettings.Width = binaryReader.ReadUInt16();
      windowSettings.Height = binaryReader.ReadUInt16();
      windowSettings.Options = (GrapeCity.SharpCells.Implementation.Window1Options) binaryReader.ReadInt16();
      windowSettings.SelectedTabIndex = binaryReader.ReadUInt16();
      windowSettings.DisplayedTabIndex = binaryReader.ReadUInt16();
      windowSettings.SelectedTabsCount = binaryReader.ReadInt16();
      windowSettings.TabRatio = binaryReader.ReadInt16();
      workbookContext.Workbook.Windows.Add((object) windowSettings);
    }
  }
}
