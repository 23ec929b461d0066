/*
 * Wraps a workbook data object in a thin facade that forwards saving, protection, names and window
 * settings to it, and keeps process-wide sheet row and column limits in static state. Workbook2
 * sets those limits when it is constructed and clears their initialized flag on Dispose.
 * Worksheet2, Worksheets and the enumerator build new wrappers around sheet data on most reads;
 * only a few collections are cached lazily. The second half turns .NET data (DataTable, lists,
 * list sources, dictionaries, pair arrays, enumerables) into DataSourceBase objects through
 * DataSourceFactory. DataSourceCollection stores those sources in insertion order and under
 * lower-cased names, and row-based sources can merge the values of their current row with those of
 * a parent source.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using GrapeCity.SharpCells;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Records;
using SheetRange = GrapeCity.ActiveReports.Core.Export.Excel.Page.Records.Range;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class Workbook2 : IDisposable
  {
    /// <exclude/>
    public Workbook3 impl;
    /// <summary>
    /// Read only by Close() and the Saved property. Nothing in this class sets it, so it stays
    /// false until a caller assigns Saved.
    /// </summary>
    private bool saved;
    /// <summary>
    /// These three wrappers are created lazily by StyleCache, Worksheets and MetadataCache. Open
    /// clears them so the next read builds them over the newly opened data.
    /// </summary>
    private SheetCollection2 sheetCollection;
    private Worksheets worksheets;
    private ChartSheets chartSheets;

    
    /// <summary>
    /// Wraps data that already exists without copying it, then resets the shared static limits to
    /// the default set.
    /// </summary>
    public Workbook2(Workbook3 workbookData)
    {
      this.impl = workbookData;
      // Resets the static limits to the xls values, so a workbook constructed later overwrites any
      // limits an earlier one set through ApplyLimits.
      this.InitializeLimits();
    }

    /// <summary>
    /// The parameterless Initialize selects Limits.XlsLimits, which is 65536 rows by 256 columns.
    /// </summary>
    private void InitializeLimits()
    {
      WorksheetLimits.Initialize();
    }

    /// <summary>
    /// WorksheetLimits keeps its values in static fields, so this changes the limits seen by every
    /// workbook in the process. Call it after construction, because the constructors reset the
    /// limits to xls.
    /// </summary>
    internal void ApplyLimits(Limits limits)
    {
      WorksheetLimits.Initialize(limits);
    }

    
    public Workbook2(string path)
    {
      // Opens the file for writing. Otherwise it behaves like the two-argument constructor with
      // readOnly set to false.
      this.impl = Workbook3.Open(path, false);
      this.InitializeLimits();
    }

    
    public Workbook2(string path, bool readOnly)
    {
      this.impl = Workbook3.Open(path, readOnly);
      this.InitializeLimits();
    }

    
    /// <summary>
    /// Builds the target from FullName plus a fixed ".xls" suffix, whatever FileFormatKind reports.
    /// For example, Path "out" and Name "Report" give "out\Report.xls".
    /// </summary>
    public void Save()
    {
      this.SaveAs(this.FullName + ".xls");
    }

    public void SaveToStream(Stream stream, System.Uri uri)
    {
      impl.SaveToStream(stream, uri);
    }

    
    public void SaveAs(string filename)
    {
      this.impl.SaveAs(filename);
    }

    
    /// <summary>
    /// Only the data object and the cached wrappers change here. The static limits are not
    /// initialized again, so they keep whatever was last applied.
    /// </summary>
    public void Open(string filename)
    {
      this.impl = Workbook3.Open(filename, false);
      // The cached wrappers hold the previous data, so they are made again on next read.
      this.sheetCollection = null;
      this.worksheets = null;
      this.chartSheets = null;
    }

    
    /// <summary>
    /// Saving is the only action. Nothing is released, and the workbook stays usable after this
    /// call.
    /// </summary>
    public void Close(bool saveChanges)
    {
      if (!saveChanges)
        return;
      this.Save();
    }

    
    /// <summary>
    /// Saves when Saved is false. A workbook whose Saved flag was never set is therefore written to
    /// FullName plus ".xls".
    /// </summary>
    public void Close()
    {
      this.Close(!this.Saved);
    }

    
    public void DeleteNumberFormat(string numberFormat)
    {
      this.impl.DeleteNumberFormat(numberFormat);
    }

    
    /// <summary>
    /// Only an empty password is accepted; any other password throws NotSupportedException with the
    /// formatted "Unsupported" resource text. A null password fails at the Length check before
    /// either flag changes.
    /// </summary>
    public void Protect(string password, bool structure, bool windows)
    {
      if (password.Length > 0)
        throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), (object) "not empty password"));
      this.impl.WindowProtect = windows;
      this.impl.Protect = structure;
    }

    
    /// <summary>
    /// Uses the same empty-password rule as Protect, then clears both the structure flag and the
    /// window flag.
    /// </summary>
    public void Unprotect(string password)
    {
      if (password.Length > 0)
        throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), (object) "not empty password"));
      this.impl.Protect = false;
      this.impl.WindowProtect = false;
    }

    
    /// <summary>
    /// Returns the same value as Name, because both read impl.Name.
    /// </summary>
    public string CodeName
    {
      get
      {
        return this.impl.Name;
      }
    }

    
    /// <summary>
    /// A new palette object is built over impl.Pictures on each read. Keep the returned instance if
    /// you need to work with one object.
    /// </summary>
    public ChartPalette Colors
    {
      get
      {
        return new ChartPalette(this.impl.Pictures);
      }
    }

    internal DisplayDrawingObjects DrawingObjectsDisplay
    {
      get
      {
        return this.impl.DrawingObjectsDisplay;
      }
      set
      {
        this.impl.DrawingObjectsDisplay = value;
      }
    }

    internal FileFormat FileFormatKind
    {
      get
      {
        return this.impl.FileFormat;
      }
    }

    
    public string FullName
    {
      get
      {
        // Path.Combine joins the data object's folder and name. Save adds the extension to this
        // result.
        return System.IO.Path.Combine(this.Path, this.Name);
      }
    }

    
    /// <summary>
    /// Always false, whatever Password or WritePassword hold.
    /// </summary>
    public bool HasPassword
    {
      get
      {
        return false;
      }
    }

    
    public string Name
    {
      get
      {
        return this.impl.Name;
      }
    }

    
    public WorkbookNames Names
    {
      get
      {
        // The null sheet argument requests workbook-level names. Worksheet2.LocalNames passes the
        // opposite combination for sheet-level names.
        return new WorkbookNames(this.impl, null);
      }
    }

    
    public string Password
    {
      get
      {
        return this.impl.Password;
      }
      set
      {
        this.impl.Password = value;
      }
    }

    
    public string Path
    {
      get
      {
        return this.impl.Path;
      }
    }

    
    public bool ReadOnly
    {
      get
      {
        return this.impl.ReadOnly;
      }
    }

    
    public bool Saved
    {
      get
      {
        return this.saved;
      }
      set
      {
        this.saved = value;
      }
    }

    /// <summary>
    /// Created on first read and reused until Open replaces the data.
    /// </summary>
    internal SheetCollection2 StyleCache
    {
      get
      {
        if (this.sheetCollection == null)
          this.sheetCollection = new SheetCollection2(this.impl);
        return this.sheetCollection;
      }
    }

    internal CellStyleCollection ProtectionInfo
    {
      get
      {
        // A new collection is built on each read and receives both the data object and this
        // wrapper.
        return new CellStyleCollection(this.impl, this);
      }
    }

    
    public Worksheets Worksheets
    {
      get
      {
        // Cached, so the same Worksheets instance is returned until Open clears it.
        if (this.worksheets == null)
          this.worksheets = new Worksheets(this.impl);
        return this.worksheets;
      }
    }

    internal ChartSheets MetadataCache
    {
      get
      {
        if (this.chartSheets == null)
          this.chartSheets = new ChartSheets(this.impl);
        return this.chartSheets;
      }
    }

    
    public string WritePassword
    {
      get
      {
        return this.impl.WritePassword;
      }
      set
      {
        this.impl.WritePassword = value;
      }
    }

    internal WindowCollection ExportAdapter
    {
      get
      {
        // A new windows wrapper and collection are built on each read, over the data's current
        // window list.
        return new WindowCollection(new WorkbookWindows(this.impl));
      }
    }

    /// <summary>
    /// Appends the new view to impl.Windows before returning it. The caller then configures a
    /// window that is already part of the workbook.
    /// </summary>
    internal WindowView AddWindow()
    {
      WindowView window = new WindowView(this.impl);
      this.impl.Windows.Add((object) window);
      return window;
    }

    
    public bool ReadOnlyRecommended
    {
      get
      {
        return this.impl.ReadOnlyRecommended;
      }
      set
      {
        this.impl.ReadOnlyRecommended = value;
      }
    }

    
    /// <summary>
    /// Maps to the data object's WriteAccess value.
    /// </summary>
    public string ProtectedBy
    {
      get
      {
        return this.impl.WriteAccess;
      }
      set
      {
        this.impl.WriteAccess = value;
      }
    }

    
    /// <summary>
    /// Passes the string to impl.SetCodePageName. Nothing is stored on this wrapper.
    /// </summary>
    public void SetWriteProtectPassword(string password)
    {
      this.impl.SetCodePageName(password);
    }

    /// <exclude/>
    public void Dispose()
    {
      // Writable workbooks are saved on dispose unless the Saved flag is set. Reset then
      // clears the shared limits flag, which affects every workbook that is still open.
      if (!this.ReadOnly)
        this.Close();
      WorksheetLimits.Reset();
    }
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class Worksheet2 : Sheet
  {
    /// <summary>
    /// A fixed constant equal to the xls row count. It does not follow later WorksheetLimits
    /// changes.
    /// </summary>
    internal const int MaxRowsPerSheet = 65536;
    /// <exclude/>
    public Worksheet4 wsImpl;
    /// <summary>
    /// Created on first read of Shapes and kept for the life of this wrapper.
    /// </summary>
    private ShapeCollection shapes;

    /// <summary>
    /// The base class receives the same object as Worksheet3, so the base Sheet members and wsImpl
    /// refer to one sheet.
    /// </summary>
    internal Worksheet2(Worksheet4 worksheet)
      : base((Worksheet3) worksheet)
    {
      this.wsImpl = worksheet;
    }

    
    public PageSetupWrapper PageSetup
    {
      get
      {
        return new PageSetupWrapper(this.wsImpl.PageSetup);
      }
    }

    
    public CellRange3 Cells
    {
      get
      {
        // Wraps a range object that covers the whole worksheet. A new one is built on each read.
        return new CellRange3((SheetRange) new WorksheetRange2(this.wsImpl));
      }
    }

    
    public CellRange3 Columns
    {
      get
      {
        // Built from Range, so every read creates a new range first.
        return this.Range.Columns;
      }
    }

    internal PageBreaks HorizontalPageBreaks
    {
      get
      {
        // Each read creates a new collection bound to this sheet. ResetAllPageBreaks enumerates
        // one of them.
        return new PageBreaks(this.wsImpl);
      }
    }

    internal Hyperlinks PrintSettings
    {
      get
      {
        return new Hyperlinks(this.wsImpl);
      }
    }

    
    public int Index
    {
      get
      {
        return this.wsImpl.Index;
      }
    }

    
    public bool ProtectContents
    {
      get
      {
        return this.wsImpl.ProtectContents;
      }
    }

    internal ProtectionWrapper SheetOutline
    {
      get
      {
        // Wraps the sheet's Protection2 object. A new wrapper is built on each read.
        return new ProtectionWrapper(this.wsImpl.Protection2);
      }
    }

    
    public bool ProtectionMode
    {
      get
      {
        return this.wsImpl.ProtectionMode;
      }
    }

    
    public CellRange3 Range
    {
      get
      {
        // Every bound passed to GetRange is -1. Columns, Rows and the address lookups in
        // Worksheets all go through this property, so each use builds a new CellRange3.
        return new CellRange3(SheetRange.GetRange(this.wsImpl, -1, -1, -1, -1));
      }
    }

    
    public CellRange3 Rows
    {
      get
      {
        return this.Range.Rows;
      }
    }

    
    public double StandardHeight
    {
      get
      {
        return this.wsImpl.StandardHeight;
      }
    }

    
    public double StandardWidth
    {
      get
      {
        return this.wsImpl.StandardWidth;
      }
    }

    
    public CellRange3 UsedRange
    {
      get
      {
        // Asks SheetRange for the sheet's used area on each read, so the result reflects the cells
        // present at that moment.
        return new CellRange3(SheetRange.UsedRange(this.wsImpl));
      }
    }

    internal SheetVisibility Visibility
    {
      get
      {
        return this.wsImpl.Visibility;
      }
      set
      {
        this.wsImpl.Visibility = value;
      }
    }

    internal PageBreakCollection VerticalPageBreaks
    {
      get
      {
        return new PageBreakCollection(this.wsImpl);
      }
    }

    internal WorkbookNames LocalNames
    {
      get
      {
        // The null workbook argument and this sheet request names scoped to the sheet, the mirror
        // of Workbook2.Names.
        return new WorkbookNames((Workbook3) null, this.wsImpl);
      }
    }

    
    public void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly, bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns, bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows, bool allowSorting, bool allowFiltering, bool allowUsingPivotTables)
    {
      // Passes all sixteen arguments through in the same order. Any check on the password happens
      // in the data object.
      this.wsImpl.Protect(password, drawingObjects, contents, scenarios, userInterfaceOnly, allowFormattingCells, allowFormattingColumns, allowFormattingRows, allowInsertingColumns, allowInsertingRows, allowInsertingHyperlinks, allowDeletingColumns, allowDeletingRows, allowSorting, allowFiltering, allowUsingPivotTables);
    }

    
    /// <summary>
    /// Enumerates a new horizontal page break collection, then a new vertical one, and calls Delete
    /// on every item each yields.
    /// </summary>
    public void ResetAllPageBreaks()
    {
      foreach (PageBreak2 pageBreak in this.HorizontalPageBreaks)
        pageBreak.Delete();
      foreach (PageBreakItem item in this.VerticalPageBreaks)
        item.Delete();
    }

    
    public void Unprotect(string password)
    {
      this.wsImpl.Unprotect(password);
    }

    internal OutlineSettings Hyperlinks
    {
      get
      {
        return new OutlineSettings(this.wsImpl.OutlineSettings);
      }
    }

    
    public ShapeCollection Shapes
    {
      get
      {
        if (this.shapes == null)
          this.shapes = new ShapeCollection(this.wsImpl);
        return this.shapes;
      }
    }

     
    /// <summary>
    /// Moves only column metadata (column infos). Cell contents stay where they are unless they are
    /// moved separately.
    /// </summary>
    public void ShiftRightColumnInfos(int startAt, int count)
    {
      this.wsImpl.ColumnInfos.ShiftForward(startAt, count);
    }

    
    public void ShiftLeftColumnInfos(int startAt, int count)
    {
      this.wsImpl.ColumnInfos.ShiftBackward(startAt, count);
    }

     
    /// <summary>
    /// Copies count column infos starting at from to the positions starting at to. Cells are not
    /// copied.
    /// </summary>
    public void CopyColumnInfos(int from, int to, int count)
    {
      this.wsImpl.ColumnInfos.CopyRange(from, to, count);
    }

    
    public void ShiftDownRowInfos(int startAt, int count)
    {
      this.wsImpl.RowInfos.ShiftForward(startAt, count);
    }

    
    public void ShiftUpRowInfos(int startAt, int count)
    {
      this.wsImpl.RowInfos.ShiftBackward(startAt, count);
    }

    
    public void CopyRowInfos(int from, int to, int count)
    {
      this.wsImpl.RowInfos.CopyRange(from, to, count);
    }

    
    public void CopyCell(int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex, bool doMove)
    {
      // The false argument reads the cell without creating it, so a missing source cell makes the
      // whole call a no-op.
      WorksheetCell cell = this.wsImpl.GetCell(fromRowIndex, fromColumnIndex, false);
      if (cell == null)
        return;
      // The clone is moved and the original is left untouched, which keeps the source intact when
      // doMove is false.
      WorksheetCell copy = cell.Clone();
      copy.MoveTo(toRowIndex, toColumnIndex);
      // The source is removed before the copy is added. If from and to are the same cell, the
      // moved cell therefore survives; adding first and then removing would delete it.
      if (doMove)
        this.wsImpl.RemoveCell(fromRowIndex, fromColumnIndex);
      this.wsImpl.AddCell(copy);
    }

     
    /// <summary>
    /// Shifts cell data one row at a time, count times at the same startAt, then shifts the row
    /// infos by count in one call so data and row metadata stay aligned. For example, startAt 5 and
    /// count 3 make three single shifts at row 5. A count of zero or less shifts no data, but the
    /// info call still runs.
    /// </summary>
    public void ShiftUpRowData(int startAt, int count)
    {
      int num = 0;
      while (num++ < count)
        this.wsImpl.ShiftRowsUp(startAt);
      this.ShiftUpRowInfos(startAt, count);
    }

    
    /// <summary>
    /// The mirror of ShiftUpRowData. It makes count single-row shifts down at startAt, then one
    /// row-info shift by count.
    /// </summary>
    public void ShiftDownRowData(int startAt, int count)
    {
      int num = 0;
      while (num++ < count)
        this.wsImpl.ShiftRowsDown(startAt);
      this.ShiftDownRowInfos(startAt, count);
    }

     
    public void RemoveFullRows(int startRowIndex, int count)
    {
      // The loop removes count rows, from startRowIndex through
      // startRowIndex + count - 1. Row infos are then shifted by count.
      for (int index = 0; index < count; ++index)
        this.wsImpl.RemoveRow(startRowIndex + index);
      this.ShiftUpRowInfos(startRowIndex, count);
    }
  }

  /// <summary>
  /// Holds limits that every workbook in the process shares. The most recent call to Initialize or
  /// SetLimits decides the values every reader sees.
  /// </summary>
  internal class WorksheetLimits
  {
    private static int _maxRowsCount;
    private static int _maxColumnsCount;
    private static int _maxRowNumber;
    private static int _maxColumnNumber;
    /// <summary>
    /// Set by Initialize and SetLimits, and cleared by Reset. It is checked only in DEBUG builds,
    /// through EnsureInitialized.
    /// </summary>
    private static bool _initialized;

    public static void Initialize()
    {
      WorksheetLimits.Initialize(Limits.XlsLimits);
    }

    public static void Initialize(Limits limits)
    {
      // The flag is set before the switch, so a Limits value outside the two cases still marks the
      // limits as initialized while the previous numbers stay in place.
      WorksheetLimits._initialized = true;
      switch (limits)
      {
        case Limits.XlsLimits:
          // Each maximum row or column number is a zero-based index, one less than the matching
          // count.
          WorksheetLimits._maxRowsCount = 65536;
          WorksheetLimits._maxColumnsCount = 256;
          WorksheetLimits._maxRowNumber = 65535;
          WorksheetLimits._maxColumnNumber = 255;
          break;
        case Limits.XlsxLimits:
          WorksheetLimits._maxRowsCount = 1048576;
          WorksheetLimits._maxColumnsCount = 16384;
          WorksheetLimits._maxRowNumber = 1048575;
          WorksheetLimits._maxColumnNumber = 16383;
          break;
      }
    }

    /// <summary>
    /// The maximum numbers are derived as count minus one. For example, 1000 rows and 50 columns
    /// give 999 and 49. Counts are not validated, so a zero count yields -1.
    /// </summary>
    internal static void SetLimits(int rowsCount, int columnsCount)
    {
      WorksheetLimits._initialized = true;
      WorksheetLimits._maxRowsCount = rowsCount;
      WorksheetLimits._maxColumnsCount = columnsCount;
      WorksheetLimits._maxRowNumber = rowsCount - 1;
      WorksheetLimits._maxColumnNumber = columnsCount - 1;
    }

    /// <summary>
    /// Only the flag is cleared. The numbers keep their last values, and release builds go on
    /// returning them.
    /// </summary>
    public static void Reset()
    {
      WorksheetLimits._initialized = false;
    }

    public static int MaxRowsCount
    {
      get
      {
        WorksheetLimits.EnsureInitialized();
        return WorksheetLimits._maxRowsCount;
      }
    }

    public static int MaxColumnsCount
    {
      get
      {
        WorksheetLimits.EnsureInitialized();
        return WorksheetLimits._maxColumnsCount;
      }
    }

    public static int MaxRowNumber
    {
      get
      {
        WorksheetLimits.EnsureInitialized();
        return WorksheetLimits._maxRowNumber;
      }
    }

    public static int MaxColumnNumber
    {
      get
      {
        WorksheetLimits.EnsureInitialized();
        return WorksheetLimits._maxColumnNumber;
      }
    }

    /// <summary>
    /// With Conditional("DEBUG"), calls to this method are removed in other builds. Reading a limit
    /// before any Initialize then returns 0 or stale values instead of throwing.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private static void EnsureInitialized()
    {
      if (!WorksheetLimits._initialized)
        throw new Exception("Worksheet limits should be initialized before use.");
    }

    /// <summary>
    /// These constants repeat the numbers Initialize assigns so they can be used where a
    /// compile-time constant is needed. Initialize writes literals, so change both places together.
    /// </summary>
    internal static class XlsxSizeConstants
    {
      public const int MaxRowsCount = 1048576;
      public const int MaxColumnsCount = 16384;
      public const int MaxRowNumber = 1048575;
      public const int MaxColumnNumber = 16383;
    }

    internal static class XlsSizeConstants
    {
      public const int MaxRowsCount = 65536;
      public const int MaxColumnsCount = 256;
      public const int MaxRowNumber = 65535;
      public const int MaxColumnNumber = 255;
    }
  }

  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class Worksheets : System.Collections.IEnumerable
  {
    private Workbook3 workbook;

    internal Worksheets(Workbook3 workbook)
    {
      this.workbook = workbook;
    }

    public int Count
    {
      get
      {
        // Counts the data object's live sheet list, so sheets added through Add are included
        // immediately.
        return this.workbook.Worksheets.Count;
      }
    }

    internal PageBreaks WorksheetList
    {
      get
      {
        // Casts every sheet to its base type into a new list. The list is a snapshot, so sheets
        // added later are not in it.
        return new PageBreaks(System.Linq.Enumerable.ToList<Worksheet3>(System.Linq.Enumerable.Select<Worksheet4, Worksheet3>((System.Collections.Generic.IEnumerable<Worksheet4>) this.workbook.Worksheets, sheet => (Worksheet3) sheet)));
      }
    }

    internal PageBreakCollection WorksheetRangeList
    {
      get
      {
        return new PageBreakCollection(System.Linq.Enumerable.ToList<Worksheet3>(System.Linq.Enumerable.Select<Worksheet4, Worksheet3>((System.Collections.Generic.IEnumerable<Worksheet4>) this.workbook.Worksheets, sheet => (Worksheet3) sheet)));
      }
    }

    
    public Worksheet2 this[int index]
    {
      get
      {
        // The indexer is one-based: index 1 reads Worksheets[0]. Each read returns a new wrapper,
        // so two reads of the same index are different objects.
        return new Worksheet2(this.workbook.Worksheets[index - 1]);
      }
    }

    
    public Worksheet2 this[string name]
    {
      get
      {
        // The lookup is done entirely by the data object's GetWorksheetByNames, and the result is
        // wrapped in a new Worksheet2.
        return new Worksheet2(this.workbook.GetWorksheetByNames(name));
      }
    }

    
    public Worksheet2 Add()
    {
      return new Worksheet2(this.workbook.AddWorksheet());
    }

    /// <summary>
    /// All fills contents first and then formats. Any FillWith value outside the three cases does
    /// nothing.
    /// </summary>
    internal void FillRange(CellRange3 range, FillWith fillWith)
    {
      switch (fillWith)
      {
        case FillWith.All:
          this.FillContents(range);
          this.FillFormats(range);
          break;
        case FillWith.Contents:
          this.FillContents(range);
          break;
        case FillWith.Formats:
          this.FillFormats(range);
          break;
      }
    }

    /// <summary>
    /// For every sheet whose Name differs from the range's sheet, copies each cell's value to the
    /// cell at the same A1 address. For example, B2:C3 filled from one sheet writes B2, B3, C2 and
    /// C3 on every other sheet.
    /// </summary>
    private void FillContents(CellRange3 range)
    {
      foreach (Worksheet2 sheets in this)
      {
        if (sheets.Name != range.Worksheet.Name)
        {
          foreach (CellRange3 cell in range)
            sheets.Range[cell.Address(true, true, ReferenceStyle.A1, false)].Value = cell.Value;
        }
      }
    }

    /// <summary>
    /// Uses the same sheet and address matching as FillContents, but copies formatting through
    /// CopyFormat instead of values.
    /// </summary>
    private void FillFormats(CellRange3 range)
    {
      foreach (Worksheet2 sheets in this)
      {
        if (sheets.Name != range.Worksheet.Name)
        {
          foreach (CellRange3 cell in range)
            this.CopyFormat(cell, sheets.Range[cell.Address(true, true, ReferenceStyle.A1, false)]);
        }
      }
    }

    /// <summary>
    /// Copies font attributes, colour index, weight and line style for the two diagonals and the
    /// four edges, and the interior fill. No other formatting, such as number formats or alignment,
    /// is transferred.
    /// </summary>
    private void CopyFormat(CellRange3 source, CellRange3 target)
    {
      target.Font.Name = source.Font.Name;
      target.Font.Bold = source.Font.Bold;
      target.Font.Italic = source.Font.Italic;
      target.Font.ColorIndex = source.Font.ColorIndex;
      target.Font.OutlineFont = source.Font.OutlineFont;
      target.Font.Shadow = source.Font.Shadow;
      target.Font.Size = source.Font.Size;
      target.Font.Strikethrough = source.Font.Strikethrough;
      target.Font.Subscript = source.Font.Subscript;
      target.Font.Superscript = source.Font.Superscript;
      target.Font.Underline = source.Font.Underline;
      target.Borders[BordersIndex.DiagonalDown].ColorIndex = source.Borders[BordersIndex.DiagonalDown].ColorIndex;
      target.Borders[BordersIndex.DiagonalDown].Weight = source.Borders[BordersIndex.DiagonalDown].Weight;
      target.Borders[BordersIndex.DiagonalDown].LineStyle = source.Borders[BordersIndex.DiagonalDown].LineStyle;
      target.Borders[BordersIndex.DiagonalUp].ColorIndex = source.Borders[BordersIndex.DiagonalUp].ColorIndex;
      target.Borders[BordersIndex.DiagonalUp].Weight = source.Borders[BordersIndex.DiagonalUp].Weight;
      target.Borders[BordersIndex.DiagonalUp].LineStyle = source.Borders[BordersIndex.DiagonalUp].LineStyle;
      target.Borders[BordersIndex.EdgeBottom].ColorIndex = source.Borders[BordersIndex.EdgeBottom].ColorIndex;
      target.Borders[BordersIndex.EdgeBottom].Weight = source.Borders[BordersIndex.EdgeBottom].Weight;
      target.Borders[BordersIndex.EdgeBottom].LineStyle = source.Borders[BordersIndex.EdgeBottom].LineStyle;
      target.Borders[BordersIndex.EdgeLeft].ColorIndex = source.Borders[BordersIndex.EdgeLeft].ColorIndex;
      target.Borders[BordersIndex.EdgeLeft].Weight = source.Borders[BordersIndex.EdgeLeft].Weight;
      target.Borders[BordersIndex.EdgeLeft].LineStyle = source.Borders[BordersIndex.EdgeLeft].LineStyle;
      target.Borders[BordersIndex.EdgeRight].ColorIndex = source.Borders[BordersIndex.EdgeRight].ColorIndex;
      target.Borders[BordersIndex.EdgeRight].Weight = source.Borders[BordersIndex.EdgeRight].Weight;
      target.Borders[BordersIndex.EdgeRight].LineStyle = source.Borders[BordersIndex.EdgeRight].LineStyle;
      target.Borders[BordersIndex.EdgeTop].ColorIndex = source.Borders[BordersIndex.EdgeTop].ColorIndex;
      target.Borders[BordersIndex.EdgeTop].Weight = source.Borders[BordersIndex.EdgeTop].Weight;
      target.Borders[BordersIndex.EdgeTop].LineStyle = source.Borders[BordersIndex.EdgeTop].LineStyle;
      target.Interior.ColorIndex = source.Interior.ColorIndex;
      target.Interior.Pattern = source.Interior.Pattern;
      target.Interior.PatternColorIndex = source.Interior.PatternColorIndex;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      // Wraps the data object's sheet enumerator, so foreach over Worksheets yields Worksheet2
      // objects.
      return new Worksheets.WorksheetEnumerator(this.workbook.Worksheets.GetEnumerator());
    }

    /// <summary>
    /// Each read of Current casts the inner item to Worksheet4 and builds a new Worksheet2. Reset
    /// and MoveNext pass straight through to the inner enumerator.
    /// </summary>
    internal class WorksheetEnumerator : System.Collections.IEnumerator
    {
      private System.Collections.IEnumerator inner;

      public WorksheetEnumerator(System.Collections.IEnumerator worksheetDataEnumerator)
      {
        this.inner = worksheetDataEnumerator;
      }

      public void Reset()
      {
        this.inner.Reset();
      }

      object System.Collections.IEnumerator.Current
      {
        get
        {
          return (object) this.Current;
        }
      }

      public Worksheet2 Current
      {
        get
        {
          return new Worksheet2((Worksheet4) this.inner.Current);
        }
      }

      public bool MoveNext()
      {
        return this.inner.MoveNext();
      }
    }
  }

  /// <summary>
  /// The base for tabular sources: a list of column names, a parallel array of column types, row
  /// enumeration through GetEnumerator, and GetValue to read one cell of a row.
  /// </summary>
  internal abstract class DataSourceBase : System.Collections.IEnumerable
  {
    private string name;
    /// <summary>
    /// Protected so that ListSourceAdapter can point both fields at the list and array of its inner
    /// source.
    /// </summary>
    protected System.Collections.ArrayList columnNameList;
    protected Type[] columnTypeArray;
    /// <exclude/>
    public System.Collections.Hashtable RelatedColumns;
    /// <exclude/>
    public System.Collections.ArrayList DependentSources = new System.Collections.ArrayList();
    /// <exclude/>
    public int ParentIndex = -1;
    /// <exclude/>
    public System.Collections.ArrayList SortInfo = new System.Collections.ArrayList();
    /// <exclude/>
    public int Index;
    /// <exclude/>
    public int CurrentRow;
    /// <summary>
    /// The name that DataSourceCollection.Add gives a source added without a name. It is a public
    /// static field, so changing it changes the key that later unnamed sources get.
    /// </summary>
    public static string Default = string.Empty;

    
    public DataSourceBase(string name)
    {
      this.name = name;
    }

    
    public virtual bool IsRandomAccess
    {
      get
      {
        // RowBasedSource overrides this to return true; sources that only enumerate keep false.
        return false;
      }
    }

    
    public string Name
    {
      get
      {
        return this.name;
      }
    }

    
    public System.Collections.ArrayList ColumnNames
    {
      get
      {
        // Created on first read. Subclasses fill it in their constructors before they touch
        // ColumnTypes.
        if (this.columnNameList == null)
          this.columnNameList = new System.Collections.ArrayList();
        return this.columnNameList;
      }
    }

    
    public Type[] ColumnTypes
    {
      get
      {
        // The array is sized once, from the name count at first read, and never grows. Column
        // names must all be added before the first read, and reading it before any name exists
        // fails because the list is still null.
        if (this.columnTypeArray == null)
          this.columnTypeArray = new Type[this.columnNameList.Count];
        return this.columnTypeArray;
      }
    }

    
    public abstract object GetValue(object row, int columnIndex);

    public abstract System.Collections.IEnumerator GetEnumerator();

    /// <exclude/>
    public int GetColumnIndex(string columnName)
    {
      // Matches names case-insensitively with the invariant culture and returns the position of
      // the first matching entry. For example, with names Id and id, a query for ID returns 0. It
      // returns -1 when nothing matches.
      foreach (string str in this.columnNameList)
      {
        if (str.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
          return this.columnNameList.IndexOf((object) str);
      }
      return -1;
    }
  }

  /// <summary>
  /// Keeps sources in its own list in insertion order, and in a map keyed by the lower-cased
  /// invariant form of each name. List positions become each source's Index.
  /// </summary>
  internal class DataSourceCollection : System.Collections.CollectionBase
  {
    private System.Collections.IList list = (System.Collections.IList) new System.Collections.ArrayList();
    private System.Collections.IDictionary byName = (System.Collections.IDictionary) new System.Collections.Hashtable();
    private System.Collections.IDictionary parameters;

    
    public object this[string name]
    {
      get
      {
        // Hashtable returns null for a missing key, and the as cast turns any stored value that is
        // not a DataSourceBase into null too. Either way the caller gets null.
        return (object) (this.byName[(object) name.ToLower(CultureInfo.InvariantCulture)] as DataSourceBase);
      }
      set
      {
        // The replacement keeps the old list position, so source order is unchanged. The name must
        // already exist: for an unknown name the map entry is written first, and then list
        // indexing with -1 throws.
        object obj = this[name];
        this.byName[(object) name.ToLower(CultureInfo.InvariantCulture)] = value;
        this.list[this.list.IndexOf(obj)] = value;
      }
    }

    
    public System.Collections.IDictionary Parameters
    {
      get
      {
        // Created on first read as an empty Hashtable.
        if (this.parameters == null)
          this.parameters = (System.Collections.IDictionary) new System.Collections.Hashtable();
        return this.parameters;
      }
    }

    internal DataSourceBase GetByIndex(int index)
    {
      // The position is in insertion order, the same value Add assigns to the source's Index.
      return this.list[index] as DataSourceBase;
    }

    internal void SetByIndex(int index, DataSourceBase value)
    {
      object existing = this.list[index];
      string key = string.Empty;
      // Scans every map entry for the one that refers to the old source by reference; if several
      // do, the last match wins. If none does, the new source is stored under the fallback key set
      // before the loop.
      foreach (System.Collections.DictionaryEntry dictionaryEntry in this.byName)
      {
        if (dictionaryEntry.Value == existing)
          key = (string) dictionaryEntry.Key;
      }
      this.list[index] = (object) value;
      this.byName[(object) key] = (object) value;
    }

    
    public void Remove(string name)
    {
      // An unknown name removes nothing from the map, and removing null from the list changes
      // nothing unless a null was stored.
      string key = name.ToLower(CultureInfo.InvariantCulture);
      object obj = this.byName[(object) key];
      this.byName.Remove((object) key);
      this.list.Remove(obj);
    }

    
    public void Add(string name, object dataSource)
    {
      if (name == null || name.Length == 0)
        name = DataSourceBase.Default;
      // The factory decides the concrete type. A DataTableSource takes its Name from the table's
      // TableName, but the map key still comes from the name passed here.
      DataSourceBase source = (DataSourceBase) DataSourceFactory.Create(name, dataSource);
      this.list.Add((object) source);
      source.Index = this.list.IndexOf((object) source);
      // The list entry and Index are set before this line. Hashtable.Add throws ArgumentException
      // on a duplicate key, so adding "Orders" and then "orders" throws, but the second source has
      // already been appended to the list.
      this.byName.Add((object) name.ToLower(CultureInfo.InvariantCulture), (object) source);
    }

    
    public void Add(object dataSource)
    {
      this.Add((string) null, dataSource);
    }

    
    public int GetDataSourceIndex(string name)
    {
      // An unknown name looks up null, which gives -1 unless a null was stored through the
      // setters.
      return this.list.IndexOf(this.byName[(object) name.ToLower(CultureInfo.InvariantCulture)]);
    }

    
    public bool ContainsName(string name)
    {
      return this.byName.Contains((object) name.ToLower(CultureInfo.InvariantCulture));
    }
  }

  internal class DataSourceFactory
  {
    public static DataSourceBase Create(string name, object data)
    {
      // The checks run in a fixed order. A DataTable is matched by exact type before the interface
      // tests. An array whose elements are all string arrays of two or more is read as name/value
      // pairs before the IList test; other arrays are IList and go to ListSource. IList wins over
      // IDictionary.
      // IEnumerable is the last resort. A null data argument throws NullReferenceException here.
      Type type = data.GetType();
      if (type == typeof (System.Data.DataTable))
        return (DataSourceBase) new DataTableSource(data);
      // Every array implements IList, so name/value pair arrays must be recognised here, before
      // the IList test would send them to ListSource.
      if (DataSourceFactory.IsArray(type) && DataSourceFactory.IsPairArray(data))
        return (DataSourceBase) new ArrayDataSource(name, (object[]) data);
      if (DataSourceFactory.IsList(type))
        return (DataSourceBase) new ListSource(name, (System.Collections.IList) data);
      if (DataSourceFactory.IsListSource(type))
        return (DataSourceBase) new ListSourceAdapter(name, (System.ComponentModel.IListSource) data);
      if (DataSourceFactory.IsDictionary(type))
        return (DataSourceBase) new DictionarySource(name, (System.Collections.IDictionary) data);
      if (DataSourceFactory.IsArray(type))
        return (DataSourceBase) new ArrayDataSource(name, (object[]) data);
      if (DataSourceFactory.IsEnumerable(type))
        return (DataSourceBase) new ObjectEnumerableSource(name, (System.Collections.IEnumerable) data);
      // Reached only by types that match none of the checks. For example, an int throws
      // NotSupportedException naming System.Int32, while a string passes the IEnumerable test and
      // becomes an enumerable source over its characters.
      throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), (object) ("data source of type " + type.FullName)));
    }

    private static bool IsArray(Type type)
    {
      return type.IsArray;
    }

    private static bool IsPairArray(object data)
    {
      object[] items = data as object[];
      // The as cast yields null for value-type arrays such as int[], so they are not pair arrays.
      // A string[][] passes through array covariance: { {"Qty","5"}, {"Unit","kg"} } qualifies,
      // but an empty array does not.
      return items != null && items.Length > 0 && Array.TrueForAll<object>(items, item => item is string[] pair && pair.Length >= 2);
    }

    private static bool IsDictionary(Type type)
    {
      // GetInterfaces lists every interface the type implements, including inherited ones.
      // Hashtable therefore matches here, and the same holds for the other three checks.
      return Array.IndexOf<Type>(type.GetInterfaces(), typeof (System.Collections.IDictionary)) != -1;
    }

    private static bool IsListSource(Type type)
    {
      return Array.IndexOf<Type>(type.GetInterfaces(), typeof (System.ComponentModel.IListSource)) != -1;
    }

    private static bool IsEnumerable(Type type)
    {
      return Array.IndexOf<Type>(type.GetInterfaces(), typeof (System.Collections.IEnumerable)) != -1;
    }

    private static bool IsList(Type type)
    {
      return Array.IndexOf<Type>(type.GetInterfaces(), typeof (System.Collections.IList)) != -1;
    }
  }

  internal class DataTableSource : RowBasedSource
  {
    private System.Data.DataTable table;

    /// <summary>
    /// The base name comes from the table's TableName, not from the name the factory received.
    /// </summary>
    public DataTableSource(object source) : base(((System.Data.DataTable) source).TableName)
    {
      this.table = (System.Data.DataTable) source;
      // Names are filled before types, because ColumnTypes takes its length from the name count on
      // first read.
      foreach (System.Data.DataColumn column in this.table.Columns)
        this.ColumnNames.Add((object) column.ColumnName);
      foreach (System.Data.DataColumn column in this.table.Columns)
        this.ColumnTypes[this.GetColumnIndex(column.ColumnName)] = column.DataType;
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      // The row must be a DataRow from this table. It is read by column position, which matches
      // the order of ColumnNames.
      return ((System.Data.DataRow) row)[columnIndex];
    }

    
    public override object this[int rowIndex]
    {
      get
      {
        return (object) this.table.Rows[rowIndex];
      }
    }

    
    public override int RowCount
    {
      get
      {
        return this.table.Rows.Count;
      }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      // Enumerates the table's Rows, so each item is a DataRow that GetValue accepts.
      return this.table.Rows.GetEnumerator();
    }
  }

  internal class ObjectEnumerableSource : DataSourceBase
  {
    private System.Collections.IEnumerable data;
    private System.Reflection.PropertyInfo[] properties;

    public ObjectEnumerableSource(string name, System.Collections.IEnumerable data) : base(name)
    {
      this.data = data;
      bool flag = true;
      object first = (object) null;
      // Reads only the first item: after one pass, the update step sets flag to false and the loop
      // stops. An empty sequence leaves first null, and the next line then throws.
      for (System.Collections.IEnumerator enumerator = data.GetEnumerator(); flag && enumerator.MoveNext(); flag = false)
        first = enumerator.Current;
      // Columns are the public properties of the first item's runtime type. Every later item must
      // have those properties for GetValue to work.
      this.properties = first.GetType().GetProperties();
      for (int index = 0; index < this.properties.Length; ++index)
        this.ColumnNames.Add((object) this.properties[index].Name);
      int index1 = 0;
      while (index1 < this.properties.Length)
      {
        // Types are filled in the same order as names, so ColumnTypes[i] is the type of
        // ColumnNames[i].
        this.ColumnTypes[index1] = this.properties[index1].PropertyType;
        ++index1;
      }
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      // Reads the property through reflection, passing null index arguments.
      return this.properties[columnIndex].GetValue(row, (object[]) null);
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      // Each call starts a new enumeration of the wrapped sequence, separate from the one the
      // constructor used to read the first item.
      return this.data.GetEnumerator();
    }
  }

  internal class ListSource : RowBasedSource
  {
    private System.Reflection.PropertyInfo[] properties;
    private System.Collections.IList list;

    public ListSource(string name, System.Collections.IList source) : base(name)
    {
      this.list = source;
      // The schema comes from item 0, so the list must have at least one item; an empty list
      // throws here. Later items are read through the same PropertyInfo objects.
      this.properties = this.list[0].GetType().GetProperties();
      for (int index = 0; index < this.properties.Length; ++index)
        this.ColumnNames.Add((object) this.properties[index].Name);
      int index1 = 0;
      while (index1 < this.properties.Length)
      {
        this.ColumnTypes[index1] = this.properties[index1].PropertyType;
        ++index1;
      }
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      return this.properties[columnIndex].GetValue(row, (object[]) null);
    }

    
    public override object this[int rowIndex]
    {
      get
      {
        // Rows are the list items themselves, and GetValue reads their properties.
        return this.list[rowIndex];
      }
    }

    
    public override int RowCount
    {
      get
      {
        return this.list.Count;
      }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      return this.list.GetEnumerator();
    }
  }

  internal class ListSourceAdapter : RowBasedSource
  {
    private ListSource inner;

    public ListSourceAdapter(string name, System.ComponentModel.IListSource data) : base(name)
    {
      // GetList supplies the list. The inner ListSource reads the schema, so the same
      // non-empty-list rule applies.
      this.inner = new ListSource(name, data.GetList());
      // Assigning the protected fields directly bypasses the lazy getters, so the adapter and its
      // inner source share one names list and one types array.
      this.columnNameList = this.inner.ColumnNames;
      this.columnTypeArray = this.inner.ColumnTypes;
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      return this.inner.GetValue(row, columnIndex);
    }

    
    public override object this[int rowIndex]
    {
      get
      {
        return this.inner[rowIndex];
      }
    }

    
    public override int RowCount
    {
      get
      {
        return this.inner.RowCount;
      }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      return this.inner.GetEnumerator();
    }
  }

  internal class ArrayDataSource : DataSourceBase
  {
    private object[] data;

    /// <summary>
    /// Each element must be a string[] with the column name at [0] and the value at [1]; any other
    /// element fails the cast in the foreach. For example, {"Qty","5"} and {"Unit","kg"} give the
    /// columns Qty and Unit.
    /// </summary>
    public ArrayDataSource(string name, object[] data) : base(name)
    {
      this.data = data;
      foreach (string[] strArray in data)
        this.ColumnNames.Add((object) strArray[0]);
      int index1 = 0;
      foreach (string[] strArray in data)
      {
        // Type is taken from the value string itself, so every column reports String, and a null
        // value throws.
        this.ColumnTypes[index1] = strArray[1].GetType();
        ++index1;
      }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      // The whole array forms a single row. The enumerator yields it once.
      return new ArrayDataSource.ArrayEnumerator(this.data);
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      // The row is the data array returned by ArrayEnumerator.Current. columnIndex picks the pair
      // and [1] its value, so column 1 in the example above returns "kg".
      return ((string[]) ((object[]) row)[columnIndex])[1];
    }

    private class ArrayEnumerator : System.Collections.IEnumerator
    {
      private object[] data;
      private int position = -1;

      public ArrayEnumerator(object[] data)
      {
        this.data = data;
        this.Reset();
      }

      public void Reset()
      {
        this.position = -1;
      }

      public object Current
      {
        get
        {
          return (object) this.data;
        }
      }

      /// <summary>
      /// Starting from -1, the first call moves to 0 and returns true, and every later call returns
      /// false. Current ignores position and always returns the whole array.
      /// </summary>
      public bool MoveNext()
      {
        ++this.position;
        if (this.position > 0)
          return false;
        return true;
      }
    }
  }

  internal class DictionarySource : DataSourceBase
  {
    private System.Collections.IDictionary dictionary;

    public DictionarySource(string name, System.Collections.IDictionary source) : base(name)
    {
      this.dictionary = source;
      // Each key's ToString becomes one column name, in the order the dictionary enumerates its
      // keys.
      foreach (object key in source.Keys)
        this.ColumnNames.Add((object) key.ToString());
      int index = 0;
      while (index < this.ColumnTypes.Length)
      {
        // Values are looked up by the string name, not the original key. A non-string key or a
        // null value therefore leaves nothing to call GetType on and throws. For example, a
        // Hashtable holding "Total" mapped to 12.5 gives a Total column of type Double.
        this.ColumnTypes[index] = source[this.ColumnNames[index]].GetType();
        ++index;
      }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      return new DictionarySource.DictionaryEnumerator(this.dictionary);
    }

    
    public override object GetValue(object row, int columnIndex)
    {
      // The row argument is ignored. The single row is the dictionary itself, read by column name.
      string index = (string) this.ColumnNames[columnIndex];
      return this.dictionary[(object) index];
    }

    private class DictionaryEnumerator : System.Collections.IEnumerator
    {
      private int position;
      private System.Collections.IDictionary dictionary;

      public DictionaryEnumerator(System.Collections.IDictionary dict)
      {
        this.dictionary = dict;
        this.Reset();
      }

      public void Reset()
      {
        this.position = -1;
      }

      public object Current
      {
        get
        {
          return (object) this.dictionary;
        }
      }

      /// <summary>
      /// Yields exactly one item, the dictionary, in the same way ArrayEnumerator yields its array.
      /// </summary>
      public bool MoveNext()
      {
        ++this.position;
        if (this.position > 0)
          return false;
        return true;
      }
    }
  }

  /// <summary>
  /// Adds random access by row index and a row count to DataSourceBase. GetColumnValues uses that
  /// access to read the row at CurrentRow.
  /// </summary>
  internal abstract class RowBasedSource : DataSourceBase
  {
    
    public abstract object this[int rowIndex]
    {
      get;
    }

    
    public abstract int RowCount
    {
      get;
    }

    public RowBasedSource(string name) : base(name)
    {
    }

    
    public override bool IsRandomAccess
    {
      get
      {
        return true;
      }
    }

    /// <exclude/>
    public System.Collections.IDictionary GetColumnValues(DataSourceCollection dsc)
    {
      System.Collections.IDictionary dictionary;
      // The parent is found by ParentIndex in the collection and must be a RowBasedSource, or the
      // cast throws. Its map is built recursively and copied, so a chain of parents contributes
      // their values all the way up.
      if (this.ParentIndex != -1)
        dictionary = (System.Collections.IDictionary) new System.Collections.Hashtable(((RowBasedSource) (object) dsc.GetByIndex(this.ParentIndex)).GetColumnValues(dsc));
      else
        dictionary = (System.Collections.IDictionary) new System.Collections.Hashtable();
      for (int index = 0; index < this.columnNameList.Count; ++index)
        dictionary.Add(this.ColumnNames[index], this.GetValue((object) this[this.CurrentRow], index));
      return dictionary;
    }
  }
}
