/*
 * Holds the in-memory model of a BIFF workbook. SheetData carries settings shared by worksheets
 * and chart sheets, StorageOfUnrecognizedRecords keeps raw records grouped under a lastKnown
 * record id, and WorkbookData owns the sheets plus lazily built colour, font, number format, XF
 * and style tables. Open runs a read director over the compound file's "Workbook" stream, and the
 * save methods run a composer into that stream. Sheets live both in ordered lists and in
 * name-keyed dictionaries, which the add, delete and rename paths update together under one lock.
 * Two counters supply the next sheet index and the next default name number.
 */
using GrapeCity.CompoundDocument;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.SharpCells.Implementation
{
	/// <summary>
	/// Per-sheet state common to worksheets and chart sheets. It keeps a back reference to its
	/// workbook so renames and visibility checks can consult and update workbook-wide data.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SheetData
	{
		protected WorkbookData wb;
		private StorageOfUnrecognizedRecords storage = null;
		internal SheetType type = SheetType.Worksheet;
		internal int index = 0;
		private string name = null;
		internal string codeName = null;
		private string header = null;
		private string footer = null;
		private short hCenter = 0;
		private short vCenter = 0;
		private PageSetupRecord pageSetup = null;
		private int minRow = 0;
		private int maxRow = 0;
		private short minCol = 0;
		private short maxCol = 0;
		private SheetVisibility visible = SheetVisibility.SheetVisible;
		internal bool protectContents = false;
		internal bool protectDrawingObjects = false;
		internal ushort passwordHash = 0;

		/// <summary>
		/// Window entries for this sheet; SetSelectedSheet clears or sets their Selected flags and
		/// may add the first entry.
		/// </summary>
		internal IList<SheetWindow> Windows { get; } = new List<SheetWindow>();

		public SheetData(WorkbookData workbook)
		{
			wb = workbook;
		}

		public WorkbookData Workbook { get { return wb; } }

		internal StorageOfUnrecognizedRecords Storage
		{
			get
			{
				if (storage == null)
				{
					storage = new StorageOfUnrecognizedRecords();
				}
				return storage;
			}
		}

		internal SheetType Type { get { return type; } set { type = value; } }
		public int Index { get { return index; } }
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// On the first assignment oldName is null, so no lookup is re-keyed and only the
				// event reports the new name.
				var oldName = name;
				name = value;
				// The workbook re-keys its name lookups and then raises the event. Changing the
				// field directly would leave the lookups keyed by the old name.
				if (oldName != null)
				{
					wb.OnSheetNameChanged(oldName, name);
				}
				wb.OnSheetNameChanged(new NameChangedEventArgs(oldName, name));
			}
		}

		public string CodeName { get { return codeName; } }
		internal SheetVisibility Visible
		{
			get
			{
				return visible;
			}
			set
			{
				// The model refuses to hide or very-hide a sheet unless at least one sheet in the
				// workbook is still visible. The loop skips this sheet's own current state.
				// Making a sheet visible is always allowed.
				bool hasVisibleSheet = false;
				if (value != SheetVisibility.SheetVisible)
				{
					foreach (SheetData sheet in Workbook.Sheets)
					{
						if (sheet != this && sheet.Visible == SheetVisibility.SheetVisible)
						{
							hasVisibleSheet = true;
						}
					}
				}
				else
				{
					hasVisibleSheet = true;
				}

				if (hasVisibleSheet)
				{
					visible = value;
				}
				else
				{
					// Throwing before the assignment leaves the previous visibility in place.
					throw new ApplicationException(Resources.GetString("Invisible"));
				}
			}
		}

		public SheetData()
		{
		}

		public string Header { get { return header; } set { header = value; } }
		public string Footer { get { return footer; } set { footer = value; } }
		public short HCenter { get { return hCenter; } set { hCenter = value; } }
		public short VCenter { get { return vCenter; } set { vCenter = value; } }

		/// <summary>
		/// Created on first access. Only worksheets get the Landscape and A4 defaults; other sheet
		/// types keep whatever PageSetupRecord starts with.
		/// </summary>
		internal PageSetupRecord PageSetup
		{
			get
			{
				if (pageSetup == null)
				{
					pageSetup = new PageSetupRecord(this);
					if (type == SheetType.Worksheet)
					{
						pageSetup.PageOrientation = PageOrientation.Landscape;
						pageSetup.PaperSize = PaperSize.A4;
					}
				}
				return pageSetup;
			}
		}
		public int MinRow { get { return minRow; } set { minRow = value; } }
		/// <summary>
		/// Values above 65536 are clamped, so setting 70000 stores 65536; smaller values, including
		/// negatives, are stored unchanged.
		/// </summary>
		public int MaxRow { get { return maxRow; } set { maxRow = Math.Min(65536, value); } }
		public short MinCol { get { return minCol; } set { minCol = value; } }
		public short MaxCol { get { return maxCol; } set { maxCol = value; } }
		public bool ProtectContents { get { return protectContents; } }
		public bool ProtectDrawingObjects { get { return protectDrawingObjects; } }

		/// <summary>
		/// Rotates each UTF-8 byte left by its 1-based position within 15 bits, XORs the results
		/// together, then XORs in the byte count and 0xCE4B. For "a" (0x61): rotate by 1 gives
		/// 0xC2, XOR length 1 gives 0xC3, XOR 0xCE4B gives 0xCE88. An empty string gives 0xCE4B.
		/// </summary>
		internal static ushort Hash(string pwd)
		{
			byte[] ascii = Encoding.UTF8.GetBytes(pwd);
			ushort length = (ushort)ascii.Length;
			ushort hash = 0;
			ushort i = 0;
			while (i < length)
			{
				// ascii[i] is read with the old i before ++i runs, so the first byte rotates by 1,
				// the second by 2, and so on.
				ushort rotated = LeftCyclicShift(ascii[i], (ushort)(++i));
				hash ^= rotated;
			}

			hash ^= length;
			hash ^= 0xCE4B;
			return hash;
		}

		/// <summary>
		/// Rotates the low 15 bits left by count and copies bit 15 through unchanged. Example: n =
		/// 0x61, count 1 gives 0xC2. Callers here pass bytes, so bit 15 is always zero.
		/// </summary>
		private static ushort LeftCyclicShift(ushort n, ushort count)
		{
			ushort sign = (ushort)(n & 0x8000);
			return (ushort)(((ushort)((n << count | n >> 15 - count) & 0x7FFF)) | sign);
		}
	}


	/// <summary>
	/// Keeps raw records as lists keyed by a lastKnown record id, so a writer can fetch them again
	/// by that key.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class StorageOfUnrecognizedRecords
	{
		/// <summary>
		/// Holds one record's id, declared size and payload bytes as given; nothing checks that
		/// size matches the data length.
		/// </summary>
		internal class UnrecognizedRecord
		{
			private short size;
			private short id;
			private byte[] data;

			public UnrecognizedRecord(short size, short id, byte[] data)
			{
				this.data = data;
				this.id = id;
				this.size = size;
			}

			public UnrecognizedRecord()
			{
				this.size = 0;
				this.data = null;
				this.id = 0;
			}

			public short Size { get { return size; } set { size = value; } }

			public short Id { get { return id; } set { id = value; } }

			public byte[] Data { get { return data; } set { data = value; } }
		}

		/// <summary>
		/// Maps a boxed short lastKnown id to an ArrayList of UnrecognizedRecord in the order Store
		/// was called.
		/// </summary>
		private Hashtable storage = new Hashtable();

		public StorageOfUnrecognizedRecords()
		{
		}

		/// <summary>
		/// The first record under a key creates its list; later records with the same key are
		/// appended, so duplicates are kept.
		/// </summary>
		public void Store(short id, short size, short lastKnown, byte[] data)
		{
			if (storage[lastKnown] == null)
			{
				storage[lastKnown] = new ArrayList();
			}
			((ArrayList)storage[lastKnown]).Add(new UnrecognizedRecord(size, id, data));
		}

		/// <summary>
		/// The argument is looked up in the same key space as Store's lastKnown. Returns null when
		/// nothing was stored under that key.
		/// </summary>
		public ArrayList Restore(short id)
		{
			return storage[id] as ArrayList;
		}
	}


	/// <summary>
	/// Workbook model that owns the sheets and formatting tables. It keeps sheets in
	/// insertion-ordered lists and name-keyed dictionaries, and it raises events when sheet names
	/// appear, change or go away.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class WorkbookData : IWorkbook
	{
		/// <summary>
		/// Used when formatting generated sheet and chart names.
		/// </summary>
		public CultureInfo CultureInfo = CultureInfo.InvariantCulture;
		private FileFormat _fileFormat = FileFormat.WorkbookNormal;
		public string Name = "Book1";
		public bool Protect = false;
		public bool WindowProtect = false;

		public string WriteAccess = "";
		/// <summary>
		/// Sheets holds worksheets and charts in order, while Worksheets and Charts hold one kind
		/// each. Each list has a matching name dictionary that must stay in step with it.
		/// </summary>
		public IList<SheetData> Sheets { get; } = new List<SheetData>();
		public IList<WorksheetData> Worksheets { get; } = new List<WorksheetData>();
		private IDictionary<string, SheetData> _sheetsByNames { get; } = new Dictionary<string, SheetData>();

		private IDictionary<string, WorksheetData> _worksheetsByNames { get; } = new Dictionary<string, WorksheetData>();

		public ArrayList Windows { get; } = new ArrayList();

		private ColorPalette _colors;

		private FontTable _fontTable;

		private NumberFormatTable _numberFormatTable;

		private XfTable _xfTable;

		private StorageOfUnrecognizedRecords _storage;

		public bool ReadOnly = false;
		public SortedList Names { get; } = new SortedList();

		public string Path = string.Empty;

		internal string codeName = "ThisWorkbook";

		internal DrawingGroup MsoDrawingGroup = null;

		/// <summary>
		/// Prefix for generated sheet names, such as "Sheet" in "Sheet3".
		/// </summary>
		private string _sheetName = "Sheet";

		/// <summary>
		/// Next index to give a new sheet. Chart and worksheet creation share it.
		/// </summary>
		private int _sheetCounter = 1;

		/// <summary>
		/// Next number for a generated default name. UpdatePageNameIndex recomputes it, and GetName
		/// resets it when no worksheets remain.
		/// </summary>
		private int _nameCounter = 1;

		/// <summary>
		/// Guards the lists, dictionaries and counters. Monitor locks are reentrant, so nested
		/// calls such as GetNextName inside AddWorksheet, or a rename calling OnSheetNameChanged,
		/// work on the same thread.
		/// </summary>
		private readonly object _sync = new object();

		/// <summary>
		/// Writes the model into an existing workbook stream. The serialization manager is chosen
		/// by the current FileFormat.
		/// </summary>
		public void Save(Stream workbookStream)
		{
			WorkbookComposer composer = new WorkbookComposer(new WorkbookWriter());
			GrapeCity.SharpCells.Implementation.Biff.WorkbookContext context = new GrapeCity.SharpCells.Implementation.Biff.WorkbookContext(null);
			context.Workbook = this;
			composer.Compose(GrapeCity.SharpCells.Implementation.Biff.SerializationManager.GetManager(_fileFormat, workbookStream), context);
		}

		/// <summary>
		/// Builds a compound document in memory, writes the workbook into its "Workbook" stream,
		/// then copies the whole document to the stream passed in. For an absolute URI, Name and
		/// Path come from the unescaped AbsolutePath, so "%20" turns back into a space; for a
		/// relative URI they come from ToString.
		/// </summary>
		public void SaveToStream(Stream stream, Uri uri)
		{
			GC.Collect(GC.MaxGeneration);
			GC.WaitForPendingFinalizers();
			GC.Collect(GC.MaxGeneration);
			IStorage storage = GrapeCity.CompoundDocument.Storage.CreateStorage();
			Stream workbookStream = null;
			var filename = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) : uri.ToString();
			Name = System.IO.Path.GetFileNameWithoutExtension(filename);
			Path = System.IO.Path.GetDirectoryName(filename);
			try
			{
				workbookStream = storage.CreateStream("Workbook");
			}
			catch (Exception exc)
			{
				// Falls back to opening an existing stream. If that also fails, the
				// ApplicationException carries the original creation error as its inner exception.
				try
				{
					workbookStream = storage.OpenStream("Workbook");
				}
				catch
				{
				}
				if (workbookStream == null)
				{
					throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, Resources.GetString("FileFormatError"), "workbook stream"), exc);
				}
			}

			Save(workbookStream);
			storage.WriteToStream(stream);
		}

		/// <summary>
		/// Same stream handling as SaveToStream, but the compound document is created at filename
		/// and closed after Save to finish the file.
		/// </summary>
		public void SaveAs(string filename)
		{
			GC.Collect(GC.MaxGeneration);
			GC.WaitForPendingFinalizers();
			GC.Collect(GC.MaxGeneration);
			Name = System.IO.Path.GetFileNameWithoutExtension(filename);
			Path = System.IO.Path.GetDirectoryName(filename);
			IStorage storage = GrapeCity.CompoundDocument.Storage.CreateStorage(filename);
			Stream workbookStream = null;
			try
			{
				workbookStream = storage.CreateStream("Workbook");
			}
			catch (Exception exc)
			{
				try
				{
					workbookStream = storage.OpenStream("Workbook");
				}
				catch
				{
				}
				if (workbookStream == null)
				{
					throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, Resources.GetString("FileFormatError"), "workbook stream"), exc);
				}
			}
			Save(workbookStream);
			storage.Close();
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugAssemblyResourceNames()
		{
			Array.ForEach(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames(), (s)
				=> System.Diagnostics.Debug.WriteLine(string.Format("Resource: {0}", s)));
		}

		/// <summary>
		/// The three tables are created and set to RuntimeOptimization before Read fills them. Name
		/// is set again after reading, so the file name wins over any name set while reading.
		/// ReadOnly and Path are assigned only after the storage is closed.
		/// </summary>
		public static WorkbookData Open(string filename, bool readOnly)
		{
			IStorage storage = GrapeCity.CompoundDocument.Storage.OpenStorage(filename, readOnly);
			Stream workbookStream = storage.OpenStream("Workbook");

			GrapeCity.SharpCells.Implementation.Biff.WorkbookReadDirector reader = new GrapeCity.SharpCells.Implementation.Biff.WorkbookReadDirector(new GrapeCity.SharpCells.Implementation.Biff.WorkbookReader());
			GrapeCity.SharpCells.Implementation.Biff.WorkbookContext context = new GrapeCity.SharpCells.Implementation.Biff.WorkbookContext(null);
			context.Workbook = new WorkbookData();
			context.Workbook.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
			var isFunctionTablesOptimization = true;
			context.Workbook.NumberFormatTable.RuntimeOptimization = isFunctionTablesOptimization;
			context.Workbook.XfTable.RuntimeOptimization = isFunctionTablesOptimization;
			context.Workbook.FontTable.RuntimeOptimization = isFunctionTablesOptimization;
			reader.Read(GrapeCity.SharpCells.Implementation.Biff.SerializationManager.GetManager(GrapeCity.SharpCells.FileFormat.WorkbookNormal, workbookStream), context);
			storage.Close();
			context.Workbook.ReadOnly = readOnly;
			context.Workbook.Path = System.IO.Path.GetDirectoryName(filename);
			context.Workbook.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
			return context.Workbook;
		}


		public FileFormat FileFormat
		{
			get
			{
				return _fileFormat;
			}
			set
			{
				// Only Excel7 and WorkbookNormal are accepted; any other value throws and keeps
				// the current format.
				if (value == FileFormat.Excel7 || value == FileFormat.WorkbookNormal)
					_fileFormat = value;
				else
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.GetString("UnsupportedBiff"), "setting file format"));
			}
		}

		private StyleCollection styleTable;
		internal StyleCollection StyleTable
		{
			get
			{
				if (styleTable == null)
				{
					styleTable = new StyleCollection(this);
				}
				return styleTable;
			}
		}

		/// <summary>
		/// Null or empty values are ignored, so the prefix never becomes empty.
		/// </summary>
		internal string SheetName { get { return _sheetName; } set { if (!string.IsNullOrEmpty(value)) { _sheetName = value; } } }

		public WorksheetData AddWorksheet()
		{
			return AddWorksheet(GetName());
		}
		/// <summary>
		/// A null or empty name, or the bare prefix, gets a generated name; any other name is made
		/// unique through GetNextName. If a generated name already exists, the old sheet is removed
		/// from both lists and the new one, which keeps the old index, is appended at the end. The
		/// event reports a null old name.
		/// </summary>
		public WorksheetData AddWorksheet(string name, int? order)
        {
			lock (_sync)
			{
				var newName = string.IsNullOrEmpty(name) || name == _sheetName ? GetName(order) : GetNextName(name);
				WorksheetData worksheet = GetWorksheetData(newName);
				if (RightToleft)
				{
					worksheet.Windows.Add(new SheetWindow() { Arabic = true });
				}
				if (_sheetsByNames.ContainsKey(newName))
				{
					Sheets.Remove(_sheetsByNames[newName]);
				}
				Sheets.Add((SheetData)worksheet);
				_sheetsByNames[worksheet.Name] = (SheetData)worksheet;
				if (_worksheetsByNames.ContainsKey(newName))
				{
					Worksheets.Remove(_worksheetsByNames[newName]);
				}
				Worksheets.Add(worksheet);
				_worksheetsByNames[worksheet.Name] = worksheet;
				OnSheetNameChanged(new NameChangedEventArgs(null, worksheet.Name));
				return worksheet;
			}
		}
		public WorksheetData AddWorksheet(string name)
		{
			return AddWorksheet(name, null);

		}

		/// <summary>
		/// Without order, the counter restarts at 1 when no worksheets exist: the first call gives
		/// "Sheet1" and the next "Sheet2". With order 5 the result is "Sheet5", and the counter is
		/// left alone.
		/// </summary>
		private string GetName(int? order = null)
		{
			int orderNumber;
			if (!order.HasValue)
			{
				if (Worksheets.Count == 0)
					_nameCounter = 1;
				orderNumber = _nameCounter;
				_nameCounter++;
			}
			else
			{
				orderNumber = order.Value;
			}
			return string.Format(CultureInfo, "{0}{1}", _sheetName, orderNumber);
		}

		/// <summary>
		/// Reuses the index of an existing sheet with the same name; otherwise it takes the next
		/// counter value and advances it.
		/// </summary>
		private WorksheetData GetWorksheetData(string name)
		{
			int index = _sheetsByNames.ContainsKey(name) ? _sheetsByNames[name].Index : _sheetCounter++;
			return new WorksheetData(this, index, name);
		}

		private IDictionary<string, ChartSheetData> _chartsByNames { get; } = new Dictionary<string, ChartSheetData>();

		internal IList<ChartSheetData> Charts { get; } = new List<ChartSheetData>();

		/// <summary>
		/// The index and the "Chart{n}" name both come from the same counter value. Dictionary.Add
		/// throws if a chart or sheet already has that name, which leaves Charts already holding
		/// the new chart.
		/// </summary>
		internal ChartSheetData AddChart()
		{
			lock (_sync)
			{
				ChartSheetData chart = new ChartSheetData(this, _sheetCounter, string.Format(CultureInfo, "Chart{0}", _sheetCounter));
				Charts.Add(chart);
				_chartsByNames.Add(chart.Name, chart);
				Sheets.Add((SheetData)chart);
				_sheetsByNames.Add(chart.Name, (SheetData)chart);
				_sheetCounter++;
				OnSheetNameChanged(new NameChangedEventArgs(null, chart.Name));
				return chart;
			}
		}

		/// <summary>
		/// Moves the entry from oldName to newName in each dictionary that holds oldName; the lists
		/// need no change because they hold the sheet objects themselves.
		/// </summary>
		public void OnSheetNameChanged(string oldName, string newName)
		{
			lock (_sync)
			{
				WorksheetData worksheet;
				if (_worksheetsByNames.TryGetValue(oldName, out worksheet))
				{
					_worksheetsByNames.Remove(oldName);
					_worksheetsByNames[newName] = worksheet;
				}
				ChartSheetData chart;
				if (_chartsByNames.TryGetValue(oldName, out chart))
				{
					_chartsByNames.Remove(oldName);
					_chartsByNames[newName] = chart;
				}
				SheetData sheet;
				if (_sheetsByNames.TryGetValue(oldName, out sheet))
				{
					_sheetsByNames.Remove(oldName);
					_sheetsByNames[newName] = sheet;
				}
			}
		}
		/// <summary>
		/// Linear scan of Worksheets by current Name, unlike GetWorksheetByNames, which uses the
		/// dictionary.
		/// </summary>
		public WorksheetData GetWorksheet(string name)
		{
			lock (_sync)
			{
				foreach (WorksheetData ws in Worksheets)
				{
					if (ws.Name == name)
						return ws;
				}
				return null;
			}
		}

		public WorksheetData GetWorksheetByNames(string name)
		{
			lock (_sync)
			{
				WorksheetData worksheet;
				if (_worksheetsByNames.TryGetValue(name, out worksheet))
				{
					return worksheet;
				}
				return null;
			}
		}
		internal ChartSheetData GetChart(string name)
		{
			lock (_sync)
			{
				foreach (ChartSheetData ws in Charts)
				{
					if (ws.Name == name)
						return ws;
				}
				return null;
			}
		}
		internal ChartSheetData GetChartByNames(string name)
		{
			lock (_sync)
			{
				ChartSheetData chart;
				if (_chartsByNames.TryGetValue(name, out chart))
				{
					return chart;
				}
				return null;
			}
		}
		public SheetData GetSheetByNames(string name)
		{
			lock (_sync)
			{
				SheetData sheet;
				if (_sheetsByNames.TryGetValue(name, out sheet))
				{
					return sheet;
				}
				return null;
			}
		}
		/// <summary>
		/// The event carries a null new name to mark a removal.
		/// </summary>
		private void DeleteWorksheet(WorksheetData worksheet)
		{
			lock (_sync)
			{
				Worksheets.Remove(worksheet);
				_worksheetsByNames.Remove(worksheet.Name);
				Sheets.Remove((SheetData)worksheet);
				_sheetsByNames.Remove(worksheet.Name);
				OnSheetNameChanged(new NameChangedEventArgs(worksheet.Name, null));
			}
		}

		internal void DeleteAllWorksheets()
		{
			lock (_sync)
			{
				// Runs backwards so removing an item never shifts an index that has not been
				// visited yet.
				for (int i = Worksheets.Count - 1; i >= 0; i--)
				{
					DeleteWorksheet(Worksheets[i]);
				}
			}
			// Runs after the lock is released; each helper takes it again. Charts survive this
			// call, so if "Chart3" with index 3 is left, the next index becomes 4.
			UpdateSheetCounterToMaxIndex();
			UpdatePageNameIndex();
		}

		/// <summary>
		/// Unlike DeleteWorksheet, raises no SheetNameChanged event and leaves both counters as
		/// they are.
		/// </summary>
		internal void DeleteChart(ChartSheetData chart)
		{
			lock (_sync)
			{
				Charts.Remove(chart);
				_chartsByNames.Remove(chart.Name);
				Sheets.Remove((SheetData)chart);
				_sheetsByNames.Remove(chart.Name);
			}
		}

		#region Private functions

		private void UpdateSheetCounterToMaxIndex()
		{
			lock (_sync)
			{
				if (Sheets.Count == 0)
				{
					_sheetCounter = 1;
					return;
				}
				var maxSheetIndex = Sheets.Select(x => x.Index).Max();
				_sheetCounter = maxSheetIndex + 1;
			}
		}

		internal void UpdatePageNameIndex()
		{
			lock (_sync)
			{
				if (Sheets.Count == 0)
				{
					_nameCounter = 1;
					return;
				}
				// Only names made of the prefix followed by digits count. With "Sheet2", "Sheet7"
				// and "Summary" the counter becomes 8. Digits too large for int count as 0, and
				// with no match it is 1.
				var regExp = new System.Text.RegularExpressions.Regex(@"^" + System.Text.RegularExpressions.Regex.Escape(_sheetName) + @"\d+$");

				var nameNumbers = Sheets.Where(x => regExp.IsMatch(x.Name)).Select(x =>
				{
					int parsedNumber;
					return int.TryParse(x.Name.Substring(_sheetName.Length), out parsedNumber) ? parsedNumber : 0;
				});

				_nameCounter = nameNumbers.Any() ? nameNumbers.Max() + 1 : 1;
			}
		}

		/// <summary>
		/// With "Data1" and "Data3" present, "Data" becomes "Data4". If only "Data" exists, that
		/// sheet is renamed "Data1" through its Name setter, which re-keys the lookups, and "Data2"
		/// is returned. Otherwise the name is used as given.
		/// </summary>
		private string GetNextName(string name)
		{
			string newName;
			lock (_sync)
			{
				var regExp = new System.Text.RegularExpressions.Regex(@"^" + System.Text.RegularExpressions.Regex.Escape(name) + @"\d+$");
				var sheets = Sheets.Where(x => regExp.IsMatch(x.Name)).ToList();
				if (sheets.Any())
				{
					var number = sheets.Max(x => int.Parse(x.Name.Substring(name.Length))) + 1;
					newName = name + number.ToString();
				}
				else
				{
					var sheet = Sheets.FirstOrDefault(x => x.Name == name);
					if (sheet != null)
					{
						sheet.Name = sheet.Name + "1";
						newName = name + "2";
					}
					else
					{
						newName = name;
					}
				}
			}
			return newName;
		}

		#endregion

		/// <summary>
		/// Clears Selected on every window of the other sheets. The named sheet gets a new selected
		/// window if it has none, or its first window selected if none is selected. If no sheet
		/// matches the name, every window ends up deselected.
		/// </summary>
		internal void SetSelectedSheet(string selectedSheetName)
		{
			lock (_sync)
			{
				foreach (SheetData sheet in Sheets)
				{
					if (sheet.Name != selectedSheetName)
					{
						foreach (SheetWindow window in sheet.Windows)
						{
							window.Selected = false;
						}
					}
					else
					{
						if (sheet.Windows.Count == 0)
						{
							SheetWindow window = new SheetWindow();
							window.Selected = true;
							sheet.Windows.Add(window);
							continue;
						}
						if (sheet.Windows.All((masterSheet) => { return !masterSheet.Selected; }))
						{
							sheet.Windows[0].Selected = true;
						}
					}
				}
			}
		}

		internal ColorPalette Colors
		{
			get
			{
				if (_colors == null)
				{
					_colors = new ColorPalette();
				}
				return _colors;
			}
		}

		public FontTable FontTable
		{
			get
			{
				if (_fontTable == null)
				{
					_fontTable = new FontTable(this);
				}
				return _fontTable;
			}
		}

		public NumberFormatTable NumberFormatTable
		{
			get
			{
				if (_numberFormatTable == null)
				{
					_numberFormatTable = new NumberFormatTable();
				}
				return _numberFormatTable;
			}
		}

		public XfTable XfTable
		{
			get
			{
				if (_xfTable == null)
				{
					_xfTable = new XfTable(this);
				}
				return _xfTable;
			}
		}
		internal StorageOfUnrecognizedRecords Storage
		{
			get
			{
				if (_storage == null)
				{
					_storage = new StorageOfUnrecognizedRecords();
				}
				return _storage;
			}
		}

		internal ExternalReferences ExternalData { get; set; }
		internal DisplayDrawingObjects DisplayDrawingObjects { get; set; }

		/// <summary>
		/// Looks up the entry by format string and passes its numeric index to each worksheet; the
		/// entry itself stays in the table.
		/// </summary>
		public void DeleteNumberFormat(string format)
		{
			NumberFormatEntry numberFormat = NumberFormatTable[format];
			foreach (WorksheetData worksheet in Worksheets)
			{
				worksheet.DeleteNumberFormat(numberFormat.Index);
			}
		}

		public event EventHandler<NameChangedEventArgs> SheetNameChanged;

		public event EventHandler<NameChangedEventArgs> NameNameChanged;

		internal void OnSheetNameChanged(NameChangedEventArgs e)
		{
			SheetNameChanged?.Invoke(this, e);
		}

		internal void OnNameNameChanged(NameChangedEventArgs e)
		{
			NameNameChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Returns names in Sheets order, so chart sheets appear alongside worksheets.
		/// </summary>
		string[] IWorkbook.SheetNames
		{
			get
			{
				var sheetNames = new string[Sheets.Count];
				for (var c = 0; c < Sheets.Count; c++)
				{
					sheetNames[c] = Sheets[c].Name;
				}
				return sheetNames;
			}
		}

		internal ShapeGroupTracker ShapeGroupHelper { get; set; }

		private UniqueImageCollection uniqueImages;

		internal UniqueImageCollection UniqueImages
		{
			get
			{
				if (uniqueImages == null)
				{
					uniqueImages = new UniqueImageCollection();
				}
				return uniqueImages;
			}
		}
		public bool ReadOnlyRecommended { get; set; }
		public string Password { get; set; }
		public string WritePassword { get; set; }
		public bool RightToleft { get; set; }
		internal ushort WriteProtectPasswordHash
		{
			get;
			private set;
		}

		public WorkbookData()
		{
			WriteProtectPasswordHash = 0x0000;
			ReadOnlyRecommended = false;
		}
		internal void SetWriteProtectPassword(string password)
		{
			// Null or empty clears the hash to zero; any other password is hashed with the same
			// routine SheetData uses.
			WriteProtectPasswordHash = string.IsNullOrEmpty(password) ? (ushort)0x0000 : SheetData.Hash(password);
		}
	}
}
