/*
 * Models one band of a section-based report. It owns the design-time controls, adds virtual
 * controls supplied by the engine, and, while a report runs, works out where a page may cut the
 * band, grows or shrinks it around embedded subreports, and draws its controls onto a drawing
 * page. During layout, FireFormat runs first: it evaluates control expressions prepared earlier by
 * InitializeScriptEngine and restarts the subreport proxies. SR_QueryLayout then runs each
 * subreport into a buffer and resizes the band. CalcSplitPoint and SmartCut choose a cut position,
 * and SR_Render, SR_Commit and Render draw and finalize each page piece. BackupData or ResaveData
 * writes the mutable run state (flags, height, control values, pending bookmarks and proxy state)
 * into a stream, and RestoreData reads it back so a band can be laid out again. XMLReadAttributes
 * and WriteXml map the band's properties to and from attributes, storing lengths in 1/1440-inch
 * units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Internal.jm;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;
using DrawCanvas = GrapeCity.ActiveReports.Document.Section.DrawCanvas;
using DrawingPage = GrapeCity.ActiveReports.Document.Section.Page;
using Field = GrapeCity.ActiveReports.Data.Field;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using SectionType = GrapeCity.ActiveReports.Document.Section.SectionType;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Implements IComponent so a designer host can site the band; once sited, the Name getter
	/// takes its value from the site instead of the private field.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Name")]
	[DefaultEvent("Format")]
	[DescriptionKey("Desc_Section")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportSectionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public class Section : IComponent, IDisposable, IPersistSection
	{
		#region Private class
		/// <summary>
		/// Vertical extent, in inches, of one cluster of vertically overlapping controls.
		/// PrepareSpanList builds these, and CalcSplitPoint prefers to cut in the gaps between
		/// them.
		/// </summary>
		private class Span
		{
			public readonly float Top;
			public readonly float Bottom;
			internal Span(float top, float bottom)
			{
				Top = top;
				Bottom = bottom;
			}
		}

		/// <summary>
		/// Holds the run state of one subreport during a run: execution status, the position the
		/// child engine has reached (ExecPos), the total already committed on earlier pages
		/// (TotalRendered), and the lengths laid out on the current page, keyed by execID2.
		/// </summary>
		private class CSubProxy
		{
			#region Private class
			/// <summary>
			/// Length laid out for one execID2. Pieces pile up until CommitPieces adds their sum to
			/// TotalRendered.
			/// </summary>
			public class ProxyPiece
			{
				#region Public members
				public uint m_execID2;
				public float m_QLlength;
				#endregion
			}
			#endregion

			private ArrayList m_pieces;
			public bool BindingComplete;
			public bool Started;
			public bool Finished;
			public ExecStatus Status;
			public float ExecPos;
			public float TotalRendered;
			public bool CanGrow;
			public bool CanShrink;
			public readonly int Id;
			public SubReport Control;
			public IExecReport ExecReport;

			/// <summary>
			/// The id comes from the per-thread m_proxyInstanceCounter. SaveSubReportProxies uses
			/// it as the key into m_proxyHash and m_proxyHash2.
			/// </summary>
			public CSubProxy(int id)
			{
				Status = ExecStatus.Init;
				Started = false;
				BindingComplete = false;
				Finished = false;
				TotalRendered = 0;
				Id = id;
			}

			public int GetPieceCount()
			{
				// The piece list is created lazily, so a proxy that never received a piece reports
				// 0.
				return m_pieces?.Count ?? 0;
			}

			public ProxyPiece GetProxyPiece(int index)
			{
				// The index must be below GetPieceCount; the cast assumes only ProxyPiece objects
				// are stored.
				return (ProxyPiece)m_pieces[index];
			}

			public void AddPiece(uint id, float len)
			{
				ProxyPiece pPiece = new ProxyPiece();
				pPiece.m_execID2 = id;
				pPiece.m_QLlength = len;
				if (m_pieces == null)
				{
					m_pieces = new ArrayList();
				}
				m_pieces.Add(pPiece);
			}

			/// <summary>
			/// Linear search by execID2. It returns null when the piece is missing and create is
			/// false; otherwise it appends a new piece whose length starts at 0.
			/// </summary>
			public ProxyPiece GetPiece(uint execid2, bool create)
			{
				ProxyPiece p = m_pieces?.OfType<ProxyPiece>().FirstOrDefault(piece => piece.m_execID2 == execid2);
				if (p == null && create)
				{
					p = new ProxyPiece();
					p.m_execID2 = execid2;
					if (m_pieces == null)
					{
						m_pieces = new ArrayList();
					}
					m_pieces.Add(p);
				}
				return p;
			}

			/// <summary>
			/// Creates or updates the entry. Because create is true, the piece always exists
			/// afterwards, so the null check never rejects a value.
			/// </summary>
			public void SetPieceQLLength(uint execid2, float length)
			{
				ProxyPiece p = GetPiece(execid2, true);
				if (p != null)
				{
					p.m_QLlength = length;
				}
			}

			/// <summary>
			/// Sums every piece, or returns 0 with no list; pieces of 1.5 and 0.75 give 2.25.
			/// </summary>
			public float GetTotalPieceLengthOnPage()
			{
				return m_pieces?.OfType<ProxyPiece>().Sum(p => p.m_QLlength) ?? 0;
			}

			/// <summary>
			/// Called by SR_Commit once a page piece is accepted. With TotalRendered 2 and pieces
			/// summing to 1.25, TotalRendered becomes 3.25 and the list is emptied, ready for the
			/// next page.
			/// </summary>
			public void CommitPieces()
			{
				if (m_pieces == null)
				{
					return;
				}
				TotalRendered += GetTotalPieceLengthOnPage();
				m_pieces.Clear();
			}
		}

		/// <summary>
		/// Orders proxies by their control's top coordinate, so SR_QueryLayout handles subreports
		/// from the top of the band downward. Both proxies must have a non-null Control.
		/// </summary>
		private class SortSubReportProxiesByTopComparer : IComparer<CSubProxy>
		{
			#region IComparer<CSubProxy> Members

			public int Compare(CSubProxy obj1, CSubProxy obj2)
			{
				// Compares sign only, so a tiny float difference still orders the pair. Equal tops
				// return 0, and List.Sort is not stable, so their relative order is not fixed.
				var difference = obj1.Control.Location.Y - obj2.Control.Location.Y;
				if (difference < 0)
				{
					return -1;
				}
				else if (difference > 0)
				{
					return 1;
				}

				return 0;
			}

			#endregion

		}
		#endregion Private class
		private readonly SectionType m_type;
		private bool _disposed;
		/// <summary>
		/// While true, PreserveValue queues the original control values. FillControlsWithEmptyData
		/// sets it to false after the first pass, so repeated blanking doesn't queue the blanks.
		/// RestoreDataAfterRepeatDetails sets it back to true.
		/// </summary>
		private bool _isEmptyForTheFirstTime = true;
		/// <summary>
		/// Set to false by SR_QueryLayout when a subreport was postponed with MarkNotReady; set
		/// back to true at the start of each SR_QueryLayout call.
		/// </summary>
		private bool _subReportReadyExecuted = true;

		private ISite _site;
		private string _name;

		/// <summary>
		/// Design-time controls, serialized with the band.
		/// </summary>
		private readonly ControlCollection m_controls;
		/// <summary>
		/// Controls added at run time through AddVirtualControl; they are never written to XML.
		/// </summary>
		private readonly ControlCollection _virtualControls;
		/// <summary>
		/// Merged list of Controls followed by _virtualControls, returned by EngineControls. The
		/// two version fields below record the collection versions it was last built from.
		/// </summary>
		private readonly ControlCollection _cachedControlCollection;
		private int _virtualControlsVersion;
		private int _controlsVersion;

		internal SectionReport Report;

		/// <summary>
		/// Upper limit, in inches, that the Height setter enforces only while the report is not
		/// running.
		/// </summary>
		internal const float MAX_HEIGHT = 10000f;

		internal const int DEFAULT_COLUMNCOUNT = 1;
		internal const ColumnDirection DEFAULT_COLUMNDIRECTION = ColumnDirection.DownAcross;
		internal const float DEFAULT_COLUMNSPACING = 0.0f;
		internal const GroupKeepTogether DEFAULT_GRPKEEPTOGETHER = GroupKeepTogether.None;
		internal const bool DEFAULT_COLUMNGRPKEEPTOGETHER = false;
		internal const RepeatStyle DEFAULT_REPEATSTYLE = RepeatStyle.None;
		internal const NewPage DEFAULT_NEWPAGE = NewPage.None;
		internal const NewColumn DEFAULT_NEWCOLUMN = NewColumn.None;
		internal const bool DEFAULT_KEEPTOGETHER = false;
		internal const bool DEFAULT_CANSHRINK = false;
		internal const bool DEFAULT_CANGROW = true;

		internal bool _bShapeLocked = false;
		internal bool m_bPrintAtBottom = false;
		internal bool m_bUnderlayNext = false;
		private bool m_bVisible = true;
		#region Protected Members
		/// <summary>
		/// The default height is parsed with the invariant culture, so a decimal separator in the
		/// resource text reads the same on every locale.
		/// </summary>
		protected internal float m_height = float.Parse(Resources.DefaultSectionHeight, System.Globalization.CultureInfo.InvariantCulture);
		internal int m_columnCount = DEFAULT_COLUMNCOUNT;
		private Color m_backColor = Color.Transparent;
		/// <summary>
		/// Lowest position in the band that SR_QueryLayout found safe to break around subreports;
		/// -1 means none yet. m_subReportSplitTopOfReport is true when that position is a
		/// subreport's top rather than its rendered bottom.
		/// </summary>
		internal float m_subReportSplitPos = -1.0f;
		internal bool m_subReportSplitTopOfReport = true;
		#endregion
		private PointF? _currentLocation = null;
		internal RepeatStyle m_repeatStyle = DEFAULT_REPEATSTYLE;
		internal ColumnDirection m_colDirection = DEFAULT_COLUMNDIRECTION;
		internal float m_columnSpacing = DEFAULT_COLUMNSPACING;
		private bool _repeatToFill;
		internal string m_dataField;
		internal GroupKeepTogether m_grpKeepTogether;
		internal bool m_columnGrpKeepTogether = DEFAULT_COLUMNGRPKEEPTOGETHER;
		internal NewPage m_newPage = DEFAULT_NEWPAGE;
		internal NewColumn m_newColumn = DEFAULT_NEWCOLUMN;
		internal bool m_bKeepTogether = DEFAULT_KEEPTOGETHER;
		private bool m_bCanShrink = DEFAULT_CANSHRINK;
		private bool m_bCanGrow = DEFAULT_CANGROW;
		internal byte m_layoutAction = 7;
		private bool m_fDirty = false;
		internal bool m_bColumnLayout = true;
		internal bool _bFormatCompleted;
		internal int m_groupIndex;
		internal bool m_bNeedsFixUp = false;
		internal object m_savedGroupValue = null;
		internal bool _isRepeated = false;
		internal bool m_bIsRepeating = false;
		/// <summary>
		/// Span objects built by PrepareSpanList, ordered from the bottom of the band upward.
		/// </summary>
		internal ArrayList m_spanList;
		/// <summary>
		/// Holds the Y positions of enabled PageBreak controls in ascending order; rebuilt by
		/// PrepareBreakList.
		/// </summary>
		internal List<float> m_breakList;  // Array for page breaking info.
		/// <summary>
		/// While true, CalcSplitPoint rebuilds m_spanList before using it.
		/// </summary>
		internal bool SpanListDirty = true;
		internal bool m_bUpdateTotalsDelayed = false;
		/// <summary>
		/// Holds one proxy per SubReport control that has a report, kept sorted by control top.
		/// </summary>
		private List<CSubProxy> m_subReports = new List<CSubProxy>();

		// proxy instance management. Used by m_subReports:
		[ThreadStatic] private static int m_proxyInstanceCounter = 0;
		/// <summary>
		/// Maps a proxy id to its subreport's report object (m_proxyHash) and to the SubReport
		/// control (m_proxyHash2). SaveSubReportProxies fills them so LoadSubReportProxies can
		/// rebind objects that a binary stream cannot hold.
		/// </summary>
		private readonly Hashtable m_proxyHash;
		private readonly Hashtable m_proxyHash2;
		private const float EPSILON = 0.000001f;

		/// <summary>
		/// Current length of the three work arrays below. SubReportProcessCanGrow only reallocates
		/// them when it needs more slots than this.
		/// </summary>
		private int m_optSize1 = 0;
		#region Instance level performance "fixes"
		private SizeF[] m_pSizeArray = null;
		private bool[] m_bChangedArray = null;
		private float[] m_pShiftAmount = null;
		#endregion Instance level performance "fixes"
		/// <summary>
		/// Height that SR_QueryLayout won't shrink below when the band cannot shrink.
		/// </summary>
		internal float m_cachedHeight;
		private const float CoordCompareSensitivity = 0.001f;
		private ArrayList m_pendingBookmarks = null;		

		#region Members for serializing/deserializing to/from an ARDesigner file.
		internal bool m_bGlobalNeedsFixUp = false;
		#endregion

		#region Members for backing up section data
		internal jo m_backupData;
		internal bool m_bBackup = false;
		#endregion

		#region Members for storing totals information
		internal ArrayList m_totalsInfo = null;
		#endregion

		/// <summary>
		/// FIFO of original control values saved by FillControlsWithEmptyData and read back in the
		/// same order by RestoreDataAfterRepeatDetails.
		/// </summary>
		private readonly Queue _controlsValues = new Queue();

		/// <summary>
		/// Parsed group-value expression built from m_dataField by InitializeScriptEngine; null
		/// when the band has no group expression.
		/// </summary>
		private CalroRenamics.JaldaFen.DDExpression.Expression m_groupValueScriptExpression = null;
		/// <summary>
		/// Parallel lists: entry i of m_controlScriptExpression is the parsed expression whose
		/// result goes to control i of m_controlScriptTarget.
		/// </summary>
		private ArrayList m_controlScriptExpression = null;
		private ArrayList m_controlScriptTarget = null;

		private object _tag;

		/// <summary>
		/// Initializes a new instance of the <see cref="Section"/> class.
		/// </summary>
		public Section() : this(SectionType.Detail)
		{
		}

		/// <summary>
		/// Rejects values outside the enum before any collection is created. Each instance takes a
		/// distinct identity from the shared static counter through an atomic increment.
		/// </summary>
		internal Section(SectionType type)
		{
			if (!Enum.IsDefined(typeof(SectionType), type))
			{
				throw new InvalidEnumArgumentException("type", (int)type, typeof(SectionType));
			}
			m_type = type;
			m_proxyHash = new Hashtable();
			m_proxyHash2 = new Hashtable();
			m_controls = new ControlCollection(this);
			_virtualControls = new ControlCollection(this);
			_cachedControlCollection = new ControlCollection(this);
			_identity = System.Threading.Interlocked.Increment(ref _controlsCount);
		}

		/// <summary>
		/// Builds an exception with no message that carries the subreport name and an error code in
		/// its Data dictionary for the caller to inspect.
		/// </summary>
		internal static DataBuilderException SubreportNotSpecified(string subreport)
		{
			return new DataBuilderException
			{
				Data =
				{
					["Subreport"] = subreport,
					["ErrorCode"] = DataBuilderException.ErrorCodes.SubreportNotSpecified
				}
			};
		}

		/// <summary>
		/// Resolves SubReport controls that only hold a ReportName by loading the named layout
		/// through the report's resource locator. Controls that already have a Report, or that have
		/// an empty name, are left alone.
		/// </summary>
		private void LoadSubReports()
		{
			if (Report.ResourceLocator == null)
				return;

			foreach (var subreportControl in EngineControls.OfType<SubReport>())
			{
				if (subreportControl.Report != null)
					continue;
				if (string.IsNullOrEmpty(subreportControl.ReportName))
					continue;

				Resource resource = Report.ResourceLocator.GetResource(new ResourceInfo(subreportControl.ReportName, ResourceType.RdlnReport));

				// A missing resource leaves the control without a report, and
				// PrepareSubReportProxies then creates no proxy for it.
				if (resource.Value == null)
					continue;

				ArrayList parseErrors;
				var loadedSubreport = new SectionReport();

				using (var xreader = XmlReader.Create(resource.Value))
					loadedSubreport.LoadLayout(xreader, out parseErrors);

				// The loaded report is attached only when parsing reported an empty error list.
				if (parseErrors != null && parseErrors.Count == 0)
					subreportControl.Report = loadedSubreport;
			}
		}

		internal bool SubReportReadyExecuted
		{
			get { return _subReportReadyExecuted; }
		}

		#region IDispose
		/// <summary>
		/// Releases any resources used by the <see cref="Section"/> object
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the three control collections once; a second call, or a call with disposing
		/// false, does nothing, so Disposed fires at most once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!_disposed)
				{
					// Free any managed objects here.
					m_controls.Dispose();
					_virtualControls.Dispose();
					_cachedControlCollection.Dispose();
					_disposed = true;
					if (Disposed != null)
					{
						Disposed(this, EventArgs.Empty);
					}
				}
			}
		}
		#endregion

		#region IComponent
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISite Site
		{
			get { return _site; }
			set { _site = value; }
		}
		#endregion IComponent

		#region Interface for internal use

		/// <summary>
		/// Indicates whether the section is repeated.
		/// </summary>
		[Browsable(false)]
		public bool IsRepeated
		{
			get { return _isRepeated; }
		}

		#endregion Interface for internal use

		#region Events

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Disposed;

		/// <summary>
		/// Occurs when Section is being formatted.
		/// </summary>
		[DescriptionKey("Desc_Section_Format")]
		public event EventHandler Format;

		/// <summary>
		/// Occurs before the section is being printed.
		/// </summary>
		[DescriptionKey("Desc_Section_BeforePrint")]
		public event EventHandler BeforePrint;

		/// <summary>
		/// Occurs after the section is completed printing.
		/// </summary>
		[DescriptionKey("Desc_Section_AfterPrint")]
		public event EventHandler AfterPrint;

		/// <summary>
		/// Occurs after a child control or control text is added to the collection.
		/// </summary>
		[Browsable(false), DescriptionKey("Desc_Section_ControlAdded"), EditorBrowsable(EditorBrowsableState.Never)]
		public event ARControlEventHandler ControlAdded;

		/// <summary>
		/// Occurs after a child control or control text is removed from the collection.
		/// </summary>
		[Browsable(false), DescriptionKey("Desc_Section_ControlRemoved"), EditorBrowsable(EditorBrowsableState.Never)]
		public event ARControlEventHandler ControlRemoved;

		#endregion Events

		internal bool Loading { get; set; }

		internal void OnControlAdded(ARControlEventArgs controlEventArgs)
		{
			// Notifications are suppressed while Loading is set, so bulk loading of a layout
			// raises no per-control events.
			if (!Loading)
			{
				if (ControlAdded != null)
				{
					ControlAdded(this, controlEventArgs);
				}
			}
		}

		internal void OnControlRemoved(ARControlEventArgs controlEventArgs)
		{
			if (!Loading)
			{
				if (ControlRemoved != null)
				{
					ControlRemoved(this, controlEventArgs);
				}
			}
		}

		internal MivoVia.StyleSheet StyleSheet
		{
			set	{ m_controls.SetStyleSheet(value); }
		}

		/// <summary>
		/// Raises Format event, currently used for serializer.
		/// </summary>
		[Browsable(false)]
		internal void RaiseFormat()
		{
			if (Format != null)
			{
				Format(this, null);
			}
		}

		/// <summary>
		/// Maps a serialized type name to its section type. Any unrecognized or null name falls
		/// back to Detail.
		/// </summary>
		internal static SectionType TypeNameToType(string typeName)
		{
			switch (typeName)
			{
				case "ReportHeader": return SectionType.ReportHeader;
				case "PageHeader": return SectionType.PageHeader;
				case "GroupHeader": return SectionType.GroupHeader;
				case "Detail": return SectionType.Detail;
				case "GroupFooter": return SectionType.GroupFooter;
				case "PageFooter": return SectionType.PageFooter;
				case "ReportFooter": return SectionType.ReportFooter;
			}

			return SectionType.Detail;
		}

		#region Properties

		[Browsable(false)]
		public string Name
		{
			// When sited, the site's name is authoritative and is copied into _name, so the field
			// stays current if the host renames the component.
			get
			{
				var nm = _name;
				if (_site != null)
				{
					nm = _site.Name;
					_name = nm;
				}

				return nm;
			}
			set
			{
				// Assigning the current name is a no-op. Otherwise, an unsited band inside a
				// report must pass ValidateControlName, and any band inside a report must also
				// pass ValidateSiteName; either failure throws before the name changes.
				if (_name != value)
				{
					if ((Report != null) && (_site == null))
					{
						if (!Report.ValidateControlName(value))
						{
							throw new ReportException("Invalid Section Name: " + value)
							{
								ErrorCode = ReportProcessingError.InvalidReport
							};
						}
					}
					if (Report != null && !Report.ValidateSiteName(this, value))
					{
						throw new ReportException("Invalid Section Name: " + value +
												  ".  Report component already exists with that name.")
						{
							ErrorCode = ReportProcessingError.InvalidReport
						};
					}
					_name = value;
					// Pushes the new name to the site only when it differs, so a rename that
					// started at the site doesn't loop back into it.
					if (_site != null && _site.Name != _name)
					{
						_site.Name = _name;
					}
				}
			}
		}

		/// <summary>
		/// Gets the type of the <see cref="Section"/>
		/// </summary>
		[DescriptionKey("Desc_Section_Type"), Category("Behavior")]
		public SectionType Type
		{
			get { return m_type; }
		}

		/// <summary>
		/// Indicates whether the <see cref="Section"/> is visible
		/// </summary>
		[DescriptionKey("Desc_Section_Visible"), Category("Behavior"), DefaultValue(true)]
		public bool Visible
		{
			get { return m_bVisible; }
			set { m_bVisible = value; }
		}

		/// <summary>
		/// Gets or sets the height of the <see cref="Section"/> (inches)
		/// </summary>
		[DescriptionKey("Desc_Section_Height"), Category("Layout"), LocalizedDefaultValue("DefaultSectionHeight", typeof(float))]
		public float Height
		{
			get { return m_height; }
			set
			{
				// The 0 to MAX_HEIGHT check applies only while the report is not running; during a
				// run, layout may set any height, and negative values are clamped to 0 below.
				if (!SectionReport.IsRunning(Report))
				{
					if (value < 0 || value > MAX_HEIGHT)
					{
						throw new ArgumentOutOfRangeException("Height", string.Format(Resources.SectionHeightException, "Height", 0, MAX_HEIGHT));
					}
				}
				m_height = Math.Max(value, 0);
			}
		}

		/// <summary>
		/// Gets the location in the a running report
		/// Throws InvalidOperationException if the report is not in progress
		/// </summary>
		[Browsable(false), DescriptionKey("Desc_Section_CurrentLocation"), Category("Layout")]
		public PointF CurrentLocation
		{
			get
			{
				// Outside an in-progress run, a location that was never set throws;
				// ResetCurrentLocation clears it again.
				if (Report.State != SectionReport.ReportState.InProgress)
				{
					if (!this._currentLocation.HasValue)
					{
						throw new InvalidOperationException(Resources.Desc_Section_CurrentLocation_ErrorMessage);
					}
				}
				return this._currentLocation.Value;
			}
			internal set
			{
				this._currentLocation = value;
			}
		}

		internal void ResetCurrentLocation()
		{
			this._currentLocation = null;
		}

		protected bool RepeatToFillInternal
		{
			get { return _repeatToFill; }
			set { _repeatToFill = value; }
		}

		/// <summary>
		/// Gets or sets the specified background color
		/// </summary>
		[DescriptionKey("Desc_Section_BackColor"), Category("Appearance"), DefaultValue(typeof(Color), "Transparent")]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter))]
		public Color BackColor
		{
			get { return m_backColor; }
			set
			{
				if (m_backColor != value)
				{
					m_backColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets indication whether the <see cref="Section"/> grows to accommodate it's content
		/// </summary>
		[DescriptionKey("Desc_Section_CanGrow"), Category("Behavior"), DefaultValue(true)]
		public bool CanGrow
		{
			get { return m_bCanGrow; }
			set { m_bCanGrow = value; }
		}

		/// <summary>
		/// Gets or sets indication whether the <see cref="Section"/> shrinks to the smallest size possible
		/// </summary>
		[DescriptionKey("Desc_Section_CanShrink"), Category("Behavior"), DefaultValue(false)]
		public bool CanShrink
		{
			get { return m_bCanShrink; }
			set { m_bCanShrink = value; }
		}

		/// <summary>
		/// Gets the <see cref="ControlCollection"/>
		/// </summary>
		[
			DescriptionKey("Desc_Section_Controls"),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public ControlCollection Controls
		{
			get { return m_controls; }
		}

		internal ControlCollection EngineControls
		{
			get
			{
				// Rebuilds the merged list only when either source collection's version has
				// changed since the last build. AddWithoutNameCheck lets a virtual control share a
				// name with a design control without being rejected.
				if (_controlsVersion != Controls.Version || _virtualControls.Version != _virtualControlsVersion)
				{
					_cachedControlCollection.Clear();
					foreach (ARControl control in Controls)
					{
						_cachedControlCollection.AddWithoutNameCheck(control);
					}
					foreach (ARControl control in _virtualControls)
					{
						_cachedControlCollection.AddWithoutNameCheck(control);
					}
					_controlsVersion = Controls.Version;
					_virtualControlsVersion = _virtualControls.Version;
				}
				return _cachedControlCollection;
			}
		}

		internal void AddVirtualControl(ARControl control)
		{
			_virtualControls.Add(control);
		}

		#endregion Properties

		#region Misc

		internal void SetDirty(bool flag)
		{
			m_fDirty = flag;
		}

		/// <summary>
		/// Grows the height of the section to fit the contained controls.
		/// </summary>
		public void SizeToFit()
		{
			SizeToFit(true);
		}

		/// <summary>
		/// Grows or shrinks the height of the section to fit the contained controls.
		/// </summary>
		/// <param name="bAllowShrink">
		/// False to prevent the height of the section from shrinking.
		/// True to shrink as necessary to fit the contained controls.
		/// </param>
		/// <remarks>
		/// The section is made shorter when all controls in the section have shorter heights.
		/// By setting the bAllowShrink argument to false, you can prevent the height of the section from shrinking.
		/// </remarks>
		public void SizeToFit(bool bAllowShrink)
		{
			// Computes the lowest bottom of any control in inches, then applies it as the new
			// height.
			float fBottom = 0;
			foreach (ARControl c in Controls)
			{
				if (c is Line)
				{
					Line l = (Line)c;
					float temp = Math.Max(l.Y1, l.Y2);
					if (temp > fBottom)
					{
						// A line's bottom is its lower endpoint plus LineWeight/144, that is, half
						// the line weight converted from points to inches.
						fBottom = temp + (l.LineWeight / 144f);
					}
				}
				else if (c is PageBreak)
				{
					PageBreak pb = (PageBreak)c;
					if (pb.Location.Y > fBottom)
					{
						// A page break adds a fixed 0.05 inch below its position so the break
						// stays inside the band.
						fBottom = pb.Location.Y + 0.05f;
					}
				}
				else if (c is CrossSectionControl)
				{
					// A cross-section control starting in this band forbids shrinking and counts
					// only its start point plus half its line weight.
					bAllowShrink = false;
					CrossSectionControl csc = (CrossSectionControl)c;
					if (csc.Start.Y > fBottom)
					{
						fBottom = csc.Start.Y + csc.LineWeight / 144f / 2;
					}
				}
				else
				{
					RectangleF r = c.GetBounds();
					if (r.Bottom > fBottom)
					{
						fBottom = r.Bottom;
					}
				}
			}
			int sectIdx = Report.Sections.IndexOf(this);
			// Mirrored index: with 7 sections, index 1 maps to index 5. The loop then extends this
			// band to cover the end points of cross-section controls that live in the mirrored
			// section.
			int detailIdx = Report.Sections.Count - sectIdx - 1;
			foreach (ARControl c in Report.Sections[detailIdx].Controls)
			{
				if (c is CrossSectionControl)
				{
					CrossSectionControl csc = (CrossSectionControl)c;
					if (csc.End.Y > fBottom)
					{
						fBottom = csc.End.Y + csc.LineWeight / 144f / 2;
					}
				}
			}
			// An empty band also keeps its height when any section above it, up to the smaller of
			// its own or the mirrored index, holds a cross-section control.
			if (this.Controls.Count == 0)
			{
				sectIdx = Math.Min(sectIdx, detailIdx);
				for (int i = 0; i < sectIdx; i++)
				{
					if (!bAllowShrink)
					{
						break;
					}
					foreach (ARControl c in Report.Sections[i].Controls)
					{
						if (c is CrossSectionControl)
						{
							bAllowShrink = false;
							break;
						}
					}
				}
			}
			// Without shrinking allowed, the height changes only when the content reaches below
			// the current height. When sited, the change goes through the property descriptor so
			// the host observes it.
			if (bAllowShrink || fBottom > Height)
			{
				if (this._site != null)
				{
					var pd = TypeDescriptor.GetProperties(typeof(Section))["Height"];
					if (pd != null && fBottom != m_height)
					{
						pd.SetValue(this, fBottom);
					}
				}
				else
				{
					Height = fBottom;
				}
			}
		}

		/// <summary>
		/// Does nothing for an empty band, leaving any earlier list as it was. The list is sorted
		/// so CalcSplitPoint can stop at the first break beyond the band height.
		/// </summary>
		internal void PrepareBreakList()
		{
			if (m_controls.Count == 0)
			{
				return;
			}
			if (m_breakList != null) // has been executed
			{
				m_breakList.Clear();
			}
			else
			{
				m_breakList = new List<float>();
			}
			foreach (ARControl c in m_controls)
			{
				if (c is PageBreak pb && pb.Enabled)
				{
					m_breakList.Add(pb.Location.Y);
				}
			}
			m_breakList.Sort();
		}

		/// <summary>
		/// Widens a control's bounds by half of each side's border line width at the current page
		/// scale, converted from points to inches; a 2-point border adds about 0.0139 inch on that
		/// side.
		/// </summary>
		private RectangleF GetBorderBounds(ARControl control)
		{
			RectangleF bounds = control.GetBounds();
			
			var getBorderLineWidth = new Converter<BorderLineStyle, float>((style) => Border.GetBorderLineWidth(style, Report.DeviceInfo.PageScale) / 2f / 72f);

			float lineWidthLeft = getBorderLineWidth(control.Border.LeftStyle);
			float lineWidthRight = getBorderLineWidth(control.Border.RightStyle);
			float lineWidthTop = getBorderLineWidth(control.Border.TopStyle);
			float lineWidthBottom = getBorderLineWidth(control.Border.BottomStyle);

			bounds.Offset(-lineWidthLeft, -lineWidthTop);

			bounds.Width += lineWidthLeft + lineWidthRight;
			bounds.Height += lineWidthTop + lineWidthBottom;

			return bounds;
		}

		/// <summary>
		/// Performance improvement.
		/// </summary>
		private void PrepareSpanList()
		{
			// Groups visible controls, except subreports, into vertical clusters. Each control's
			// border-inclusive rectangle is stored in SpanRect for the grouping pass.
			List<ARControl> controlList = new List<ARControl>(m_controls.Count);
			if (m_spanList != null) // has been executed
			{
				m_spanList.Clear();
			}
			else
			{
				m_spanList = new ArrayList();
			}

			// take care of visible controls only
			foreach (ARControl control in m_controls)
			{
				if (control.Visible && !(control is SubReport))
				{
					control.SpanRect = GetBorderBounds(control);
					controlList.Add(control);
				}
			}
			controlList.Sort(ReportProcessor2.ControlTopComparer);

			// Walks the controls from the largest top upward, widening the cluster's top and
			// bottom until an earlier control lies entirely above the cluster's top, which closes
			// it. For A at 0-1, B at 0.5-1.5 and C at 2-3, the result is the spans (2,3) then
			// (0,1.5).
			float top = 0;
			int idx = controlList.Count - 1;
			float bottom = 0;
			while (idx >= 0)
			{
				ARControl cbItem = controlList[idx];
				top = cbItem.SpanRect.Top;
				bottom = cbItem.SpanRect.Bottom;
				bool spanClosed = false;
				for (int i = idx; i >= 0; i--)
				{
					ARControl item = controlList[i];
					if (bottom < item.SpanRect.Bottom)
					{
						bottom = item.SpanRect.Bottom;
					}
					if (item.SpanRect.Bottom <= top)
					{
						Span sp = new Span(top, bottom);
						// Zero-height clusters are not stored, and zero-height controls are
						// stepped over instead of starting a new cluster.
						if (sp.Top != sp.Bottom)
						{
							m_spanList.Add(sp);
						}
						if (item.SpanRect.Bottom > item.SpanRect.Top)
						{
							idx = i;
						}
						else
						{
							idx = i - 1;
						}
						spanClosed = true;
						break;
					}
					if (item.SpanRect.Top < top)
					{
						top = item.SpanRect.Top;
						idx = i - 1;
					}
				}
				if (!spanClosed)
				{
					break;
				}
			}

			// Adds the cluster that was still open when the walk ran out of controls.
			if (controlList.Count != 0) // last span
			{
				Span sp = new Span(top, bottom);
				m_spanList.Add(sp);
			}
			SpanListDirty = false;
		}

		/// <summary>
		/// Sets a new vertical position when page gets split within this section.
		/// </summary>
		/// <param name="start">Begining of area to be split (page split position).</param>
		/// <param name="availSpace">Available vertical space for this section.</param>
		/// <param name="bPageBreak">Indicates whether page break at split position is enabled.</param>
		/// <returns>New vertical position of a section after split.</returns>
		internal float CalcSplitPoint(float start, float availSpace, ref bool bPageBreak)
		{
			// Returns a position inside the band, -2 when no acceptable cut exists, or an enabled
			// page-break position, in which case bPageBreak is set to true.
			if (SpanListDirty)
				PrepareSpanList();

			bPageBreak = false;
			float target = start + availSpace;
			float bestHeight = m_height;
			int iMax = ((m_breakList == null) ? 0 : m_breakList.Count);
			if (Type != SectionType.PageHeader && Type != SectionType.PageFooter && (Type != SectionType.GroupHeader || RepeatStyle.None == m_repeatStyle || RepeatStyle.OnColumn == m_repeatStyle))
			// Page and column breaks apply only to sections that do not appear on every page.
			{
				for (int i = 0; i < iMax; i++)
				{
					float breakPos = (float)m_breakList[i];
					// A break at 0 counts only when the piece starts at 0. Because the list is
					// sorted, the first break past the band height ends the search.
					if ((breakPos > start || (start == 0 && breakPos == 0)) && (breakPos <= start + availSpace))
					{
						if (breakPos > bestHeight)
						{
							break;
						}
						bPageBreak = true;
						return breakPos;
					}
				}
			}
			// m_spanList runs bottom-up, so i == 0 is the lowest cluster, and lowerBottom holds
			// the top of the cluster below the current one. With the spans (2,3),(0,1.5), start 0
			// and availSpace 2.5, the cut is at 2, the top of the lower cluster.
			iMax = m_spanList.Count;
			float lowerBottom = 0;
			// Now look for good split points within this section.
			for (int i = 0; i < iMax; i++)
			{
				Span span = (Span)m_spanList[i];
				float bottom = span.Bottom;
				if ((bottom <= bestHeight) && (bottom <= target))
				{
					if (start >= bottom)
					{
						// Problem scenario ...
						// Section has height of 0.5 inches
						// 1st span spans from 0.0 to 0.25, its bottom is less than current split pos
						// 2nd span spans from 0.35 to 0.5 and gets us here
						// We don't want to split within this span because we would end up just
						// before the 1/3 inch line not just after.  
						return -2;
					}
					if (i == 0)
					{
						// The lowest cluster already fits, so the whole space up to the target can
						// be used.
						return target;
					}
					if (lowerBottom < target)
					{
						return lowerBottom;
					}
					if (bottom < lowerBottom)
					{
						// We need to take just part of this section.
						return target;
					}
					return bottom;
				}
				lowerBottom = ((Span)m_spanList[i]).Top;
			}
			if (iMax == 0)
			{
				return target;
			}
			// Special case for splitting within a huge span
			return -2;
		}

		/// <summary>
		/// Try to calc a better cut position by shortening any flexibly sized controls
		/// that cross the original cut positions.
		/// </summary>
		/// <param name="cutpos">
		/// The cut position.
		/// </param>
		/// <returns>
		/// -1 :  Unable to shorten controls.
		/// &gt;= 0: New cut position.
		/// </returns>
		internal float SmartCut(float cutpos)
		{
			// Collects visible, top-level controls that support flexible sizing and whose border
			// bounds contain the cut position.
			ArrayList al = new ArrayList();
			int iMax = m_controls.Count;
			for (int i = 0; i < iMax; i++)
			{
				ARControl c = m_controls[i];
				// don't process Lines or RTF objects here
				if (!c.SupportsFlexSize())
				{
					continue;
				}
				if (!c.Visible)
				{
					continue;
				}
				if (c.Parent != null && !(c.Parent is Section))
				{
					continue;
				}
				RectangleF r = this.GetBorderBounds(c);
				if (cutpos >= r.Top && cutpos <= r.Bottom)
				{
					al.Add(c);
				}
			}
			// Loop over controls in al to determine new cut position.
			// Receive smallest value.
			//
			iMax = al.Count;
			if (iMax == 0)
			{
				return -1;
			}
			float fBestCut;
			float fRelTop, fRelCutPos;

			// Ask the first flexible control if he can apply the cut.
			// We then ask if all the others can apply it to determine the minimum cut.
			//
			ARControl f = (ARControl)(al[0]);
			// The first collected control may move the cut through CalcCut; the others are only
			// asked whether they accept a cut at the original position. With cutpos 2.0 and a
			// first control at top 1.5, the relative cut is 0.5; if CalcCut changes it to 0.4, the
			// result is 1.9.
			fRelTop = f.GetBounds().Top;
			fRelCutPos = cutpos - fRelTop; // Ask control for this absolute pos.
			if (!f.CalcCut(ref fRelCutPos))
				return -1;
			fBestCut = fRelCutPos + fRelTop;
			for (int i = 1; i < iMax; i++)
			{
				{
					ARControl c = (ARControl)(al[i]);
					fRelTop = c.GetBounds().Top;
					float fCutPos = cutpos - fRelTop;
					if (!c.CanCut(fCutPos))
					{
						return -1;
					}
				}
			}
			return fBestCut;
		}

		#endregion

		#region Backup/Restore of Section data for rerun of Detail section
		/// <summary>
		/// Captures flags, height, layout state and the saved group value, then writes the control,
		/// bookmark and proxy state into a new MemoryStream held by the returned jo.
		/// </summary>
		internal jo BackupData()
		{
			jo jo = new jo();
			jo.bFormatCompleted = _bFormatCompleted;
			jo.m_backColor = m_backColor;
			jo.m_bIsRepeating = m_bIsRepeating;
			jo.m_bNeedsFixUp = m_bNeedsFixUp;
			jo.m_bPrintAtBottom = m_bPrintAtBottom;
			jo.m_bVisible = m_bVisible;
			jo.m_Height = m_height;
			jo.m_layoutAction = m_layoutAction;
			jo.m_savedGroupValue = m_savedGroupValue;
jo.m_newPage = m_newPage;
			jo.m_stream = new MemoryStream();
			SaveControlData(jo.m_stream);
			return jo;
		}

		/// <summary>
		/// Reverses BackupData: the stream is rewound before loading, so the same jo can be
		/// restored more than once.
		/// </summary>
		internal void RestoreData(jo data)
		{
			_bFormatCompleted = data.bFormatCompleted;
			m_backColor = data.m_backColor;
m_bIsRepeating = data.m_bIsRepeating;
			m_bNeedsFixUp = data.m_bNeedsFixUp;
			m_bPrintAtBottom = data.m_bPrintAtBottom;
			m_bVisible = data.m_bVisible;
			m_height = data.m_Height;
			m_layoutAction = data.m_layoutAction;
			m_savedGroupValue = data.m_savedGroupValue;
m_newPage = data.m_newPage;
			data.m_stream.Seek(0, SeekOrigin.Begin);
			LoadControlData(data.m_stream);
		}

		/// <summary>
		/// Reuses the jo and its stream, rewinding and overwriting it instead of allocating a new
		/// stream.
		/// </summary>
		internal jo ResaveData(jo data) // Faster than BackupData
		{
			data.bFormatCompleted = _bFormatCompleted;
			data.m_backColor = m_backColor;
data.m_bIsRepeating = m_bIsRepeating;
			data.m_bNeedsFixUp = m_bNeedsFixUp;
			data.m_bPrintAtBottom = m_bPrintAtBottom;
			data.m_bVisible = m_bVisible;
			data.m_Height = m_height;
			data.m_layoutAction = m_layoutAction;
			data.m_savedGroupValue = m_savedGroupValue;
			data.m_stream.Seek(0, SeekOrigin.Begin);
			SaveControlData(data.m_stream);
			return data;
		}

		/// <summary>
		/// The array is index-aligned with EngineControls, so the collection must not change before
		/// ApplyControlHeights uses it.
		/// </summary>
		internal float[] CaptureControlHeights()
		{
			var controls = EngineControls;
			var heights = new float[controls.Count];
			for (int i = 0; i < controls.Count; i++)
			{
				heights[i] = controls[i].Height;
			}
			return heights;
		}

		internal void ApplyControlHeights(float[] heights)
		{
			if (heights == null)
				return;

			var controls = EngineControls;
			// A null array is ignored, and a length mismatch copies only the shorter count.
			var count = Math.Min(controls.Count, heights.Length);
			for (int i = 0; i < count; i++)
			{
				controls[i].Height = heights[i];
			}
		}

		/// <summary>
		/// Stream layout: control count, each control's QuickSave data, pending bookmarks, then
		/// subreport proxies; LoadControlData must read in the same order. The writer is not
		/// disposed, so the stream stays open for the caller.
		/// </summary>
		internal void SaveControlData(Stream stream)
		{
			BinaryWriter binWriter = new BinaryWriter(stream, Encoding.Unicode);
			var soCount = EngineControls.Count;

			binWriter.Write(soCount); // Save # of dynamic controls.
			for (int i = 0; i < soCount; i++)
			{
				var soReportItem = (IRenderableControl)EngineControls[i]; // For performance.
				soReportItem.QuickSave(binWriter);
			}
			SavePendingBookmarks(binWriter);
			SaveSubReportProxies(binWriter);
		}

		internal void LoadControlData(Stream stream)
		{
			BinaryReader binReader = new BinaryReader(stream, Encoding.Unicode, true);

			// Controls are matched to saved entries by index, so EngineControls must hold the same
			// controls in the same order as when the data was saved.
			int loadCount = binReader.ReadInt32();	// Dynamic Control Count
			for (int i = 0; i < loadCount; i++)
			{
				var control = (IRenderableControl)EngineControls[i];
				control.QuickLoad(binReader);
			}
			LoadPendingBookmarks(binReader);
			LoadSubReportProxies(binReader);
		}

		#endregion Backup/Restore of Section data for rerun of Detail section

		#region QUICK data for progressive layout
		/// <summary>
		/// for join header and detail to work correct with nested detail, the controls have to be recreated
		/// </summary>
		internal void NewIdentity()
		{
			// Gives each control a new identity with parent id 0. Once a RichTextBox is met in a
			// GroupFooter, the id becomes -1 for that control and every later one, because it is
			// never reset.
			var controlsCount = EngineControls.Count;
			if (controlsCount == 0)
			{
				return;
			}
			bool isGroupFooter = this is GroupFooter;
			int parentId = 0;
			for (int index = 0; index < controlsCount; index++)
			{
				ARControl control = EngineControls[index];
				if (control is RichTextBox && isGroupFooter)
				{
					parentId = -1;
				}
				((IRenderableControl)control).NewIdentity(parentId);
			}
		}
		#endregion QUICK data for progressive layout

		#region Internal methods for Subreport support

		/// <summary>
		/// create new CSubProxy instances for all subreports
		/// main goal is for reinitializing between format and render mode, or usage of section as hdr or ftr between groups
		/// </summary>
		internal void PrepareSubReportProxies(bool cleanup = false)
		{
			// With cleanup, every existing proxy is dropped first; otherwise proxies for controls
			// already known are replaced in place.
			if (cleanup)
				CleanupSubReportProxies();

			LoadSubReports();

			foreach (var subreportControl in EngineControls.OfType<SubReport>().Where(c => c.Report != null))
			{
				var proxy = new CSubProxy(m_proxyInstanceCounter++);
				if (Report != null)
				{
					// The child report takes the parent's font resolver, a resource locator forked
					// by control name, and the parent's compatibility mode.
					subreportControl.Report.FontResolver = Report.FontResolver;
					subreportControl.Report.ResourceLocator = Report.ResourceLocator.Fork(subreportControl.Name);
					subreportControl.Report.CompatibilityMode = Report.CompatibilityMode;
					// Removing the handler before adding it keeps exactly one subscription when
					// proxies are prepared more than once.
					subreportControl.Report.LocateCredentials -= Report.OnSubreportLocateCredentials;
					subreportControl.Report.LocateCredentials += Report.OnSubreportLocateCredentials;
				}

				proxy.ExecReport = subreportControl.Report.GetIExecReport();
				proxy.Control = subreportControl;

				// Replace proxy if previously created for the same SubReport.
				CSubProxy existingProxy = m_subReports.FirstOrDefault(p => p.Control == subreportControl);
				int existingIndex = existingProxy == null ? -1 : m_subReports.IndexOf(existingProxy);
				if (existingIndex < 0)
				{
					m_subReports.Add(proxy);
				}
				else
				{
					m_subReports[existingIndex] = proxy;
				}
			}
			// Sorting by top gives SR_QueryLayout its top-to-bottom order and a valid previous
			// neighbour at each step.
			m_subReports.Sort(new SortSubReportProxiesByTopComparer());
		}

		private void CleanupSubReportProxies()
		{
			m_subReports.Clear();
		}

		/// <summary>
		/// indicates whether there's an active page break in this section
		/// </summary>
		/// <returns></returns>
		internal bool HasActivePageBreak()
		{
			// Reports the Enabled state of the last PageBreak in collection order, or false when
			// there is none.
			bool activePageBreak = false;
			foreach (ARControl c in m_controls)
			{
				if (c is PageBreak pb)
				{
					activePageBreak = pb.Enabled;
				}
			}
			
			return activePageBreak;
		}

		internal bool HasSubReports()
		{
			return m_subReports.Count > 0;
		}

		/// <summary>
		/// Writes per-proxy scalars and pieces in the order LoadSubReportProxies reads them. Object
		/// references go to the hashtables by proxy id; when the control has no report, the
		/// engine's report is used if the exec report is a ReportProcessor2.
		/// </summary>
		private void SaveSubReportProxies(BinaryWriter binWriter)
		{
			binWriter.Write(m_subReports.Count);
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				binWriter.Write(proxy.Id);
				binWriter.Write((uint)proxy.Status);
				binWriter.Write(proxy.CanGrow);
				binWriter.Write(proxy.CanShrink);
				binWriter.Write(proxy.Finished);
				binWriter.Write(proxy.Started);
				binWriter.Write(proxy.BindingComplete);
				binWriter.Write(proxy.ExecPos);
				binWriter.Write(proxy.TotalRendered);
				int nPieces = proxy.GetPieceCount();
				binWriter.Write(nPieces);
				for (int j = 0; j < nPieces; j++)
				{
					CSubProxy.ProxyPiece piece = proxy.GetProxyPiece(j);
					binWriter.Write(piece.m_execID2);
					binWriter.Write(piece.m_QLlength);
				}
				m_proxyHash[proxy.Id] = proxy.Control.Report;
				if (m_proxyHash[proxy.Id] == null)
				{
					ReportProcessor2 rep = proxy.ExecReport as ReportProcessor2;
					if (rep != null)
					{
						m_proxyHash[proxy.Id] = rep.m_report;
					}
				}
				m_proxyHash2[proxy.Id] = proxy.Control;
			}
		}

		/// <summary>
		/// Rebuilds the proxy list from the stream and reattaches each control and report through
		/// the hashtables filled at save time; a report found there also recreates the exec report.
		/// </summary>
		private void LoadSubReportProxies(BinaryReader binReader)
		{
			int count = binReader.ReadInt32();
			m_subReports.Clear();
			for (int i = 0; i < count; i++)
			{
				int id = binReader.ReadInt32();
				CSubProxy proxy = new CSubProxy(id);
				var report = (SectionReport)m_proxyHash[id];
				proxy.Control = (SubReport)m_proxyHash2[id];
				if (proxy.Control != null)
				{
					if (report != null)
					{
						proxy.Control.Report = report;
						proxy.ExecReport = report.GetIExecReport();
					}
					else
					{
						proxy.Control.Report = null;
					}
					proxy.Status = (ExecStatus)binReader.ReadUInt32();
					proxy.CanGrow = binReader.ReadBoolean();
					proxy.CanShrink = binReader.ReadBoolean();
					proxy.Finished = binReader.ReadBoolean();
					proxy.Started = binReader.ReadBoolean();
					proxy.BindingComplete = binReader.ReadBoolean();
					proxy.ExecPos = binReader.ReadSingle();
					proxy.TotalRendered = binReader.ReadSingle();
					int nPieces = binReader.ReadInt32();
					for (int j = 0; j < nPieces; j++)
					{
						uint execId2 = binReader.ReadUInt32();
						float len = binReader.ReadSingle();
						proxy.AddPiece(execId2, len);
					}
					m_subReports.Add(proxy);
				}
			}
		}

		/// <summary>
		/// call QuickRestart() with proper Exec Renderer
		/// this method is called once in the beginning of layout
		/// </summary>
		internal void RestartSubReports(SectionReport report)
		{
			// Runs PrepareSubReportProxies, then swaps each proxy for a fresh one with a new id
			// and Init state, so every layout pass starts each subreport from the beginning.
			PrepareSubReportProxies(false);
			if (m_subReports.Count == 0)
				return;

			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReport subreportControl = m_subReports[i].Control;
				CSubProxy proxy = new CSubProxy(m_proxyInstanceCounter++);
				if (subreportControl.Report != null)
				{
					if (report != null)
					{
						// The child uses the parent's run time and printer settings when a parent
						// report is given.
						subreportControl.Report.RunDateTime = report.RunDateTime;
						subreportControl.Report.PrinterPageSettings = report.PrinterPageSettings;
					}

					proxy.ExecReport = subreportControl.Report.GetIExecReport();
				}

				proxy.Control = subreportControl;
				proxy.Status = ExecStatus.Init;
				proxy.Started = false;
				proxy.BindingComplete = false;
				proxy.TotalRendered = 0;
				m_subReports[i] = proxy;
			}
		}

		/// <summary>
		/// True when some visible subreport is neither finished nor cancelled. Unlike
		/// SubReportsInProgress, a Completed status alone still counts as needing layout.
		/// </summary>
		internal bool SubReportsNeedLayout()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				if (proxy.Finished)
					continue;
				if (proxy.Status == ExecStatus.Cancelled)
					continue;
				if (!(proxy.Control?.Visible ?? false))
					continue;
				return true;
			}
			return false;
		}

		#region Private methods for Subreport support

		/// <summary>
		/// call SE_SetExecID() before SE_Save() to avoid unneeded page context being saved
		/// </summary>
		internal void SR_EnsureExecEnvironmentSave()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				IExecReport execReport = m_subReports[i].ExecReport;
				// Null exec reports are skipped.
				execReport?.SE_SetExecID(0xFFFFFFu, 0);
			}
		}

		/// <summary>
		/// every call to this method must be accompanied with SR_EnsureExecEnvironmentSave() call earlier
		/// </summary>
		internal void SR_Commit(uint execID, uint execID2, float cmTop, float cmBottom, DrawingPage page)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				IExecReport execReport = proxy.ExecReport;

				if (execReport != null)
					execReport.SE_SetExecID(execID, execID2);

				// A subreport starting at or below cmBottom has nothing on this piece; it records
				// a zero-length piece so CommitPieces adds nothing.
				if (proxy.Control.GetBounds().Top >= cmBottom)
				{
					proxy.SetPieceQLLength(execID2, 0);
					continue;
				}

				// Only started, unfinished subreports are told to commit; every proxy still folds
				// its pieces into TotalRendered.
				if (execReport != null && proxy.Started && !proxy.Finished)
				{
					ExecStatus dummy = ExecStatus.Init;
					execReport.RenderPage(page, 0, 0, 0, 0, ExecMode.Commit, ref dummy);
				}

				proxy.CommitPieces();
			}
		}

		/// <summary>
		/// every call to this method must be accompanied with SR_EnsureExecEnvironmentSave() call earlier
		/// </summary>
		internal void SR_Render(js rData)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];

				// Subreports not yet started are drawn only during a fix-up pass.
				if (!proxy.Started && !rData.m_fromFixUp)
					continue;

				IExecReport execReport = proxy.ExecReport;
				if (execReport == null)
					continue;

				execReport.SE_SetExecID(rData.m_execID, rData.m_execID2);

				RectangleF subReportRect = proxy.Control.GetBounds();
				// A subreport whose top lies below the available target height is marked not
				// ready, unless it has completed and cannot grow.
				if (subReportRect.Top - rData.m_splitPos >= rData.m_targetRect.Bottom - rData.m_targetRect.Top 
					&& (proxy.Status != ExecStatus.Completed || proxy.CanGrow))
				{
					ExecStatus dummy = ExecStatus.Init;
					execReport.RenderPage(rData.m_page, 0, 0, 0, 0, ExecMode.MarkNotReady, ref dummy);
					continue;
				}

				// Calculate page offset
				float descriptorXOffset = subReportRect.X;
				float descriptorYOffset = subReportRect.Y;

				RectangleF offset = rData.m_targetRect;
				offset.X += descriptorXOffset;
				offset.Width = subReportRect.Width;

				// Calculate how much we split off this start.
				if (rData.m_splitPos < descriptorYOffset)
				{
					float pageStartOffsetY = descriptorYOffset - rData.m_splitPos;
					offset.Y += pageStartOffsetY;
					offset.Height -= pageStartOffsetY;
				}

				DrawingPage drawingPage = rData.m_page;
				var canvas = new DrawCanvas(Report.DeviceInfo, Report.TextLayout,
					Report.ImageConverterService,
					drawingPage);
				canvas.SaveClip();
				// A subreport that cannot grow is clipped to its design height.
				if (proxy.CanGrow)
				{
					canvas.IntersectClip(offset.X, offset.Y, offset.Width, offset.Bottom);
				}
				else
				{
					canvas.IntersectClip(offset.X, offset.Y, offset.Width, subReportRect.Height);
				}

				ExecStatus oldStatus = proxy.Status;
				ExecMode eMode = ExecMode.Render;
				if (m_type == SectionType.PageFooter)
				{
					eMode |= ExecMode.ParentDoesntWrap;
				}
				if (rData.m_bParentAtStartOfPage)
				{
					eMode |= ExecMode.IsStartOfPage;
				}
				// SE_QueryPos gives the height laid out for this page; nothing is drawn when it is
				// 0.
				float renderAmount = execReport.SE_QueryPos();
				if (renderAmount != 0)
				{
					execReport.RenderPage(rData.m_page, offset.X, offset.Y, offset.Right, offset.Top + renderAmount, eMode, ref proxy.Status);
					SR_RenderCrossSectionControls(execReport, rData.m_page);
				}
				// A subreport that had completed and cannot grow stays Completed whatever status
				// the render returned.
				if (oldStatus == ExecStatus.Completed && !proxy.CanGrow)
				{
					proxy.Status = ExecStatus.Completed;
				}
				if (proxy.Status == ExecStatus.Completed || proxy.Status == ExecStatus.Cancelled)
				{
					proxy.Finished = true;
				}
				canvas.RestoreClip();

				// Render borders
				// Figure out how tall the rectangle is gonna be.
				if (renderAmount != 0)
				{
					RectangleF borderBounds = offset;
					if (!proxy.CanGrow)
					{
						// Border height follows the size rules: with an original height of 2, a
						// render of 2.6 is cut to 2 when growth is off, and a render of 1.2 is
						// raised to 2 when shrinking is off.
						if (renderAmount > proxy.Control.GetOrigHeight())
						{
							renderAmount = proxy.Control.GetOrigHeight();
							borderBounds.Height = proxy.Control.GetOrigHeight();
						}
					}
					if (!proxy.CanShrink)
					{
						if (renderAmount < proxy.Control.GetOrigHeight())
						{
							renderAmount = proxy.Control.GetOrigHeight();
						}
					}
					borderBounds.Height = renderAmount;

					// Render border only if we're on the last part of the section.
					if ((rData.m_splitPos <= (descriptorYOffset + proxy.TotalRendered + renderAmount)) && (subReportRect.Bottom >= rData.m_splitPos))
					{
						ARControl subReport = proxy.Control;
						bool bLastRenderBorder = (rData.m_splitPos <= descriptorYOffset);
						bool bEndOfReport = proxy.Finished;

						Border b = subReport.Border.Clone();
						// Without CloseBorder, the top edge appears only on the first piece (split
						// at or above the subreport's top) and the bottom edge only once the
						// subreport has finished.
						if (!((SubReport)subReport).CloseBorder)
						{
							b.BottomStyle = BorderLineStyle.NoBorder;
							b.TopStyle = BorderLineStyle.NoBorder;

							if (bLastRenderBorder)
							{
								b.TopStyle = subReport.Border.TopStyle;
							}
							if (bEndOfReport)
							{
								b.BottomStyle = subReport.Border.BottomStyle;
							}
						}

						canvas.DrawBorder(b, borderBounds.Left, borderBounds.Top, borderBounds.Width, borderBounds.Height);
					}
				}
				// Now figure out how big we are so we can position other stuff.
				float newExecPos = execReport.SE_QueryPos();
				// A position that drops from non-zero to 0 means the child has no more content:
				// the proxy is marked finished, and an Init or InProgress status becomes
				// Completed.
				if (proxy.ExecPos != 0 && newExecPos == 0)
				{
					proxy.Finished = true;
					if (proxy.Status == ExecStatus.InProgress || proxy.Status == ExecStatus.Init)
					{
						proxy.Status = ExecStatus.Completed;
					}
				}
				proxy.ExecPos = newExecPos;
			}
		}

		#region Commit and Cleanup
		internal void SR_ResetCommit(uint execID, uint execID2, DrawingPage page)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				IExecReport execReport = proxy.ExecReport;
				if (execReport == null)
					continue;

				// Only started, unfinished subreports have committed state to reset.
				if (proxy.Started && !proxy.Finished)
				{
					execReport.SE_SetExecID(execID, execID2);
					ExecStatus eStatus = ExecStatus.Init;
					execReport.RenderPage(page, 0, 0, 0, 0, ExecMode.ResetCommit, ref eStatus);
				}
			}
		}

		private static void SR_RenderCrossSectionControls(IExecReport execReport, DrawingPage page)
		{
			if (execReport is ReportProcessor2 processor)
			{
				// Cross-section controls are drawn only for a ReportProcessor2 child that logged
				// draw contexts for this page.
				if (processor.m_pageLayout.DrawingLog.GetDrawContexts(page).Count != 0)
					processor.m_pageLayout.RenderCrossSectionControls(page);
			}
		}

		internal void SR_Cleanup(uint instanceID)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				IExecReport execReport = proxy.ExecReport;
				if (execReport == null)
					continue;

				if (proxy.Started && !proxy.Finished)
				{
					execReport.SE_Cleanup(instanceID);
				}
			}
		}
		#endregion Commit and Cleanup

		/// <summary>
		/// QueryLayout() all subreport controls
		/// </summary>
		internal void SR_QueryLayout(SectionReport parentReport, jt rData)
		{
			// Lays out every subreport for the current page piece in top order, records how much
			// each consumed, moves other controls through SubReportProcessCanGrow, and finally
			// resizes the band. It also sets m_subReportSplitPos to the lowest position that is
			// safe to break at.
			RectangleF prevRect = new RectangleF(0, 0, 0, 0);
			float newSectionHeight = 0;
			bool bRerunRegion = false;
			_subReportReadyExecuted = true;
			if (m_subReports.Count == 0)
				return;

			bool depenedntSubReport = false;
			float nextSplitPoint2 = 0;
			m_subReportSplitPos = -1;
			m_subReportSplitTopOfReport = true;
			CSubProxy prevProxy = null;

			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];

				// The previous proxy in top order is used to postpone a subreport placed below one
				// that is still in progress.
				if (i != 0)
				{
					prevProxy = m_subReports[i - 1];
					if (prevProxy != null && prevProxy.Control != null)
					{
						prevRect = prevProxy.Control.GetBounds();
					}
				}

				IExecReport execReport = proxy.ExecReport;
				if (execReport == null)
				{
					proxy.Finished = true;
					continue;
				}

				execReport.SE_SetExecID(rData.m_execID, rData.m_execID2);
				RectangleF rRealSubReport = proxy.Control.GetBounds();

				// Parameters are bound once per proxy: each subreport parameter whose key matches
				// a parent field name receives that field's value as text, or "" when the value is
				// null.
				if (!proxy.BindingComplete)
				{
					proxy.BindingComplete = true;
					if (execReport.SE_GetParams() is ParameterCollection prms)
					{
						if (prms.Count > 0)
						{
							var availableParameters = parentReport.m_dataLayer.GetFields(null, null);
							var cnt = prms.Count;
							for (var j = 0; j < cnt; j++)
							{
								var parameter = prms[j];
								var index = availableParameters.IndexOf(parameter.Key);
								if (index != -1)
								{
									parameter.Value = availableParameters[index].Value != null ?
										availableParameters[index].Value.ToString() : "";
								}
							}
						}
					}
				}

				// Postpones the subreport when it starts beyond the available height, or below an
				// earlier subreport that is still running, and records that not everything was
				// executed.
				if ((rRealSubReport.Top - rData.m_splitPos >= rData.m_targetRect.Height)
					|| (prevProxy != null
						&& prevProxy.Status == ExecStatus.InProgress
						&& rRealSubReport.Top > prevRect.Bottom))
				{
					ExecStatus eStatus = ExecStatus.Init;
					execReport.RenderPage(rData.m_page, 0, 0, 0, 0, ExecMode.MarkNotReady, ref eStatus);
					_subReportReadyExecuted = false;
					continue;
				}

				if (proxy.Control.Visible && rRealSubReport.Top >= m_subReportSplitPos && proxy.Started)
				{
					m_subReportSplitPos = rRealSubReport.Top;
					m_subReportSplitTopOfReport = true;
				}

				float renderedPortion = 0;

				// First visit: grow/shrink flags come from the control, but are forced off in page
				// headers and footers. An invisible subreport is finished at once and only affects
				// height when it can shrink.
				if (!proxy.Started)
				{
					proxy.Started = true;
					proxy.Finished = false;

					proxy.SetPieceQLLength(rData.m_execID2, 0);

					var subReport = proxy.Control;
					proxy.CanGrow = subReport.CanGrow;
					proxy.CanShrink = subReport.CanShrink;
					if (m_type == SectionType.PageHeader || m_type == SectionType.PageFooter)
					{
						proxy.CanGrow = false;
						proxy.CanShrink = false;
					}
					if (!proxy.Control.Visible)
					{
						proxy.Finished = true;
						if (!proxy.CanShrink)
						{
							continue;
						}
						goto lbl_ApplySubReportHeight;
					}

					proxy.Status = ExecStatus.Init;
					proxy.ExecPos = 0f;

					// Calculate page offset
					RectangleF offset = rData.m_targetRect;
					offset.X += rRealSubReport.Left;
					offset.Width = rRealSubReport.Width;
					ExecMode eMode = ExecMode.Startup | ExecMode.Buffer;
					if (m_type == SectionType.PageFooter)
					{
						eMode |= ExecMode.ParentDoesntWrap;
					}
					// Calculate how much we split off this start.
					if (rData.m_splitPos < rRealSubReport.Top)
					{
						float pageStartOffsetY = rRealSubReport.Top - rData.m_splitPos;
						offset.Y += pageStartOffsetY;
						offset.Height -= pageStartOffsetY;
					}
					if (rData.m_bParentAtStartOfPage)
					{
						eMode |= ExecMode.IsStartOfPage;
					}

					string userName = null;
					string password = null;
					if (proxy.Control.Report != null)
					{
						// Credentials are looked up under the control's ReportName, falling back
						// to the parent report's name, then to "Report".
						var reportName = string.IsNullOrEmpty(proxy.Control.ReportName)
							? string.IsNullOrEmpty(Report.Name) ? "Report" : Report.Name
							: proxy.Control.ReportName;

						parentReport.TryGetCredentials(proxy.Control.Report?.DataSource, reportName, out userName, out password);
					}

					// A failed initialization finishes the proxy; a shrinkable subreport then
					// collapses to height 0.
					if (!execReport.SE_Initialize(parentReport, userName, password, offset.Left, offset.Top, offset.Right, offset.Bottom))
					{
						proxy.Finished = true;
						// Couldn't initialize properly, error was reported
						if (!proxy.CanShrink)
						{
							continue;
						}
						newSectionHeight = 0;
						goto lbl_ApplySubReportHeight;
					}

					// Runs the first buffered pass with EPSILON added to the bottom edge of the
					// area.
					execReport.RenderPage(rData.m_page, offset.Left, offset.Top, offset.Right, offset.Bottom + EPSILON, eMode, ref proxy.Status);

					proxy.ExecPos = execReport.SE_QueryPos();
					if (proxy.ExecPos > 0)
					{
						rData.m_bParentAtStartOfPage = false;
					}
					// Position 0 after the first pass means nothing fitted. An unfinished
					// subreport moves the split to its top. If it is in progress, it fills the
					// rest of the page: for a target height of 9, split 0 and top 2, the portion
					// is 9 - 2 = 7.
					if (proxy.ExecPos == 0)
					{
						if (proxy.Status != ExecStatus.Completed && proxy.Status != ExecStatus.CompletedInBuffer && proxy.Status != ExecStatus.Cancelled)
						{
							if (rRealSubReport.Top >= m_subReportSplitPos)
							{
								m_subReportSplitPos = rRealSubReport.Top;
								m_subReportSplitTopOfReport = true;
								nextSplitPoint2 = rRealSubReport.Bottom;
							}

							if (proxy.Status == ExecStatus.InProgress)
							{
								float splitOff = 0f;

								if (rData.m_splitPos < rRealSubReport.Top && proxy.TotalRendered == 0)
								{
									float pageStartOffsetY = rRealSubReport.Top - rData.m_splitPos;
									offset.Y += pageStartOffsetY;
									offset.Height -= pageStartOffsetY;
									splitOff = rRealSubReport.Top - rData.m_splitPos;
								}
								renderedPortion = rData.m_targetRect.Bottom - rData.m_targetRect.Top - splitOff;
								proxy.SetPieceQLLength(rData.m_execID2, renderedPortion);
								newSectionHeight = proxy.TotalRendered + renderedPortion;

								var control = proxy.Control;
								var controlBounds = control.GetBounds();
								var sizeDelta = newSectionHeight - controlBounds.Height;

								if (sizeDelta > 0)
								{
									SubReportProcessCanGrow(control, sizeDelta, ref nextSplitPoint2);
								}
							}
							// Unless this is a Detail band with KeepTogether, the remaining
							// subreports are not processed on this pass.
							if (!(this is Detail detail) || !detail.KeepTogether)
							{
								break;
							}
						}
						// Found no place to split...
						if (proxy.Status == ExecStatus.Cancelled)
						{
							newSectionHeight = 0;
							goto lbl_ApplySubReportHeight;
						}
						if (proxy.Status == ExecStatus.InProgress || rRealSubReport.Height == 0)
						{
							continue;
						}
						newSectionHeight = 0;
						goto lbl_ApplySubReportHeight;
					}
					// Content was produced: cancelled finishes the proxy, in progress takes the
					// rest of the page, and completed takes exactly the height laid out.
					if (proxy.Status == ExecStatus.Cancelled)
					{
						proxy.Finished = true;
						continue;
					}
					else if (proxy.Status == ExecStatus.InProgress)
					{
						float splitOff = 0f;
						if (rData.m_splitPos < rRealSubReport.Top && proxy.TotalRendered == 0)
						{
							float pageStartOffsetY = rRealSubReport.Top - rData.m_splitPos;
							offset.Y += pageStartOffsetY;
							offset.Height -= pageStartOffsetY;
							splitOff = rRealSubReport.Top - rData.m_splitPos;
						}
						renderedPortion = rData.m_targetRect.Bottom - rData.m_targetRect.Top - splitOff;
						proxy.SetPieceQLLength(rData.m_execID2, renderedPortion);
						newSectionHeight = proxy.TotalRendered + renderedPortion;
					}
					else
					{
						renderedPortion = proxy.ExecPos;
						proxy.SetPieceQLLength(rData.m_execID2, proxy.ExecPos);
						newSectionHeight = proxy.ExecPos;
					}
				} // end of loop block for incomplete exec reports
				else
				{
					// Later visits skip finished or never-initialized proxies. A completed,
					// non-growing subreport that the split has already passed is finished.
					if (proxy.Finished || (proxy.Status == ExecStatus.Init))
					{
						continue;
					}
					if (rData.m_splitPos > rRealSubReport.Bottom && proxy.Status == ExecStatus.Completed && !proxy.CanGrow)
					{
						proxy.Finished = true;
						continue;
					}

					RectangleF offset = rData.m_targetRect;
					offset.X += rRealSubReport.X;
					float pageStartOffsetY = 0;
					// Calculate how much we split off this start.
					if (rData.m_splitPos < rRealSubReport.Top && proxy.TotalRendered == 0)
					{
						pageStartOffsetY = rRealSubReport.Top - rData.m_splitPos;
						offset.Y += pageStartOffsetY;
						offset.Height -= pageStartOffsetY;
						rData.m_bParentAtStartOfPage = false;
					}

					// A CompletedInBuffer status survives the extra buffered pass instead of being
					// replaced by the status it returns.
					bool realStatus = proxy.Status == ExecStatus.CompletedInBuffer;
					ExecMode eMode = ExecMode.Buffer;
					if (m_type == SectionType.PageFooter)
					{
						eMode |= ExecMode.ParentDoesntWrap;
					}
					if (rData.m_bParentAtStartOfPage)
					{
						eMode |= ExecMode.IsStartOfPage;
					}
					execReport.RenderPage(rData.m_page, offset.Left, offset.Top, offset.Right, offset.Bottom, eMode, ref proxy.Status);
					proxy.ExecPos = execReport.SE_QueryPos();
					if (realStatus)
					{
						proxy.Status = ExecStatus.CompletedInBuffer;
					}

					if (proxy.ExecPos > 0)
					{
						rData.m_bParentAtStartOfPage = false;
					}
					if (proxy.ExecPos == 0)
					{
						if (proxy.Status != ExecStatus.Completed && proxy.Status != ExecStatus.CompletedInBuffer && proxy.Status != ExecStatus.Cancelled)
						{
							if (m_subReportSplitPos <= rData.m_splitPos)
							{
								m_subReportSplitPos = rData.m_splitPos;
								m_subReportSplitTopOfReport = true;
							}
							break;
						}
						if (proxy.Status == ExecStatus.Cancelled)
						{
							newSectionHeight = 0;
							goto lbl_ApplySubReportHeight;
						}
						if (!proxy.Started || proxy.Status != ExecStatus.Completed || proxy.TotalRendered != 0)
						{
							continue;
						}
					}

					if (proxy.Status == ExecStatus.InProgress)
					{
						renderedPortion = rData.m_targetRect.Bottom - rData.m_targetRect.Top - pageStartOffsetY;
					}
					else
					{
						renderedPortion = proxy.ExecPos;
					}
					if (renderedPortion < 0)
						renderedPortion = 0;

					proxy.SetPieceQLLength(rData.m_execID2, renderedPortion);
					// The height so far is everything committed on earlier pages plus every piece
					// recorded for this page.
					newSectionHeight = (float)(proxy.TotalRendered + proxy.GetTotalPieceLengthOnPage());

					if (proxy.ExecPos > 0)
					{
						rData.m_bParentAtStartOfPage = false;
					}
				}

				float subReportOrigHeight = proxy.Control.GetOrigHeight();
				// A non-growing subreport that has filled its design height is cut to that height
				// and shut down.
				if (!proxy.CanGrow && renderedPortion >= subReportOrigHeight)
				{
					newSectionHeight = subReportOrigHeight;
					proxy.SetPieceQLLength(rData.m_execID2, newSectionHeight);
					proxy.ExecReport.SE_Shutdown();
					proxy.Status = ExecStatus.Completed;
				}
				else if (!m_bCanGrow && (rRealSubReport.Top + proxy.ExecPos >= m_height))
				{
					float value;
					if (proxy.CanShrink && renderedPortion < subReportOrigHeight)
					{
						value = renderedPortion;
					}
					else
					{
						value = Math.Min(renderedPortion, m_height);
					}
					proxy.SetPieceQLLength(rData.m_execID2, value);
					newSectionHeight = value;
					bRerunRegion = true;
					proxy.Status = ExecStatus.Completed;
				}

			lbl_ApplySubReportHeight:
				// If we got smaller, or able to resize bigger than the original.
				if (((proxy.CanShrink && (newSectionHeight < rRealSubReport.Height)) || (proxy.CanGrow && (newSectionHeight > rRealSubReport.Height))) || bRerunRegion)
				{
					SubReport subReport = proxy.Control;
					RectangleF rBounds = subReport.GetBounds();
					float fSizeDelta = newSectionHeight - rBounds.Height;
					SubReportProcessCanGrow(subReport, fSizeDelta, ref nextSplitPoint2);
					depenedntSubReport = true;

					// Make sure we have a split point if the layout ends in the middle of a subreport.
					if (proxy.Control.Visible)
					{
						float splitPoint = rRealSubReport.Top + newSectionHeight;
						if (splitPoint > m_subReportSplitPos)
						{
							m_subReportSplitPos = splitPoint;
							m_subReportSplitTopOfReport = false;
						}
					}
					if (subReport.Border != null)
					{
						// A bottom border or shadow raises both split positions by the inflated
						// border height in points divided by 72. A shadow adds a further fixed
						// amount.
						if (subReport.Border.BottomStyle != BorderLineStyle.NoBorder || subReport.Border.Shadow)
						{
							RectangleF borderWidth = subReport.Border.Inflate(1, new Rectangle(0, 0, 0, 0));
							float shiftAmount = -(borderWidth.Height + borderWidth.Top) / 72f;
							if (subReport.Border.Shadow)
							{
								shiftAmount += 0.027777778f;
							}
							m_subReportSplitPos += shiftAmount;
							nextSplitPoint2 += shiftAmount;
						}
					}
				}
				// The split position is never left above the bottom of a visible subreport.
				if (proxy.Control.Visible)
				{
					RectangleF subReportBounds = proxy.Control.GetBounds();
					if (subReportBounds.Bottom > m_subReportSplitPos)
					{
						m_subReportSplitPos = subReportBounds.Bottom;
						m_subReportSplitTopOfReport = false;
					}
				}
				if (!proxy.CanGrow && proxy.ExecPos >= rRealSubReport.Height)
				{
					proxy.Status = ExecStatus.Completed;
				}
			}

			// Spans are rebuilt because subreport resizing may have moved controls.
			PrepareSpanList();

			if (!depenedntSubReport)
			{
				return;
			}
			// The band grows to the lowest control bottom only with CanGrow. Below its height, it
			// shrinks only with CanShrink; otherwise it keeps at least m_cachedHeight. For height
			// 3, bottom 2.5 and cached 2.8 without shrink, the result is 2.8.
			if (nextSplitPoint2 > m_height)
			{
				if (m_bCanGrow)
				{
					Height = nextSplitPoint2;
				}
			}
			else
			{
				if (m_bCanShrink)
				{
					Height = nextSplitPoint2;
				}
				else
				{
					if (nextSplitPoint2 < m_cachedHeight)
					{
						Height = m_cachedHeight;
					}
					else
					{
						Height = nextSplitPoint2;
					}
				}
			}
		}

		/// <summary>
		/// Changes one subreport's height by subReportShiftAmount and pushes down every control in
		/// later vertical bands by the change in its own band's bottom. The lowest resulting bottom
		/// is returned in pLastPosOnSection, which defaults to the band height.
		/// </summary>
		private void SubReportProcessCanGrow(SubReport pSubReportControl, float subReportShiftAmount, ref float pLastPosOnSection)
		{
			// Layout this section and handle grow/shrink of the given subreport control.

			ARControl iCbObj;
			RectangleF rBounds;
			float lastBottom = 0f;
			float lastBottom2;
			RectangleF iRect;

			float sectionHeight = 0f;

			pLastPosOnSection = m_height;

			int loopRange = EngineControls.Count;
			if (loopRange == 0)
			{
				return;
			}

			List<ARControl> controlsList = new List<ARControl>(loopRange);

			int controlsSorted = 0;

			for (int i = 0; i < loopRange; i++)
			{
				iCbObj = EngineControls[i];
				// Visible controls, enabled page breaks and every SubReport, even an invisible
				// one, take part in the shift; other hidden controls stay where they are.
				if (!iCbObj.Visible && !(iCbObj is PageBreak) && !(iCbObj is SubReport))
					continue;

				// We need to sort all visible controls and the breaks that are enabled.
				if (iCbObj.Visible || (iCbObj is SubReport) || ((iCbObj is PageBreak pb) && pb.Enabled))
				{
					controlsList.Add(iCbObj);
					controlsSorted++;

					iRect = iCbObj.GetBounds();
					if (iRect.Bottom > sectionHeight)
						sectionHeight = iRect.Bottom;
				}
			}

			// Sort the controls by top ..
			controlsList.Sort(ReportProcessor2.ControlTopComparer);

			loopRange = controlsSorted;

			ArrayList list = new ArrayList();

			// Splits the sorted controls into bands: a new band starts when a control's top
			// reaches the current band's bottom (within EPSILON). For A at 0-1, B at 0.5-1.2 and C
			// at 1.2-2, the bands are {A,B} and {C}, and list holds [2,3], the start index of each
			// later band plus an end marker.
			float clTop = -1, clBottom = -1;
			int i2;
			for (i2 = 0; i2 < loopRange; i2++)
			{
				iCbObj = controlsList[i2];
				rBounds = iCbObj.GetBounds();
				if (iCbObj is SubReport)
				{
					if (rBounds.Bottom < rBounds.Top)
					{
						rBounds.Height = 0f;
					}
				}
				if (clTop == -1)
				{
					clTop = rBounds.Top;
					clBottom = rBounds.Bottom;
				}
				else if ((Math.Abs(rBounds.Top - clBottom) < EPSILON) || (rBounds.Top > clBottom))
				{
					list.Add(i2);
					clTop = rBounds.Top;
					clBottom = rBounds.Bottom;
				}
				else
				{
					if (rBounds.Bottom > clBottom)
						clBottom = rBounds.Bottom;
				}
			}
			list.Add(i2);

			if (controlsSorted != 0)
			{
				// Resize the working arrays only when they are too small.
				if (controlsSorted > m_optSize1)
				{
					m_pSizeArray = new SizeF[controlsSorted];
					m_bChangedArray = new bool[controlsSorted];
					m_pShiftAmount = new float[controlsSorted];
					//
					if ((m_pSizeArray == null) || (m_bChangedArray == null) || (m_pShiftAmount == null))
					{
						return;
					}

					m_optSize1 = controlsSorted;
				}
			}
			else return;

			bool bFoundPerform = false;
			for (int i = 0; i < controlsSorted; i++)
			{
				iCbObj = controlsList[i];
				m_pShiftAmount[i] = 0;
				rBounds = iCbObj.GetBounds();
				if (iCbObj == pSubReportControl)
				{
					bFoundPerform = true;
					m_bChangedArray[i] = true;
					m_pSizeArray[i].Height = rBounds.Height + subReportShiftAmount;
					m_pSizeArray[i].Width = rBounds.Width;
				}
				else
				{
					m_bChangedArray[i] = false;
				}
			}
			// Without the target control, and with a band that can neither grow nor shrink, there
			// is nothing to recompute.
			if (!bFoundPerform && !m_bCanGrow && !m_bCanShrink)
			{
				return;
			}

			if (bFoundPerform)
			{
				int iStart = 0, iMax = list.Count;
				float clBot2Top;
				// For each band, the difference between its bottom with new sizes and its original
				// bottom is added to every later control's shift. If the subreport in the first
				// band grows from bottom 1.2 to 2.7, C moves down 1.5.
				for (int iItem = 0; iItem < iMax; iItem++)
				{
					lastBottom = 0;
					lastBottom2 = 0;
					int iLast = iStart;
					iStart = (int)(list[iItem]);
					for (int i1 = iLast; i1 < iStart; i1++)
					{
						iCbObj = controlsList[i1];
						rBounds = iCbObj.GetBounds();
						if (rBounds.Bottom > lastBottom)
							lastBottom = rBounds.Bottom;
						if (m_bChangedArray[i1])
						{
							rBounds.Height = m_pSizeArray[i1].Height;
							// A resized control with zero height doesn't lower the band bottom
							// unless it is the target subreport itself.
							if (rBounds.Bottom > lastBottom2
								&& (rBounds.Height != 0 || iCbObj == pSubReportControl))
								lastBottom2 = rBounds.Bottom;
						}
						else
						{
							if (rBounds.Bottom > lastBottom2)
								lastBottom2 = rBounds.Bottom;
						}
					}
					clBot2Top = lastBottom2 - lastBottom;
					if (clBot2Top != 0)
					{
						for (int i1 = iStart; i1 < loopRange; i1++)
						{
							m_pShiftAmount[i1] += clBot2Top;
						}
					}
				}
			}

			// Resize the changed controls and move the following ones.
			lastBottom = 0f;
			for (int i = 0; i < controlsSorted; i++)
			{
				iCbObj = controlsList[i];
				if (m_bChangedArray[i])
				{
					RectangleF rectResize = iCbObj.GetBounds();
					iCbObj.Size = new SizeF(iCbObj.Size.Width, rectResize.Height + subReportShiftAmount);
				}

				// This only happens after we have sized the controls
				rBounds = iCbObj.GetBounds();
				if (m_pShiftAmount[i] != 0)
				{
					rBounds.Offset(0, m_pShiftAmount[i]);
					iCbObj.SetBounds(rBounds);
				}
				// Lines use their lower endpoint; other controls use their shifted bounds to find
				// the new lowest position.
				if (iCbObj is Line)
				{
					lastBottom = (float)Math.Max(lastBottom, ReportProcessor2.GetLineBottom((Line)iCbObj));
				}
				else if (rBounds.Bottom > lastBottom)
				{
					lastBottom = rBounds.Bottom;
				}
			}
			pLastPosOnSection = lastBottom;
			// Moves bottom-anchored lines to the new bottom, then rebuilds the break list because
			// page breaks may have moved.
			AnchorLines(pLastPosOnSection);

			// Cleanup, return to state we had before.
			PrepareBreakList();
		}

		/// <summary>
		/// Moves the lower endpoint of each bottom-anchored line to height. A horizontal line
		/// (endpoints within 0.001) is placed half a device pixel above height; at 96 DPI, that is
		/// about 0.0052 inch.
		/// </summary>
		private void AnchorLines(float height)
		{
			foreach (ARControl cb in EngineControls)
			{
				if (cb is Line l)
				{
					if (!l.AnchorBottom)
						continue;

					int cmp = CompareCoordinate(l.Y1, l.Y2);
					if (cmp > 0)
					{
						l.Y1 = height;
					}
					else if (cmp < 0)
					{
						l.Y2 = height;
					}
					else
					{
						// want to avoid drawing 2-pixels heigth line if height is on pixel grid
						float offset = 0.5f / Report.DeviceInfo.DpiY;
						l.Y1 = l.Y2 = height - offset;
					}
				}
			}
		}

		private static int CompareCoordinate(float v1, float v2)
		{
			if (Math.Abs(v1 - v2) <= CoordCompareSensitivity)
				return 0;
			return v1.CompareTo(v2);
		}

		internal void AnchorLines()
		{
			AnchorLines(Height);
		}

		/// <summary>
		/// Like SubReportsNeedLayout, but also excludes Completed subreports; it reads
		/// Control.Visible without a null check.
		/// </summary>
		internal bool SubReportsInProgress()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				CSubProxy proxy = m_subReports[i];
				if (proxy.Finished)
					continue;
				if (proxy.Status == ExecStatus.Completed)
					continue;
				if (proxy.Status == ExecStatus.Cancelled)
					continue;
				if (!proxy.Control.Visible)
					continue;
				return true;
			}
			return false;
		}

		#endregion Private methods for Subreport support
		#endregion

		#region Virtual methods

		/// <summary>
		/// Fires <see cref="BeforePrint" /> event and runs the BeforePrint script of the section.
		/// </summary>
		internal void FireBeforePrint(SectionReport report)
		{
			// Handlers run before the script method named after the band, e.g.
			// "Detail1_BeforePrint".
			if (BeforePrint != null)
			{
				BeforePrint(this, EventArgs.Empty);
			}
			if (report.m_scriptEngine != null)
			{
				report.m_scriptEngine.ExecuteMethod($"{Name}_BeforePrint");
			}
		}

		/// <summary>
		/// Fires <see cref="AfterPrint" /> event.
		/// </summary>
		internal void FireAfterPrint(SectionReport report)
		{
			if (AfterPrint != null)
			{
				AfterPrint(this, EventArgs.Empty);
			}
			if (report.m_scriptEngine != null)
			{
				report.m_scriptEngine.ExecuteMethod($"{Name}_AfterPrint");
			}
		}

		/// <summary>
		/// Queues values only on the first blanking pass; the Fill and Restore methods must visit
		/// the same controls in the same order with the same per-type sequence.
		/// </summary>
		private void PreserveValue<TP>(TP propValue)
		{
			if (_isEmptyForTheFirstTime)
			{
				_controlsValues.Enqueue(propValue);
			}
		}

		private TR RetrieveValue<TR>()
		{
			return (TR) _controlsValues.Dequeue();
		}

		/// <summary>
		/// Puts back the values saved by FillControlsWithEmptyData in queue order: Barcode text
		/// then supplement text, CheckBox state then text. It stops as soon as the queue is empty.
		/// </summary>
		internal void RestoreDataAfterRepeatDetails()
		{
			_isEmptyForTheFirstTime = true;

			foreach (ARControl control in Controls)
			{
				if (_controlsValues.Count == 0)
				{
					return;
				}
				if (control is TextBox)
				{
					((TextBox)control).Text = RetrieveValue<string>();
				}
				else if (control is Label)
				{
					((Label)control).Text = RetrieveValue<string>();
				}
				else if (control is RichTextBox)
				{
					((RichTextBox)control).Text = RetrieveValue<string>();
				}
				else if (control is Barcode)
				{
					var barcode = (Barcode) control;
					barcode.Text = RetrieveValue<string>();
					barcode.SupplementText = RetrieveValue<string>();
				}
				else if (control is CheckBox)
				{
					var checkBox = (CheckBox)control;
					checkBox.Checked = RetrieveValue<bool>();
					checkBox.Text = RetrieveValue<string>();
				}
				else if (control is Picture)
				{
					((Picture)control).Image = RetrieveValue<Image>();
				}
			}
		}

		/// <summary>
		/// Clears text, check state and images on a repeated band while saving the originals, so
		/// the repeat prints without data.
		/// </summary>
		private void FillControlsWithEmptyData()
		{
			foreach (ARControl control in Controls)
			{
				if (control is TextBox)
				{
					var textField = (TextBox) control;
					PreserveValue(textField.Text);
					textField.Text = "";
				}
				else if (control is Label)
				{
					var label = (Label) control;
					PreserveValue(label.Text);
					label.Text = "";
				}
				else if (control is RichTextBox)
				{
					var richTextBox = (RichTextBox) control;
					PreserveValue(richTextBox.Text);
					richTextBox.Text = "";
				}
				else if (control is Barcode)
				{
					var barcode = (Barcode) control;
					PreserveValue(barcode.Text);
					PreserveValue(barcode.SupplementText);
					barcode.Text = "";
					barcode.SupplementText = "";
				}
				else if (control is CheckBox)
				{
					var checkBox = (CheckBox) control;
					PreserveValue(checkBox.Checked);
					PreserveValue(checkBox.Text);
					checkBox.Checked = false;
					checkBox.Text = "";
				}
				else if (control is Picture)
				{
					var obj = (Picture) control;
					PreserveValue(obj.Image);
					obj.Image = null;
				}
			}
			_isEmptyForTheFirstTime = false;
		}

		/// <summary>
		/// Virtual method to be executed when processing the section.
		/// </summary>
		internal void FireFormat(SectionReport report, PointF location)
		{
			// Order matters: the location is set, subreport exec ids are reset, expressions run
			// (not for group footers or a repeating group header), a repeated band is blanked,
			// then the Format event and script run before subreports restart.
			CurrentLocation = location;
			SR_EnsureExecEnvironmentSave();
			bool isGroupHeaderRepeat = this.Type == SectionType.GroupHeader && this.m_bIsRepeating;
			if (this.Type != SectionType.GroupFooter && !isGroupHeaderRepeat)
			{
				RunControlScripts(report);
			}

			if (IsRepeated)
			{
				FillControlsWithEmptyData();
			}

			RaiseFormat();

			report.m_scriptEngine?.ExecuteMethod($"{Name}_Format");

			RestartSubReports(report);
		}
		#endregion Virtual methods

		#region Sectional Bookmarks
		[DescriptionKey("Desc_Section_AddBookmark")]
		public void AddBookmark(string text)
		{
			// Null or empty text adds nothing; a public bookmark sits at the band's top (offset
			// 0).
			if (!string.IsNullOrEmpty(text))
				AddBookmark(text, 0);
		}

		/// <summary>
		/// Creates the empty list on first use, so later additions and counting share it.
		/// </summary>
		internal void GetBookmarkCount(out int ctr)
		{
			if (m_pendingBookmarks == null)
				m_pendingBookmarks = new ArrayList();
			ctr = m_pendingBookmarks.Count;
		}

		internal void AddBookmark(string text, float sectionPosition)
		{
			SectionBookmark b = new SectionBookmark();
			if (m_pendingBookmarks == null)
				m_pendingBookmarks = new ArrayList();

			b.Text = text;
			b.RelativeOffset = sectionPosition;
			m_pendingBookmarks.Add(b);
		}

		private class SectionBookmark
		{
			#region Public Members
			public string Text = "";
			public float RelativeOffset;
			#endregion Public Members
		}

		/// <summary>
		/// Writes the count, then each bookmark's text and offset; LoadPendingBookmarks reads in
		/// this order.
		/// </summary>
		private void SavePendingBookmarks(BinaryWriter binWriter)
		{
			int count = ((m_pendingBookmarks == null) ? 0 : m_pendingBookmarks.Count);
			binWriter.Write(count);
			
			for (int i = 0; i < count; i++)
			{
				SectionBookmark b = (SectionBookmark)m_pendingBookmarks[i];
				binWriter.Write(b.Text);
				binWriter.Write(b.RelativeOffset);
			}
		}

		private void LoadPendingBookmarks(BinaryReader binReader)
		{
			int count = binReader.ReadInt32();
			// A zero count resets the list to null, as if no bookmark had ever been added.
			if (count == 0)
			{
				m_pendingBookmarks = null;
				return;
			}
			if (m_pendingBookmarks != null)
				m_pendingBookmarks.Clear();
			else if (count != 0)
				m_pendingBookmarks = new ArrayList();

			for (int i = 0; i < count; i++)
			{
				SectionBookmark b = new SectionBookmark();
				b.Text = binReader.ReadString();
				b.RelativeOffset = binReader.ReadSingle();
				m_pendingBookmarks.Add(b);
			}
		}

		/// <summary>
		/// Places each pending bookmark at ypos plus its offset under a lock on the page, then
		/// drops the list so the bookmarks aren't added twice.
		/// </summary>
		internal void ProcessPendingBookmarks(DrawingPage page, float ypos)
		{
			int count = ((m_pendingBookmarks == null) ? 0 : m_pendingBookmarks.Count);
			lock (page)
			{
				for (int i = 0; i < count; i++)
				{
					SectionBookmark b = (SectionBookmark)m_pendingBookmarks[i];
					page.AddBookmark(b.Text, ypos + b.RelativeOffset);
				}
			}
			CleanupPendingBookmarks();
		}

		internal void CleanupPendingBookmarks()
		{
			m_pendingBookmarks = null;
		}
		#endregion Sectional Bookmarks

		internal void MarkControlsForBelowSectionHeight()
		{
			float height = Height;
			for (int i = 0; i < EngineControls.Count; i++)
			{
				ARControl item = EngineControls[i];
				// Only controls whose top lies strictly below the band height are flagged; a
				// control starting exactly at the height is not.
				item.m_bBelowSectionHeight = item.GetBounds().Top > height;
			}
		}

		internal bool IsVisible()
		{
			return m_bVisible;
		}

		internal int Identity
		{
			get { return _identity; }
		}

		/// <summary>
		/// Static counter shared by all instances. The constructor increments it atomically so each
		/// band gets a distinct Identity.
		/// </summary>
		private static int _controlsCount;
		private readonly int _identity;

		internal void Render(jr rData, DrawContextRegistry drawingLog)
		{
			lock (rData.m_page)
			{
				Render(rData.m_page, drawingLog, rData.outRect.Location, rData.outRect.Width, rData.drawStartPos, rData.drawEndPos);
			}
		}

		/// <summary>
		/// Records the draw parameters and the positions of every ControlIdentityLine control, so
		/// later passes can locate them on the page.
		/// </summary>
		private SectionDrawContext GetDrawContext(DrawingPage page, PointF pageOffset, float pageWidth, float drawStartPos, float drawEndPos)
		{
			var dp = new SectionDrawParameters(pageOffset, pageWidth, drawStartPos, drawEndPos, Height, m_bIsRepeating);
			var dc = new SectionDrawContext(page.Identifier, Type, Identity, dp);
			foreach (var control in EngineControls.OfType<ControlIdentityLine>())
			{
				var position = new PointF(control.Location.X, control.Location.Y);
				var ctrlPos = new ControlPosition(control.ControlIdentity, position);
				dc.ControlPositions.Add(ctrlPos);
			}
			return dc;
		}

		/// <summary>
		/// Clamps each of X, Y, Width and Height to at least 0: (-0.1, 2, 5, -1) becomes (0, 2, 5,
		/// 0).
		/// </summary>
		private static RectangleF CreateNonNegativeRectangleF(RectangleF original)
		{
			return new RectangleF(original.X < 0 ? 0 : original.X, original.Y < 0 ? 0 : original.Y,
				original.Width < 0 ? 0 : original.Width, original.Height < 0 ? 0 : original.Height);
		}
		
		internal void Render(DrawingPage page, DrawContextRegistry drawingLog, PointF pageOffset, float pageWidth, float drawStartPos, float drawEndPos)
		{
			var drawContext = GetDrawContext(page, pageOffset, pageWidth, drawStartPos, drawEndPos);
			drawingLog.AddSectionDrawContext(drawContext);
			page.SectionInfoBegin(Type, Name);
			var rHeight = drawEndPos - drawStartPos;
			// drawEndPos -1 means drawing continues to the end of the band, so the piece height
			// becomes Height minus drawStartPos.
			bool isLastSection = drawEndPos == -1f;
			bool isEliminatedSection = !isLastSection;
			if (isLastSection)
			{
				rHeight = Height - drawStartPos;
			}
			var canvas = new DrawCanvas(Report.DeviceInfo, Report.TextLayout, Report.ImageConverterService, page);

			bool bClipped = false;

			// A partial piece is clipped to its height. It gains 0.1 inch above when it starts at
			// the band top, and 0.1 inch below when it ends at the band height or starts at the
			// top. For start 0, end 2 and height 3, the clip starts 0.1 above the offset and is
			// 2.1 tall.
			if (drawStartPos != 0 || (isEliminatedSection && drawEndPos != Height))
			{
				canvas.SaveClip();
				bool topIncluded = false;
				bool bottomIncluded = false;
				if (drawStartPos <= float.Epsilon)
				{
					topIncluded = true;
					bottomIncluded = true;
				}
				if (drawEndPos == Height)
				{
					bottomIncluded = true;
				}
				var clipRect = new RectangleF(0,
											  pageOffset.Y - (topIncluded ? 0.1f : 0f),
											  page.Width,
											  rHeight + (bottomIncluded ? 0.1f : 0f));
				canvas.IntersectClip(CreateNonNegativeRectangleF(clipRect));

				bClipped = true;
			}

			RenderBackground(pageOffset, pageWidth, canvas, rHeight);

			foreach (ARControl rptObj in EngineControls)
			{
				var objBounds = rptObj.GetBounds();
				// Skips controls entirely above the piece, starting right of the page width,
				// starting below the piece end (partial pieces only), or starting below the band;
				// at exactly the band height, only lines are drawn.
				if (objBounds.Bottom < drawStartPos)
				{
					continue;
				}
				if (objBounds.Left > pageWidth || objBounds.Top > drawEndPos && isEliminatedSection)
				{
					continue;
				}
				if (objBounds.Top > m_height)
				{
					continue;
				}
				else if (objBounds.Top == m_height)
				{
					if (!(rptObj is Line))
					{
						continue;
					}
				}
				if (!bClipped)
				{
					// An unclipped piece gets a clip the first time a control overflows the page
					// width or the band height.
					if (objBounds.Right > pageWidth || objBounds.Bottom - 0.00001f > m_height)
					{
						canvas.SaveClip();
						canvas.IntersectClip(pageOffset.X, pageOffset.Y, pageWidth, rHeight);
						bClipped = true;
					}
				}
				// startY and endY select the slice of the control inside this piece, and the page
				// offset moves up by drawStartPos so coordinates line up.
				float startY = 0;
				float endY = objBounds.Height;
				if (drawStartPos > objBounds.Top)
				{
					startY = drawStartPos - objBounds.Top;
				}
				if (objBounds.Bottom > drawEndPos && isEliminatedSection)
				{
					endY = drawEndPos - objBounds.Top;
				}
				var rPage = pageOffset;
				if (drawStartPos > 0)
				{
					rPage.Y -= drawStartPos;
				}
				// A picture with an empty slice or zero width is not drawn.
				if (!((rptObj is Picture) && ((startY == endY) || objBounds.Width == 0)))
				{
					rptObj.Render(page, rPage, startY, endY, Report.DeviceInfo, Report.TextLayout,
								  Report.ImageConverterService, Report.GcGraphicsCache);
				}
			}
			if (bClipped)
			{
				canvas.RestoreClip();
			}
			page.SectionInfoEnd();
		}

		private void RenderBackground(PointF pageOffset, float pageWidth, DrawCanvas page, float paintHeight)
		{
			// Fills only when the color is neither empty nor transparent and the height is
			// non-zero.
			if (BackColor != Color.Empty)
			{
				if (BackColor != Color.Transparent)
				{
					if (paintHeight != 0)
					{
						page.BackColor = this.BackColor;
						page.FillRect(pageOffset.X, pageOffset.Y, pageWidth, paintHeight);
					}
				}
			}
		}

		internal void InitializeScriptEngine(SectionReport report, bool allowReadTypes)
		{
			// Parses, once per run, every control expression that starts with "=" or names a
			// calculated field. Bound fields are left out; a parse failure is ignored, and the
			// parser is still stored next to its control.
			m_controlScriptExpression = null;
			int scriptCount = m_controls.Count;
			for (int i = 0; i < scriptCount; i++)
			{
				var control = Controls[i];
				if (control is null)
					continue;

				foreach (var expr in GetExpressions(control))
				{
					var scriptString = expr;
					if (scriptString is null)
						continue;

					var isExpression = scriptString.StartsWith("=");
					if (!isExpression && report.CalculatedFields[scriptString] is null)
						continue;

					if (isExpression)
						scriptString = scriptString.Substring(1).Trim();

					scriptString = GetDataFieldExpressionString(report, scriptString, allowReadTypes, out var isBoundField);
					if (isBoundField)
						continue;

					// Removes every "param:" marker before the expression is parsed.
					scriptString = scriptString?.Replace("param:", string.Empty);

					if (scriptString is null)
						continue;

					// Create structures to collect info.

					if (m_controlScriptExpression is null)
					{
						m_controlScriptExpression = new ArrayList();
						m_controlScriptTarget = new ArrayList();
					}

					// Create a script object, bind events, add to structures, call parse.
					CalroRenamics.JaldaFen.DDExpression.Expression parser = new CalroRenamics.JaldaFen.DDExpression.Expression(scriptString, allowReadTypes);
					parser.SetThisObject(report);
					parser.AddNamedItem("rpt", report);
					parser.CheckNamedItem += report.OnCheckNamedItem;
					parser.GetNamedValue += report.OnGetNamedValue;

					try
					{
						parser.Parse();
					}
					catch (Exception)
					{
					}

					m_controlScriptExpression.Add(parser);
					m_controlScriptTarget.Add(control);
				}
			}
			if (m_dataField != null)
			{
				string expr = m_dataField;
				// The group field is parsed only when it is an expression, a calculated field, a
				// parameter or a data field; anything else leaves no group expression.
				if (!expr.StartsWith("=") &&
					report.CalculatedFields[expr] == null &&
					report.Parameters[expr] == null &&
					report.DataLayer().Fields[expr] == null)
				{
					m_groupValueScriptExpression = null;
					return;
				}

				if (expr.StartsWith("="))
				{
					expr = expr.Substring(1).Trim();
				}
				expr = GetDataFieldExpressionString(report, expr, allowReadTypes, out var isBoundField);
				expr = expr?.Replace("param:", string.Empty);
				if (expr == null)
				{
					m_groupValueScriptExpression = null;
					return;
				}
				if (isBoundField)
				{
					return;
				}

				// Create a script object, bind events, add to structures, call parse.
				CalroRenamics.JaldaFen.DDExpression.Expression parser = new CalroRenamics.JaldaFen.DDExpression.Expression(expr, allowReadTypes);
				parser.SetThisObject(report);
				parser.AddNamedItem("rpt", report);
				parser.CheckNamedItem += report.OnCheckNamedItem;
				parser.GetNamedValue += report.OnGetNamedValue;

				try
				{
					// A failed parse throws a script error naming the band and field, unless the
					// report already holds an expression error message.
					if (!parser.Parse() && string.IsNullOrEmpty(report.ExpressionErrorMessage))
					{
						throw new ReportScriptException(string.Format(Resources.SectionException3, _name, m_dataField))
						{
							ErrorCode = ReportProcessingError.ScriptError
						};
					}
				}
				catch (Exception e)
				{
					if (string.IsNullOrEmpty(report.ExpressionErrorMessage))
					{
						throw new ReportScriptException(string.Format(Resources.SectionException3, _name, m_dataField), e)
						{
							ErrorCode = ReportProcessingError.ScriptError
						};
					}
				}

				m_groupValueScriptExpression = parser;
			}
			else
			{
				m_groupValueScriptExpression = null;
			}
		}

		private static IEnumerable<string> GetExpressions(ARControl control)
		{
			yield return control.DataField;
			if (control is Barcode barcode)
			{
				yield return barcode.SupplementDataField;
			}
		}
		/// <summary>
		/// Turns a field name or expression into a parseable string with unbound fields inlined.
		/// Bound fields set isBoundField and return a name; list fields return the name unchanged;
		/// an unbound field's cached expressionString is reused; a name not found is treated as an
		/// expression itself.
		/// </summary>
		internal static string GetDataFieldExpressionString(SectionReport report, string dataField, bool allowReadTypes, out bool isBoundField)
		{
			isBoundField = false;
			string expr = null;
			FieldCollection flds = report.AllFieldsInternal();
			System.Collections.Specialized.StringCollection bookmarkInfo = new System.Collections.Specialized.StringCollection();

			Field fld = flds[dataField];
			if (fld != null)
			{
				if (fld.type == Field.Type.Bound)
				{
					isBoundField = true;
					return dataField;
				}

				if (fld.type == Field.Type.List)
				{
					return dataField;
				}

				if (fld.type == Field.Type.Unbound)
				{
					if (fld.expressionString != null) // Use standard method from Data.Field.
						return fld.expressionString;

					// An unbound field whose formula is just the name of a bound field is treated
					// as that bound field.
					var boundField = flds[fld.Formula];
					if (boundField != null)
					{
						if (boundField.type == Field.Type.Bound)
						{
							isBoundField = true;
							return boundField.Name;
						}

						expr = fld.Formula;
						if (expr == null)
							return dataField;
					}
					else
					{
						expr = fld.Formula;
						if (expr == null)
							return dataField;
					}
				}
			}
			else
			{
				expr = dataField;
			}

			expr = expr.Trim();
			if (expr.StartsWith("="))
			{
				expr = expr.Substring(1).Trim();
			}

			CalroRenamics.JaldaFen.DDExpression.Expression parser;
			int cnt;
			ArrayList l;

		// Parses, collects distinct parameter names, and for the first unbound field not yet
		// inlined replaces its name with its formula (without "="), then parses again. For Tax =
		// "Total*0.1", with Total = "=Price*Qty", the result is "Price*Qty*0.1".
		L_ReparseExpression:
			while (true)
			{
				parser = new CalroRenamics.JaldaFen.DDExpression.Expression(expr, allowReadTypes);
				parser.DontThrowExceptionInResolveIDStack = true;
				parser.SetThisObject(report);
				parser.AddNamedItem("rpt", report);
				parser.CheckNamedItem += report.OnCheckNamedItem;
				parser.GetNamedValue += report.OnGetNamedValue;
				try
				{
					parser.Parse();
				}
				catch (Exception)
				{
					// A parse error resets an unbound field to its default value and returns null,
					// and callers skip null expressions.
					if (fld != null && fld.type == Field.Type.Unbound)
						fld.Value = fld.DefaultValue;
					return null;
				}

				cnt = parser.Params.Count;
				l = new ArrayList();
				for (int i = 0; i < cnt; i++)
				{
					var s = parser.Params[i] as string;
					if (s != null && !l.Contains(s))
					{
						l.Add(s);
					}
				}
				cnt = l.Count;
				for (int i = 0; i < cnt; i++)
				{
					var s = l[i] as string;
					if (s != null)
					{
						Field fld2 = flds[s];
						if (fld2 != null)
						{
							if (fld2.type != Field.Type.Bound) // Must use query for bounds, QueryDirectValue for unbounds.
							{
								if (fld2.type != Field.Type.List)
								{
									if (fld2.type == Field.Type.Unbound)
									{
										if (!bookmarkInfo.Contains(s))
										{
											bookmarkInfo.Add(s);
											string oldExpr = expr;
											if (fld2.Formula != null)
											{
												var sReplace = fld2.Formula.TrimStart();
												if (sReplace.StartsWith("="))
													sReplace = sReplace.Substring(1);

												expr = expr.Replace(s, sReplace);
											}
											if (oldExpr == expr)
											{
												continue;
											}

											parser.CheckNamedItem -= report.OnCheckNamedItem;
											parser.GetNamedValue -= report.OnGetNamedValue;
											parser = null;
											goto L_ReparseExpression;
										}
										else
										{
											// Meeting an already inlined unbound field again,
											// while it still has a formula, is reported as a
											// circular reference.
											if (fld2.Formula != null)
											{
												throw new Exception("Evaluation of field " + dataField + " led to circular field Reference");
											}
										}
									}
								}
							}
						}
					}
				}
				break;
			}

			// The fully inlined text is cached on the unbound field so later calls return it
			// immediately.
			if (fld != null && fld.type == Field.Type.Unbound)
			{
				fld.expressionString = expr;
			}
			bookmarkInfo.Clear();
			bookmarkInfo = null;

			parser.CheckNamedItem -= report.OnCheckNamedItem;
			parser.GetNamedValue -= report.OnGetNamedValue;
			return expr;
		}

		/// <summary>
		/// True when any control's DataField or Barcode SupplementDataField starts with "=".
		/// </summary>
		internal bool HasControlScripts()
		{
			for (int i = 0; i < Controls.Count; i++)
			{
				bool hasExpr = GetExpressions(Controls[i])
					.Where(expr => expr != null)
					.Any(expr => expr.StartsWith("="));
				if (hasExpr)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when no group expression was parsed. Only a NullReferenceException is
		/// wrapped into a script error naming the expression.
		/// </summary>
		internal object RunGroupValueScript()
		{
			if (m_groupValueScriptExpression == null)
			{
				return null;
			}

			try
			{
				return m_groupValueScriptExpression.Execute();
			}
			catch (System.NullReferenceException ex)
			{
				throw new ReportScriptException(string.Format(Resources.DataFieldExecutionError, m_groupValueScriptExpression.Expr), ex)
				{
					ErrorCode = ReportProcessingError.ScriptError
				};
			}
		}

		/// <summary>
		/// Runs each parsed expression and passes the result to its control. It always returns
		/// true; failures show an error text in the control instead of propagating.
		/// </summary>
		internal bool RunControlScripts(SectionReport report)
		{
			if (m_controlScriptExpression == null)
			{
				return true;
			}

			int cnt = m_controlScriptExpression.Count;
			for (int i = 0; i < cnt; i++)
			{
				var grpCtrl = m_controlScriptTarget[i] as IRenderableControl;
				if (grpCtrl is null)
					continue;

				CalroRenamics.JaldaFen.DDExpression.Expression p = (CalroRenamics.JaldaFen.DDExpression.Expression)(m_controlScriptExpression[i]);
				string sCbBindingScript = string.Empty;
				try
				{
					bool isSecondaryBoundTextBox = false;
					Barcode bc = grpCtrl as Barcode;
					if (bc != null)
					{
						string supplementDataField = bc.SupplementDataField;
						string expression = p.Expr;
						// An expression equal to the barcode's SupplementDataField, with or
						// without its first character, targets the supplement value.
						isSecondaryBoundTextBox = !string.IsNullOrEmpty(supplementDataField) &&
							(expression.Equals(supplementDataField) || expression.Equals(supplementDataField.Substring(1).Trim()));
					}
					object result = p.Execute();
					var allFields = report.AllFieldsInternal();
					sCbBindingScript = isSecondaryBoundTextBox ? bc.SupplementDataField : ((ARControl)grpCtrl).DataField;
					var fld = allFields[sCbBindingScript];
					// Special comparisions are required only for TextBoxs.  Not for any other controls.
					bool boundsCheck = true;
					if ((this is PageFooter) && (grpCtrl is TextBox))
					{
						if (((TextBox)grpCtrl).SummaryType == SummaryType.PageTotal)
						{
							boundsCheck = false;
						}
					}
					if ((this is ReportFooter) && (grpCtrl is TextBox))
					{
						if (((TextBox)grpCtrl).SummaryType == SummaryType.GrandTotal || ((TextBox)grpCtrl).SummaryType == SummaryType.PageTotal)
						{
							boundsCheck = false;
						}
					}

					Action<object> callback;
					if (isSecondaryBoundTextBox)
						callback = grpCtrl.SetSecondaryBoundValue;
					else
						callback = grpCtrl.SetDefaultBoundValue;
					// An unbound field stores the result, or its default when the result is null,
					// and the control receives the field's value.
					if (fld != null && fld.type == Field.Type.Unbound)
					{
						fld.Value = result ?? fld.DefaultValue;
						if (boundsCheck)
						{
							callback(fld.Value);
						}

					}
					else if (boundsCheck)
					{
						callback(result);
					}
				}
				catch (Exception)
				{
					// On failure, the control shows the report's expression error, or a message
					// naming the control and its field.
					string s = report.ExpressionErrorMessage;
					if (string.IsNullOrEmpty(s))
					{
						grpCtrl.SetDefaultBoundValue(string.Format(Resources.SectionException2, ((ARControl)grpCtrl).Name, sCbBindingScript));
					}
					else
					{
						grpCtrl.SetDefaultBoundValue(s);
					}
				}
			}
			return true;
		}

		[Category("Data"), TypeConverter(typeof(StringConverter)), DescriptionKey("Desc_ARControl_Tag"), DefaultValue(null)]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		#region IPersistARDesigner
		/// <summary>
		/// Each property is reset to its default before its attribute is read, so a missing
		/// attribute means the default. Values go through property descriptors, and lengths are
		/// stored in 1/1440 inch.
		/// </summary>
		internal void XMLReadAttributes(XmlNode node)
		{
			var properties = TypeDescriptor.GetProperties(this);
			PropertyDescriptor pd;
			XmlNode nAttr;
			bool bValue = false;

			nAttr = node.Attributes.GetNamedItem("Name");
			if (nAttr != null)
			{
				if (_site == null)
				{
					_name = nAttr.Value;
				}
				else
				{
					// A sited band is renamed through its descriptor, then directly on the site if
					// the name still differs.
					if (this._site.Name.CompareTo(nAttr.Value) != 0)
					{
						pd = properties["Name"];
						if (pd != null)
						{
							pd.SetValue(this, nAttr.Value);
						}
						if (this._site.Name.CompareTo(nAttr.Value) != 0)
						{
							this._site.Name = nAttr.Value;
						}
					}
				}
			}

			Visible = true;
			if (XmlAttributeReader.ReadBool(node, "Visible", ref bValue))
			{
				pd = properties["Visible"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			_repeatToFill = false;
			if (XmlAttributeReader.ReadBool(node, "RepeatToFill", ref bValue))
			{
				_repeatToFill = bValue;
			}

			m_bPrintAtBottom = false;
			if (XmlAttributeReader.ReadBool(node, "PrintAtBottom", ref bValue))
			{
				pd = properties["PrintAtBottom"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			m_height = float.Parse(Resources.DefaultSectionHeight, System.Globalization.CultureInfo.InvariantCulture);
			nAttr = node.Attributes.GetNamedItem("Height");
			if (nAttr != null)
			{
				pd = (properties["Height"]);
				if (pd != null)
				{
					// Height is stored in 1/1440 inch: 360 becomes 0.25 inch.
					pd.SetValue(this, float.Parse(nAttr.Value, System.Globalization.CultureInfo.InvariantCulture) / 1440f);
				}
			}

			// Column settings are read only for Detail bands and group settings only for
			// GroupHeader bands; other types keep their defaults.
			if (Type == SectionType.Detail)
			{
				m_columnCount = 1;
				nAttr = node.Attributes.GetNamedItem("ColumnCount");
				if (nAttr != null)
				{
					pd = (properties["ColumnCount"]);
					if (pd != null)
					{
						pd.SetValue(this, int.Parse(nAttr.Value));
					}
				}

				m_colDirection = ColumnDirection.DownAcross;
				nAttr = node.Attributes.GetNamedItem("ColumnDirection");
				if (nAttr != null)
				{
					pd = (properties["ColumnDirection"]);
					if (pd != null)
					{
						pd.SetValue(this, (ColumnDirection)int.Parse(nAttr.Value));
					}
				}

				m_columnSpacing = 0f;
				nAttr = node.Attributes.GetNamedItem("ColumnSpacing");
				if (nAttr != null)
				{
					pd = (properties["ColumnSpacing"]);
					if (pd != null)
					{
						pd.SetValue(this, (float.Parse(nAttr.Value, System.Globalization.CultureInfo.InvariantCulture) / 1440f));
					}
				}
			}
			m_bUnderlayNext = false;
			if (XmlAttributeReader.ReadBool(node, "UnderlayNext", ref bValue))
			{
				pd = properties["UnderlayNext"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			if (Type == SectionType.GroupHeader)
			{
				m_dataField = null;
				nAttr = node.Attributes.GetNamedItem("DataField");
				if (nAttr != null)
				{
					pd = (properties["DataField"]);
					if (pd != null)
					{
						pd.SetValue(this, nAttr.Value);
					}
				}
				m_grpKeepTogether = GroupKeepTogether.None;
				nAttr = node.Attributes.GetNamedItem("GroupKeepTogether");
				if (nAttr != null)
				{
					pd = (properties["GroupKeepTogether"]);
					if (pd != null)
					{
						pd.SetValue(this, (GroupKeepTogether)int.Parse(nAttr.Value));
					}
				}

				m_columnGrpKeepTogether = false;
				// The mere presence of ColKeepTogether turns the option on, and the presence of
				// ColumnLayout turns column layout off; their values are not read.
				nAttr = node.Attributes.GetNamedItem("ColKeepTogether");
				if (nAttr != null)
				{
					pd = (properties["ColumnGroupKeepTogether"]);
					if (pd != null)
					{
						pd.SetValue(this, true);
					}
				}

				m_repeatStyle = RepeatStyle.None;
				nAttr = node.Attributes.GetNamedItem("RepeatStyle");
				if (nAttr != null)
				{
					pd = (properties["RepeatStyle"]);
					if (pd != null)
					{
						pd.SetValue(this, (RepeatStyle)int.Parse(nAttr.Value));
					}
				}
			}

			m_bColumnLayout = true;
			nAttr = node.Attributes.GetNamedItem("ColumnLayout");
			if (nAttr != null)
			{
				pd = (properties["ColumnLayout"]);
				if (pd != null)
				{
					pd.SetValue(this, false);
				}
			}

			int iValue = 0;
			nAttr = node.Attributes.GetNamedItem("BackStyle");
			if (nAttr != null)
				iValue = int.Parse(nAttr.Value);

			pd = (properties["BackColor"]);
			// BackStyle 0 or missing means transparent; otherwise BackColor defaults to white when
			// its attribute is absent.
			if (iValue == 0)
			{
				pd.SetValue(this, Color.Transparent);
			}
			else
			{
				iValue = PlatformInfo.ColorToRGBInt(Color.White);
				if (XmlAttributeReader.ReadInt32(node, "BackColor", ref iValue))
				{
					pd.SetValue(this, PlatformInfo.RGBIntToColor(iValue));
				}
				else
				{
					pd.SetValue(this, Color.Transparent);
				}
			}

			m_newPage = NewPage.None;
			nAttr = node.Attributes.GetNamedItem("NewPage");
			if (nAttr != null)
			{
				pd = (properties["NewPage"]);
				if (pd != null)
				{
					pd.SetValue(this, (NewPage)int.Parse(nAttr.Value));
				}
			}

			m_newColumn = NewColumn.None;
			nAttr = node.Attributes.GetNamedItem("NewColumn");
			if (nAttr != null)
			{
				pd = (properties["NewColumn"]);
				if (pd != null)
				{
					pd.SetValue(this, (NewColumn)int.Parse(nAttr.Value));
				}
			}

			m_bKeepTogether = false;
			if (XmlAttributeReader.ReadBool(node, "KeepTogether", ref bValue))
			{
				pd = properties["KeepTogether"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			CanShrink = false;
			if (XmlAttributeReader.ReadBool(node, "CanShrink", ref bValue))
			{
				pd = properties["CanShrink"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			CanGrow = true;
			if (XmlAttributeReader.ReadBool(node, "CanGrow", ref bValue))
			{
				pd = properties["CanGrow"];
				if (pd != null)
					pd.SetValue(this, bValue);
			}

			string val = null;
			XmlAttributeReader.ReadString(node, "Tag", ref val);
			var tagProperty = properties["Tag"];

			if (tagProperty == null)
			{
				_tag = val;
			}
			else
			{
				tagProperty.SetValue(this, val);
			}
		}

		/// <summary>
		/// Writes only non-default values so XMLReadAttributes restores them from its defaults. A
		/// white opaque band writes BackStyle 1 and no BackColor, and the reader restores white.
		/// </summary>
		internal void WriteXml(XmlElement sectionNode)
		{
			XmlAttribute xa = sectionNode.OwnerDocument.CreateAttribute("Type");

			switch (Type)
			{
				case SectionType.Detail: xa.Value = "Detail"; break;
				case SectionType.GroupFooter: xa.Value = "GroupFooter"; break;
				case SectionType.GroupHeader: xa.Value = "GroupHeader"; break;
				case SectionType.PageFooter: xa.Value = "PageFooter"; break;
				case SectionType.PageHeader: xa.Value = "PageHeader"; break;
				case SectionType.ReportFooter: xa.Value = "ReportFooter"; break;
				case SectionType.ReportHeader: xa.Value = "ReportHeader"; break;
			}

			sectionNode.Attributes.Append(xa);

			PlatformInfo.WriteStringAttr(sectionNode, "Name", Name);

			if (!m_bVisible)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "Visible", m_bVisible);
			}
			if (m_bPrintAtBottom)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "PrintAtBottom", m_bPrintAtBottom);
			}
			// Height is written in 1/1440 inch: 0.25 inch becomes 360.
			PlatformInfo.WriteStringAttr(sectionNode, "Height", (Height * 1440f).ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (Type == SectionType.Detail)
			{
				if (m_columnCount != 1)
				{
					PlatformInfo.WriteI4Attr(sectionNode, "ColumnCount", m_columnCount);
				}
				if (m_colDirection != 0)
				{
					PlatformInfo.WriteI4Attr(sectionNode, "ColumnDirection", (int)m_colDirection);
				}
				if (m_columnSpacing != 0f)
				{
					// Column spacing is truncated to whole 1/1440-inch units.
					PlatformInfo.WriteI4Attr(sectionNode, "ColumnSpacing", (int)(m_columnSpacing * 1440));
				}
				if (_repeatToFill)
				{
					PlatformInfo.WriteBoolAttr(sectionNode, "RepeatToFill", _repeatToFill);
				}
			}

			if (m_bUnderlayNext)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "UnderlayNext", m_bUnderlayNext);
			}
			if (Type == SectionType.GroupHeader)
			{
				if (m_dataField != null)
				{
					PlatformInfo.WriteStringAttr(sectionNode, "DataField", m_dataField);
				}
				if (m_grpKeepTogether != 0)
				{
					PlatformInfo.WriteI4Attr(sectionNode, "GroupKeepTogether", (int)m_grpKeepTogether);
				}
				if (m_columnGrpKeepTogether)
				{
					PlatformInfo.WriteBoolAttr(sectionNode, "ColKeepTogether", true);
				}
				if (m_repeatStyle != 0)
				{
					PlatformInfo.WriteI4Attr(sectionNode, "RepeatStyle", (int)m_repeatStyle);
				}
			}
			if (Type == SectionType.GroupHeader || Type == SectionType.GroupFooter)
			{
				if (!m_bColumnLayout)
				{
					PlatformInfo.WriteBoolAttr(sectionNode, "ColumnLayout", m_bColumnLayout);
				}
			}
			if (BackColor != Color.Transparent)
			{
				PlatformInfo.WriteI4Attr(sectionNode, "BackStyle", 1);
			}
			if (BackColor != Color.White)
			{
				PlatformInfo.WriteI4Attr(sectionNode, "BackColor", PlatformInfo.ColorToRGBInt(BackColor));
			}
			if (m_newPage != 0)
			{
				PlatformInfo.WriteI4Attr(sectionNode, "NewPage", (int)m_newPage);
			}
			if (m_newColumn != 0)
			{
				PlatformInfo.WriteI4Attr(sectionNode, "NewColumn", (int)m_newColumn);
			}
			if (m_bKeepTogether)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "KeepTogether", m_bKeepTogether);
			}
			if (!CanGrow)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "CanGrow", CanGrow);
			}
			if (CanShrink)
			{
				PlatformInfo.WriteBoolAttr(sectionNode, "CanShrink", CanShrink);
			}
			if (_tag != null)
			{
				PlatformInfo.WriteObjectAttr(sectionNode, "Tag", _tag);
			}

			// Write the members of the collection.
			this.Controls.WriteXml(sectionNode);

		}

		bool IPersistSection.WriteXml(XmlElement sectionNode)
		{
			WriteXml(sectionNode);
			return true;
		}

		/// <summary>
		/// Attributes are read before the controls, which are loaded against the owning report.
		/// </summary>
		bool IPersistSection.ReadXml(XmlNode sectionNode)
		{
			XMLReadAttributes(sectionNode);
			this.Controls.ReadXml(sectionNode, Report);
			return true;
		}
		#endregion IPersistARDesigner
	}
}
