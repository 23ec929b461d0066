/*
 * Holds a BIFF workbook's sheets and its workbook-wide tables, and writes or reads the whole
 * workbook through the "Workbook" stream of a compound document. Sheets are tracked twice: in a
 * combined list and a name-keyed dictionary, and in a per-type list and dictionary for worksheets
 * or chart sheets. Most sheet operations take one shared lock. Adding or removing a worksheet
 * raises SheetNameChanged, and renames must be reported through OnSheetNameChanged so the
 * dictionary keys stay in step. Two counters drive naming: one hands out sheet Index values and
 * one supplies the numeric suffix of default names. Formatting tables are created lazily on first
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  /// <summary>
  /// Represents a collection of worksheets and
  /// defines global document properties.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class Workbook3: ISheetNameProvider
  {
    #region [Public Fields]

    /// <summary>
    /// Information Culture for the Book
    /// </summary>
    public CultureInfo CultureInfo = CultureInfo.InvariantCulture;

    public string WriteAccess = "";

    /// <summary>
    /// Name of the File
    /// </summary>
    public string Name = "Book1";

    /// <summary>
    /// Protection of the Workbook (Password protection)
    /// </summary>
    public bool Protect;

    /// <summary>
    /// Protection of the Windows of Workbook
    /// </summary>
    public bool WindowProtect;

    /// <summary>
    /// Workbook is Read Only (true or false)
    /// </summary>
    public bool ReadOnly;

    /// <summary>
    /// Path of the File
    /// </summary>
    public string Path = String.Empty;

    #endregion [Public Fields]

    #region [Private Consts and Fields]
    /// <summary>
    /// Changed only through the FileFormat setter, which accepts only Excel7 or WorkbookNormal.
    /// </summary>
    private FileFormat fileFormat = FileFormat.WorkbookNormal;
    internal string codeName = "ThisWorkbook";
    private string defaultSheetName = "Sheet";
    /// <summary>
    /// Next Index to give a new sheet; worksheets and chart sheets draw from it. CreateSheet
    /// advances it for unseen names, AddChart advances it after use, and RebuildDefaultSheetNumber
    /// resets it to the highest remaining Index plus one.
    /// </summary>
    private int sheetNameIndex = 1;
    /// <summary>
    /// Numeric suffix for the next default worksheet name; with prefix "Sheet" and value 3 the next
    /// default name is "Sheet3".
    /// </summary>
    private int defaultSheetNameNumber = 1;
    /// <summary>
    /// Guards the sheet lists, the dictionaries and both counters.
    /// </summary>
    private readonly object sheetLock = new object();
    /// <summary>
    /// Worksheets and chart sheets in the order they were added; the dictionary below maps each of
    /// them by name, and the typed lists and dictionaries mirror it per kind, so every add and
    /// remove must touch all matching collections.
    /// </summary>
    private readonly IList<Worksheet3> sheetCollection = new List<Worksheet3>();
    private readonly IList<ChartSheet> charts = new List<ChartSheet>();
    private readonly IList<Worksheet4> worksheets = new List<Worksheet4>();
    private readonly IDictionary<string, Worksheet3> sheets = new Dictionary<string, Worksheet3>();
    private readonly IDictionary<string, ChartSheet> chartSheets = new Dictionary<string, ChartSheet>();
    private readonly IDictionary<string, Worksheet4> worksheetSheets = new Dictionary<string, Worksheet4>();
    private readonly ArrayList windows = new ArrayList();
    private readonly SortedList names = new SortedList();

    private StyleCollection sharedStrings;
    private BiffIndexMapper pictures;
    private FormatCache fontTable;
    private NumberFormatTable numberFormatTable;
    private StyleTable xfTable;
    private RecordStore styles;
    private ExternalReferenceManager context;
    private DisplayDrawingObjects displayDrawingObjects;
    internal BiffRecord biffSerializer;
    private DrawingGroup options;
    private ImageTable properties;
    private bool readOnlyRecommended;
    private string password;
    private string writePassword;
    private bool rightToleft;
    #endregion [Private Consts and Fields]

    #region [Constructor]
    public Workbook3()
    {
      // The code page starts at 0 until SetCodePageName stores a name hash.
      this.CodePage = 0;
      this.ReadOnlyRecommended = false;
    }
    #endregion [Constructor]

    #region [Public Methods]

    /// <summary>
    /// Composes every record of the workbook into the given stream, with the record manager chosen
    /// by FileFormat and a context that points at this instance. The stream is left open.
    /// </summary>
    public void Save(Stream workbookStream)
    {
      Composer composer = new Composer(new BiffWorkbookWriter());
      WorkbookContext context = new WorkbookContext(null) { Workbook = this };
      composer.Compose(RecordManager.GetManager(FileFormat, workbookStream), context);
    }

    /// <summary>
    /// Sets Name and Path from the URI, builds an in-memory compound storage, writes the records
    /// into its "Workbook" stream, then copies the storage to the caller's stream.
    /// </summary>
    public void SaveToStream(Stream stream, Uri uri)
    {
      GC.Collect(GC.MaxGeneration);
      GrapeCity.CompoundDocument.IStorage store = GrapeCity.CompoundDocument.Storage.CreateStorage();
      Stream workbookStream = null;

      // A relative URI is used as its text, so "reports/sales.xls" gives Name "sales" and Path
      // "reports"; an absolute URI uses its unescaped path.
      string fullPath = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) : uri.ToString();

      this.Name = System.IO.Path.GetFileNameWithoutExtension(fullPath);
      this.Path = System.IO.Path.GetDirectoryName(fullPath);

      // If creating the stream throws, an existing "Workbook" stream is opened instead; only when
      // that also fails does an ApplicationException wrap the first exception.
      try
      {
        workbookStream = store.CreateStream("Workbook");
      }
      catch(Exception ex)
      {
        try
        {
          workbookStream = store.OpenStream("Workbook");
        }
        catch
        {
        }

        if(workbookStream == null)
        {
          throw new ApplicationException(
              String.Format(
                  CultureInfo.InvariantCulture,
                  ResourceStrings.GetString("FileFormatError"),
                  "workbook stream"), ex);
        }
      }

      Save(workbookStream);

      // Runs after Save so the copied storage already holds the composed records.
      store.WriteToStream(stream);
    }

    /// <summary>
    /// Like SaveToStream, but the storage is bound to the file itself. Name and Path are set before
    /// Save so composition sees them.
    /// </summary>
    public void SaveAs(string filename)
    {
      GC.Collect(GC.MaxGeneration);
      this.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
      this.Path = System.IO.Path.GetDirectoryName(filename);

      GrapeCity.CompoundDocument.IStorage store = GrapeCity.CompoundDocument.Storage.CreateStorage(filename);
      Stream workbookStream = null;

      try
      {
        workbookStream = store.CreateStream("Workbook");
      }
      catch(Exception ex)
      {
        try
        {
          workbookStream = store.OpenStream("Workbook");
        }
        catch
        {
        }

        if(workbookStream == null)
        {
          throw new ApplicationException(
              String.Format(
                  CultureInfo.InvariantCulture,
                  ResourceStrings.GetString("FileFormatError"),
                  "workbook stream"), ex);
        }
      }

      Save(workbookStream);

      // The storage is closed only after Save has written all records into its stream.
      store.Close();
    }

    /// <summary>
    /// Opens an specified existing file
    /// </summary>
    public static Workbook3 Open(string filename, bool readOnly)
    {
      // Reads the "Workbook" stream of an existing compound file into a new Workbook3 through a
      // WorkbookContext.
      GrapeCity.CompoundDocument.IStorage store = GrapeCity.CompoundDocument.Storage.OpenStorage(filename, readOnly);
      Stream stream = store.OpenStream("Workbook");
      WorkbookReader reader = new WorkbookReader(new WorkbookLoaderBase());
      WorkbookContext context = new WorkbookContext(null);

      context.Workbook = new Workbook3();
      context.Workbook.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
      bool runtime = true;
      // The three tables are created here by their lazy getters and switched to runtime
      // optimization before any record is read into them.
      context.Workbook.NumberFormatTable.RuntimeOptimization = runtime;
      context.Workbook.XfTable.RuntimeOptimization = runtime;
      context.Workbook.FontTable.RuntimeOptimization = runtime;

      reader.Read(RecordManager.GetManager(FileFormat.WorkbookNormal, stream), context);
      store.Close();

      // These are set after reading, so they override anything the reader stored in the same
      // fields.
      context.Workbook.ReadOnly = readOnly;
      context.Workbook.Path = System.IO.Path.GetDirectoryName(filename);
      context.Workbook.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
      return context.Workbook;
    }
    #endregion [Public Methods]

    #region [Public Properties]

    public FileFormat FileFormat
    {
      get
      {
        return this.fileFormat;
      }
      set
      {
        // Any other format is rejected with an ArgumentException, and the current format is kept.
        if(value == FileFormat.Excel7 || value == FileFormat.WorkbookNormal)
        {
          this.fileFormat = value;
          return;
        }

        throw new ArgumentException(
            String.Format(
              CultureInfo.InvariantCulture,
              ResourceStrings.GetString("UnsupportedBiff"),
              "setting file format")
            );
      }
    }

    internal StyleCollection SharedStrings
    {
      get
      {
        if(this.sharedStrings == null)
        {
          // Created on first access and bound to this workbook.
          this.sharedStrings = new StyleCollection(this);
        }

        return this.sharedStrings;
      }
    }

    internal string DefaultSheetPrefix
    {
      get
      {
        return this.defaultSheetName;
      }
      set
      {
        // Null or empty values are ignored, so default names always keep a non-empty prefix.
        if(!String.IsNullOrEmpty(value))
        {
          this.defaultSheetName = value;
        }
      }
    }

    /// <summary>
    /// Live list holding both worksheets and chart sheets; Charts and Worksheets each hold one
    /// kind.
    /// </summary>
    public IList<Worksheet3> Sheets
    {
      get
      {
        return this.sheetCollection;
      }
    }

    internal IList<ChartSheet> Charts
    {
      get
      {
        return this.charts;
      }
    }

    public IList<Worksheet4> Worksheets
    {
      get
      {
        return this.worksheets;
      }
    }

    private IDictionary<string, Worksheet3> SheetDictionary
    {
      get
      {
        return this.sheets;
      }
    }

    private IDictionary<string, ChartSheet> ChartDictionary
    {
      get
      {
        return this.chartSheets;
      }
    }

    private IDictionary<string, Worksheet4> WorksheetDictionary
    {
      get
      {
        return this.worksheetSheets;
      }
    }

    #endregion [Public Properties]

    #region [Public Methods]
    /// <summary>
    /// The generated default name, such as "Sheet1", is not equal to the bare prefix, so it goes
    /// through GetNextName like any explicit name.
    /// </summary>
    public Worksheet4 AddWorksheet()
    {
      return this.AddWorksheet(GetDefaultName());
    }

    /// <summary>
    /// A null or empty name, or one equal to the prefix, gets a default name, for example "Sheet"
    /// with order 4 gives "Sheet4". Any other name goes through GetNextName to avoid clashing with
    /// existing sheets.
    /// </summary>
    public Worksheet4 AddWorksheet(string name, int? order)
    {
      lock(this.sheetLock)
      {
        string sheetName;
        if (string.IsNullOrEmpty(name) || (name == this.defaultSheetName))
        {
          sheetName = GetDefaultName(order);
        }
        else
        {
          sheetName = GetNextName(name);
        }

        // CreateSheet keeps the Index of an existing sheet with the same name, so a replacement
        // holds the old number.
        Worksheet4 sheet = CreateSheet(sheetName);
        // In right-to-left mode each new worksheet gets view settings flagged Arabic.
        if(this.RightToleft)
          sheet.Shapes2.Add(new SheetViewSettings() {Arabic = true });

        // Default names are not checked for clashes, so a sheet with the same name may already
        // exist. It is removed from both lists and its dictionary entries are overwritten, which
        // moves the replacement to the end of the lists.
        if(SheetDictionary.ContainsKey(sheetName))
        {
          this.sheetCollection.Remove(SheetDictionary[sheetName]);
        }

        this.sheetCollection.Add(sheet);
        SheetDictionary[sheet.Name] = sheet;
        if(this.WorksheetDictionary.ContainsKey(sheetName))
        {
          this.worksheets.Remove(this.WorksheetDictionary[sheetName]);
        }

        this.worksheets.Add(sheet);
        this.WorksheetDictionary[sheet.Name] = sheet;

        // A null old name signals that a sheet was added.
        RaiseSheetNameChanged(new NameChangedEventArgs(null, sheet.Name));

        return sheet;
      }
    }

    public Worksheet4 AddWorksheet(string name)
    {
      return this.AddWorksheet(name, null);
    }

    /// <summary>
    /// Without an order, the counter is used and then advanced; for example 3 gives "Sheet3" and
    /// leaves 4. It restarts at 1 whenever there are no worksheets. An explicit order is used as is
    /// and leaves the counter untouched.
    /// </summary>
    private string GetDefaultName(int? order = null)
    {
      int index;
      if (!order.HasValue)
      {
        if (this.Worksheets.Count == 0)
        {
          this.defaultSheetNameNumber = 1;
        }

        index = this.defaultSheetNameNumber;
        this.defaultSheetNameNumber++;
      }
      else
      {
        index = order.Value;
      }
      return string.Format(CultureInfo, "{0}{1}", this.defaultSheetName, index);
    }

    /// <summary>
    /// Create a worksheet
    /// </summary>
    /// <param name="name">name of the worksheet</param>
    /// <returns>A worksheet</returns>
    private Worksheet4 CreateSheet(string name)
    {
      // An unseen name consumes the next sheet index; a name already in the dictionary reuses that
      // sheet's Index.
      int index;
      if (!SheetDictionary.ContainsKey(name))
      {
        index = this.sheetNameIndex++;
      }
      else
      {
        index = SheetDictionary[name].Index;
      }

      return new Worksheet4(this, index, name);
    }

    /// <summary>
    /// The chart name and Index both come from the shared counter; with counter 5 the chart is
    /// "Chart5" with Index 5. Dictionary.Add throws if that name is already taken. The chart joins
    /// Sheets but not Worksheets.
    /// </summary>
    internal ChartSheet AddChart()
    {
      lock(this.sheetLock)
      {
        ChartSheet chartSheet = new ChartSheet(this, this.sheetNameIndex, string.Format(CultureInfo, "Chart{0}", this.sheetNameIndex));
        this.charts.Add(chartSheet);
        this.chartSheets.Add(chartSheet.Name, chartSheet);
        this.sheetCollection.Add(chartSheet);
        this.SheetDictionary.Add(chartSheet.Name, chartSheet);
        this.sheetNameIndex++;

        RaiseSheetNameChanged(new NameChangedEventArgs(null, chartSheet.Name));

        return chartSheet;
      }
    }

    /// <summary>
    /// Re-keys the entry under oldName in each of the three dictionaries; the lists hold references
    /// and need no change. A dictionary without oldName is skipped, and an existing newName entry
    /// is overwritten.
    /// </summary>
    public void OnSheetNameChanged(string oldName, string newName)
    {
      lock(this.sheetLock)
      {
        Worksheet4 ws;
        if(this.worksheetSheets.TryGetValue(oldName, out ws))
        {
          this.worksheetSheets.Remove(oldName);
          this.worksheetSheets[newName] = ws;
        }

        ChartSheet cs;
        if(this.chartSheets.TryGetValue(oldName, out cs))
        {
          this.chartSheets.Remove(oldName);
          this.chartSheets[newName] = cs;
        }

        Worksheet3 wbc;
        if(this.SheetDictionary.TryGetValue(oldName, out wbc))
        {
          this.SheetDictionary.Remove(oldName);
          this.SheetDictionary[newName] = wbc;
        }
      }
    }

    /// <summary>
    /// Linear scan of the worksheet list returning the first match, while GetWorksheetByNames uses
    /// the dictionary; both agree only while renames are reported through OnSheetNameChanged.
    /// </summary>
    public Worksheet4 GetWorksheet(string name)
    {
      lock(this.sheetLock)
      {
        foreach(Worksheet4 ws in this.Worksheets)
        {
          if(ws.Name == name)
          {
            return ws;
          }
        }

        return null;
      }
    }

    public Worksheet4 GetWorksheetByNames(string name)
    {
      lock(this.sheetLock)
      {
        Worksheet4 ws;
        if(this.worksheetSheets.TryGetValue(name, out ws))
        {
          return ws;
        }

        return null;
      }
    }

    internal ChartSheet FindChart(string name)
    {
      lock(this.sheetLock)
      {
        foreach(ChartSheet ch in this.charts)
        {
          if(ch.Name == name)
          {
            return ch;
          }
        }

        return null;
      }
    }

    internal ChartSheet GetChartByName(string name)
    {
      lock(this.sheetLock)
      {
        ChartSheet cs;
        if(this.chartSheets.TryGetValue(name, out cs))
        {
          return cs;
        }

        return null;
      }
    }

    /// <summary>
    /// Looks up either kind of sheet by name in the combined dictionary, returning null when the
    /// name is absent.
    /// </summary>
    public Worksheet3 GetSheetByNames(string name)
    {
      lock(this.sheetLock)
      {
        Worksheet3 wsb;
        if(SheetDictionary.TryGetValue(name, out wsb))
        {
          return wsb;
        }

        return null;
      }
    }

    /// <summary>
    /// Removes the worksheet from all four collections and raises SheetNameChanged with a null new
    /// name; the counters are not recomputed here.
    /// </summary>
    private void RemoveSheet(Worksheet4 sheet)
    {
      lock(this.sheetLock)
      {
        this.worksheets.Remove(sheet);
        this.worksheetSheets.Remove(sheet.Name);
        this.sheetCollection.Remove(sheet);
        this.SheetDictionary.Remove(sheet.Name);
        RaiseSheetNameChanged(new NameChangedEventArgs(sheet.Name, null));
      }
    }

    internal void RemoveAllWorksheets()
    {
      lock(this.sheetLock)
      {
        // Iterates backwards because RemoveSheet shrinks the Worksheets list. Chart sheets stay in
        // Sheets.
        for (int i = this.Worksheets.Count - 1; i >= 0; i--)
        {
          this.RemoveSheet(this.Worksheets[i]);
        }
      }
      // Both counters are recomputed from the sheets that remain, which are chart sheets only.
      RebuildDefaultSheetNumber();
      UpdateNextSheetNumber();
    }

    /// <summary>
    /// Removes the chart from all four of its collections; unlike RemoveSheet it raises no event.
    /// </summary>
    internal void RemoveChart(ChartSheet sheet)
    {
      lock(this.sheetLock)
      {
        this.charts.Remove(sheet);
        this.chartSheets.Remove(sheet.Name);
        this.sheetCollection.Remove(sheet);
        this.SheetDictionary.Remove(sheet.Name);
      }
    }

    private void RebuildDefaultSheetNumber()
    {
      lock (this.sheetLock)
      {
        if (this.Sheets.Count == 0)
        {
          this.sheetNameIndex = 1;
          return;
        }
        // With remaining indices 2 and 7 the next index becomes 8.
        int maxSheetNumber = this.Sheets.Select((x) => x.Index).Max();
        this.sheetNameIndex = maxSheetNumber + 1;
      }
    }

    /// <summary>
    /// Sets the next default suffix to one past the highest suffix among names made of the prefix
    /// and digits; Sheet1, Sheet4 and Chart3 give 5. When no name matches, the suffix restarts at
    /// 1.
    /// </summary>
    internal void UpdateNextSheetNumber()
    {
      lock(this.sheetLock)
      {
        if(this.Sheets.Count == 0)
        {
          this.defaultSheetNameNumber = 1;
          return;
        }

        Regex regExp = new Regex("^" + this.defaultSheetName + "\\d+$");
        var sheetNumbers = this.Sheets.Where(x => regExp.IsMatch(x.Name)).Select(GetSheetNumber);
        this.defaultSheetNameNumber = sheetNumbers.Any() ? sheetNumbers.Max() + 1 : 1;
      }
    }

    /// <summary>
    /// Picks a free name from a requested one. With "Data1" and "Data3" present, "Data" yields
    /// "Data4". With only "Data" present, that sheet is renamed "Data1" and "Data2" is returned.
    /// Otherwise the name is returned unchanged.
    /// </summary>
    private string GetNextName(string name)
    {
      lock (this.sheetLock)
      {
        Regex regExp = new Regex("^" + Regex.Escape(name) + "\\d+$");
        var namedSheets = this.Sheets.Where(x => regExp.IsMatch(x.Name)).ToList();
        if (namedSheets.Any())
        {
          var highestSheet = namedSheets.Max(x => int.Parse(x.Name.Substring(name.Length)));
          return name + (highestSheet + 1).ToString();
        }
        else
        {
          var conflictingName = this.Sheets.FirstOrDefault(x => x.Name == name);
          if (conflictingName != null)
          {
            conflictingName.Name = conflictingName.Name + "1";
            return name + "2";
          }
          else
          {
            return name;
          }
        }
      }
    }

    internal void SetCodePageName(string name)
    {
      // Null or empty names give code page 0; anything else stores the hash computed by
      // Worksheet3.ComputeNameHash.
      this.CodePage = string.IsNullOrEmpty(name) ? (ushort)0 : Worksheet3.ComputeNameHash(name);
    }

    /// <summary>
    /// Strips the prefix and parses the rest, so "Sheet12" gives 12; text that does not parse gives
    /// 0.
    /// </summary>
    private int GetSheetNumber(Worksheet3 sheet)
    {
      int result;
      if (!Int32.TryParse(sheet.Name.Substring(defaultSheetName.Length), out result))
      {
        return 0;
      }
      return result;
    }

    /// <summary>
    /// Leaves only the named sheet selected. Every other sheet has all its view settings
    /// deselected. The named sheet gets a new selected view when it has none, or has its first view
    /// selected when none is selected. An unknown name leaves every sheet deselected.
    /// </summary>
    internal void SelectSheet(string name)
    {
      lock (this.sheetLock)
      {
        foreach (Worksheet3 sheet in this.Sheets)
        {
          if (sheet.Name == name)
          {
            // if no selected sheet, select this sheet
            if (sheet.Shapes2.Count == 0)
            {
              SheetViewSettings viewSettings = new SheetViewSettings();
              viewSettings.Selected = true;
              sheet.Shapes2.Add(viewSettings);
              continue;
            }

            if (sheet.Shapes2.All((x) => x.Selected == false))
            {
              sheet.Shapes2[0].Selected = true;
            }
          }
          else
          {
            foreach (SheetViewSettings windowOption in sheet.Shapes2)
            {
              windowOption.Selected = false;
            }
          }
        }
      }
    }

    #endregion [Public Methods]

    #region [Internal Methods]
    internal BiffIndexMapper Pictures
    {
      get
      {
        // Created on first access.
        if(this.pictures == null)
        {
          this.pictures = new BiffIndexMapper();
        }

        return this.pictures;
      }
    }

    public FormatCache FontTable
    {
      get
      {
        if(this.fontTable == null)
        {
          // Created on first access and bound to this workbook.
          this.fontTable = new FormatCache(this);
        }

        return this.fontTable;
      }
    }

    public NumberFormatTable NumberFormatTable
    {
      get
      {
        if(this.numberFormatTable == null)
        {
          this.numberFormatTable = new NumberFormatTable();
        }

        return this.numberFormatTable;
      }
    }

    public StyleTable XfTable
    {
      get
      {
        if(this.xfTable == null)
        {
          this.xfTable = new StyleTable(this);
        }

        return this.xfTable;
      }
    }

    internal RecordStore Styles
    {
      get
      {
        if(this.styles == null)
        {
          this.styles = new RecordStore();
        }

        return this.styles;
      }
    }

    /// <summary>
    /// Live list returned by reference, so callers change the workbook's window list directly.
    /// </summary>
    public ArrayList Windows
    {
      get
      {
        return this.windows;
      }
    }

    internal ExternalReferenceManager Context
    {
      get
      {
        return this.context;
      }
      set
      {
        this.context = value;
      }
    }

    /// <summary>
    /// A SortedList, so entries are kept ordered by key.
    /// </summary>
    public SortedList Names
    {
      get
      {
        return this.names;
      }
    }

    internal DisplayDrawingObjects DrawingObjectsDisplay
    {
      get
      {
        return this.displayDrawingObjects;
      }
      set
      {
        this.displayDrawingObjects = value;
      }
    }

    #endregion [Internal Methods]

    /// <summary>
    /// Looks up the format item by its format string and passes its Index to each worksheet; chart
    /// sheets are not visited.
    /// </summary>
    public void DeleteNumberFormat(string format)
    {
      NumberFormatItem nf = this.NumberFormatTable[format];
      foreach(Worksheet4 worksheet in this.Worksheets)
      {
        worksheet.DeleteNumberFormat(nf.Index);
      }
    }

    internal void RaiseSheetNameChanged(NameChangedEventArgs e)
    {
      // Does nothing when no handler is attached.
      SheetNameChanged?.Invoke(this, e);
    }

    internal void RaiseNameChanged(NameChangedEventArgs e)
    {
      NameNameChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Returns a snapshot of names in Sheets order, worksheets and chart sheets alike, read without
    /// taking the sheet lock.
    /// </summary>
    string[] ISheetNameProvider.SheetNames
    {
      get
      {
        string[] a = new string[Sheets.Count];
        for(int i = 0; i < Sheets.Count; i++)
        {
          a[i] = Sheets[i].Name;
        }

        return a;
      }
    }

    #region [Events]
    /// <summary>
    /// Raised with a null old name when a sheet is added and a null new name when a worksheet is
    /// removed.
    /// </summary>
    public event EventHandler<NameChangedEventArgs> SheetNameChanged;

    public event EventHandler<NameChangedEventArgs> NameNameChanged;
    #endregion [Events]

    internal DrawingGroup Options
    {
      get
      {
        return this.options;
      }
      set
      {
        this.options = value;
      }
    }

    internal ImageTable Properties
    {
      get
      {
        // Created on first access.
        if(this.properties == null)
        {
          this.properties = new ImageTable();
        }

        return properties;
      }
    }

    public bool ReadOnlyRecommended
    {
      get { return readOnlyRecommended; }
      set { readOnlyRecommended = value; }
    }

    public string Password
    {
      get { return password; }
      set { password = value; }
    }

    public string WritePassword
    {
      get { return writePassword; }
      set { writePassword = value; }
    }

    public bool RightToleft
    {
        get { return rightToleft; }
        set { rightToleft = value; }
    }

    /// <summary>
    /// Set only by the constructor and SetCodePageName.
    /// </summary>
    internal ushort CodePage { get; private set; }
  }
}
