/*
 * Lays out and renders a section report one page at a time. SE_Initialize binds sections, primes
 * totals and fetches the first record. Each RenderPage call then either runs the
 * ProcessPageTillFull phase machine (m_phase 1 to 6, with 99 meaning stop) until the page is full,
 * or commits and outputs what is already laid out. Laid-out items whose totals or page counts are
 * not yet known are kept as FixUpEntry objects and rendered again once those values are committed.
 * ExecEnvironment and ExecPiece snapshots let SE_SetExecID swap whole subreport instances and
 * their layout pieces in and out. Backed-up control geometry is restored before each format, and
 * flex sizing then grows controls and shifts the ones below them.
 */
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Drawing;
	using System.Collections.Generic;
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Document;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.Layout;

	/// <summary>
	/// Holds all mutable processing state for one SectionReport. The layout cursor is
	/// sectionPrintIndex, which walks the body sections, and m_phase, which walks the report-level
	/// stages. Per-page output is delegated to m_pageLayout and totals to m_aggregator.
	/// </summary>
	internal class ReportProcessor2 : IExecReport
	{
		/// <summary>
		/// Tolerance for float position comparisons, used in span detection and in the
		/// repeat-to-fill space check.
		/// </summary>
		private const float Epsilon = 1e-6f;

		#region Execution cache for hierarchical reports with possible page breaks
		/// <summary>
		/// Snapshot of per-instance processing state for one execID. ExchangePerInstance writes and
		/// reads it, and GetExecEnv finds it in m_execInfo by m_id.
		/// </summary>
		private class ExecEnvironment
		{
			public uint m_id;
			public int phase;
			public float baseWidth;
			public bool bAnyOutputAtAll;
			public uint instanceID;
			public int sectionPrintIndex;
			public bool bSubReportEndFired;
			public FieldDataLayer dataLayer;

			/// <summary>
			/// Layout items parked while this instance is swapped out. ExchangePerInstance fills
			/// the list on save and replays it into the page layout on load.
			/// </summary>
			public readonly ArrayList m_layoutList;
			/// <summary>
			/// One ExecPiece per execID2 within this execID, searched linearly by m_pid.
			/// </summary>
			readonly ArrayList m_execPieces;

			public ExecEnvironment()
			{
				m_layoutList = new ArrayList();
				m_execPieces = new ArrayList();
			}

			/// <summary>
			/// Linear search by m_pid. When no piece matches, it returns null if bCreate is false;
			/// otherwise it appends a new piece with that id. Example: with pieces 3 and 7 present,
			/// asking for 5 with bCreate true appends a third piece with id 5.
			/// </summary>
			public ExecPiece GetExecPiece(uint execid2, bool bCreate)
			{
				ExecPiece pExecPiece = null;
				var nCount = m_execPieces.Count;
				int nPos;
				for (nPos = 0; nPos < nCount; nPos++)
				{
					pExecPiece = (ExecPiece)m_execPieces[nPos];
					if (pExecPiece.m_pid == execid2)
						break;
				}
				// nPos reaches nCount only when no piece matched. At that point pExecPiece still
				// points at the last piece examined, so it must be replaced or discarded rather
				// than returned.
				if (nPos == nCount)
				{
					if (!bCreate)
						return null;

					pExecPiece = ExecPiece.Create();
					pExecPiece.m_pid = execid2;
					m_execPieces.Add(pExecPiece);
				}
				return pExecPiece;
			}

			public void ClearLayoutList()
			{
				m_layoutList.Clear();
			}
		}

		/// <summary>
		/// Saved state of one execID2 piece. Holds the layout item and commit arrays exchanged with
		/// PageLayout and a stream of per-section control data and totals. It also records the
		/// range of the global totals list that was active.
		/// </summary>
		private class ExecPiece
		{
			public uint m_pid;
			public readonly ArrayList m_itemArray = new ArrayList();
			public readonly ArrayList m_commitArray = new ArrayList();
			public System.IO.Stream pStream;

			public static ExecPiece Create()
			{
				return new ExecPiece();
			}

			/// <summary>
			/// Called by SaveExec2Info before a new stream is attached, so the previous stream is
			/// disposed and the -1 values mark that no totals range has been recorded yet.
			/// </summary>
			public void ClearContent()
			{
				if (pStream != null)
					pStream.Dispose();
				m_itemArray.Clear();
				m_commitArray.Clear();
				StartTotalIndex = -1;
				EndTotalIndex = -1;
			}

			#region Indexes in Totals array to be restored from cache
			/// <summary>
			/// Index in TotalsForGlobalStored of the first active Totals entry at save time, or -1
			/// for none. LoadExec2Info rebuilds Totals from the inclusive range
			/// StartTotalIndex..EndTotalIndex.
			/// </summary>
			public int StartTotalIndex
			{
				get
				{
					return _startTotalIndex;
				}
				set
				{
					_startTotalIndex = value;
				}
			}
			public int EndTotalIndex
			{
				get
				{
					return _endTotalIndex;
				}
				set
				{
					_endTotalIndex = value;
				}
			}
			private int _startTotalIndex = -1;
			private int _endTotalIndex = -1;
			#endregion Indexes in Totals array to be restored from cache
		}
		#endregion Execution cache for hierarchical reports with possible page breaks

		#region Public members
		internal SectionReport m_report;
		private bool m_allowReadTypes;
		internal TotalsManager m_aggregator;

		public bool m_bDelayedInit;
		public bool m_bAnyOutputAtAll;
		/// <summary>
		/// SE_SetExecID treats a current m_execID of uint.MaxValue as "no exec ID yet" and adopts
		/// the incoming pair without saving anything.
		/// </summary>
		public uint m_execID2;
		public uint m_execID;
		#endregion

		#region Internal members
		/// <summary>
		/// Designed geometry per control, captured by BackupRects. For Line controls the four
		/// floats hold X1, Y1, X2, Y2 rather than a location and size.
		/// </summary>
		private readonly Dictionary<GrapeCity.ActiveReports.SectionReportModel.ARControl, RectangleF> _controlRectsBackup = new Dictionary<GrapeCity.ActiveReports.SectionReportModel.ARControl, RectangleF>();
		/// <summary>
		/// Designed section heights. ProcessPageTillFull also overwrites the page header and footer
		/// entries when the PageStart event changes their heights, so later restores keep those
		/// heights.
		/// </summary>
		private readonly Dictionary<GrapeCity.ActiveReports.SectionReportModel.Section, float> _sectionHeightsBackup = new Dictionary<Section, float>();
		/// <summary>
		/// -1 is also what CheckForOrientationAndMarginsChange computes for non-landscape pages. On
		/// a first portrait page the surface is therefore rebuilt only when the margins differ from
		/// m_page.
		/// </summary>
		private PageOrientation m_curOrientation = (PageOrientation)(-1);
		public bool m_bInPageStart;
		/// <summary>
		/// ExecEnvironment list searched linearly by GetExecEnv. It grows by one entry for each
		/// distinct execID seen.
		/// </summary>
		private readonly ArrayList m_execInfo = new ArrayList();
		private readonly bool m_bInitializeFailed;

		internal bool m_bDataInitializeFired;
		internal bool m_bOnDemandRecFetched;
		internal bool m_bOnDemandFetchResult;
		internal int reentry;

		internal SectionCollection m_sections;
		#endregion Internal members

		#region Processing Cache
		/// <summary>
		/// Both caches are built on the first ProcessPageTillFull call and stay null when the
		/// matching section does not exist. They hold control values so that the header and footer
		/// events do not re-evaluate the bound expressions.
		/// </summary>
		private ControlValueCache pageHeaderBindingCache;
		private ControlValueCache pageFooterBindingCache;
		#endregion Processing Cache

		#region Constructor
		/// <summary>
		/// Draws a fresh instance ID from the shared counter and remembers it as m_startInstanceID.
		/// SE_Initialize compares the two IDs to tell whether this processor has already run once.
		/// </summary>
		public ReportProcessor2(SectionReport report, bool allowReadTypes)
		{
			m_instanceID = g_instanceCounter++;
			m_startInstanceID = m_instanceID;

			this.m_report = report;
			this.m_allowReadTypes = allowReadTypes;
			this.m_pageLayout = new PageLayout(this);
			this.m_aggregator = new TotalsManager(m_report, this);
			reentry = 0;
			this.m_bDataInitializeFired = false;
			this.m_bOnDemandRecFetched = false;
			this.m_bOnDemandFetchResult = false;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// After this call m_pageLayout is null. BaseWidth, RenderPage and most other members
		/// dereference it, so the processor must not be used again.
		/// </summary>
		public void Dispose()
		{
			if (m_pageLayout != null)
				m_pageLayout.Dispose();
			if (m_aggregator != null)
				m_aggregator.Dispose();
			m_pageLayout = null;
			m_aggregator = null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The setter forwards the value to m_pageLayout, so the layout must exist when it is
		/// assigned.
		/// </summary>
		public float BaseWidth
		{
			//Should be the same width for all reports
			get { return _baseWidth; }
			set
			{
				_baseWidth = value;
				m_pageLayout.SetBaseWidth(_baseWidth);
			}
		}

		private float _baseWidth;

		#endregion Properties

		#region Report and section metrics

		/// <summary>
		/// Clears the document's pages and rebinds the section list. InitializeSubreport calls it
		/// before the script engine starts.
		/// </summary>
		internal void InitStep1()
		{
			m_report.Document.Pages.Clear();
			this.m_sections = m_report.Sections;
			SetupSectionPointers();
		}

		private int pageHeaderIndex;
		private int pageFooterIndex;
		private int reportHeaderIndex;
		private int reportFooterIndex;
		/// <summary>
		/// Index fields are -1 when the section type is absent. When a type occurs more than once,
		/// the last occurrence wins.
		/// </summary>
		private int detailPos;
		private int sectionPrintIndex;

		internal int groupHeadersStartPos;
		internal int groupCount;
		internal int groupFootersStartPos;

		internal int nColumns;
		internal Section pPageHeaderSection;
		internal Section pPageFooterSection;
		internal Section pReportHeaderSection;
		internal Section pReportFooterSection;
		internal int[] groupPageCounters;
		internal float colSpacing;
		internal GrapeCity.ActiveReports.SectionReportModel.ColumnDirection colDir;
		private SectionCollection _sections;

		/// <summary>
		/// A single scan records where each section type sits. The later code assumes the order
		/// group headers, detail, group footers, with the footers contiguous. Example: for
		/// [ReportHeader, PageHeader, GroupHeader, GroupHeader, Detail, GroupFooter, GroupFooter,
		/// PageFooter, ReportFooter] the scan gives groupHeadersStartPos=2, groupCount=2,
		/// detailPos=4 and groupFootersStartPos=5.
		/// </summary>
		private bool SetupSectionPointers()
		{
			pageHeaderIndex = -1;
			pageFooterIndex = -1;
			reportHeaderIndex = -1;
			reportFooterIndex = -1;
			detailPos = -1;

			groupHeadersStartPos = -1;
			groupFootersStartPos = -1;
			groupCount = 0;

			_sections = m_report.Sections;
			for (int pos = 0; pos < m_sections.Count; pos++)
			{
				switch (m_sections[pos].Type)
				{
					case SectionType.ReportHeader:
						reportHeaderIndex = pos;
						break;
					case SectionType.ReportFooter:
						reportFooterIndex = pos;
						break;
					case SectionType.PageHeader:
						pageHeaderIndex = pos;
						break;
					case SectionType.PageFooter:
						pageFooterIndex = pos;
						break;
					case SectionType.GroupHeader:
						if (groupHeadersStartPos == -1)
							groupHeadersStartPos = pos;
						groupCount++;
						break;
					case SectionType.GroupFooter:
						if (groupFootersStartPos == -1)
							groupFootersStartPos = pos;
						break;
					case SectionType.Detail:
						detailPos = pos;
						break;
				}
			}

			pPageHeaderSection = pageHeaderIndex == -1 ? null : m_sections[pageHeaderIndex];
			pPageFooterSection = pageFooterIndex == -1 ? null : m_sections[pageFooterIndex];
			pReportHeaderSection = reportHeaderIndex == -1 ? null : m_sections[reportHeaderIndex];
			pReportFooterSection = reportFooterIndex == -1 ? null : m_sections[reportFooterIndex];

			// Without a detail section, column settings and sectionPrintIndex keep their previous
			// values. The callers shown ignore the returned flag.
			if (detailPos == -1)
				return false;

			if (groupCount > 0)
			{
				// One page counter per group; CommitPageCounts subtracts it from the running page
				// number to get group page counts.
				groupPageCounters = new int[groupCount];
				for (int i = 0; i < groupCount; i++)
					groupPageCounters[0] = 0;
			}
			Section pSection = m_sections[detailPos];
			nColumns = pSection.m_columnCount;
			colDir = pSection.m_colDirection;
			colSpacing = pSection.m_columnSpacing;
			// sectionPrintIndex is the body cursor that the phase-3 methods advance. It starts at
			// the first group header, or at the detail when there are no groups.
			if (groupHeadersStartPos == -1)
				sectionPrintIndex = detailPos;
			else
				sectionPrintIndex = groupHeadersStartPos;

			return true;
		}
		#endregion

		#region Helpers
		private bool IsCancelled
		{
			get
			{
				// Polled after every event raise and every layout step, because event handlers in
				// user code can set the report's cancel flag.
				return m_report.m_bCancelFlag;
			}
		}
		private void ResetCancel()
		{
			m_report.m_bCancelFlag = false;
		}

		/// <summary>
		/// Returns the data layer's has-a-row result. A DataSetLayerException is rethrown as
		/// ReportDataException with InvalidData, and the message names the data member and the
		/// report's name and type.
		/// </summary>
		private bool GetNextRecord(string userid, string password)
		{
			try
			{
				return m_report.m_dataLayer.GetNextRecord(userid, password);
			}
			catch (ReportDataLayer.DataSetLayerException ex)
			{
				throw new ReportDataException(
					string.Format(Resources.DataLayerException1, ex.DataMember, m_report.Name + "[" + m_report.GetType().Name + "]"))
				{
					ErrorCode = ReportProcessingError.InvalidData
				};
			}
		}
		#endregion

		#region Initialize Report / Shutdown

		public object m_parentReport;
		internal bool m_bDidFireNoData;
		internal uint m_instanceID;
		private int m_phase;
		internal PageLayout m_pageLayout;
		private readonly uint m_startInstanceID;
		private static uint g_instanceCounter = 0;

		bool IExecReport.SE_Initialize(object parentReport, string userId, string password, float left, float top, float right, float bottom)
		{
			// The steps run in a required order. Subreport initialization reloads sections and
			// scripts before SetupSectionPointers reads them, and BackupRects captures geometry
			// before any Format event runs. PrepareTotalsArray also runs before the first fetch
			// updates totals. Returns false when cancelled or when subreport initialization fails.
			bool wasExecutedBefore;

			m_sections.m_bPrintDetailFlag = false;
			// Every call draws a new instance ID below, so the IDs differ from the constructor's
			// value from the second call onward.
			wasExecutedBefore = m_instanceID != m_startInstanceID;
			m_parentReport = parentReport;
			m_bDidFireNoData = false;

			m_instanceID = g_instanceCounter++;	// For now, a breakup of the logic of ReportProcessor
			groupPageCounters = null;

			m_pageLayout.m_bCommitState = false;
			m_pageLayout.ResetIncrementalLayout();
			m_bSubReportEndFired = false;

			if (m_report.IsSubReport() && !InitializeSubreport(wasExecutedBefore, m_allowReadTypes))
				return false;

			SetupSectionPointers();

			BaseWidth = m_report.PrintWidth;

			ResetCancel();

			BackupRects();

			//prepare array for storing totals values
			m_aggregator.PrepareTotalsArray();

			// If the parent already fetched a record on demand, its result is reused instead of
			// fetching again, which would skip a row. With no row, NoData fires and the layout is
			// marked as having output, so phase 5 goes on to the footers instead of quitting.
			if ((!m_bOnDemandRecFetched ? GetNextRecord(userId, password) : m_bOnDemandFetchResult) == false)	// Get first record if available
			{
				m_report.RaiseNoData();
				m_bDidFireNoData = true;
				if (IsCancelled)
					return false;

				m_pageLayout.SetDidOutput(true);
			}

			if (IsCancelled)
				return false;

			PrepareSubReportProxies();

			SetupBindings();

			// flag all sections as needing new identities
			for (int i = 0; i < _sections.Count; ++i)
			{
				// Clearing _bFormatCompleted makes ProcessSectionPhase3 bind and format each
				// section again before it is added.
				Section pSection = _sections[(int)i];
				pSection._bFormatCompleted = false;
			}

			// Prepare values in advance
			for (int i = 0; i < groupCount; ++i)
			{
				// Group headers get m_groupIndex 0..groupCount-1, and their group values are
				// computed and cached from the first record. HasGroupValueChanged therefore
				// compares later rows against that first row.
				Section pSection = _sections[groupHeadersStartPos + i];
				pSection.m_groupIndex = i;

				m_report.m_bindingLayer.UpdateGroupValue(groupHeadersStartPos + i);
				m_report.m_bindingLayer.CacheGroupValue(groupHeadersStartPos + i);
				m_report.m_bindingLayer.UpdateBoundFields(pSection);
			}
			// Numbers the footers as a mirror of the headers. With groupCount 2 and headers at 2
			// and 3, i=3 gives section 5 index 1 and i=4 gives section 6 index 0. This relies on
			// the detail sitting exactly at groupHeadersStartPos+groupCount.
			for (int i = groupCount + 1; i <= groupCount * 2; ++i)
				_sections[groupHeadersStartPos + i].m_groupIndex = groupCount + (groupCount - i);

			{
				// The detail is bound to the first record here so that its values exist before the
				// first page is laid out.
				Section pSection = _sections[detailPos];
				m_report.m_bindingLayer.UpdateBoundFields(pSection);
			}

			// Report parameters are pushed into every section, formatted with the report culture.
			for (int i = 0; i < _sections.Count; ++i)
			{
				Section pSection = _sections[(int)i];
				m_report.Parameters.UpdateBoundFields(pSection, m_report.Culture);
			}

			// Phase 1 tells ProcessPageTillFull to build the page header and footer caches on its
			// first call.
			m_phase = 1;
			m_pageLayout.Clear();
			return true;
		}

		/// <summary>
		/// Resets the on-demand fetch flags and reloads sections, then starts the scripts and
		/// raises ReportStart. A rerun restores designed geometry from the backups; a first run
		/// builds the cross-section control list instead. DataInitialize fires at most once per
		/// processor because of m_bDataInitializeFired. Returns false if either event leaves the
		/// report cancelled.
		/// </summary>
		private bool InitializeSubreport(bool wasExecutedBefore, bool allowScripts)
		{
			m_bOnDemandFetchResult = false;
			m_bOnDemandRecFetched = false;
			m_report.m_state = SectionReport.ReportState.InProgress;
			InitStep1();

			// reset Cancel flag
			ResetCancel();

			// start script engine
			m_report.InitializeScriptEngine(allowScripts);

			// report start event
			m_report.RaiseReportStart();
			m_report.RaiseReportStartScript();
			// Verify everything is set in the Report Object.
			m_report.VerifyReportIntegrity();

			if (wasExecutedBefore)
				RestoreRects();
			else
				m_report.FillCrossSectionControlList(m_report.Sections, true);

			if (IsCancelled)
				return false;

			if (m_bDataInitializeFired == false)
			{
				m_bDataInitializeFired = true;
				m_report.RaiseDataInitialize();
			}
			if (IsCancelled)
				return false;

			// The shape lock set here is released in SE_Shutdown and when a subreport reaches
			// phase 5.
			m_report.LockShape(true);
			// FormatScripting to initialize each RT
			m_report.InitializeSectionScripts(allowScripts);

			groupPageCounters = null;
			return true;
		}

		float IExecReport.SE_QueryPos()
		{
			// Reports the vertical space the layout has consumed so far, so a parent can place
			// content after this report.
			return m_pageLayout.SpaceUsed();
		}

		void IExecReport.SE_Shutdown()
		{
			// Closes the data layer and releases the shape lock that InitializeSubreport took.
			groupPageCounters = null;
			m_report.m_dataLayer.Close();
			m_report.LockShape(false);
		}

		void IExecReport.SE_SetExecID(uint execID, uint execID2)
		{
			// Handles four cases. A first assignment adopts the pair. The same pair does nothing.
			// The same execID with a new execID2 swaps only the piece. A new execID saves the
			// whole instance and its piece, then loads the target instance (or starts with an
			// empty layout) and its piece.
			ExecEnvironment pEnv;

			if (m_execID == uint.MaxValue)
			{
				m_execID = execID;
				m_execID2 = execID2;
				return;
			}

			// quickest route, executing same in-cache portion again
			if (m_execID == execID)
				if (m_execID2 == execID2)
					return; // nothing to do

			if (m_execID != execID)
			{
				if (m_execID != uint.MaxValue)
				{
					pEnv = GetExecEnv(m_execID, true);
					ExchangePerInstance(pEnv, true);
				}

				// The outgoing piece is saved in every case. When execID equals the constant
				// tested next, nothing is loaded and m_execID and m_execID2 keep their old values.
				SaveExec2Info(m_execID, m_execID2);
				if (execID != 0x00FFFFFFu)
				{
					pEnv = GetExecEnv(execID, false);
					if (pEnv != null)
						ExchangePerInstance(pEnv, false);
					else
					{
						// An execID with no cached environment is a new instance, so it starts
						// from an empty layout.
						m_pageLayout.ResetIncrementalLayout();
						m_pageLayout.ClearLayout();
					}
					// Creates the environment now so that the next switch away from this execID
					// finds somewhere to save into.
					pEnv = GetExecEnv(execID, true); // create here
					LoadExec2Info(execID, execID2);
					m_execID2 = execID2;
					m_execID = execID;
				}
			}
			else
			{
				// Same instance, different piece: only the layout pieces and section data are
				// exchanged, and the instance-level state stays in place.
				SaveExec2Info(m_execID, m_execID2);
				LoadExec2Info(m_execID, execID2);
				m_execID2 = execID2;
			}
		}

		void IExecReport.SE_Cleanup(uint execid)
		{
		}

		void IExecReport.SE_SetRecordSource(object rs)
		{
		}

		object IExecReport.SE_GetParams()
		{
			return m_report.Parameters;
		}

		#endregion

		#region Layout engine
		// Rect manipulation
		private bool m_bSubReportEndFired = false;

		#region Rect Manipulation

		private void RestoreRects()
		{
			// Restores every section's height and every control's geometry from the backups taken
			// in BackupRects.
			foreach (Section section in _sections)
			{
				RestoreRects(section);
			}
		}

		private void BackupRects()
		{
			// Also seeds each section's m_cachedHeight with its designed height.
			_sectionHeightsBackup.Clear();
			_controlRectsBackup.Clear();
			foreach (Section section in _sections)
			{
				_sectionHeightsBackup[section] = section.Height;
				section.m_cachedHeight = section.Height;
				foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in section.EngineControls)
				{
					BackupControlRect(control);
				}
			}
		}

		/// <summary>
		/// Heights are restored only for the matching section, or for every section when null is
		/// passed. Control geometry is restored for the controls of all sections on every call. A
		/// control missing from the backup makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private void RestoreRects(Section section)
		{
			foreach (Section currentSection in _sections)
			{
				if (section == null || currentSection == section)
				{
					if (_sectionHeightsBackup.ContainsKey(currentSection))
						currentSection.Height = _sectionHeightsBackup[currentSection];
				}
				foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in currentSection.EngineControls)
				{
					RestoreControlRect(control);
				}
			}
		}

		/// <summary>
		/// Lines store their endpoints in the X, Y, Width and Height slots, and RestoreControlRect
		/// reads them back from the same slots. Subreports also cache their own bounds.
		/// </summary>
		private void BackupControlRect(GrapeCity.ActiveReports.SectionReportModel.ARControl control)
		{
			var line = control as Line;
			if (line != null)
				_controlRectsBackup[control] = new RectangleF(line.X1, line.Y1, line.X2, line.Y2);
			else
				_controlRectsBackup[control] = control.GetBounds();

			var subReport = control as SubReport;
			subReport?.CacheBounds();
		}

		private void RestoreControlRect(GrapeCity.ActiveReports.SectionReportModel.ARControl control)
		{
			RectangleF rect = _controlRectsBackup[control];

			var line = control as Line;
			if (line != null)
			{
				line.X1 = rect.Left;
				line.Y1 = rect.Top;
				line.X2 = rect.Width;
				line.Y2 = rect.Height;
			}
			else
				control.SetBounds(rect);
		}
		#endregion

		#region Flex Size

		/// <summary>
		/// Parallel arrays indexed by position in the Y-sorted control list: the new size from
		/// FlexSize, whether FlexSize changed it, and the accumulated vertical shift.
		/// </summary>
		private class ShiftArrayInfo
		{
			public SizeF[] m_SizeArray;
			public bool[] m_bChangedArray;
			public float[] m_ShiftAmount;
		}

		private ShiftArrayInfo[] m_shiftArrays = null;
		/// <summary>
		/// Reuses arrays that are already large enough, so old contents survive. ProcessFlexSize
		/// therefore resets the changed flag and shift for each index, and it reads m_SizeArray
		/// only where the changed flag is set.
		/// </summary>
		private void PrepareShiftArray(int sectionIndex, int amount)
		{
			if (m_shiftArrays == null || m_shiftArrays.Length < this._sections.Count)
				m_shiftArrays = new ShiftArrayInfo[this._sections.Count];
			ShiftArrayInfo shiftInfo = m_shiftArrays[sectionIndex];
			if (shiftInfo == null)
			{
				shiftInfo = new ShiftArrayInfo();
				m_shiftArrays[sectionIndex] = shiftInfo;
			}
			if (shiftInfo.m_SizeArray == null || amount > shiftInfo.m_SizeArray.Length)
			{
				shiftInfo.m_SizeArray = new SizeF[amount];
				shiftInfo.m_bChangedArray = new bool[amount];
				shiftInfo.m_ShiftAmount = new float[amount];
			}
		}

		/// <summary>
		/// Lays out one section after Format. It collects the visible controls owned directly by
		/// the section, skipping disabled page breaks, and sorts them by top. It then groups them
		/// into vertical spans, asks each flexible control for its new size, and pushes later spans
		/// down by each span's growth. Finally it commits positions and grows or shrinks the
		/// section.
		/// </summary>
		private void ProcessFlexSize(int sectionIndex)
		{
			Section pSection = this._sections[(int)sectionIndex];

			GrapeCity.ActiveReports.SectionReportModel.ControlCollection collection = pSection.EngineControls;

			var nCount = collection.Count;
			if (nCount == 0)
				return;

			float originalSectionHeight = 0.0f;

			List<GrapeCity.ActiveReports.SectionReportModel.ARControl> controlList = new List<GrapeCity.ActiveReports.SectionReportModel.ARControl>(collection.Count);
			foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl pControl in collection)
			{
				if (pControl.Parent == pSection || pControl.Parent == null)
				{
					if (!pControl.Visible)		// does not participate in layout
						continue;

					if ((pControl is PageBreak) && !((PageBreak)pControl).Enabled)
						continue;

					controlList.Add(pControl);

					RectangleF rectBound = pControl.GetBounds();
					// Non-vertical lines may have negative extents; normalizing them makes Bottom
					// the lower endpoint so the original content bottom is right.
					if (pControl is Line && !IsVerticalLine((Line)pControl))
					{
						if (rectBound.Width < 0)
						{
							rectBound.X += rectBound.Width;
							rectBound.Width = -rectBound.Width;
						}
						if (rectBound.Height < 0)
						{
							rectBound.Y += rectBound.Height;
							rectBound.Height = -rectBound.Height;
						}
					}
					if (rectBound.Bottom > originalSectionHeight)
						originalSectionHeight = rectBound.Bottom;
				}
			}

			// List.Sort is not stable, so controls with equal tops can end up in any order
			// relative to each other.
			controlList.Sort(ControlTopComparer);
			nCount = controlList.Count;

			var spanLoc = new List<int>();
			var top = -1.0f;
			var bottom = -1.0f;
			int i;
			// Controls whose tops fall inside the current span's extent join it, and a top at or
			// below the span's bottom starts a new span. Example: A(0..1), B(0.5..2), C(2..3) and
			// D(3.5..4) give spanLoc [2,3,4], which means spans [0,2), [2,3) and [3,4).
			for (i = 0; i < nCount; ++i)
			{
				GrapeCity.ActiveReports.SectionReportModel.ARControl pControl = controlList[i];
				RectangleF rectBound = pControl.GetBounds();
				if (pControl is Line)
				{
					if (rectBound.Width < 0)
					{
						rectBound.X += rectBound.Width;
						rectBound.Width = -rectBound.Width;
					}
					if (rectBound.Height < 0)
					{
						rectBound.Y += rectBound.Height;
						rectBound.Height = -rectBound.Height;
					}
				}
				if (i == 0)
				{
					top = rectBound.Top;
					bottom = rectBound.Bottom;
				}
				else if (rectBound.Top + Epsilon > bottom || rectBound.Top == bottom && bottom != top)
				{
					spanLoc.Add(i);
					top = rectBound.Top;
					bottom = rectBound.Bottom;
				}
				else if (rectBound.Bottom > bottom)
					bottom = rectBound.Bottom;
			}
			// The final end index closes the last span at nCount.
			spanLoc.Add(i);


			var maxBottom = 0f;

			if (nCount > 0)
			{
				PrepareShiftArray(sectionIndex, nCount);

				bool bHasChanges = false;
				ShiftArrayInfo shiftInfo = m_shiftArrays[(int)sectionIndex];

				// The arrays are reused between calls, so each index's shift and changed flag are
				// reset before FlexSize is asked.
				for (i = 0; i < nCount; ++i)
				{
					GrapeCity.ActiveReports.SectionReportModel.ARControl pControl = controlList[i];
					shiftInfo.m_ShiftAmount[i] = 0.0f;

					RectangleF rectBound = pControl.GetBounds();
					shiftInfo.m_bChangedArray[i] = false;
					if (pControl.SupportsFlexSize())
					{
						SizeF sizeNew = rectBound.Size;

						if (pControl.FlexSize(ref sizeNew))
						{
							shiftInfo.m_bChangedArray[i] = true;
							bHasChanges = true;
							shiftInfo.m_SizeArray[i] = sizeNew;
						}
					}
				}

				if (bHasChanges)
					ProcessControlSpans(controlList, spanLoc, shiftInfo);

				// Even without size changes, a section that can grow or shrink needs maxBottom,
				// which only CommitControlsLocation computes.
				if (bHasChanges || pSection.CanGrow || pSection.CanShrink)
					CommitControlsLocation(pSection, controlList, shiftInfo, ref maxBottom);
			}

			ProcessSectionFlexSize(pSection, originalSectionHeight, maxBottom);
			// Positions of anchored lines are updated after the section height is final.
			pSection.AnchorLines();
		}

		/// <summary>
		/// For each span, compares the original bottom with the bottom after new heights are
		/// applied. The difference is added to the shift of every control after the span, so shifts
		/// add up down the section. Example: in span [0,2) with original bottom 2, control B at top
		/// 0.5 grows to height 2.5, so the new bottom is 3 and every control from index 2 on moves
		/// down by 1.
		/// </summary>
		private static void ProcessControlSpans(IList<GrapeCity.ActiveReports.SectionReportModel.ARControl> sortedControls, IList<int> spanLoc, ShiftArrayInfo shiftInfo)
		{
			var previous = 0;
			foreach (int current in spanLoc)
			{
				int start = previous;
				int end = current;
				previous = current;

				var orOriginalBottom = 0f;
				var orChangedBottom = 0f;
				float orOriginalTop = -1;
				for (int j = start; j < end; ++j)
				{
					GrapeCity.ActiveReports.SectionReportModel.ARControl pControl = sortedControls[j];
					RectangleF rectBound = pControl.GetBounds();
					if (pControl is Line)
					{
						if (rectBound.Width < 0)
						{
							rectBound.X += rectBound.Width;
							rectBound.Width = -rectBound.Width;
						}
						if (rectBound.Height < 0)
						{
							rectBound.Y += rectBound.Height;
							rectBound.Height = -rectBound.Height;
						}
					}
					if (rectBound.Bottom > orOriginalBottom)
						orOriginalBottom = rectBound.Bottom;
					if (orOriginalTop == -1)
						orOriginalTop = rectBound.Top;
					else if (rectBound.Top < orOriginalTop)
						orOriginalTop = rectBound.Top;

					if (shiftInfo.m_bChangedArray[j])
					{
						rectBound.Height = shiftInfo.m_SizeArray[j].Height;
						float height = rectBound.Bottom - rectBound.Top;

						// A changed non-line control whose height becomes zero does not count
						// toward the new bottom. A span whose controls all collapse therefore ends
						// with a new bottom of 0.
						if (rectBound.Bottom > orChangedBottom && (height != 0 || pControl is Line))
							orChangedBottom = rectBound.Bottom;
					}
					else
					{
						if (rectBound.Bottom > orChangedBottom)
							orChangedBottom = rectBound.Bottom;
					}
				}
				if (orOriginalBottom != orChangedBottom)
				{
					// In the collapse case, each control in the span gets its distance below the
					// span top added to its shift. The span's new bottom is taken as its original
					// top, so the following controls move up by the span's full height. Example: a
					// span from 1 to 2 that collapses moves the later controls by -1.
					if (orOriginalBottom != 0 && orChangedBottom == 0)
					{
						for (int j = start; j < end; ++j)
						{
							GrapeCity.ActiveReports.SectionReportModel.ARControl pControl = sortedControls[j];
							RectangleF rectBound = pControl.GetBounds();
							if (pControl is Line)
							{
								if (rectBound.Width < 0)
								{
									rectBound.X += rectBound.Width;
									rectBound.Width = -rectBound.Width;
								}
								if (rectBound.Height < 0)
								{
									rectBound.Y += rectBound.Height;
									rectBound.Height = -rectBound.Height;
								}
							}
							shiftInfo.m_ShiftAmount[j] += rectBound.Top - orOriginalTop;
						}
						orChangedBottom = orOriginalTop;
					}
					for (int i = end; i < sortedControls.Count; ++i)
						shiftInfo.m_ShiftAmount[i] += orChangedBottom - orOriginalBottom;
				}
			}
		}

		/// <summary>
		/// Orders controls by Location.Y for the span scan.
		/// </summary>
		internal static int ControlTopComparer(GrapeCity.ActiveReports.SectionReportModel.ARControl obj1, GrapeCity.ActiveReports.SectionReportModel.ARControl obj2)
		{
			PointF pt1 = obj1.Location;
			PointF pt2 = obj2.Location;

			return pt1.Y.CompareTo(pt2.Y);
		}

		/// <summary>
		/// Applies the new sizes first, then the shifts. Lines move both Y endpoints, and other
		/// controls move their bounds. For sections that can grow or shrink, it tracks the lowest
		/// bottom among controls not marked below section height, ignoring non-line controls of
		/// zero height. Lines use GetLineBottom.
		/// </summary>
		private static void CommitControlsLocation(Section section, IList<GrapeCity.ActiveReports.SectionReportModel.ARControl> ysortedList, ShiftArrayInfo shiftInfo, ref float maxBottom)
		{
			var nCount = ysortedList.Count;
			for (int i = 0; i < nCount; ++i)
			{
				GrapeCity.ActiveReports.SectionReportModel.ARControl pControl = ysortedList[i];

				if (shiftInfo.m_bChangedArray[(int)i])
					pControl.Size = shiftInfo.m_SizeArray[(int)i];

				RectangleF rectBound = pControl.GetBounds();
				if (pControl is Line)
				{
					if (rectBound.Width < 0)
					{
						rectBound.X += rectBound.Width;
						rectBound.Width = -rectBound.Width;
					}
					if (rectBound.Height < 0)
					{
						rectBound.Y += rectBound.Height;
						rectBound.Height = -rectBound.Height;
					}
				}

				float shiftAmount = shiftInfo.m_ShiftAmount[i];
				if (shiftAmount != 0)
				{
					var pLine = pControl as Line;
					if (pLine != null)
					{
						pLine.Y1 += shiftAmount;
						pLine.Y2 += shiftAmount;
					}
					else
					{
						rectBound.Offset(0, shiftAmount);
						pControl.SetBounds(rectBound);
					}
				}

				if (section.CanGrow || section.CanShrink)
				{
					if (!pControl.m_bBelowSectionHeight)
					{
						var pLine = pControl as Line;
						if (pLine != null)
							maxBottom = Math.Max(maxBottom, GetLineBottom(pLine));
						else
						{
							if (rectBound.Top != rectBound.Bottom)
							{
								float height = rectBound.Bottom;
								if (height > maxBottom)
									maxBottom = height;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The lower endpoint, plus LineWeight/288 for non-vertical lines. Example: Y1=1, Y2=1.2
		/// and weight 3 give about 1.2104.
		/// </summary>
		internal static float GetLineBottom(Line lineControl)
		{
			float bottom = Math.Max(lineControl.Y1, lineControl.Y2);
			if (!IsVerticalLine(lineControl))
				bottom += lineControl.LineWeight / 288f;
			return bottom;
		}

		internal static bool IsVerticalLine(Line lineControl)
		{
			// Lines whose X endpoints differ by less than 0.01 count as vertical.
			return Math.Abs(lineControl.X1 - lineControl.X2) < 0.01;
		}

		/// <summary>
		/// Grows the section to maxBottom. A section that cannot shrink also keeps the designed gap
		/// between its content bottom and its height. Example: height 2, original content bottom
		/// 1.5, new bottom 3 and CanGrow only gives 3.5. A section that can shrink drops to
		/// maxBottom, which is 0 when no control took part.
		/// </summary>
		private static void ProcessSectionFlexSize(Section section, float initialMaxBottom, float maxBottom)
		{
			if (!section.CanGrow && !section.CanShrink)
				return;

			float height = section.Height;
			if (section.CanGrow)
			{
				if (maxBottom > height)
				{
					float newHeight = maxBottom;
					if (!section.CanShrink)
					{
						if (height > initialMaxBottom)
						{
							newHeight += height - initialMaxBottom;
							if (newHeight < 0)
								newHeight = 0;
						}
					}
					else
					{
						if (!section.CanShrink && (height - initialMaxBottom > 0))
							newHeight += height - initialMaxBottom;
					}

					if (newHeight != height)
					{
						// Returns right after growing so the shrink test below cannot undo the
						// growth.
						section.Height = newHeight;
						return;
					}
				}
			}

			if ((section.CanShrink && (maxBottom < height)))
				section.Height = maxBottom;
		}
		#endregion

		internal bool IsSubReport
		{
			get
			{
				return m_report.IsSubReport();
			}
		}

		// Called to start/continue/resume/restack 
		void IExecReport.RenderPage(GrapeCity.ActiveReports.Document.Section.Page newPage, float left, float top, float right, float bottom, ExecMode flags, ref ExecStatus status)
		{
			// The ResetCommit, MarkNotReady and Commit modes are matched by equality, so they must
			// arrive alone, while Render is tested as a bit. Render outputs committed layout
			// without laying out again. Any other mode lays out a page and sets status: Completed
			// only in phase 6 with an empty, non-full layout, Cancelled in phase 99, and
			// InProgress otherwise.
			if (flags == ExecMode.ResetCommit)
			{
				m_pageLayout.m_bCommitState = false;
				m_pageLayout.ResetCommit();
			}
			else if (flags == ExecMode.MarkNotReady)
			{
				m_pageLayout.MarkNotReady(m_execID2);
			}
			else if (flags == ExecMode.Commit)
			{
				if (m_pageLayout.m_bCommitState == false)
				{
					m_pageLayout.CommitLayout();
				}
			}
			else if ((flags & ExecMode.Render) != 0)
			{
				if (m_pageLayout.m_bCommitState == false)
					m_pageLayout.CommitLayout();
				m_pageLayout.SetSurfaceNoLayout(newPage, left, top, right, bottom);
				POutputLayout();
				//HACK: fix for stacking below subreport
				if (m_phase == 6 && IsSubReport && !m_bSubReportEndFired && m_pageLayout.LayoutListIsEmpty())
				{
					// A subreport that has reached phase 6 and emptied its layout fires ReportEnd2
					// exactly once, guarded by m_bSubReportEndFired.
					m_report.RaiseReportEnd2();
					m_bSubReportEndFired = true;
				}
			}
			else
			{
				if (m_bInitializeFailed)
					throw new ReportException(Resources.ProcessReportException1);

				m_report.SetCurrentPage(newPage); //Set TOC page

				// Layout runs only while nothing is committed. A committed layout is just moved to
				// the new surface.
				if (m_pageLayout.m_bCommitState == false)
				{
					m_pageLayout.LockProgressiveOutput(true);
					m_pageLayout.SetSurfaceNoLayout(newPage, left, top, right, bottom);

					// With Buffer set, the page is laid out but not output here; the caller
					// outputs it later with a Render call.
					m_bBufferedProcessing = (flags & ExecMode.Buffer) != 0;
					if ((flags & ExecMode.IsStartOfPage) != 0)
						m_pageLayout.m_bStartsAtNewPage = true;
					else
						m_pageLayout.m_bStartsAtNewPage = false;

					m_pageLayout.m_bParentDoesntWrap = (flags & ExecMode.ParentDoesntWrap) != 0;

					ProcessPageTillFull();

					// mark movable pieces as fully processed
					int nCount = m_pageLayout.GetListCount();
					// Items left unready after the fill get execID2 uint.MaxValue, which detaches
					// them from the current piece.
					for (int i = 0; i < nCount; i++)
					{
						if (m_pageLayout.GetItem(i).m_bReadyForOutput == false)
						{
							m_pageLayout.GetItem(i).m_execID2 = uint.MaxValue;
						}
					}
				}
				else
				{
					m_pageLayout.SetSurface(newPage, left, top, right, bottom);
				}

				if ((flags & ExecMode.Buffer) == 0)
				{
					if (m_pageLayout.m_bCommitState == false)
						m_pageLayout.CommitLayout();
					POutputLayout();
				}

				// m_phase after ProcessPageTillFull decides the status reported back to the
				// caller.
				switch (m_phase)
				{
					case 6:
						if (!m_pageLayout.LayoutListIsEmpty() || m_pageLayout.IsPageFull())
						{
							status = ExecStatus.InProgress;
						}
						else
						{
							status = ExecStatus.Completed;
						}
						//HACK: Ensure, ReportEnd2 fires even after subreport finished layout.
						if (m_phase == 6 && IsSubReport && !m_bSubReportEndFired && ((flags & ExecMode.Render) != 0 || m_pageLayout.LayoutListIsEmpty()))
						{
							m_report.RaiseReportEnd2();
							m_bSubReportEndFired = true;
						}
						break;
					case 99:
						status = ExecStatus.Cancelled;
						break;
					default:
						status = ExecStatus.InProgress;
						break;
				}
			}
		}

		private void POutputLayout()
		{
			// When nothing is laid out and nothing was ever output, the commit state is reset and
			// no output is reported. PageEnd is raised on every call either way.
			if (m_pageLayout.IsEmpty() && !m_pageLayout.DidWeOutputAnything())
			{
				m_pageLayout.m_bCommitState = false;
				m_bAnyOutputAtAll = false;
			}
			else
				m_bAnyOutputAtAll = m_pageLayout.OutputLayout();

			// Repeat-to-fill formats extra detail copies, so the detail's own data is restored
			// once the page has been output.
			if (this.IsRepeatDetailToFill())
			{
				this.RestoreControlsDataOnDetail();
			}

			m_report.RaisePageEnd();
		}

		#region Render Helpers

		/// <summary>
		/// Gets a value indicating whether the report is being processed in multi column
		/// layout (i.e., detail section has more than 1 column).
		/// </summary>
		internal bool IsMultiColumn
		{
			get
			{
				return nColumns > 1;
			}
		}

		private void PrepareSubReportProxies()
		{
			foreach (Section section in this.m_report.Sections)
				section.PrepareSubReportProxies(true);
		}

		private void SetupBindings()
		{
			m_report.m_bindingLayer.SetupBindings();
		}

		/// <summary>
		/// Sets the TOC context and flushes pending bookmarks at the region's top. BeforePrint
		/// fires only while the report is still in progress.
		/// </summary>
		internal void BeforePrintSection(Section section, PageLayout.PageRegion data)
		{
			section.AnchorLines();
			m_report.SetTOCActiveSection(section);
			m_report.SetTOCInfo(m_report.GetRunningPageNo());

			section.ProcessPendingBookmarks(data.m_page, data.outRect.Top);

			if (m_report.State == SectionReport.ReportState.InProgress)
			{
				section.CurrentLocation = new PointF(data.outRect.X, data.outRect.Y);
				section.FireBeforePrint(m_report);
			}
		}

		internal void AfterPrintSection(Section section, PageLayout.PageRegion data)
		{
			// Runs in the reverse order of BeforePrintSection: AfterPrint fires before the
			// bookmarks are flushed.
			this.m_report.SetTOCActiveSection(section);
			this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());
			if (m_report.State == SectionReport.ReportState.InProgress)
			{
				section.FireAfterPrint(m_report);
				section.ProcessPendingBookmarks(data.m_page, data.outRect.Top);
				section.ResetCurrentLocation();
			}
		}

		internal void FormatSection(Section section)
		{
			// Event handlers may change the layout action during Format, and that value is copied
			// into the section afterwards.
			m_report.m_layoutAction = LayoutAction.FormatPass;

			section.m_bNeedsFixUp = section.m_bGlobalNeedsFixUp;

			if (section.m_bIsRepeating == false)
				section.CleanupPendingBookmarks();

			this.m_report.SetTOCActiveSection(section);
			this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());
			// The page footer keeps its current geometry; every other section is reset to its
			// designed geometry before Format.
			if (section.Type != SectionType.PageFooter)
				RestoreRects(section);

			// call FormatSection event :
			if (this.m_report.State == SectionReport.ReportState.InProgress)
			{
				section.FireFormat(this.m_report, GetCurrentLocation(section));
				section.MarkControlsForBelowSectionHeight();
				section.m_layoutAction = this.m_report.m_layoutAction;
				if (section.IsVisible())
				{
					// The page footer's controls are flex sized but its height is put back, so a
					// footer whose height was fixed for the page keeps it.
					if (section.Type == SectionType.PageFooter)
					{
						var height = section.Height;
						ProcessFlexSize(this.m_sections.IndexOf(section));
						section.Height = height;
					}
					else
					{
						ProcessFlexSize(this.m_sections.IndexOf(section));
					}
				}

				if (section.IsVisible())
				{
					// Mark all controls in the section as complete.
					section.SpanListDirty = true;
					// Rebuilds the section's break list from the flex-sized controls.
					section.PrepareBreakList();
				}
			}
		}

		/// <summary>
		/// X is the sum of the layout X offsets up the parent report chain. Y is the current layout
		/// position, except that a page footer sits at the bottom of the destination rectangle and
		/// a page header at 0 once a page exists.
		/// </summary>
		PointF GetCurrentLocation(Section section)
		{
			RectangleF destRect = m_pageLayout.DestRect;

			float fOriginX = GetCurrentLocationX(this);
			float fOriginY = m_pageLayout.GetLayoutDataYPos();

			if (section is PageFooter)
				fOriginY = destRect.Height - section.Height;
			else if (section is PageHeader && m_report.Document.Pages.Count > 0)
				fOriginY = 0;

			return new PointF(fOriginX + destRect.X, fOriginY + destRect.Y);

		}

		/// <summary>
		/// Recurses through each parent SectionReport's processor and stops when m_parentReport is
		/// not a SectionReport, for example when it is null.
		/// </summary>
		float GetCurrentLocationX(ReportProcessor2 process)
		{
			float fCX = process.m_pageLayout.GetLocationX(process);
			object o = process.m_parentReport;
			SectionReport report = o as SectionReport;
			if (report != null)
				return fCX + GetCurrentLocationX(report.Process);
			return fCX;
		}

		void ProcessPageTillFull()
		{
			// The phase machine: 1 builds the header and footer caches and becomes 2; 2 adds the
			// report header and becomes 3; 3 lays out the body and becomes 4 at end of data. Phase
			// 4 adds the report footer and becomes 5. Phase 5 commits totals and becomes 6. Phase
			// 99 stops processing. Each call fills at most one page and returns when it is full.
			if (m_phase == 1)
			{
				m_phase = 2;
				if (pPageHeaderSection != null)
				{
					// The page header section content
					m_report.m_bindingLayer.UpdateBoundFields(pPageHeaderSection);
					// The page footer section content
					m_report.m_bindingLayer.UpdateBoundFields(pPageFooterSection);
					//cache expression so that they are not evalueated while running page header/footer format/OnStart/OnFinish events
					pageHeaderBindingCache = new ControlValueCache();
					pageHeaderBindingCache.PrepareCache(pPageHeaderSection);
					pageHeaderBindingCache.Update(m_report);
				}
				if (pPageFooterSection != null)
				{
					pageFooterBindingCache = new ControlValueCache();
					pageFooterBindingCache.PrepareCache(pPageFooterSection);
					pageFooterBindingCache.Update(m_report);
				}
			}
			else if (pPageFooterSection != null && m_report.m_bindingLayer != null)
			{
				// avoid update page header
				m_report.m_bindingLayer.UpdateBoundFields(pPageFooterSection, pageFooterBindingCache);
			}

			float pageHeaderHeight = 0;
			float pageFooterHeight = 0;
			if (pPageHeaderSection != null)
				pageHeaderHeight = pPageHeaderSection.Height;

			if (pPageFooterSection != null)
				pageFooterHeight = pPageFooterSection.Height;

			// PageStart may resize the page header or footer. Their new heights go into the backup
			// so that RestoreRects keeps them for the rest of the run.
			m_report.RaisePageStart();

			if (pPageHeaderSection != null && pageHeaderHeight != pPageHeaderSection.Height)
				_sectionHeightsBackup[pPageHeaderSection] = pPageHeaderSection.Height;

			if (pPageFooterSection != null && pageFooterHeight != pPageFooterSection.Height)
				_sectionHeightsBackup[pPageFooterSection] = pPageFooterSection.Height;

			if (IsCancelled)
			{
				m_phase = 99;
				return;
			}

			Section pSection;
			int i;
			// Orientation and margins are checked before anything is placed, because a change
			// resizes the layout surface.
			CheckForOrientationAndMarginsChange();
			// HACK: Some controls could change the section height after any of the group headers has been formatted.
			//       We process group headers here for the sake of group page breaks and text box controls that
			//       return large height after format.
			for (i = 0; i < groupCount; i++)
			{
				pSection = m_sections[(int)groupHeadersStartPos + i];

				// force all script controls to update regardless their visibility
				pSection.RunControlScripts(m_report);

				// Hidden headers that repeat still get Format, so page header and footer
				// conditions that read their controls see current values.
				if (!pSection.IsVisible() && pSection.m_repeatStyle != GrapeCity.ActiveReports.SectionReportModel.RepeatStyle.None)
				{
					// page header/footer can have conditions that depend on the group header controls like text boxes
					pSection.FireFormat(m_report, GetCurrentLocation(pSection));
				}
			}

			// Re-lays out items carried over from the previous page.
			m_pageLayout.ResetRunningNewColumnValues();
			m_pageLayout.ReLayout();
			// If the carried-over items already fill the page, only the page header and footer are
			// added before returning.
			if (m_pageLayout.IsPageFull())
			{
				if (PageAllowsPageHeaderFooter)
				{
					ProcessPageHeaderFooter(false);
				}
				if (m_pageLayout.IsReportHeaderCompleted() && PageAllowsPageHeaderFooter)
				{
					ProcessPageFooter(false);
				}
				m_pageLayout.ReLayout();
				if (IsCancelled)
					m_phase = 99;
				return;
			}

			// 3.5.1 The report header section content
			if (m_phase == 2)
			{
				// The report header is placed once. The phase moves to 3 whether or not it exists.
				if (pReportHeaderSection == null)
				{
					m_phase = 3;
				}
				else
				{
					// _bFormatCompleted is set only while the header is formatted and added, then
					// cleared again.
					pReportHeaderSection.NewIdentity();
					m_report.m_bindingLayer.UpdateBoundFields(pReportHeaderSection); //hack
					FormatSection(pReportHeaderSection);
					pReportHeaderSection._bFormatCompleted = true; //hack
					if (IsCancelled)
					{
						m_phase = 99;
						return;
					}
					m_pageLayout.AddSection(pReportHeaderSection);
					pReportHeaderSection._bFormatCompleted = false; //HACK
					if (IsCancelled)
					{
						m_phase = 99;
						return;
					}

					// end of hack
					m_phase = 3;
					if (m_pageLayout.IsPageFull())
						return;
				}
			}

			// 3.5.2 The page header section content
			//REMARK: in the Week 15 run of the CB, the ProcessPageHeaderFooter call was outside of the if statement
			//It caused page header to be printed on the first page of a sub-report after it has been abandoned by the destination region
			//So, no page header was then printed for the remaining main region.
			if (PageAllowsPageHeaderFooter)
			{
				// The page header is added before the body on every page, and its cache is
				// refreshed afterwards.
				ProcessPageHeaderFooter(true);
				if (pPageHeaderSection != null)
				{
					pageHeaderBindingCache.Update(m_report);
					// avoid update page footer
					if (m_report.m_bindingLayer != null)
						m_report.m_bindingLayer.UpdateBoundFields(pPageHeaderSection, pageHeaderBindingCache);
				}
			}

			if (IsCancelled)
			{
				m_phase = 99;
				return;
			}

			if (m_report.State != SectionReport.ReportState.InProgress)
			{
				m_phase = 99;
				return;
			}

			// True when the body finished with room left on the page, so the report footer phases
			// run on this same page.
			bool readyForFinalChecks = false;
			// 3.5.3 The body content( detail section, group header section and group footer section )
			if (m_phase == 3)
			{
				m_pageLayout.LockProgressiveOutput(false);

				// ProcessPhase3 returns true after it moves the cursor because of a group break,
				// and the loop then resumes at the new section.
				bool bDone = true;
				bool groupFootersDone = false;
				bool hasMoreGroupFooters = false;
				while (bDone)
					bDone = ProcessPhase3(ref groupFootersDone, out hasMoreGroupFooters);

				// When no more group footers are pending, the sections from the cursor onward get
				// fresh identities for the next group.
				if (!hasMoreGroupFooters && m_sections != null)
				{
					int endIndex = m_sections.Count;
					for (int idx = sectionPrintIndex; idx < endIndex; ++idx)
					{
						m_sections[idx].NewIdentity();
					}
				}

				// At end of data with no detail pending, the body is finished once all group
				// footers are done or there are no groups.
				if (m_report.m_dataLayer.EOF && !m_sections.m_bPrintDetailFlag)
				{
					if (groupFootersDone || groupCount == 0)
					{
						// show finalized checks
						m_phase = 4;
						readyForFinalChecks = !m_pageLayout.IsPageFull();
					}
				}

				// A full page with the body unfinished gets its page footer now; the next call
				// continues phase 3.
				if (!readyForFinalChecks && m_pageLayout.IsPageFull())
				{
					ProcessPageFooter(false);
					if (IsCancelled)
						m_phase = 99;
					return;
				}
			}

			// repeat detail section each layout loop if repeat stretch is on
			if ((!readyForFinalChecks && !m_pageLayout.IsPageFull() && m_pageLayout.ContainDetailSections())
					&& !IsGroupFooterExist() && IsRepeatDetailToFill())
			{
				// Repeat-to-fill pads the rest of the page with detail copies only when the page
				// has room, already holds details, and the report has no group footers.
				RepeatDetailToFill();
			}

			// 3.5.4 The report footer section content
			if (m_phase == 4)
			{
				// The report footer's bindings and level-0 totals are updated before Format so its
				// events see final values.
				if (pReportFooterSection != null)
				{
					pReportFooterSection.NewIdentity();
					m_report.m_bindingLayer.UpdateBoundFields(pReportFooterSection);

					// aggregate total level 0
					m_aggregator.ApplyLevel0TotalFields(reportFooterIndex);
					FormatSection(pReportFooterSection);

					if (IsCancelled)
					{
						m_phase = 99;
						return;
					}
					m_pageLayout.AddSection(pReportFooterSection);
					if (IsCancelled)
					{
						m_phase = 99;
						return;
					}
				}

				m_phase = 5;
			}

			// 3.5.5 case end
			if (m_phase == 5)
			{
				// Layout changes made since the last pass are redone before the checks that
				// follow.
				if (m_pageLayout.IsDirty())
					m_pageLayout.ReLayout();

				// If nothing was output at all, NoData fires unless it already has, and phase 99
				// makes RenderPage report Cancelled.
				if (!m_pageLayout.DidWeOutputAnything())
				{
					if (!m_bDidFireNoData)
					{
						m_report.RaiseNoData();
						m_bDidFireNoData = true;
					}

					m_phase = 99; // quit
					return;
				}

				if (IsCancelled)
					m_phase = 99;
				if (m_phase == 99)
					return;

				// Subreports add no page footers of their own, so their page and grand totals are
				// committed here at the end.
				if (IsSubReport)
				{
					FixUpPageTotals();
					m_aggregator.ResetPageTotals();
					FixUpGrandTotals();
					m_report.LockShape(false);
				}

				if (PageAllowsPageHeaderFooter)
				{
					// or page footer
					ProcessPageFooter(false);
				}

				if (IsSubReport)
				{
					m_report.m_dataLayer.Close();
					m_report.LockShape(false);
				}

				if (IsCancelled)
					m_phase = 99;
				if (m_phase == 99)
					return;

				// Every group's subtotals are committed before the final phase.
				for (int nIndex = 0; nIndex < groupCount; nIndex++)
					FixUpGroupTotals(nIndex);

				m_phase = 6;
				return;
			}
			else if (PageAllowsPageHeaderFooter)
			{
				// or page footer
				ProcessPageFooter(false);
			}

			if (IsCancelled)
				m_phase = 99;
			if (m_phase == 99)
				return;
		} // ProcessPageTillFull

		/// <summary>
		///  Helper for ProcessPageTillFull
		/// </summary>
		/// <param name="groupFootersDone"></param>
		/// <param name="readyForFinalChecks"></param>
		/// <returns></returns>
		private bool ProcessPhase3(ref bool groupFootersDone, out bool readyForFinalChecks)
		{
			// Repeats ProcessSectionPhase3 on the section at the cursor until the page is full. It
			// returns true when that call moved the cursor because of a group break, and false
			// when the page is full, the body finished, or the report was cancelled.
			bool subFlag = false;
			readyForFinalChecks = false;
			while (!m_pageLayout.IsPageFull())
			{
				Section section = this.m_sections[sectionPrintIndex];

				if (ProcessSectionPhase3(section, ref groupFootersDone, out readyForFinalChecks))
					return true;

				if (readyForFinalChecks)
					return false;

				if (IsCancelled)
					break;
			}
			return subFlag;
		}

		private bool ProcessSectionPhase3(Section section, ref bool groupFootersDone, out bool readyForFinalChecks)
		{
			readyForFinalChecks = false;
			section.NewIdentity();

			// Group footers are not rebound here because they were bound with the group's last row
			// before the next fetch. The page header keeps its own cache.
			SectionType sectType = section.Type;

			// Skip the Group footer, as they should skip the CGrpNRFEntry step
			if (!section._bFormatCompleted)
			{
				// Update bound fields before processing sections so that SubReports inside the sections are able to get the correct values.
				if (sectType != SectionType.GroupFooter && sectType != SectionType.PageHeader)
					m_report.m_bindingLayer.UpdateBoundFields(section);

				if (sectType != SectionType.Detail)
					PreProcessSectionPhase3(section, sectType);
			}

			bool needBreak = false;
			if (sectType == SectionType.Detail && PreProcessDetailPhase3(section, out readyForFinalChecks, out needBreak))
				return true;


			if ((readyForFinalChecks || needBreak))
				return false;

			if (IsCancelled)
			{
				m_phase = 99;
				return false;
			}

			// otherwise a blank page region is output when repeatToFill is enabled.
			if (sectType == SectionType.GroupFooter && IsRepeatDetailToFill())
				RepeatDetailToFill(section.Height);

			// The repeat-to-fill call just before this pads details while leaving room for the
			// group footer about to be added.
			m_pageLayout.AddSection(section);
			// After adding detail to cache, reset ---- and desc and new identity to false
			section._bFormatCompleted = false;

			if (IsCancelled)
			{
				m_phase = 99;
				return false;
			}
			if (m_report.State != SectionReport.ReportState.InProgress)
			{
				m_phase = 99;
				return false;
			}

			// Cursor moves: a header caches its group value and steps to the next section; a
			// detail fetches the next record; a footer runs ProcessGroupFooterPhase3.
			switch (sectType)
			{
				case SectionType.GroupHeader:
					m_report.m_bindingLayer.CacheGroupValue(sectionPrintIndex);
					sectionPrintIndex++;
					break;
				case SectionType.Detail:
					if (ProcessDetailPhase3(out readyForFinalChecks))
						return true;
					if (readyForFinalChecks)
						return false;
					break;
				case SectionType.GroupFooter:
					readyForFinalChecks = ProcessGroupFooterPhase3();
					groupFootersDone |= readyForFinalChecks;
					break;
			}

			return false;
		}

		/// <summary>
		/// Subreport bindings are refreshed both before and after Format, because Format handlers
		/// may change the subreports' data sources.
		/// </summary>
		private void PreProcessSectionPhase3(Section section, SectionType sectType)
		{
			m_aggregator.ApplyLevel0TotalFields(sectionPrintIndex);
			section.m_bIsRepeating = false;
			if (sectType != SectionType.GroupFooter)
				m_report.m_bindingLayer.UpdateBoundSubReports(section);
			FormatSection(section);
			// recalculate bindings after formatting as data sources for sub reports may be controlled via format events
			// and should be initialized BEFORE sub report datasets are evaluated/committed
			if (sectType != SectionType.GroupFooter)
				m_report.m_bindingLayer.UpdateBoundSubReports(section);

			section._bFormatCompleted = true;
		}


		/// <summary>
		/// Before Format, a group break left by the previous fetch moves the cursor toward the
		/// footers without printing the detail. Otherwise the row's totals are added and the detail
		/// is formatted. If a break is seen only after Format, those totals are undone and delayed.
		/// At end of data the group footers are bound and continueLoop is set.
		/// </summary>
		private bool PreProcessDetailPhase3(Section section, out bool readyForFinalChecks, out bool continueLoop)
		{
			continueLoop = false;
			var i = 0;
			readyForFinalChecks = false;
			if (!section._bFormatCompleted)
			{
				for (i = 0; i < groupCount; i++)
				{
					if (m_report.m_bindingLayer.HasGroupValueChanged(groupHeadersStartPos + i))
					{
						if (!IsGroupFooterExist() && IsRepeatDetailToFill())
							RepeatDetailToFill();

						sectionPrintIndex++;
						return true;
					}
				}

				if (!m_report.m_dataLayer.NoRecordsAvail)
				{
					m_report.m_bindingLayer.RSUpdateTotals(section, m_aggregator.Totals);
				}

				m_sections.m_bPrintDetailFlag = false;
				PreProcessSectionPhase3(section, SectionType.Detail);

				for (var jlendex = 0; jlendex < groupCount; jlendex++)
				{
					if (m_report.m_bindingLayer.HasGroupValueChanged(groupHeadersStartPos + jlendex))
					{
						if (!m_report.m_dataLayer.NoRecordsAvail)
						{
							m_report.m_bindingLayer.RSUndoUpdateTotals(section, m_aggregator.Totals);
							// The undone totals are applied again when this already-formatted
							// detail comes back, in the else-if branch below.
							section.m_bUpdateTotalsDelayed = true;
						}

						if (i != jlendex)
						{
							m_aggregator.ApplyLevel0TotalFields(sectionPrintIndex, jlendex);
						}
						// Moves the cursor past the detail to the first group footer.
						sectionPrintIndex++;
						return true;
					}
				}
			}
			else if (section.m_bUpdateTotalsDelayed)
			{
				section.m_bUpdateTotalsDelayed = false;
				m_report.m_bindingLayer.RSUpdateTotals(section, m_aggregator.Totals);
			}

			if (m_report.m_dataLayer.EOF && !m_sections.m_bPrintDetailFlag)
			{
				if (groupCount == 0)
				{
					readyForFinalChecks = true;
					return false;
				}
				for (i = 0; i < groupCount; ++i)
				{
					Section pSection = m_sections[groupFootersStartPos + i];
					m_report.m_bindingLayer.UpdateBoundFields(pSection);
					m_report.m_bindingLayer.UpdateBoundSubReports(pSection);
					pSection.RunControlScripts(m_report);
				}
				sectionPrintIndex++;
				continueLoop = true;
			}
			return false;
		}


		/// <summary>
		/// The group footers are bound with the current row before the next fetch, so they show the
		/// group's last record.
		/// </summary>
		private bool ProcessDetailPhase3(out bool readyForFinalChecks)
		{
			readyForFinalChecks = false;

			for (int i = 0; i < groupCount; ++i)
			{
				Section pSection = m_sections[groupFootersStartPos + i];
				m_report.m_bindingLayer.UpdateBoundFields(pSection);
				m_report.m_bindingLayer.UpdateBoundSubReports(pSection);
				pSection.RunControlScripts(m_report);
			}

			// fix subreport HasData
			if (pageHeaderBindingCache != null)
				pageHeaderBindingCache.Update(m_report);

			if (pageFooterBindingCache != null)
				pageFooterBindingCache.Update(m_report);

			// Single Pass
			if ((m_report.m_layoutAction & LayoutAction.Layout) == 0) // Leave out once we get the detail section
				return false;

			// Without a Layout bit in the layout action, the method returns before this fetch and
			// the next pass processes the detail again with the same record.
			bool canFetchNextRow = GetNextRecord(null, null);
			if (canFetchNextRow == false)
			{
				if (!m_sections.m_bPrintDetailFlag)
				{
					if (!IsGroupFooterExist() && IsRepeatDetailToFill())
						RepeatDetailToFill();

					if (groupCount == 0)
					{
						readyForFinalChecks = true;
						return false;
					}
					sectionPrintIndex++;
					return true;
				}
			}
			else
			{
				// Group values are taken from the new row, so the next detail pass can detect a
				// group break.
				for (int nGroup = 0; nGroup < groupCount; ++nGroup)
				{
					m_report.m_bindingLayer.UpdateGroupValue(groupHeadersStartPos + nGroup);
				}
			}
			return false;
		}

		/// <summary>
		/// Works out which group this footer closes from its position. With groupCount 2 and
		/// footers starting at 5, index 5 gives group 1 and index 6 gives group 0. It commits that
		/// group's subtotals, then either moves to the next footer or jumps back to the header of
		/// the same group.
		/// </summary>
		private bool ProcessGroupFooterPhase3()
		{
			int nGroup = groupCount - (sectionPrintIndex - this.groupFootersStartPos) - 1;
			FixUpGroupTotals(nGroup);

			// At the last footer with no data left, the body is complete and phase 4 starts.
			if ((sectionPrintIndex - this.groupFootersStartPos) == (groupCount - 1))
			{
				//all group footers were printed, detail and g.footers could not push to the next page in whole
				if (m_report.m_dataLayer.EOF && !m_sections.m_bPrintDetailFlag)
				{
					m_phase = 4;
					return true;
				}
			}

			m_aggregator.ResetGroupTotals(nGroup);

			int groupBreak;

			// Only the groups outside this one are checked. At index 5 with detailPos 4 and
			// groupCount 2, the limit is 1, so only group 0 is checked. A change there means the
			// outer group also ends, so the next footer follows.
			for (groupBreak = 0; groupBreak < groupCount - (sectionPrintIndex - detailPos - 1) - 1; groupBreak++)
			{
				if (m_report.m_bindingLayer.HasGroupValueChanged(groupHeadersStartPos + groupBreak))
				{
					sectionPrintIndex++;
					return false;
				}
			}

			// At end of data the footers run in sequence; otherwise the cursor returns to this
			// group's header to start its next group. At index 5 that is groupHeadersStartPos+1.
			if (m_report.m_dataLayer.EOF && !m_sections.m_bPrintDetailFlag)
				sectionPrintIndex++;
			else
				sectionPrintIndex = groupHeadersStartPos + nGroup;
			return false;
		}

		/// <summary>
		/// Applies only to top-level reports. Landscape is taken from the printer service, falling
		/// back to the page settings if the service throws. When the orientation or margins differ
		/// from m_page, the boundaries and the layout surface are recomputed and m_page is updated.
		/// </summary>
		private void CheckForOrientationAndMarginsChange()
		{
			if (IsSubReport)
				return;

			bool isLandscape;
			try
			{
				isLandscape = m_report.PrinterService.IsLandscape(m_report.PageSettings);
			}
			catch
			{
				isLandscape = m_report.PageSettings.Orientation == PageOrientation.Landscape;
			}
			m_report.PrinterPageSettings = new PrinterPageSettings(isLandscape, m_report.PrinterPageSettings.PaperWidth, m_report.PrinterPageSettings.PaperHeight);

			PageOrientation newOrientation = m_report.PrinterPageSettings.IsLandscape ? PageOrientation.Landscape : (PageOrientation)(-1);
			Margins margins = m_report.GetCurrentPageMargins();
			if (m_curOrientation != newOrientation || !margins.Equals(m_report.m_page.Margins))
			{
				_baseWidth = m_report.PrintWidth;
				m_report.CalcBoundaries();
				RectangleF destRect = m_report.PageRect;
				// The surface is at least BaseWidth wide. Example: PageRect from 1 to 7.5 with
				// BaseWidth 8 gives width max(7.5, 9) - 1 = 8.
				destRect.Width = Math.Max(m_report.PageRect.Right, m_report.PageRect.Left + _baseWidth) - destRect.Left;
				m_pageLayout.SetSurface(m_report.m_page, destRect.Left, destRect.Top, destRect.Right, destRect.Bottom);
				m_report.m_page.Orientation = newOrientation;
				m_report.m_page.Width = m_report.CanvasSize.Width;
				m_report.m_page.Height = m_report.CanvasSize.Height;
				m_report.m_page.Margins.Left = margins.Left;
				m_report.m_page.Margins.Right = margins.Right;
				m_report.m_page.Margins.Top = margins.Top;
				m_report.m_page.Margins.Bottom = margins.Bottom;
				m_curOrientation = newOrientation;
			}
		}

		private bool PageAllowsPageHeaderFooter
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the last Detail-typed section. The cast yields null when that section is not a
		/// Detail.
		/// </summary>
		private Detail GetDetailSection()
		{
			Section detailSection = null;
			foreach (Section section in m_sections)
			{
				if (section.Type == SectionType.Detail)
				{
					detailSection = section;
				}
			}
			return detailSection as Detail;
		}

		private bool IsGroupFooterExist()
		{
			foreach (Section section in m_sections)
			{
				if (section.Type == SectionType.GroupFooter)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Validates the repeat-to-fill settings on every call and throws when repeat-to-fill is
		/// combined with an active page break, subreports, NewPage or NewColumn. It dereferences
		/// the detail section, so a report without one throws NullReferenceException.
		/// </summary>
		private bool IsRepeatDetailToFill()
		{
			Detail detailSection = this.GetDetailSection();
			if (detailSection.RepeatToFill)
			{
				//Check for layout limitations
				if (detailSection.HasActivePageBreak())
				{
					throw new Exception(Resources.RepeatToFill_EnabledPageBreak);
				}
				if (detailSection.HasSubReports())
				{
					throw new Exception(Resources.RepeatToFill_SubReport);
				}
				if (detailSection.NewPage != NewPage.None)
				{
					throw new Exception(Resources.RepeatToFill_Newpage);
				}
				if (detailSection.NewColumn != NewColumn.None)
				{
					throw new Exception(Resources.RepeatToFill_NewColumn);
				}
			}
			return detailSection.RepeatToFill;
		}

		private void RepeatDetailToFill()
		{
			this.RepeatDetailToFill(0.0f);
		}

		private void RestoreControlsDataOnDetail()
		{
			Detail detailSection = this.GetDetailSection();
			detailSection.RestoreDataAfterRepeatDetails();
		}

		/// <summary>
		/// Formats the detail again and adds copies while each copy fits in the space left minus
		/// GFHeight, up to 1000 iterations. Example: space 3, GFHeight 0.5 and detail height 1 add
		/// copies at 2.5 and 1.5. At 0.5 nothing fits, the space stays the same, and the loop
		/// breaks after two copies.
		/// </summary>
		private void RepeatDetailToFill(float GFHeight)
		{
			Detail detailSection = this.GetDetailSection();
			if (detailSection != null)
			{
				m_pageLayout.m_repeatDetailFilled = false;
				detailSection._isRepeated = true;
				int i = 0;
				bool active = true;
				while (active && IsRepeatDetailToFill())
				{
					i++;
					detailSection.NewIdentity();
					FormatSection(detailSection);
					float sectionHeightOnDetail = m_pageLayout.SpaceLeft() - GFHeight;
					active = detailSection.Height < sectionHeightOnDetail && i < 1000;

					if (active)
					{
						detailSection._bFormatCompleted = true;
						this.m_pageLayout.AddSection(detailSection);
						detailSection._bFormatCompleted = false;
					}
					// If the space left did not shrink during this pass, nothing more can be
					// placed, so the loop stops.
					float spaceLeft = m_pageLayout.SpaceLeft() - GFHeight;
					if (sectionHeightOnDetail - spaceLeft < Epsilon)
						break;
				}
				detailSection._isRepeated = false;
				m_pageLayout.m_repeatDetailFilled = true;
			}
		}

		/// <summary>
		/// Applies only to top-level reports. It flex sizes the visible footer (only when growth is
		/// allowed) and the header, and checks their combined height against the page. The page
		/// header is added once the report header is done and either no report header exists, phase
		/// 3 or later has begun, or enough space remains. The footer's height is then reserved.
		/// </summary>
		private void ProcessPageHeaderFooter(bool bAllowGrowth)
		{
			if (!IsSubReport)
			{
				// Collect total height of these sections.
				float fLayoutHeight = 0;
				if (pPageFooterSection != null)
				{
					if (pPageFooterSection.IsVisible())
					{
						RestoreRects(pPageFooterSection);
						if (bAllowGrowth)
							ProcessFlexSize(pageFooterIndex);
						fLayoutHeight += pPageFooterSection.Height;
					}
				}
				if (pPageHeaderSection != null)
				{
					if (pPageHeaderSection.IsVisible())
					{
						ProcessFlexSize(pageHeaderIndex);
						fLayoutHeight += pPageHeaderSection.Height;
					}
				}

				// Example: with a destination height of 10, a header of 1 and a footer of 9, the
				// combined 10 fills the page and the report is rejected as invalid.
				if (fLayoutHeight >= m_pageLayout.GetDestinationRect().Height)
					throw new ReportException(Resources.ProcessReportException2) { ErrorCode = ReportProcessingError.InvalidReport };

				if (m_pageLayout.IsReportHeaderCompleted())
				{
					if (pReportHeaderSection == null || m_phase > 2 || m_pageLayout.SpaceLeft() > fLayoutHeight)
					{
						if ((pPageHeaderSection != null))
						{
							pPageHeaderSection.NewIdentity();
							if (!m_report.m_dataLayer.EOF)
							{
								m_report.m_bindingLayer.UpdateBoundFields(pPageHeaderSection);
							}
							m_aggregator.ApplyLevel0TotalFields(pageHeaderIndex);
							FormatSection(pPageHeaderSection);

							if (bAllowGrowth)
								ProcessFlexSize(pageHeaderIndex);
							pPageHeaderSection._bFormatCompleted = true;
							if (IsCancelled)
							{
								m_pageLayout.SetPageFooterReserve(0);
								return;
							}
							m_pageLayout.ResetIncrementalLayout();
							m_pageLayout.AddSection(pPageHeaderSection);
							pPageHeaderSection._bFormatCompleted = false;
							if (IsCancelled)
							{
								m_pageLayout.SetPageFooterReserve(0);
								return;
							}

							if (pPageFooterSection != null)
							{
								// Reserves the footer's height so the body stops short of it.
								m_pageLayout.SetPageFooterReserve(pPageFooterSection.IsVisible() ? pPageFooterSection.Height : 0);
							}
						}
					}
				}
			}
		}

		private void ProcessPageFooter(bool bAllowGrowth)
		{
			if (pPageFooterSection == null)
				return;

			int nIndex;
			if (IsSubReport)
				return;

			// A page footer already present in the layout list is not added a second time.
			for (nIndex = m_pageLayout.GetListCount() - 1; nIndex >= 0; nIndex--)
			{
				if (m_pageLayout.GetItem(nIndex).m_sectType == SectionType.PageFooter)
					return;
			}

			pPageFooterSection.NewIdentity();

			// Page totals are released for the details placed on this page before the footer is
			// formatted.
			m_aggregator.UnQueuePageTotals(m_pageLayout.GetDetailCountForTotals());

			m_aggregator.ApplyLevel0TotalFields(pageFooterIndex);

			FormatSection(pPageFooterSection);

			// The footer is flex sized but its height is put back unless growth is allowed.
			float savedHeight = pPageFooterSection.Height;
			ProcessFlexSize(pageFooterIndex);
			if (!bAllowGrowth)
				pPageFooterSection.Height = savedHeight;

			if (IsCancelled)
				return;

			m_pageLayout.AddSection(pPageFooterSection);

			if (pPageFooterSection.IsVisible())
				m_pageLayout.SetPageFooterReserve(pPageFooterSection.Height);
		}

		#endregion // Render Helpers

		#region Fix ups
		/// <summary>
		/// Tracks a laid-out item whose summary values are not yet known. groupIncomplete and
		/// pageCountIncomplete are bitmasks by group index, with groups 0 and below sharing bit 0;
		/// the byte fields are 0/1 flags. The entry can be output once every flag is clear.
		/// </summary>
		internal class FixUpEntry
		{
			public uint groupIncomplete;
			public uint pageCountIncomplete;
			public byte reportIncomplete;
			public byte pageIncomplete;
			public byte pageCountRunningIncomplete;
			/// <summary>
			/// Saved output region so that OutputFixup can redraw the item in place later.
			/// </summary>
			public PageLayout.PageRegion region;	// mini report environment
			public int sectionIndex;
			public PageLayout.LayoutItem m_item;
			public bool m_bTemp;

			public FixUpEntry()
			{
				m_item = null;
				m_bTemp = false;
			}

			public bool IsComplete
			{
				get
				{
					return pageCountIncomplete == 0 && pageCountRunningIncomplete == 0 && groupIncomplete == 0 && reportIncomplete == 0 && pageIncomplete == 0;
				}
			}
		}
		/// <summary>
		/// A non-temporary call reuses an existing entry for the same item, promoting it from
		/// temporary, updating its region and registering the page as delayed. Otherwise a new
		/// entry is made, the section data is backed up once per item, and its flags are set from
		/// the section's totals. Example: a SubTotal for group 2 plus a PageTotal gives
		/// groupIncomplete 4 and pageIncomplete 1.
		/// </summary>
		internal FixUpEntry AddFixUp(bool bTemp, PageLayout.LayoutItem pItem, PageLayout.PageRegion pRegion)
		{
			if (m_fixups == null)
				m_fixups = new List<FixUpEntry>();

			FixUpEntry pFixUp;

			if (!bTemp)
			{
				// First search the list to see if this piece is already there.
				int nIndex;
				int nCount = m_fixups.Count;
				for (nIndex = 0; nIndex < nCount; nIndex++)
				{
					var fixUpInfo = m_fixups[nIndex];
					PageLayout.LayoutItem pThis = fixUpInfo.m_item;
					if (pItem == pThis)
						break;
				}

				if (nIndex != nCount)
				{
					pFixUp = m_fixups[nIndex];
					pFixUp.m_bTemp = false;
					pFixUp.region = pRegion;
					// Subreport pages are registered with the parent report's delayed-page list,
					// since the parent owns the document pages.
					if (IsSubReport)
						((SectionReport)m_parentReport).delayedPages.AddFixUp(pRegion.m_page);
					else
						m_report.delayedPages.AddFixUp(pRegion.m_page);
					return pFixUp;
				}
			}

			int nPos = m_sections.IndexOf(pItem.pSection);
			pFixUp = new FixUpEntry();
			pFixUp.m_bTemp = bTemp;
			pFixUp.groupIncomplete = 0;
			pFixUp.pageCountIncomplete = 0;
			pFixUp.pageCountRunningIncomplete = 0;
			pFixUp.pageIncomplete = 0;
			pFixUp.reportIncomplete = 0;
			pFixUp.m_item = pItem;
			pFixUp.region = pRegion;
			pFixUp.sectionIndex = nPos;
			Section pSection = pItem.pSection;

			// The section data is backed up only once per item, so later fix-ups restore the
			// values the item had when it was laid out.
			if (pItem.m_bSaved == false)
			{
				pItem.m_SectionData = pSection.BackupData();
				pItem.m_bSaved = true;
			}

			// Scan the max number of summaries
			if (pSection.m_totalsInfo == null)
				pSection.m_totalsInfo = new ArrayList();
			int count = pSection.m_totalsInfo.Count;
			for (nPos = 0; nPos < count; nPos++)
			{
				TotalsManager.TotalItem ti = (TotalsManager.TotalItem)pSection.m_totalsInfo[nPos];
				SummaryType st = ti.TotalType;
				if (st == SummaryType.GrandTotal)
				{
					pFixUp.reportIncomplete = 1;
				}
				else if (st == SummaryType.SubTotal)
				{
					if (ti.groupIndex > 0)
						pFixUp.groupIncomplete |= 1U << ti.groupIndex;
					else
						pFixUp.groupIncomplete |= 1U;
				}
				else if (st == SummaryType.PageTotal)
				{
					pFixUp.pageIncomplete = 1;
				}
				else if (st == SummaryType.PageCount)
				{
					// A running page count is flagged only for the first piece of an item, where
					// m_splitStart is 0 or -1.
					if (ti.Running != 0)
					{
						if (pItem.m_splitStart == 0 || pItem.m_splitStart == -1)
							pFixUp.pageCountRunningIncomplete = 1;
					}
					else if (ti.groupIndex != -1)
					{
						if (ti.groupIndex > 0)
							pFixUp.pageCountIncomplete |= 1U << ti.groupIndex;
						else
							pFixUp.pageCountIncomplete |= 1U;
					}
					else
					{
						pFixUp.reportIncomplete = 1;
					}
				}
			}
			if (!bTemp)
			{
				if (IsSubReport)
					((SectionReport)m_parentReport).delayedPages.AddFixUp(pRegion.m_page);
				else
					m_report.delayedPages.AddFixUp(pRegion.m_page);
			}

			m_fixups.Add(pFixUp);
			return pFixUp;
		}

		/// <summary>
		/// Handles entries whose item is ready or already output, and whose instance ID is not
		/// after instanceID, or that are page footers. It restores each entry's saved data, commits
		/// its page counts, and clears the running flag or the group bit. A complete entry is
		/// resaved (temporary) or output, then removed; an incomplete one is resaved. The current
		/// section data is restored afterwards.
		/// </summary>
		public void FixupGroupPageCounts(uint instanceID, int groupIndex, bool bRunning)
		{
			if (m_fixups == null)
				return;

			int nCount = m_fixups.Count;
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				FixUpEntry pFixup = m_fixups[nIndex];
				if (pFixup.m_item.m_bReadyForOutput || pFixup.m_item.m_bOutputCompleted)
				{
					if (pFixup.pageCountRunningIncomplete != 0 && bRunning)
					{
						if (pFixup.m_item.m_instanceID <= instanceID || pFixup.m_item.m_sectType == SectionType.PageFooter)
						{
							Section pSection = m_sections[pFixup.sectionIndex];
							PageLayout.SectionDataBackup data = pSection.BackupData();
							pSection.RestoreData(pFixup.m_item.m_SectionData);
							if (pSection.m_bNeedsFixUp)
							{
								if (pFixup.pageCountRunningIncomplete != 0)
								{
									CommitPageCounts(pSection.m_totalsInfo, true);
								}
							}
							pFixup.pageCountRunningIncomplete = 0;
							if (pFixup.IsComplete)
							{
								if (pFixup.m_bTemp)
								{
									pSection.m_bNeedsFixUp = false;
									pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
								}
								else
								{
									OutputFixup(pFixup);
								}
								// Decrementing nIndex and nCount after RemoveAt makes the loop
								// look at the entry that moved into this slot.
								m_fixups.RemoveAt(nIndex);
								nCount--;
								nIndex--;
							}
							else
							{
								pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
							}
							pSection.RestoreData(data);
						}
					}

					// A group page count is committed only when the group's bit is set in
					// pageCountIncomplete.
					if (!bRunning)
					{
						long groupBit = 1;
						if (groupIndex > 0)
						{
							groupBit <<= groupIndex;
						}

						if ((pFixup.pageCountIncomplete & groupBit) != 0)
						{
							if (pFixup.m_item.m_instanceID <= instanceID || pFixup.m_item.m_sectType == SectionType.PageFooter)
							{
								Section pSection = m_sections[pFixup.sectionIndex];
								PageLayout.SectionDataBackup data = pSection.BackupData();
								pSection.RestoreData(pFixup.m_item.m_SectionData);
								if (pSection.m_bNeedsFixUp)
								{
									if ((pFixup.pageCountIncomplete & groupBit) != 0)
									{
										CommitPageCounts(pSection.m_totalsInfo, false);
									}
								}
								pFixup.pageCountIncomplete &= ~(uint)groupBit;
								if (pFixup.IsComplete)
								{
									if (pFixup.m_bTemp)
									{
										pSection.m_bNeedsFixUp = false;
										pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
									}
									else
									{
										OutputFixup(pFixup);
									}
									m_fixups.RemoveAt(nIndex);
									nCount--;
									nIndex--;
								}
								else
								{
									pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
								}
								pSection.RestoreData(data);
							}
						}
					}
				}
			}
		} // FixupGroupPageCounts

		/// <summary>
		/// Commits the SubTotal values of groupIndex into every entry that still waits on that
		/// group. The section's live data is swapped out, the saved data committed and resaved, and
		/// the live data restored, so the current layout is not disturbed.
		/// </summary>
		public void FixUpGroupTotals(int groupIndex)
		{
			if (m_fixups == null)
				return;

			long groupBit = 1;
			if (groupIndex > 0)
			{
				groupBit <<= groupIndex;
			}

			int nCount = m_fixups.Count;
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				FixUpEntry pFixup = m_fixups[nIndex];
				if ((pFixup.groupIncomplete & groupBit) != 0)
				{
					Section pSection = m_sections[pFixup.sectionIndex];
					PageLayout.SectionDataBackup data = pSection.BackupData();
					pSection.RestoreData(pFixup.m_item.m_SectionData);


					var skipCommit = false;
					// A repeated header piece of style OnPageIncludeNoDetail skips the commit when
					// another instance of the same group's header is in the layout list.
					if (pFixup.m_item.bRepeatPiece && pFixup.m_item.m_repStyle == RepeatStyle.OnPageIncludeNoDetail)
					{
						//group header has already been printed, skip the CommitTotalArray
						var count = m_pageLayout.GetListCount();
						int i;
						for (i = 0; i < count; ++i)
						{
							if (m_pageLayout.GetItem(i).m_sectType == SectionType.GroupHeader
								&& m_pageLayout.GetItem(i).m_instanceID != pFixup.m_item.m_instanceID
								&& m_pageLayout.GetItem(i).pSection.m_groupIndex == pFixup.m_item.pSection.m_groupIndex)
								break;
						}
						if (i != count)
							skipCommit = true;
					}

					if (!skipCommit)
						CommitTotalArray(pSection.m_totalsInfo, SummaryType.SubTotal, groupIndex);

					pFixup.groupIncomplete &= ~(uint)groupBit;
					if (pFixup.IsComplete)
					{
						if (pFixup.m_bTemp)
						{
							pSection.m_bNeedsFixUp = false;
							pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
						}
						else
						{
							OutputFixup(pFixup);
							// Items that are not the last piece keep their resaved data because
							// later column pieces are output from it.
							if (!pFixup.m_item.m_bLastPiece)
							{
								// Multi column items will resave if they need ourput.
								pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
							}
						}
						m_fixups.RemoveAt(nIndex);
						nCount--;
						nIndex--;
					}
					else
					{
						pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
					}
					pSection.RestoreData(data);
				}
			}
		}
		/// <summary>
		/// Runs on every remaining entry regardless of its flags. Each entry commits report-level
		/// page counts and grand totals, then is resaved (temporary) or output, and removed. The
		/// list is empty afterwards.
		/// </summary>
		public void FixUpGrandTotals()
		{
			if (m_fixups == null)
				return;

			int nCount = m_fixups.Count;
			int nIndex;
			for (nIndex = 0; nIndex < nCount; nIndex++)
			{
				FixUpEntry pFixup = m_fixups[nIndex];
				Section pSection = m_sections[pFixup.sectionIndex];
				if (pFixup.m_item.m_SectionData != null)
				{
					pSection.RestoreData(pFixup.m_item.m_SectionData);
				}
				CommitTotalArray(pSection.m_totalsInfo, SummaryType.PageCount);
				CommitTotalArray(pSection.m_totalsInfo, SummaryType.GrandTotal);
				if (pFixup.m_bTemp)
				{
					pSection.m_bNeedsFixUp = false;
					pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
				}
				else
				{
					OutputFixup(pFixup);
				}
				m_fixups.RemoveAt(nIndex);
				nCount--;
				nIndex--;
			}
		}

		/// <summary>
		/// Redraws a completed item into its saved region. Temporary entries and items whose layout
		/// action lacks Render are skipped. BeforePrint fires only for a first piece or a section
		/// with subreports, and AfterPrint and subreport cleanup only for the last piece. The page
		/// then leaves the delayed list.
		/// </summary>
		private void OutputFixup(FixUpEntry ptr)
		{
			PageLayout.LayoutItem pItem = ptr.m_item;
			if ((pItem.m_la & LayoutAction.Render) == 0)
				return;

			if (ptr.m_bTemp)
				return;

			Section pSection = pItem.pSection;

			m_report.SetTOCActiveSection(pSection);
			if (pItem.m_splitStart == 0 || pSection.HasSubReports())
				BeforePrintSection(pSection, ptr.region);

			pSection.Render(ptr.region, this.m_pageLayout.DrawingLog);

			ptr.region.m_page.RefreshPageInTheCache();

			if (pSection.HasSubReports())
			{
				PageLayout.SubReportRenderArgs data;

				data = default(PageLayout.SubReportRenderArgs);
				data.m_execID = pItem.m_instanceID;
				data.m_execID2 = pItem.m_uniqueID;
				data.m_page = ptr.region.m_page;
				data.m_splitPos = pItem.m_splitStart;
				data.m_targetRect = m_pageLayout.GetDestinationRect();
				// The subreport target keeps the destination's vertical extent. Its X and width
				// come from the region, its top is offset by the item's render Y, and its height
				// is the piece's split range.
				data.m_targetRect.X = ptr.region.outRect.X;
				data.m_targetRect.Width = ptr.region.outRect.Width;
				data.m_targetRect.Y += pItem.m_renderRect.Y;
				data.m_targetRect.Height = pItem.m_splitRange;
				data.m_bParentAtStartOfPage = true;
				data.m_fromFixUp = true;
				pSection.SR_Render(data);
			}

			if (pItem.m_bLastPiece)
			{
				if (pSection.HasSubReports())
					pSection.SR_Cleanup(pItem.m_instanceID);
				AfterPrintSection(pSection, ptr.region);
			}

			if (IsSubReport)
				((SectionReport)m_parentReport).delayedPages.RemoveFixUp(ptr.region.m_page);
			else
				m_report.delayedPages.RemoveFixUp(ptr.region.m_page);
		}

		/// <summary>
		/// Commits PageTotal values into every entry flagged pageIncomplete, using the same
		/// restore, commit, resave or output, and restore sequence as the group fix-up.
		/// </summary>
		public void FixUpPageTotals()
		{
			if (m_fixups == null)
				return;

			int nCount = m_fixups.Count;
			int nIndex;
			for (nIndex = 0; nIndex < nCount; nIndex++)
			{
				FixUpEntry pFixup = m_fixups[nIndex];

				if (pFixup.pageIncomplete != 0)
				{
					Section pSection = m_sections[pFixup.sectionIndex];

					PageLayout.SectionDataBackup data = pSection.BackupData();

					pSection.RestoreData(pFixup.m_item.m_SectionData);
					CommitTotalArray(pSection.m_totalsInfo, SummaryType.PageTotal);
					pFixup.pageIncomplete = 0;
					if (pFixup.IsComplete)
					{
						if (pFixup.m_bTemp)
						{
							pSection.m_bNeedsFixUp = false;
							pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
						}
						else
						{
							OutputFixup(pFixup);
						}
						m_fixups.RemoveAt(nIndex);
						nCount--;
						nIndex--;
					}
					else
					{
						pFixup.m_item.m_SectionData = pSection.ResaveData(pFixup.m_item.m_SectionData);
					}
					pSection.RestoreData(data);
				}
			}
		}

		/// <summary>
		/// Group page count = running page number - groupPageCounters[group] + 1; for example page
		/// 7 with a counter of 5 gives 3. Running counts are written only when bRunning is true,
		/// and the others only when it is false. A report-level count is the running page number +
		/// 1 and goes to ReportInfo as the N value.
		/// </summary>
		private void CommitPageCounts(IList totalArray, bool bRunning)
		{
			if (totalArray == null)
				return;
			TotalsManager.TotalItem ti;
			int nCount = totalArray.Count;
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				ti = (TotalsManager.TotalItem)totalArray[nIndex];
				if (ti.TotalType == SummaryType.PageCount)
				{
					if (ti.groupIndex != -1)
					{
						if (bRunning && ti.Running != 0)
						{
							double val = (double)(m_report.GetRunningPageNo() - groupPageCounters[ti.groupIndex] + 1);
							((IRenderableControl)ti.Control).SetDefaultBoundValue(val);
						}
						else if (!bRunning && ti.Running == 0)
						{
							double val = (double)(m_report.GetRunningPageNo() - groupPageCounters[ti.groupIndex] + 1);
							var controlInfo = ti.Control as ReportInfo;
							if (controlInfo != null)
								controlInfo.SetPageMValue(val);
							else
								((IRenderableControl)ti.Control).SetDefaultBoundValue(val);
						}
					}
					else
					{
						var val = (double)(m_report.GetRunningPageNo()+1);
						var controlInfo = ti.Control as ReportInfo;
						if (controlInfo != null)
							controlInfo.SetPageNValue(val);
						else
							((IRenderableControl)ti.Control).SetDefaultBoundValue(val);
					}
				}
			}
		}

		private void CommitTotalArray(IList totalArray, SummaryType type)
		{
			CommitTotalArray(totalArray, type, -1);
		}

		/// <summary>
		/// For SubTotal only items of group gIndex are committed. A GrandTotal commit also writes
		/// report-level PageCount items as the running page number, while group page counts are
		/// skipped. Every other item receives its evaluated total, and ReportInfo controls get it
		/// as the M value.
		/// </summary>
		private void CommitTotalArray(IList totalArray, SummaryType type, int gIndex)
		{
			if (totalArray == null)
				return;
			TotalsManager.TotalItem ti;
			int nCount = totalArray.Count;
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				ti = (TotalsManager.TotalItem)totalArray[nIndex];
				if (type == SummaryType.SubTotal && gIndex != ti.groupIndex)
					continue;
				if (ti.TotalType == type || (ti.TotalType == SummaryType.PageCount && type == SummaryType.GrandTotal))
				{
					object val = 0d;
					if (ti.TotalType == SummaryType.PageCount)
					{
						if (ti.groupIndex == -1)
							val = m_report.GetRunningPageNo();
						else
							continue;
					}
					else
					{
						val = ti.Evaluate();
					}
					var controlInfo = ti.Control as ReportInfo;
					if (controlInfo != null)
						controlInfo.SetPageMValue(val);
					else
						((IRenderableControl)ti.Control).SetDefaultBoundValue(val);
				}
			}
		}
		#endregion Fix ups

		#region Exec2 Save/Restore

		/// <summary>
		/// The stream order is layout piece, section count, then control data and totals for each
		/// section in turn; LoadExec2Info must read it back in exactly this order. The range of
		/// active totals in the global list is also recorded.
		/// </summary>
		private void SaveExec2Info(uint execid, uint execid2)
		{
			ExecEnvironment pEnv = GetExecEnv(execid, true);
			if (pEnv == null)
				return;

			ExecPiece pPiece = pEnv.GetExecPiece(execid2, true);

			pPiece.ClearContent();
			pPiece.pStream = new MemoryStream();
			m_pageLayout.ExchangePerPiece(pPiece.pStream, pPiece.m_itemArray, pPiece.m_commitArray, true);

			int count = m_sections.Count;
			// The writer is not disposed, because disposing a BinaryWriter would also close
			// pPiece.pStream.
			BinaryWriter writer = new BinaryWriter(pPiece.pStream);
			writer.Write(count);
			for (int pos = 0; pos < count; pos++)
			{
				this.m_sections[pos].SaveControlData(pPiece.pStream);
				m_aggregator.SaveTotalsData(writer, pos);
			}

			// Only the first and last entries are looked up, so Totals is assumed to be a
			// contiguous run of TotalsForGlobalStored.
			if (m_aggregator.Totals != null)
			{
				count = m_aggregator.Totals.Count;
				if (count > 0)
				{
					pPiece.StartTotalIndex = m_aggregator.TotalsForGlobalStored.IndexOf(m_aggregator.Totals[0]);
					pPiece.EndTotalIndex = m_aggregator.TotalsForGlobalStored.IndexOf(m_aggregator.Totals[count - 1]);
				}
			}
		}

		private void LoadExec2Info(uint execID, uint execID2)
		{
			ExecEnvironment pEnv = GetExecEnv(execID, false);
			if (pEnv == null)
				return;

			ExecPiece pPiece = pEnv.GetExecPiece(execID2, false);

			if (pPiece == null)
			{
				m_pageLayout.SetDirty(true); // Force FN page breaks tp be recalculated if we've lost the cache
				return;
			}

			if (pPiece.pStream == null)
				return;

			// The stream is read from the start in the order SaveExec2Info wrote it.
			pPiece.pStream.Seek(0, SeekOrigin.Begin);
			BinaryReader reader = new BinaryReader(pPiece.pStream);
			m_pageLayout.ExchangePerPiece(pPiece.pStream, pPiece.m_itemArray, pPiece.m_commitArray, false);
			// The stored section count is read past; the current m_sections.Count drives the loop
			// instead.
			reader.ReadInt32();
			int count = m_sections.Count;
			for (int i = 0; i < count; ++i)
			{
				m_sections[i].LoadControlData(pPiece.pStream);
				m_aggregator.LoadTotalsData(reader, i);
			}


			// The stream is dropped after loading, so reloading this piece returns early at the
			// null check until SaveExec2Info writes it again.
			pPiece.pStream = null;

			// Totals is rebuilt from the saved inclusive range of the global list; with -1 in
			// either index it stays empty.
			m_aggregator.Clear();
			int start = pPiece.StartTotalIndex;
			int end = pPiece.EndTotalIndex;
			if (start != -1 && end != -1)
				for (int i = start; i <= end; ++i)
				{
					TotalsManager.TotalItem ti = m_aggregator.TotalsForGlobalStored[i];
					m_aggregator.Totals.Add(ti);
				}
		}

		/// <summary>
		/// Save copies the phase, widths, flags, cursor, instance ID and data layer into pEnv, and
		/// replaces its layout list with the current items. Load restores those values, clears the
		/// page layout and adds the saved items back in order. Any exception during the exchange is
		/// caught and discarded.
		/// </summary>
		private void ExchangePerInstance(ExecEnvironment pEnv, bool save)
		{
			int i, nCount;
			try
			{
				if (save)
				{
					pEnv.phase = this.m_phase;
					pEnv.baseWidth = this._baseWidth;
					pEnv.bAnyOutputAtAll = this.m_bAnyOutputAtAll;
					pEnv.instanceID = this.m_instanceID;
					pEnv.sectionPrintIndex = this.sectionPrintIndex;
					pEnv.bSubReportEndFired = this.m_bSubReportEndFired;
					pEnv.dataLayer = m_report.m_dataLayer;
				}
				else
				{
					this.m_phase = pEnv.phase;
					this._baseWidth = pEnv.baseWidth;
					this.m_bAnyOutputAtAll = pEnv.bAnyOutputAtAll;
					this.m_instanceID = pEnv.instanceID;
					this.sectionPrintIndex = pEnv.sectionPrintIndex;
					this.m_bSubReportEndFired = pEnv.bSubReportEndFired;
					m_report.m_dataLayer = pEnv.dataLayer;
				}

				if (!save)
					m_pageLayout.ClearLayout();
				else
					pEnv.ClearLayoutList();

				if (save)
					nCount = m_pageLayout.GetListCount();
				else
					nCount = pEnv.m_layoutList.Count;

				for (i = 0; i < nCount; i++)
				{
					PageLayout.LayoutItem pThis;
					if (save)
					{
						pThis = m_pageLayout.GetItem(i);
						pEnv.m_layoutList.Add(pThis);
					}
					else
					{
						pThis = (PageLayout.LayoutItem)pEnv.m_layoutList[i];
						m_pageLayout.AddPiece(pThis);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Linear lookup by execID. When bCreate is true a missing environment is appended;
		/// otherwise null is returned.
		/// </summary>
		private ExecEnvironment GetExecEnv(uint execid1, bool bCreate)
		{
			int nCount = m_execInfo.Count;
			int i;
			ExecEnvironment pThis = null;
			for (i = 0; i < nCount; i++)
			{
				pThis = (ExecEnvironment)m_execInfo[i];
				if (pThis.m_id == execid1)
					break;
			}

			if (i == nCount)
			{
				if (!bCreate)
					return null;
				pThis = new ExecEnvironment();
				pThis.m_id = execid1;
				m_execInfo.Add(pThis);
			}

			return pThis;
		}

		/// <summary>
		/// Created lazily by AddFixUp. While it is null, every fix-up method returns immediately.
		/// </summary>
		private List<FixUpEntry> m_fixups;
		#endregion

		/// <summary>
		/// Set from the Buffer flag on each layout call of RenderPage.
		/// </summary>
		internal bool m_bBufferedProcessing;
		#endregion

		#region Helpers
		/// <summary>
		/// Only flush the cache only when necessary.
		/// </summary>
		public void ClearDrawingLog()
		{
			m_pageLayout.ClearDrawingLog();
		}
		#endregion
	}

}
