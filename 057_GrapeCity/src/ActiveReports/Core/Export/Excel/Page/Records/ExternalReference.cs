/*
 * Tracks references from formulas to sheets and names in other workbooks, or to sheet ranges in
 * this one, for the Excel export, and also holds the chart axis, axis title, border and chart-area
 * models. ExternalReferenceManager parses a reference string into an ExternalReference and keys
 * each ExternalSheet by that reference's lower-cased uniform string. It registers new sheets in
 * its BiffExternalData link table, which must be assigned before any call that uses it. It listens
 * to the sheet name provider for renames and deletions and rewrites stored references and ids so
 * later lookups follow the new names; Dispose detaches those handlers. The chart classes are
 * property holders that create their border, font, interior and gridline objects from the owning
 * Workbook3 on first access.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	/// <summary>
	/// Handles external references. Manages also uniform formatting/comparing of external references
	/// </summary>
	internal class ExternalReferenceManager : IDisposable
	{
		#region Constructor
		/// <summary>
		/// Creates an instance of ExternalReferenceManager
		/// </summary>
		public ExternalReferenceManager(ISheetNameProvider provider)
		{
			_provider = provider;
			// The handlers stay attached to the provider until Dispose is called, so the provider
			// holds a reference to this manager until then.
			SubscribeEvents();
		}
		#endregion
		#region Variables
		/// <summary>
		/// Not set by the constructor; CreateExternalSheet, both BIFF-index lookups and sheet
		/// deletion dereference it, so it must be assigned first.
		/// </summary>
		public LinkTableBase BiffExternalData;  // serves for ExSupBook reading / writing
		ISheetNameProvider _provider;
		/// <summary>
		/// Keyed by ExternalSheet.UniformId, which the rename and delete handlers recompute in
		/// place.
		/// </summary>
		public SheetCollection Sheets = new SheetCollection();
		#endregion
		#region Class internals
		private void SubscribeEvents()
		{
			_provider.NameNameChanged += new EventHandler<NameChangedEventArgs>(_provider_NameNameChanged);
			_provider.SheetNameChanged += new EventHandler<NameChangedEventArgs>(_provider_SheetNameChanged);
		}
		#endregion
		#region methods
		/// <summary>
		/// Returns an external name specified by a string
		/// </summary>
		/// <param name="externalName">Full name of the name like 'Book.xls'!ABC</param>
		public ExternalName GetExternalName(String externalName)
		{
			// The sheet part is parsed from the text before the '!' and the name is everything
			// after the first '!'. Without a '!', bangIndex is -1, so the whole string is used as
			// the name.
			int bangIndex = externalName.IndexOf('!');
			return GetExternalSheet(externalName).Names[externalName.Substring(bangIndex+1)];
		}
		/// <summary>
		/// Returns an external name specified by SUPBOOK/EXTERNSHEET index / NAME index pair
		/// </summary>
		public ExternalName GetExternalName(int externSheetIndex, int nameIndex)
		{
			// The sheet id and the name both come from the link table, and the id is then looked
			// up in Sheets, so the table's uniform strings must match the ids stored here.
			string sheet = BiffExternalData.GetUniformString(externSheetIndex, _provider);
			string name = BiffExternalData.GetName(externSheetIndex, nameIndex, _provider);
			return Sheets[sheet].Names[name];
		}
		/// <summary>
		/// Returns an external sheet specified by the BIFF (EXTERNSHEET) index
		/// </summary>
		public ExternalSheet GetExternalSheet(int biffIndex)
		{
			string sheetId = BiffExternalData.GetUniformString(biffIndex, _provider);
			return Sheets[sheetId];
		}
		/// <summary>
		/// Returns an external sheet specified by a full external reference like 'Book.xls'!ABC
		/// </summary>
		public ExternalSheet GetExternalSheet(string externalReference)
		{
			// Any cell or name part after '!' is dropped by Parse, so 'Book.xls'!ABC and
			// 'Book.xls'!A1 both lead to the same sheet.
			ExternalReference part = ExternalReference.Parse(externalReference);
			// The uniform string is lower-cased, so lookups by reference ignore the case of book
			// and sheet names, for example [Book.xls]Data and [BOOK.XLS]data map to one entry.
			string sheetId = part.ToUniformString();
			return Sheets[sheetId];
			
		}
		/// <summary>
		/// Creates a new external sheet or returns an existing one
		/// </summary>
		public ExternalSheet CreateExternalSheet(string externalReference)
		{
			ExternalReference part = ExternalReference.Parse(externalReference);
			// Returning the existing entry keeps one ExternalSheet per uniform id and stops the
			// link table from receiving the same sheet twice.
			ExternalSheet existing = Sheets[part.ToUniformString()];
			if (existing != null)
				return existing;

			// add into current SupBook and into ExternalSheets list:
			int biffSheetIndex = BiffExternalData.CreateExternalSheet(part, _provider);
			// A negative index from the link table means the sheet was not registered; null is
			// returned and Sheets is left unchanged.
			if (biffSheetIndex < 0)
				return null;
			ExternalSheet extSheet = new ExternalSheet();
			extSheet.BiffIndex = biffSheetIndex;
			extSheet.ExternalPart = part;
			extSheet.UniformId = part.ToUniformString();
			// Throws ArgumentException if a sheet with the same uniform id exists; the lookup at
			// the start returns such a sheet before this point.
			Sheets.Add(extSheet);
			return extSheet;									
		}		
		/// <summary>
		/// Converts an external reference string to a uniform format
		/// </summary>
		static public string UniformString(string externalPart)
		{
			// Uses ToString, not ToUniformString: the result keeps its case, leaves out this
			// book's marker and writes a single sheet once, for example "sheet1:sheet3!A1" gives
			// "sheet1:sheet3" and "'[B.xls]My Sheet'!A1" gives "'[B.xls]My Sheet'".
			return ExternalReference.Parse(externalPart).ToString();
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// IDispose interface. Unsubscribes events
		/// </summary>
		public void Dispose()
		{
			UnubscribeEvents();
		}

		private void UnubscribeEvents()
		{
			// Removing a newly created delegate works because delegate removal matches by target
			// and method, not by instance.
			_provider.SheetNameChanged -= new EventHandler<NameChangedEventArgs>(_provider_SheetNameChanged);
			_provider.NameNameChanged -= new EventHandler<NameChangedEventArgs>(_provider_NameNameChanged);
		}
		#endregion

		/// <summary>
		/// The old and new names are full references; only the part after the first '!' is stored
		/// on the ExternalName, so the sheet it belongs to stays the same.
		/// </summary>
		private void _provider_NameNameChanged(object sender, NameChangedEventArgs e)
		{
			// Names that were never registered as external names are ignored.
			ExternalSheet sheet = GetExternalSheet(e.OldName);
			if (sheet == null)
				return;
			ExternalName name = sheet.Names[e.OldName.Substring(e.OldName.IndexOf('!')+1)];
			if (name == null)
				return;
			int bangIndex = e.NewName.IndexOf('!');
			name.Name = e.NewName.Substring(bangIndex+1);
		}

		private void _provider_SheetNameChanged(object sender, NameChangedEventArgs e)
		{
			// A null old name marks a newly created sheet, which no stored reference can point to
			// yet.
			if (e.OldName == null) // means new sheet creation
				return;
			if (e.NewName == null) // means sheet deletion
			{				
				// The entry is kept, not removed: both range ends become the DeletedSheet marker
				// and the id is recomputed, so lookups by the old name no longer find it while
				// holders of the object still see the new BIFF index.
				ExternalSheet extSheet = GetExternalSheet(e.OldName);
				if (extSheet != null)
				{
					extSheet.BiffIndex = BiffExternalData.DeleteExternalSheet(ExternalReference.Parse(e.OldName), _provider);
					extSheet.ExternalPart.Sheet1 = ExternalReference.DeletedSheet;
					extSheet.ExternalPart.Sheet2 = ExternalReference.DeletedSheet;
					extSheet.UniformId = extSheet.ExternalPart.ToUniformString();
				}
				return;
			}
			((Workbook3)sender).OnSheetNameChanged(e.OldName, e.NewName);
			foreach (ExternalSheet es in Sheets)
			{
				// Each range end is compared on its own and with exact case, so renaming Sheet3 to
				// Data turns Sheet1:Sheet3 into Sheet1:Data and its id is rebuilt from the new
				// parts.
				if (es.ExternalPart.Sheet1 == e.OldName || es.ExternalPart.Sheet2 == e.OldName)
				{
					if (es.ExternalPart.Sheet1 == e.OldName)
						es.ExternalPart.Sheet1 = e.NewName;
					if (es.ExternalPart.Sheet2 == e.OldName)
						es.ExternalPart.Sheet2 = e.NewName;
					es.UniformId = es.ExternalPart.ToUniformString();
				}  //if
			}  //foreach
		}

		#region SheetCollection
		/// <summary>
		/// A linear list searched by uniform id; the number of external sheets is expected to stay
		/// small.
		/// </summary>
		internal class SheetCollection : IEnumerable
		{
			ArrayList m_Sheets = new ArrayList();
			public void Add(ExternalSheet sheet)
			{
				// Ids are compared with ordinal string equality, so callers must pass the same
				// lower-cased form that ToUniformString produces.
				if (this[sheet.UniformId]==null)
					m_Sheets.Add(sheet);
				else
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("AlreadyAdded"), "External Sheet with id "+sheet.UniformId.ToString()));
			}
			public ExternalSheet this[String uniformId]
			{
				get
				{
					// Returns the first match, or null when the id is absent; it never throws for
					// an unknown id.
					foreach (ExternalSheet o in m_Sheets)
						if (o.UniformId == uniformId)
							return o;
					return null;
				}

			}

			public IEnumerator GetEnumerator()
			{
				return m_Sheets.GetEnumerator();
			}
			public int Count
			{
				get {return m_Sheets.Count;}
			}
		}
		#endregion
	}

	/// <summary>
	/// A name defined in an external workbook or sheet; BiffIndex stays -1 until a caller assigns
	/// it.
	/// </summary>
	internal class ExternalName // named item in external workbook
	{
		public String Name;
		public FormulaData Formula;
		private ExternalSheet m_Sheet;
		public int BiffIndex = -1;

		/// <summary>
		/// The owning sheet is fixed at construction; only Name, Formula and BiffIndex can change
		/// later.
		/// </summary>
		public ExternalName(ExternalSheet sheet)
		{
			m_Sheet = sheet;
		}

		public ExternalSheet Sheet
		{
			get { return m_Sheet; }
		}
	}

	#region ExternalReference struct
	/// <summary>
	/// Contains a full external reference as a structure
	/// </summary>
	internal struct ExternalReference
	{
		/// <summary>
		/// Holds the bracketed book part, for example "[Book.xls]", or "[" + ThisBook + "]" for
		/// this workbook.
		/// </summary>
		public String Workbook;
		/// <summary>
		/// Sheet1 and Sheet2 are the two ends of a sheet range; for a single sheet they are equal.
		/// </summary>
		public String Sheet1;
		public String Sheet2;
		/// <summary>
		/// Single-character marker strings used in place of a book or sheet name; Parse and
		/// ToString compare against them and never show them as text.
		/// </summary>
		public const String ThisBook = "\x0004";
		public const String DeletedSheet = "\x0003";
		public const String ThisSheet = "\x0002";
		public const String NameSheet = "\x0005";

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Leaving out this book's marker makes references into this workbook print as plain
			// sheet names, for example Sheet1:Sheet3.
			if (Workbook != "[" + ThisBook + "]") // do not append this book reference
				sb.Append(Workbook);
			if(Sheet1.Length==0)
				return Workbook;
			sb.Append(Sheet1);
			// A single sheet is written once, so [B.xls]S1:S1 prints as [B.xls]S1.
			if (Sheet2!=Sheet1)
			{
				sb.Append(":");
				sb.Append(Sheet2);
			}

			String s = sb.ToString();
			// Text with a space or quote is quoted with inner quotes doubled, for example My Sheet
			// gives 'My Sheet' and O'Hara gives 'O''Hara'.
			if (s.IndexOfAny(new char[] {' ', '\''}) >=0)
				s = XmlEncode(s);
			return s;
		}

		/// <summary>
		/// Reads an external reference such as [Book.xls]Sheet1:Sheet3, Sheet1 or 'My Sheet', the
		/// reverse of ToString. Anything from the first '!' outside quotes on (a cell or name part)
		/// is ignored. Without a [book] part the reference is into this book; a single sheet gets
		/// Sheet2 equal to Sheet1.
		/// </summary>
		public static ExternalReference Parse(string reference)
		{
			string s = reference ?? string.Empty;
			// A quoted reference ends at the first single quote not followed by another quote; a
			// doubled quote is an escaped quote inside the name.
			if (s.StartsWith("'", StringComparison.Ordinal))
			{
				// Trace for 'O''Hara'!A1: the quote at index 2 is followed by one at 3, so the
				// scan jumps to 4, stops at index 8, keeps 'O''Hara' and decodes it to O'Hara.
				int close = 1;
				while (close < s.Length)
				{
					if (s[close] == '\'')
					{
						if (close + 1 < s.Length && s[close + 1] == '\'')
						{
							close += 2;
							continue;
						}
						break;
					}
					close++;
				}
				// Math.Min keeps the substring inside the string when the scan ran off the end
				// without finding a closing quote.
				s = XmlDecode(s.Substring(0, Math.Min(close + 1, s.Length)));
			}
			else
			{
				// Unquoted input is cut at the first '!', for example Sheet1:Sheet3!A1 gives
				// Sheet1:Sheet3.
				int bang = s.IndexOf('!');
				if (bang >= 0)
				{
					s = s.Substring(0, bang);
				}
			}

			ExternalReference result = new ExternalReference();
			// Defaults to this book, so a reference without a [book] part compares equal to other
			// references into this workbook.
			result.Workbook = "[" + ThisBook + "]";
			if (s.StartsWith("[", StringComparison.Ordinal))
			{
				// A '[' with no ']' leaves the workbook at this book's marker and the bracket
				// stays in the sheet text.
				int end = s.IndexOf(']');
				if (end >= 0)
				{
					result.Workbook = s.Substring(0, end + 1);
					s = s.Substring(end + 1);
				}
			}
			// Only the first colon splits the range, so anything after it, including further
			// colons, becomes Sheet2.
			int colon = s.IndexOf(':');
			result.Sheet1 = colon >= 0 ? s.Substring(0, colon) : s;
			result.Sheet2 = colon >= 0 ? s.Substring(colon + 1) : s;
			return result;
		}

		private static string XmlEncode(string s)
		{
			// Inner quotes are doubled before the outer quotes are added, so Parse can tell them
			// apart from the closing quote.
			s = s.Replace("'", "''");
			s = "'" + s + "'"; // external references must always be quoted
			return s;
		}

		private static string XmlDecode(string s)
		{
			s = s.Replace("''", "'");
			// Strips the first and last characters, which the parse loop leaves as the outer
			// quotes when the input is closed.
			return s.Substring(1, s.Length-2); // external references must always be quoted
		}

		public String ToUniformString()
		{
			// Unlike ToString, this always writes both range ends and keeps the book marker, so
			// Sheet1 in this book and Sheet1:Sheet1 in this book give the same id.
			String s = Workbook + Sheet1 + ":" + Sheet2;
			if (s.IndexOfAny(new char[] {' ', '\''}) >=0)
				s = XmlEncode(s);
			// Lower-casing with the invariant culture makes ids compare the same whatever the
			// current culture, for example [Book.xls]My Sheet gives '[book.xls]my sheet:my sheet'.
			return s.ToLower(CultureInfo.InvariantCulture); // uniform representation

		}
	}
	#endregion

	#region ExternalCellReference
	/// <summary>
	/// Joins an external sheet with a cell range; ExternalSheet must be set before either ToString
	/// overload is called.
	/// </summary>
	internal class ExternalCellReference
	{
		public ExternalSheet ExternalSheet;
		public CellRange4 CellReference = CellRange4.Empty;
		public String ToString(ReferenceStyle rs, CellRange4.Cell baseCell)
		{
			// The cell part is written in the given reference style relative to baseCell, after
			// the sheet text and a '!'.
			return ExternalSheet.ExternalPart.ToString()+"!"+CellReference.ToString(rs, baseCell);
		}
		public override string ToString()
		{
			return ExternalSheet.ExternalPart.ToString()+"!"+CellReference.ToString();
		}
	}

	#endregion

	#region ExternalSheet class
	internal class ExternalSheet
	{
		/// <summary>
		/// The key used by ExternalReferenceManager.SheetCollection; it must be recomputed whenever
		/// ExternalPart changes.
		/// </summary>
		public String UniformId;
		public ExternalReference ExternalPart;
		#region NameCollection
		/// <summary>
		/// Add does not check for duplicates; the indexer returns the first ExternalName whose Name
		/// matches exactly, or null.
		/// </summary>
		internal class NameCollection
		{
			ArrayList m_Names = new ArrayList();
			public ExternalName this[String name]
			{
				get
				{
					foreach (ExternalName s in m_Names)
						if (s.Name == name)
							return s;
					return null;
				}
			}
			public void Add(ExternalName name)
			{
				m_Names.Add(name);
			}
		}
		#endregion
		public NameCollection Names = new NameCollection();
		public int BiffIndex = -1;
	}
	#endregion

	#region External Charts
	#region AxisCollection2
	/// <summary>
	/// Holds the axes of one chart; every lookup is a linear scan that returns the first matching
	/// axis or null.
	/// </summary>
	internal class AxisCollection2 : IEnumerable
	{
		Workbook3 workbook;
		internal ChartSheet chart;
		ArrayList m_Charts = new ArrayList();
		internal AxisCollection2(Workbook3 workbook, ChartSheet chart)
		{
			this.workbook = workbook;
			this.chart = chart;
		}


		internal void AddAxis(ChartAxis axis)
		{
			m_Charts.Add(axis);
		}
		/// <summary>
		/// The new axis gets this collection's workbook and chart, so it shares their font and
		/// color tables.
		/// </summary>
		internal ChartAxis CreateAxis(AxisType type, AxisGroup axisGroup)
		{
			ChartAxis axis = new ChartAxis(type, axisGroup, workbook, chart);
			m_Charts.Add(axis);
			return axis;
		}
		public long Count
		{
			get {return m_Charts.Count;}
		}

		/// <summary>
		/// Looks up by both type and group, for example a value axis on the secondary group; the
		/// single-key indexers ignore the other key and can return the first axis of either group.
		/// </summary>
		public ChartAxis this[AxisType type, AxisGroup axisGroup]
		{
			get
			{
				foreach (ChartAxis data in m_Charts)
					if (data.Type == type && data.AxisGroup == axisGroup)
						return data;
				return null;
			}
		}
		public ChartAxis this[AxisType type]
		{
			get
			{
				foreach (ChartAxis data in m_Charts)
					if (data.Type == type)
						return data;
				return null;
			}
		}
		public ChartAxis this[AxisGroup group]
		{
			get
			{
				foreach (ChartAxis axis in m_Charts)
					if (axis.AxisGroup == group)
						return axis;
				return null;
			}
		}
		internal ChartAxis this[int index]
		{
			// An index outside the list throws from ArrayList rather than returning null.
			get { return m_Charts[index] as ChartAxis;}
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_Charts.GetEnumerator();
		}
	}
	#endregion

	#region ChartAxis
	internal class ChartAxis
	{
		Workbook3 m_Workbook;
		internal ChartSheet chart;
		bool m_AxisBetweenCategories = true;
		AxisGroup m_AxisGroup;
		AxisTitle m_AxisTitle = null;
		bool m_BaseUnitIsAuto = true;
		internal IBorders border = null;
		CategoryType m_CategoryType;
		AxisCrosses m_Crosses;
		double m_CrossesAt = 1;
		bool m_HasMajorGridlines = false;
		bool m_HasMinorGridlines = false;
		bool m_HasTitle = false;
		GridlinesModel m_MajorGridlines = null;
		TickMark m_MajorTickMark = TickMark.Outside;
		double m_MajorUnit = 0;
		bool m_MajorUnitIsAuto = true;
		double m_MaximumScale = 0.0;
		bool m_MaximumScaleIsAuto = true;
		double m_MinimumScale = 0.0;
		bool m_MinimumScaleIsAuto;
		GridlinesModel m_MinorGridlines = null;
		TickMark m_MinorTickMark;
		double m_MinorUnit = 0;
		bool m_MinorUnitIsAuto = true;
		bool m_ReversePlotOrder = false;
		ScaleType m_ScaleType;
		AxisType m_Type;
		TickLabelPosition m_TickLabelPosition = TickLabelPosition.NextToAxis;
		long m_TickLabelSpacing = 1;
		long m_TickMarkSpacing = 1;
		public ChartAxis(AxisType type, AxisGroup group, Workbook3 workbook, ChartSheet chart)
		{
			m_AxisGroup = group;
			m_Type = type;
			// Value axes start with major gridlines on; other axis types start without them.
			if (type == AxisType.Value)
				HasMajorGridlines = true;

			this.m_Workbook = workbook;
			this.chart = chart;
		}
		public bool AxisBetweenCategories
		{
			// Non-category axes always report false, and setting the value on them is ignored.
			get {return ((Type == AxisType.Category) && m_AxisBetweenCategories) ? true : false;}
			set
			{
				if (Type == AxisType.Category)
					m_AxisBetweenCategories = value;
			}
		}
		public AxisGroup AxisGroup
		{
			get {return m_AxisGroup;}
		}
		public AxisTitle AxisTitle
		{
			get
			{
				// The title object is created only when HasTitle is true; reading it while
				// HasTitle is false throws NotSupportedException.
				if (HasTitle)
				{
					if (m_AxisTitle == null)
						m_AxisTitle = new AxisTitle(m_Workbook);
					return m_AxisTitle;
				}
				else
					throw new NotSupportedException(string.Format(ResourceStrings.GetString("InvalidGet"), "HasAxisTitle property is true"));
			}
		}
		public bool BaseUnitIsAuto
		{
			get {return m_BaseUnitIsAuto;}
			set
			{
				// Value axes always keep BaseUnitIsAuto true; a false value is only stored for
				// other axis types.
				if (Type != AxisType.Value)
					m_BaseUnitIsAuto = value;
				else
					m_BaseUnitIsAuto = true;
			}
		}
		public IBorders Border
		{
			get
			{
				// Created on first access and then reused, so changes made through the returned
				// object persist.
				if (border == null)
					border = new AxisBorder(m_Workbook);
				return border;
			}
		}

		public CategoryType CategoryType
		{
			get {return m_CategoryType;}
			set {m_CategoryType = value;}
		}
		public AxisCrosses Crosses
		{
			get {return m_Crosses;}
			set {m_Crosses = value;}
		}
		public double CrossesAt
		{
			get {return m_CrossesAt;}
			set
			{
				// Setting an explicit crossing value also switches Crosses to Custom.
				m_CrossesAt = value;
				Crosses = AxisCrosses.Custom;
			}
		}
		public bool HasMajorGridlines
		{
			get {return m_HasMajorGridlines;}
			set {m_HasMajorGridlines = value;}
		}
		public bool HasMinorGridlines
		{
			get {return m_HasMinorGridlines;}
			set {m_HasMinorGridlines = value;}
		}
		public bool HasTitle
		{
			get {return m_HasTitle;}
			set {m_HasTitle = value;}
		}
		public GridlinesModel MajorGridlines
		{
			get
			{
				// Reading the gridlines turns them on, so merely touching this property marks the
				// axis as having major gridlines.
				HasMajorGridlines = true;
				if (m_MajorGridlines == null)
					m_MajorGridlines = new GridlinesModel(m_Workbook);
				return m_MajorGridlines;
			}
		}
		public TickMark MajorTickMark
		{
			get {return m_MajorTickMark;}
			set {m_MajorTickMark = value;}
		}
		public double MajorUnit
		{
			get {return m_MajorUnit;}
			set
			{
				// Assigning a unit also clears the auto flag; setting MajorUnitIsAuto back to true
				// keeps the stored value.
				m_MajorUnit = value;
				MajorUnitIsAuto = false;
			}
		}
		public bool MajorUnitIsAuto
		{
			get {return m_MajorUnitIsAuto;}
			set {m_MajorUnitIsAuto = value;}
		}
		public double MaximumScale
		{
			get {return m_MaximumScale;}
			set
			{
				// Setting an explicit scale bound clears its auto flag.
				m_MaximumScale = value;
				m_MaximumScaleIsAuto = false;
				}
		}
		public bool MaximumScaleIsAuto
		{
			get {return m_MaximumScaleIsAuto;}
			set {m_MaximumScaleIsAuto = value;}
		}
		public double MinimumScale
		{
			get {return m_MinimumScale;}
			set
			{
				m_MinimumScale = value;
				m_MinimumScaleIsAuto = false;
			}
		}
		public bool MinimumScaleIsAuto
		{
			get {return m_MinimumScaleIsAuto;}
			set {m_MinimumScaleIsAuto = value;}
		}
		public GridlinesModel MinorGridlines
		{
			get
			{
				// Like MajorGridlines, reading this turns minor gridlines on as a side effect.
				HasMinorGridlines = true;
				if (m_MinorGridlines == null)
					m_MinorGridlines = new GridlinesModel(m_Workbook);
				return m_MinorGridlines;
			}
		}

		public TickMark MinorTickMark
		{
			get {return m_MinorTickMark;}
			set {m_MinorTickMark = value;}
		}
		public double MinorUnit
		{
			get {return m_MinorUnit;}
			set
			{
				// Assigning a minor unit clears its auto flag.
				m_MinorUnit = value;
				m_MinorUnitIsAuto = false;
			}
		}
		public bool MinorUnitIsAuto
		{
			get {return m_MinorUnitIsAuto;}
			set {m_MinorUnitIsAuto = value;}
		}
		public bool ReversePlotOrder
		{
			get {return m_ReversePlotOrder;}
			set {m_ReversePlotOrder = value;}
		}
		public ScaleType ScaleType
		{
			get {return m_ScaleType;}
			set {m_ScaleType = value;}
		}
		public TickLabelPosition TickLabelPosition
		{
			get {return m_TickLabelPosition;}
			set {m_TickLabelPosition = value;}
		}
		public long TickLabelSpacing
		{
			get {return m_TickLabelSpacing;}
			set {m_TickLabelSpacing = value;}
		}
		public long TickMarkSpacing
		{
			get {return m_TickMarkSpacing;}
			set {m_TickMarkSpacing = value;}
		}
		public AxisType Type
		{
			get {return m_Type;}
			set {m_Type = value;}
		}
	}


	#endregion

	#region AxisTitle
	/// <summary>
	/// Formatting holder for an axis title; border, font and interior are created from the workbook
	/// on first access.
	/// </summary>
	internal class AxisTitle
	{
		Workbook3 m_Workbook;
		internal IBorders border = null;
		internal Font2 font;
		internal IInteriorFormat interior;
		HAlign m_HAlign = HAlign.Center;
		int m_Orientation = 0;
		bool m_Shadow = false;
		string m_Text = String.Empty;
		VAlign m_VAlign = VAlign.Center;
		public AxisTitle(Workbook3 workbook)
		{
			m_Workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (border == null)
					border = new AxisBorder(m_Workbook);
				return border;
			}
		}
		/// <summary>
		/// Another name for Text; both read and write the same field.
		/// </summary>
		public string Caption
		{
			get {return Text;}
			set {Text = value;}
		}
		public IFontFormat Font
		{
			get
			{
				// The first read takes the workbook's default font and keeps that object, so
				// changes through it affect whatever else shares it.
				if (font == null)
					font = m_Workbook.FontTable.GetDefault();
				return font;
			}
		}
		public HAlign HorizontalAlignment
		{
			get {return m_HAlign;}
			set {m_HAlign = value;}
		}
		public IInteriorFormat Interior
		{
			get
			{
				if (interior == null)
					interior = new InteriorFormat(m_Workbook);
				return interior;
			}
		}
		public String Name
		{
			get {return "Axis Title";}
		}
		public int Orientation
		{
			get {return m_Orientation;}
			set {m_Orientation = value;}
		}
		public bool Shadow
		{
			get {return m_Shadow;}
			set {m_Shadow = value;}
		}
		public string Text
		{
			get {return m_Text;}
			set {m_Text = value;}
		}

		public VAlign VerticalAlignment
		{
			get {return m_VAlign;}
			set {m_VAlign = value;}
		}
	}
	#endregion

	#region AxisBorder

	#region AxisBorder
	/// <summary>
	/// One border used for every side: each BordersIndex argument is ignored and all get and set
	/// calls share the same color, style and weight.
	/// </summary>
	internal class AxisBorder : IBorders
	{
		Workbook3 m_Workbook;
		private int m_Color;
		BorderLineStyle m_LineStyle = BorderLineStyle.Undefined;
		BorderWeight m_Weight = BorderWeight.Undefined;

		public AxisBorder(Workbook3 workbook)
		{
			m_Workbook = workbook;
		}

		public int ColorIndex
		{
			get {return m_Color;}
			set {m_Color = value;}
		}

		public Color Color
		{
			// The color is kept as an index; getting and setting convert through the workbook's
			// Pictures member, so a color is stored as the index that GetColorIndex returns for
			// it.
			get {return m_Workbook.Pictures[m_Color];}
			set {m_Color = m_Workbook.Pictures.GetColorIndex(value);}
		}

		public BorderLineStyle LineStyle
		{
			get {return m_LineStyle;}
			set {m_LineStyle = value;}
		}

		public BorderWeight Weight
		{
			get {return m_Weight;}
			set {m_Weight = value;}
		}
		#region IBorders Members

		public System.Drawing.Color GetColor(GrapeCity.SharpCells.BordersIndex index)
		{
			return Color;
		}
		public void SetColor(GrapeCity.SharpCells.BordersIndex index, System.Drawing.Color color)
		{
			Color = color;
		}
		public int GetColorIndex(GrapeCity.SharpCells.BordersIndex index)
		{
			return ColorIndex;
		}
		public void SetColorIndex(GrapeCity.SharpCells.BordersIndex index, int colorIndex)
		{
			ColorIndex = colorIndex;
		}
		public GrapeCity.SharpCells.BorderLineStyle GetLineStyle(GrapeCity.SharpCells.BordersIndex index)
		{
			return LineStyle;
		}
		public void SetLineStyle(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderLineStyle lineStyle)
		{
			LineStyle = lineStyle;
		}
		public GrapeCity.SharpCells.BorderWeight GetWeight(GrapeCity.SharpCells.BordersIndex index)
		{
			return Weight;
		}
		public void SetWeight(GrapeCity.SharpCells.BordersIndex index, GrapeCity.SharpCells.BorderWeight borderWeight)
		{
			Weight = borderWeight;
		}
		#endregion
	}
	#endregion
	#endregion

	#region ChartArea
	/// <summary>
	/// Formatting holder for the chart area; it reuses AxisBorder for its border and creates
	/// border, font and interior lazily like AxisTitle.
	/// </summary>
	internal class ChartArea
	{
		internal IBorders border = null;
		private Font2 m_Font = null;
		internal IInteriorFormat interior = null;
		bool m_Shadow = false;
		Workbook3 m_Workbook;
		internal ChartArea(Workbook3 workbook)
		{
			m_Workbook = workbook;
		}

		public IBorders Border
		{
			get
			{
				if (border == null)
					border = new AxisBorder(m_Workbook);
				return border;
			}
		}

		public IFontFormat Font
		{
			get
			{
				// Takes the workbook's default font on first read and keeps that object for later
				// reads.
				if (m_Font == null)
					m_Font = m_Workbook.FontTable.GetDefault();
				return m_Font;
			}
		}
		public IInteriorFormat Interior
		{
			get
			{
				if (interior == null)
					interior = new InteriorFormat(m_Workbook);
				return interior;
			}
		}
		public String Name
		{
			get {return "ChartArea";}
		}

		public bool Shadow
		{
			get {return m_Shadow;}
			set {m_Shadow = value;}
		}
	}
	#endregion
	#endregion
}
