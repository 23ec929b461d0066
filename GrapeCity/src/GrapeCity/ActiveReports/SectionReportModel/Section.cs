/*
 * Models one band of a section report, together with its controls, its persisted attributes and
 * the layout state it keeps during a run. Most runtime paths iterate EngineControls, which merges
 * the design controls with virtual controls added at run time. FireFormat runs control scripts,
 * raises Format and restarts subreports. The engine then asks CalcSplitPoint or SmartCut where to
 * split, and the span and page-break lists support those answers. The SR_ methods drive each
 * embedded subreport through a SubReportProxy, and SubReportProcessCanGrow may resize the section
 * and move controls below a subreport. Render draws a vertical slice of the section. BackupData,
 * RestoreData and ResaveData snapshot this state into a binary stream so that a layout attempt can
 * be rolled back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;
using ComponentModel = System.ComponentModel;
using Drawing = System.Drawing;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// A section component: a designer can site it through ISite, and it persists through
	/// IPersistSection. It carries designer-visible properties and also the mutable per-run layout
	/// state that the layout engine reads and writes through internal fields.
	/// </summary>
	[ComponentModel.ToolboxItem(false), ComponentModel.DefaultProperty("Name"), ComponentModel.DefaultEvent("Format"), LocalizedDescription("Desc_Section"), ComponentModel.Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportSectionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	public class Section : ComponentModel.IComponent, IDisposable, IPersistSection
	{
		#region Private Member Variables
		/// <summary>
		/// Fixed at construction. It selects which type-specific attributes are read and written,
		/// and it decides how page breaks and subreport sizing behave for this section.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Document.Section.SectionType m_type;
		private bool _disposed = false;
		private ComponentModel.ISite _site = null;
		private string _name = null;
		internal SectionReport _report;
		private readonly ControlCollection m_controls;
		private readonly ControlCollection _virtualControls;
		private readonly ControlCollection _cachedControlCollection;
		/// <summary>
		/// These hold the Versions of Controls and _virtualControls that were seen when
		/// _cachedControlCollection was last rebuilt. A mismatch in either one makes EngineControls
		/// rebuild the cache.
		/// </summary>
		private int _virtualControlsVersion;
		private int _controlsVersion;
		/// <summary>
		/// Shared by all sections and only ever incremented through Interlocked, so each
		/// constructed section gets a distinct _identity, which is later exposed through Identity
		/// for draw contexts.
		/// </summary>
		private static int _controlsCount = 0;
		private readonly int _identity;

		/// <summary>
		/// While this is true, PreserveValue queues control values. FillControlsWithEmptyData sets
		/// it to false after its pass, so only the first emptying records the originals.
		/// RestoreDataAfterRepeatDetails sets it back to true.
		/// </summary>
		private bool _isEmptyForTheFirstTime = true;
		/// <summary>
		/// A FIFO of saved control values. The enqueue order in FillControlsWithEmptyData must
		/// match the dequeue order in RestoreDataAfterRepeatDetails, control by control and value
		/// by value.
		/// </summary>
		private readonly Queue _controlsValues = new Queue();

		private EventHandler _disposedHandler;

		/// <summary>
		/// Upper bound, in inches, that the Height setter enforces only while the report is not
		/// running.
		/// </summary>
		internal const float MAX_HEIGHT = 10000.0f;
		/// <summary>
		/// Reset to true at the start of each SR_QueryLayout. It is cleared when a subreport is
		/// marked not ready because it lies beyond the target area or below a predecessor that is
		/// still in progress.
		/// </summary>
		private bool _subReportReadyExecuted = true;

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
		private System.Drawing.PointF? _currentLocation = null;

		internal RepeatStyle m_repeatStyle = RepeatStyle.None;
		internal ColumnDirection m_colDirection = ColumnDirection.DownAcross;
		internal float m_columnSpacing = 0.0f;
		protected bool _repeatToFill = false;

		internal string m_dataField = null;
		internal GroupKeepTogether m_grpKeepTogether = GroupKeepTogether.None;
		private bool m_bVisible = true;
		internal bool m_columnGrpKeepTogether = false;

		internal NewPage m_newPage = NewPage.None;
		internal NewColumn m_newColumn = NewColumn.None;
		internal bool m_bKeepTogether = false;
		internal bool m_bColumnLayout = true;
		/// <summary>
		/// Parsed with the invariant culture so the decimal separator in the resource does not
		/// depend on the thread culture. XMLReadAttributes resets the height to this same value
		/// before it reads the Height attribute.
		/// </summary>
		protected internal float m_height = float.Parse(Resources.DefaultSectionHeight, System.Globalization.CultureInfo.InvariantCulture);
		internal int m_columnCount = 1;
		private bool m_bCanGrow = true;
		private bool m_bCanShrink = false;
		private Color m_backColor = Color.Transparent; // transparent so Page's backcolor will show
		/// <summary>
		/// SR_QueryLayout sets this to -1 at its start and then raises it to the lowest subreport
		/// edge that a split must respect. m_subReportSplitTopOfReport records whether the last
		/// raise came from a subreport top (true) or from a resized bottom (false).
		/// </summary>
		internal float m_subReportSplitPos = -1.0f;
		internal bool m_subReportSplitTopOfReport = true;

		private bool m_fDirty = false;
		internal bool _bFormatCompleted = false; // true when we've finished inserting stuff into the section...
		internal int m_groupIndex = 0;
		internal bool m_bNeedsFixUp;
		internal object m_savedGroupValue;
		internal bool _isRepeated;
		internal bool m_bIsRepeating;
		internal ArrayList m_spanList;
		internal System.Collections.Generic.List<float> m_breakList; // sorted top positions of enabled page breaks
		internal byte m_layoutAction = 7;
		/// <summary>
		/// Starts as true so that the first CalcSplitPoint builds the span list. In this class only
		/// PrepareSpanList clears it.
		/// </summary>
		internal bool SpanListDirty = true;
		internal bool m_bUpdateTotalsDelayed = false;

		/// <summary>
		/// Capacity of the three scratch arrays below. SubReportProcessCanGrow reallocates them
		/// only when it needs more entries and otherwise reuses them between calls.
		/// </summary>
		private int m_optSize1 = 0;
		private System.Drawing.SizeF[] m_pSizeArray = null;
		private bool[] m_bChangedArray = null;
		private float[] m_pShiftAmount = null;

		/// <summary>
		/// Thread-static, so proxy ids are unique only among proxies created on the same thread.
		/// Every new SubReportProxy created here takes the next value.
		/// </summary>
		[System.ThreadStaticAttribute]
		private static int m_proxyInstanceCounter = 0;
		/// <summary>
		/// SaveSubReportProxies fills both tables, keyed by proxy id: m_proxyHash maps to the
		/// subreport's SectionReport and m_proxyHash2 to its SubReport control.
		/// LoadSubReportProxies uses them to reattach the live objects that the binary stream
		/// cannot hold.
		/// </summary>
		private readonly System.Collections.Hashtable m_proxyHash;
		private readonly System.Collections.Hashtable m_proxyHash2;
		/// <summary>
		/// Proxies for this section's subreport controls. PrepareSubReportProxies keeps them sorted
		/// by control Y, so the SR_ methods visit them from top to bottom.
		/// </summary>
		private System.Collections.Generic.List<SubReportProxy> m_subReports = new System.Collections.Generic.List<SubReportProxy>();

		/// <summary>
		/// Tolerance that SubReportProcessCanGrow uses to decide whether a control starts a new
		/// vertical band. It is also added to the bottom passed to a subreport's first RenderPage.
		/// </summary>
		private const float EPSILON = 1e-06f;
		/// <summary>
		/// Lower limit that SR_QueryLayout restores Height to when subreports would shrink the
		/// section and CanShrink is false.
		/// </summary>
		internal float m_cachedHeight;
		/// <summary>
		/// CompareCoordinate treats values within this distance as equal. AnchorLines therefore
		/// handles a line whose ends differ by at most 0.001 as horizontal.
		/// </summary>
		private const float CoordCompareSensitivity = 0.001f;
		/// <summary>
		/// Bookmarks queued by AddBookmark, with offsets relative to the section top. They are
		/// saved along with the control data, turned into page bookmarks by ProcessPendingBookmarks
		/// and then dropped.
		/// </summary>
		private System.Collections.ArrayList m_pendingBookmarks;
		internal bool m_bGlobalNeedsFixUp;
		internal LayoutEngine2.SectionBackup m_backupData;
		internal bool m_bBackup;
		internal System.Collections.ArrayList m_totalsInfo;
		/// <summary>
		/// Parsed group DataField expression, built by InitializeScriptEngine and executed by
		/// RunGroupValueScript. It is null when the DataField needs no script evaluation.
		/// </summary>
		private ExpressionParser m_groupValueScriptExpression;
		/// <summary>
		/// Parallel lists: entry i of m_controlScriptExpression is the parsed expression whose
		/// result RunControlScripts writes into control i of m_controlScriptTarget. A barcode with
		/// a supplement expression can appear twice.
		/// </summary>
		private System.Collections.ArrayList m_controlScriptExpression;
		private System.Collections.ArrayList m_controlScriptTarget;
		private object _tag;

		private EventHandler _formatHandler;
		private EventHandler _beforePrintHandler;
		private EventHandler _afterPrintHandler;

		/// <summary>
		/// Occurs when a control is dynamically added using the engine only. 
		/// This event will not be fired if controls are added using the designer or reflection.
		/// </summary>
		private ARControlEventHandler _controlAddedHandler;
		/// <summary>
		/// Occurs when a control is dynamically removed using the engine only. 
		/// This event will not be fired if controls were removed using the designer or reflection.
		/// </summary>
		private ARControlEventHandler _controlRemovedHandler;
		#endregion

		#region Constructor
		/// <summary>
		/// Parameterless construction produces a Detail section.
		/// </summary>
		public Section() : this(GrapeCity.ActiveReports.Document.Section.SectionType.Detail)
		{}
		#endregion

		#region Internal Methods & Properties
		internal Section(GrapeCity.ActiveReports.Document.Section.SectionType type)
		{
			// Rejects numeric values outside the SectionType enumeration. This matters because
			// m_type is readonly and drives type-specific persistence and layout.
			if (!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Document.Section.SectionType), type))
				throw new ComponentModel.InvalidEnumArgumentException("type", (int)type, typeof(GrapeCity.ActiveReports.Document.Section.SectionType));
			m_type = type;
			m_bUpdateTotalsDelayed = false;
			m_totalsInfo = null;
			m_savedGroupValue = null;
			m_proxyHash = new Hashtable();
			m_proxyHash2 = new Hashtable();
			m_controls = new ControlCollection(this);
			_virtualControls = new ControlCollection(this);
			_cachedControlCollection = new ControlCollection(this);
			// Interlocked keeps identities distinct even when sections are created on several
			// threads at once.
			_identity = System.Threading.Interlocked.Increment(ref _controlsCount);
		}

		internal static GrapeCity.ActiveReports.Rendering.DataBuilderException SubreportNotSpecified(string name)
		{
			// The exception's Data dictionary carries the subreport name and the SubreportNotFound
			// code, so catch sites can identify the failure without parsing the message.
			var exception = new GrapeCity.ActiveReports.Rendering.DataBuilderException();
			exception.Data["Subreport"] = name;
			exception.Data["ErrorCode"] = GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.SubreportNotFound;
			return exception;
		}

		private void LoadSubReports()
		{
			// Subreport layouts are loaded by name only through the report's resource locator.
			// Without one, SubReport controls keep whatever Report they already have.
			if (_report.ResourceLocator == null)
				return;

			foreach (SubReport subReport in EngineControls.OfType<SubReport>())
			{
				// Controls that already have a report, or that have no ReportName, are left alone,
				// so an explicitly assigned Report always wins over a lookup by name.
				if (subReport.Report != null)
					continue;

				if (string.IsNullOrEmpty(subReport.ReportName))
					continue;

				Resource rr = _report.ResourceLocator
					.GetResource(new ResourceInfo(subReport.ReportName, ResourceType.Subreport));

				if (rr.Value == null)
					return;

				SectionReport sr = new SectionReport();
				ArrayList warnings;
				using (XmlReader xrdr = XmlReader.Create(rr.Value))
				{
					sr.LoadLayout(xrdr, out warnings);
				}

				// The loaded report is attached only when LoadLayout returns a non-null, empty
				// warnings list. With any warning the control stays without a report, and
				// PrepareSubReportProxies then skips it.
				if (warnings == null || warnings.Count != 0)
					continue;

				subReport.Report = sr;
			}
		}

		internal bool SubReportReadyExecuted => _subReportReadyExecuted;

		#endregion

		#region Public Methods and Properties
		///<summary>
		/// Releases the resources associated with this Section object.
		///</summary>
		public void Dispose()
		{
			// No finalizer is declared in this class, and Dispose(false) releases nothing.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs the actual cleanup.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The _disposed flag makes repeated Dispose calls do nothing, so the three
				// collections are disposed, and Disposed is raised, at most once.
				if(!_disposed)
				{
					// Dispose all controls
					m_controls.Dispose();
					_virtualControls.Dispose();
					_cachedControlCollection.Dispose();
					_disposed = true;
					if(_disposedHandler != null)
						_disposedHandler(this, EventArgs.Empty);
				}
			}
		}

		///<summary>
		/// The ISite object with which this Section object is associated.
		///</summary>
		[ComponentModel.Browsable(false),ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
		public ComponentModel.ISite Site
		{
			set {_site = value;}
			get {return _site;}
		}

		///<summary>
		/// Signifies if the section is added more than once
		///</summary>
		[ComponentModel.Browsable(false)]
		public bool IsRepeated
		{
			get { return _isRepeated; }
		}

		/// <summary>
		/// Occurs when the object is being disposed of.
		/// </summary>
		[ComponentModel.Browsable(false), ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public event EventHandler Disposed
		{
			add {_disposedHandler = (EventHandler)Delegate.Combine(_disposedHandler,value);}
			remove {_disposedHandler = (EventHandler)Delegate.Remove(_disposedHandler,value);}
		}

		/// <summary>
		/// Occurs when the section is being formatted for reporting.
		/// </summary>
		[LocalizedDescription("Desc_Section_Format")]
		public event EventHandler Format
		{
			// RaiseFormat invokes these handlers with a null EventArgs rather than
			// EventArgs.Empty.
			add {_formatHandler = (EventHandler)Delegate.Combine(_formatHandler,value);}
			remove {_formatHandler = (EventHandler)Delegate.Remove(_formatHandler,value);}
		}

		/// <summary>
		/// Occurs before a section is printed.
		/// </summary>
		[LocalizedDescription("Desc_Section_BeforePrint")]
		public event EventHandler BeforePrint
		{
			add {_beforePrintHandler = (EventHandler)Delegate.Combine(_beforePrintHandler, value);}
			remove {_beforePrintHandler = (EventHandler)Delegate.Remove(_beforePrintHandler, value);}
		}

		/// <summary>
		/// Occurs after the section has been printed.
		/// </summary>
		[LocalizedDescription("Desc_Section_AfterPrint")]
		public event EventHandler AfterPrint
		{
			add {_afterPrintHandler = (EventHandler)Delegate.Combine(_afterPrintHandler, value);}
			remove {_afterPrintHandler = (EventHandler)Delegate.Remove(_afterPrintHandler, value);}
		}

		/// <summary>
		/// Occurs when a control is dynamically added using the engine only. 
		/// This event will not be fired if controls are added using the designer or reflection.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[LocalizedDescription("Desc_Section_ControlAdded")]
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public event ARControlEventHandler ControlAdded {
			add { _controlAddedHandler = (ARControlEventHandler)Delegate.Combine(_controlAddedHandler, value); }
			remove { _controlAddedHandler = (ARControlEventHandler)Delegate.Remove(_controlAddedHandler, value); }
		}
		/// <summary>
		/// Occurs when a control is dynamically removed using the engine only. 
		/// This event will not be fired if controls were removed using the designer or reflection.
		/// </summary>
		[ComponentModel.Browsable(false)]
		[LocalizedDescription("Desc_Section_ControlRemoved")]
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public event ARControlEventHandler ControlRemoved {
			add { _controlRemovedHandler = (ARControlEventHandler)Delegate.Combine(_controlRemovedHandler, value); }
			remove { _controlRemovedHandler = (ARControlEventHandler)Delegate.Remove(_controlRemovedHandler, value); }
		}

		internal bool Loading { get; set; }
		/// <summary>
		/// While Loading is true, ControlAdded and ControlRemoved are not raised, so populating the
		/// section produces no engine-side notifications.
		/// </summary>
		internal void OnControlAdded(ARControlEventArgs e)
		{
			if (!Loading)
				if (_controlAddedHandler != null)
					_controlAddedHandler(this, e);
		}
		internal void OnControlRemoved(ARControlEventArgs e)
		{
			if (!Loading)
				if (_controlRemovedHandler != null)
					_controlRemovedHandler(this, e);
		}	

		/// <summary>
		/// Only the design controls receive the style sheet; controls added through
		/// AddVirtualControl do not.
		/// </summary>
		internal MivoVia.StyleSheet StyleSheet
		{
			set {m_controls.SetStyleSheet(value);}
		}

		/// <summary>
		/// Generates the Format event.
		/// </summary>
		[ComponentModel.Browsable(false)]
		internal void RaiseFormat()
		{
			if (_formatHandler != null)
				_formatHandler(this, null);
		}

		/// <summary>
		/// Maps a persisted section type name to a SectionType. It switches first on the length and
		/// one distinguishing character, then confirms with an exact match. Null or any
		/// unrecognised name yields Detail. Example: "GroupFooter" has length 11 and 'F' at index
		/// 5, so only the GroupFooter comparison runs.
		/// </summary>
		internal static GrapeCity.ActiveReports.Document.Section.SectionType TypeNameToType(string typename)
		{
			if (typename != null)
			{
				switch (typename.Length)
				{
					case 12: // ReportHeader, ReportFooter
						switch (typename[6])
						{
							case 'H':
								switch (typename)
								{
									case "ReportHeader":
										return GrapeCity.ActiveReports.Document.Section.SectionType.ReportHeader;
								}
								break;
							case 'F':
								switch (typename)
								{
									case "ReportFooter":
										return GrapeCity.ActiveReports.Document.Section.SectionType.ReportFooter;
								}
								break;
						}
						break;
					case 11: // GroupHeader, GroupFooter 
						switch (typename[5])
						{
							case 'H':
								switch (typename)
								{
									case "GroupHeader":
										return GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader;
								}
								break;
							case 'F':
								switch (typename)
								{
									case "GroupFooter":
										return GrapeCity.ActiveReports.Document.Section.SectionType.GroupFooter;
								}
								break;
						}
						break;
					case 10: // PageHeader, PageFooter
						switch (typename[4])
						{
							case 'H':
								switch (typename)
								{
									case "PageHeader":
										return GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader;
								}
								break;
							case 'F':
								switch (typename)
								{
									case "PageFooter":
										return GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter;
								}
								break;
						}
						break;
					case 6: // Detail
						switch (typename)
						{
							case "Detail":
								return GrapeCity.ActiveReports.Document.Section.SectionType.Detail;
						}
						break;
				}
			}
			return GrapeCity.ActiveReports.Document.Section.SectionType.Detail;
		}

		///<summary>
		/// The name of the section.
		/// </summary>
		[ComponentModel.Browsable(false)]
		public string Name
		{
			// When the section is sited, the site's name is authoritative and is copied into
			// _name, so a rename made through the site is reflected here.
			get
			{
				string name = _name;
				if (_site != null)
					_name = name = _site.Name;
				return name;
			}
			set
			{
				if (_name != value)
				{
					// Identifier rules are checked only when the section belongs to a report and
					// has no site. Uniqueness among the report's components is checked whenever a
					// report is attached.
					if (_report != null && _site == null)
					{
						if (!_report.ValidateControlName(value))
						{
							throw new ReportException("Invalid Section Name: " + value)
							{
								ErrorCode = ReportProcessingError.InvalidReport
							};
						}
					}
					// validate _report
					if (_report != null && !_report.ValidateSiteName(this,value))
					{
						throw new ReportException("Invalid Section Name: " + value + ".  Report component already exists with that name.")
						{
							ErrorCode = ReportProcessingError.InvalidReport
						};
					}
					_name = value;

					// pass it down to the site (only if we have one so far)
					if (_site != null)
						if (_site.Name != _name)
							_site.Name = _name;
				}
			}
		}

		/// <summary>
		/// The section type.
		/// </summary>
		[LocalizedDescription("Desc_Section_Type")]
		[ComponentModel.Category("Behavior")]
		public GrapeCity.ActiveReports.Document.Section.SectionType Type
		{
			get {return m_type;}
		}

		/// <summary>
		/// If True, the section will be visible when rendered.
		/// </summary>
		[LocalizedDescription("Desc_Section_Visible"), ComponentModel.Category("Behavior"), ComponentModel.DefaultValueAttribute(true)]
		public bool Visible
		{
			get {return m_bVisible;}
			set {m_bVisible = value;}
		}

		/// <summary>
		/// The actual height not including any extensions.
		/// </summary>
		[LocalizedDescription("Desc_Section_Height"), ComponentModel.Category("Layout")]
		[ResourceDefaultValue("DefaultSectionHeight", typeof(float))]
		public float Height
		{
			get {return m_height;}
			set {
				// Range checking applies only when the report is not running. During a run,
				// negative values are clamped to zero and MAX_HEIGHT is not enforced.
				if (!SectionReport.IsRunning(_report))
				{
					if (value < 0 || value > MAX_HEIGHT)
					{
						throw new System.ArgumentOutOfRangeException("Height",
							string.Format(Resources.SectionHeightException, "Height", 0, MAX_HEIGHT));
					}
				}
				// done this way because SetValue in site (if there is one) calls Size.get_Height()
				// which is defined equal to Height
				m_height = Math.Max(value, 0);
			}
		}

		/// <summary>
		/// Gets the current location of a section. Can be used in section event handlers.
		/// </summary>
		[LocalizedDescription("Desc_Section_CurrentLocation"), ComponentModel.Browsable(false), ComponentModel.Category("Layout")]
		public System.Drawing.PointF CurrentLocation
		{
			get
			{
				// Outside a running report, reading the location before one has been stored
				// throws. FireFormat sets the location and ResetCurrentLocation clears it.
				if (_report.State != SectionReport.ReportState.InProgress &&
				   !_currentLocation.HasValue)
				{
					throw new InvalidOperationException(Resources.Desc_Section_CurrentLocation_ErrorMessage);
				}
				return _currentLocation.Value;
			}
			internal set => _currentLocation = value;
		}

		internal void ResetCurrentLocation()
		{
			_currentLocation = null;
		}

		/// <summary>
		/// The background color of the section.
		/// </summary>
		[ComponentModel.TypeConverter(typeof(TransparentColorConverter)), ComponentModel.Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), LocalizedDescription("Desc_Section_BackColor"), ComponentModel.Category("Appearance"), ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Transparent")]
		public System.Drawing.Color BackColor
		{
			get {return m_backColor;}
			set
			{
				if(m_backColor != value)
				{
					m_backColor = value;
				}
			}
		}

		/// <summary>
		/// Determines whether the section can grow.
		/// </summary>
		[LocalizedDescription("Desc_Section_CanGrow"), ComponentModel.Category("Behavior"), ComponentModel.DefaultValueAttribute(true)]
		public bool CanGrow
		{
			get {return m_bCanGrow;}
			set {m_bCanGrow = value;}
		}

		/// <summary>
		/// Determines whether the section can shrink.
		/// </summary>
		[LocalizedDescription("Desc_Section_CanShrink"), ComponentModel.Category("Behavior"), ComponentModel.DefaultValueAttribute(false)]
		public bool CanShrink
		{
			get {return m_bCanShrink;}
			set {m_bCanShrink = value;}
		}

		/// <summary>
		/// The controls on a Section object.
		/// </summary>
		[LocalizedDescription("Desc_Section_Controls"), ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
		public ControlCollection Controls
		{
			get {return m_controls;}
		}

		//the ControlCollection object we use to access children in the Engine
		//requires some maintenance since it adds all the virtual collection elements
		internal ControlCollection EngineControls
		{
			get
			{
				// Rebuilds lazily: the merged collection is cleared and refilled only when the
				// Version of either source collection has changed since the last rebuild. Repeated
				// reads during layout therefore reuse the same list.
				if (_controlsVersion != Controls.Version ||
				   _virtualControls.Version != _virtualControlsVersion)
				{
					//rebuild engine child collection
					_cachedControlCollection.Clear();

					// Design controls come first and virtual controls after them. SaveControlData
					// and LoadControlData index controls by position, so this order must be the
					// same at save and at load.
					foreach (ARControl control in this.Controls)
						_cachedControlCollection.AddWithoutNameCheck(control);
					// AddWithoutNameCheck lets virtual controls share names with design controls.
					foreach (ARControl control in _virtualControls)
						_cachedControlCollection.AddWithoutNameCheck(control);

					_controlsVersion = Controls.Version;
					_virtualControlsVersion = _virtualControls.Version;
				}
				return _cachedControlCollection;
			}
		}

		/// <summary>
		/// Adding to _virtualControls changes its Version, which makes the next EngineControls read
		/// rebuild the merged list.
		/// </summary>
		internal void AddVirtualControl(ARControl virtualControl)
		{
			_virtualControls.Add(virtualControl);
		}
		#endregion
		#region Shared Override Functionality

		internal void SetDirty(bool fV)
		{
			m_fDirty = fV;
		}

		/// <summary>
		/// Sets the size of a Section object to automatically fit its contents.
		/// </summary>
		public void SizeToFit()
		{
			// Allows shrinking, so the section can become shorter than its current height.
			SizeToFit(true);
		}

		/// <summary>
		/// Sets the size of a Section object to automatically fit its contents.
		/// </summary>
		public void SizeToFit(bool bAllowShrink)
		{
			// Finds the lowest point any content needs and applies it as Height. Cross-section
			// controls, in this section or in its mirrored section, can prevent shrinking.
			float maxBorderBottom = 0, controlBorderBottom;

			foreach (ARControl i in Controls)
			{
				var line = i as Line;
				if (line != null)
				{
					// A line counts its lower endpoint plus half its weight: a weight of 3 adds 3
					// / 144, about 0.021 inch.
					controlBorderBottom = Math.Max(line.Y1, line.Y2);
					if (controlBorderBottom > maxBorderBottom)
					{
						maxBorderBottom = controlBorderBottom + line.LineWeight / 144;// half of line weight in inch
					}
					continue;
				}
				if (i is PageBreak)
				{
					var pageBreak = (PageBreak)i;
					if (pageBreak.Location.Y > maxBorderBottom)
					{
						maxBorderBottom = pageBreak.Location.Y + 0.05f; // to be sure that page break will be on the page
					}
					continue;
				}
				if (i is CrossSectionControl)
				{
					// A cross-section control that starts in this section disables shrinking, so
					// from then on the height can only grow.
					bAllowShrink = false;
					var crossSection = (CrossSectionControl)i;
					if (crossSection.Start.Y > maxBorderBottom)
					{
						maxBorderBottom = crossSection.Start.Y + crossSection.LineWeight / 144 / 2; // half of line weight in inch
					}
					continue;
				}
				RectangleF rf = i.GetBounds();
				if (rf.Bottom > maxBorderBottom)
				{
					maxBorderBottom = rf.Bottom;
				}
			}

			// Sections are paired from the outside in: with 7 sections, index 1 pairs with 7 - 1 -
			// 1 = 5. Cross-section controls in the paired section push this section's bottom to
			// their End.Y plus a weight-based offset.
			int sectionindex = _report.Sections.IndexOf(this);
			int nextSectionIndex = _report.Sections.Count - sectionindex - 1;	// the paired section on the other side of the report
			foreach (ARControl i in _report.Sections[nextSectionIndex].Controls)
			{
				if (i is CrossSectionControl)
				{
					var crossSection = (CrossSectionControl)i;
					if (crossSection.End.Y > maxBorderBottom)
					{
						maxBorderBottom = crossSection.End.Y + crossSection.LineWeight / 144 / 2; // half of line weight in inch
					}
				}
			}

			// For an empty section, a cross-section control in any section before both this one
			// and its pair cancels shrinking.
			if (Controls.Count == 0)
			{
				sectionindex = Math.Min(sectionindex, nextSectionIndex);
				for (int i = 0; i < sectionindex; i++)
				{
					if (!bAllowShrink)
						break;
					foreach (ARControl control in _report.Sections[i].Controls)
					{
						if (control is CrossSectionControl)
						{
							bAllowShrink = false;
							break;
						}
					}
				}
			}
			// Without shrinking, the height changes only when content reaches below it.
			if (bAllowShrink || maxBorderBottom > Height)
			{
				// When sited, the change goes through the Height property descriptor, so the site
				// sees a property change. Otherwise the setter is called directly.
				if (_site != null)
				{
					ComponentModel.PropertyDescriptorCollection propglobal = ComponentModel.TypeDescriptor.GetProperties(typeof(Section));
					ComponentModel.PropertyDescriptor prop = propglobal["Height"];
					if (prop != null)
					{
						if (maxBorderBottom != this.m_height)
						{
							prop.SetValue(this, maxBorderBottom);
						}
					}
				}
				else
				{
					Height = maxBorderBottom;
				}
			}
		}

		/// <summary>
		/// Rebuilds m_breakList from the enabled PageBreak controls in Controls. CalcSplitPoint
		/// relies on the sort, because it stops scanning at the first break past the section
		/// height. With no controls, the method returns without touching the existing list.
		/// </summary>
		internal void PrepareBreakList()
		{
			if (m_controls.Count == 0)
				return;

			if (m_breakList != null)
			{
				m_breakList.Clear();
			}
			else
			{
				m_breakList = new System.Collections.Generic.List<float>();
			}

			foreach (var c in m_controls)
			{
				if (c is PageBreak pageBreak && pageBreak.Enabled)
				{
					m_breakList.Add(pageBreak.Location.Y);
				}
			}
			// to be safe always keep break list sorted
			m_breakList.Sort();
		}

		/// <summary>
		/// Expands a control's bounds by half of each border line's width on that side, so spans
		/// and cut tests include borders drawn outside the box. The width from GetBorderLineWidth
		/// is truncated to an integer, halved and divided by 72; a width of 2 adds about 0.014 on
		/// that side.
		/// </summary>
		private RectangleF GetBorderBounds(ARControl control)
		{
			var rect = control.GetBounds();
			Converter<BorderLineStyle, float> getLineWidth = (BorderLineStyle lineStyle) =>
			{ return (int)Border.GetBorderLineWidth(lineStyle, _report.DeviceInfo.PageScale) / 2.0f / 72.0f; };
			float left = getLineWidth(control.Border.LeftStyle);
			float right = getLineWidth(control.Border.RightStyle);
			float top = getLineWidth(control.Border.TopStyle);
			float bottom = getLineWidth(control.Border.BottomStyle);

			rect.Offset(-left, -top);
			rect.Width += left + right;
			rect.Height += top + bottom;

			return rect;
		}

		/// <summary>
		/// Groups visible, non-subreport controls into vertical spans that no horizontal cut should
		/// cross. Controls are sorted with ControlTopComparer and walked from the end. Example with
		/// tops ascending, A [0,1], B [0.5,1.5], C [2,3]: the result is [2,3] then [0,1.5], because
		/// B ends at or above C's top while A overlaps B.
		/// </summary>
		private void PrepareSpanList()
		{
			// Create a temporary list so we can sort the controls by location
			var controlList = new System.Collections.Generic.List<ARControl>(m_controls.Count);
			if (m_spanList != null)
				m_spanList.Clear();
			else
				m_spanList = new ArrayList();

			foreach (ARControl control in m_controls)
			{
				if (control.Visible && !(control is SubReport))
				{
					var rf = GetBorderBounds(control);
					// SpanRect caches the border-expanded bounds that the span walk below uses.
					control.SpanRect = rf;
					controlList.Add(control);
				}
			}

			controlList.Sort(ReportLayoutEngine.ControlTopComparer);
			float spanTop = 0;
			int outerloop = controlList.Count - 1;
			float spanBottom = 0;

			while (outerloop >= 0)
			{
				ARControl tempControl1 = controlList[outerloop];
				spanTop = tempControl1.SpanRect.Top;
				spanBottom = tempControl1.SpanRect.Bottom;

				bool spanClosed = false;
				for (int innerloop = outerloop; innerloop >= 0; innerloop--)
				{
					ARControl tempControl2 = controlList[innerloop];
					// The span's bottom extends to the lowest bottom seen so far.
					if (spanBottom < tempControl2.SpanRect.Bottom)
					{
						spanBottom = tempControl2.SpanRect.Bottom;
					}
					// A control that ends at or above the current span top cannot overlap it, so
					// the span closes and the next span starts at this control. A control with
					// zero or negative height is skipped as a starting point.
					if (tempControl2.SpanRect.Bottom <= spanTop)
					{
						var newSpan = new SpanBounds(spanTop, spanBottom);
						// Spans with no height are not recorded.
						if (newSpan.Top != newSpan.Bottom)
						{
							m_spanList.Add(newSpan);
						}
						if (tempControl2.SpanRect.Bottom <= tempControl2.SpanRect.Top)
						{
							outerloop = innerloop - 1;
						}
						else
						{
							outerloop = innerloop;
						}
						spanClosed = true;
						break;
					}
					else if (tempControl2.SpanRect.Top < spanTop)
					{
						// An overlapping control that starts higher pulls the span top up and is
						// consumed, so the next span starts above it.
						spanTop = tempControl2.SpanRect.Top;
						outerloop = innerloop - 1;
					}
				}
				// Reaching the first control without closing ends the walk; the span that is still
				// open is added below.
				if (!spanClosed)
					break;
			}
			if (controlList.Count != 0)
			{
				var newSpan = new SpanBounds(spanTop, spanBottom);
				m_spanList.Add(newSpan);
			}

			SpanListDirty = false;
		}

		private class SpanBounds
		{
			// Contains a span info for a control.
			// Helper class used in smartcut.
			internal SpanBounds(float top, float bottom)
			{
				Top = top;
				Bottom = bottom;
			}
			public readonly float Top;
			public readonly float Bottom;
		}

		/// <summary>
		/// Chooses where to split the section when only part of it fits, where pagepos is the
		/// offset already placed and anticipated is the room left. Enabled page breaks take
		/// precedence; otherwise a span boundary is chosen so that no span is cut. It returns -2
		/// when nothing fits past pagepos. useSectionHeight is set only when a page break decides
		/// the point.
		/// </summary>
		internal float CalcSplitPoint(float pagepos, float anticipated, ref bool useSectionHeight)
		{
			if (SpanListDirty)
			{
				PrepareSpanList();
			}
			useSectionHeight = false;
			float heighttocover = pagepos + anticipated;
			float sectionHeight = m_height;

			// Page breaks are ignored in page headers and footers, and in group headers that
			// repeat in any way other than per column.
			if (m_type != GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader
				&& m_type != GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
			{
				if (m_type != GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader
					|| m_repeatStyle == RepeatStyle.None
					|| m_repeatStyle == RepeatStyle.OnColumn)
				{
					int breaklistcount =
						(m_breakList == null) ? 0 : m_breakList.Count;
					for (int i = 0; i < breaklistcount; i++)
					{
						float tempfloat2 = (float)m_breakList[i];
						// A break qualifies if it lies after pagepos, or sits at 0 when pagepos is
						// 0, and is no further than pagepos + anticipated. Because the list is
						// sorted, the first qualifying break past the section height ends the
						// scan.
						if (tempfloat2 > pagepos ||
							(pagepos == 0 && tempfloat2 == 0))
						{
							if (tempfloat2 <= pagepos + anticipated)
							{
								if (tempfloat2 > sectionHeight)
								{
									break;
								}
								useSectionHeight = true;
								return tempfloat2;
							}
						}
					}
				}
			}
			int SpanListCount = m_spanList.Count;
			float previousTop = 0;

			// Spans are visited in list order. Each span's bottom is checked against both the
			// section height and the height to cover, and previousTop holds the top of the span
			// visited just before.
			for (int i = 0; i < SpanListCount; i++)
			{
				float currentBottom = ((SpanBounds)m_spanList[i]).Bottom;
				if (currentBottom <= sectionHeight && currentBottom <= heighttocover)
				{
					if (pagepos >= currentBottom)
					{
						return -2.0f;
					}
					if (i == 0)
					{
						return heighttocover;
					}
					else
					{
						// Example: spans [2,3] then [0,1.5], pagepos 0, anticipated 2.5, height 3.
						// [2,3] does not fit within 2.5, so previousTop becomes 2. [0,1.5] fits
						// and 2 < 2.5, so the split is at 2, the top of the span that did not fit.
						if (previousTop < heighttocover)
						{
							return previousTop;
						}
						else if (currentBottom < previousTop)
						{
							return heighttocover;
						}
						return currentBottom;
					}
				}
				previousTop = ((SpanBounds)m_spanList[i]).Top;
			}
			// With no spans, nothing blocks a cut, so all the anticipated room is used. If spans
			// exist but none fits, the result is -2.
			if (SpanListCount == 0)
				return heighttocover;
			return -2.0f;
		}

		/// <summary>
		/// Looks for a cut inside content at fromTop. Only visible, top-level controls that support
		/// flexible size and whose border bounds contain fromTop take part. The first control
		/// proposes a cut in its own coordinates via CalcCut, and every other control must accept
		/// it via CanCut. Returns -1 when no control qualifies or any control rejects the cut.
		/// </summary>
		internal float SmartCut(float fromTop)
		{
			System.Collections.ArrayList controlList = new System.Collections.ArrayList();
			for (int i = 0; i < m_controls.Count; i++)
			{
				ARControl c = m_controls[i];
				if (!c.SupportsFlexSize())
					continue;
				if (!c.Visible)
					continue;
				if (!(c.Parent is Section || c.Parent == null))
					continue;

				RectangleF rf = GetBorderBounds(c);
				if (fromTop < rf.Top || fromTop > rf.Bottom)
					continue;

				controlList.Add(c);
			}

			int count = controlList.Count;
			if (count == 0)
				return -1;

			// first control cuts the span and tells the position to cut at
			ARControl c1 = (ARControl)controlList[0];
			float rect1Top = c1.GetBounds().Top;
			// Example: a first control with top 1.0 and fromTop 1.4 is asked to cut at local 0.4.
			// If it adjusts that to 0.35, the section cut becomes 1.35.
			float localFromTop = fromTop - rect1Top;
			if (!c1.CalcCut(ref localFromTop))
				return -1;
			// return this position by setting it back to the original
			float cutPosition = localFromTop + rect1Top;

			// the remaining controls confirm whether the cut
			// will actually yield another line to split the span
			for (int i = 1; i < count; i++)
			{
				ARControl ctrl = (ARControl)controlList[i];
				float rectTop = ctrl.GetBounds().Top;
				float localTop = cutPosition - rectTop;
				if (!ctrl.CanCut(localTop))
					return -1;
			}

			return cutPosition;
		}

		/// <summary>
		/// Snapshots the fields a layout attempt may change, plus a binary dump of control,
		/// bookmark and subreport proxy state, so RestoreData can roll them back.
		/// </summary>
		internal LayoutEngine2.SectionBackup BackupData()
		{
			LayoutEngine2.SectionBackup bu = new LayoutEngine2.SectionBackup();
			bu.bFormatCompleted = _bFormatCompleted;
			bu.m_backColor = m_backColor;
			bu.m_bIsRepeating = m_bIsRepeating;
			bu.m_bNeedsFixUp = m_bNeedsFixUp;
			bu.m_bPrintAtBottom = m_bPrintAtBottom;
			bu.m_bVisible = m_bVisible;
			bu.m_Height = m_height;
			bu.m_layoutAction = m_layoutAction;
			bu.m_savedGroupValue = m_savedGroupValue;
			bu.m_newPage = m_newPage;
			bu.m_stream = new System.IO.MemoryStream();
			SaveControlData(bu.m_stream);
			return bu;
		}

		internal void RestoreData(LayoutEngine2.SectionBackup bu)
		{
			_bFormatCompleted = bu.bFormatCompleted;
			m_backColor = bu.m_backColor;
			m_bIsRepeating = bu.m_bIsRepeating;
			m_bNeedsFixUp = bu.m_bNeedsFixUp;
			m_bPrintAtBottom = bu.m_bPrintAtBottom;
			m_bVisible = bu.m_bVisible;
			m_height = bu.m_Height;
			m_layoutAction = bu.m_layoutAction;
			m_savedGroupValue = bu.m_savedGroupValue;
			m_newPage = bu.m_newPage;
			// The stream is rewound before reading because SaveControlData left its position at
			// the end.
			bu.m_stream.Seek(0, System.IO.SeekOrigin.Begin);
			LoadControlData(bu.m_stream);
		}

		/// <summary>
		/// Overwrites an existing backup in place, writing from position 0 of its stream instead of
		/// allocating a new one.
		/// </summary>
		internal LayoutEngine2.SectionBackup ResaveData(LayoutEngine2.SectionBackup bu)
		{
			bu.bFormatCompleted = _bFormatCompleted;
			bu.m_backColor = m_backColor;
			bu.m_bIsRepeating = m_bIsRepeating;
			bu.m_bNeedsFixUp = m_bNeedsFixUp;
			bu.m_bPrintAtBottom = m_bPrintAtBottom;
			bu.m_bVisible = m_bVisible;
			bu.m_Height = m_height;
			bu.m_layoutAction = m_layoutAction;
			bu.m_savedGroupValue = m_savedGroupValue;
			bu.m_stream.Seek(0, System.IO.SeekOrigin.Begin);
			SaveControlData(bu.m_stream);
			return bu;
		}

		/// <summary>
		/// Stream layout: the control count, each engine control's QuickSave data, the pending
		/// bookmarks, then the subreport proxies. LoadControlData reads the same sequence and
		/// assumes that EngineControls still holds the same controls in the same order.
		/// </summary>
		internal void SaveControlData(System.IO.Stream str)
		{
			// can't use "using" since we're using a stream passed in to us and we shouldn't close it or dispose of it
			var bw = new System.IO.BinaryWriter(str, Encoding.Unicode);
			int count = EngineControls.Count;
			bw.Write(count);
			for (int i = 0; i < count; i++)
			{
				((IRenderableItem)EngineControls[i]).QuickSave(bw);
			}

			SavePendingBookmarks(bw);
			SaveSubReportProxies(bw);
		}

		internal void LoadControlData(System.IO.Stream str)
		{
			// can't use "using" since we're using a stream passed in to us and we shouldn't close it or dispose of it
			var br = new System.IO.BinaryReader(str, Encoding.Unicode, true);
			int count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				((IRenderableItem)EngineControls[i]).QuickLoad(br);
			}
			// Bookmarks and proxies are read after all controls, matching the write order.
			LoadPendingBookmarks(br);
			LoadSubReportProxies(br);
		}

		/// <summary>
		/// Gives each engine control a new identity index. The index is 0 until a RichTextBox is
		/// met in a group footer; from then on -1 is passed for that control and for every later
		/// one.
		/// </summary>
		internal void NewIdentity()
		{
			int count = EngineControls.Count;
			if (count == 0) return;		// no controls to re-identity

			bool fGroupFooter = this is GroupFooter;
			int index = 0;
			for (int i = 0; i < count; i++)
			{
				ARControl c = EngineControls[i];
				if (c is RichTextBox && fGroupFooter) index = -1;
				((IRenderableItem)c).NewIdentity(index);
			}
		}

		/// <summary>
		/// Builds one proxy for each SubReport control that has a report, loading reports by name
		/// first. Each subreport inherits the parent's font resolver, a forked resource locator,
		/// the compatibility mode and the credential handler. The handler is removed before it is
		/// added, so repeated calls leave a single subscription.
		/// </summary>
		internal void PrepareSubReportProxies(bool clean = false)
		{
			if (clean)
				this.CleanupSubReportProxies();

			LoadSubReports();
			foreach (SubReport subreportControl in EngineControls.OfType<SubReport>().Where(sr => sr.Report != null))
			{
				var proxy = new SubReportProxy(m_proxyInstanceCounter++);
				if (_report != null)
				{
					subreportControl.Report.FontResolver = _report.FontResolver;
					subreportControl.Report.ResourceLocator = _report.ResourceLocator.Fork(subreportControl.Name);
					subreportControl.Report.CompatibilityMode = _report.CompatibilityMode;
					subreportControl.Report.LocateCredentials -= _report.OnSubreportLocateCredentials;
					subreportControl.Report.LocateCredentials += _report.OnSubreportLocateCredentials;
				}
				proxy.ExecReport = subreportControl.Report.GetIExecReport();
				proxy.Control = subreportControl;

				// A proxy for the same control replaces the old one in place, so calling this
				// again does not duplicate entries.
				var existing = m_subReports.FirstOrDefault(p => p.Control == subreportControl);
				int index = existing == null ? -1 : m_subReports.IndexOf(existing);
				if (index < 0)
				{
					m_subReports.Add(proxy);
				}
				else
				{
					m_subReports[index] = proxy;
				}
			}

			// Sorting by Y lets SR_QueryLayout compare each subreport with the one above it.
			m_subReports.Sort(new ProxyPositionComparer());
		}

		private void CleanupSubReportProxies()
		{
			m_subReports.Clear();
		}

		internal bool HasActivePageBreak()
		{
			bool hasActivePageBreak = false;
			foreach (var c in m_controls)
			{
				var pb = c as PageBreak;
				hasActivePageBreak = pb != null ? pb.Enabled : hasActivePageBreak;
			}
			return hasActivePageBreak;
		}

		internal bool HasSubReports()
		{
			return m_subReports.Count > 0;
		}

		/// <summary>
		/// Writes each proxy's state and its piece list. The live SectionReport and SubReport
		/// objects go into the id-keyed tables instead. When the control has no report, the layout
		/// engine's report is recorded in its place.
		/// </summary>
		private void SaveSubReportProxies(System.IO.BinaryWriter bw)
		{
			bw.Write(m_subReports.Count);
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				bw.Write(sp.Id);
				bw.Write((uint)sp.Status);
				bw.Write(sp.CanGrow);
				bw.Write(sp.CanShrink);
				bw.Write(sp.Finished);
				bw.Write(sp.Started);
				bw.Write(sp.BindingComplete);
				bw.Write(sp.ExecPos);
				bw.Write(sp.TotalRendered);
				int pieceCount = sp.GetPieceCount();
				bw.Write(pieceCount);
				for (int j = 0; j < pieceCount; j++)
				{
					SubReportProxy.ProxyPiece piece = sp.GetProxyPiece(j);
					bw.Write(piece.m_execID2);
					bw.Write(piece.m_QLlength);
				}
				m_proxyHash[sp.Id] = sp.Control.Report;
				if (m_proxyHash[sp.Id] == null)
				{
					var layoutEngine = sp.ExecReport as ReportLayoutEngine;
					if (layoutEngine != null)
					{
						m_proxyHash[sp.Id] = layoutEngine.m_report;
					}
				}
				m_proxyHash2[sp.Id] = sp.Control;
			}
		}

		/// <summary>
		/// Rebuilds m_subReports from the stream, reattaching the report and control that
		/// SaveSubReportProxies recorded under each id. The fields are read in the same order they
		/// were written.
		/// </summary>
		private void LoadSubReportProxies(System.IO.BinaryReader br)
		{
			int count = br.ReadInt32();
			m_subReports.Clear();
			for (int i = 0; i < count; i++)
			{
				int id = br.ReadInt32();
				var sp = new SubReportProxy(id);
				SectionReport report = (SectionReport)m_proxyHash[id];
				sp.Control = (SubReport)m_proxyHash2[id];
				if (sp.Control != null)
				{
					// When no report was recorded, the control's Report is cleared and the proxy
					// has no engine, so the SR_ methods skip it.
					if (report != null)
					{
						sp.Control.Report = report;
						sp.ExecReport = report.GetIExecReport();
					}
					else
					{
						sp.Control.Report = null;
					}
					sp.Status = (GrapeCity.ActiveReports.Layout.ExecStatus)br.ReadUInt32();
					sp.CanGrow = br.ReadBoolean();
					sp.CanShrink = br.ReadBoolean();
					sp.Finished = br.ReadBoolean();
					sp.Started = br.ReadBoolean();
					sp.BindingComplete = br.ReadBoolean();
					sp.ExecPos = br.ReadSingle();
					sp.TotalRendered = br.ReadSingle();
					int pieceCount = br.ReadInt32();
					for (int j = 0; j < pieceCount; j++)
					{
						uint execId2 = br.ReadUInt32();
						float length = br.ReadSingle();
						sp.AddPiece(execId2, length);
					}
					m_subReports.Add(sp);
				}
			}
		}

		/// <summary>
		/// Per-subreport layout state. Pieces record how much height the subreport takes in each
		/// pending layout pass, keyed by execID2. CommitPieces adds their sum to TotalRendered once
		/// a page is accepted.
		/// </summary>
		private class SubReportProxy
		{
			// Helper class used to save subreport proxy layouts.

			public SubReportProxy(int id)
			{
				Status = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
				Started = false;
				BindingComplete = false;
				Finished = false;
				TotalRendered = 0;
				Id = id;
			}
			public bool BindingComplete;
			public bool Started;
			public bool Finished;
			public GrapeCity.ActiveReports.Layout.ExecStatus Status;
			public float ExecPos;
			public float TotalRendered;
			public bool CanGrow;
			public bool CanShrink;
			public readonly int Id;
			public SubReport Control;
			public IRenderEngine2 ExecReport;
			public int GetPieceCount() => m_pieces == null ? 0 : m_pieces.Count;
			public ProxyPiece GetProxyPiece(int index) => (ProxyPiece)m_pieces[index];
			public void AddPiece(uint execId2, float length)
			{
				var pc = new ProxyPiece();
				pc.m_execID2 = execId2;
				pc.m_QLlength = length;

				if (m_pieces == null)
				{
					m_pieces = new ArrayList();
				}
				m_pieces.Add(pc);
			}

			/// <summary>
			/// Finds the piece for an exec id. If none exists, it creates and appends an empty one
			/// when bCreate is true and returns null otherwise.
			/// </summary>
			public ProxyPiece GetPiece(uint execid2, bool bCreate)
			{
				ProxyPiece pc = m_pieces?
					.OfType<ProxyPiece>()
					.FirstOrDefault(piece => piece.m_execID2 == execid2);

				if (pc == null)
				{
					// if we don't have one and we want one
					if (bCreate == true)
					{
						pc = new ProxyPiece();
						pc.m_execID2 = execid2;

						if (m_pieces == null)
						{
							m_pieces = new ArrayList();
						}
						m_pieces.Add(pc);
					}
				}
				return pc;
			}

			/// <summary>
			/// Creates the piece if needed, so setting a length for a new exec id always succeeds.
			/// </summary>
			public void SetPieceQLLength(uint execid2, float newLength)
			{
				ProxyPiece pc = GetPiece(execid2, true);
				if (pc != null)
				{
					pc.m_QLlength = newLength;
				}
			}

			public class ProxyPiece
			{
				public uint m_execID2;
				public float m_QLlength;
			}

			public float GetTotalPieceLengthOnPage()
			{
				ArrayList al = m_pieces;
				if (al == null)
				{
					return 0;
				}
				// adding the pieces to get total length this subreport takes up on this page
				float totalPieceLengthOnPage = al.OfType<ProxyPiece>().Sum(piece => piece.m_QLlength);

				return totalPieceLengthOnPage;
			}

			/// <summary>
			/// Example: pieces of 1.5 and 0.5 add 2.0 to TotalRendered, and the list is emptied for
			/// the next page.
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

			private System.Collections.ArrayList m_pieces;
		}

		private class ProxyPositionComparer : System.Collections.Generic.IComparer<SubReportProxy>
		{
			// Helper sorting class used to sort subreports by their positions.

			public int Compare(SubReportProxy x, SubReportProxy y)
			{
				// Orders proxies by control Y, top first. Equal Y values compare as 0, and
				// List.Sort is not stable, so such proxies may end up in either order.
				float delta = x.Control.Location.Y - y.Control.Location.Y;
				if (delta < 0.0f) return -1;
				if (delta > 0.0f) return 1;
				return 0;
			}
		}

		/// <summary>
		/// Starts every subreport afresh for a new format pass. Proxies are rebuilt, then each is
		/// replaced by a new proxy with a new id and Init state, so no earlier progress or pieces
		/// carry over. The external report's run time and printer page settings are copied into
		/// each subreport.
		/// </summary>
		internal void RestartSubReports(SectionReport externalReport)
		{
			PrepareSubReportProxies();
			if (m_subReports.Count == 0)
				return;

			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReport sri_subreport = m_subReports[i].Control;
				var sp = new SubReportProxy(m_proxyInstanceCounter++); // subreport proxy
				if (sri_subreport.Report != null)
				{
					if (externalReport != null)
					{
						sri_subreport.Report.RunDateTime = externalReport.RunDateTime;
						sri_subreport.Report.PrinterPageSettings = externalReport.PrinterPageSettings;
					}
					sp.ExecReport = sri_subreport.Report.GetIExecReport();
				}
				sp.Control = sri_subreport;
				sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
				sp.Started = false;
				sp.BindingComplete = false;
				sp.TotalRendered = 0;
				m_subReports[i] = sp;
			}
		}

		/// <summary>
		/// True when some visible subreport has neither finished nor been cancelled.
		/// </summary>
		internal bool SubReportsNeedLayout()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				if (sp.Finished || sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
				{
					continue;
				}
				if (sp.Control?.Visible ?? false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets every subreport engine to one fixed exec id pair. FireFormat calls this before
		/// running control scripts and the Format event.
		/// </summary>
		internal void SR_EnsureExecEnvironmentSave()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				IRenderEngine2 se = sp.ExecReport;
				if (se == null)
				{
					// Subreport might not be assigned
					continue;
				}
				se.SE_SetExecID(0x00ffffff, 0);
			}
		}

		/// <summary>
		/// Finalizes subreport output for an accepted page. A subreport starting at or below
		/// targbottom contributed nothing, so its piece is zeroed and nothing is committed for it.
		/// Started, unfinished subreports above that line get a Commit render, and each of those
		/// proxies adds its pieces to TotalRendered.
		/// </summary>
		internal void SR_Commit(uint execid, uint execid2, float splitpos, float targbottom,
			GrapeCity.ActiveReports.Document.Section.Page pg)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				IRenderEngine2 se = sp.ExecReport;
				if (se != null)
				{
					se.SE_SetExecID(execid, execid2);
				}
				if (sp.Control.GetBounds().Top >= targbottom)
				{
					sp.SetPieceQLLength(execid2, 0);
					continue;
				}
				if (se != null)
				{
					if (sp.Started && sp.Finished == false)
					{
						GrapeCity.ActiveReports.Layout.ExecStatus rs = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
						se.RenderPage(pg, 0, 0, 0, 0, GrapeCity.ActiveReports.Layout.ExecMode.Commit, ref rs);
					}
				}
				sp.CommitPieces();
			}
		}

		/// <summary>
		/// Draws each started subreport's current piece onto the page. A subreport whose top lies
		/// beyond the target area, measured from the split position, is marked not ready instead.
		/// The others render inside a clip built from the target rectangle, then draw their border
		/// and update ExecPos and the completion flags.
		/// </summary>
		internal void SR_Render(LayoutEngine2.SubReportRenderArgs args)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				// Subreports that have not started are drawn only during a fix-up pass.
				if (!sp.Started && !args.m_fromFixUp)
				{
					continue;
				}
				IRenderEngine2 se = sp.ExecReport;
				if (se == null)
				{
					// Subreport may not be assigned
					continue;
				}
				se.SE_SetExecID(args.m_execID, args.m_execID2);
				RectangleF control_rect = sp.Control.GetBounds();
				// Example: split 2, target height 3, control top 5.5: 5.5 - 2 = 3.5 >= 3, so the
				// subreport lies outside this slice and is marked not ready.
				if (control_rect.Top - args.m_splitPos >= args.m_targetRect.Bottom - args.m_targetRect.Top &&
					(sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Completed || sp.CanGrow))
				{
					GrapeCity.ActiveReports.Layout.ExecStatus rs = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
					se.RenderPage(args.m_page, 0, 0, 0, 0, GrapeCity.ActiveReports.Layout.ExecMode.MarkNotReady, ref rs);
					continue;
				}
				float controlLeft = control_rect.X;
				float controlTop = control_rect.Y;
				// Build control rectangle based upon target rectangle... width
				// is the same as the subreport control width, and the height is
				// the target height.
				RectangleF controlRect = args.m_targetRect;
				controlRect.X += controlLeft;
				controlRect.Width = control_rect.Width;

				// When the split lies above the control, the slice starts lower by the difference:
				// a split at 1 with a top at 1.5 moves the rectangle down 0.5 and shortens it by
				// 0.5.
				if (args.m_splitPos < controlTop)
				{
					float delta = controlTop - args.m_splitPos;
					controlRect.Y += delta;
					controlRect.Height -= delta;
				}

				GrapeCity.ActiveReports.Document.Section.Page pg = args.m_page;
				var dc = new GrapeCity.ActiveReports.Document.Section.DrawCanvas(_report.DeviceInfo, _report.TextLayout, _report.ImageConverterService, pg);
				dc.SaveClip();
				if (sp.CanGrow)
				{
					dc.IntersectClip(controlRect.X, controlRect.Y, controlRect.Width, controlRect.Bottom);
				}
				else
				{
					dc.IntersectClip(controlRect.X, controlRect.Y, controlRect.Width, control_rect.Height);
				}
				// A subreport that was already completed and cannot grow stays completed, whatever
				// RenderPage reports.
				GrapeCity.ActiveReports.Layout.ExecStatus last_stat = sp.Status;
				GrapeCity.ActiveReports.Layout.ExecMode m = GrapeCity.ActiveReports.Layout.ExecMode.Render;
				if (m_type == GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
				{
					m |= GrapeCity.ActiveReports.Layout.ExecMode.ParentDoesntWrap;
				}
				if (args.m_bParentAtStartOfPage)
				{
					m |= GrapeCity.ActiveReports.Layout.ExecMode.IsStartOfPage;
				}
				// Nothing is rendered when the engine reports a zero position.
				float se_height = se.SE_QueryPos();
				if (se_height != 0)
				{
					se.RenderPage(args.m_page, controlRect.X, controlRect.Y, controlRect.Right, controlRect.Top + se_height, m, ref sp.Status);
					SR_RenderCrossSectionControls(se, args.m_page);
				}
				if (last_stat == GrapeCity.ActiveReports.Layout.ExecStatus.Completed && !sp.CanGrow)
				{
					sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Completed;
				}
				if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Completed ||
				   sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
				{
					sp.Finished = true;
				}
				dc.RestoreClip();
				if (se_height != 0)
				{
					RectangleF rect = controlRect;
					// The border height follows the size limits. A non-growing subreport is capped
					// at its original height, and a non-shrinking one is raised to it: with an
					// original height of 2, a height of 3 becomes 2, and a height of 1.5 becomes
					// 2.
					if (!sp.CanGrow && se_height > sp.Control.GetOrigHeight())
					{
						se_height = sp.Control.GetOrigHeight();
						rect.Height = sp.Control.GetOrigHeight();
					}
					if (!sp.CanShrink && se_height < sp.Control.GetOrigHeight())
					{
						se_height = sp.Control.GetOrigHeight();
					}
					rect.Height = se_height;

					// The border is drawn only while the split position lies within the
					// subreport's extent, counting what has already been rendered.
					if (args.m_splitPos <= controlTop + sp.TotalRendered + se_height &&
					   control_rect.Bottom >= args.m_splitPos)
					{
						ARControl c = sp.Control;
						SubReport sp_sri = sp.Control;
						bool isFirstDraw = args.m_splitPos <= controlTop;
						bool isLastDraw = sp.Finished;
						Border border = (Border)c.Border.Clone();
						// With an open border, the top edge is drawn only on the first slice and
						// the bottom edge only once the subreport has finished, so a subreport
						// split across pages shows no edges at the breaks.
						if (!sp_sri.CloseBorder)
						{
							// change border style to draw open top/bottom edgeline
							// based on section page state
							border.BottomStyle = BorderLineStyle.None;
							border.TopStyle = BorderLineStyle.None;
							if (isFirstDraw)
							{
								border.TopStyle = c.Border.TopStyle;
							}
							if (isLastDraw)
							{
								border.BottomStyle = c.Border.BottomStyle;
							}
						}
						dc.DrawBorder(border, rect.Left, rect.Top, rect.Width, rect.Height);
					}
				}
				float oldexecpos = sp.ExecPos;
				sp.ExecPos = se.SE_QueryPos();
				// A position that goes from non-zero back to zero finishes the proxy, and an
				// InProgress or Init status becomes Completed.
				if (oldexecpos != 0)
				{
					// last detail prints in md_InProgress stage.
					if (sp.ExecPos == 0)
					{
						sp.Finished = true;
						if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress
							|| sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Init)
						{
							sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Completed;
						}
					}
				}
			}
		}

		/// <summary>
		/// Issues a ResetCommit render, under the given exec ids, to subreports that have started
		/// but not finished.
		/// </summary>
		internal void SR_ResetCommit(uint execid, uint execid2, GrapeCity.ActiveReports.Document.Section.Page pg)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				IRenderEngine2 se = sp.ExecReport;
				if (se != null)
				{
					// If subreport started, but hasn't finished, try to commit its current content data if any
					if (sp.Started && sp.Finished == false)
					{
						se.SE_SetExecID(execid, execid2);
						GrapeCity.ActiveReports.Layout.ExecStatus rs = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
						se.RenderPage(pg, 0, 0, 0, 0, GrapeCity.ActiveReports.Layout.ExecMode.ResetCommit, ref rs);
					}
				}
			}
		}

		/// <summary>
		/// Only ReportLayoutEngine instances that have draw contexts recorded for the page render
		/// cross-section controls; other engines are ignored.
		/// </summary>
		private static void SR_RenderCrossSectionControls(IRenderEngine2 exec, GrapeCity.ActiveReports.Document.Section.Page page)
		{
			// render cross-section controls
			var sr = exec as ReportLayoutEngine;
			if (sr != null)
			{
				if (sr.m_pageLayout.DrawingLog.GetDrawContexts(page).Count > 0)
				{
					sr.m_pageLayout.RenderCrossSectionControls(page);
				}
			}
		}

		internal void SR_Cleanup(uint execid)
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				IRenderEngine2 se = sp.ExecReport;
				if (se != null)
				{
					// If subreport started, but hasn't finished, it's possible that there was never a 'Finish' call on it.
					// Force this here.
					if (sp.Started && sp.Finished == false)
						se.SE_Cleanup(execid);
				}
			}
		}

		/// <summary>
		/// Measures every subreport for the current slice and resizes the section to fit, without
		/// drawing anything. For each proxy, top to bottom, it binds parameters once and starts or
		/// continues the engine in Buffer mode. It then records the piece height for
		/// args.m_execID2, applies the CanGrow and CanShrink limits, and moves later controls
		/// through SubReportProcessCanGrow. The section height is adjusted at the end.
		/// </summary>
		internal void SR_QueryLayout(SectionReport externalReport, LayoutEngine2.SubReportQueryArgs args)
		{
			RectangleF sri2 = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
			float sri2_b = 0.0f;
			bool grow = false;
			_subReportReadyExecuted = true;
			// With no subreports, the split fields keep their previous values.
			if (m_subReports.Count == 0)
			{
				return;
			}

			bool haveDelta = false;
			float maxDelta = 0.0f;
			m_subReportSplitPos = -1;
			m_subReportSplitTopOfReport = true;
			SubReportProxy sp_prev = null;
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				if (i != 0)
				{
					sp_prev = m_subReports[i - 1];
					if (sp_prev != null && sp_prev.Control != null)
					{
						sri2 = sp_prev.Control.GetBounds();
					}
				}
				IRenderEngine2 se = sp.ExecReport;
				if (se == null)
				{
					// Subreport may not be assigned.
					sp.Finished = true;
					continue;
				}
				se.SE_SetExecID(args.m_execID, args.m_execID2);
				RectangleF sri = sp.Control.GetBounds();
				if (sp.BindingComplete == false) // Finagle the parameters once through per instance
				{
					sp.BindingComplete = true;
					// Each subreport parameter whose key names a field of the external report
					// receives that field's current value as a string, or an empty string when the
					// value is null. Parameters without a matching field keep their values.
					var pc = se.SE_GetParams() as ParameterCollection;
					if (pc?.Count > 0)
					{
						GrapeCity.ActiveReports.Data.FieldCollection fc = externalReport.m_dataLayer.GetFields(null, null);
						int pccount = pc.Count;
						for (int j = 0; j < pccount; j++)
						{
							Parameter p = pc[j];
							int fieldidx = fc.IndexOf(p.Key);
							if (fieldidx != -1)
							{
								if (fc[fieldidx].Value != null)
								{
									p.Value = fc[fieldidx].Value.ToString();
								}
								else
								{
									p.Value = "";
								}
							}
						}
					}
				}
				// A subreport that starts beyond the target height below the split, or starts
				// below a predecessor still in progress, has to wait: it is marked not ready, and
				// the section records that not every subreport was ready.
				if (sri.Top - args.m_splitPos >= args.m_targetRect.Height
					|| (sp_prev != null && sp_prev.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress
						&& sri.Top > sri2.Bottom))
				{
					GrapeCity.ActiveReports.Layout.ExecStatus ss = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
					se.RenderPage(args.m_page, 0, 0, 0, 0, GrapeCity.ActiveReports.Layout.ExecMode.MarkNotReady, ref ss);
					_subReportReadyExecuted = false;
					continue;
				}
				// set m_splitpos even if not started
				if (sp.Control.Visible && sri.Top >= m_subReportSplitPos &&
					sp.Started)
				{
					m_subReportSplitPos = sri.Top;
					m_subReportSplitTopOfReport = true;
				}
				float new_height = 0;
				bool skipHeightLimits = false;
				if (!sp.Started)
				{
					sp.Started = true;
					sp.Finished = false;
					sp.SetPieceQLLength(args.m_execID2, 0);

					SubReport sr_sri = sp.Control;
					sp.CanGrow = sr_sri.CanGrow;
					sp.CanShrink = sr_sri.CanShrink;

					// Page headers and footers never let a subreport change size.
					if (m_type == GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader
						|| m_type == GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
					{
						sp.CanGrow = false;
						sp.CanShrink = false;
					}

					// An invisible subreport finishes immediately. If it can shrink, it falls
					// through with zero height, so the resize step shrinks the control to zero.
					if (sp.Control.Visible == false)
					{
						sp.Finished = true;

						// If they can shrink, and aren't visible, go on with the size adjustments.
						if (!sp.CanShrink)
							continue;
						skipHeightLimits = true;
					}
					else
					{
						sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Init;
						sp.ExecPos = 0;
						RectangleF controlRect = args.m_targetRect;
						controlRect.X += sri.Left;
						controlRect.Width = sri.Width;
						GrapeCity.ActiveReports.Layout.ExecMode m = GrapeCity.ActiveReports.Layout.ExecMode.Startup | GrapeCity.ActiveReports.Layout.ExecMode.Buffer;
						if (m_type == GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
						{
							m |= GrapeCity.ActiveReports.Layout.ExecMode.ParentDoesntWrap;
						}
						if (args.m_splitPos < sri.Top)
						{
							float delta = sri.Top - args.m_splitPos;
							controlRect.Y += delta;
							controlRect.Height -= delta;
						}
						if (args.m_bParentAtStartOfPage)
						{
							m |= GrapeCity.ActiveReports.Layout.ExecMode.IsStartOfPage;
						}
						string username = null, pwd = null;
						if (sp.Control.Report != null)
						{
							// Credentials are looked up under the subreport's ReportName, or else
							// the parent report's name, or else "Report".
							string datasrc = string.IsNullOrEmpty(sp.Control.ReportName) == false ?
								sp.Control.ReportName : (string.IsNullOrEmpty(_report.Name) ? "Report" : _report.Name);
							externalReport.TryGetCredentials(sp.Control.Report?.DataSource, datasrc, out username, out pwd);
						}

						// A failed initialization finishes the subreport, and a shrinkable one
						// collapses to zero height.
						if (!se.SE_Initialize(externalReport, username, pwd, controlRect.Left, controlRect.Top, controlRect.Right, controlRect.Bottom))
						{
							sp.Finished = true;

							// If they can shrink, and initialize fails, change their height to zero.
							if (!sp.CanShrink)
								continue;
							sri2_b = 0.0f;
							skipHeightLimits = true;
						}
						else
						{
							se.RenderPage(args.m_page, controlRect.Left, controlRect.Top, controlRect.Right, controlRect.Bottom + EPSILON, m, ref sp.Status);
							sp.ExecPos = se.SE_QueryPos();
							if (sp.ExecPos > 0)
							{
								args.m_bParentAtStartOfPage = false;
							}
							// A zero position with an unfinished status means the subreport placed
							// nothing yet. The split moves to its top, and if the subreport is in
							// progress, the rest of the target height is booked for it, growing
							// the control when needed.
							if (sp.ExecPos == 0)
							{
								if (sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Completed
									&& sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.CompletedInBuffer
									&& sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
								{
									if (sri.Top >= m_subReportSplitPos)
									{
										m_subReportSplitPos = sri.Top;
										m_subReportSplitTopOfReport = true;
										maxDelta = sri.Bottom;
									}
									if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress)
									{
										// Example: target rectangle from 0 to 8, split at 1,
										// control top at 3 and nothing rendered yet. The piece
										// skips 3 - 1 = 2 and books 8 - 0 - 2 = 6.
										float skipFirstPiece = 0.0f;
										if (args.m_splitPos < sri.Top && sp.TotalRendered == 0)
										{
											// If it's the first piece of the subreport, allow part of the subreport
											// to be on the first page even if the subreport wasn't visible.
											float delta = sri.Top - args.m_splitPos;
											controlRect.Y += delta;
											controlRect.Height -= delta;
											skipFirstPiece = sri.Top - args.m_splitPos;
										}
										new_height = args.m_targetRect.Bottom - args.m_targetRect.Top - skipFirstPiece;
										sp.SetPieceQLLength(args.m_execID2, new_height);
										sri2_b = sp.TotalRendered + new_height;

										SubReport grownControl = sp.Control;
										RectangleF grownRect = grownControl.GetBounds();
										float growDelta = sri2_b - grownRect.Height;
										if (growDelta > 0)
										{
											SubReportProcessCanGrow(grownControl, growDelta, ref maxDelta);
										}
									}
									// Unless the section is a Detail with KeepTogether, later
									// subreports are not measured in this pass once one is
									// blocked.
									var detail = this as Detail;
									if (detail == null || !detail.KeepTogether)
									{
										break;
									}
								}
								// A cancelled subreport collapses to zero. An in-progress
								// subreport, or one with zero height, skips resizing. Any other
								// status collapses it to zero.
								if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
								{
									sri2_b = 0.0f;
									skipHeightLimits = true;
								}
								else if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress || sri.Height == 0)
								{
									continue;
								}
								else
								{
									sri2_b = 0.0f;
									skipHeightLimits = true;
								}
							}
							else if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
							{
								// If we get an ExecPos and is a cancelled exec, set it to finished.
								sp.Finished = true;
								continue;
							}
							else if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress)
							{
								// Applies the same first-piece offset as above; the piece then
								// fills the rest of the target height.
								float hat = 0.0f;
								if (args.m_splitPos < sri.Top && sp.TotalRendered == 0)
								{
									// If it's the first piece of the subreport, allow part of the subreport
									// to be on the first page even if the subreport wasn't visible.
									float delta = sri.Top - args.m_splitPos;
									controlRect.Y += delta;
									controlRect.Height -= delta;
									hat = sri.Top - args.m_splitPos;
								}
								new_height = args.m_targetRect.Bottom - args.m_targetRect.Top - hat;
								sp.SetPieceQLLength(args.m_execID2, new_height);
								sri2_b = sp.TotalRendered + new_height;
							}
							else
							{
								// A subreport that completed in this call takes exactly its
								// reported position as its height.
								new_height = sp.ExecPos;
								sp.SetPieceQLLength(args.m_execID2, sp.ExecPos);
								sri2_b = sp.ExecPos;
							}
						}
					}
				}
				else
				{
					// Ignore subreports already marked finished or not yet renderable
					if (sp.Finished || sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Init)
					{
						continue;
					}
					// A completed, non-growing subreport lying wholly above the split finishes
					// without further work.
					if (args.m_splitPos > sri.Bottom && sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Completed && !sp.CanGrow)
					{
						sp.Finished = true;
						continue;
					}
					RectangleF controlRect = args.m_targetRect;
					controlRect.X += sri.X;
					float hmm = 0.0f;
					if (args.m_splitPos < sri.Top && sp.TotalRendered == 0)
					{
						// If this subreport doesn't have anything rendered, it should be
						// rendered on the next page with the top cut off so it looks correct
						// on this page.
						float delta = sri.Top - args.m_splitPos;
						controlRect.Y += delta;
						controlRect.Height -= delta;
						hmm = sri.Top - args.m_splitPos;
						args.m_bParentAtStartOfPage = false;
					}
					// RenderPage may overwrite the status, so a CompletedInBuffer state is
					// restored afterwards.
					bool bWasCompletedInBuffer = sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.CompletedInBuffer;
					GrapeCity.ActiveReports.Layout.ExecMode em = GrapeCity.ActiveReports.Layout.ExecMode.Buffer;
					if (m_type == GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
					{
						em |= GrapeCity.ActiveReports.Layout.ExecMode.ParentDoesntWrap;
					}
					if (args.m_bParentAtStartOfPage)
					{
						em |= GrapeCity.ActiveReports.Layout.ExecMode.IsStartOfPage;
					}
					se.RenderPage(args.m_page, controlRect.Left, controlRect.Top, controlRect.Right, controlRect.Bottom, em, ref sp.Status);
					sp.ExecPos = se.SE_QueryPos();
					// if it was buffered before, keep it marked as completed in buffer
					if (bWasCompletedInBuffer)
						sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.CompletedInBuffer;
					// if we're into the data, zero out our parent so we don't force a stop.
					if (sp.ExecPos > 0)
					{
						args.m_bParentAtStartOfPage = false;
					}
					if (sp.ExecPos == 0)
					{
						if (sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Completed
							&& sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.CompletedInBuffer
							&& sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
						{
							// An unfinished subreport that placed nothing stops the measuring
							// loop, and the split is kept at least at the current split position.
							if (m_subReportSplitPos <= args.m_splitPos)
							{
								m_subReportSplitPos = args.m_splitPos;
								m_subReportSplitTopOfReport = true;
							}
							break;
						}
						else if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled)
						{
							sri2_b = 0.0f;
							skipHeightLimits = true;
						}
						else if (!sp.Started || sp.Status != GrapeCity.ActiveReports.Layout.ExecStatus.Completed || sp.TotalRendered != 0)
						{
							// This point is reached only with Completed or CompletedInBuffer
							// status. The proxy is skipped unless its status is Completed and
							// nothing was rendered on earlier pages.
							continue;
						}
					}

					if (!skipHeightLimits)
					{
						if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.InProgress)
						{
							new_height = args.m_targetRect.Bottom - args.m_targetRect.Top - hmm;
						}
						else
						{
							new_height = sp.ExecPos;
						}
						// A first-piece offset larger than the target height would give a negative
						// length, which is clamped to zero here.
						if (new_height < 0)
						{
							new_height = 0;
						}
						sp.SetPieceQLLength(args.m_execID2, new_height);
						// The booked height is everything committed on earlier pages plus all
						// pieces still pending on this one.
						sri2_b = sp.TotalRendered + sp.GetTotalPieceLengthOnPage();
						if (sp.ExecPos > 0)
						{
							args.m_bParentAtStartOfPage = false;
						}
					}
				}
				if (!skipHeightLimits)
				{
					SubReport c = sp.Control;

					float tmp = c.GetOrigHeight();
					// Example: original height 2, measured height 3, CanGrow false. The piece is
					// capped at 2, the engine is shut down and the subreport is treated as
					// completed.
					if (!sp.CanGrow && new_height >= tmp)
					{
						sri2_b = tmp;
						sp.SetPieceQLLength(args.m_execID2, sri2_b);
						sp.ExecReport.SE_Shutdown();
						sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Completed;
					}
					else if (!m_bCanGrow && sri.Top + sp.ExecPos >= m_height)
					{
						// Reached when the section itself cannot grow and the subreport reaches
						// its bottom. The piece is capped at the section height unless the
						// subreport may shrink below its original height; for example, a section
						// height of 3 with a new height of 4 gives 3.
						float assert_val;

						if (sp.CanShrink && new_height < tmp)
						{
							assert_val = new_height;
						}
						else
						{
							assert_val = Math.Min(new_height, m_height);
						}

						sp.SetPieceQLLength(args.m_execID2, assert_val);
						sri2_b = assert_val;
						grow = true;

						sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Completed;
					}
				}

				// The control is resized when it has to shrink or grow, or was capped above. The
				// delta is the booked height minus its current height, and the split moves to the
				// control's new bottom if that is lower.
				if ((sp.CanShrink && sri2_b < sri.Height ||
						(sp.CanGrow && sri2_b > sri.Height)) || grow)
				{
					SubReport oo = sp.Control;
					RectangleF oldRect = oo.GetBounds();

					float delta = sri2_b - oldRect.Height;
					SubReportProcessCanGrow(oo, delta, ref maxDelta);
					haveDelta = true;
					if (sp.Control.Visible)
					{
						float newLocation = sri.Top + sri2_b;
						if (newLocation > m_subReportSplitPos)
						{
							m_subReportSplitPos = newLocation;
							m_subReportSplitTopOfReport = false;
						}
					}
					// A bottom border or shadow adds its Inflate offset, converted by /72, to both
					// the split position and maxDelta.
					if (sp.Control.Border != null)    // add shadow/border offset
					{
						if (sp.Control.Border.BottomStyle != BorderLineStyle.None || sp.Control.Border.Shadow)
						{
							RectangleF rectBorder = sp.Control.Border.Inflate(1, new RectangleF(0, 0, 0, 0));
							float subreportbottom = -(rectBorder.Height + rectBorder.Top) / 72;
							// 1/72 is the offset of border shadow
							if (sp.Control.Border.Shadow)
								subreportbottom += 0.0277777778F; // 2/72

							m_subReportSplitPos += subreportbottom;
							maxDelta += subreportbottom;
						}
					}
				}
				if (sp.Control.Visible)
				{
					RectangleF sr2_rect = sp.Control.GetBounds();
					if (sr2_rect.Bottom > m_subReportSplitPos)
					{
						m_subReportSplitPos = sr2_rect.Bottom;
						m_subReportSplitTopOfReport = false;
					}
				}
				// A non-growing subreport whose position reaches its height is treated as
				// completed.
				if (!sp.CanGrow && sp.ExecPos >= sri.Height)
				{
					sp.Status = GrapeCity.ActiveReports.Layout.ExecStatus.Completed;
				}
			}
			// Control bounds may have moved, so the spans are rebuilt before any further split
			// query.
			PrepareSpanList();

			if (!haveDelta)
				return;

			// Final height: grow to maxDelta only when CanGrow is set; otherwise shrink to it when
			// CanShrink is set; otherwise keep at least m_cachedHeight. Example: height 2,
			// m_cachedHeight 2, maxDelta 1.5, no shrinking allowed: Height stays 2.
			if (maxDelta > m_height)
			{
				if (m_bCanGrow)
				{
					Height = maxDelta;
				}
			}
			else if (m_bCanShrink)
				Height = maxDelta;
			else
			if (maxDelta < m_cachedHeight)
				Height = m_cachedHeight;
			else
				Height = maxDelta;
		}

		/// <summary>
		/// Resizes parentSubReport by delta and pushes down everything below it, returning the new
		/// content bottom in size2, or the current height when there is nothing to do. Controls are
		/// grouped into vertical bands of overlapping controls, and when a band's bottom changes,
		/// every later band shifts by that change. Example: a subreport at [1,2] and a textbox at
		/// [2.5,3] with delta 1. The first band's bottom moves from 2 to 3, the textbox moves to
		/// [3.5,4], and size2 is 4.
		/// </summary>
		private void SubReportProcessCanGrow(SubReport parentSubReport, float delta, ref float size2)
		{
			ARControl control; 
			RectangleF rectControl; 
			float maxBottom = 0.0f;
			System.Drawing.RectangleF rectSubReport;
			int totalcontrolcount = 0, count;
			float retValue = 0.0f;
			size2 = m_height;

			count = EngineControls.Count;
			if (count == 0) return;

			var controlList = new System.Collections.Generic.List<ARControl>(count);
			for (int i = 0; i < count; i++)
			{
				control = EngineControls[i];
				// Invisible controls take part only if they are subreports or enabled page breaks.
				if (!control.Visible && !(control is PageBreak) && !(control is SubReport))
				{
					continue;
				}
				if (control.Visible || control is SubReport || (control is PageBreak && ((PageBreak)control).Enabled))
				{
					controlList.Add(control);
					totalcontrolcount++;
					rectSubReport = control.GetBounds();
					if (rectSubReport.Bottom > retValue) 
					{
						retValue = rectSubReport.Bottom;
					}
				}
			}

			controlList.Sort(ReportLayoutEngine.ControlTopComparer);
			count = totalcontrolcount;

			var indexList = new ArrayList();
			float containerOrigTop = -1;
			float lastOrigBottom = -1;
			int i2;
			for (i2 = 0; i2 < count; i2++)
			{
				control = controlList[i2];
				rectControl = control.GetBounds();
				// An inverted subreport rectangle counts as zero height.
				if (control is SubReport && rectControl.Bottom < rectControl.Top)
				{
					rectControl.Height = 0;
				}
				// A new band starts at a control whose top is at or below the running bottom of
				// the current band, within EPSILON. indexList collects each band's first index and
				// finally the count, so consecutive entries, starting from 0, bound the bands.
				if (containerOrigTop == -1)
				{
					containerOrigTop = rectControl.Top;
					lastOrigBottom = rectControl.Bottom;
				}
				else if (Math.Abs(rectControl.Top - lastOrigBottom) < EPSILON || rectControl.Top > lastOrigBottom)
				{
					indexList.Add(i2);
					containerOrigTop = rectControl.Top;
					lastOrigBottom = rectControl.Bottom;
				}
				else if (rectControl.Bottom > lastOrigBottom)
					lastOrigBottom = rectControl.Bottom;
			}
			indexList.Add(i2);

			if (count == 0)
				return;

			// The scratch arrays grow only when needed and are otherwise reused; the loops below
			// read only the first count entries.
			if (count > m_optSize1)
			{
				m_pSizeArray = new System.Drawing.SizeF[count];
				m_bChangedArray = new bool[count];
				m_pShiftAmount = new float[count];
				m_optSize1 = count;
			}

			bool found_it = false;
			for (i2 = 0; i2 < count; i2++)
			{
				control = controlList[i2];
				m_pShiftAmount[i2] = 0;

				rectControl = control.GetBounds();
				if (control == parentSubReport)
				{
					found_it = true;
					m_bChangedArray[i2] = true;

					m_pSizeArray[i2].Height = (rectControl.Height + delta);
					m_pSizeArray[i2].Width = rectControl.Width;
				}
				else
				{
					m_bChangedArray[i2] = false;
				}
			}
			// If the subreport is not among the collected controls and the section can neither
			// grow nor shrink, size2 stays at the current height.
			if (found_it == false && !m_bCanGrow && !m_bCanShrink)
				return;

			if (found_it == true)
			{
				int iLastIdx = 0, iCurIdx;
				for (i2 = 0; i2 < indexList.Count; i2++)
				{
					iCurIdx = iLastIdx;
					iLastIdx = (int)indexList[i2];

					// For each band, maxBottomExceptChanged is the original lowest bottom.
					// maxBottomOnlyChanged is the lowest bottom using the resized subreport's new
					// height, where a changed control with zero new height is ignored unless it is
					// the target.
					float maxBottomExceptChanged = 0.0f, maxBottomOnlyChanged = 0.0f;
					int j;
					for (j = iCurIdx; j < iLastIdx; j++)
					{
						control = controlList[j];
						rectControl = control.GetBounds();
						if (maxBottomExceptChanged < rectControl.Bottom)
						{
							maxBottomExceptChanged = rectControl.Bottom;
						}
						if (m_bChangedArray[j] == true)
						{
							rectControl.Height = m_pSizeArray[j].Height;
							if (rectControl.Bottom > maxBottomOnlyChanged
								&& (rectControl.Height != 0.0f || (control == parentSubReport)))
							{
								maxBottomOnlyChanged = rectControl.Bottom;
							}
						}
						else
						{
							if (rectControl.Bottom > maxBottomOnlyChanged)
							{
								maxBottomOnlyChanged = rectControl.Bottom;
							}
						}
					}
					// The difference is added to the shift of every control in later bands, so
					// changes in several bands accumulate.
					if (maxBottomExceptChanged != maxBottomOnlyChanged)
					{
						for (j = iLastIdx; j < totalcontrolcount; j++)
						{
							m_pShiftAmount[j] += maxBottomOnlyChanged - maxBottomExceptChanged;
						}
					}
				}
			}

			// Applies the new size and the shifts, then tracks the lowest bottom; lines use
			// GetLineBottom instead of their bounds.
			for (i2 = 0; i2 < totalcontrolcount; i2++)
			{
				control = controlList[i2];

				if (m_bChangedArray[i2] == true)
				{
					RectangleF rect = control.GetBounds();
					control.Size = new System.Drawing.SizeF(control.Size.Width, rect.Height + delta);
				}
				rectControl = control.GetBounds();
				if (m_pShiftAmount[i2] != 0)
				{
					rectControl.Offset(0, m_pShiftAmount[i2]);
					control.SetBounds(rectControl);
				}
				if (control is Line)
				{
					maxBottom = Math.Max(maxBottom, ReportLayoutEngine.GetLineBottom((Line)control));
				}
				else if (rectControl.Bottom > maxBottom)
				{
					maxBottom = rectControl.Bottom;
				}
			}

			size2 = maxBottom;
			// Bottom-anchored lines follow the new bottom, and the break list is recomputed
			// because page breaks may have moved.
			AnchorLines(size2);

			// update the breaklist too!
			PrepareBreakList();
		}

		/// <summary>
		/// Moves the lower endpoint of each bottom-anchored line to bottom. A horizontal line has
		/// both ends placed 0.5 / DpiY above it, about 0.0052 at 96 dpi.
		/// </summary>
		private void AnchorLines(float bottom)
		{

			foreach (var item in EngineControls)
			{
				var line = item as Line;
				if (line == null)
					continue;
				if (!line.AnchorBottom)
					continue;

				var fixedB = bottom;
				var comparedResult = CompareCoordinate(line.Y1, line.Y2);
				if (comparedResult > 0)
				{
					line.Y1 = fixedB;
				}
				else if (comparedResult < 0)
				{
					line.Y2 = fixedB;
				}
				else
				{
					float sumWeight = 0.5f / _report.DeviceInfo.DpiY;
					line.Y1 = (line.Y2 = (fixedB - sumWeight));
				}
			}
		}

		/// <summary>
		/// Returns 0 for values within CoordCompareSensitivity and the normal float ordering
		/// otherwise; for example, 1.0005 and 1.0 compare as equal.
		/// </summary>
		private static int CompareCoordinate(float first, float second)
		{
			if (Math.Abs(first - second) <= CoordCompareSensitivity) return 0;
			return first.CompareTo(second);
		}

		/// <summary>
		/// Anchors bottom-anchored lines to the current Height.
		/// </summary>
		internal void AnchorLines()
		{
			AnchorLines(Height);
		}

		/// <summary>
		/// True while some visible subreport is neither finished, completed nor cancelled.
		/// </summary>
		internal bool SubReportsInProgress()
		{
			for (int i = 0; i < m_subReports.Count; i++)
			{
				SubReportProxy sp = m_subReports[i];
				if (sp.Finished || sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Completed)
				{
					continue;
				}
				if (sp.Status == GrapeCity.ActiveReports.Layout.ExecStatus.Cancelled ||
						sp.Control.Visible == false)
				{
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Managed handlers run before the script method named after the section, formed as the
		/// section Name followed by "_BeforePrint".
		/// </summary>
		internal void FireBeforePrint(SectionReport parent)
		{
			if (_beforePrintHandler != null)
				_beforePrintHandler(this, EventArgs.Empty);
			if (parent.m_scriptEngine != null)
			{
				parent.m_scriptEngine.ExecuteMethod(string.Format("{0}_BeforePrint", Name));
			}
		}

		internal void FireAfterPrint(SectionReport parent)
		{
			if (_afterPrintHandler != null)
				_afterPrintHandler(this, EventArgs.Empty);
			if (parent.m_scriptEngine != null)
			{
				parent.m_scriptEngine.ExecuteMethod(string.Format("{0}_AfterPrint", Name));
			}
		}

		/// <summary>
		/// Records a value only during the first emptying pass, so later passes do not queue
		/// further values.
		/// </summary>
		private void PreserveValue<TP>(TP value)
		{
			if (_isEmptyForTheFirstTime)
			{
				_controlsValues.Enqueue(value);
			}
		}

		private TR RetrieveValue<TR>()
		{
			return (TR)_controlsValues.Dequeue();
		}

		/// <summary>
		/// Puts back the values saved by FillControlsWithEmptyData. Controls are walked in the same
		/// order and with the same type tests as when saving, and Barcode and CheckBox each dequeue
		/// two values in the order they were enqueued. A mismatch in that order would cast a value
		/// to the wrong type. The walk stops as soon as the queue is empty.
		/// </summary>
		internal void RestoreDataAfterRepeatDetails()
		{
			_isEmptyForTheFirstTime = true;
			foreach (ARControl control in Controls)
			{
				if (_controlsValues.Count == 0) return;

				if (control is TextBox)
					((TextBox)control).Text = RetrieveValue<string>();
				else if (control is Label)
					((Label)control).Text = RetrieveValue<string>();
				else if (control is RichTextBox)
					((RichTextBox)control).Text = RetrieveValue<string>();
				else if (control is Barcode)
				{
					((Barcode)control).Text = RetrieveValue<string>();
					((Barcode)control).SupplementText = RetrieveValue<string>();
				}
				else if (control is CheckBox)
				{
					var checkbox = ((CheckBox)control);
					checkbox.Checked = RetrieveValue<bool>();
					checkbox.Text = RetrieveValue<string>();
				}
				else if (control is Picture)
					((Picture)control).Image = RetrieveValue<GrapeCity.ActiveReports.Document.Drawing.Image>();
			}
		}

		/// <summary>
		/// Clears displayed text, check state and images, queuing the originals through
		/// PreserveValue. The type tests and the value order here must stay in step with
		/// RestoreDataAfterRepeatDetails.
		/// </summary>
		private void FillControlsWithEmptyData()
		{
			foreach (ARControl control in Controls)
			{
				if (control is TextBox)
				{
					var textbox = (TextBox)control;
					PreserveValue(textbox.Text);
					textbox.Text = "";
				}
				else if (control is Label)
				{
					var label = (Label)control;
					PreserveValue(label.Text);
					label.Text = "";
				}
				else if (control is RichTextBox)
				{
					var richtextbox = (RichTextBox)control;
					PreserveValue(richtextbox.Text);
					richtextbox.Text = "";
				}
				else if (control is Barcode)
				{
					var barcode = (Barcode)control;
					PreserveValue(barcode.Text);
					PreserveValue(barcode.SupplementText);
					barcode.Text = "";
					barcode.SupplementText = "";
				}
				else if (control is CheckBox)
				{
					var checkbox = (CheckBox)control;
					PreserveValue(checkbox.Checked);
					PreserveValue(checkbox.Text);
					checkbox.Checked = false;
					checkbox.Text = "";
				}
				else if (control is Picture)
				{
					var picture = (Picture)control;
					PreserveValue(picture.Image);
					picture.Image = null;
				}
			}
			_isEmptyForTheFirstTime = false;
		}

		/// <summary>
		/// The order matters. The location is published first so handlers can read it, and control
		/// scripts fill bound values before the Format event and the Format script see them.
		/// Repeated sections are blanked after the scripts, and subreports restart last, after any
		/// changes the Format handlers made. Group footers and repeating group headers skip control
		/// scripts.
		/// </summary>
		internal void FireFormat(SectionReport parent, System.Drawing.PointF sectionPosition)
		{
			CurrentLocation = sectionPosition;
			SR_EnsureExecEnvironmentSave();
			bool isGroupHeaderRepeating =
				(this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader && this.m_bIsRepeating);
			if (this.Type != GrapeCity.ActiveReports.Document.Section.SectionType.GroupFooter && !isGroupHeaderRepeating)
			{
				RunControlScripts(parent);
			}

			if (IsRepeated)
			{
				// control's values are not needed anymore for repeated sections
				FillControlsWithEmptyData();
			}

			RaiseFormat();
			parent.m_scriptEngine?.ExecuteMethod(string.Format("{0}_Format", Name));

			RestartSubReports(parent);
		}

		/// <summary>
		/// Adds an anchor element for page or column links at the beginning of a section.
		/// </summary>
		/// <param name="text">The bookmark text to be added on to anchor element.</param>
		[LocalizedDescription("Desc_Section_AddBookmark")]
		public void AddBookmark(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				AddBookmark(text, 0.0f);
			}
		}

		/// <summary>
		/// Creates the list on first use, so the count is 0 when no bookmarks exist.
		/// </summary>
		internal void GetBookmarkCount(out int bookmarkCount)
		{
			if (m_pendingBookmarks == null)
				m_pendingBookmarks = new System.Collections.ArrayList();

			bookmarkCount = m_pendingBookmarks.Count;
		}

		/// <summary>
		/// Offsets are relative to the section top; ProcessPendingBookmarks adds the page position.
		/// </summary>
		internal void AddBookmark(string text, float relativeOffset)
		{
			PendingBookmark pb = new PendingBookmark();

			if (m_pendingBookmarks == null)
				m_pendingBookmarks = new System.Collections.ArrayList();

			pb.Text = text;
			pb.RelativeOffset = relativeOffset;
			m_pendingBookmarks.Add(pb);
		}

		private class PendingBookmark
		{
			public string Text = "";
			public float RelativeOffset;
		}

		private void SavePendingBookmarks(System.IO.BinaryWriter bw)
		{
			int i, Count = 0;

			if (m_pendingBookmarks != null)
				Count = m_pendingBookmarks.Count;

			bw.Write(Count);
			for (i = 0; i < Count; i++)
			{
				PendingBookmark pb = (PendingBookmark)m_pendingBookmarks[i];
				bw.Write(pb.Text);
				bw.Write(pb.RelativeOffset);
			}
		}

		/// <summary>
		/// A zero count sets the list to null, which is the same state CleanupPendingBookmarks
		/// leaves.
		/// </summary>
		private void LoadPendingBookmarks(System.IO.BinaryReader br)
		{
			int i, Count = br.ReadInt32();
			if (Count == 0)
			{
				m_pendingBookmarks = null;
				return;
			}

			if (m_pendingBookmarks != null)
				m_pendingBookmarks.Clear();
			else
			{
				if (Count != 0)
					m_pendingBookmarks = new System.Collections.ArrayList();
			}

			for (i = 0; i < Count; i++)
			{
				PendingBookmark pb = new PendingBookmark();
				pb.Text = br.ReadString();
				pb.RelativeOffset = br.ReadSingle();
				m_pendingBookmarks.Add(pb);
			}
		}

		/// <summary>
		/// Each bookmark is added at y plus its offset on pg. The list is then discarded, so each
		/// bookmark is added only once.
		/// </summary>
		internal void ProcessPendingBookmarks(GrapeCity.ActiveReports.Document.Section.Page pg, float y)
		{
			int i, Count = (m_pendingBookmarks == null ? 0 : m_pendingBookmarks.Count);
			for (i = 0; i < Count; i++)
			{
				PendingBookmark pb = (PendingBookmark)m_pendingBookmarks[i];
				pg.AddBookmark(pb.Text, y + pb.RelativeOffset);
			}

			CleanupPendingBookmarks();
		}

		internal void CleanupPendingBookmarks()
		{
			m_pendingBookmarks = null;
		}

		/// <summary>
		/// Flags controls whose top lies strictly below the section height; a control starting
		/// exactly at Height is not flagged. Every control's flag is reassigned, so no earlier
		/// value survives.
		/// </summary>
		internal void MarkControlsForBelowSectionHeight()
		{
			float cutpoint = Height;

			int controlcount = EngineControls.Count;
			for (int i = 0; i < controlcount; i++)
			{
				ARControl c = EngineControls[i];

				RectangleF rf = c.GetBounds();

				// We set this in both directions in case we've gone from visible to invisible,
				// or vice versa.
				c.m_bBelowSectionHeight = (rf.Top > cutpoint);
			}
		}

		internal bool IsVisible()
		{
			return m_bVisible;
		}

		internal int Identity { get => _identity; }

		internal void Render(LayoutEngine2.RenderArgs args, DrawContextRegistry ds)
		{
			this.Render(args.m_page, ds, args.outRect.Location, args.outRect.Width, args.drawStartPos, args.drawEndPos);
		}

		/// <summary>
		/// Records where the section is drawn on the page and where each ControlIdentityLine sits,
		/// for registration in the DrawContextRegistry.
		/// </summary>
		private SectionDrawContext GetDrawContext(GrapeCity.ActiveReports.Document.Section.Page page,
			PointF startPositionAbsolute, float sectionWidth, float currActualStartPosY, float currActualFinishPosY)
		{
			var renderPosition = new SectionDrawParameters(startPositionAbsolute, sectionWidth, currActualStartPosY,
				currActualFinishPosY, Height, m_bIsRepeating);
			var sectionPageContext = new SectionDrawContext(page.Identifier, Type, Identity, renderPosition);
			var controls = EngineControls.OfType<ControlIdentityLine>();

			foreach (var control in controls)
			{
				var position = new System.Drawing.PointF(control.Location.X, control.Location.Y);
				var controlPageContext = new ControlPosition(control.ControlIdentity, position);
				sectionPageContext.ControlPositions.Add(controlPageContext);
			}

			return sectionPageContext;
		}

		/// <summary>
		/// Clamps each field at zero: (-0.1, 2, 5, -1) becomes (0, 2, 5, 0).
		/// </summary>
		private static RectangleF CreateNonNegativeRectangleF(RectangleF rect)
		{
			return new RectangleF(
				rect.X < 0 ? 0 : rect.X,
				rect.Y < 0 ? 0 : rect.Y,
				rect.Width < 0 ? 0 : rect.Width,
				rect.Height < 0 ? 0 : rect.Height
			);
		}

		
		/// <summary>
		/// Draws the slice of the section between currActualStartPosY and currActualFinishPosY at
		/// absolutePosition; a finish of -1 means up to the end of the section. Controls outside
		/// the slice are skipped, and partly visible ones get an offset and a cut height. The clip
		/// is changed only when needed and is restored at the end.
		/// </summary>
		internal void Render(GrapeCity.ActiveReports.Document.Section.Page pg, DrawContextRegistry ds, System.Drawing.PointF absolutePosition,
			float sectionWidth, float currActualStartPosY, float currActualFinishPosY)
		{
			var sectionDrawContext = this.GetDrawContext(pg, absolutePosition, sectionWidth, currActualStartPosY, currActualFinishPosY);
			ds.AddSectionDrawContext(sectionDrawContext);

			// Notify the page about the beginning of this section.
			pg.SectionInfoBegin(this.Type, this.Name);

			float desiredHeight = currActualFinishPosY - currActualStartPosY;
			var renderToTheEndOfSection = (currActualFinishPosY == -1f);
			var renderWithoutHotRegions = !renderToTheEndOfSection;
			if (renderToTheEndOfSection)
				desiredHeight = this.Height - currActualStartPosY;
			var pagedev = new GrapeCity.ActiveReports.Document.Section.DrawCanvas(_report.DeviceInfo, _report.TextLayout, _report.ImageConverterService, pg);

			// change clip if we're staying on the same "page"
			bool bChanged = false;
			// The clip changes when the slice starts inside the section or, for a bounded slice,
			// ends before the section bottom. Example: start 0 and finish 2 gives a clip from Y -
			// 0.1 to Y + 2. Start 1 and finish equal to a Height of 3 gives a clip from Y to Y +
			// 2.1.
			if (currActualStartPosY != 0 || (renderWithoutHotRegions && currActualFinishPosY != this.Height))
			{
				pagedev.SaveClip();
				bool renderIntoPrecedingHotRegion = false, renderIntoSubsequentHotRegion = false;
				if (currActualStartPosY <= float.Epsilon)
				{
					renderIntoPrecedingHotRegion = renderIntoSubsequentHotRegion = true;
				}
				if (currActualFinishPosY == this.Height)
				{
					renderIntoSubsequentHotRegion = true;
				}
				var haz = new RectangleF(0,
					absolutePosition.Y - (renderIntoPrecedingHotRegion ? 0.1f : 0.0f),
					pg.Width,
					desiredHeight + (renderIntoSubsequentHotRegion ? 0.1f : 0.0f)
				);
				pagedev.IntersectClip(CreateNonNegativeRectangleF(haz));
				bChanged = true;
			}

			RenderBackground(absolutePosition, sectionWidth, pagedev, desiredHeight);

			foreach (ARControl control in EngineControls)
			{
				// Skips controls that end above the slice, start to the right of the section
				// width, start below a bounded slice, or start below the section. A non-line
				// control starting exactly at the section bottom is also skipped.
				if (control.GetBounds().Bottom < currActualStartPosY)
					continue;

				if (control.GetBounds().Left > sectionWidth)
					continue;

				if (control.GetBounds().Top > currActualFinishPosY && renderWithoutHotRegions)
					continue;

				if (control.GetBounds().Top > m_height)
					continue;

				if (control.GetBounds().Top == m_height && !(control is Line))
					continue;

				var extendsBeyondSection = control.GetBounds().Right > sectionWidth; // might have something to the right of the section

				// If no clip is set yet, a clip matching the section rectangle is added the first
				// time a control crosses the right edge or the bottom, with a 1e-05 tolerance.
				if (!bChanged &&
				   (extendsBeyondSection || (control.GetBounds().Bottom - 1e-05f) > m_height))
				{
					pagedev.SaveClip();
					// Set clipping rectangle to the section rectangle
					pagedev.IntersectClip(absolutePosition.X, absolutePosition.Y,
									   sectionWidth, desiredHeight);
					bChanged = true;
				}
				float rectVerticalOffset = 0;
				float rectHeight = control.GetBounds().Height;
				// Example: a slice from 1 to 2.5 and a control from 0.5 to 3 give an offset of 0.5
				// and a height of 2.5 - 0.5 = 2.0, drawn with the origin moved up by 1.
				if (currActualStartPosY > control.GetBounds().Top)
				{
					rectVerticalOffset = currActualStartPosY - control.GetBounds().Top;
				}
				if (renderWithoutHotRegions && control.GetBounds().Bottom > currActualFinishPosY)
				{
					// control starts before cutoff point for this iteration, extends to or past cutoff
					// point.  Fix up so it gets cut.
					rectHeight = currActualFinishPosY - control.GetBounds().Top;
				}
				var p1 = absolutePosition;
				if (currActualStartPosY > 0)
				{
					p1.Y -= currActualStartPosY;
				}
				// Pictures cut down to nothing, or with zero width, are not drawn.
				if (control is Picture && (rectVerticalOffset == rectHeight || control.GetBounds().Width == 0))
				{
					continue;
				}
				control.Render(pg, p1, rectVerticalOffset, rectHeight, _report.DeviceInfo, _report.TextLayout, _report.ImageConverterService);
			}

			if (bChanged)
				pagedev.RestoreClip();

			// Notify the page about the end of this section.
			pg.SectionInfoEnd();
		}

		private void RenderBackground(System.Drawing.PointF loc, float w, GrapeCity.ActiveReports.Document.Section.DrawCanvas pagedev, float h)
		{
			// Empty, transparent or zero-height backgrounds draw nothing.
			if (!this.BackColor.IsEmpty && this.BackColor != Color.Transparent && h != 0.0)
			{
				pagedev.BackColor = this.BackColor;
				pagedev.FillRect(loc.X, loc.Y, w, h);
			}
		}

		// Reset and Prepare the Script Environment for use
		// In the case of a Section this means Building the ValueStacks for each Control
		// and ValueName within that Control.
		internal void InitializeScriptEngine(SectionReport parent)
		{
			// Rebuilds the control expression lists from scratch. They stay null when no control
			// needs scripting, and RunControlScripts then does nothing.
			m_controlScriptExpression = null;
			int num = m_controls.Count;

			for (int i = 0; i < num; i++)
			{
				ARControl control = this.Controls[i];
				if (control == null)
					continue;
				foreach (var expr in GetExpressions(control))
				{
					string myexpr = expr;
					if (myexpr == null)
						continue;
					// Plain names are scripted only when they name a calculated field.
					if (!myexpr.StartsWith("=") && parent.CalculatedFields[myexpr] == null)
					{
						continue;
					}

					if (myexpr.StartsWith("="))
						myexpr = myexpr.Substring(1).Trim();

					bool bFoundItInFields;
					// Calculated fields are expanded to their formulas; a name that resolves to an
					// ordinary data field needs no script.
					myexpr = GetDataFieldExpressionString(parent, myexpr, out bFoundItInFields);
					if (bFoundItInFields)
						continue;

					// Every occurrence of the "param:" prefix is removed from the expression
					// before parsing.
					if (myexpr != null)
						myexpr = myexpr.Replace("param:", string.Empty);

					if (myexpr == null)
						continue;

					if (m_controlScriptExpression == null)
					{
						m_controlScriptExpression = new ArrayList();
						m_controlScriptTarget = new ArrayList();
					}

					ExpressionParser msExprEval = new ExpressionParser(myexpr);
					msExprEval.SetThisObject(parent);
					msExprEval.AddNamedItem("rpt", parent);
					msExprEval.CheckNamedItem += parent.OnCheckNamedItem;
					msExprEval.GetNamedValue += parent.OnGetNamedValue;
					// Parse errors are ignored here and the expression is still stored. If
					// executing it fails later, RunControlScripts writes an error text into the
					// control.
					try
					{
						msExprEval.Parse();
					}
					catch (Exception)
					{
					}
					m_controlScriptExpression.Add(msExprEval);
					m_controlScriptTarget.Add(control);
				}
			}

			if (m_dataField != null)
			{
				string dataField = m_dataField;

				// exit early if it is not an expression "=..."
				// or direct match towards one of pre-defined calculated fields, parameters or fields
				if (!dataField.StartsWith("=")
					&& parent.CalculatedFields[dataField] == null
					&& parent.Parameters[dataField] == null
					&& parent.DataLayer().Fields[dataField] == null)
				{
					m_groupValueScriptExpression = null;
					return;
				}

				if (dataField.StartsWith("="))
					dataField = dataField.Substring(1).Trim();

				bool bFoundItInFields;
				dataField = GetDataFieldExpressionString(parent, dataField, out bFoundItInFields);
				if (dataField != null)
					dataField = dataField.Replace("param:", string.Empty);
				if (dataField == null)
				{
					m_groupValueScriptExpression = null;
					return;
				}
				if (bFoundItInFields) return;

				ExpressionParser msExprEval = new ExpressionParser(dataField);
				msExprEval.SetThisObject(parent);
				msExprEval.AddNamedItem("rpt", parent);
				msExprEval.CheckNamedItem += parent.OnCheckNamedItem;
				msExprEval.GetNamedValue += parent.OnGetNamedValue;

				try
				{
					// A parse failure becomes a ReportScriptException unless the parent has an
					// ExpressionErrorMessage, in which case the parser is kept as it is.
					if (!msExprEval.Parse())
					{
						if (string.IsNullOrEmpty(parent.ExpressionErrorMessage))
						{
							throw new ReportScriptException(string.Format(
									Resources.SectionException3, _name, m_dataField))
							{
								ErrorCode = ReportProcessingError.ScriptError
							};
						}
					}
				}
				catch (Exception e)
				{
					if (string.IsNullOrEmpty(parent.ExpressionErrorMessage))
					{
						throw new ReportScriptException(string.Format(
								Resources.SectionException3, _name, m_dataField), e)
						{
							ErrorCode = ReportProcessingError.ScriptError,
						};
					}
				}

				m_groupValueScriptExpression = msExprEval;
			}
			else
			{
				m_groupValueScriptExpression = null; // necessary when loading back in edit mode
			}
		}

		/// <summary>
		/// Yields DataField always, plus SupplementDataField for barcodes; either value may be
		/// null.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<string> GetExpressions(ARControl control)
		{
			yield return control.DataField;
			if (control is Barcode barcode)
			{
				yield return barcode.SupplementDataField;
			}
		}

		/// <summary>
		/// Turns a field name or an expression into script text with calculated (Unbound) fields
		/// inlined. A name that is, or resolves to, a Default field sets bFoundItInFields and is
		/// returned as a name. List fields are returned unchanged, and an Unbound field reuses its
		/// cached expressionString. Returns null when parsing fails.
		/// </summary>
		internal static string GetDataFieldExpressionString(SectionReport parent, string s, out bool bFoundItInFields)
		{
			bFoundItInFields = false;
			string retVal = null;
			GrapeCity.ActiveReports.Data.FieldCollection fc = parent.AllFieldsInternal();
			System.Collections.Specialized.StringCollection already_done = new System.Collections.Specialized.StringCollection();
			GrapeCity.ActiveReports.Data.Field f = fc[s];
			if (f != null)
			{
				if (f.type == GrapeCity.ActiveReports.Data.Field.Type.Default)
				{
					bFoundItInFields = true;
					return s;
				}
				else if (f.type == GrapeCity.ActiveReports.Data.Field.Type.List)
				{
					return s;
				}
				else if (f.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
				{
					// If the formula is itself the name of a field, a Default field is returned by
					// name; for any other field type, the formula text is parsed as it is.
					if (f.expressionString != null) return f.expressionString;
					GrapeCity.ActiveReports.Data.Field dbField = fc[f.Formula];
					if (dbField != null)
					{
						if (dbField.type == GrapeCity.ActiveReports.Data.Field.Type.Default)
						{
							bFoundItInFields = true;
							return dbField.Name;
						}
						else
						{
							retVal = f.Formula;
							if (retVal == null) return s;
						}
					}
					else
					{
						retVal = f.Formula;
						if (retVal == null) return s;
					}
				}
			}
			else
			{
				retVal = s;
			}
			retVal = retVal.Trim();
			if (retVal.StartsWith("=")) retVal = retVal.Substring(1).Trim();

			ExpressionParser msExprEval;
			bool redo;
			// Each pass parses retVal, replaces the first Unbound field reference not yet inlined
			// with its formula (leading '=' dropped) and parses again. Example: Net =
			// "Total-Discount" with Total = "=Price*Qty" becomes "Price*Qty-Discount". An Unbound
			// field with a formula that is met again after being inlined throws: A = "B+1" and B =
			// "A+1" expand to "A+1+1", then to "B+1+1+1", and B repeats.
			do
			{
				redo = false;
				msExprEval = new ExpressionParser(retVal);
				msExprEval.DontThrowExceptionInResolveIDStack = true;
				msExprEval.SetThisObject(parent);
				msExprEval.AddNamedItem("rpt", parent);
				msExprEval.CheckNamedItem += parent.OnCheckNamedItem;
				msExprEval.GetNamedValue += parent.OnGetNamedValue;
				try
				{
					msExprEval.Parse();
				}
				catch (Exception)
				{
					// On a parse error, an Unbound field's value falls back to its default.
					if (f?.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
						f.Value = f.DefaultValue;
					return null;
				}
				int paramct = msExprEval.Params.Count;
				// Collects the distinct string parameter names, in the order first seen.
				ArrayList already_done2 = new ArrayList();
				for (int i = 0; i < paramct; i++)
				{
					String str = (msExprEval.Params[i] as String);
					if (str == null || already_done2.Contains(str))
						continue;
					already_done2.Add(str);
				}
				paramct = already_done2.Count;
				for (int i = 0; i < paramct; i++)
				{
					String str = (already_done2[i] as String);
					if (str == null)
						continue;
					GrapeCity.ActiveReports.Data.Field q = fc[str];
					if (q != null)
					{
						if (q.type != GrapeCity.ActiveReports.Data.Field.Type.Default && q.type != GrapeCity.ActiveReports.Data.Field.Type.List)
						{
							if (q.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
							{
								if (!already_done.Contains(str))
								{
									already_done.Add(str);
									string old_retVal = retVal;
									if (q.Formula != null)
									{
										string frml = q.Formula.TrimStart(Array.Empty<char>());
										if (frml.StartsWith("="))
											frml = frml.Substring(1);
										retVal = retVal.Replace(str, frml);
									}
									if (old_retVal != retVal)
									{
										msExprEval.CheckNamedItem -= parent.OnCheckNamedItem;
										msExprEval.GetNamedValue -= parent.OnGetNamedValue;
										msExprEval = null;
										redo = true;
										break;
									}
								}
								else
								{
									if (q.Formula != null)
									{
										throw new Exception("Evaluation of field " + s + " led to circular field Reference");
									}
								}
							}
						}
					}
				}
			} while (redo);
			// Caches the expanded text on the Unbound field, so later calls return it directly.
			if (f?.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
			{
				f.expressionString = retVal;
			}
			already_done.Clear();
			already_done = null;
			msExprEval.CheckNamedItem -= parent.OnCheckNamedItem;
			msExprEval.GetNamedValue -= parent.OnGetNamedValue;
			return retVal;
		}

		internal bool HasControlScripts()
		{
			// for each control, look to see if DataField startswith "="
			for (int i = 0; i < this.Controls.Count; i++)
			{
				bool found = GetExpressions(this.Controls[i])
					.Where(expr => expr != null)
					.Any(expr => expr.StartsWith("="));

				if (found) return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when there is no group expression. A NullReferenceException during
		/// execution is rewrapped as a ReportScriptException naming the expression; other
		/// exceptions pass through.
		/// </summary>
		internal object RunGroupValueScript()
		{
			if (m_groupValueScriptExpression == null) return null;
			try
			{
				return m_groupValueScriptExpression.Execute();
			}
			catch (NullReferenceException e)
			{
				throw new ReportScriptException(string.Format(Resources.DataFieldExecutionError, m_groupValueScriptExpression.Expr), e)
				{
					ErrorCode = ReportProcessingError.ScriptError
				};
			}
		}

		/// <summary>
		/// Executes each stored expression and writes the result into its control. An expression
		/// belongs to a barcode's supplement when its text equals SupplementDataField, or that
		/// field with its first character removed and trimmed; its result then goes through
		/// SetSecondaryBoundValue. Any exception writes an error text into the control instead.
		/// Always returns true.
		/// </summary>
		internal bool RunControlScripts(SectionReport parent)
		{
			if (m_controlScriptExpression == null) return true;

			int num = m_controlScriptExpression.Count;
			for (int i = 0; i < num; i++)
			{
				var control = m_controlScriptTarget[i] as IRenderableItem;
				if (control == null)
					continue;
				ExpressionParser eval = (ExpressionParser)m_controlScriptExpression[i];

				string eval_expr = string.Empty;
				try
				{
					bool isSecondaryDataField = false;
					var barcode = control as Barcode;
					if (barcode != null)
					{
						string dataField = barcode.SupplementDataField;
						string testExpression = eval.Expr;
						isSecondaryDataField = !string.IsNullOrEmpty(dataField) && (
							testExpression.Equals(dataField) ||
							testExpression.Equals(dataField.Substring(1).Trim()));
					}
					object value = eval.Execute();
					var fields = parent.AllFieldsInternal();
					eval_expr = isSecondaryDataField ? barcode.SupplementDataField : ((ARControl)control).DataField;
					GrapeCity.ActiveReports.Data.Field dataField2 = fields[eval_expr];
					// Page-total text boxes in a page footer, and grand-total or page-total text
					// boxes in a report footer, do not receive the script value here; the flag
					// blocks the setter for them.
					bool bRetardedSetFlag = !(this is PageFooter && control is TextBox && ((TextBox)control).SummaryType == SummaryType.PageTotal);
					if (this is ReportFooter && control is TextBox)
					{
						var summaryType = ((TextBox)control).SummaryType;
						if (summaryType == SummaryType.GrandTotal || summaryType == SummaryType.PageTotal)
						{
							bRetardedSetFlag = false;
						}
					}
					Action<object> setter = isSecondaryDataField ?
						control.SetSecondaryBoundValue :
						(Action<object>)control.SetDefaultBoundValue;

					// For an Unbound field, the result, or the field's DefaultValue when the
					// result is null, is stored on the field, and that stored value is what the
					// control receives.
					if (dataField2 != null && dataField2.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
					{
						dataField2.Value = value ?? dataField2.DefaultValue;
						if (bRetardedSetFlag)
							setter(dataField2.Value);
					}
					else
					{
						if (bRetardedSetFlag)
							setter(value);
					}
				}
				catch (Exception)
				{
					if (string.IsNullOrEmpty(parent.ExpressionErrorMessage))
					{
						control.SetDefaultBoundValue(string.Format(Resources.SectionException2,
							((ARControl)control).Name, eval_expr));
					}
					else
					{
						control.SetDefaultBoundValue(parent.ExpressionErrorMessage);
					}
				}
			}

			return true;
		}

		/// <summary>
		///  User-defined object associated with the section.
		/// </summary>
		[LocalizedDescription("Desc_ARControl_Tag"), ComponentModel.Category("Data")]
		[ComponentModel.DefaultValue(null), ComponentModel.TypeConverter(typeof(ComponentModel.StringConverter))]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}		

		/// <summary>
		/// Applies persisted attributes. Each property is first reset to its default and then set
		/// through its property descriptor when the attribute exists, so an absent attribute means
		/// the default. Descriptors come from the runtime type, so properties such as ColumnCount
		/// or DataField are set only when that type exposes them.
		/// </summary>
		internal void XMLReadAttributes(XmlNode xn)
		{
			ComponentModel.PropertyDescriptorCollection propglobal = ComponentModel.TypeDescriptor.GetProperties(this);
			ComponentModel.PropertyDescriptor prop;
			XmlNode node;
			bool boolVal = false;


			//name
			node = xn.Attributes.GetNamedItem("Name");
			if (node != null)
			{
				// An unsited section takes the name directly. A sited one renames through the
				// descriptor and then makes sure the site name matches.
				if (_site == null)
					_name = node.Value;
				else
				{
					if (_site.Name.CompareTo(node.Value) != 0)
					{
						prop = propglobal["Name"];
						if (prop != null)
							prop.SetValue(this, node.Value);

						if (_site.Name.CompareTo(node.Value) != 0)
							_site.Name = node.Value;
					}
				}
			}

			//Visible
			Visible = true;
			if (PropertyNames2.ReadBool(xn, "Visible", ref boolVal))
			{
				prop = propglobal["Visible"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}

			//RepeatToFill
			_repeatToFill = false;
			if (PropertyNames2.ReadBool(xn, "RepeatToFill", ref boolVal))
			{
				_repeatToFill = boolVal;
			}

			//PrintAtBottom
			m_bPrintAtBottom = false;
			if (PropertyNames2.ReadBool(xn, "PrintAtBottom", ref boolVal))
			{
				prop = propglobal["PrintAtBottom"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}
			//Height
			m_height = float.Parse(Resources.DefaultSectionHeight, System.Globalization.CultureInfo.InvariantCulture);
			node = xn.Attributes.GetNamedItem("Height");
			if (node != null)
			{
				prop = propglobal["Height"];
				// Heights are stored in twips: 1440 becomes 1.0 inch and 360 becomes 0.25.
				if (prop != null)
					prop.SetValue(this, (float.Parse(node.Value, System.Globalization.CultureInfo.InvariantCulture) / 1440.0f));
			}

			// begin detail-only attributes
			if (this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.Detail)
			{
				//column count
				m_columnCount = DEFAULT_COLUMNCOUNT;
				node = xn.Attributes.GetNamedItem("ColumnCount");
				if (node != null)
				{
					prop = propglobal["ColumnCount"];
					if (prop != null)
						prop.SetValue(this, int.Parse(node.Value));
				}

				//ColumnDirection
				m_colDirection = DEFAULT_COLUMNDIRECTION;
				node = xn.Attributes.GetNamedItem("ColumnDirection");
				if (node != null)
				{
					prop = propglobal["ColumnDirection"];
					if (prop != null)
						prop.SetValue(this, (ColumnDirection)int.Parse(node.Value));
				}

				//COLUMN SPACING
				m_columnSpacing = DEFAULT_COLUMNSPACING;
				node = xn.Attributes.GetNamedItem("ColumnSpacing");
				if (node != null)
				{
					prop = propglobal["ColumnSpacing"];
					if (prop != null)
						prop.SetValue(this, (float.Parse(node.Value, System.Globalization.CultureInfo.InvariantCulture) / 1440.0F));
				}
			}
			// end detail-only attributes

			//UnderlayNext
			m_bUnderlayNext = false;
			if (PropertyNames2.ReadBool(xn, "UnderlayNext", ref boolVal))
			{
				prop = propglobal["UnderlayNext"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}

			// begin GroupHeader-only attributes
			if (this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader)
			{
				//group dataField
				m_dataField = null;
				node = xn.Attributes.GetNamedItem("DataField");
				if (node != null)
				{
					prop = propglobal["DataField"];
					if (prop != null)
						prop.SetValue(this, node.Value);
				}

				//GroupKeepTogether
				m_grpKeepTogether = DEFAULT_GRPKEEPTOGETHER;
				node = xn.Attributes.GetNamedItem("GroupKeepTogether");
				if (node != null)
				{
					prop = propglobal["GroupKeepTogether"];
					if (prop != null)
						prop.SetValue(this, (GroupKeepTogether)int.Parse(node.Value));
				}

				//ColKeepTogether
				m_columnGrpKeepTogether = DEFAULT_COLUMNGRPKEEPTOGETHER;
				node = xn.Attributes.GetNamedItem("ColKeepTogether");
				if (node != null)
				{
					// The presence of ColKeepTogether turns the option on whatever its value;
					// WriteXml writes it only when the option is true.
					prop = propglobal["ColumnGroupKeepTogether"];
					if (prop != null)
						prop.SetValue(this, true);
				}

				//RepeatStyle
				m_repeatStyle = DEFAULT_REPEATSTYLE;
				node = xn.Attributes.GetNamedItem("RepeatStyle");
				if (node != null)
				{
					prop = propglobal["RepeatStyle"];
					if (prop != null)
						prop.SetValue(this, (RepeatStyle)int.Parse(node.Value));
				}
			}
			// end GroupHeader-only attributes

			//ColumnLayout
			m_bColumnLayout = true;
			node = xn.Attributes.GetNamedItem("ColumnLayout");
			if (node != null)
			{
				// The presence of ColumnLayout sets the property to false whatever its value;
				// WriteXml writes it only when the property is false.
				prop = propglobal["ColumnLayout"];
				if (prop != null)
					prop.SetValue(this, false);
			}

			// Back Color
			int backStyle = 0;
			node = xn.Attributes.GetNamedItem("BackStyle");
			if (node != null)
			{
				backStyle = int.Parse(node.Value);
			}
			prop = propglobal["BackColor"];
			// BackStyle 0 or missing means transparent. Otherwise BackColor is read, with a
			// missing value giving white.
			if (backStyle == 0)
			{
				prop.SetValue(this, System.Drawing.Color.Transparent);
			}
			else
			{
				int backColor = ReportUtilities.ColorToRGBInt(System.Drawing.Color.White);
				if (PropertyNames2.ReadInt32(xn, "BackColor", ref backColor))
				{
					prop.SetValue(this, ReportUtilities.RGBIntToColor(backColor));
				}
				else
				{
					prop.SetValue(this, System.Drawing.Color.White);
				}
			}

			// Begin NewPage stuff
			m_newPage = NewPage.None;
			node = xn.Attributes.GetNamedItem("NewPage");
			if (node != null)
			{
				prop = propglobal["NewPage"];
				if (prop != null)
					prop.SetValue(this, (NewPage)int.Parse(node.Value));
			}

			//NewColumn
			m_newColumn = NewColumn.None;
			node = xn.Attributes.GetNamedItem("NewColumn");
			if (node != null)
			{
				prop = propglobal["NewColumn"];
				if (prop != null)
					prop.SetValue(this, (NewColumn)int.Parse(node.Value));
			}
			// End NewPage stuff

			// KeepTogether
			m_bKeepTogether = false;
			if (PropertyNames2.ReadBool(xn, "KeepTogether", ref boolVal))
			{
				prop = propglobal["KeepTogether"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}

			//CanShrink
			CanShrink = false;
			if (PropertyNames2.ReadBool(xn, "CanShrink", ref boolVal))
			{
				prop = propglobal["CanShrink"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}

			//CanGrow
			CanGrow = true;
			if (PropertyNames2.ReadBool(xn, "CanGrow", ref boolVal))
			{
				prop = propglobal["CanGrow"];
				if (prop != null)
					prop.SetValue(this, boolVal);
			}

			// Tag is set through its descriptor when the type exposes one and stored directly
			// otherwise; a missing attribute resets it to null.
			string tagValue = null;
			PropertyNames2.ReadString(xn, "Tag", ref tagValue);
			prop = propglobal["Tag"];
			if (prop == null)
				_tag = tagValue;
			else
				prop.SetValue(this, tagValue);
		}

		/// <summary>
		/// Writes only values that differ from the defaults XMLReadAttributes restores, so a
		/// missing attribute reads back as the same value. Lengths are converted to twips: a height
		/// of 0.25 is written as 360, and column spacing is truncated to an integer.
		/// </summary>
		internal void WriteXml(XmlElement xe)
		{
			// section type
			var sectionTypeXml = xe.OwnerDocument.CreateAttribute("Type");
			switch (this.Type)
			{
				case GrapeCity.ActiveReports.Document.Section.SectionType.Detail:
					sectionTypeXml.Value = "Detail";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.GroupFooter:
					sectionTypeXml.Value = "GroupFooter";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader:
					sectionTypeXml.Value = "GroupHeader";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter:
					sectionTypeXml.Value = "PageFooter";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader:
					sectionTypeXml.Value = "PageHeader";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.ReportFooter:
					sectionTypeXml.Value = "ReportFooter";
					break;
				case GrapeCity.ActiveReports.Document.Section.SectionType.ReportHeader:
					sectionTypeXml.Value = "ReportHeader";
					break;
			}
			xe.Attributes.Append(sectionTypeXml);

			ReportUtilities.WriteStringAttr(xe, "Name", this.Name);

			if (m_bVisible == false)
				ReportUtilities.WriteBoolAttr(xe, "Visible", m_bVisible);

			if (m_bPrintAtBottom)
				ReportUtilities.WriteBoolAttr(xe, "PrintAtBottom", m_bPrintAtBottom);

			ReportUtilities.WriteStringAttr(xe, "Height", (this.Height * 1440.0F).ToString(System.Globalization.CultureInfo.InvariantCulture));

			if (this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.Detail)
			{
				if (m_columnCount != 1)
					ReportUtilities.WriteI4Attr(xe, "ColumnCount", m_columnCount);

				if (m_colDirection != ColumnDirection.DownAcross)
					ReportUtilities.WriteI4Attr(xe, "ColumnDirection", (int)m_colDirection);

				if (m_columnSpacing != 0.0F)
					ReportUtilities.WriteI4Attr(xe, "ColumnSpacing", (int)(m_columnSpacing * 1440.0F));

				if (_repeatToFill)
					ReportUtilities.WriteBoolAttr(xe, "RepeatToFill", _repeatToFill);
			}

			if (m_bUnderlayNext)
				ReportUtilities.WriteBoolAttr(xe, "UnderlayNext", m_bUnderlayNext);

			if (this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader)
			{
				if (m_dataField != null)
					ReportUtilities.WriteStringAttr(xe, "DataField", m_dataField);

				if (m_grpKeepTogether != GroupKeepTogether.None)
					ReportUtilities.WriteI4Attr(xe, "GroupKeepTogether", (int)m_grpKeepTogether);

				if (m_columnGrpKeepTogether == true)
					ReportUtilities.WriteBoolAttr(xe, "ColKeepTogether", true);

				if (m_repeatStyle != RepeatStyle.None)
					ReportUtilities.WriteI4Attr(xe, "RepeatStyle", (int)m_repeatStyle);
			}

			if (this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader ||
				this.Type == GrapeCity.ActiveReports.Document.Section.SectionType.GroupFooter)
			{
				if (m_bColumnLayout == false)
					ReportUtilities.WriteBoolAttr(xe, "ColumnLayout", m_bColumnLayout);
			}

			//BackColor
			if (this.BackColor != Color.Transparent)
				ReportUtilities.WriteI4Attr(xe, "BackStyle", 1);
			// BackColor is written unless it is white, even for a transparent section;
			// XMLReadAttributes ignores it when BackStyle is absent.
			if (this.BackColor != Color.White)
				ReportUtilities.WriteI4Attr(xe, "BackColor", ReportUtilities.ColorToRGBInt(this.BackColor));

			//NewPage
			if (this.m_newPage != NewPage.None)
				ReportUtilities.WriteI4Attr(xe, "NewPage", (int)m_newPage);

			//NewColumn
			if (this.m_newColumn != NewColumn.None)
				ReportUtilities.WriteI4Attr(xe, "NewColumn", (int)m_newColumn);

			//KeepTogether
			if (this.m_bKeepTogether == true)
				ReportUtilities.WriteBoolAttr(xe, "KeepTogether", this.m_bKeepTogether);

			//CanGrow
			if (this.CanGrow == false)
				ReportUtilities.WriteBoolAttr(xe, "CanGrow", this.CanGrow);

			//CanShrink
			if (this.CanShrink == true)
				ReportUtilities.WriteBoolAttr(xe, "CanShrink", this.CanShrink);

			if (_tag != null)
				ReportUtilities.WriteObjectAttr(xe, "Tag", _tag);

			// write out "Controls" property
			this.Controls.WriteXml(xe);
		}

		bool IPersistSection.WriteXml(System.Xml.XmlElement xe)
		{
			WriteXml(xe);
			return true;
		}

		/// <summary>
		/// Attributes are read before controls, so the section's name and height are already set
		/// when ControlCollection.ReadXml runs.
		/// </summary>
		bool IPersistSection.ReadXml(System.Xml.XmlNode xn)
		{
			XMLReadAttributes(xn);
			// begin load Controls
			m_controls.ReadXml(xn, _report);	// this handles all its own exceptions
			return true;
		}

		#endregion
	}
}
