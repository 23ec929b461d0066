/*
 * Runs a section report one page at a time. It finds the report's sections, then moves records
 * through a phase machine: start, report header, body, report footer, finalization, then done or
 * stopped. Formatted sections go to a PageLayout until each page is full. Controls that grow or
 * shrink are measured per section, and the controls below them are shifted by the same amount.
 * Totals not known at layout time, such as page counts and group sums, are kept as pending fix-ups
 * and rendered once their scope closes. When one instance serves several subreport placements,
 * per-placement state is saved and restored under execution ids.
 */
namespace GrapeCity.ActiveReports.Internal
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.IO;

	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.Layout;
	using GrapeCity.ActiveReports.SectionReportModel;

	/// <summary>
	/// SE_Initialize must run before RenderPage. It locates the sections, fetches the first record
	/// and sets phase 1, and ProcessPageTillFull expects all three. RenderPage then advances the
	/// phases and reports status from them.
	/// </summary>
	internal class ReportPageProcessor : IExecReport
	{
		/// <summary>
		/// Tolerance used in two places: deciding whether a control starts a new vertical span, and
		/// deciding whether a repeated detail still used up page space.
		/// </summary>
		private const float Epsilon = 1e-06f;

		internal SectionReport m_report;

		/// <summary>
		/// Holds one ExecEnvironment per primary execution id. GetExecEnv searches it linearly, and
		/// SE_SetExecID saves and restores state through it.
		/// </summary>
		private readonly System.Collections.ArrayList m_execInfo = new System.Collections.ArrayList();

		internal TotalsAggregator m_aggregator;
		public bool m_bDelayedInit;

		public bool m_bAnyOutputAtAll;

		/// <summary>
		/// Current execution ids. SE_SetExecID compares incoming ids with these to decide whether
		/// state has to be saved and reloaded.
		/// </summary>
		public uint m_execID2;
		public uint m_execID;
		public bool m_bInPageStart;

		private readonly bool m_bInitializeFailed;

		internal bool m_bDataInitializeFired;
		internal bool m_bOnDemandRecFetched;
		internal bool m_bOnDemandFetchResult;
		internal int reentry;
		internal SectionCollection m_sections;

		public object m_parentReport;
		internal bool m_bDidFireNoData;
		private bool m_bSubReportEndFired;
		internal uint m_instanceID;
		/// <summary>
		/// Progress state for ProcessPageTillFull: 1 after initialization, 2 before the report
		/// header, 3 while body records run, 4 for the report footer, 5 for finalization, 6 when
		/// finished, 99 when cancelled or stopped. RenderPage turns 6 and 99 into Completed and
		/// Cancelled.
		/// </summary>
		private int m_phase;
		internal PageLayout m_pageLayout;
		/// <summary>
		/// Instance id assigned by the constructor. SE_Initialize compares the current id with it
		/// to tell a rerun from a first run.
		/// </summary>
		private readonly uint m_startInstanceID;
		/// <summary>
		/// Static counter shared by every processor. The constructor and each SE_Initialize call
		/// take the next value from it.
		/// </summary>
		private static uint g_instanceCounter;
		internal bool m_bBufferedProcessing;
		/// <summary>
		/// Binding caches for the page header and footer. They are created in phase 1 and refreshed
		/// after each detail, so page-level fields are updated from the cached values.
		/// </summary>
		private BindingCache pageHeaderBindingCache;
		private BindingCache pageFooterBindingCache;

		/// <summary>
		/// Holds one execution id's copy of the per-instance fields and layout items, filled and
		/// read back by ExchangePerInstance. It also keeps serialized pieces keyed by the secondary
		/// id.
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
			public ReportDataLayer dataLayer;

			public readonly ArrayList m_layoutList;
			private readonly ArrayList m_execPieces;

			public ExecEnvironment()
			{
				this.m_layoutList = new System.Collections.ArrayList();
				this.m_execPieces = new System.Collections.ArrayList();
			}

			/// <summary>
			/// Searches the list linearly for the secondary id. When the id is absent, it returns
			/// null or appends a new piece, so each id appears in the list at most once.
			/// </summary>
			public ExecPiece GetExecPiece(uint pid, bool bCreateNewOne)
			{
				int iOfPID;
				ExecPiece pPID = null;

				int nPID = this.m_execPieces.Count;

				for (iOfPID = 0; iOfPID < nPID; iOfPID++)
				{
					pPID = (ExecPiece)this.m_execPieces[iOfPID];

					if (pPID.m_pid == pid)
					{
						break;
					}
				}

				if (iOfPID == nPID)
				{
					if (bCreateNewOne == false)
					{
						return null;
					}

					pPID = ExecPiece.Create();

					pPID.m_pid = pid;

					this.m_execPieces.Add(pPID);
				}

				return pPID;
			}

			public void ClearLayoutList()
			{
				this.m_layoutList.Clear();
			}
		}

		/// <summary>
		/// Serialized layout and section state for one secondary id. A total index of -1 means no
		/// range of totals was recorded.
		/// </summary>
		private class ExecPiece
		{
			public uint m_pid;
			public Stream pStream;

			public int StartTotalIndex
			{
				get { return m_StartTotalIndex; }
				set { m_StartTotalIndex = value; }
			}
			private int m_StartTotalIndex = -1;
			public int EndTotalIndex
			{
				get { return m_EndTotalIndex; }
				set { m_EndTotalIndex = value; }
			}
			private int m_EndTotalIndex = -1;

			public readonly ArrayList m_itemArray = new System.Collections.ArrayList();
			public readonly ArrayList m_commitArray = new System.Collections.ArrayList();

			public static ExecPiece Create()
			{
				return ( new ExecPiece() );
			}

			/// <summary>
			/// Disposes the stream if there is one and resets every field, so SaveExec2Info can
			/// refill the piece from an empty state.
			/// </summary>
			public void ClearContent()
			{
				if (this.pStream != null)
				{
					this.pStream.Dispose();
				}

				this.m_itemArray.Clear();
				this.m_commitArray.Clear();
				this.StartTotalIndex = -1;
				this.EndTotalIndex = -1;
			}
		}
		
		public ReportPageProcessor(SectionReport a_report)
		{
			// Takes a fresh id from the shared counter. m_startInstanceID keeps this first value,
			// while m_instanceID changes on every SE_Initialize.
			this.m_instanceID = g_instanceCounter++;
			this.m_startInstanceID = this.m_instanceID;
			this.m_report = a_report;

			this.m_pageLayout = new PageLayout(this);
			this.m_aggregator = new TotalsAggregator(m_report, this);

			this.reentry = 0;
			this.m_bDataInitializeFired = false;
			this.m_bOnDemandRecFetched = false;
			this.m_bOnDemandFetchResult = false;
		}

		/// <summary>
		/// Releases the layout and the aggregator, then sets both to null. Because of the null
		/// checks, a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.m_pageLayout != null)
			{
				this.m_pageLayout.Dispose();
			}
			if (this.m_aggregator != null)
			{
				this.m_aggregator.Dispose();
			}

			this.m_pageLayout = null;
			this.m_aggregator = null;
		}

		private float _baseWidth;

		public float BaseWidth
		{
			get
			{
				return this._baseWidth;
			}
			set
			{
				this._baseWidth = value;
				// The layout receives the same width. Code that assigns _baseWidth directly, as
				// CheckForOrientationAndMarginsChange does, bypasses this step.
				this.m_pageLayout.SetBaseWidth(this._baseWidth);
			}
		}

		/// <summary>
		/// Clears any pages already produced and takes the report's current section collection
		/// before locating sections. InitializeSubreport calls this at every subreport start.
		/// </summary>
		internal void InitStep1()
		{
			this.m_report.Document.Pages.Clear();
			this.m_sections = this.m_report.Sections;

			this.SetupSectionPointers();
		}

		/// <summary>
		/// Positions in the section collection. A value of -1 means the report has no section of
		/// that type.
		/// </summary>
		private int pageHeaderIndex = -1;
		private int pageFooterIndex = -1;

		private int reportHeaderIndex = -1;
		private int reportFooterIndex = -1;

		private int detailPos = -1;

		/// <summary>
		/// Index of the next section the body loop will handle. It advances through group headers,
		/// the detail and group footers, and jumps back to a group header when a new group starts.
		/// </summary>
		private int sectionPrintIndex;
		
		internal int groupHeadersStartPos = -1;
		internal int groupCount;
		internal int groupFootersStartPos = -1;

		internal int nColumns;

		internal Section pPageHeaderSection;
		internal Section pPageFooterSection;

		internal Section pReportHeaderSection;
		internal Section pReportFooterSection;

		/// <summary>
		/// One page counter per group level, indexed by the entry's group index. CommitPageCounts
		/// subtracts the counter from the running page number.
		/// </summary>
		internal int[] groupPageCounters;

		internal float colSpacing;
		internal ColumnDirection colDir;

		private SectionCollection _sections;

		/// <summary>
		/// Scans the sections once. For each single section type, the last one found wins. Group
		/// headers record only their first index and a count, and footers only their first index.
		/// Code elsewhere therefore treats headers and footers as contiguous blocks of the same
		/// size. Returns false when there is no detail, and in that case the column settings and
		/// start index are not touched.
		/// </summary>
		private bool SetupSectionPointers()
		{
			this.pageHeaderIndex = -1;
			this.pageFooterIndex = -1;

			this.reportHeaderIndex = -1;
			this.reportFooterIndex = -1;

			this.detailPos = -1;
			this.groupHeadersStartPos = -1;
			this.groupFootersStartPos = -1;
			this.groupCount = 0;

			this._sections = m_report.Sections;

			for (int i = 0; i < this.m_sections.Count; i++)
			{
				switch (this.m_sections[i].Type)
				{
					case SectionType.ReportHeader:
						this.reportHeaderIndex = i;
						break;
					case SectionType.ReportFooter:
						this.reportFooterIndex = i;
						break;
					case SectionType.PageHeader:
						this.pageHeaderIndex = i;
						break;
					case SectionType.PageFooter:
						this.pageFooterIndex = i;
						break;
					case SectionType.GroupHeader:
						if (this.groupHeadersStartPos == -1)
						{
							this.groupHeadersStartPos = i;
						}
						this.groupCount++;
						break;
					case SectionType.GroupFooter:
						if (this.groupFootersStartPos == -1)
						{
							this.groupFootersStartPos = i;
						}

						break;
					case SectionType.Detail:
						this.detailPos = i;
						break;
					default:
						break;
				}
			}

			this.pPageHeaderSection = (this.pageHeaderIndex == -1) ? null : this.m_sections[this.pageHeaderIndex];
			this.pPageFooterSection = (this.pageFooterIndex == -1) ? null : this.m_sections[this.pageFooterIndex];

			this.pReportHeaderSection = (this.reportHeaderIndex == -1) ? null : this.m_sections[this.reportHeaderIndex];
			this.pReportFooterSection = (this.reportFooterIndex == -1) ? null : this.m_sections[this.reportFooterIndex];

			if (this.detailPos == -1)
			{
				return (false);
			}

			// Allocates one page counter per group level, only when groups exist.
			if (this.groupCount != 0)
			{
				this.groupPageCounters = new int[this.groupCount];
				for(int i=0; i<groupCount;i++)
					groupPageCounters[0] = 0;
			}
			Section pDetail = this.m_sections[this.detailPos];
			// Column count, direction and spacing come from the detail section only.
			this.nColumns = pDetail.m_columnCount;
			this.colDir = pDetail.m_colDirection;
			this.colSpacing = pDetail.m_columnSpacing;

			// Body processing starts at the outermost group header, or at the detail when there
			// are no groups.
			if (this.groupHeadersStartPos == -1)
			{
				this.sectionPrintIndex = this.detailPos;
			}
			else
			{
				this.sectionPrintIndex = this.groupHeadersStartPos;
			}

			return (true);
		}

		private bool IsCancelled
		{
			get { return this.m_report.m_bCancelFlag; }
		}

		private void ResetCancel()
		{
			this.m_report.m_bCancelFlag = false;
		}

		/// <summary>
		/// Wraps a data layer failure in a ReportDataException that names the data member and the
		/// report with its type, marked InvalidData.
		/// </summary>
		private bool GetNextRecord(string a_DataMember, string a_SortExpr)
		{
			try
			{
				return (this.m_report.m_dataLayer.GetNextRecord(a_DataMember, a_SortExpr));
			}
			catch (ReportDataLayer.DataSetLayerException e)
			{
				throw new ReportDataException(
					string.Format(Resources.DataLayerException1, e.DataMember,
						  m_report.Name + "[" + m_report.GetType().Name + "]"))
				{
					ErrorCode = ReportProcessingError.InvalidData
				};
			}
		}

		/// <summary>
		/// Prepares one run. It detects reruns, sets up a subreport's state, resets the layout and
		/// totals, saves design sizes, fetches the first record, and seeds group values and
		/// bindings. It returns false on cancellation, and in that case m_phase is not set to 1.
		/// </summary>
		bool IExecReport.SE_Initialize(object a_parentReport, string strRecordSource, string strSortExpression, float l, float t, float r, float b)
		{
			this.m_sections.m_bPrintDetailFlag = false;

			// m_instanceID is replaced on every call below. Any call after the first therefore
			// finds it different from the start id and treats it as a rerun.
			bool bIsRerun = (this.m_instanceID != this.m_startInstanceID);

			this.m_parentReport = a_parentReport;
			this.m_bDidFireNoData = false;
			this.m_instanceID = g_instanceCounter++;
			this.groupPageCounters = null;
			this.m_pageLayout.m_bCommitState = false;

			this.m_pageLayout.ResetIncrementalLayout();

			this.m_bSubReportEndFired = false;

			if (this.m_report.IsSubReport())
			{
				if (this.InitializeSubreport(bIsRerun) == false)
				{
					return (false);
				}
			}

			// Runs for both main reports and subreports. For a subreport it repeats the scan
			// already done inside InitializeSubreport through InitStep1.
			this.SetupSectionPointers();

			this.BaseWidth = m_report.PrintWidth;

			// reset cancel
			this.ResetCancel();

			// Saves design heights and control rectangles. FormatSection restores them before each
			// section instance, so growth from one record does not carry over to the next.
			this.BackupRects();

			this.m_aggregator.PrepareTotalsArray();

			// If an on-demand fetch already happened, its stored result is reused instead of
			// reading another record. Otherwise the first record is fetched here.
			if (((m_bOnDemandRecFetched != false) ? m_bOnDemandFetchResult : this.GetNextRecord(strRecordSource, strSortExpression)) == false)
			{
				// With no first record, NoData is raised once and remembered. Unless a handler
				// cancels, processing continues with SetDidOutput(true) called on the layout.
				this.m_report.RaiseNoData();

				this.m_bDidFireNoData = true;

				if (this.IsCancelled)
				{
					return (false);
				}
				this.m_pageLayout.SetDidOutput(true);
			}

			if (this.IsCancelled)
			{
				return (false);
			}

			this.PrepareSubReportProxies();

			this.SetupBindings();

			int i;

			// Clears every section's format-completed flag, so the body loop formats each section
			// fresh on its first visit.
			for (i = 0; i < this._sections.Count; i++)
			{
				Section s = this._sections[i];
				s._bFormatCompleted = false;
			}

			// Numbers group headers 0 onward, from the outermost inward. Each header's current
			// value is read and cached as the baseline that HasGroupValueChanged compares against.
			for (i = 0; i < this.groupCount; i++)
			{
				Section s = this._sections[this.groupHeadersStartPos + i];
				s.m_groupIndex = i;
				this.m_report.m_bindingLayer.UpdateGroupValue(this.groupHeadersStartPos + i);
				this.m_report.m_bindingLayer.CacheGroupValue(this.groupHeadersStartPos + i);
				this.m_report.m_bindingLayer.UpdateBoundFields(s);
			}

			// Footers are indexed from the header block start, after the headers and the detail,
			// and get descending numbers. With two groups, i runs 3..4: the footer at offset 3
			// gets 1 and the one at offset 4 gets 0, matching its header.
			for (i = this.groupCount + 1; i <= this.groupCount * 2; i++)
			{
				Section s = this._sections[this.groupHeadersStartPos + i];
				s.m_groupIndex = this.groupCount + ((this.groupCount) - i);
			}

			{
				Section s = this._sections[this.detailPos];
				this.m_report.m_bindingLayer.UpdateBoundFields(s);
			}

			// Report parameters are bound into every section, not only data-bound ones.
			for (i = 0; i < this._sections.Count; i++)
			{
				Section s = this._sections[i];
				this.m_report.Parameters.UpdateBoundFields(s);
			}

			// Phase 1 tells ProcessPageTillFull to set up the page header and footer bindings on
			// its first call.
			this.m_phase = 1;

			this.m_pageLayout.Clear();

			return (true);
		}

		/// <summary>
		/// Subreport start sequence: mark the report in progress, rescan sections, clear the cancel
		/// flag, start scripting, raise ReportStart, verify integrity, then restore or collect
		/// geometry. Each cancellation check returns false before later events fire.
		/// </summary>
		private bool InitializeSubreport(bool a_bIsRerun)
		{
			this.m_bOnDemandFetchResult = false;
			this.m_bOnDemandRecFetched = false;

			this.m_report.m_state = SectionReport.ReportState.InProgress;
			this.InitStep1();
			this.ResetCancel();

			this.m_report.InitializeScriptEngine();
			this.m_report.RaiseReportStart();
			this.m_report.RaiseReportStartScript();

			this.m_report.VerifyReportIntegrity();

			// A rerun puts back the sizes saved by the previous BackupRects, undoing growth from
			// the earlier run. A first run builds the cross-section control list instead.
			if (a_bIsRerun)
			{
				this.RestoreRects();
			}
			else
			{
				this.m_report.FillCrossSectionControlList(this.m_report.Sections, true);
			}

			if (this.IsCancelled)
			{
				return (false);
			}


			// DataInitialize fires at most once per processor, even across reruns, because the
			// flag is never cleared here.
			if (this.m_bDataInitializeFired == false)
			{
				this.m_bDataInitializeFired = true;
				this.m_report.RaiseDataInitialize();
			}

			if (this.IsCancelled)
			{
				return (false);
			}

			// Shape locking is turned on here. SE_Shutdown and phase 5 of a subreport turn it off
			// again.
			this.m_report.LockShape(true);

			this.m_report.InitializeSectionScripts();

			// Cleared here. SE_Initialize reallocates it through its own SetupSectionPointers call
			// when groups exist.
			this.groupPageCounters = null;
			return (true);
		}

		/// <summary>
		/// Reports how much vertical space the layout has used so far.
		/// </summary>
		float IExecReport.SE_QueryPos()
		{
			return (this.m_pageLayout.SpaceUsed());
		}

		/// <summary>
		/// Ends a run: drops the page counters, closes the data layer and unlocks shapes.
		/// </summary>
		void IExecReport.SE_Shutdown()
		{
			this.groupPageCounters = null;
			this.m_report.m_dataLayer.Close();
			this.m_report.LockShape(false);
		}

		/// <summary>
		/// Design-time geometry saved by BackupRects: control rectangles and section heights, keyed
		/// by object.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<ARControl, RectangleF> controlRectsBackup = new System.Collections.Generic.Dictionary<ARControl, RectangleF>();
		private readonly System.Collections.Generic.Dictionary<Section, float> sectionHeightsBackup = new System.Collections.Generic.Dictionary<Section, float>();

		/// <summary>
		/// Switches the processor between placements that share one instance. The primary id
		/// selects a whole ExecEnvironment, and the secondary id selects a serialized piece inside
		/// it. Matching ids return at once. Example: moving from (5,1) to (5,2) saves piece 1 and
		/// loads piece 2. Moving to (7,1) also swaps the phase, the index and the layout items.
		/// </summary>
		void IExecReport.SE_SetExecID(uint a_execID, uint a_execID2)
		{
			// 0xffffffff marks that no id has been set yet, so the incoming ids are taken over
			// without saving anything.
			if (this.m_execID == 0xffffffff)
			{
				this.m_execID = a_execID;
				this.m_execID2 = a_execID2;
				return;
			}

			if (this.m_execID == a_execID && this.m_execID2 == a_execID2)
			{
				return;
			}
			// Changing the primary id: the current instance state and its piece are first saved
			// under the old ids.
			if (this.m_execID != a_execID)
			{
				ExecEnvironment pEnv = this.GetExecEnv(this.m_execID, true);

				this.ExchangePerInstance(pEnv, true);
				this.SaveExec2Info(this.m_execID, this.m_execID2);

				// When the new id is 0x00ffffff, state is saved but nothing is loaded and the
				// stored ids stay as they were.
				if (a_execID != 0x00ffffff)
				{
					// A primary id seen before gets its saved state back. A new one starts with an
					// empty layout and a reset incremental layout.
					pEnv = this.GetExecEnv(a_execID, false);
					if (pEnv != null)
					{
						this.ExchangePerInstance(pEnv, false);
					}
					else
					{
						this.m_pageLayout.ResetIncrementalLayout();
						this.m_pageLayout.ClearLayout();
					}

					pEnv = this.GetExecEnv(a_execID, true);

					this.LoadExec2Info(a_execID, a_execID2);
					this.m_execID2 = a_execID2;
					this.m_execID = a_execID;
				}
			}
			else
			{
				// Same primary id with a new secondary id: only the per-piece layout and section
				// data are swapped.
				this.SaveExec2Info(this.m_execID, this.m_execID2);
				this.LoadExec2Info(this.m_execID, a_execID2);
				this.m_execID2 = a_execID2;
			}
		}

		void IExecReport.SE_Cleanup(uint a_execID2)
		{
		}

		void IExecReport.SE_SetRecordSource(Object a_rs)
		{
		}

		Object IExecReport.SE_GetParams()
		{
			return (this.m_report.Parameters);
		}

		private void RestoreRects()
		{
			foreach (Section section in this._sections)
			{
				RestoreRects(section);
			}
		}

		/// <summary>
		/// Clears the previous backup first, so only sections and controls present now are tracked.
		/// m_cachedHeight receives the same design height.
		/// </summary>
		private void BackupRects()
		{
			this.sectionHeightsBackup.Clear();
			this.controlRectsBackup.Clear();
			foreach (Section section in this._sections)
			{
				this.sectionHeightsBackup[section] = section.Height;
				section.m_cachedHeight = section.Height;
				foreach (ARControl ctrl in section.EngineControls)
				{
					this.BackupControlRect(ctrl);
				}
			}
		}

		/// <summary>
		/// A null argument restores every section; otherwise only the matching section is restored.
		/// Sections missing from the backup are left unchanged.
		/// </summary>
		private void RestoreRects(Section section)
		{
			foreach (Section sec in this._sections)
			{
				if (section == null || sec == section)
				{
					if (this.sectionHeightsBackup.ContainsKey(sec))
					{
						sec.Height = this.sectionHeightsBackup[sec];

						foreach (ARControl ctrl in sec.EngineControls)
						{
							this.RestoreControlRect(ctrl);
						}
					}
				}
			}
		}

		/// <summary>
		/// Lines store their end points rather than bounds. X1, Y1, X2 and Y2 go into the
		/// rectangle's X, Y, Width and Height, and RestoreControlRect reads them back from the same
		/// slots.
		/// </summary>
		private void BackupControlRect(ARControl control)
		{
			Line line = control as Line;
			if (line != null)
			{
				this.controlRectsBackup[control] = new RectangleF(line.X1, line.Y1, line.X2, line.Y2);
			}
			else
			{
				this.controlRectsBackup[control] = control.GetBounds();
			}

			if (control is SubReport)
			{
				((SubReport)control).CacheBounds();
			}
		}

		private void RestoreControlRect(ARControl control)
		{
			// The dictionary indexer requires that BackupRects recorded this control; otherwise it
			// throws.
			RectangleF m_cachedBounds = this.controlRectsBackup[control];
			Line line = control as Line;
			if (line != null)
			{
				line.X1 = m_cachedBounds.Left;
				line.Y1 = m_cachedBounds.Top;
				line.X2 = m_cachedBounds.Width;
				line.Y2 = m_cachedBounds.Height;
			}
			else
			{
				control.SetBounds(m_cachedBounds);
			}
		}

		private FlexShiftInfo[] m_shiftArrays;

		/// <summary>
		/// Scratch data for one section, indexed by position in the top-sorted control list: the
		/// suggested size, whether it changed, and the vertical shift to apply.
		/// </summary>
		private class FlexShiftInfo
		{
			public SizeF[] m_SizeArray;
			public bool[] m_bChangedArray;
			public float[] m_ShiftAmount;
			
			public FlexShiftInfo() {}
		}

		/// <summary>
		/// The outer array is reallocated when the section count grows, which discards earlier
		/// entries. Each section's arrays only grow, so a section with fewer controls reuses longer
		/// arrays and ignores the extra slots.
		/// </summary>
		private void PrepareShiftArray(int sectionIndex, int nControls)
		{
			if (this.m_shiftArrays == null || this.m_shiftArrays.Length < this._sections.Count)
			{
				this.m_shiftArrays = new FlexShiftInfo[this._sections.Count];
			}

			FlexShiftInfo temp = this.m_shiftArrays[sectionIndex];
			if (temp == null)
			{
				temp = new FlexShiftInfo();
				this.m_shiftArrays[sectionIndex] = temp;
			}

			if (temp.m_SizeArray == null || (nControls > temp.m_SizeArray.Length))
			{
				temp.m_SizeArray = new SizeF[nControls];
				temp.m_bChangedArray = new bool[nControls];
				temp.m_ShiftAmount = new float[nControls];
			}
		}

		/// <summary>
		/// Processes the flex size.
		/// </summary>
		/// <param name="sectionIndex">Section to be processed.</param>
		private void ProcessFlexSize(int sectionIndex)
		{
			// Resizes one section after its Format event. It collects visible controls placed
			// directly in the section, sorts them by top, and groups them into vertical spans of
			// overlapping controls. It then asks flexible controls for new sizes, turns changes in
			// span height into shifts for later controls, applies them, and finally grows or
			// shrinks the section itself.
			Section section = this._sections[sectionIndex];
			var controls = section.EngineControls;

			int nControls = controls.Count;

			if (nControls == 0)
			{
				return;
			}

			float sectionBottom = 0;
			var controlsList = new System.Collections.Generic.List<ARControl>(controls.Count);

			foreach (ARControl control in controls)
			{
				// Only controls whose parent is this section or null take part; nested controls
				// move with their container.
				if ((control.Parent == section || control.Parent == null) == false)
				{
					continue;
				}

				if (control.Visible == false)
				{
					continue;
				}

				// A disabled PageBreak is skipped like a hidden control.
				if (control is PageBreak)
				{
					if (((PageBreak)control).Enabled == false)
					{
						continue;
					}
				}

				controlsList.Add(control);
				RectangleF bounds = control.GetBounds();

				// Non-vertical lines can have negative extents. Flipping them gives a rectangle
				// whose Bottom is the lower end point, used for the section-bottom measure.
				if (control is Line && !IsVerticalLine((Line)control))
				{
					if (bounds.Width < 0)
					{
						bounds.X += bounds.Width;
						bounds.Width = -bounds.Width;
					}

					if (bounds.Height < 0)
					{
						bounds.Y += bounds.Height;
						bounds.Height = -bounds.Height;
					}
				}
				
				if (bounds.Bottom > sectionBottom)
				{
					sectionBottom = bounds.Bottom;
				}
			}

			// Sorting by top is required for span detection, which assumes each control starts no
			// higher than the previous one.
			controlsList.Sort(ControlTopComparer);
			nControls = controlsList.Count;
			
			var spanBreaks = new System.Collections.Generic.List<int>();

			// minTop and maxBottom track the current span. A control joins the span while its top
			// lies above the span's bottom.
			float minTop = -1;
			float maxBottom = -1;
			int i;

			for (i = 0; i < nControls; i++)
			{
				ARControl ctrl = controlsList[i];
				RectangleF bnds = ctrl.GetBounds();
				if (ctrl is Line)
				{
					if (bnds.Width < 0)
					{
						bnds.X += bnds.Width;
						bnds.Width = -bnds.Width;
					}

					if (bnds.Height < 0)
					{
						bnds.Y += bnds.Height;
						bnds.Height = -bnds.Height;
					}
				}
				
				if (i == 0)
				{
					minTop = bnds.Top;
					maxBottom = bnds.Bottom;
				}
				else
				{
					// A new span starts when a control begins at or below the span bottom, within
					// Epsilon. It also starts when the control's top equals the bottom of a span
					// with nonzero height. Example: tops 0 (bottom 0.5), 0.2 (bottom 0.7) and 1.0
					// give a break at index 2.
					if ((bnds.Top + Epsilon) > maxBottom || ((bnds.Top == maxBottom) && (maxBottom != minTop)))
					{
						spanBreaks.Add(i);
						minTop = bnds.Top;
						maxBottom = bnds.Bottom;
					}
					else
					{
						if (bnds.Bottom > maxBottom)
						{
							maxBottom = bnds.Bottom;
						}
					}
				}
			}

			// The final count is added as a closing break, so the last span ends at the list end.
			spanBreaks.Add(i);
			float bottomShift = 0;

			if (nControls != 0)
			{
				// Shift arrays are prepared only when controls remain after filtering.
				this.PrepareShiftArray(sectionIndex, nControls);

				bool bSomethingChanged = false;

				FlexShiftInfo temp = this.m_shiftArrays[sectionIndex];

				// first evaluate new size hints for all the controls
				for (int u = 0; u < nControls; u++)
				{
					ARControl ctrl = controlsList[u];

					// Shifts and change flags are reset for every control, because the arrays are
					// reused between records.
					temp.m_ShiftAmount[u] = 0;

					RectangleF bnds = ctrl.GetBounds();
				
					temp.m_bChangedArray[u] = false;
					if (ctrl.SupportsFlexSize())
					{
						SizeF suggestedSize = bnds.Size;
						// FlexSize can adjust the suggested size and returns true only when it
						// changed. Only then is the new size stored and marked.
						if (ctrl.FlexSize(ref suggestedSize))
						{
							temp.m_bChangedArray[u] = true;
							bSomethingChanged = true;
							temp.m_SizeArray[u] = suggestedSize;
						}
					}
				}

				// Span shifts are computed only if some control changed size; otherwise every
				// shift stays 0.
				if (bSomethingChanged)
				{
					ProcessControlSpans(controlsList, spanBreaks, temp);
				}

				// CommitControlsLocation also measures the lowest control bottom, which a growing
				// or shrinking section needs even when no size changed.
				if (bSomethingChanged || section.CanGrow || section.CanShrink)
				{
					CommitControlsLocation(section, controlsList, temp, ref bottomShift);
				}
			}
			
			// If every control was filtered out, bottomShift is still 0, so a CanShrink section
			// shrinks to zero height here.
			ProcessSectionFlexSize(section, sectionBottom, bottomShift);
			section.AnchorLines();
		}

		private static void ProcessControlSpans(System.Collections.Generic.IList<ARControl> controlsList, 
				System.Collections.Generic.IList<int> spanBreaks, FlexShiftInfo info)
		{
			// Walks each span between consecutive break indices. It compares the span's bottom
			// before resizing (spanBottom) with its bottom after (newSpanBottom), and pushes the
			// difference onto every control after the span. Shifts add up, so a later control
			// moves by the sum of all growth above it.
			int spanStart = 0;
			foreach (int spanEnd in spanBreaks)
			{
				int i;
				int startIndex = spanStart;
				spanStart = spanEnd;

				float spanBottom = 0;
				float newSpanBottom = 0;

				float minTop = -1;

				for (i = startIndex; i < spanStart; i++)
				{
					ARControl ctrl = controlsList[i];
					RectangleF bnds = ctrl.GetBounds();

					if (ctrl is Line)
					{
						if (bnds.Width < 0)
						{
							bnds.X += bnds.Width;
							bnds.Width = -bnds.Width;
						}

						if (bnds.Height < 0)
						{
							bnds.Y += bnds.Height;
							bnds.Height = -bnds.Height;
						}
					}
				
					if (bnds.Bottom > spanBottom)
					{
						spanBottom = bnds.Bottom;
					}

					if (minTop == -1)
					{
						minTop = bnds.Top;
					}
					else
					{
						if (bnds.Top < minTop)
						{
							minTop = bnds.Top;
						}
					}
				
					// Unchanged controls keep their current bottom.
					if (!info.m_bChangedArray[i])
					{
						if (bnds.Bottom > newSpanBottom)
						{
							newSpanBottom = bnds.Bottom;
						}
					}
					else
					{
						// A resized control takes its suggested height. If that height is zero and
						// the control is not a line, it does not count toward the new bottom.
						bnds.Height = info.m_SizeArray[i].Height;

						float height = bnds.Bottom - bnds.Top;
						if (bnds.Bottom > newSpanBottom && (height != 0 || (ctrl is Line)))
						{
							newSpanBottom = bnds.Bottom;
						}
					}
				}

				// Example: a span whose bottom grows from 1.0 to 1.6 adds 0.6 to the shift of
				// every later control, and shrinking from 1.0 to 0.8 subtracts 0.2.
				if (spanBottom != newSpanBottom)
				{
					// When every control in the span collapsed, the span is closed up to its top
					// edge. Each control in it has its distance below minTop added to its shift,
					// and later controls move up by spanBottom minus minTop.
					if (spanBottom != 0 && newSpanBottom == 0)
					{
						for (i = startIndex; i < spanStart; i++)
						{
							ARControl ctrl = controlsList[i];
							RectangleF bnds = ctrl.GetBounds();

							if (ctrl is Line)
							{
								if (bnds.Width < 0)
								{
									bnds.X += bnds.Width;
									bnds.Width = -bnds.Width;
								}

								if (bnds.Height < 0)
								{
									bnds.Y += bnds.Height;
									bnds.Height = -bnds.Height;
								}
							}

							info.m_ShiftAmount[i] += bnds.Top - minTop;
						}
						newSpanBottom = minTop;
					}

					// Starts at spanEnd, which is the first control of the next span, so this
					// span's own controls are not moved.
					for (i = spanEnd; i < controlsList.Count; i++)
					{
						info.m_ShiftAmount[i] += newSpanBottom - spanBottom;
					}
				}
			}
		}

		/// <summary>
		/// Orders controls by the Y of their location, for span detection.
		/// </summary>
		internal static int ControlTopComparer(ARControl x, ARControl y)
		{
			return x.Location.Y.CompareTo(y.Location.Y);
		}

		/// <summary>
		/// Applies each control's new size and then its shift, moving lines through Y1 and Y2 and
		/// other controls through their bounds. For sections that can grow or shrink, it raises
		/// maxBottom to the lowest resulting bottom, ignoring controls marked as below the section
		/// height and non-line controls with zero height.
		/// </summary>
		private static void CommitControlsLocation(Section stBand, System.Collections.Generic.IList<ARControl> controlsList, 
				FlexShiftInfo info, ref float maxBottom)
		{
			int nControls = controlsList.Count;

			int i = 0;
			while (i < nControls)
			{
				ARControl ctrl = controlsList[i];
				if (info.m_bChangedArray[i])
				{
					ctrl.Size = info.m_SizeArray[i];
				}

				RectangleF bounds = ctrl.GetBounds();
				if (ctrl is Line)
				{
					if (bounds.Width < 0)
					{
						bounds.X += bounds.Width;
						bounds.Width = -bounds.Width;
					}

					if (bounds.Height < 0)
					{
						bounds.Y += bounds.Height;
						bounds.Height = -bounds.Height;
					}
				}
			
				float amount = info.m_ShiftAmount[i];

				Line line;
				if (amount != 0)
				{
					if (ctrl is Line)
					{
						line = ctrl as Line;
						line.Y1 += amount;
						line.Y2 += amount;
					}
					else
					{
						bounds.Offset(0, amount);
						ctrl.SetBounds(bounds);
					}
				}

				if (stBand.CanGrow || stBand.CanShrink)
				{
					if (ctrl.m_bBelowSectionHeight == false)
					{
						line = ctrl as Line;
						if (line != null)
						{
							maxBottom = Math.Max(maxBottom, GetLineBottom(line));
						}
						else
						{
							if (bounds.Top != bounds.Bottom)
							{
								float newBottom = bounds.Bottom;
								if (newBottom > maxBottom)
								{
									maxBottom = newBottom;
								}
							}
						}
					}
				}

				i++;
			}
		}

		/// <summary>
		/// Computes the line bottom.
		/// </summary>
		/// <param name="line">Line to be processed.</param>
		internal static float GetLineBottom(Line line)
		{
			// The lower end point, plus LineWeight divided by 72 and then by 4 for non-vertical
			// lines. Example: weight 2 adds about 0.0069. Vertical lines get no addition.
			float bottom = Math.Max(line.Y1, line.Y2);
			if (!IsVerticalLine(line))
			{
				bottom += (line.LineWeight / 72f) / 4;
			}

			return bottom;
		}

		/// <summary>
		/// Shows whether the line is vertical.
		/// </summary>
		/// <param name="line">Line to check.</param>
		internal static bool IsVerticalLine(Line line)
		{
			// A line counts as vertical when its X coordinates differ by less than 0.01.
			return Math.Abs(line.X1 - line.X2) < 0.01;
		}

		/// <summary>
		/// Process the section flex.
		/// </summary>
		/// <param name="stBand">Section to process.</param>
		/// <param name="bottomControl">Bottom of the lowest control before resizing.</param>
		/// <param name="bottomShift">Bottom of the lowest control after resizing.</param>
		private static void ProcessSectionFlexSize(Section stBand, float bottomControl, float bottomShift)
		{
			// Sections that can neither grow nor shrink keep their design height.
			if ((stBand.CanGrow == false) && (stBand.CanShrink == false))
			{
				return;
			}

			float oldBottom = stBand.Height;
			
			if (stBand.CanGrow)
			{
				// Growth applies only if the controls now reach below the current height. If the
				// section cannot also shrink, the design gap under the lowest original control is
				// kept. Example: height 2, original lowest bottom 1.8, new bottom 2.5 gives 2.7.
				// If the section can shrink, the result is 2.5.
				if (bottomShift > oldBottom)
				{
					float newBottom = bottomShift;
					if (stBand.CanShrink == false)
					{
						if (oldBottom > bottomControl)
						{
							newBottom += (oldBottom - bottomControl);
							if (newBottom < 0)
							{
								newBottom = 0;
							}
						}
					}
				    else if (stBand.CanShrink == false && ((oldBottom - bottomControl) > 0))
                        newBottom += (oldBottom - bottomControl);

					if (newBottom != oldBottom)
					{
						stBand.Height = newBottom;
					}

					return;
				}
			}

			// Reached when growth did not apply. Example: height 2 with controls ending at 1.2
			// shrinks to 1.2.
			if (stBand.CanShrink && (bottomShift < oldBottom))
			{
				stBand.Height = bottomShift;
			}
		}

		internal bool IsSubReport
		{
			get
			{
				return (this.m_report.IsSubReport());
			}
		}
		/// <summary>
		/// Handles one host request for a page region. ResetCommit, MarkNotReady and Commit act
		/// only on the layout state. Render outputs layout that already exists. Any other mode lays
		/// out new content until the page is full, outputs it unless Buffer is set, and sets ret
		/// from the phase.
		/// </summary>
		void IExecReport.RenderPage(GrapeCity.ActiveReports.Document.Section.Page a_page, float left, float top, float right, float bottom,
						   ExecMode a_execMode, ref ExecStatus ret)
		{
			if (ExecMode.ResetCommit == a_execMode)
			{
				this.m_pageLayout.m_bCommitState = false;
				this.m_pageLayout.ResetCommit();
				return;
			}

			if (ExecMode.MarkNotReady == a_execMode)
			{
				this.m_pageLayout.MarkNotReady(this.m_execID2);
				return;
			}

			if (ExecMode.Commit == a_execMode)
			{
				if (this.m_pageLayout.m_bCommitState == false)
				{
					this.m_pageLayout.CommitLayout();
				}
				return;
			}

			if ((a_execMode & ExecMode.Render) != 0)
			{
				// Render commits pending layout first if it is not committed, so output reflects
				// the final layout. It then fires the subreport's second end event once the layout
				// list is empty.
				if (this.m_pageLayout.m_bCommitState == false)
				{
					this.m_pageLayout.CommitLayout();
				}
				this.m_pageLayout.SetSurfaceNoLayout(a_page, left, top, right, bottom);
				this.POutputLayout();
				
				if ((this.m_phase == 6) && this.IsSubReport && (!this.m_bSubReportEndFired) && this.m_pageLayout.LayoutListIsEmpty())
				{
					this.m_report.RaiseReportEnd2();
					this.m_bSubReportEndFired = true;
				}
				return;
			}

			// m_bInitializeFailed is readonly and never assigned in this class, so it stays false.
			if (this.m_bInitializeFailed)
			{
				throw (new ReportException(Resources.ProcessReportException1));
			}

			this.m_report.SetCurrentPage(a_page);

			// New layout work happens only while uncommitted. A committed layout just gets the new
			// surface for output.
			if (this.m_pageLayout.m_bCommitState == false)
			{
				this.m_pageLayout.LockProgressiveOutput(true);
				this.m_pageLayout.SetSurfaceNoLayout(a_page, left, top, right, bottom);

				this.m_bBufferedProcessing = ((a_execMode & ExecMode.Buffer) != 0);

				if ((a_execMode & ExecMode.IsStartOfPage) != 0)
				{
					this.m_pageLayout.m_bStartsAtNewPage = true;
				}
				else
				{
					this.m_pageLayout.m_bStartsAtNewPage = false;
				}

				this.m_pageLayout.m_bParentDoesntWrap = ((a_execMode & ExecMode.ParentDoesntWrap) != 0);

				// Items the pass left not ready get secondary id 0xffffffff, separating them from
				// the current placement.
				this.ProcessPageTillFull();

				int n = this.m_pageLayout.GetListCount();

				for (int i = 0; i < n; i++)
				{
					if (!this.m_pageLayout.GetItem(i).m_bReadyForOutput)
					{
						this.m_pageLayout.GetItem(i).m_execID2 = 0xffffffff;
					}
				}
			}
			else
			{
				this.m_pageLayout.SetSurface(a_page, left, top, right, bottom);
			}

			// Without Buffer, the page is committed and written now. With Buffer, a later Render
			// or Commit call does it.
			if ((a_execMode & ExecMode.Buffer) == 0)
			{
				if (this.m_pageLayout.m_bCommitState == false)
				{
					this.m_pageLayout.CommitLayout();
				}
				this.POutputLayout();
			}

			switch (this.m_phase)
			{
				case 6:
					// Phase 6 completes only when nothing is left to lay out and the page is not
					// full. Otherwise the host must call again for another page.
					if ((this.m_pageLayout.LayoutListIsEmpty() == false) || this.m_pageLayout.IsPageFull())
					{
						ret = ExecStatus.InProgress;
					}
					else
					{
						ret = ExecStatus.Completed;
						if ((this.m_phase == 6) && this.IsSubReport && (!this.m_bSubReportEndFired))
						{
							if (((a_execMode & ExecMode.Render) != 0) || this.m_pageLayout.LayoutListIsEmpty())
							{
								this.m_report.RaiseReportEnd2();
								this.m_bSubReportEndFired = true;
							}
						}
					}
					break;

				case 99:
					ret = ExecStatus.Cancelled;
					break;

				default:
					ret = ExecStatus.InProgress;
					break;
			}
		}

		/// <summary>
		/// Writes the layout to the page. An empty layout with no output so far just resets the
		/// commit state. Repeated-detail placeholders get their data back, and PageEnd always
		/// fires.
		/// </summary>
		private void POutputLayout()
		{
			if (this.m_pageLayout.IsEmpty() && !this.m_pageLayout.DidWeOutputAnything())
			{
				this.m_pageLayout.m_bCommitState = false;
				this.m_bAnyOutputAtAll = false;
			}
			else
			{
				this.m_bAnyOutputAtAll = this.m_pageLayout.OutputLayout();
			}
			if (this.IsRepeatDetailToFill())
			{
				this.RestoreControlsDataOnDetail();
			}

			this.m_report.RaisePageEnd();
		}

		internal bool IsMultiColumn
		{
			get
			{
				return ((this.nColumns > 1));
			}
		}

        /// <summary>
        /// Every section prepares its subreport proxies before bindings are set up.
        /// </summary>
        private void PrepareSubReportProxies()
		{
			foreach(Section sec in m_report.Sections)
				sec.PrepareSubReportProxies(true);
		}

		private void SetupBindings()
		{
			this.m_report.m_bindingLayer.SetupBindings();
		}

		/// <summary>
		/// Runs before a section is drawn: re-anchors lines, points the table of contents at the
		/// section and page number, places pending bookmarks, and while the report is in progress
		/// records the location and fires BeforePrint.
		/// </summary>
		internal void BeforePrintSection(Section pSection, PageLayout.RenderRegion pRegion)
		{
			pSection.AnchorLines();

			this.m_report.SetTOCActiveSection(pSection);
			this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());

			pSection.ProcessPendingBookmarks(pRegion.m_page, pRegion.outRect.Top);

			if (this.m_report.State == SectionReport.ReportState.InProgress)
			{
				pSection.CurrentLocation = new PointF(pRegion.outRect.X, pRegion.outRect.Y);
				pSection.FireBeforePrint(this.m_report);
			}
		}

		/// <summary>
		/// Mirrors BeforePrintSection after drawing. Bookmarks are processed again and the recorded
		/// location is cleared, but only while the report is in progress.
		/// </summary>
		internal void AfterPrintSection(Section pSection, PageLayout.RenderRegion pRegion)
		{
			this.m_report.SetTOCActiveSection(pSection);
			this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());
			
            if (this.m_report.State == SectionReport.ReportState.InProgress)
			{
				pSection.FireAfterPrint(this.m_report);
				pSection.ProcessPendingBookmarks(pRegion.m_page, pRegion.outRect.Top);
				pSection.ResetCurrentLocation();
			}
		}

		/// <summary>
		/// Prepares one section instance for layout. It resets the layout action, restores design
		/// geometry, fires Format, then applies flexible sizing and builds the break list. The page
		/// footer is excluded from geometry restore and keeps its height through flex sizing, so
		/// the space reserved for it does not change.
		/// </summary>
		internal void FormatSection(Section pSection)
		{
			// Default action: render, keep layout and advance the record. A Format handler may
			// change it, and the result is copied to the section after the event.
			this.m_report.m_layoutAction = Layout.LayoutAction.RenderReport | Layout.LayoutAction.KeepLayout | Layout.LayoutAction.NextRecord;

			pSection.m_bNeedsFixUp = pSection.m_bGlobalNeedsFixUp;
			if (!pSection.m_bIsRepeating)
			{
				pSection.CleanupPendingBookmarks();
			}

			this.m_report.SetTOCActiveSection(pSection);
			this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());

			if (pSection.Type != SectionType.PageFooter)
			{
				this.RestoreRects(pSection);
			}
            
			if (this.m_report.State != SectionReport.ReportState.InProgress)
			{
				return;
			}

			// Format handlers receive the page position the section is about to take.
			pSection.FireFormat(this.m_report, this.GetCurrentLocation(pSection));
			pSection.MarkControlsForBelowSectionHeight();

			pSection.m_layoutAction = this.m_report.m_layoutAction;

			if (pSection.IsVisible())
			{
				if (pSection.Type == SectionType.PageFooter)
				{
					float h = pSection.Height;
					this.ProcessFlexSize(this.m_sections.IndexOf(pSection));
					pSection.Height = h;
				}
				else
				{
					this.ProcessFlexSize(this.m_sections.IndexOf(pSection));
				}
			}

			if (pSection.IsVisible())
			{
				pSection.SpanListDirty = true;
				pSection.PrepareBreakList();
			}
		}

		/// <summary>
		/// Page footers sit at the bottom of the destination area. Page headers sit at its top once
		/// the document has pages. Other sections use the layout's current Y. X comes from the
		/// layout plus every parent report's offset.
		/// </summary>
		private PointF GetCurrentLocation(Section pSection)
		{
			RectangleF destRect = this.m_pageLayout.DestRect;
			
			float x = GetCurrentLocationX(this);
            float y = this.m_pageLayout.GetLayoutDataYPos();

			if (pSection is PageFooter)
			{
					y = destRect.Height - pSection.Height;
			}
			else if (pSection is PageHeader)
			{
				if ((this.m_report.Document.Pages.Count != 0))
				{
					y = 0;
				}
			}

			return new PointF(x + destRect.X, y + destRect.Y);			
		}

		/// <summary>
		/// Recurses through parent SectionReports and adds each one's X position, giving the
		/// absolute X of a nested subreport.
		/// </summary>
		private float GetCurrentLocationX(ReportPageProcessor processor)
		{
			float x = processor.m_pageLayout.GetLocationX(processor);
			SectionReport parentProc = processor.m_parentReport as SectionReport;
			if (parentProc != null)
			{
				return x + GetCurrentLocationX(parentProc.Process);
			}
			return x;
		}

		/// <summary>
		/// Fills the current page. It runs page-level setup and PageStart, then carries the phases
		/// forward: report header in 2, body records in 3, report footer in 4, totals and cleanup
		/// in 5. It returns early whenever the page fills or the run is cancelled, leaving the
		/// phase so the next call resumes there.
		/// </summary>
		private void ProcessPageTillFull()
		{
			// The first call also binds the page header and footer and builds their caches. Later
			// calls rebind the footer from its cache.
			if (this.m_phase == 1)
			{
				this.m_phase = 2;

				if (this.pPageHeaderSection != null)
				{
					this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageHeaderSection);

					this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageFooterSection);

					this.pageHeaderBindingCache = new BindingCache();
					this.pageHeaderBindingCache.PrepareCache(this.pPageHeaderSection);
					this.pageHeaderBindingCache.Update(m_report);
				}

				if (this.pPageFooterSection != null)
				{
					this.pageFooterBindingCache = new BindingCache();
					this.pageFooterBindingCache.PrepareCache(this.pPageFooterSection);
					this.pageFooterBindingCache.Update(m_report);
				}
			}
			else
			{
				if (null != this.pPageFooterSection)
				{
					if (this.m_report.m_bindingLayer != null)
					{
						this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageFooterSection, this.pageFooterBindingCache);
					}
				}
			}

			Section sectBand;

			float h0 = 0;
			float h1 = 0;

			if (this.pPageHeaderSection != null)
			{
				h0 = this.pPageHeaderSection.Height;
			}

			if (this.pPageFooterSection != null)
			{
				h1 = this.pPageFooterSection.Height;
			}

			this.m_report.RaisePageStart();

			// A PageStart handler may resize the page header or footer. The new height is stored
			// as the backup so later RestoreRects calls keep it.
			if (this.pPageHeaderSection != null)
			{
				if (h0 != this.pPageHeaderSection.Height)
				{
					this.sectionHeightsBackup[this.pPageHeaderSection] = this.pPageHeaderSection.Height;
				}
			}

			if (this.pPageFooterSection != null)
			{
				if (h1 != this.pPageFooterSection.Height)
				{
					this.sectionHeightsBackup[this.pPageFooterSection] = this.pPageFooterSection.Height;
				}
			}

			if (this.IsCancelled)
			{
				this.m_phase = 99;
				return;
			}

			this.CheckForOrientationAndMarginsChange();

			// Group header scripts run on every page. A hidden header with a repeat style still
			// gets its Format event.
			for (int i = 0; i < this.groupCount; i++)
			{
				sectBand = this.m_sections[this.groupHeadersStartPos + i];
				sectBand.RunControlScripts(m_report);
				if (sectBand.IsVisible() == false && sectBand.m_repeatStyle != SectionReportModel.RepeatStyle.None)
				{
					sectBand.FireFormat(this.m_report, this.GetCurrentLocation(sectBand));
				}
			}

			this.m_pageLayout.ResetRunningNewColumnValues();

			this.m_pageLayout.ReLayout();

			// Content carried over from the previous page already fills this page, so only the
			// page header and footer are added before returning.
			if (this.m_pageLayout.IsPageFull())
			{
				if (this.PageAllowsPageHeaderFooter)
				{
					this.ProcessPageHeaderFooter(false);
				}

				if ((this.m_pageLayout.IsReportHeaderCompleted()) && this.PageAllowsPageHeaderFooter)
				{
					this.ProcessPageFooter(false);
				}

				this.m_pageLayout.ReLayout();

				if (this.IsCancelled)
				{
					this.m_phase = 99;
					return;
				}
				return;
			}

			// A report header, if any, is laid out once. Phase 3 is entered either way, with a
			// return if the header filled the page.
			if (this.m_phase == 2)
			{
				if (this.pReportHeaderSection == null)
				{
					this.m_phase = 3;
				}
				else
				{
					this.pReportHeaderSection.NewIdentity();
					this.m_report.m_bindingLayer.UpdateBoundFields(this.pReportHeaderSection);
					this.FormatSection(this.pReportHeaderSection);

					this.pReportHeaderSection._bFormatCompleted = true;

					if (this.IsCancelled)
					{
						this.m_phase = 99;
						return;
					}
					this.m_pageLayout.AddSection(this.pReportHeaderSection);

					this.pReportHeaderSection._bFormatCompleted = false;

					if (this.IsCancelled)
					{
						this.m_phase = 99;
						return;
					}
					this.m_phase = 3;
				
					if (this.m_pageLayout.IsPageFull())
					{
						return;
					}
				}
			}

			if (this.PageAllowsPageHeaderFooter)
			{
				this.ProcessPageHeaderFooter(true);

				if (this.pPageHeaderSection != null)
				{
					// The page header cache is refreshed and rebound after the header is placed,
					// so its fields show current values.
					this.pageHeaderBindingCache.Update(m_report);

					if (this.m_report.m_bindingLayer != null)
					{
						this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageHeaderSection, this.pageHeaderBindingCache);					
					}
				}
			}

			if (this.IsCancelled)
			{
				this.m_phase = 99;
				return;
			}

			if (this.m_report.State != SectionReport.ReportState.InProgress)
			{
				this.m_phase = 99;
				return;
			}

			bool bShouldExitLoop = false;
			if (this.m_phase == 3)
			{
				this.m_pageLayout.LockProgressiveOutput(false);

				bool bLoop = true;
				bool bExitState = false;
				bool bHasPrintedRealDetail = false;

				// Keeps calling ProcessPhase3 while it asks to continue. Each call lays out
				// sections until the page fills or a break condition occurs.
				while (bLoop)
				{
					bLoop = this.ProcessPhase3(ref bHasPrintedRealDetail, out bExitState);
				}

				// When the loop did not quit, sections from the current print index onward get new
				// identities, ready for the next page.
				if (bExitState == false)
				{
					if (this.m_sections != null)
					{
						int nCnt = this.m_sections.Count;

						for (int i = this.sectionPrintIndex; i < nCnt; ++i)
						{
							this.m_sections[i].NewIdentity();
						}
					}
				}

				// Past the last record with no detail to reprint, the report footer follows if
				// real detail was printed or there are no groups. bShouldExitLoop keeps the page
				// footer call below from running when space remains.
				if (this.m_report.m_dataLayer.EOF && (!this.m_sections.m_bPrintDetailFlag))
				{
					if (bHasPrintedRealDetail || (groupCount == 0))
					{
						this.m_phase = 4;
						bShouldExitLoop = (this.m_pageLayout.IsPageFull() == false);
					}
				}

				if ((bShouldExitLoop == false) && this.m_pageLayout.IsPageFull())
				{
					this.ProcessPageFooter(false);

					if (this.IsCancelled)
					{
						this.m_phase = 99;
						return;
					}
					return;
				}
			}

			// When detail is being repeated to fill and there are no group footers, the rest of
			// the page is filled with repeated details.
			if ((bShouldExitLoop == false) && (this.m_pageLayout.IsPageFull() == false) && this.m_pageLayout.ContainDetailSections() && 
				(!this.IsGroupFooterExist()) && this.IsRepeatDetailToFill())
			{
				this.RepeatDetailToFill();
			}

			// Report footer: totals over the whole report are applied to it before formatting.
			if (this.m_phase == 4)
			{
				if (this.pReportFooterSection != null)
				{
					this.pReportFooterSection.NewIdentity();
					this.m_report.m_bindingLayer.UpdateBoundFields(this.pReportFooterSection);
					this.m_aggregator.ApplyLevel0TotalFields(this.reportFooterIndex);
					this.FormatSection(this.pReportFooterSection);

					if (this.IsCancelled)
					{
						this.m_phase = 99;
						return;
					}
					this.m_pageLayout.AddSection(this.pReportFooterSection);

					if (this.IsCancelled)
					{
						this.m_phase = 99;
						return;
					}
				}

				this.m_phase = 5;
			}

			if (this.m_phase == 5)
			{
				if (this.m_pageLayout.IsDirty())
				{
					this.m_pageLayout.ReLayout();
				}

				// If the whole run produced nothing, NoData is raised unless it already fired, and
				// processing stops.
				if (!this.m_pageLayout.DidWeOutputAnything())
				{
					if (this.m_bDidFireNoData == false)
					{
						this.m_report.RaiseNoData();
						this.m_bDidFireNoData = true;
					}

					this.m_phase = 99;
					return;
				}

				if (this.IsCancelled)
				{
					this.m_phase = 99;
					return;
				}

				// A subreport settles page totals, resets them and then settles grand totals
				// before its page footer.
				if (this.IsSubReport)
				{							
					this.FixUpPageTotals();
					this.m_aggregator.ResetPageTotals();
					this.FixUpGrandTotals();
					this.m_report.LockShape(false);
				}

				if (this.PageAllowsPageHeaderFooter)
				{
					this.ProcessPageFooter(false);
				}

				if (this.IsSubReport)
				{
					this.m_report.m_dataLayer.Close();
					this.m_report.LockShape(false);
				}

				if (this.IsCancelled)
				{
					this.m_phase = 99;

					return;
				}

				// Closes pending group totals for every level, then marks the run finished.
				for (int i = 0; i < this.groupCount; i++)
				{
					this.FixUpGroupTotals(i);
				}

				this.m_phase = 6;
				return;
			}
			
			// A page ending in the middle of the body gets its page footer here.
			if (this.PageAllowsPageHeaderFooter)
			{
				this.ProcessPageFooter(false);
			}

			if (this.IsCancelled)
			{
				this.m_phase = 99;
				return;
			}
		}

        /// <summary>
        /// Lays out sections from the print index until the page is full. It returns true when a
        /// section moved the index and asks the caller to loop again. It returns false when
        /// quitLoop is set, on cancellation, or when the page fills.
        /// </summary>
        private bool ProcessPhase3(ref bool hasPrintedRealDetail, out bool quitLoop)
        {
            quitLoop = false;
            while (m_pageLayout.IsPageFull() == false)
            {
                Section pSection = m_sections[sectionPrintIndex];

                if (ProcessSectionPhase3(pSection, ref hasPrintedRealDetail, out quitLoop))
                {
                    return true; // continue to loop
                }
                if (quitLoop)
                {
                    return false; // break out, then exitState will be set to true.
                }
                if (IsCancelled)
                {
                    return false; // break out
                }
            }
            return false;
        }

        /// <summary>
        /// Handles the section at the print index. It formats the section if that has not happened
        /// yet, checks detail-specific group breaks, adds it to the layout, then moves the print
        /// index by type: headers step forward, details fetch the next record, footers close their
        /// group.
        /// </summary>
        private bool ProcessSectionPhase3(Section pSection, ref bool bHasPrintedRealDetail, out bool bQuitLoop)
		{
			bQuitLoop = false;
			pSection.NewIdentity();

			SectionType sectType = pSection.Type;

			// _bFormatCompleted is true when a section was formatted but not added on an earlier
			// visit, for example a detail held back by a group change. Formatting is then skipped.
			if (pSection._bFormatCompleted == false)
			{
				if (sectType != SectionType.GroupFooter && sectType != SectionType.PageHeader)
				{
					this.m_report.m_bindingLayer.UpdateBoundFields(pSection);
				}
				if (sectType != SectionType.Detail)
				{
					this.PreProcessSectionPhase3(pSection, sectType);
				}
			}

			bool bPreprocessDetail = false;
			if (sectType == SectionType.Detail && 
				this.PreProcessDetailPhase3(pSection, out bQuitLoop, out bPreprocessDetail))
			{
				return true; // continue to loop
			}
			if (bQuitLoop || bPreprocessDetail)
			{
				return false; // break out
			}

			if (this.IsCancelled)
			{
				this.m_phase = 99;
				return false;
			}

			// Before a group footer is placed, repeated details fill the page, reserving the
			// footer's height.
			if (sectType == SectionType.GroupFooter)
            {
				if (this.IsRepeatDetailToFill())
				{
					this.RepeatDetailToFill(pSection.Height);
				}
            }
			this.m_pageLayout.AddSection(pSection);
			// The flag is cleared after adding, so the next visit formats a new instance.
			pSection._bFormatCompleted = false;
			if (this.IsCancelled)
			{
				this.m_phase = 99;
				return false;
			}
			if (this.m_report.State != SectionReport.ReportState.InProgress)
			{
				this.m_phase = 99;
				return false;
			}

			switch (sectType)
			{
				// After a group header is placed, its group value is cached and the next header or
				// the detail follows.
				case SectionType.GroupHeader:
					this.m_report.m_bindingLayer.CacheGroupValue(this.sectionPrintIndex);
					this.sectionPrintIndex++;
					break;
				case SectionType.Detail:
					if (this.ProcessDetailPhase3(out bQuitLoop))
					{
						return true; // continue to loop
					}
					if (bQuitLoop)
					{
						return false; // break out
					}
					break;
				case SectionType.GroupFooter:
					// A true result means the outermost footer closed the data, and it also marks
					// that real detail was printed.
					bQuitLoop = this.ProcessGroupFooterPhase3();
					bHasPrintedRealDetail = bHasPrintedRealDetail || bQuitLoop;
					break;
			}

			return false;
		}

		/// <summary>
		/// Preprocesses the section
		/// </summary>
		/// <param name="section">The current section</param>
		/// <param name="sectType">The section type</param>
		private void PreProcessSectionPhase3(Section section, SectionType sectType)
		{
			// Applies totals for the print index and formats the section. Subreport bindings are
			// refreshed around formatting for non-footer sections. The format-completed flag is
			// set so the body loop will not format it again.
			this.m_aggregator.ApplyLevel0TotalFields(this.sectionPrintIndex);
			section.m_bIsRepeating = false;
			if (sectType != SectionType.GroupFooter)
			{
				this.m_report.m_bindingLayer.UpdateBoundSubReports(section);
			}
			this.FormatSection(section);
			if (sectType != SectionType.GroupFooter)
			{
				this.m_report.m_bindingLayer.UpdateBoundSubReports(section);
			}
			section._bFormatCompleted = true;
		}

		/// <summary>
		/// Preprocesses the detail section
		/// </summary>
		/// <param name="section">The current section</param>
		/// <param name="bQuitLoop">Shows whether to quit the loop</param>
		/// <param name="bPreprocessDetail">Shows whether preprocessing is completed</param>
		/// <returns>true if there is any need of continuation</returns>
		private bool PreProcessDetailPhase3(Section section, out bool bQuitLoop, out bool bPreprocessDetail)
		{
			// Handles detail-specific checks. Before formatting, a change in any group's value
			// sends the index to the footers without printing this record. After formatting, a
			// change found there undoes this record's totals update and delays it to the next
			// visit. At end of data, with groups, group footers are refreshed and the index moves
			// to them.
			bPreprocessDetail = false;
			int idx = 0;

			bQuitLoop = false;
			if (section._bFormatCompleted == false)
			{
				idx = 0;
				// idx ends at groupCount when no group changed, because the loop exits otherwise
				// only by returning.
				while (idx < this.groupCount)
				{
					if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + idx))
					{
						if ((!this.IsGroupFooterExist()) && (this.IsRepeatDetailToFill()))
						{
							this.RepeatDetailToFill();
						}
						this.sectionPrintIndex++;
						return true; // continue to loop
					}
					idx++;
				}
				
				if (this.m_report.m_dataLayer.NoRecordsAvail == false)
				{
					// The detail's totals are updated with the current record before it is
					// formatted.
					this.m_report.m_bindingLayer.RSUpdateTotals(section, this.m_aggregator.Totals);
				}

				this.m_sections.m_bPrintDetailFlag = false;
				this.PreProcessSectionPhase3(section, SectionType.Detail);

				for (int i = 0; i < this.groupCount; i++)
				{
					if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + i))
					{
						if (this.m_report.m_dataLayer.NoRecordsAvail == false)
						{
							// Removes this record's contribution from the totals that are about to
							// close. m_bUpdateTotalsDelayed makes the next visit add it back once
							// the footers have printed.
							this.m_report.m_bindingLayer.RSUndoUpdateTotals(section, this.m_aggregator.Totals);
							section.m_bUpdateTotalsDelayed = true;
						}
						if (idx != i)
						{
							this.m_aggregator.ApplyLevel0TotalFields(this.sectionPrintIndex, i);
						}
						this.sectionPrintIndex++;
						return true; // continue to loop
					}
				}
			}
			else
			{
				// Adds back the totals held back when the group break was detected.
				if (section.m_bUpdateTotalsDelayed)
				{
					section.m_bUpdateTotalsDelayed = false;
					this.m_report.m_bindingLayer.RSUpdateTotals(section, this.m_aggregator.Totals);
				}
			}


			// At end of data with no detail to reprint: with no groups the body loop ends. With
			// groups, the footers are refreshed and the index moves past the detail.
			if (this.m_report.m_dataLayer.EOF && (!this.m_sections.m_bPrintDetailFlag))
			{
				if (this.groupCount == 0)
				{
					bQuitLoop = true;
					return false; // break out, then exitState will be set to false.
				}

				for (int i = 0; i < this.groupCount; i++)
				{
					Section sectBand = this.m_sections[this.groupFootersStartPos + i];
					this.m_report.m_bindingLayer.UpdateBoundFields(sectBand);
					this.m_report.m_bindingLayer.UpdateBoundSubReports(sectBand);
					sectBand.RunControlScripts(m_report);
				}

				this.sectionPrintIndex++;
				bPreprocessDetail = true;
				return false; // break out, then exitState will be set to false.
			}

			return false;
		}

		/// <summary>
		/// Processes the detail section
		/// </summary>
		/// <param name="bQuitLoop">Shows whether to quit the loop</param>
		/// <returns>true if there is any need of continuation</returns>
		private bool ProcessDetailPhase3(out bool bQuitLoop)
		{
			// Runs after a detail is placed. It refreshes group footer bindings and the page
			// caches, then moves to the next record unless the Format handler cleared NextRecord.
			bQuitLoop = false;

			for (int i = 0; i < this.groupCount; ++i)
			{
				Section sectBand = this.m_sections[this.groupFootersStartPos + i];
				this.m_report.m_bindingLayer.UpdateBoundFields(sectBand);
				this.m_report.m_bindingLayer.UpdateBoundSubReports(sectBand);
				sectBand.RunControlScripts(m_report);
			}

			if (this.pageHeaderBindingCache != null)
			{
				this.pageHeaderBindingCache.Update(m_report);
			}

			if (this.pageFooterBindingCache != null)
			{
				this.pageFooterBindingCache.Update(m_report);
			}

			// Without NextRecord the same record stays current, and the loop returns to the detail
			// for another instance.
			if ((this.m_report.m_layoutAction & Layout.LayoutAction.NextRecord) == 0)
			{
				return false; // break out, then exitState will be set to false.
			}

			if (this.GetNextRecord(null, null) == false) // EOF
			{
				// At end of data with no detail to reprint: with no groups, the body loop ends;
				// otherwise the index moves to the first group footer.
				if (this.m_sections.m_bPrintDetailFlag == false)
				{
                    if (this.IsGroupFooterExist() == false && this.IsRepeatDetailToFill())
                    {
						this.RepeatDetailToFill();
                    }

					if (this.groupCount == 0)
					{
						bQuitLoop = true;
						return false; // break out, then exitState will be set to false.
					}

					this.sectionPrintIndex++;
					return true; // continue to loop
				}
			}
			else
			{
                // Reads the new record's group values, which HasGroupValueChanged compares with
                // the cached ones.
                for (int i = 0; i < this.groupCount; i++)
                {
                    this.m_report.m_bindingLayer.UpdateGroupValue(this.groupHeadersStartPos + i);
                }
			}

			return false;
		}

		/// <summary>
		/// Processes the group footer phase 3
		/// </summary>
		/// <returns>true if the last group footer at the end of the data has been processed</returns>
		private bool ProcessGroupFooterPhase3()
		{
			// Converts the footer's position to a group level. Example: with two groups, the first
			// footer gives 2 - 0 - 1 = 1 and the second gives 0.
			int relIdx = this.groupCount - ((this.sectionPrintIndex - this.groupFootersStartPos)) - 1;
			this.FixUpGroupTotals(relIdx);

			// The last footer at end of data finishes the body and moves to phase 4.
			if ((this.sectionPrintIndex - this.groupFootersStartPos) == (this.groupCount - 1))
			{
				if (this.m_report.m_dataLayer.EOF && (!this.m_sections.m_bPrintDetailFlag))
				{
					this.m_phase = 4;
					return true;
				}
			}

			this.m_aggregator.ResetGroupTotals(relIdx);

			// Number of groups outside this footer's level. If any of them changed value, the next
			// footer follows. Otherwise, unless the data has ended, the index jumps back to this
			// level's header to start its next group.
			int nOuterGroups = this.groupCount - (this.sectionPrintIndex - this.detailPos - 1) - 1;
			for (int idx = 0; idx < nOuterGroups; idx++)
			{
				if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + idx))
				{
					this.sectionPrintIndex++;
					return false;
				}
			}			

			if (this.m_report.m_dataLayer.EOF && (!this.m_sections.m_bPrintDetailFlag))
			{
				this.sectionPrintIndex++;
			}
			else
			{
				this.sectionPrintIndex = this.groupHeadersStartPos + relIdx;
			}

			return false;
		}

		/// <summary>
		/// For main reports only: reads the current orientation, falling back to PageSettings if
		/// the printer service throws. When orientation or margins differ from the last ones
		/// applied, it recalculates the page geometry and updates the layout surface and page
		/// settings.
		/// </summary>
		private void CheckForOrientationAndMarginsChange()
		{
			if (this.IsSubReport)
			{
				return;
			}

			bool landscape;
			try
			{
				landscape = this.m_report.PrinterService.IsLandscape(this.m_report.PageSettings);
			}
			catch
			{
				landscape = (this.m_report.PageSettings.Orientation == PageOrientation.Landscape);
			}

			m_report.PrinterPageSettings = new PrinterPageSettings(
				landscape,
				m_report.PrinterPageSettings.PaperWidth,
				m_report.PrinterPageSettings.PaperHeight);

			PageOrientation orientation = m_report.PrinterPageSettings.IsLandscape
				? PageOrientation.Landscape
				: PageOrientation.Portrait;

			Margins margins = m_report.GetCurrentPageMargins();

			if (m_curOrientation != orientation || !margins.Equals(m_report.m_page.Margins))
			{
				this._baseWidth = m_report.PrintWidth;
				m_report.CalcBoundaries();

				RectangleF destRect = m_report.PageRect;
				// The destination is widened to hold the print width. Example: left 1, right 7.5,
				// width 8 gives a width of 8.
				destRect.Width = Math.Max(m_report.PageRect.Right, m_report.PageRect.Left + this._baseWidth) - destRect.Left;
				m_pageLayout.SetSurface(m_report.m_page, destRect.Left, destRect.Top, destRect.Right, destRect.Bottom);

				m_report.m_page.Orientation = orientation;
				m_report.m_page.Width = m_report.CanvasSize.Width;
				m_report.m_page.Height = m_report.CanvasSize.Height;
				m_report.m_page.Margins.Left = margins.Left;
				m_report.m_page.Margins.Right = margins.Right;
				m_report.m_page.Margins.Top = margins.Top;
				m_report.m_page.Margins.Bottom = margins.Bottom;

				m_curOrientation = orientation;
			}
		}

		private PageOrientation m_curOrientation = PageOrientation.Default;

		private bool PageAllowsPageHeaderFooter
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the last section of Detail type, cast to Detail.
		/// </summary>
		private Detail GetDetailSection()
		{
			Section pDetail = null;
			foreach (object obj in this.m_sections)
			{
				Section band = obj as Section;
				if (band.Type == SectionType.Detail)
				{
					pDetail = band; 
				}
			}
			return pDetail as Detail;
		}

		private bool IsGroupFooterExist()
		{
			foreach(Section sec in m_sections)
			{
				if (sec.Type == SectionType.GroupFooter)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// When RepeatToFill is set, it throws if the detail also has an enabled page break,
		/// subreports, or a NewPage or NewColumn setting.
		/// </summary>
		private bool IsRepeatDetailToFill()
		{
			var detail = GetDetailSection();
			if(detail.RepeatToFill)
			{
				if(detail.HasActivePageBreak())
					throw new Exception(Resources.RepeatToFill_EnabledPageBreak);

				if(detail.HasSubReports())
					throw new Exception(Resources.RepeatToFill_SubReport);

				if(detail.NewPage != NewPage.None)
					throw new Exception(Resources.RepeatToFill_Newpage);
				
				if(detail.NewColumn != NewColumn.None)
					throw new Exception(Resources.RepeatToFill_NewColumn);
			}
			return detail.RepeatToFill;
		}

		private void RepeatDetailToFill()
		{
			RepeatDetailToFill(0);
		}

		private void RestoreControlsDataOnDetail()
		{ 
			var detail = GetDetailSection();
			detail.RestoreDataAfterRepeatDetails();
		}

		/// <summary>
		/// Repeat detail if repeatToFill=true, NewPage=none, no subreport, no enabled pageBreak.
		/// </summary>
		private void RepeatDetailToFill(float height)
		{
			// Adds repeated copies of the detail while each copy fits in the space left minus
			// height. It stops at 1000 copies or when adding a copy no longer reduces the space
			// left by at least Epsilon. Example: 2.5 left after the reserve, detail 0.6, each copy
			// using 0.6: copies are added at 2.5, 1.9, 1.3 and 0.7, and the loop stops at 0.1.
			var detail = GetDetailSection();

			if(detail == null)
				return;
			
			m_pageLayout.m_repeatDetailFilled = false;
			detail._isRepeated = true;

			int safeCnt = 0;
			bool bLoop = true;
			
			while(bLoop && IsRepeatDetailToFill())
			{
				++safeCnt;
            
				detail.NewIdentity();
				FormatSection(detail);

				float spaceLeft = (m_pageLayout.SpaceLeft() - height);

				bLoop = (detail.Height < spaceLeft && safeCnt < 1000);
				if(bLoop)
				{
					detail._bFormatCompleted = true;
					m_pageLayout.AddSection(detail);
					detail._bFormatCompleted = false;
				}

				float remaining = m_pageLayout.SpaceLeft() - height;
				if (spaceLeft - remaining < Epsilon)
				{
					break;
				}
			}

			detail._isRepeated = false;
			m_pageLayout.m_repeatDetailFilled = true;
		}

		/// <summary>
		/// For main reports only. The visible page footer and page header heights together must be
		/// less than the page height, otherwise a ReportException is thrown. Once the report header
		/// is completed, the page header is formatted and added, and the footer's height is
		/// reserved.
		/// </summary>
		private void ProcessPageHeaderFooter(bool bProcessForFlexSize)
		{
			if(!IsSubReport)
			{
				float req = 0;

				if (pPageFooterSection != null)
				{
					if(pPageFooterSection.IsVisible())
					{
						RestoreRects(pPageFooterSection);
						if (bProcessForFlexSize == true)
						{
							ProcessFlexSize(pageFooterIndex);
						}
						req += pPageFooterSection.Height;
					}
				}

				if(pPageHeaderSection != null && pPageHeaderSection.IsVisible() == true)
				{
					ProcessFlexSize(pageHeaderIndex);
					req += pPageHeaderSection.Height;
				}

				if (req >= m_pageLayout.GetDestinationRect().Height)
				{
					throw new ReportException(Resources.ProcessReportException2) { ErrorCode = ReportProcessingError.InvalidReport };
				}

				if (m_pageLayout.IsReportHeaderCompleted())
				{
					// The header is placed if there is no report header, if phase 2 has passed, or
					// if the space left exceeds the header and footer heights.
					if (pReportHeaderSection == null || m_phase > 2 || m_pageLayout.SpaceLeft() > req)
					{
						if(pPageHeaderSection != null)
						{
							pPageHeaderSection.NewIdentity();

							// Header fields are rebound only while records remain; after the end
							// they keep their last values.
							if (false == m_report.m_dataLayer.EOF)
								m_report.m_bindingLayer.UpdateBoundFields(pPageHeaderSection);

							m_aggregator.ApplyLevel0TotalFields(pageHeaderIndex);
							FormatSection(pPageHeaderSection);

							if (bProcessForFlexSize == true)
							{
								ProcessFlexSize(pageHeaderIndex);
							}

							pPageHeaderSection._bFormatCompleted = true;
						
							if(IsCancelled)
							{
								// On cancellation the footer reservation is cleared before
								// returning.
								m_pageLayout.SetPageFooterReserve(0);
								return;
							}

							m_pageLayout.ResetIncrementalLayout();
							m_pageLayout.AddSection(pPageHeaderSection);

							pPageHeaderSection._bFormatCompleted = false;

							if(IsCancelled)
							{
								m_pageLayout.SetPageFooterReserve(0);
								return;
							}

							if (pPageFooterSection != null)
							{
								m_pageLayout.SetPageFooterReserve(pPageFooterSection.IsVisible() ? pPageFooterSection.Height : 0);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the page footer once per page. A footer already in the layout list stops it. Page
		/// totals are released for the counted details before formatting. The flex-sized height is
		/// kept only when bProcessForFlexSize is true.
		/// </summary>
		private void ProcessPageFooter(bool bProcessForFlexSize)
		{
			if(pPageFooterSection == null || IsSubReport)
				return;

			int i;
			for(i = m_pageLayout.GetListCount()-1; i>=0; i--)
			{
				if(m_pageLayout.GetItem(i).m_sectType == SectionType.PageFooter)
				{
					return;
				}
			}

			pPageFooterSection.NewIdentity();
			
			m_aggregator.UnQueuePageTotals(m_pageLayout.GetDetailCountForTotals());
			m_aggregator.ApplyLevel0TotalFields(pageFooterIndex);

			FormatSection(pPageFooterSection);

			float h = pPageFooterSection.Height;

			ProcessFlexSize(pageFooterIndex);

			if (!(bProcessForFlexSize))
			{
				pPageFooterSection.Height = h;
			}

			if(IsCancelled)
				return;

			m_pageLayout.AddSection(pPageFooterSection);

			if (pPageFooterSection.IsVisible())
			{
				m_pageLayout.SetPageFooterReserve(pPageFooterSection.Height);
			}
		}

		/// <summary>
		/// Tracks which totals a laid-out item still lacks, as bit masks per group level or
		/// one-byte flags. IsComplete is true when every mask and flag is zero.
		/// </summary>
		internal class PendingFixup
		{
			public uint groupIncomplete;
			public uint pageCountIncomplete;
			public byte reportIncomplete;
			public byte pageIncomplete;
			public byte pageCountRunningIncomplete;
			public PageLayout.RenderRegion region;
			public int sectionIndex;
			public PageLayout.LayoutItem m_item;
			public bool m_bTemp;
			
			public PendingFixup()
			{
				this.m_item = null;
				this.m_bTemp = false;
			}

			public bool IsComplete
			{
				get
				{
					return this.pageCountIncomplete == 0 
						&& this.pageCountRunningIncomplete == 0 
						&& this.groupIncomplete == 0 
						&& this.reportIncomplete == 0 
						&& this.pageIncomplete == 0;
				}
			}
		}
        
		/// <summary>
		/// Records that a layout item needs totals filled in later. A non-temporary request for an
		/// item already pending reuses its entry and updates the region. Otherwise a new entry is
		/// created, the section's data is backed up once, and flags are set from each total entry.
		/// Non-temporary entries also register their page as delayed with this report or its
		/// parent.
		/// </summary>
		internal PendingFixup AddFixUp(bool a_bTemp, PageLayout.LayoutItem a_item, PageLayout.RenderRegion a_region)
		{
			if (this.m_fixups == null)
			{
				this.m_fixups = new System.Collections.Generic.List<PendingFixup>();
			}

			PendingFixup s;

			if (a_bTemp == false)
			{
				int i;
				int nOfFix;

				nOfFix = this.m_fixups.Count;
				for (i = 0; i < nOfFix; i++)
				{
					PageLayout.LayoutItem it = this.m_fixups[i].m_item;
					
					if (a_item == it)
					{
						break;
					}
				}
				if (i != nOfFix)
				{
					s = this.m_fixups[i];
					s.m_bTemp = false;
					s.region = a_region;
					
					if (this.IsSubReport)
					{
						((SectionReport)this.m_parentReport).delayedPages.AddFixUp(a_region.m_page);
					}
					else
					{
						this.m_report.delayedPages.AddFixUp(a_region.m_page);
					}
					
                    return s;
				}
			}

			{
				int i;
				int nOfFix;
				Section pSection;

				int n = this.m_sections.IndexOf(a_item.pSection);

				s = new PendingFixup();

				s.m_bTemp = a_bTemp;
				s.groupIncomplete = 0;
				s.pageCountIncomplete = 0;
				s.pageCountRunningIncomplete = 0;
				s.pageIncomplete = 0;
				s.reportIncomplete = 0;
				s.m_item = a_item;
				s.region = a_region;
				s.sectionIndex = n;
				pSection = a_item.pSection;

				if (a_item.m_bSaved == false)
				{
					a_item.m_SectionData = pSection.BackupData();
					a_item.m_bSaved = true;
				}

				if (pSection.m_totalsInfo == null)
				{
					pSection.m_totalsInfo = new System.Collections.ArrayList();
				}

				// Each SubTotal sets the bit for its group. Example: groupIndex 2 sets bit 4, and
				// groupIndex 0 or lower sets bit 1.
				nOfFix = pSection.m_totalsInfo.Count;
				for (i = 0; i < nOfFix; i++)
				{
					TotalsAggregator.TotalEntry entry = (TotalsAggregator.TotalEntry)pSection.m_totalsInfo[i];
					SummaryType summType = entry.GetSMType();
					if (summType == SummaryType.GrandTotal)
					{
						s.reportIncomplete = 1;
					}
					else if (summType == SummaryType.SubTotal)
					{
						if (entry.groupIndex > 0)
						{
							s.groupIncomplete |= (uint)(1 << ((TotalsAggregator.TotalEntry)pSection.m_totalsInfo[i]).groupIndex);
						}
						else
						{
							s.groupIncomplete |= (uint)1;
						}
					}
					else if (summType == SummaryType.PageTotal)
					{
						s.pageIncomplete = 1;
					}
					else if (summType == SummaryType.PageCount)
					{
						if (entry.GetSMRunning() != 0)
						{
							// A running page count is needed only on the first piece of an item,
							// when splitStart is 0 or -1.
							if (a_item.m_splitStart == 0 || a_item.m_splitStart == -1)
							{
								s.pageCountRunningIncomplete = 1;
							}
						}
						else
						{
							if (entry.groupIndex != -1)
							{
								if (entry.groupIndex > 0)
								{
									s.pageCountIncomplete = (uint)(1 << ((TotalsAggregator.TotalEntry)pSection.m_totalsInfo[i]).groupIndex);
								}
								else
								{
									s.pageCountIncomplete |= (uint)1;
								}
							}
							else
							{
								s.reportIncomplete = 1;
							}
						}
					}
				}
			}

			if (a_bTemp == false)
			{
				if (this.IsSubReport)
				{
					((SectionReport)this.m_parentReport).delayedPages.AddFixUp(a_region.m_page);
				}
				else
				{
					this.m_report.delayedPages.AddFixUp(a_region.m_page);
				}
			}
			this.m_fixups.Add(s);

			return s;
		}


		private System.Collections.Generic.IList<PendingFixup> m_fixups;

		/// <summary>
		/// Settles page counts for one group level, or running counts when running is true, on
		/// items ready for output or already output. Only items with an instance id up to ec_id
		/// qualify, and page footers always do. Each item's saved data is swapped in, counts
		/// committed and saved back, and the live data restored.
		/// </summary>
		public void FixupGroupPageCounts(uint ec_id, int level, bool running)
		{
			if (this.m_fixups == null)
			{
				return;
			}

			// Level 0 or below uses bit 1; level 2 uses bit 4.
			int scope = 1;
			if (level > 0)
			{
				scope <<= level;
			}
			
			int nOfFix = this.m_fixups.Count;
			int i = 0;
			while (i < nOfFix)
			{
				PendingFixup pItem = this.m_fixups[i];
					
				if (pItem.m_item.m_bReadyForOutput || pItem.m_item.m_bOutputCompleted)
				{
					Section pSection = this.m_sections[pItem.sectionIndex];

					if ((pItem.pageCountRunningIncomplete != 0) && running)
					{
						if (pItem.m_item.m_instanceID <= ec_id || pItem.m_item.m_sectType == SectionType.PageFooter)
						{
							PageLayout.SectionData ip;

							ip = pSection.BackupData();
							pSection.RestoreData(pItem.m_item.m_SectionData);
						
							if (pSection.m_bNeedsFixUp && (pItem.pageCountRunningIncomplete != 0))
							{
								this.CommitPageCounts(pSection.m_totalsInfo, true);
							}
						
							pItem.pageCountRunningIncomplete = 0;
							if (pItem.IsComplete)
							{
								if (pItem.m_bTemp != false)
								{
								 	pSection.m_bNeedsFixUp = false;
									pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
								}
								else
								{
									this.OutputFixup(pItem);
								}

								// Removing an entry shifts the list, so the count and index are
								// stepped back before i++.
								this.m_fixups.RemoveAt(i);
								nOfFix--;
								i--;
							}
							else
							{
								pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
							}

							pSection.RestoreData(ip);
						}
					}
					
					if (running == false)
					{
						if (((int)pItem.pageCountIncomplete & scope) != 0)
						{
							if (pItem.m_item.m_instanceID <= ec_id || pItem.m_item.m_sectType == SectionType.PageFooter)
							{
								PageLayout.SectionData ip;
								ip = pSection.BackupData();
								pSection.RestoreData(pItem.m_item.m_SectionData);
						
								if (pSection.m_bNeedsFixUp && (((int)pItem.pageCountIncomplete & scope) != 0))
								{
									this.CommitPageCounts(pSection.m_totalsInfo, false);
								}

								pItem.pageCountIncomplete &= (uint)(~(scope));
								if (pItem.IsComplete)
								{
									if (pItem.m_bTemp)
									{
									 	pSection.m_bNeedsFixUp = false;
										pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
									}
									else
									{
										this.OutputFixup(pItem);
									}

									this.m_fixups.RemoveAt(i);
									nOfFix--;
									i--;
								}
								else
								{
									pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
								}

								pSection.RestoreData(ip);
							}
						}
					}
				}

				i++;
			}
		}

		/// <summary>
		/// Commits subtotals for one group level into every pending item flagged for it, then
		/// clears that bit. Completed items are output or resaved and removed, and the others are
		/// resaved with the new values.
		/// </summary>
		public void FixUpGroupTotals(int level)
		{
			if (this.m_fixups == null)
			{
				return;
			}

			int scope = 1;
			if (level > 0)
			{
				scope = scope << level;
			}

			int nOfFix = this.m_fixups.Count;
			int i = 0;
			while (i < nOfFix)
			{
				PendingFixup pItem = this.m_fixups[i];
					
				if ((pItem.groupIncomplete & scope) != 0)
				{
					Section pSection = this.m_sections[pItem.sectionIndex];
					PageLayout.SectionData ip;
				
					ip = pSection.BackupData();
					pSection.RestoreData(pItem.m_item.m_SectionData);
					bool bHeaderRendered = false;

					// A repeated piece with OnPageIncludeNoDetail skips the commit when another
					// instance of the same group's header is in the layout list.
					if (pItem.m_item.bRepeatPiece && (pItem.m_item.m_repStyle == SectionReportModel.RepeatStyle.OnPageIncludeNoDetail))
					{
						int nItems = this.m_pageLayout.GetListCount();
						int j;
						for (j = 0; j < nItems; j++)
						{
							if (this.m_pageLayout.GetItem(j).m_sectType == SectionType.GroupHeader
								 && (this.m_pageLayout.GetItem(j).m_instanceID != pItem.m_item.m_instanceID)
								 && (this.m_pageLayout.GetItem(j).pSection.m_groupIndex == pItem.m_item.pSection.m_groupIndex))
							{
								break;
							}
						}
						if (j != nItems)
						{
							bHeaderRendered = true;
						}
					}

					if (bHeaderRendered == false)
					{
						this.CommitTotalArray(pSection.m_totalsInfo, SummaryType.SubTotal, level);
					}

					pItem.groupIncomplete &= (uint)(~(scope));
					if (pItem.IsComplete)
					{
						if (pItem.m_bTemp)
						{
							pSection.m_bNeedsFixUp = false;
							pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
						}
						else
						{
							this.OutputFixup(pItem);
							// Output data is resaved unless this was the item's last piece, so
							// later pieces render with the committed values.
							if (!(pItem.m_item.m_bLastPiece))
							{
								pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
							}
						}
						this.m_fixups.RemoveAt(i);
						nOfFix--;
						i--;
					}
					else
					{
						pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
					}

					pSection.RestoreData(ip);
				}

				i++;
			}
		}
		/// <summary>
		/// Final pass over all pending items regardless of flags. Each gets its page count and
		/// grand totals committed, is output or resaved, and is removed, so the list ends empty.
		/// </summary>
		public void FixUpGrandTotals()
		{
			if (this.m_fixups == null)
			{
				return;
			}

			int nOfFix = this.m_fixups.Count;

			int i = 0;
			while (i < nOfFix)
			{
				PendingFixup pItem = this.m_fixups[i];
				Section pSection = this.m_sections[pItem.sectionIndex];

				if (pItem.m_item.m_SectionData != null)
				{
					pSection.RestoreData(pItem.m_item.m_SectionData);
				}

				this.CommitTotalArray(pSection.m_totalsInfo, SummaryType.PageCount);
				this.CommitTotalArray(pSection.m_totalsInfo, SummaryType.GrandTotal);

				if (pItem.m_bTemp)
				{
					pSection.m_bNeedsFixUp = false;
					pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
				}
				else
				{
					this.OutputFixup(pItem);
				}

				this.m_fixups.RemoveAt(i);
				nOfFix--;
				i--;
				i++;
			}
		}

		/// <summary>
		/// Renders a finished fix-up item into its saved region. Only items whose layout action
		/// includes RenderReport, and which are not temporary, are drawn. BeforePrint runs for the
		/// first piece or when subreports are present; AfterPrint and subreport cleanup run on the
		/// last piece. Afterwards the page is removed from the delayed set.
		/// </summary>
		private void OutputFixup(PendingFixup a_item)
		{
			PageLayout.LayoutItem t_curItem = a_item.m_item;
			Section t_pSection = t_curItem.pSection;

			if ((t_curItem.m_la & Layout.LayoutAction.RenderReport) == 0)
			{
				return;
			}
			if (a_item.m_bTemp)
			{
				return;
			}

			this.m_report.SetTOCActiveSection(t_pSection);
			if (t_curItem.m_splitStart == 0 || t_pSection.HasSubReports())
			{
				this.BeforePrintSection(t_pSection, a_item.region);
			}    
			t_pSection.Render(a_item.region, this.m_pageLayout.DrawingLog);
			a_item.region.m_page.RefreshPageInTheCache();
			if (t_pSection.HasSubReports())
			{
				PageLayout.SubReportRenderParams regionX;
				// The subreport target uses the page's destination rectangle with the item's X and
				// width, is moved down by the item's render offset, and is as tall as the split
				// range.
				regionX = default(PageLayout.SubReportRenderParams);

				regionX.m_execID = t_curItem.m_instanceID;
				regionX.m_execID2 = t_curItem.m_uniqueID;
				regionX.m_page = a_item.region.m_page;
				regionX.m_splitPos = t_curItem.m_splitStart;
				regionX.m_targetRect = this.m_pageLayout.GetDestinationRect();
				regionX.m_targetRect.X = a_item.region.outRect.X;
				regionX.m_targetRect.Width = a_item.region.outRect.Width;
				regionX.m_targetRect.Y += t_curItem.m_renderRect.Y;
				regionX.m_targetRect.Height = t_curItem.m_splitRange;
				regionX.m_bParentAtStartOfPage = true;
				regionX.m_fromFixUp = true;

				t_pSection.SR_Render(regionX);

			}
			if (t_curItem.m_bLastPiece)
			{
				if (t_pSection.HasSubReports())
				{
					t_pSection.SR_Cleanup(t_curItem.m_instanceID);
				}
				this.AfterPrintSection(t_pSection, a_item.region);
			}

			if (this.IsSubReport)
			{
				((SectionReport)this.m_parentReport).delayedPages.RemoveFixUp(a_item.region.m_page);
			}
			else
			{
				this.m_report.delayedPages.RemoveFixUp(a_item.region.m_page);
			}
		}

		/// <summary>
		/// Commits page totals into pending items flagged for them, then completes, outputs or
		/// resaves each one as the other fix-up passes do.
		/// </summary>
		public void FixUpPageTotals()
		{

			if (this.m_fixups == null)
			{
				return;
			}

			int nOfFix = this.m_fixups.Count;

			int i = 0;
			while (i < nOfFix)
			{
				PendingFixup pItem = this.m_fixups[i];
				if (pItem.pageIncomplete != 0)
				{
					Section pSection = this.m_sections[pItem.sectionIndex];

					PageLayout.SectionData ip;
					ip = pSection.BackupData();
					pSection.RestoreData(pItem.m_item.m_SectionData);
					this.CommitTotalArray(pSection.m_totalsInfo, SummaryType.PageTotal);
					pItem.pageIncomplete = 0;
					if (pItem.IsComplete)
					{
						if (pItem.m_bTemp)
						{
							pSection.m_bNeedsFixUp = false;
							pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
						}
						else
						{
							this.OutputFixup(pItem);
						}

						this.m_fixups.RemoveAt(i);
						nOfFix--;
						i--;
					}
					else
					{
						pItem.m_item.m_SectionData = pSection.ResaveData(pItem.m_item.m_SectionData);
					}

					pSection.RestoreData(ip);
				}
				i++;
			}
		}

		/// <summary>
		/// Writes page counts into PageCount totals. Group counts are the running page number plus
		/// 1 minus the group's counter, split into running and non-running passes. Report-wide
		/// counts are the running page number plus 1. ReportInfo controls receive it through their
		/// own setters.
		/// </summary>
		private void CommitPageCounts(System.Collections.IList totalsInfo, bool running)
		{
			if (totalsInfo == null)
			{
				return;
			}
			
			int nOfTotal = totalsInfo.Count;
			int i = 0;
			
			while (i < nOfTotal)
			{
				TotalsAggregator.TotalEntry pTotal = (TotalsAggregator.TotalEntry)totalsInfo[i];

				if (pTotal.GetSMType() == SummaryType.PageCount)
				{
					if (pTotal.groupIndex != -1)
					{
						if (running && (pTotal.GetSMRunning() != 0))
						{
							double count = this.m_report.GetRunningPageNo() + 1
								- this.groupPageCounters[pTotal.groupIndex];
							((IRenderable)pTotal.Control).SetDefaultBoundValue(count);
						}
						else if (running == false && (pTotal.GetSMRunning() == 0))
						{
							double count = this.m_report.GetRunningPageNo() + 1
								- this.groupPageCounters[pTotal.groupIndex];

							ReportInfo reportInfo = pTotal.Control as ReportInfo;
							if (reportInfo != null)
							{
								reportInfo.SetPageMValue(count);
							}
							else
							{
								((IRenderable)pTotal.Control).SetDefaultBoundValue(count);
							}
						}
					}
					else
					{
						double count = this.m_report.GetRunningPageNo() + 1;
						
						ReportInfo reportInfo = pTotal.Control as ReportInfo;
						if (reportInfo != null)
						{
							reportInfo.SetPageNValue(count);
						}
						else
						{
							((IRenderable)pTotal.Control).SetDefaultBoundValue(count);
						}
					}
				}
				i++;
			}
		}

		private void CommitTotalArray(System.Collections.IList totalsInfo, SummaryType pHowFile)
		{
			this.CommitTotalArray(totalsInfo, pHowFile, -1);
		}

		/// <summary>
		/// Writes the final values of one summary type into their controls. SubTotal entries must
		/// match level. PageCount entries also go through with GrandTotal, but only report-wide
		/// ones, which get the running page number.
		/// </summary>
		private void CommitTotalArray(System.Collections.IList totalsInfo, SummaryType pHowFile, int level)
		{
			if (totalsInfo == null)
			{
				return;
			}

			int nOfTotal = totalsInfo.Count;
			for (int i = 0; i < nOfTotal; i++)
			{
				TotalsAggregator.TotalEntry pTotal = (TotalsAggregator.TotalEntry)totalsInfo[i];
				// For SubTotal, only entries whose group index equals level are written.
				if ((pHowFile == SummaryType.SubTotal) && (level != pTotal.groupIndex))
					continue;
				if (pTotal.GetSMType() == pHowFile ||
					(pTotal.GetSMType() == SummaryType.PageCount && pHowFile == SummaryType.GrandTotal))
				{
					double r = 0;
					if (pTotal.GetSMType() == SummaryType.PageCount)
					{
						if (pTotal.groupIndex != -1)
						{
							continue;
						}
						r = this.m_report.GetRunningPageNo();
					}
					else
					{
						SummaryFunc how;
						// The summary function comes from the bound field, then from a ReportInfo,
						// and defaults to Sum.
						if (pTotal.m_pField != null)
						{
							how = pTotal.m_pField.SummaryFunc;
						}
						else if (pTotal.m_reportInfo != null)
						{
							how = pTotal.m_reportInfo.SummaryFunc;
						}
						else
						{
							how = SummaryFunc.Sum;
						}

						switch (how)
						{
							case SummaryFunc.Sum:
								r = pTotal.total;
								break;
							case SummaryFunc.Avg:
								r = pTotal.total / pTotal.count;
								break;
							case SummaryFunc.Count:
								r = pTotal.count;
								break;
							case SummaryFunc.Min:
								r = pTotal.min;
								break;
							case SummaryFunc.Max:
								r = pTotal.max;
								break;
							// Sample variance from count, sum and sum of squares. Example: values
							// 2 and 4 give count 2, total 6, squares 20, so (40 - 36) / 2 = 2, and
							// the population variant gives 4 / 4 = 1.
							case SummaryFunc.Var:
								if (pTotal.count <= 1)
								{
									r = 0;
								}
								else
								{
									r = (pTotal.count * pTotal.sqTotal - pTotal.total * pTotal.total) / (pTotal.count * (pTotal.count - 1));
								}
								break;
							case SummaryFunc.VarP:
								if (pTotal.count <= 0)
								{
									r = 0;
								}
								else
								{
									r = (pTotal.count * pTotal.sqTotal - pTotal.total * pTotal.total) / (pTotal.count * pTotal.count);
								}
								break;
							case SummaryFunc.StdDev:
								if (pTotal.count <= 1)
								{
									r = 0;
								}
								else
								{
									r = Math.Sqrt((pTotal.count * pTotal.sqTotal - pTotal.total * pTotal.total) / (pTotal.count * (pTotal.count - 1)));
								}
								break;
							case SummaryFunc.StdDevP:
								if (pTotal.count <= 0)
								{
									r = 0;
								}
								else
								{
									r = Math.Sqrt((pTotal.count * pTotal.sqTotal - pTotal.total * pTotal.total) / (pTotal.count * pTotal.count));
								}
								break;
							// The D functions use their own dcount, dtotal and dsqTotal
							// accumulators.
							case SummaryFunc.DSum:
								r = pTotal.dtotal;
								break;
							case SummaryFunc.DAvg:
								r = pTotal.dtotal / pTotal.dcount;
								break;
							case SummaryFunc.DCount:
								r = pTotal.dcount;
								break;
							case SummaryFunc.DVar:
								if (pTotal.count <= 1)
								{
									r = 0;
								}
								else
								{
									r = (pTotal.dcount * pTotal.dsqTotal - pTotal.dtotal * pTotal.dtotal) / (pTotal.dcount * (pTotal.dcount - 1));
								}
								break;
							case SummaryFunc.DVarP:
								if (pTotal.count <= 0)
								{
									r = 0;
								}
								else
								{
									r = (pTotal.dcount * pTotal.dsqTotal - pTotal.dtotal * pTotal.dtotal) / (pTotal.dcount * pTotal.dcount);
								}
								break;
							case SummaryFunc.DStdDev:
								if (pTotal.count <= 1)
								{
									r = 0;
								}
								else
								{
									r = Math.Sqrt((pTotal.dcount * pTotal.dsqTotal - pTotal.dtotal * pTotal.dtotal) / (pTotal.dcount * (pTotal.dcount - 1)));
								}
								break;
							case SummaryFunc.DStdDevP:
								if (pTotal.count <= 0)
								{
									r = 0;
								}
								else
								{
									r = Math.Sqrt((pTotal.dcount * pTotal.dsqTotal - pTotal.dtotal * pTotal.dtotal) / (pTotal.dcount * pTotal.dcount));
								}
								break;
							default:
								r = 0;
								break;
						}
					}
					ReportInfo reportInfo = pTotal.Control as ReportInfo;
					if (reportInfo != null)
					{
						reportInfo.SetPageMValue(r);
					}
					else if (pTotal.isDate)
					{
						DateTime dt = DateTime.FromOADate(r);
						((IRenderable)pTotal.Control).SetDefaultBoundValue(dt);
					}
					else
					{
						((IRenderable)pTotal.Control).SetDefaultBoundValue(r);
					}
				}
			}
		}

		/// <summary>
		/// Serializes the current piece under the given ids. The layout pieces go first, then the
		/// section count, then each section's control data followed by its totals, and the piece
		/// remembers which slice of the global totals list is active. LoadExec2Info must read in
		/// this order.
		/// </summary>
		private void SaveExec2Info(uint a_execID, uint a_execID2)
		{
			ExecEnvironment pEnv;
			
			pEnv = this.GetExecEnv(a_execID, true);
	
			if (pEnv == null)
			{
				return;
			}

			ExecPiece pPID = pEnv.GetExecPiece(a_execID2, true);

			pPID.ClearContent();

			pPID.pStream = new System.IO.MemoryStream();
			this.m_pageLayout.ExchangePerPiece(pPID.pStream, pPID.m_itemArray, pPID.m_commitArray, true);

			int nSections;
			int i;
			nSections = this.m_sections.Count;

			BinaryWriter bw = new BinaryWriter(pPID.pStream);
			bw.Write(nSections);

			for (i = 0; i < nSections; i++)
			{
				this.m_sections[i].SaveControlData(pPID.pStream);
				this.m_aggregator.SaveTotalsData(bw, i);
			}

			if (this.m_aggregator.Totals != null)
			{
				nSections = this.m_aggregator.Totals.Count;
				if (nSections > 0)
				{
					// Records where the current totals start and end in the global list. Example:
					// totals held at positions 4 to 7 are restored as that range.
					pPID.StartTotalIndex = this.m_aggregator.TotalsForGlobalStored.IndexOf(this.m_aggregator.Totals[0]);
					pPID.EndTotalIndex = this.m_aggregator.TotalsForGlobalStored.IndexOf(this.m_aggregator.Totals[nSections - 1]);
				}
			}
		}

		/// <summary>
		/// Restores a piece saved by SaveExec2Info. A missing environment leaves everything as it
		/// is. A missing piece marks the layout dirty. After reading, the stream reference is
		/// dropped, and the totals list is rebuilt from the recorded global range.
		/// </summary>
		private void LoadExec2Info(uint a_execID, uint a_execID2)
		{
			ExecEnvironment pEnv;

			pEnv = this.GetExecEnv(a_execID, false);

			if (pEnv == null)
			{
				return;
			}

			ExecPiece pPID = pEnv.GetExecPiece(a_execID2, false);

			if (pPID == null)
			{
				this.m_pageLayout.SetDirty(true);
				return;
			}

			if (pPID.pStream == null)
			{
				return;
			}

			pPID.pStream.Seek(0, System.IO.SeekOrigin.Begin);

			BinaryReader br = new BinaryReader(pPID.pStream);
			this.m_pageLayout.ExchangePerPiece(pPID.pStream, pPID.m_itemArray, pPID.m_commitArray, false);

			int i, n;
			n = this.m_sections.Count;
			// The stored section count is read only to move past it; the current collection size
			// decides how many sections are loaded.
			br.ReadInt32();

			for (i = 0; i < n; i++)
			{
				// continue to load the section per-instance info
				this.m_sections[i].LoadControlData(pPID.pStream);

				// load the totals for use
				this.m_aggregator.LoadTotalsData(br, i);
			}

			// release the reference
			pPID.pStream = null;

			// Load the Totals list
			this.m_aggregator.Clear();

			int start, end;
			start = pPID.StartTotalIndex;
			end = pPID.EndTotalIndex;
			if (start != -1 && end != -1)
			{
				for (int i1 = start; i1 <= end; i1++)
				{
					TotalsAggregator.TotalEntry t = this.m_aggregator.TotalsForGlobalStored[i1];
					this.m_aggregator.Totals.Add(t);
				}
			}
		}

		/// <summary>
		/// Copies the per-instance fields and layout items into the environment when bToNata is
		/// true, and back into the processor when false, clearing the destination list first.
		/// Exceptions during the exchange are caught and not rethrown.
		/// </summary>
		private void ExchangePerInstance(ExecEnvironment pEnv, bool bToNata)
		{
			int i, n;
			try
			{
				if (bToNata)
				{
					pEnv.phase = this.m_phase;
				}
				else
				{
					this.m_phase = pEnv.phase;
				}

				if (bToNata)
				{
					pEnv.baseWidth = this._baseWidth;
					pEnv.bAnyOutputAtAll = this.m_bAnyOutputAtAll;
					pEnv.instanceID = this.m_instanceID;
					pEnv.sectionPrintIndex = this.sectionPrintIndex;
					pEnv.bSubReportEndFired = this.m_bSubReportEndFired;
					pEnv.dataLayer = this.m_report.m_dataLayer;
				}
				else
				{
					this._baseWidth = pEnv.baseWidth;
					this.m_bAnyOutputAtAll = pEnv.bAnyOutputAtAll;
					this.m_instanceID = pEnv.instanceID;
					this.sectionPrintIndex = pEnv.sectionPrintIndex;
					this.m_bSubReportEndFired = pEnv.bSubReportEndFired;
					this.m_report.m_dataLayer = pEnv.dataLayer;
				}

				if (bToNata == false)
				{
					this.m_pageLayout.ClearLayout();
				}
				else
				{
					pEnv.ClearLayoutList();
				}

				if (bToNata)
				{
					n = this.m_pageLayout.GetListCount();
				}
				else
				{
					n = pEnv.m_layoutList.Count;
				}

				for (i = 0; i < n; i++)
				{
					PageLayout.LayoutItem pItem;
					if (bToNata)
					{
						pItem = this.m_pageLayout.GetItem(i);
						pEnv.m_layoutList.Add(pItem);
					}
					else
					{
						pItem = (PageLayout.LayoutItem)pEnv.m_layoutList[i];
						this.m_pageLayout.AddPiece(pItem);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Linear lookup by primary id. When the id is missing, it returns null or appends a new
		/// environment.
		/// </summary>
		private ExecEnvironment GetExecEnv(uint id, bool bCreateNew)
		{
			int idx;
			ExecEnvironment s = null;

			int n = this.m_execInfo.Count;

			for (idx = 0; idx < n; idx++)
			{
				s = (ExecEnvironment)this.m_execInfo[idx];
				if (s.m_id == id)
				{
					break;
				}
			}

			if (idx == n)
			{
				if (bCreateNew == false)
				{
					return null;
				}

				s = new ExecEnvironment();
				s.m_id = id;
				this.m_execInfo.Add(s);
			}
			return s;
		}

		public void ClearDrawingLog()
		{
			this.m_pageLayout.ClearDrawingLog();
		}
	}
}
