/*
 * Defines the steps for writing a workbook's global records through a RecordManager, each step
 * emitting records by id in a fixed order. BOF, security and external data are left to subclasses,
 * and two option steps write nothing unless overridden. Steps that write one record per item wrap
 * the context in an IndexedWorkbookContext and set its Index before each write, so the serializer
 * learns the item's position. Because that wrapper proxies the given context, it shares the
 * workbook and string state.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal abstract class WorkbookWriter
  {
    protected WorkbookWriter()
    {
    }

    public abstract void WriteBOF(RecordManager manager, WorkbookContext context);

    public abstract void WriteSecurity(RecordManager manager, WorkbookContext context, out byte[] salt);

    public abstract void WriteExternalData(RecordManager manager, WorkbookContext context);

    public virtual void WriteInterface(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.WriteProt, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.InterfaceHdr, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Mms, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.InterfaceEnd, context);
    }

    public virtual void WriteWorkbookOptions1(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.CodePage, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Dsf, context);
    }

    public virtual void WriteWorkbook2000Options(RecordManager manager, WorkbookContext context)
    {
    }

    /// <summary>
    /// Writes the protection records, then one Window1 record per entry in Workbook.Windows with
    /// Index set to its position, then the remaining workbook flags.
    /// </summary>
    public virtual void WriteWorkbookOptions2(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.TabId, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.FNGroupCount, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.WindowProtect, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Protect, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.PassWord, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Prot4Rev, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Prot4RevPass, context);
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      for (int index = 0; index < context.Workbook.Windows.Count; ++index)
      {
        context1.Index = index;
        manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Window1, context1);
      }
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Backup, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.HideObj, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.DateSystem1904, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Precision, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.RefreshAll, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.BookBool, context);
    }

    public virtual void WriteFonts(RecordManager manager, WorkbookContext context)
    {
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      // The loop starts at 1, so FontTable entry 0 gets no Font record.
      for (int index = 1; index < context.Workbook.FontTable.Count; ++index)
      {
        context1.Index = index;
        manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Font, context1);
      }
    }

    public virtual void WriteFormats(RecordManager manager, WorkbookContext context)
    {
      NumberFormatTable numberFormatTable = context.Workbook.NumberFormatTable;
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      // Only formats from FirstCustomIndex onward are written, and entries with a null Format are skipped.
      for (int index = NumberFormatTable.FirstCustomIndex; index < numberFormatTable.Count; ++index)
      {
        context1.Index = index;
        if (context.Workbook.NumberFormatTable[index].Format != null)
          manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Format, context1);
      }
    }

    /// <summary>
    /// Runs the serializer obtained for 224 once per XF table entry with Index set. After the loop,
    /// it has the manager write the stored XF records through the same context.
    /// </summary>
    public virtual void WriteXFs(RecordManager manager, WorkbookContext context)
    {
      int count = context.Workbook.XfTable.Count;
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      for (int index = 0; index < count; ++index)
      {
        context1.Index = index;
        manager.GetSerializer(224).Write(manager, context1);
      }
      manager.WriteStoredRecords(GrapeCity.SharpCells.Implementation.Biff.RecordId.XF, context1);
    }

    /// <summary>
    /// Same pattern as WriteXFs with serializer 659. It runs once per index below
    /// Workbook.SharedStrings.Count, then writes the stored Style records.
    /// </summary>
    public virtual void WriteStyles(RecordManager manager, WorkbookContext context)
    {
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      for (int index = 0; index < context.Workbook.SharedStrings.Count; ++index)
      {
        context1.Index = index;
        manager.GetSerializer(659).Write(manager, context1);
      }
      manager.WriteStoredRecords(GrapeCity.SharpCells.Implementation.Biff.RecordId.Style, context1);
    }

    public virtual void WritePalette(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Palette, context);
    }

    public virtual void WriteUsesElfs(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.UsesElfs, context);
    }

    /// <summary>
    /// One BoundSheet record per sheet, with Index set to the sheet's position; chart sheets take
    /// the same call as the others.
    /// </summary>
    public virtual void WriteBoundSheets(RecordManager manager, WorkbookContext context)
    {
      IndexedWorkbookContext indexedContext = new IndexedWorkbookContext(context);
      for (int index = 0; index < context.Workbook.Sheets.Count; ++index)
      {
        indexedContext.Index = index;
        switch (context.Workbook.Sheets[index])
        {
          case ChartSheet _:
            manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.BoundSheet, indexedContext);
            break;
          default:
            manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.BoundSheet, indexedContext);
            break;
        }
      }
    }

    /// <summary>
    /// Country is always written. MsoDrawingGroup is written once, and only when at least one
    /// worksheet has shapes.
    /// </summary>
    public virtual void WriteWorkbookOptions3(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Country, context);
      bool flag = false;
      foreach (Worksheet4 worksheet in context.Workbook.Worksheets)
      {
        if (worksheet.Shapes.Count > 0)
          flag = true;
      }
      if (!flag)
        return;
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.MsoDrawingGroup, context);
    }

    public virtual void WriteWorkbookOptions4(RecordManager manager, WorkbookContext context)
    {
    }

    /// <summary>
    /// Sst is written before ExtSst.
    /// </summary>
    public virtual void WriteSst(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Sst, context);
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.ExtSst, context);
    }

    /// <summary>
    /// One Name record per workbook name, with Index set to the name's position.
    /// </summary>
    public virtual void WriteNames(RecordManager manager, WorkbookContext context)
    {
      IndexedWorkbookContext context1 = new IndexedWorkbookContext(context);
      for (int index = 0; index < context1.Workbook.Names.Count; ++index)
      {
        context1.Index = index;
        manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Name, context1);
      }
    }

    public virtual void WriteEof(RecordManager manager, WorkbookContext context)
    {
      manager.WriteRecord(GrapeCity.SharpCells.Implementation.Biff.RecordId.Eof, context);
    }
  }
}
