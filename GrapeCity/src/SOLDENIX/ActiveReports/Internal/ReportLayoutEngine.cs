/*
 * Lays out a banded report page by page. It runs a phase-driven state machine over the report
 * header, page header, group headers, detail records, group footers, report footer and page
 * footer. Each section is formatted through its events, its controls and height grow or shrink,
 * and the result goes to LayoutEngine2 for placement and output. The host calls SE_Initialize
 * before RenderPage, and each RenderPage layout pass sets its status to InProgress, Completed or
 * Cancelled. Totals not known when a piece is laid out are recorded as fix-ups and written into
 * the piece's saved section data once they resolve. When one engine serves several subreport
 * instances, SE_SetExecID swaps per-instance and per-piece state in and out of ExecEnvironment and
 * ExecPiece snapshots.
 */
namespace GrapeCity.ActiveReports.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.IO;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Document.Drawing;
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.Export;
    using GrapeCity.ActiveReports.Layout;
    using GrapeCity.ActiveReports.Rendering.IO;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// Per-run state lives in fields, not locals, because RenderPage returns after each page and
    /// must resume where it stopped; m_phase and sectionPrintIndex mark the resume point.
    /// </summary>
    internal class ReportLayoutEngine : IRenderEngine2

    {

        /// <summary>
        /// Tolerance for float comparisons of vertical positions: used when deciding whether a
        /// control overlaps the current span and whether a repeated detail still took up space.
        /// </summary>
        private const float Epsilon = 1e-06f;

        private readonly bool m_bInitializeFailed;

        public bool m_bInPageStart;

        internal SectionReport m_report;

        internal SectionTotals m_aggregator;

        internal GrapeCity.ActiveReports.SectionCollection m_sections;

        public bool m_bDelayedInit;

        /// <summary>
        /// Result of the last LayoutEngine2.OutputLayout call; ExchangePerInstance saves and
        /// restores it per instance.
        /// </summary>
        public bool m_bAnyOutputAtAll;

        /// <summary>
        /// m_execID2 and m_execID identify the piece and instance whose state is loaded now;
        /// SE_SetExecID compares incoming identifiers with them to decide what to swap.
        /// </summary>
        public uint m_execID2;

        public uint m_execID;

        internal LayoutEngine2.SubReportRenderArgs RenderSubReport;

        private float _baseWidth;

        /// <summary>
        /// Design-time bounds of each control, captured by BackupRects and written back before each
        /// Format so growth from one record does not carry into the next. For a Line the four
        /// RectangleF fields hold X1, Y1, X2 and Y2 rather than a real rectangle.
        /// </summary>
        private readonly Dictionary<ARControl, RectangleF> _controlRectsBackup = new Dictionary<ARControl, RectangleF>();

        /// <summary>
        /// Design-time section heights. ProcessPageTillFull overwrites the page header and footer
        /// entries when the PageStart event changes their heights.
        /// </summary>
        private readonly Dictionary<GrapeCity.ActiveReports.SectionReportModel.Section, float> _sectionHeightsBackup = new Dictionary<GrapeCity.ActiveReports.SectionReportModel.Section, float>();

        /// <summary>
        /// Positions of the single-instance sections in the collection, filled by
        /// SetupSectionPointers; -1 when that section kind is absent.
        /// </summary>
        private int pageHeaderIndex;

        private int pageFooterIndex;

        private int reportHeaderIndex;

        private int reportFooterIndex;

        private int detailPos;

        /// <summary>
        /// Index of the next section the body loop handles. It moves forward from group headers to
        /// the detail to group footers and jumps back to a group header when a group restarts.
        /// ExchangePerInstance saves it per instance.
        /// </summary>
        private int sectionPrintIndex;

        /// <summary>
        /// First group header index. Group lookups add an offset to this and to
        /// groupFootersStartPos, so headers must be consecutive and mirrored by consecutive footers
        /// after the detail.
        /// </summary>
        internal int groupHeadersStartPos;

        /// <summary>
        /// Number of group headers; footers are not counted separately.
        /// </summary>
        internal int groupCount;

        internal int groupFootersStartPos;

        internal int nColumns;

        internal GrapeCity.ActiveReports.SectionReportModel.Section pPageHeaderSection;

        internal GrapeCity.ActiveReports.SectionReportModel.Section pPageFooterSection;

        internal GrapeCity.ActiveReports.SectionReportModel.Section pReportHeaderSection;

        internal GrapeCity.ActiveReports.SectionReportModel.Section pReportFooterSection;

        /// <summary>
        /// Per-group counter that CommitPageCounts subtracts from the running page number.
        /// </summary>
        internal int[] groupPageCounters;

        internal float colSpacing;

        internal ColumnDirection colDir;

        private GrapeCity.ActiveReports.SectionCollection _sections;

        /// <summary>
        /// Keeps DataInitialize to one raise per engine, even across subreport re-initializations.
        /// </summary>
        internal bool m_bDataInitializeFired;

        /// <summary>
        /// When an on-demand record fetch has already happened, SE_Initialize uses
        /// m_bOnDemandFetchResult instead of fetching again.
        /// </summary>
        internal bool m_bOnDemandRecFetched;

        internal bool m_bOnDemandFetchResult;

        internal int reentry;

        /// <summary>
        /// Parent report of a subreport. When it is a SectionReport, fix-up pages are registered
        /// with its delayedPages and its horizontal offset is added to locations.
        /// </summary>
        public object m_parentReport;

        internal bool m_bDidFireNoData;

        /// <summary>
        /// Guards RaiseReportEnd2 so a subreport's end event fires once per initialization.
        /// </summary>
        private bool m_bSubReportEndFired;

        /// <summary>
        /// Changes on every SE_Initialize. It is compared with m_startInstanceID to detect
        /// re-initialization and with layout pieces' instance IDs when page count fix-ups are
        /// resolved.
        /// </summary>
        internal uint m_instanceID;

        /// <summary>
        /// Progress state of ProcessPageTillFull: 1 after initialization, 2 until the report header
        /// is placed, 3 while body sections are laid out, 4 for the report footer, 5 for
        /// end-of-report fix-ups, 6 once everything is queued, and 99 when processing stopped.
        /// RenderPage maps 6 to Completed once the layout list drains, and 99 to Cancelled.
        /// </summary>
        private int m_phase;

        internal LayoutEngine2 m_pageLayout;

        private readonly uint m_startInstanceID;

        /// <summary>
        /// Static counter shared by every engine; the constructor and each SE_Initialize take the
        /// next value.
        /// </summary>
        private static uint g_instanceCounter;

        /// <summary>
        /// Scratch state per section index for ProcessFlexSize. It is kept between calls and
        /// reallocated only when too small.
        /// </summary>
        private ReportLayoutEngine.FlexSizeState[] m_shiftArrays;

        /// <summary>
        /// Set from ExecMode.Buffer on each layout pass.
        /// </summary>
        internal bool m_bBufferedProcessing;

        /// <summary>
        /// Orientation last applied to the page. CheckForOrientationAndMarginsChange rebuilds page
        /// geometry only when this or the margins differ.
        /// </summary>
        private GrapeCity.ActiveReports.Document.Section.PageOrientation m_curOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;

        /// <summary>
        /// ExecEnvironment snapshots keyed by instance ID, searched linearly by GetExecEnv.
        /// </summary>
        private readonly ArrayList m_execInfo = new ArrayList();

        /// <summary>
        /// Field value caches for the page header and footer. They are created on the first layout
        /// pass and refreshed after each detail, so those sections can be rebound with current
        /// values.
        /// </summary>
        private FieldValueCache pageHeaderBindingCache;

        private FieldValueCache pageFooterBindingCache;

        /// <summary>
        /// Pending fix-ups for pieces whose totals are not final yet. AddFixUp creates the list
        /// lazily, and the fix-up passes remove records as they complete.
        /// </summary>
        private IList<FixupRecord> m_fixups;

        /// <summary>
        /// The instance ID and its starting copy get the same fresh counter value, so SE_Initialize
        /// can tell a first initialization (IDs equal) from a later one.
        /// </summary>
        public ReportLayoutEngine(GrapeCity.ActiveReports.SectionReport report)
        {
            this.m_instanceID = g_instanceCounter++;
            this.m_startInstanceID = this.m_instanceID;
            this.m_report = report;
            this.m_pageLayout = new LayoutEngine2(this);
            this.m_aggregator = new SectionTotals(this.m_report, this);
            this.reentry = 0;
            this.m_bDataInitializeFired = false;
            this.m_bOnDemandRecFetched = false;
            this.m_bOnDemandFetchResult = false;
        }

        /// <summary>
        /// Setting the helpers to null after disposing them makes a second Dispose call do nothing.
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

        /// <summary>
        /// Printable width. The setter forwards it to the layout engine, so assigning the property
        /// rather than the backing field keeps both in step.
        /// </summary>
        public float BaseWidth
        {
            get
            {
                return this._baseWidth;
            }

            set
            {
                this._baseWidth = value;
                this.m_pageLayout.SetBaseWidth(this._baseWidth);
            }
        }

        /// <summary>
        /// Clears generated pages and rebinds the section collection before the section positions
        /// are located; used when a subreport is initialized.
        /// </summary>
        internal void InitStep1()
        {
            m_report.Document.Pages.Clear();
            m_sections = m_report.Sections;
            SetupSectionPointers();
        }

        /// <summary>
        /// Finds where each section kind sits and derives group and column settings from the detail
        /// section. Returns false when there is no detail, leaving groupPageCounters, the column
        /// settings and sectionPrintIndex untouched. Where several sections share a kind, the last
        /// one wins, except group headers and footers, which keep the first position. Example:
        /// ReportHeader, PageHeader, GroupHeader, GroupHeader, Detail, GroupFooter, GroupFooter,
        /// PageFooter, ReportFooter give groupHeadersStartPos 2, groupCount 2, detailPos 4,
        /// groupFootersStartPos 5 and sectionPrintIndex 2.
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
            this._sections = this.m_report.Sections;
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
                }
            }

            // Cached section references; a missing section gives null, which the processing code
            // checks before use.
            this.pPageHeaderSection = this.pageHeaderIndex == -1 ? null : this.m_sections[this.pageHeaderIndex];
            this.pPageFooterSection = this.pageFooterIndex == -1 ? null : this.m_sections[this.pageFooterIndex];
            this.pReportHeaderSection = this.reportHeaderIndex == -1 ? null : this.m_sections[this.reportHeaderIndex];
            this.pReportFooterSection = this.reportFooterIndex == -1 ? null : this.m_sections[this.reportFooterIndex];

            if (this.detailPos == -1)
            {
                return false;
            }

            if (this.groupCount != 0)
            {
                this.groupPageCounters = new int[this.groupCount];
                for (int i = 0; i < this.groupCount; i++)
                {
                    this.groupPageCounters[0] = 0;
                }
            }

            GrapeCity.ActiveReports.SectionReportModel.Section detailSection = this.m_sections[this.detailPos];
            // Column count, direction and spacing are taken only from the detail section.
            this.nColumns = detailSection.m_columnCount;
            this.colDir = detailSection.m_colDirection;
            this.colSpacing = detailSection.m_columnSpacing;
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

            return true;
        }

        /// <summary>
        /// Cancellation is a flag on the report. Page processing polls it after each step and moves
        /// to phase 99 when it is set.
        /// </summary>
        private bool IsCancelled
        {
            get { return m_report.m_bCancelFlag; }
        }

        private void ResetCancel()
        {
            m_report.m_bCancelFlag = false;
        }

        /// <summary>
        /// Prepares a run of the report, or of one subreport instance, before RenderPage. It resets
        /// per-run flags, runs subreport initialization when needed, snapshots design-time
        /// geometry, fetches the first record and binds groups, detail and parameters. Returns
        /// false when cancelled or when subreport initialization fails. Apart from parentReport,
        /// dataSource and dataMember, the parameters are not read here.
        /// </summary>
        bool IRenderEngine2.SE_Initialize(object parentReport, string dataSource, string dataMember, float left, float top, float width, float height)
        {
            this.m_sections.m_bPrintDetailFlag = false;
            // Any earlier initialization has replaced m_instanceID, so inequality with the
            // constructor value marks a re-initialization, which restores saved geometry instead
            // of rebuilding it.
            bool isReinit = (this.m_instanceID != this.m_startInstanceID);
            this.m_parentReport = parentReport;
            this.m_bDidFireNoData = false;

            // Every initialization takes a new instance ID, which later compares against layout
            // pieces created under older IDs.
            this.m_instanceID = ReportLayoutEngine.g_instanceCounter++;

            this.groupPageCounters = null;

            this.m_pageLayout.m_bCommitState = false;
            this.m_pageLayout.ResetIncrementalLayout();
            this.m_bSubReportEndFired = false;

            // Subreport setup runs before SetupSectionPointers because it rebinds the section
            // collection through InitStep1 and raises the start events first.
            if (m_report.IsSubReport())
                if (InitializeSubreport(isReinit) == false)
                    return false;

            SetupSectionPointers();

            // Assigning through the property also pushes the width into the layout engine.
            this.BaseWidth = this.m_report.PrintWidth;

            this.ResetCancel();

            // The snapshot taken here is what FormatSection and RestoreRects put back before each
            // Format event.
            this.BackupRects();


            this.m_aggregator.PrepareTotalsArray();

            // Uses the result of an earlier on-demand fetch when there was one; otherwise reads
            // the first record. With no record, NoData fires. Unless that event cancels, output is
            // flagged through SetDidOutput, and m_bDidFireNoData keeps phase 5 from raising NoData
            // a second time.
            if ((!this.m_bOnDemandRecFetched)
                    ? m_report.m_dataLayer.GetNextRecord(dataSource, dataMember) == false
                    : this.m_bOnDemandFetchResult == false)
            {
                this.m_report.RaiseNoData();
                this.m_bDidFireNoData = true;
                if (IsCancelled)
                {
                    return false;
                }
                this.m_pageLayout.SetDidOutput(true);
            }

            if (IsCancelled)
            {
                return false;
            }

            PrepareSubReportProxies();
            SetupBindings();

            {
                // Clears every section's format-completed mark so none skips its first Format
                // event.
                for (int i = 0; i < this._sections.Count; i++)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section section = this._sections[i];
                    section._bFormatCompleted = false;
                }

                // Gives each group header its nesting index (0 is outermost) and caches the first
                // record's group value as the baseline for later HasGroupValueChanged checks.
                for (int i = 0; i < this.groupCount; i++)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section section = this._sections[this.groupHeadersStartPos + i];
                    section.m_groupIndex = i;
                    this.m_report.m_bindingLayer.UpdateGroupValue(this.groupHeadersStartPos + i);
                    this.m_report.m_bindingLayer.CacheGroupValue(this.groupHeadersStartPos + i);
                    this.m_report.m_bindingLayer.UpdateBoundFields(section);
                }

                // Numbers the group footers in reverse so each matches its header. With 2 groups,
                // headers at offsets 0 and 1, detail at 2 and footers at 3 and 4 from
                // groupHeadersStartPos, i=3 gives 2+(2-3)=1 and i=4 gives 0. This relies on the
                // detail sitting directly between headers and footers.
                for (int i = this.groupCount + 1; i <= this.groupCount * 2; i++)
                {
                    this._sections[this.groupHeadersStartPos + i].m_groupIndex = this.groupCount + (this.groupCount - i);
                }

                GrapeCity.ActiveReports.SectionReportModel.Section detail = this._sections[this.detailPos];
                this.m_report.m_bindingLayer.UpdateBoundFields(detail);

                for (int i = 0; i < this._sections.Count; i++)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section section = this._sections[i];
                    this.m_report.Parameters.UpdateBoundFields(section);
                }
            }
            // Phase 1 tells ProcessPageTillFull to build the page header and footer binding caches
            // on its first call.
            this.m_phase = 1;
            this.m_pageLayout.Clear();

            return true;
        }

        /// <summary>
        /// Runs a subreport's own start sequence: state InProgress, section rebinding, script
        /// engine, ReportStart events and integrity check, then geometry. On re-initialization the
        /// saved geometry is restored so growth from the previous instance does not carry over; the
        /// first time, the cross-section control list is built instead. Returns false if any event
        /// cancels.
        /// </summary>
        private bool InitializeSubreport(bool isReinit)
        {
            this.m_bOnDemandFetchResult = false;
            this.m_bOnDemandRecFetched = false;

            this.m_report.m_state = SectionReport.ReportState.InProgress;

            this.InitStep1();
            this.ResetCancel();

            this.m_report.InitializeScriptEngine(false);
            this.m_report.RaiseReportStart();
            this.m_report.RaiseReportStartScript();
            this.m_report.VerifyReportIntegrity();

            if (isReinit)
            {
                this.RestoreRects();
            }
            else
            {
                this.m_report.FillCrossSectionControlList(this.m_report.Sections, true);
            }

            if (IsCancelled)
            {
                return false;
            }

            // DataInitialize fires only once per engine, even when the subreport is initialized
            // for many parent records.
            if (this.m_bDataInitializeFired == false)
            {
                this.m_bDataInitializeFired = true;
                this.m_report.RaiseDataInitialize();
            }

            if (IsCancelled)
            {
                return false;
            }

            // The shape stays locked until SE_Shutdown, or until phase 5 finishes a subreport.
            this.m_report.LockShape(true);
            this.m_report.InitializeSectionScripts();
            this.groupPageCounters = null;
            return true;
        }

        float IRenderEngine2.SE_QueryPos()
        {
            return this.m_pageLayout.SpaceUsed();
        }

        /// <summary>
        /// Ends a run: closes the data cursor and unlocks the shape locked during initialization.
        /// </summary>
        void IRenderEngine2.SE_Shutdown()
        {
            this.groupPageCounters = null;

            m_report.m_dataLayer.Close();
            this.m_report.LockShape(false);
        }

        /// <summary>
        /// Switches the engine to instance execID and its piece execID2, saving the current state
        /// first. A new instance restores its ExecEnvironment if one exists and restarts the layout
        /// otherwise; a new piece within the same instance only swaps piece data. Example: moving
        /// from (1,5) to (2,7) saves instance 1 and piece 5, then loads instance 2 and piece 7.
        /// Moving from (1,5) to (1,6) saves piece 5 and loads piece 6.
        /// </summary>
        void IRenderEngine2.SE_SetExecID(uint execID, uint execID2)
        {
            // uint.MaxValue in m_execID means no instance is loaded yet, so there is nothing to
            // save.
            if (this.m_execID == uint.MaxValue)
            {
                this.m_execID = execID;
                this.m_execID2 = execID2;
                return;
            }

            if (this.m_execID == execID && this.m_execID2 == execID2)
            {
                return;  // already set
            }

            if (this.m_execID != execID)
            {
                ReportLayoutEngine.ExecEnvironment execEnv = this.GetExecEnv(this.m_execID, true);
                this.ExchangePerInstance(execEnv, true);
                this.SaveExec2Info(this.m_execID, this.m_execID2);

                // For the value 0xFFFFFF the current state is saved but nothing is loaded, and
                // m_execID and m_execID2 keep their previous values.
                if (execID != 0xFFFFFF)
                {
                    execEnv = this.GetExecEnv(execID, false);
                    if (execEnv != null)
                    {
                        this.ExchangePerInstance(execEnv, false);
                    }
                    else
                    {
                        // Restart Layout 
                        this.m_pageLayout.ResetIncrementalLayout();
                        this.m_pageLayout.ClearLayout();
                    }
                    execEnv = this.GetExecEnv(execID, true);

                    this.LoadExec2Info(execID, execID2);

                    this.m_execID2 = execID2;
                    this.m_execID = execID;
                    return;
                }
            }
            else
            {
                this.SaveExec2Info(this.m_execID, this.m_execID2);
                this.LoadExec2Info(this.m_execID, execID2);
                this.m_execID2 = execID2;
            }
        }

        void IRenderEngine2.SE_Cleanup(uint instanceID)
        {
        }

        void IRenderEngine2.SE_SetRecordSource(object recordSource)
        {
        }

        object IRenderEngine2.SE_GetParams()
        {
            return this.m_report.Parameters;
        }

        /// <summary>
        /// Restores design heights and bounds for every section.
        /// </summary>
        private void RestoreRects()
        {
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in _sections)
            {
                RestoreRects(section);
            }
        }

        /// <summary>
        /// Snapshots design heights and control bounds for every section, replacing any earlier
        /// snapshot. It also seeds m_cachedHeight and lets subreport controls cache their own
        /// bounds.
        /// </summary>
        private void BackupRects()
        {
            _sectionHeightsBackup.Clear();
            _controlRectsBackup.Clear();
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in _sections)
            {
                _sectionHeightsBackup[section] = section.Height;
                section.m_cachedHeight = section.Height;
                foreach (ARControl control in section.EngineControls)
                {
                    BackupControlRect(control);
                }
            }
        }

        /// <summary>
        /// Restores one section, or every section when section is null; sections without a snapshot
        /// are skipped. Each control of a restored section must have a saved rectangle, or the
        /// dictionary lookup throws.
        /// </summary>
        private void RestoreRects(GrapeCity.ActiveReports.SectionReportModel.Section section)
        {
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section se in _sections)
            {
                if (section != null && se != section)
                    continue;

                if (!_sectionHeightsBackup.ContainsKey(se))
                    continue;

                se.Height = _sectionHeightsBackup[se];

                foreach (ARControl ctrl in se.EngineControls)
                {
                    RestoreControlRect(ctrl);
                }
            }
        }

        /// <summary>
        /// Lines are saved as endpoints packed into the RectangleF fields in the order X1, Y1, X2,
        /// Y2, not as bounds; RestoreControlRect unpacks them in the same order.
        /// </summary>
        private void BackupControlRect(ARControl ctrl)
        {
            var line = ctrl as Line;
            if (line != null)
            {
                _controlRectsBackup[ctrl] = new RectangleF(line.X1, line.Y1, line.X2, line.Y2);

            }
            else
            {
                _controlRectsBackup[ctrl] = ctrl.GetBounds();
            }

            var subReport = ctrl as SubReport;
            if (subReport != null)
                subReport.CacheBounds();
        }

        private void RestoreControlRect(ARControl ctrl)
        {
            var rect = _controlRectsBackup[ctrl];
            var line = ctrl as Line;
            if (line != null)
            {
                line.X1 = rect.Left;
                line.Y1 = rect.Top;
                line.X2 = rect.Width;
                line.Y2 = rect.Height;
            }
            else
            {
                ctrl.SetBounds(rect);
            }
        }

        /// <summary>
        /// Makes sure the scratch state for a section exists and holds at least size entries. The
        /// outer array is replaced when the section count grows, which drops every section's state.
        /// Inner arrays keep their old contents when already large enough, so ProcessFlexSize
        /// resets each entry it uses.
        /// </summary>
        private void PrepareShiftArray(int idxSection, int size)
        {
            // preparing shift array
            if (this.m_shiftArrays == null || this.m_shiftArrays.Length < this._sections.Count)
                this.m_shiftArrays = new ReportLayoutEngine.FlexSizeState[this._sections.Count];

            ReportLayoutEngine.FlexSizeState array = this.m_shiftArrays[idxSection];

            if (array == null)
            {
                array = new ReportLayoutEngine.FlexSizeState();
                this.m_shiftArrays[idxSection] = array;
            }

            if (array.m_SizeArray == null || size > array.m_SizeArray.Length)
            {
                array.m_SizeArray = new SizeF[size];
                array.m_bChangedArray = new bool[size];
                array.m_ShiftAmount = new float[size];
            }
        }

        /// <summary>
        /// Applies CanGrow and CanShrink after a section's Format event. Visible top-level controls
        /// are sorted by top and split into horizontal spans of vertically overlapping controls.
        /// Controls that report a new size through FlexSize are flagged, ProcessControlSpans turns
        /// span height changes into shifts for later controls, CommitControlsLocation applies sizes
        /// and shifts and measures the new content bottom, and ProcessSectionFlexSize sets the
        /// section height. A section with no controls returns at once and keeps its height.
        /// </summary>
        private void ProcessFlexSize(int idxSection)
        {
            GrapeCity.ActiveReports.SectionReportModel.Section section = this._sections[idxSection];
            GrapeCity.ActiveReports.SectionReportModel.ControlCollection ctrlCollection = section.EngineControls;
            int sectionControlsCount = ctrlCollection.Count;
            if (sectionControlsCount == 0)
                return;

            // getting controls in section and calculating section height
            float sectionDynamicHeight = 0;
            var ctrlList = new List<ARControl>(ctrlCollection.Count);
            // Only visible direct children of the section, or controls with no parent, take part;
            // nested controls are skipped.
            foreach (ARControl ctrl in ctrlCollection)
            {
                // Check for nested container
                if (ctrl.Parent != section && ctrl.Parent != null)
                    continue;

                if (!ctrl.Visible)
                    continue;

                // Disabled page breaks take no space.
                var oPageBreak = ctrl as PageBreak;
                if (oPageBreak != null && oPageBreak.Enabled == false)
                    continue;

                ctrlList.Add(ctrl);
                RectangleF rect = ctrl.GetBounds();
                // Lines can have negative width or height. Non-vertical ones are normalized so
                // Bottom is their lower end; vertical lines are measured as they are.
                Line sectLine = ctrl as Line;
                if (sectLine != null && !IsVerticalLine(sectLine))
                {
                    if (rect.Width < 0)
                    {
                        rect.X += rect.Width;
                        rect.Width = -rect.Width;
                    }

                    if (rect.Height < 0)
                    {
                        rect.Y += rect.Height;
                        rect.Height = -rect.Height;
                    }
                }

                // sectionDynamicHeight ends as the old content bottom: the lowest bottom among the
                // kept controls before any flex change.
                if (rect.Bottom > sectionDynamicHeight)
                    sectionDynamicHeight = rect.Bottom;
            }

            // sorting controls to make determine lines and spans
            ctrlList.Sort(ControlTopComparer);
            sectionControlsCount = ctrlList.Count;

            // index in ctrlList, that indicates end of special span
            var spanList = new List<int>();

            // finding horizontal spans
            float spanTop = -1, spanBottom = -1;
            // i is declared outside the loop so that afterwards it equals the control count and
            // can close the last span.
            int i = 0;
            for (var count = sectionControlsCount; i < count; i++)
            {
                int spanStart = i;
                ARControl ctrl = ctrlList[i];
                RectangleF rect = ctrl.GetBounds();

                if (ctrl is Line)
                {
                    if (rect.Width < 0)
                    {
                        rect.X += rect.Width;
                        rect.Width = -rect.Width;
                    }

                    if (rect.Height < 0)
                    {
                        rect.Y += rect.Height;
                        rect.Height = -rect.Height;
                    }
                }

                if (i == 0)
                {
                    spanTop = rect.Top;
                    spanBottom = rect.Bottom;
                    continue;
                }

                // A control joins the current span when its top lies more than Epsilon above the
                // span bottom, and the span bottom extends to the lowest member. A control whose
                // top only touches the bottom starts a new span. Example: A at 0..1 and B at
                // 0.5..2 form one span ending at 2; C starting at 2 begins a new one.
                if (rect.Top + Epsilon <= spanBottom && !(rect.Top == spanBottom && spanBottom != spanTop))
                {
                    if (rect.Bottom > spanBottom)
                        spanBottom = rect.Bottom;
                }
                else
                {
                    // spanList records the index where each new span begins, which is also the
                    // exclusive end of the previous span. For spans {0,1} and {2} it holds 2, then
                    // 3 after the loop.
                    spanList.Add(spanStart);
                    spanTop = rect.Top;
                    spanBottom = rect.Bottom;
                }
            }

            spanList.Add(i);

            float newSectionDynamicHeight = 0;

            if (sectionControlsCount != 0)
            {
                this.PrepareShiftArray(idxSection, sectionControlsCount);

                // Checking each control, if it's size has changed.
                // If it does than correcting shifting array.
                bool bFlexFound = false;
                ReportLayoutEngine.FlexSizeState shiftArray = this.m_shiftArrays[idxSection];
                for (int idx = 0; idx < sectionControlsCount; idx++)
                {
                    ARControl ctrl = ctrlList[idx];
                    shiftArray.m_ShiftAmount[idx] = 0;
                    System.Drawing.RectangleF ctrlRect = ctrl.GetBounds();

                    shiftArray.m_bChangedArray[idx] = false;
                    // FlexSize returns true together with the wanted size when the control must
                    // change; only those entries are flagged and given a new size.
                    if (ctrl.SupportsFlexSize())
                    {
                        SizeF newSize = ctrlRect.Size;
                        if (ctrl.FlexSize(ref newSize))
                        {
                            shiftArray.m_bChangedArray[idx] = true;
                            bFlexFound = true;

                            shiftArray.m_SizeArray[idx] = newSize;
                        }
                    }
                }

                // Shifts are computed only when some control changed size; otherwise every shift
                // stays zero.
                if (bFlexFound)
                {
                    // correcting shifting array
                    ProcessControlSpans(ctrlList, spanList, shiftArray);
                }

                // applying shifts
                if (bFlexFound || section.CanGrow || section.CanShrink)
                {
                    // Even without size changes, a section that can grow or shrink needs its
                    // content bottom measured, which CommitControlsLocation does.
                    CommitControlsLocation(section, ctrlList, shiftArray, ref newSectionDynamicHeight);
                }
            }

            // newSectionDynamicHeight stays 0 when neither flex nor grow/shrink applies.
            // ProcessSectionFlexSize then has no effect, because it returns early for sections
            // that can neither grow nor shrink.
            ProcessSectionFlexSize(section, sectionDynamicHeight, newSectionDynamicHeight);
            // Anchored lines are processed after the section height has been set.
            section.AnchorLines();
        }

        /// <summary>
        /// For each span, compares the original lowest bottom with the lowest bottom after flex
        /// sizes and adds the difference to the shift of every control after the span, so shifts
        /// accumulate. Example: spans end at 2 and 5. A control in the first grows from bottom 2 to
        /// 3, so every later control gets +1. If one in the second also grows by 0.5, controls
        /// after it get +1.5. Outside the collapse case, controls within a span are not shifted
        /// relative to each other.
        /// </summary>
        private static void ProcessControlSpans(IList<ARControl> controls, IList<int> spanList, ReportLayoutEngine.FlexSizeState shiftArray)
        {
            int spanStart = 0;

            foreach (int spanEnd in spanList)
            {
                int start = spanStart;
                spanStart = spanEnd;

                // origHeight and lastHeight are absolute bottoms measured from the section top,
                // not span heights; oTop is the span's highest top and stays -1 until set.
                float origHeight = 0, lastHeight = 0;
                float oTop = -1;

                // determining span's bottom
                for (int i = start; i < spanStart; i++)
                {
                    ARControl control = controls[i];
                    RectangleF ctrlRect = control.GetBounds();

                    if (control is Line)
                    {
                        if (ctrlRect.Width < 0)
                        {
                            ctrlRect.X += ctrlRect.Width;
                            ctrlRect.Width = -ctrlRect.Width;
                        }

                        if (ctrlRect.Height < 0)
                        {
                            ctrlRect.Y += ctrlRect.Height;
                            ctrlRect.Height = -ctrlRect.Height;
                        }
                    }

                    if (ctrlRect.Bottom > origHeight)
                        origHeight = ctrlRect.Bottom;

                    if (oTop == -1)
                        oTop = ctrlRect.Top;
                    else if (ctrlRect.Top < oTop)
                        oTop = ctrlRect.Top;
                    // A changed control counts with its new height. A non-line that shrinks to
                    // zero height does not count at all, so a span whose controls all collapse
                    // ends with lastHeight 0.
                    if (shiftArray.m_bChangedArray[i])
                    {
                        ctrlRect.Height = shiftArray.m_SizeArray[i].Height;
                        var h = ctrlRect.Bottom - ctrlRect.Top;

                        if (ctrlRect.Bottom > lastHeight && (h != 0 || control is Line))
                            lastHeight = ctrlRect.Bottom;
                    }
                    else
                    {
                        if (ctrlRect.Bottom > lastHeight)
                            lastHeight = ctrlRect.Bottom;
                    }
                }

                if (origHeight != lastHeight)
                {
                    // When the whole span collapsed, lastHeight becomes the span top, so controls
                    // after the span move up by origHeight - oTop. Example: a span from 1 to 3
                    // gives them -2. Controls inside the span get their distance from the span top
                    // added to their shift.
                    if (origHeight != 0 && lastHeight == 0)
                    {
                        // special case with anchored controls that must wrapped to content top
                        for (int i = start; i < spanStart; i++)
                        {
                            ARControl control = controls[i];
                            RectangleF ctrlRect = control.GetBounds();

                            if (control is Line)
                            {
                                if (ctrlRect.Width < 0)
                                {
                                    ctrlRect.X += ctrlRect.Width;
                                    ctrlRect.Width = -ctrlRect.Width;
                                }

                                if (ctrlRect.Height < 0)
                                {
                                    ctrlRect.Y += ctrlRect.Height;
                                    ctrlRect.Height = -ctrlRect.Height;
                                }
                            }

                            shiftArray.m_ShiftAmount[i] += ctrlRect.Top - oTop;
                        }

                        lastHeight = oTop;
                    }

                    for (int i = spanStart; i < controls.Count; i++)
                        shiftArray.m_ShiftAmount[i] += (lastHeight - origHeight);
                }
            }
        }

        /// <summary>
        /// Orders by top edge only. List.Sort is not stable, so controls that share a top can come
        /// out in any order.
        /// </summary>
        internal static int ControlTopComparer(ARControl ctrl1, ARControl ctrl2)
        {
            float top1 = ctrl1.Location.Y;
            return top1.CompareTo(ctrl2.Location.Y);
        }

        /// <summary>
        /// Writes new sizes and accumulated shifts into the controls in sorted-list order. For
        /// sections that can grow or shrink, it returns the lowest shifted bottom through
        /// sectionDynamicHeight. Controls marked as below the section height, and zero-height
        /// non-line controls, do not count. Lines are moved through Y1 and Y2 rather than
        /// SetBounds.
        /// </summary>
        private static void CommitControlsLocation(GrapeCity.ActiveReports.SectionReportModel.Section section, IList<ARControl> ctrlList, ReportLayoutEngine.FlexSizeState shiftArray, ref float sectionDynamicHeight)
        {
            int count = ctrlList.Count;
            for (int i = 0; i < count; i++)
            {
                ARControl control = ctrlList[i];
                if (shiftArray.m_bChangedArray[i])
                {
                    control.Size = shiftArray.m_SizeArray[i];
                }

                // Bounds are read after the new size is applied, so the measured bottom includes
                // growth; for non-lines the shift is then added to the same rectangle.
                RectangleF ctrlRect = control.GetBounds();

                if (control is Line)
                {
                    if (ctrlRect.Width < 0)
                    {
                        ctrlRect.X += ctrlRect.Width;
                        ctrlRect.Width = -ctrlRect.Width;
                    }

                    if (ctrlRect.Height < 0)
                    {
                        ctrlRect.Y += ctrlRect.Height;
                        ctrlRect.Height = -ctrlRect.Height;
                    }
                }

                float shift = shiftArray.m_ShiftAmount[i];

                // shifting
                if (shift != 0)
                {
                    Line line = control as Line;
                    if (line != null)
                    {
                        line.Y1 += shift;
                        line.Y2 += shift;
                    }
                    else
                    {
                        ctrlRect.Offset(0, shift);
                        control.SetBounds(ctrlRect);
                    }
                }

                // Processing section height
                if (section.CanGrow || section.CanShrink)
                {
                    if (control.m_bBelowSectionHeight == false)
                    {
                        Line line = control as Line;
                        if (line != null)
                        {
                            // GetLineBottom reads the already shifted endpoints.
                            sectionDynamicHeight = Math.Max(sectionDynamicHeight, GetLineBottom(line));
                        }
                        else if (ctrlRect.Top != ctrlRect.Bottom)
                        {
                            float dynamicBottom = ctrlRect.Bottom;

                            if (dynamicBottom > sectionDynamicHeight)
                                sectionDynamicHeight = dynamicBottom;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lowest endpoint of the line, with a weight term added for non-vertical lines. Example: a
        /// horizontal line at Y 1.0 with LineWeight 2.88 gives 1.0 + 2.88/288 = 1.01.
        /// </summary>
        internal static float GetLineBottom(Line line)
        {
            float res = Math.Max(line.Y1, line.Y2);
            if (!IsVerticalLine(line))
                res += line.LineWeight / 288f;

            return res;
        }

        /// <summary>
        /// Endpoints less than 0.01 apart horizontally count as vertical.
        /// </summary>
        internal static bool IsVerticalLine(Line line)
        {
            return Math.Abs(line.X1 - line.X2) < 0.01;
        }

        /// <summary>
        /// Sets the section height from the content bottoms before (oldDynamicHeight) and after
        /// flex. A grow-only section keeps its padding below the content: height 2 with old bottom
        /// 1.5 and new bottom 3 becomes 3 + 0.5 = 3.5. A section that can also shrink follows the
        /// new bottom exactly, becoming 3 in that case. A shrinking section with new bottom 1.2 and
        /// height 2 becomes 1.2.
        /// </summary>
        private static void ProcessSectionFlexSize(GrapeCity.ActiveReports.SectionReportModel.Section section, float oldDynamicHeight, float newDynamicHeight)
        {
            if ((!section.CanGrow) && (!section.CanShrink))
            {
                return;
            }

            float height = section.Height;

            if ((section.CanGrow) && (newDynamicHeight > height))
            {
                // grow
                float newHeight = newDynamicHeight;
                if (section.CanShrink == false)
                {
                    if (height > oldDynamicHeight)
                    {
                        newHeight += height - oldDynamicHeight;
                        if (newHeight < 0)
                            newHeight = 0;
                    }
                }
                else
                {

                    if ((section.CanShrink == false) && (height - oldDynamicHeight > 0))
                    {
                        newHeight += height - oldDynamicHeight;
                    }
                }

                if (newHeight != height)
                {
                    section.Height = newHeight;
                    return;
                }
            }

            if ((section.CanShrink) && (newDynamicHeight < height))
            {
                // shrink
                section.Height = newDynamicHeight;
            }
        }

        internal bool IsSubReport
        {
            get { return m_report.IsSubReport(); }
        }

        /// <summary>
        /// Entry point per page or region, chosen by mode. ResetCommit and MarkNotReady only reset
        /// layout state, and Commit only commits. Any mode including Render outputs already
        /// laid-out pieces without setting status. Otherwise a layout pass fills the page through
        /// ProcessPageTillFull and, unless buffering, commits and outputs it. The layout pass sets
        /// status to Completed once phase 6 is reached with an empty layout list and a page that is
        /// not full, Cancelled in phase 99, and InProgress otherwise.
        /// </summary>
        void IRenderEngine2.RenderPage(GrapeCity.ActiveReports.Document.Section.Page page, float l, float t, float w, float h, ExecMode mode, ref ExecStatus status)
        {
            // special mode: reset state in case when page is skipped during render
            if (mode == ExecMode.ResetCommit)
            {
                this.m_pageLayout.m_bCommitState = false;
                this.m_pageLayout.ResetCommit();
                return;
            }

            if (mode == ExecMode.MarkNotReady)
            {
                this.m_pageLayout.MarkNotReady(this.m_execID2);
                return;
            }

            if (mode == ExecMode.Commit)
            {
                if (!this.m_pageLayout.m_bCommitState)
                {
                    this.m_pageLayout.CommitLayout();
                }

                return;
            }

            if ((mode & ExecMode.Render) != 0)
            {
                if (!this.m_pageLayout.m_bCommitState)
                {
                    this.m_pageLayout.CommitLayout();
                }

                //load page size
                this.m_pageLayout.SetSurfaceNoLayout(page, l, t, w, h);
                this.POutputLayout();
                // A subreport's ReportEnd2 fires here, once, when it has reached phase 6 and
                // nothing is left in the layout list.
                if ((this.m_phase == 6) && this.IsSubReport && (this.m_bSubReportEndFired == false) && this.m_pageLayout.LayoutListIsEmpty())
                {
                    this.m_report.RaiseReportEnd2();
                    this.m_bSubReportEndFired = true;
                }

                return;
            }

            if (m_bInitializeFailed)
            {
                throw new ReportException(Resources.ProcessReportException1);
            }

            this.m_report.SetCurrentPage(page);

            // When the previous pass was not committed, a new layout runs. Progressive output
            // stays locked while ProcessPageTillFull adds sections until the body phase unlocks
            // it. Afterwards every piece not ready for output gets execID2 uint.MaxValue.
            if (!this.m_pageLayout.m_bCommitState)
            {
                this.m_pageLayout.LockProgressiveOutput(true);
                this.m_pageLayout.SetSurfaceNoLayout(page, l, t, w, h);
                // The buffer flag is kept for this pass; the start-of-page and parent-wrap flags
                // go to the layout engine before ProcessPageTillFull reads them.
                this.m_bBufferedProcessing = ((mode & ExecMode.Buffer) != 0);

                //load page size
                if ((mode & ExecMode.IsStartOfPage) != 0)
                {
                    this.m_pageLayout.m_bStartsAtNewPage = true;
                }
                else
                {
                    this.m_pageLayout.m_bStartsAtNewPage = false;
                }

                this.m_pageLayout.m_bParentDoesntWrap = ((mode & ExecMode.ParentDoesntWrap) != 0);

                this.ProcessPageTillFull();

                int i = 0;
                int count = this.m_pageLayout.GetListCount();
                for (; i < count; i++)
                {
                    if (!this.m_pageLayout.GetItem(i).m_bReadyForOutput)
                    {
                        this.m_pageLayout.GetItem(i).m_execID2 = uint.MaxValue;
                    }
                }
            }
            else
            {
                this.m_pageLayout.SetSurface(page, l, t, w, h);
            }

            // Without the Buffer flag the page is committed and output in the same call; with it,
            // committing and output are left to later Commit or Render calls.
            if ((mode & ExecMode.Buffer) == 0)
            {
                if (!this.m_pageLayout.m_bCommitState)
                {
                    this.m_pageLayout.CommitLayout();
                }

                this.POutputLayout();
            }

            switch (this.m_phase)
            {
                case 6:
                    // Phase 6 only means no more sections will be added; the run is not complete
                    // while pieces remain queued or the page is full.
                    if ((!this.m_pageLayout.LayoutListIsEmpty()) || this.m_pageLayout.IsPageFull())
                    {
                        status = ExecStatus.InProgress;
                        return;
                    }
                    else
                    {
                        status = ExecStatus.Completed;
                        // A subreport raises ReportEnd2 here once, in a Render call or when
                        // nothing is left to output.
                        if (this.m_phase == 6 && this.IsSubReport && !this.m_bSubReportEndFired)
                        {
                            if ( (mode & ExecMode.Render) != 0 || this.m_pageLayout.LayoutListIsEmpty())
                            {
                                this.m_report.RaiseReportEnd2();
                                this.m_bSubReportEndFired = true;
                            }
                        }
                        return;
                    }

                case 99:
                    status = ExecStatus.Cancelled;
                    return;

                default:
                    status = ExecStatus.InProgress;
                    return;
            }
        }

        /// <summary>
        /// Outputs the committed layout, or, when nothing was laid out and nothing has been output,
        /// resets the commit state instead. In both cases it then restores the detail's data after
        /// repeat-to-fill copies and raises PageEnd.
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
            get { return this.nColumns > 1; }
        }

        /// <summary>
        /// Every section prepares its subreport proxies before data binding.
        /// </summary>
        private void PrepareSubReportProxies()
        {
            foreach (object section in m_report.Sections)
                ((GrapeCity.ActiveReports.SectionReportModel.Section)section).PrepareSubReportProxies(true);
        }

        private void SetupBindings()
        {
            this.m_report.m_bindingLayer.SetupBindings();
        }

        /// <summary>
        /// Runs before a section is rendered. It updates table-of-contents context with the running
        /// page number and places pending bookmarks at the region's top. Only while the report is
        /// in progress does it record the section's location and raise BeforePrint.
        /// </summary>
        internal void BeforePrintSection(GrapeCity.ActiveReports.SectionReportModel.Section section, LayoutEngine2.RenderArgs region)
        {
            //current section            
            section.AnchorLines();
            this.m_report.SetTOCActiveSection(section);
            this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());

            section.ProcessPendingBookmarks(region.m_page, region.outRect.Top);
            if (m_report.State == SectionReport.ReportState.InProgress)
            {
                section.CurrentLocation = new PointF(region.outRect.X, region.outRect.Y);
                section.FireBeforePrint(m_report);
            }
        }

        /// <summary>
        /// Counterpart of BeforePrintSection. Only while in progress, it raises AfterPrint, places
        /// pending bookmarks and clears the recorded location.
        /// </summary>
        internal void AfterPrintSection(GrapeCity.ActiveReports.SectionReportModel.Section section, LayoutEngine2.RenderArgs region)
        {
            this.m_report.SetTOCActiveSection(section);
            this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());

            if (m_report.State == SectionReport.ReportState.InProgress)
            {
                section.FireAfterPrint(m_report);
                section.ProcessPendingBookmarks(region.m_page, region.outRect.Top);
                section.ResetCurrentLocation();
            }
        }

        /// <summary>
        /// Prepares one section for layout. It restores the section's design geometry (page footers
        /// keep theirs), raises Format at the section's current location, applies flex sizing to
        /// visible sections and rebuilds their break list. Nothing after the restore step runs once
        /// the report has left the InProgress state. The report's m_layoutAction is set to 7 before
        /// the event, and whatever value it holds afterwards is copied to the section.
        /// </summary>
        internal void FormatSection(GrapeCity.ActiveReports.SectionReportModel.Section section)
        {
            {
                // Format event
                m_report.m_layoutAction = 7;
                // Each format starts from the report-wide fix-up flag; fix-up passes clear the
                // per-section copy when a piece is finished.
                section.m_bNeedsFixUp = section.m_bGlobalNeedsFixUp;

                // Repeating sections keep the pending bookmarks of their earlier copy.
                if (!section.m_bIsRepeating)
                    section.CleanupPendingBookmarks();

                this.m_report.SetTOCActiveSection(section);
                this.m_report.SetTOCInfo(this.m_report.GetRunningPageNo());

                // RestoreRect
                if (section.Type != SectionType.PageFooter)
                    RestoreRects(section);
            }

            if (m_report.State != SectionReport.ReportState.InProgress)
                return;

            section.FireFormat(m_report, GetCurrentLocation(section));

            section.MarkControlsForBelowSectionHeight();
            section.m_layoutAction = this.m_report.m_layoutAction;
            if (section.IsVisible())
            {
                // A page footer's controls still flex, but its height is put back afterwards; the
                // height reserved for it at the page bottom comes from this value.
                if (section.Type == SectionType.PageFooter)
                {
                    // save height of footer
                    float height = section.Height;

                    // process flex controls after scripts
                    ProcessFlexSize(this.m_sections.IndexOf(section));

                    // restore height of footer
                    section.Height = height;
                }
                else
                {
                    // process flex controls after scripts
                    ProcessFlexSize(this.m_sections.IndexOf(section));
                }
            }

            if (section.IsVisible())
            {
                section.SpanListDirty = true;
                section.PrepareBreakList();
            }
        }

        /// <summary>
        /// Location passed to the Format event, in page coordinates. Page footers sit at the bottom
        /// of the destination rectangle, page headers at the top once a page exists, and other
        /// sections at the layout's current Y. Example: destination top 0.5 and height 10 with a
        /// footer height of 1 give Y 10 - 1 + 0.5 = 9.5.
        /// </summary>
        private PointF GetCurrentLocation(GrapeCity.ActiveReports.SectionReportModel.Section section)
        {
            RectangleF destRect = m_pageLayout.DestRect;
            float currLocationX = GetCurrentLocationX(this);
            float currLocationY = m_pageLayout.GetLayoutDataYPos();
            if (section is PageFooter)
                currLocationY = destRect.Height - section.Height;
            else if (section is PageHeader && m_report.Document.Pages.Count != 0)
                currLocationY = 0;

            return new PointF(currLocationX + destRect.X, currLocationY + destRect.Y);
        }

        /// <summary>
        /// Adds the horizontal offset of each enclosing report. When the parent is a SectionReport
        /// it recurses into the parent's engine, so a subreport nested twice sums three offsets.
        /// </summary>
        private float GetCurrentLocationX(ReportLayoutEngine proc)
        {
            float currLocationX = proc.m_pageLayout.GetLocationX(proc);

            if (proc.m_parentReport is GrapeCity.ActiveReports.SectionReport)
            {
                return currLocationX + GetCurrentLocationX(((GrapeCity.ActiveReports.SectionReport)proc.m_parentReport).Process);
            }

            return currLocationX;
        }

        /// <summary>
        /// Fills one page by advancing the phase machine: page start work, carried-over content,
        /// report header (phase 2), page header, body sections (phase 3), report footer (phase 4),
        /// end-of-report fix-ups (phase 5) and the page footer. It returns as soon as the page is
        /// full or cancellation is seen, leaving m_phase and sectionPrintIndex set so the next call
        /// continues from there.
        /// </summary>
        private void ProcessPageTillFull()
        {
            // On the first call, page header and footer fields are bound and their value caches
            // built; on later calls the footer is rebound from its cache.
            if (this.m_phase == 1)
            {
                this.m_phase = 2;
                if (this.pPageHeaderSection != null)
                {
                    m_report.m_bindingLayer.UpdateBoundFields(pPageHeaderSection);
                    m_report.m_bindingLayer.UpdateBoundFields(pPageFooterSection);
                    this.pageHeaderBindingCache = new FieldValueCache();
                    pageHeaderBindingCache.PrepareCache(pPageHeaderSection);
                    pageHeaderBindingCache.Update(m_report);
                }

                if (this.pPageFooterSection != null)
                {
                    pageFooterBindingCache = new FieldValueCache();
                    pageFooterBindingCache.PrepareCache(pPageFooterSection);
                    pageFooterBindingCache.Update(m_report);
                }
            }
            else if (this.pPageFooterSection != null && this.m_report.m_bindingLayer != null)
            {
                m_report.m_bindingLayer.UpdateBoundFields(pPageFooterSection, this.pageFooterBindingCache);
            }

            GrapeCity.ActiveReports.SectionReportModel.Section section;
            // Heights are captured before PageStart so that changes made by that event can be
            // written into the geometry snapshot; otherwise the next RestoreRects would undo them.
            float pageHeaderHeight = 0;
            float pageFooterHeight = 0;
            if (this.pPageHeaderSection != null)
            {
                pageHeaderHeight = this.pPageHeaderSection.Height;
            }

            if (this.pPageFooterSection != null)
            {
                pageFooterHeight = this.pPageFooterSection.Height;
            }

            this.m_report.RaisePageStart();

            if (this.pPageHeaderSection != null && pageHeaderHeight != this.pPageHeaderSection.Height)
                _sectionHeightsBackup[this.pPageHeaderSection] = this.pPageHeaderSection.Height;

            if (this.pPageFooterSection != null && pageFooterHeight != this.pPageFooterSection.Height)
                _sectionHeightsBackup[this.pPageFooterSection] = this.pPageFooterSection.Height;

            if (IsCancelled)
            {
                this.m_phase = 99;
                return;
            }

            // Runs on every page after PageStart, and rebuilds page geometry only when orientation
            // or margins differ from the last applied ones.
            CheckForOrientationAndMarginsChange();

            // Group header control scripts run on every page; a hidden header with a repeat style
            // still gets its Format event.
            for (int i = 0; i < this.groupCount; i++)
            {
                section = this.m_sections[this.groupHeadersStartPos + i];
                section.RunControlScripts(this.m_report);

                if (!section.IsVisible() && section.m_repeatStyle != RepeatStyle.None)
                {
                    section.FireFormat(this.m_report, GetCurrentLocation(section));
                }
            }

            this.m_pageLayout.ResetRunningNewColumnValues();

            // LAYOUT: mark all pieces from previous pages as dirty so we can resize stuff around
            this.m_pageLayout.ReLayout();

            // did we detect an overflow in HEIGHT in the laysout or not?
            if (this.m_pageLayout.IsPageFull())
            {
                // Carried-over content already filled the page. Only the page header and footer
                // are added (the footer only once the report header is complete), the layout is
                // redone, and everything else waits for the next call.
                if (this.PageAllowsPageHeaderFooter)
                {
                    this.ProcessPageHeaderFooter(false);
                }

                if (this.m_pageLayout.IsReportHeaderCompleted() && this.PageAllowsPageHeaderFooter)
                {
                    this.ProcessPageFooter(false);
                }

                // LAYOUT: re-layout again because the PageHeader and PageFooter section pair
                // grows the page foot height and eats up space for the detail sections
                this.m_pageLayout.ReLayout();

                if (IsCancelled)
                {
                    this.m_phase = 99;
                    return;
                }

                return;
            }

            // Phase 2 places the report header once, with its format-completed flag set around
            // AddSection. If the page is full afterwards, the call returns without a page header
            // or footer.
            if (this.m_phase == 2)
            {
                if (this.pReportHeaderSection == null)
                {
                    this.m_phase = 3;
                }
                else
                {
                    {
                        this.pReportHeaderSection.NewIdentity();
                        this.m_report.m_bindingLayer.UpdateBoundFields(this.pReportHeaderSection);
                        this.FormatSection(this.pReportHeaderSection);
                        pReportHeaderSection._bFormatCompleted = true;
                        if (IsCancelled)
                        {
                            this.m_phase = 99;
                            return;
                        }

                        this.m_pageLayout.AddSection(this.pReportHeaderSection);
                        pReportHeaderSection._bFormatCompleted = false;
                        if (IsCancelled)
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
            }

            // After the page header is added, its cache is refreshed and the header is rebound
            // from it.
            if (this.PageAllowsPageHeaderFooter)
            {
                this.ProcessPageHeaderFooter(true);
                if (this.pPageHeaderSection != null)
                {
                    pageHeaderBindingCache.Update(m_report);
                    if (this.m_report.m_bindingLayer != null)
                        this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageHeaderSection, pageHeaderBindingCache);
                }
            }

            if (IsCancelled)
            {
                this.m_phase = 99;
                return;
            }

            if (this.m_report.State != SectionReport.ReportState.InProgress)
            {
                this.m_phase = 99;
                return;
            }

            // overflowedDetailSection becomes true when the data ended in this pass and the page
            // still has room, so the report footer can follow on the same page.
            bool overflowedDetailSection = false;
            if (this.m_phase == 3)
            {
                // From this phase on, LayoutEngine2 may output progressively.
                this.m_pageLayout.LockProgressiveOutput(false);

                {
                    bool cont = true;
                    bool wasPageFullInsideProcessing = false;
                    bool bullshitFlag2 = false;
                    // ProcessPhase3 returns true when a section moved sectionPrintIndex and the
                    // next section should be picked up; it returns false when the page is full,
                    // the body ended or processing was cancelled.
                    while (cont)
                    {
                        cont = this.ProcessPhase3(ref bullshitFlag2, out wasPageFullInsideProcessing);
                    }

                    // New identities are skipped when the loop ended through the out flag, which
                    // marks end of data with no groups or a group footer that closed the last
                    // group.
                    if (!wasPageFullInsideProcessing && m_sections != null)
                    {
                        for (int i = m_sections.Count, j = this.sectionPrintIndex; j < i; j++)
                        {
                            m_sections[j].NewIdentity();
                        }
                    }

                    // The body is done when data is exhausted, no detail print is pending, and
                    // either a group footer closed the last group (the ref flag) or there are no
                    // groups.
                    if (m_report.m_dataLayer.EOF)
                    {
                        if (m_sections.m_bPrintDetailFlag == false)
                        {
                            if ((bullshitFlag2) || (this.groupCount == 0))
                            {
                                this.m_phase = 4;
                                overflowedDetailSection = (!this.m_pageLayout.IsPageFull());
                            }
                        }
                    }

                    // The page is full while the body continues: the page footer closes it, and
                    // phase 3 resumes on the next call.
                    if (!overflowedDetailSection && this.m_pageLayout.IsPageFull())
                    {
                        this.ProcessPageFooter(false);
                        if (IsCancelled)
                            this.m_phase = 99;
                        return;
                    }
                }
            }

            // Repeat-to-fill for reports without group footers: after the body, copies of the
            // detail fill the space left.
            if (!overflowedDetailSection && !this.m_pageLayout.IsPageFull())
            {
                if ((this.m_pageLayout.ContainDetailSections()) && (!this.IsGroupFooterExist()) && this.IsRepeatDetailToFill())
                {
                    this.RepeatDetailToFill();
                }
            }

            // Phase 4 adds the report footer with report-level totals applied, then moves on to
            // phase 5 in the same call.
            if (this.m_phase == 4)
            {
                if (this.pReportFooterSection != null)
                {
                    pReportFooterSection.NewIdentity();
                    this.m_report.m_bindingLayer.UpdateBoundFields(pReportFooterSection);
                    m_aggregator.ApplyLevel0TotalFields(this.reportFooterIndex);
                    FormatSection(this.pReportFooterSection);
                    if (IsCancelled)
                    {
                        this.m_phase = 99;
                        return;
                    }

                    this.m_pageLayout.AddSection(this.pReportFooterSection);
                    if (IsCancelled)
                    {
                        this.m_phase = 99;
                        return;
                    }
                }

                this.m_phase = 5;
            }

            if (this.m_phase == 5)
            {
                // Pending layout changes are applied before checking whether anything was
                // produced.
                if (m_pageLayout.IsDirty())
                    m_pageLayout.ReLayout();

                // A report that produced nothing raises NoData, unless SE_Initialize already did,
                // and stops in phase 99, which RenderPage reports as Cancelled.
                if (this.m_pageLayout.DidWeOutputAnything() == false)
                {
                    if (this.m_bDidFireNoData == false)
                    {
                        this.m_report.RaiseNoData();
                        this.m_bDidFireNoData = true;
                    }
                    this.m_phase = 99;
                    return;
                }

                if (IsCancelled)
                {
                    this.m_phase = 99;
                    return;
                }

                // A subreport resolves its pending page totals, resets them, and resolves grand
                // totals and page counts before the page footer step.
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

                if (IsCancelled)
                {
                    this.m_phase = 99;
                    return;
                }

                // Remaining subtotal fix-ups are resolved for every group at the end of the
                // report.
                int i = 0;
                while (i < this.groupCount)
                {
                    this.FixUpGroupTotals(i);
                    i++;
                }

                this.m_phase = 6;
                return;
            }

            // Reached when phase 5 was not entered in this call; the page footer closes the page.
            if (this.PageAllowsPageHeaderFooter)
            {
                this.ProcessPageFooter(false);
            }

            if (IsCancelled)
            {
                this.m_phase = 99;
                return;
            }
        }

        /// <summary>
        /// Feeds the section at sectionPrintIndex into the layout until the page is full. bool1
        /// reports that the body reached its end. bool2 accumulates the results of the group
        /// footers processed, so the caller knows whether the last group closed.
        /// </summary>
        private bool ProcessPhase3(ref bool bool2, out bool bool1)
        {
            bool1 = false;
            while (!this.m_pageLayout.IsPageFull())
            {
                GrapeCity.ActiveReports.SectionReportModel.Section section = this.m_sections[this.sectionPrintIndex];
                if (ProcessSectionPhase3(section, ref bool2, out bool1))
                    return true;

                if (bool1)
                    return false;

                if (IsCancelled)
                    return false;

            }

            return false;
        }

        /// <summary>
        /// Handles one body section. It binds and formats the section unless an earlier call
        /// already did, adds it to the layout, then advances sectionPrintIndex according to the
        /// section kind. Returns true only when detail handling moved the index and the caller
        /// should go on with the new section; bool1 or noFormat stop the section without adding it.
        /// </summary>
        private bool ProcessSectionPhase3(GrapeCity.ActiveReports.SectionReportModel.Section section, ref bool bool2, out bool bool1)
        {
            bool1 = false;
            section.NewIdentity();
            SectionType type = section.Type;

            // _bFormatCompleted is still true when an earlier call formatted this section and then
            // left before adding it, so the same content is not formatted twice.
            if (!section._bFormatCompleted)
            {
                // Group footers are rebound by the detail steps and page headers have their own
                // binding cache, so neither is rebound here.
                if (type != SectionType.GroupFooter && type != SectionType.PageHeader)
                    m_report.m_bindingLayer.UpdateBoundFields(section);

                if (type != SectionType.Detail)
                {
                    PreProcessSectionPhase3(section, type);
                }
            }

            bool noFormat = false;
            if (type == SectionType.Detail)
                if (this.PreProcessDetailPhase3(section, out bool1, out noFormat))
                    return true;

            if (bool1 || noFormat)
                return false;

            if (IsCancelled)
            {
                this.m_phase = 99;
                return false;
            }

            // Before a group footer, repeat-to-fill copies of the detail take the space left,
            // keeping room for the footer's height.
            if (type == SectionType.GroupFooter && IsRepeatDetailToFill())
                this.RepeatDetailToFill(section.Height);

            this.m_pageLayout.AddSection(section);
            section._bFormatCompleted = false;

            if (IsCancelled)
            {
                this.m_phase = 99;
                return false;
            }

            if (this.m_report.State != SectionReport.ReportState.InProgress)
            {
                this.m_phase = 99;
                return false;
            }

            switch (type)
            {
                case GrapeCity.ActiveReports.Document.Section.SectionType.GroupHeader:

                {
                    // Caches this group's value as the baseline for change checks, then moves
                    // inward to the next header or to the detail.
                    this.m_report.m_bindingLayer.CacheGroupValue(this.sectionPrintIndex);
                    this.sectionPrintIndex++;
                }

                break;
                case GrapeCity.ActiveReports.Document.Section.SectionType.Detail:
                    if (ProcessDetailPhase3(out bool1))
                        return true;
                    return false;

                case GrapeCity.ActiveReports.Document.Section.SectionType.GroupFooter:
                    bool1 = this.ProcessGroupFooterPhase3();
                    bool2 = bool2 || bool1;

                    break;
            }

            return false;
        }

        /// <summary>
        /// Applies report-level totals for the section's position, then formats it; subreports
        /// bound to sections other than group footers are updated both before and after Format.
        /// </summary>
        private void PreProcessSectionPhase3(GrapeCity.ActiveReports.SectionReportModel.Section section, SectionType type)
        {
            { this.m_aggregator.ApplyLevel0TotalFields(this.sectionPrintIndex); }
            section.m_bIsRepeating = false;

            if (type != SectionType.GroupFooter)
                this.m_report.m_bindingLayer.UpdateBoundSubReports(section);
            this.FormatSection(section);
            if (type != SectionType.GroupFooter)
                this.m_report.m_bindingLayer.UpdateBoundSubReports(section);
            section._bFormatCompleted = true;
        }

        /// <summary>
        /// Decides, before a detail is added, whether a group break or end of data comes first.
        /// Returns true when a group value changed, moving sectionPrintIndex past the detail to the
        /// group footers. If the change shows only after formatting, the detail's totals are undone
        /// and marked as delayed. The section keeps its format-completed flag, so when it comes
        /// back after the footers and headers it is not reformatted and the delayed totals are
        /// applied. At end of data with groups, footers are bound, the index moves on and noFormat
        /// keeps this detail out of the layout.
        /// </summary>
        private bool PreProcessDetailPhase3(GrapeCity.ActiveReports.SectionReportModel.Section section, out bool bool1, out bool noFormat)
        {
            noFormat = false;
            int i = 0;
            bool1 = false;

            if (!section._bFormatCompleted)
            {
                i = 0;
                while (i < this.groupCount)
                {
                    if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + i))
                    {
                        if (!(this.IsGroupFooterExist() || !this.IsRepeatDetailToFill()))
                        {
                            this.RepeatDetailToFill();
                        }

                        {
                            this.sectionPrintIndex++;
                            return true;
                        }
                    }

                    i++;
                }

                // The current record is added to the totals unless the data source has no records.
                if (!this.m_report.m_dataLayer.NoRecordsAvail)
                {
                    this.m_report.m_bindingLayer.RSUpdateTotals(section, this.m_aggregator.Totals);
                }

                this.m_sections.m_bPrintDetailFlag = false;

                PreProcessSectionPhase3(section, SectionType.Detail);

                int changedIndex = 0;
                while (changedIndex < this.groupCount)
                {
                    if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + changedIndex))
                    {
                        if (!this.m_report.m_dataLayer.NoRecordsAvail)
                        {
                            this.m_report.m_bindingLayer.RSUndoUpdateTotals(section, this.m_aggregator.Totals);
                            section.m_bUpdateTotalsDelayed = true;
                        }

                        if (i != changedIndex)
                        {
                            this.m_aggregator.ApplyLevel0TotalFields(this.sectionPrintIndex, changedIndex);
                        }

                        this.sectionPrintIndex++;
                        return true;
                    }

                    changedIndex++;
                }
            }
            else
            {
                if (section.m_bUpdateTotalsDelayed)
                {
                    section.m_bUpdateTotalsDelayed = false;
                    this.m_report.m_bindingLayer.RSUpdateTotals(section, this.m_aggregator.Totals);
                }
            }

            // A detail with more data, or with a pending detail print, continues normally.
            if (!this.m_report.m_dataLayer.EOF)
                return false;

            if (this.m_sections.m_bPrintDetailFlag)
                return false;

            // Without groups, end of data ends the body through bool1.
            if (this.groupCount == 0)
            {
                bool1 = true;
                return false;
            }

            for (int j = 0; j < this.groupCount; j++)
            {
                GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[this.groupFootersStartPos + j];
                this.m_report.m_bindingLayer.UpdateBoundFields(sec);
                this.m_report.m_bindingLayer.UpdateBoundSubReports(sec);
                sec.RunControlScripts(this.m_report);
            }

            this.sectionPrintIndex++;

            noFormat = true;

            return false;
        }

        /// <summary>
        /// Runs after a detail is added. It rebinds group footers and runs their scripts for the
        /// current record, refreshes the page header and footer caches, and, when the layout action
        /// includes the value 4, moves to the next record. With no next record and no pending
        /// detail print, the body ends (no groups) or moves to the group footers and returns true.
        /// Otherwise group values are updated for the new record so the next detail can detect
        /// breaks.
        /// </summary>
        private bool ProcessDetailPhase3(out bool bool1)
        {
            bool1 = false;
            for (int i = 0; i < this.groupCount; i++)
            {
                GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[this.groupFootersStartPos + i];
                this.m_report.m_bindingLayer.UpdateBoundFields(sec);
                this.m_report.m_bindingLayer.UpdateBoundSubReports(sec);
                sec.RunControlScripts(this.m_report);
            }
            if (pageHeaderBindingCache != null)
                pageHeaderBindingCache.Update(m_report);
            if (pageFooterBindingCache != null)
                pageFooterBindingCache.Update(m_report);
            if ((this.m_report.m_layoutAction & 4) != 0)
            {
                if (!this.m_report.m_dataLayer.GetNextRecord(null, null))
                {
                    if (!this.m_sections.m_bPrintDetailFlag)
                    {
                        if (!(this.IsGroupFooterExist() || !this.IsRepeatDetailToFill()))
                        {
                            this.RepeatDetailToFill();
                        }

                        if (this.groupCount == 0)
                        {
                            bool1 = true;
                            return false;
                        }

                        this.sectionPrintIndex++;

                        return true;
                    }
                }
                else
                {
                    for (int j = 0; j < this.groupCount; j++)
                    {
                        this.m_report.m_bindingLayer.UpdateGroupValue(this.groupHeadersStartPos + j);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves subtotals for the group whose footer was just added and picks the next section.
        /// The group index comes from the footer's offset after groupFootersStartPos: with 2
        /// groups, offset 0 gives 2 - 0 - 1 = 1 (inner group) and offset 1 gives 0 (outer group).
        /// Returns true only when the outermost footer is added at end of data with no pending
        /// detail, which sets phase 4.
        /// </summary>
        private bool ProcessGroupFooterPhase3()
        {
            int groupIndex = this.groupCount - (this.sectionPrintIndex - this.groupFootersStartPos) - 1;
            this.FixUpGroupTotals(groupIndex);

            if (this.sectionPrintIndex - this.groupFootersStartPos == this.groupCount - 1)
            {
                if (m_report.m_dataLayer.EOF)
                {
                    if (!m_sections.m_bPrintDetailFlag)
                    {
                        this.m_phase = 4;
                        return true;
                    }
                }
            }

            // Subtotals restart for the next instance of this group.
            this.m_aggregator.ResetGroupTotals(groupIndex);

            // Checks the groups outside this one; if any of their values changed, the next footer
            // comes next. Example with detail at 2 and 2 groups: at footer index 3 the bound is 2
            // - 0 - 1 = 1, so group 0 is checked; at index 4 the bound is 0 and nothing is
            // checked.
            for (int j = 0; j < this.groupCount - (this.sectionPrintIndex - this.detailPos - 1) - 1; j++)
            {
                if (this.m_report.m_bindingLayer.HasGroupValueChanged(this.groupHeadersStartPos + j))
                {
                    this.sectionPrintIndex++;
                    return false;
                }
            }

            // At end of data the body goes on to the outer footers; otherwise it returns to this
            // group's header for the next group instance, e.g. the footer of group 1 goes back to
            // groupHeadersStartPos + 1.
            if (this.m_report.m_dataLayer.EOF && !this.m_sections.m_bPrintDetailFlag)
            {
                this.sectionPrintIndex++;
            }
            else
            {
                this.sectionPrintIndex = this.groupHeadersStartPos + groupIndex;
            }

            return false;
        }

        /// <summary>
        /// Top-level reports only. Reads the orientation from the printer service, falling back to
        /// PageSettings when the call throws, and stores it with the existing paper size. When
        /// orientation or margins differ from what was last applied, it recomputes boundaries and
        /// resizes the layout surface and page. The surface is at least the base width wide: a page
        /// rect from 1 to 7 with base width 7 gets right edge max(7, 1 + 7) = 8.
        /// </summary>
        private void CheckForOrientationAndMarginsChange()
        {
            if (this.IsSubReport)
                return;

            bool landscape;
            try
            {
                landscape = this.m_report.PrinterService.IsLandscape(this.m_report.PageSettings);
            }
            catch
            {
                landscape = this.m_report.PageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
            }

            m_report.PrinterPageSettings = new PrinterPageSettings(
                landscape, m_report.PrinterPageSettings.PaperWidth, m_report.PrinterPageSettings.PaperHeight);

            GrapeCity.ActiveReports.Document.Section.PageOrientation newOrientation = m_report.PrinterPageSettings.IsLandscape
                ? GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape
                : GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
            GrapeCity.ActiveReports.Document.Section.Margins margins = m_report.GetCurrentPageMargins();
            if (m_curOrientation != newOrientation
                || !(margins.Equals(m_report.m_page.Margins)))
            {
                _baseWidth = m_report.PrintWidth;

                m_report.CalcBoundaries();

                RectangleF pageRect = m_report.PageRect;
                pageRect.Width = Math.Max(m_report.PageRect.Right, m_report.PageRect.Left + _baseWidth) - pageRect.Left;

                m_pageLayout.SetSurface(m_report.m_page, pageRect.Left, pageRect.Top, pageRect.Right, pageRect.Bottom);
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

        /// <summary>
        /// Returns true unconditionally, so every check on it passes.
        /// </summary>
        private bool PageAllowsPageHeaderFooter
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the last section of type Detail, or null when there is none or it is not a
        /// Detail instance.
        /// </summary>
        private Detail GetDetailSection()
        {
            GrapeCity.ActiveReports.SectionReportModel.Section det = null;
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in this.m_sections)
            {
                if (section.Type == SectionType.Detail)
                {
                    det = section;
                }
            }

            return det as Detail;
        }

        private bool IsGroupFooterExist()
        {
            foreach (GrapeCity.ActiveReports.SectionReportModel.Section section in this.m_sections)
            {
                if (section.Type == SectionType.GroupFooter)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether the detail repeats to fill the page. It throws when that setting is
        /// combined with an active page break, subreports, NewPage or NewColumn, checked in that
        /// order.
        /// </summary>
        private bool IsRepeatDetailToFill()
        {
            Detail detail = this.GetDetailSection();
            if (detail.RepeatToFill)
            {
                if (detail.HasActivePageBreak())
                {
                    throw new Exception(Resources.RepeatToFill_EnabledPageBreak);
                }

                if (detail.HasSubReports())
                {
                    throw new Exception(Resources.RepeatToFill_SubReport);
                }

                if (detail.NewPage != NewPage.None)
                {
                    throw new Exception(Resources.RepeatToFill_Newpage);
                }

                if (detail.NewColumn != NewColumn.None)
                {
                    throw new Exception(Resources.RepeatToFill_NewColumn);
                }
            }

            return detail.RepeatToFill;
        }

        private void RepeatDetailToFill()
        {
            this.RepeatDetailToFill(0);
        }

        private void RestoreControlsDataOnDetail()
        {
            this.GetDetailSection().RestoreDataAfterRepeatDetails();
        }

        /// <summary>
        /// Adds formatted copies of the detail while each fits in the space left minus
        /// footerHeight. The loop stops when a copy no longer fits, after 999 copies, or when
        /// adding did not reduce the space by at least Epsilon. Example: 5 units left, a footer of
        /// 1 and a detail of 1.5 give two copies if each add consumes the detail height, leaving
        /// 1.0. The detail is flagged as repeated during the loop, and the layout is told filling
        /// finished afterwards.
        /// </summary>
        private void RepeatDetailToFill(float footerHeight)
        {
            Detail detail = this.GetDetailSection();
            if (detail != null)
            {
                this.m_pageLayout.m_repeatDetailFilled = false;
                detail._isRepeated = true;

                int noOfResetlExceptions = 0;
                bool cont = true;
                while (cont && this.IsRepeatDetailToFill())
                {
                    noOfResetlExceptions++;
                    detail.NewIdentity();

                    this.FormatSection(detail);
                    float repeatDetailToFillSpaceLeft = m_pageLayout.SpaceLeft() - footerHeight;
                    cont = (detail.Height < repeatDetailToFillSpaceLeft && noOfResetlExceptions < 1000);
                    if (cont)
                    {
                        detail._bFormatCompleted = true;
                        m_pageLayout.AddSection(detail);
                        detail._bFormatCompleted = false;
                    }

                    float spaceLeft2 = m_pageLayout.SpaceLeft() - footerHeight;
                    if (repeatDetailToFillSpaceLeft - spaceLeft2 < Epsilon)
                    {
                        break;
                    }
                }

                detail._isRepeated = false;
                this.m_pageLayout.m_repeatDetailFilled = true;
            }
        }

        /// <summary>
        /// Top-level reports only. Measures the visible page footer and header heights, applying
        /// flex to the header, and to the footer when ifPossibleDontProcessHeader is true. It
        /// throws InvalidReport when the two together take the whole destination height or more.
        /// Once the report header is done, it adds the page header and reserves the footer height.
        /// The header is skipped while a report header is still in phase 1 or 2 and the space left
        /// cannot hold header and footer.
        /// </summary>
        private void ProcessPageHeaderFooter(bool ifPossibleDontProcessHeader)
        {
            if (!IsSubReport)
            {
                float footerHeight = 0;
                if (this.pPageFooterSection != null)
                {
                    if (this.pPageFooterSection.IsVisible())
                    {
                        RestoreRects(this.pPageFooterSection);
                        if (ifPossibleDontProcessHeader)
                        {
                            ProcessFlexSize(this.pageFooterIndex);
                        }

                        footerHeight += this.pPageFooterSection.Height;
                    }
                }

                if (this.pPageHeaderSection != null)
                {
                    if (this.pPageHeaderSection.IsVisible())
                    {
                        ProcessFlexSize(this.pageHeaderIndex);
                        footerHeight += this.pPageHeaderSection.Height;
                    }
                }

                // Example: destination height 10 with a visible header of 4 and footer of 6
                // throws, since 10 >= 10.
                if (footerHeight >= this.m_pageLayout.GetDestinationRect().Height)
                {
                    throw new ReportException(Resources.ProcessReportException2) { ErrorCode = ReportProcessingError.InvalidReport };
                }

                if (this.m_pageLayout.IsReportHeaderCompleted())
                {
                    if (!((this.pReportHeaderSection != null) && (this.m_phase <= 2) && (this.m_pageLayout.SpaceLeft() <= footerHeight)))
                    {
                        if (this.pPageHeaderSection != null)
                        {
                            this.pPageHeaderSection.NewIdentity();
                            if (!this.m_report.m_dataLayer.EOF)
                            {
                                this.m_report.m_bindingLayer.UpdateBoundFields(this.pPageHeaderSection);
                            }
                            m_aggregator.ApplyLevel0TotalFields(this.pageHeaderIndex);
                            this.FormatSection(this.pPageHeaderSection);
                            if (ifPossibleDontProcessHeader)
                                ProcessFlexSize(this.pageHeaderIndex);
                            pPageHeaderSection._bFormatCompleted = true;
                            // On cancellation the footer reserve is cleared, so no space is held
                            // back on the page.
                            if (IsCancelled)
                            {
                                this.m_pageLayout.SetPageFooterReserve(0);
                                return;
                            }

                            m_pageLayout.ResetIncrementalLayout();
                            this.m_pageLayout.AddSection(this.pPageHeaderSection);
                            pPageHeaderSection._bFormatCompleted = false;
                            if (IsCancelled)
                            {
                                this.m_pageLayout.SetPageFooterReserve(0);
                                return;
                            }

                            if (this.pPageFooterSection != null)
                            {
                                this.m_pageLayout.SetPageFooterReserve(this.pPageFooterSection.IsVisible() ? this.pPageFooterSection.Height : 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the page footer on top-level reports, once per page. Queued page totals are
        /// released for the number of details on this page before formatting, and the footer's
        /// height is put back after flex unless ifPossibleDontProcessFooter is true. The reserve is
        /// set only when the footer is visible.
        /// </summary>
        private void ProcessPageFooter(bool ifPossibleDontProcessFooter)
        {
            if (this.pPageFooterSection == null)
                return;

            if (this.IsSubReport)
                return;

            // Scans the layout list backwards for a page footer piece; finding one means the
            // footer was already added.
            for (int j = this.m_pageLayout.GetListCount() - 1; j >= 0; j--)
            {
                if (this.m_pageLayout.GetItem(j).m_sectType == SectionType.PageFooter)
                {
                    return;
                }
            }

            this.pPageFooterSection.NewIdentity();

            this.m_aggregator.UnQueuePageTotals(m_pageLayout.GetDetailCountForTotals());

            m_aggregator.ApplyLevel0TotalFields(this.pageFooterIndex);
            this.FormatSection(this.pPageFooterSection);
            float oldHeight = this.pPageFooterSection.Height;

            ProcessFlexSize(this.pageFooterIndex);

            if (ifPossibleDontProcessFooter == false)
            {
                this.pPageFooterSection.Height = oldHeight;
            }

            if (IsCancelled)
            {
                return;
            }

            this.m_pageLayout.AddSection(this.pPageFooterSection);

            if (this.pPageFooterSection.IsVisible())
            {
                this.m_pageLayout.SetPageFooterReserve(this.pPageFooterSection.Height);
            }
        }

        /// <summary>
        /// Registers a layout piece whose totals are not final yet. With toSave false, an existing
        /// record for the same piece is reused. Otherwise a new record saves the section data once
        /// per piece and sets a pending flag or bit for each summary kind found in the section.
        /// Records that are not temporary register their page with delayedPages, the parent's for a
        /// subreport.
        /// </summary>
        internal FixupRecord AddFixUp(bool toSave, LayoutEngine2.LayoutPiece frag, LayoutEngine2.RenderArgs ls)
        {
            if (this.m_fixups == null)
                this.m_fixups = new List<FixupRecord>();

            FixupRecord ret;

            // Reuse path: an earlier record for the same piece becomes permanent and is tied to
            // the region now being rendered.
            if (!toSave)
            {
                int len = this.m_fixups.Count;
                int i = 0;
                while (i < len)
                {
                    LayoutEngine2.LayoutPiece item = this.m_fixups[i].m_item;
                    if (frag == item)
                        break;
                    i++;
                }

                if (i != len)
                {
                    ret = this.m_fixups[i];
                    ret.m_bTemp = false;
                    ret.region = ls;
                    if (IsSubReport)
                        ((SectionReport)m_parentReport).delayedPages.AddFixUp(ls.m_page);
                    else
                        m_report.delayedPages.AddFixUp(ls.m_page);

                    return ret;
                }
            }

            int secPos = this.m_sections.IndexOf(frag.pSection);
            ret = new FixupRecord();
            ret.m_bTemp = toSave;
            ret.groupIncomplete = 0;
            ret.pageCountIncomplete = 0;
            ret.pageCountRunningIncomplete = 0;
            ret.pageIncomplete = 0;
            ret.reportIncomplete = 0;
            ret.m_item = frag;
            ret.region = ls;
            ret.sectionIndex = secPos;
            GrapeCity.ActiveReports.SectionReportModel.Section section = frag.pSection;
            // Section data is saved only the first time a piece gets a record, so later fix-ups
            // write into the state the piece was laid out with.
            if (!frag.m_bSaved)
            {
                frag.m_SectionData = section.BackupData();
                frag.m_bSaved = true;
            }

            if (section.m_totalsInfo == null)
                section.m_totalsInfo = new ArrayList();

            // Grand totals and report-level page counts set reportIncomplete; subtotals and group
            // page counts set bit 1 << groupIndex (group 0 or below uses 1); page totals set
            // pageIncomplete. Example: a grand total plus a subtotal for group 2 gives
            // reportIncomplete 1 and groupIncomplete 4.
            int count = section.m_totalsInfo.Count;
            for (int i = 0; i < count; i++)
            {
                SectionTotals.SummaryTotal info = (SectionTotals.SummaryTotal)section.m_totalsInfo[i];
                SummaryType type = info.GetSMType();
                if (type == SummaryType.GrandTotal)
                {
                    ret.reportIncomplete = 1;
                    continue;
                }

                if (type == SummaryType.SubTotal)
                {
                    if (info.groupIndex > 0)
                    {
                        ret.groupIncomplete |= (uint)(1 << info.groupIndex);
                    }
                    else
                    {
                        ret.groupIncomplete |= 1;
                    }

                    continue;
                }

                if (type == SummaryType.PageTotal)
                {
                    ret.pageIncomplete = 1;
                    continue;
                }

                if (type == SummaryType.PageCount)
                {
                    if (info.GetSMRunning() != 0)
                    {
                        // Running page counts are pending only for the first part of a split piece
                        // (splitStart 0 or -1).
                        if ((frag.m_splitStart == 0) || (frag.m_splitStart == -1))
                        {
                            ret.pageCountRunningIncomplete = 1;
                        }

                        continue;
                    }

                    if (info.groupIndex != -1)
                    {
                        if (info.groupIndex > 0)
                        {
                            ret.pageCountIncomplete |= (uint)(1 << info.groupIndex);
                        }
                        else
                        {
                            ret.pageCountIncomplete |= 1;
                        }

                        continue;
                    }

                    ret.reportIncomplete = 1;
                }
            }

            if (!toSave)
            {
                if (IsSubReport)
                    ((SectionReport)m_parentReport).delayedPages.AddFixUp(ls.m_page);
                else
                    this.m_report.delayedPages.AddFixUp(ls.m_page);
            }

            this.m_fixups.Add(ret);

            return ret;
        }

        /// <summary>
        /// Fills page counts into pieces that are ready for output or already output. With running
        /// true it handles running page counts for pieces laid out under an instance ID up to
        /// instanceID, or for page footers. With running false it handles the group page-count bit
        /// for gIdx. Each record handled swaps the section to the piece's saved data, writes the
        /// counts and clears the flag. It is then either finished and removed, or resaved, and the
        /// section's live data is put back last.
        /// </summary>
        public void FixupGroupPageCounts(uint instanceID, int gIdx, bool running)
        {
            if (this.m_fixups == null)
                return;

            int countFixups = this.m_fixups.Count;
            int i = 0;
            while (i < countFixups)
            {
                FixupRecord item = this.m_fixups[i];
                if ((item.m_item.m_bReadyForOutput) || (item.m_item.m_bOutputCompleted))
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[item.sectionIndex];
                    if (((item.pageCountRunningIncomplete != 0) & running))
                    {
                        if ((item.m_item.m_instanceID <= instanceID) || (item.m_item.m_sectType == SectionType.PageFooter))
                        {
                            LayoutEngine2.SectionBackup data = sec.BackupData();
                            sec.RestoreData(item.m_item.m_SectionData);
                            if ((sec.m_bNeedsFixUp) && (item.pageCountRunningIncomplete != 0))
                            {
                                this.CommitPageCounts(sec.m_totalsInfo, true);
                            }

                            item.pageCountRunningIncomplete = 0;
                            if (item.IsComplete)
                            {
                                if (item.m_bTemp)
                                {
                                    sec.m_bNeedsFixUp = false;
                                    item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                                }
                                else
                                {
                                    this.OutputFixup(item);
                                }

                                // Removing a record shifts the later ones down, so the count and
                                // index are stepped back to visit the next record.
                                this.m_fixups.RemoveAt(i);
                                countFixups--;
                                i--;
                            }
                            else
                            {
                                item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                            }

                            sec.RestoreData(data);
                        }
                    }

                    if (!running)
                    {
                        int lgIdx = 1;
                        if (gIdx > 0)
                        {
                            lgIdx = lgIdx << gIdx;
                        }

                        if (((item.pageCountIncomplete & lgIdx)) != 0)
                        {
                            if ((item.m_item.m_instanceID <= instanceID) || (item.m_item.m_sectType == SectionType.PageFooter))
                            {
                                LayoutEngine2.SectionBackup data = sec.BackupData();
                                sec.RestoreData(item.m_item.m_SectionData);
                                if ((sec.m_bNeedsFixUp) && (((item.pageCountIncomplete & lgIdx)) != 0))
                                {
                                    this.CommitPageCounts(sec.m_totalsInfo, false);
                                }

                                item.pageCountIncomplete = (uint)((item.pageCountIncomplete & ~lgIdx));
                                if (item.IsComplete)
                                {
                                    if (item.m_bTemp)
                                    {
                                        sec.m_bNeedsFixUp = false;
                                        item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                                    }
                                    else
                                    {
                                        this.OutputFixup(item);
                                    }

                                    this.m_fixups.RemoveAt(i);
                                    countFixups--;
                                    i--;
                                }
                                else
                                {
                                    item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                                }

                                sec.RestoreData(data);
                            }
                        }
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Writes subtotals for groupIndex (bit 1 &lt;&lt; groupIndex, or 1 for group 0) into every
        /// pending piece with the same swap, finish-or-resave and restore steps as the other
        /// passes. A finished temporary record is resaved and loses m_bNeedsFixUp; others are
        /// rendered through OutputFixup.
        /// </summary>
        public void FixUpGroupTotals(int groupIndex)
        {
            if (this.m_fixups == null)
                return;

            int lgIdx = 1;
            if (groupIndex > 0)
            {
                lgIdx = lgIdx << groupIndex;
            }

            int countFixups = this.m_fixups.Count;
            int i = 0;
            while (i < countFixups)
            {
                FixupRecord item = this.m_fixups[i];
                if ((item.groupIncomplete & lgIdx) != 0)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[item.sectionIndex];

                    LayoutEngine2.SectionBackup data = sec.BackupData();
                    sec.RestoreData(item.m_item.m_SectionData);

                    bool full = false;

                    // A repeated piece with style OnPageIncludeNoDetail keeps its current values
                    // when the layout list holds another instance of a header for the same group;
                    // its flag is still cleared.
                    if (item.m_item.bRepeatPiece)
                    {
                        if (item.m_item.m_repStyle == RepeatStyle.OnPageIncludeNoDetail)
                        {
                            int countLayoutItems = this.m_pageLayout.GetListCount();
                            int j = 0;
                            while (j < countLayoutItems)
                            {
                                if (this.m_pageLayout.GetItem(j).m_sectType == SectionType.GroupHeader)
                                {
                                    if (m_pageLayout.GetItem(j).m_instanceID != item.m_item.m_instanceID && m_pageLayout.GetItem(j).pSection.m_groupIndex == item.m_item.pSection.m_groupIndex)
                                        break;
                                }

                                j++;
                            }

                            if (j != countLayoutItems)
                            {
                                full = true;
                            }
                        }
                    }

                    if (!full)
                        this.CommitTotalArray(sec.m_totalsInfo, SummaryType.SubTotal, groupIndex);

                    item.groupIncomplete = (uint)(item.groupIncomplete & ~lgIdx);

                    if (item.IsComplete)
                    {
                        if (item.m_bTemp)
                        {
                            sec.m_bNeedsFixUp = false;
                            item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                        }
                        else
                        {
                            this.OutputFixup(item);

                            // A finished piece that is not the last part of its section keeps the
                            // written values in its saved data for its remaining parts.
                            if (!item.m_item.m_bLastPiece)
                                item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                        }

                        this.m_fixups.RemoveAt(i);
                        countFixups--;
                        i--;
                    }
                    else
                    {
                        item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                    }

                    sec.RestoreData(data);
                }

                i++;
            }
        }

        /// <summary>
        /// Final pass: every remaining record gets report page counts and grand totals written from
        /// its saved data, when it has any, and is finished and removed, whatever other flags it
        /// still has.
        /// </summary>
        public void FixUpGrandTotals()
        {
            if (this.m_fixups == null)
                return;

            int countFixups = this.m_fixups.Count;
            int i = 0;
            while (i < countFixups)
            {
                FixupRecord item = (FixupRecord)this.m_fixups[i];
                GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[item.sectionIndex];

                if (item.m_item.m_SectionData != null)
                    sec.RestoreData(item.m_item.m_SectionData);

                // Need to restore this piece because some totals have been already calculated
                // and don't need to recalculate
                this.CommitTotalArray(sec.m_totalsInfo, SummaryType.PageCount);
                this.CommitTotalArray(sec.m_totalsInfo, SummaryType.GrandTotal);

                if (item.m_bTemp)
                {
                    sec.m_bNeedsFixUp = false;
                    item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                }
                else
                {
                    this.OutputFixup(item);
                }

                this.m_fixups.RemoveAt(i);
                countFixups--;
                i--;
                i++;
            }
        }

        /// <summary>
        /// Renders a piece whose totals have just become final into its saved region. It is skipped
        /// for temporary records and when the piece's LayoutAction lacks the value 1. BeforePrint
        /// fires for the first part or for sections with subreports. Subreports render into the
        /// destination rectangle moved to the piece's X, width and Y offset, with the split range
        /// as height. On the last part, subreport cleanup and AfterPrint follow, and the page then
        /// leaves the delayed list.
        /// </summary>
        private void OutputFixup(FixupRecord TF)
        {
            LayoutEngine2.LayoutPiece fragment = TF.m_item;
            if ((fragment.LayoutAction & 1) == 0)
            {
                return;
            }

            if (TF.m_bTemp)
            {
                return;
            }

            GrapeCity.ActiveReports.SectionReportModel.Section iSec = fragment.pSection;
            this.m_report.SetTOCActiveSection(iSec);
            if (((fragment.m_splitStart == 0) || (iSec.HasSubReports())))
            {
                this.BeforePrintSection(iSec, TF.region);
            }

            iSec.Render(TF.region, m_pageLayout.DrawingLog);
            TF.region.m_page.RefreshPageInTheCache();

            if (iSec.HasSubReports())
            {
                LayoutEngine2.SubReportRenderArgs args = default(LayoutEngine2.SubReportRenderArgs);
                args.m_execID = fragment.m_instanceID;
                args.m_execID2 = fragment.m_uniqueID;
                args.m_page = TF.region.m_page;
                args.m_splitPos = fragment.m_splitStart;
                args.m_targetRect = this.m_pageLayout.GetDestinationRect();
                args.m_targetRect.X = TF.region.outRect.X;
                args.m_targetRect.Width = TF.region.outRect.Width;
                args.m_targetRect.Y += fragment.m_renderRect.Y;
                args.m_targetRect.Height = fragment.m_splitRange;
                args.m_bParentAtStartOfPage = true;
                args.m_fromFixUp = true;
                iSec.SR_Render(args);
            }

            if (fragment.m_bLastPiece)
            {
                if (iSec.HasSubReports())
                {
                    iSec.SR_Cleanup(fragment.m_instanceID);
                }

                AfterPrintSection(iSec, TF.region);
            }

            if (IsSubReport)
                ((SectionReport)m_parentReport).delayedPages.RemoveFixUp(TF.region.m_page);
            else
                m_report.delayedPages.RemoveFixUp(TF.region.m_page);
        }

        /// <summary>
        /// Writes page totals into every record still waiting for them, with the same swap,
        /// finish-or-resave and restore steps as the group pass.
        /// </summary>
        public void FixUpPageTotals()
        {
            if (this.m_fixups == null)
                return;

            int countFixups = this.m_fixups.Count;
            int i = 0;
            while (i < countFixups)
            {
                FixupRecord item = this.m_fixups[i];
                if (item.pageIncomplete != 0)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section sec = this.m_sections[item.sectionIndex];
                    LayoutEngine2.SectionBackup data = sec.BackupData();
                    sec.RestoreData(item.m_item.m_SectionData);
                    this.CommitTotalArray(sec.m_totalsInfo, SummaryType.PageTotal);
                    item.pageIncomplete = 0;
                    if (item.IsComplete)
                    {
                        if (item.m_bTemp)
                        {
                            sec.m_bNeedsFixUp = false;
                            item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                        }
                        else
                        {
                            this.OutputFixup(item);
                        }

                        this.m_fixups.RemoveAt(i);
                        countFixups--;
                        i--;
                    }
                    else
                    {
                        item.m_item.m_SectionData = sec.ResaveData(item.m_item.m_SectionData);
                    }

                    sec.RestoreData(data);
                }

                i++;
            }
        }

        /// <summary>
        /// Writes page-count values into a section's controls. A group count is the running page
        /// number minus the group's counter plus one; running page 7 with counter 5 gives 3.
        /// Running group entries are written when running is true, the others when false.
        /// Report-level counts get the running page number plus one whatever running is. ReportInfo
        /// controls receive the value through SetPageMValue or SetPageNValue.
        /// </summary>
        private void CommitPageCounts(IList totalsInfo, bool running)
        {
            if (totalsInfo == null)
                return;

            SectionTotals.SummaryTotal local;
            int alen = totalsInfo.Count;
            int i = 0;
            while (i < alen)
            {
                local = (SectionTotals.SummaryTotal)totalsInfo[i];
                if (local.GetSMType() == SummaryType.PageCount)
                {
                    if (local.groupIndex != -1)
                    {
                        if (running && local.GetSMRunning() != 0)
                        {
                            {
                                double pageNo = m_report.GetRunningPageNo() - groupPageCounters[local.groupIndex] + 1;
                                ((IRenderableItem)local.Control).SetDefaultBoundValue(pageNo);
                            }
                        }
                        else if (!running && local.GetSMRunning() == 0)
                        {
                            {
                                double pageNo = m_report.GetRunningPageNo() - groupPageCounters[local.groupIndex] + 1;
                                if (local.Control is GrapeCity.ActiveReports.SectionReportModel.ReportInfo)
                                    ((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)local.Control).SetPageMValue(pageNo);
                                else
                                    ((IRenderableItem)local.Control).SetDefaultBoundValue(pageNo);
                            }
                        }

                        i++;
                        continue;
                    }

                    double pageN = m_report.GetRunningPageNo() + 1;
                    if (local.Control is GrapeCity.ActiveReports.SectionReportModel.ReportInfo)
                        ((GrapeCity.ActiveReports.SectionReportModel.ReportInfo)local.Control).SetPageNValue(pageN);
                    else
                        ((IRenderableItem)local.Control).SetDefaultBoundValue(pageN);


                    i++;
                    continue;
                }

                i++;
            }
        }

        private void CommitTotalArray(IList totalsInfo, SummaryType summaryType)
        {
            this.CommitTotalArray(totalsInfo, summaryType, -1);
        }

        /// <summary>
        /// Computes the final value of each summary entry of the given type and writes it into its
        /// control. For SubTotal only entries of groupIndex match, and committing GrandTotal also
        /// covers PageCount entries. Report-level page counts take the running page number, and
        /// group page counts are left alone. Other values follow the field's SummaryFunc, then
        /// ReportInfo's, else Sum. Sample variance is (n*sumsq - sum*sum)/(n*(n-1)): for 2 and 4,
        /// n=2, sum=6, sumsq=20 gives (40-36)/2 = 2, while VarP gives 4/4 = 1.
        /// </summary>
        private void CommitTotalArray(IList totalsInfo, SummaryType summaryType, int groupIndex)
        {
            if (totalsInfo == null)
            {
                return;
            }

            SectionTotals.SummaryTotal local;
            int alen = totalsInfo.Count;
            int i = 0;
            while (i < alen)
            {
                local = (SectionTotals.SummaryTotal)totalsInfo[i];

                if ((summaryType != SummaryType.SubTotal) || (groupIndex == local.groupIndex))
                {
                    if ((local.GetSMType() == summaryType) || ((local.GetSMType() == SummaryType.PageCount) && (summaryType == SummaryType.GrandTotal)))
                    {
                        double pageNo;
                        if ((local.GetSMType() == SummaryType.PageCount))
                        {
                            if (local.groupIndex != -1)
                            {
                                i++;
                                continue;
                            }

                            pageNo = m_report.GetRunningPageNo();
                        }
                        else
                        {
                            SummaryFunc function;
                            if (local.m_pField != null)
                                function = local.m_pField.SummaryFunc;
                            else if (local.m_reportInfo != null)
                                function = local.m_reportInfo.SummaryFunc;
                            else
                                function = SummaryFunc.Sum;

                            switch (function)
                            {
                                case SummaryFunc.Sum:
                                    pageNo = local.total;
                                    break;

                                case SummaryFunc.Avg:
                                    pageNo = (local.total / local.count);
                                    break;

                                case SummaryFunc.Count:
                                    pageNo = local.count;
                                    break;

                                case SummaryFunc.Min:
                                    pageNo = local.min;
                                    break;

                                case SummaryFunc.Max:
                                    pageNo = local.max;
                                    break;

                                case SummaryFunc.Var:
                                {
                                    // Sample variance and standard deviation need at least two
                                    // values; with fewer the result is 0.
                                    if (local.count <= 1)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = ((local.count * local.sqTotal) - (local.total * local.total)) / (local.count * (local.count - 1));
                                    break;
                                }

                                case SummaryFunc.VarP:
                                {
                                    if (local.count <= 0)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = ((local.count * local.sqTotal) - (local.total * local.total)) / (local.count * local.count);
                                    break;
                                }

                                case SummaryFunc.StdDev:
                                {
                                    if (local.count <= 1)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = Math.Sqrt(((local.count * local.sqTotal) - (local.total * local.total)) / (local.count * (local.count - 1)));
                                    break;
                                }

                                case SummaryFunc.StdDevP:
                                {
                                    if (local.count <= 0)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = Math.Sqrt(((local.count * local.sqTotal) - (local.total * local.total)) / (local.count * local.count));
                                    break;
                                }

                                // D-prefixed functions use the separate dtotal, dcount and
                                // dsqTotal accumulators.
                                case SummaryFunc.DSum:
                                {
                                    pageNo = local.dtotal;
                                    break;
                                }

                                case SummaryFunc.DAvg:
                                {
                                    pageNo = (local.dtotal / local.dcount);
                                    break;
                                }

                                case SummaryFunc.DCount:
                                {
                                    pageNo = local.dcount;
                                    break;
                                }

                                case SummaryFunc.DVar:
                                {
                                    if (local.count <= 1)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = ((local.dcount * local.dsqTotal) - (local.dtotal * local.dtotal)) / (local.dcount * (local.dcount - 1));
                                    break;
                                }

                                case SummaryFunc.DVarP:
                                {
                                    if (local.count <= 0)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = ((local.dcount * local.dsqTotal) - (local.dtotal * local.dtotal)) / (local.dcount * local.dcount);
                                    break;
                                }

                                case SummaryFunc.DStdDev:
                                {
                                    if (local.count <= 1)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = Math.Sqrt(((local.dcount * local.dsqTotal) - (local.dtotal * local.dtotal)) / (local.dcount * (local.dcount - 1)));
                                    break;
                                }

                                case SummaryFunc.DStdDevP:
                                {
                                    if (local.count <= 0)
                                    {
                                        pageNo = 0;
                                        break;
                                    }

                                    pageNo = Math.Sqrt(((local.dcount * local.dsqTotal) - (local.dtotal * local.dtotal)) / (local.dcount * local.dcount));
                                    break;
                                }

                                default:
                                    pageNo = 0;
                                    break;
                            }
                        }

                        // ReportInfo controls take the value through SetPageMValue. Date totals
                        // hold OLE Automation dates and are converted with DateTime.FromOADate
                        // before binding.
                        if (local.Control is GrapeCity.ActiveReports.SectionReportModel.ReportInfo)
                        {
                            GrapeCity.ActiveReports.SectionReportModel.ReportInfo controR = (GrapeCity.ActiveReports.SectionReportModel.ReportInfo)local.Control;
                            controR.SetPageMValue(pageNo);
                        }
                        else if (local.isDate)
                        {
                            DateTime pageNoDate = DateTime.FromOADate(pageNo);
                            ((IRenderableItem)local.Control).SetDefaultBoundValue(pageNoDate);
                        }
                        else
                        {
                            ((IRenderableItem)local.Control).SetDefaultBoundValue(pageNo);
                        }
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Serializes the state of piece pieceID in instance execID into a fresh MemoryStream. The
        /// stream holds the layout engine's per-piece data, then the section count, then each
        /// section's control data followed by its totals. It also records which slice of
        /// TotalsForGlobalStored the current Totals list covers, so LoadExec2Info can rebuild it;
        /// -1 indexes mean no slice was recorded.
        /// </summary>
        private void SaveExec2Info(uint execID, uint pieceID)
        {
            ReportLayoutEngine.ExecEnvironment prop = this.GetExecEnv(execID, true);
            if (prop == null)
            {
                return;
            }

            ReportLayoutEngine.ExecPiece aught = prop.GetExecPiece(pieceID, true);
            aught.ClearContent();
            aught.pStream = new MemoryStream();
            this.m_pageLayout.ExchangePerPiece(aught.pStream, aught.m_itemArray, aught.m_commitArray, true);
            int aLen = this.m_sections.Count;
            BinaryWriter output = new BinaryWriter(aught.pStream);
            output.Write(aLen);

            for (int i = 0; i < aLen; i++)
            {
                ((GrapeCity.ActiveReports.SectionReportModel.Section)m_sections[i]).SaveControlData(aught.pStream);
                m_aggregator.SaveTotalsData(output, i);
            }

            if (this.m_aggregator.Totals != null)
            {
                aLen = this.m_aggregator.Totals.Count;
                if (aLen > 0)
                {
                    aught.StartTotalIndex = this.m_aggregator.TotalsForGlobalStored.IndexOf(this.m_aggregator.Totals[0]);
                    aught.EndTotalIndex = this.m_aggregator.TotalsForGlobalStored.IndexOf(this.m_aggregator.Totals[aLen - 1]);
                }
            }
        }

        /// <summary>
        /// Reads back what SaveExec2Info wrote, in the same order. The stored section count is read
        /// and discarded, so the section collection must have the same size at load as at save. A
        /// missing piece only marks the layout dirty. The stream is dropped after loading, so a
        /// piece can be loaded once per save. Totals are rebuilt from the recorded range; indexes 3
        /// to 5 re-add three entries.
        /// </summary>
        private void LoadExec2Info(uint execID, uint pieceID)
        {
            ReportLayoutEngine.ExecEnvironment prop = this.GetExecEnv(execID, false);
            if (prop == null)
            {
                return;
            }

            ReportLayoutEngine.ExecPiece aught = prop.GetExecPiece(pieceID, false);
            if (aught == null)
            {
                this.m_pageLayout.SetDirty(true);
                return;
            }

            if (aught.pStream == null)
            {
                return;
            }

            aught.pStream.Seek(0, SeekOrigin.Begin);
            BinaryReader input = new BinaryReader(aught.pStream);
            this.m_pageLayout.ExchangePerPiece(aught.pStream, aught.m_itemArray, aught.m_commitArray, false);

            input.ReadInt32();
            {
                int aLen = this.m_sections.Count;
                int i = 0;
                while (i < aLen)
                {
                    ((GrapeCity.ActiveReports.SectionReportModel.Section)m_sections[i]).LoadControlData(aught.pStream);
                    m_aggregator.LoadTotalsData(input, i);
                    i++;
                }
            }

            aught.pStream = null;
            this.m_aggregator.Clear();
            int startIndex = aught.StartTotalIndex;
            int EndIndex = aught.EndTotalIndex;
            if (startIndex != -1 && EndIndex != -1)
            {
                for (int i = startIndex; i <= EndIndex; i++)
                {
                    SectionTotals.SummaryTotal info = this.m_aggregator.TotalsForGlobalStored[i];
                    this.m_aggregator.Totals.Add(info);
                }
            }
        }

        /// <summary>
        /// Copies the resumable engine state and the list of layout pieces between the engine and
        /// an ExecEnvironment; bSave chooses the direction. The state covers phase, width, output
        /// flag, instance ID, print index, subreport end flag and data cursor. Loading clears the
        /// current layout before adding the saved pieces, and saving replaces the snapshot's list.
        /// Any exception is caught and discarded, which ends the exchange.
        /// </summary>
        private void ExchangePerInstance(ReportLayoutEngine.ExecEnvironment ex, bool bSave)
        {
            try
            {
                if (bSave)
                {
                    ex.phase = this.m_phase;
                    ex.baseWidth = this._baseWidth;
                    ex.bAnyOutputAtAll = this.m_bAnyOutputAtAll;
                    ex.instanceID = this.m_instanceID;
                    ex.sectionPrintIndex = this.sectionPrintIndex;
                    ex.bSubReportEndFired = this.m_bSubReportEndFired;
                    ex.dataLayer = this.m_report.m_dataLayer;
                }
                else
                {
                    this.m_phase = ex.phase;
                    this._baseWidth = ex.baseWidth;
                    this.m_bAnyOutputAtAll = ex.bAnyOutputAtAll;
                    this.m_instanceID = ex.instanceID;
                    this.sectionPrintIndex = ex.sectionPrintIndex;
                    this.m_bSubReportEndFired = ex.bSubReportEndFired;
                    this.m_report.m_dataLayer = ex.dataLayer;
                }

                if (!bSave)
                {
                    this.m_pageLayout.ClearLayout();
                }
                else
                {
                    ex.ClearLayoutList();
                }

                int layoutLen;
                if (bSave)
                {
                    layoutLen = this.m_pageLayout.GetListCount();
                }
                else
                {
                    layoutLen = ex.m_layoutList.Count;
                }

                for (int i = 0; i < layoutLen; i++)
                {
                    LayoutEngine2.LayoutPiece pieceByID;
                    if (bSave)
                    {
                        pieceByID = this.m_pageLayout.GetItem(i);
                        ex.m_layoutList.Add(pieceByID);
                    }
                    else
                    {
                        pieceByID = (LayoutEngine2.LayoutPiece)ex.m_layoutList[i];
                        this.m_pageLayout.AddPiece(pieceByID);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Linear search by ID. With create true a missing environment is appended; otherwise null
        /// is returned.
        /// </summary>
        private ReportLayoutEngine.ExecEnvironment GetExecEnv(uint id, bool create)
        {
            int i;
            ReportLayoutEngine.ExecEnvironment result = null;
            int len = this.m_execInfo.Count;
            for (i = 0; i < len; i++)
            {
                result = (ReportLayoutEngine.ExecEnvironment)this.m_execInfo[i];
                if (result.m_id == id)
                {
                    break;
                }
            }

            if (i == len)
            {
                if (!create)
                {
                    return null;
                }

                result = new ReportLayoutEngine.ExecEnvironment();
                result.m_id = id;
                this.m_execInfo.Add(result);
            }

            return result;
        }

        public void ClearDrawingLog()
        {
            m_pageLayout.ClearDrawingLog();
        }

        /// <summary>
        /// Scratch arrays indexed like ProcessFlexSize's sorted control list: the new size, whether
        /// the size changed, and the accumulated vertical shift.
        /// </summary>
        private class FlexSizeState
        {

            public SizeF[] m_SizeArray;

            public bool[] m_bChangedArray;

            public float[] m_ShiftAmount;

            public ArrayList m_spans;
        }

        /// <summary>
        /// Tracks one piece that is waiting for totals. groupIncomplete and pageCountIncomplete are
        /// bit sets per group, and the byte fields are 0 or 1 flags. Temporary records are only
        /// resaved when complete, never rendered.
        /// </summary>
        internal class FixupRecord
        {

            public uint groupIncomplete;

            public uint pageCountIncomplete;

            public byte reportIncomplete;

            public byte pageIncomplete;

            public byte pageCountRunningIncomplete;

            public LayoutEngine2.RenderArgs region;

            public int sectionIndex;

            public LayoutEngine2.LayoutPiece m_item;

            public bool m_bTemp;

            public FixupRecord()
            {
                this.m_item = null;
                this.m_bTemp = false;
            }

            /// <summary>
            /// True once every pending flag and bit set is zero; the fix-up passes then finish and
            /// remove the record.
            /// </summary>
            public bool IsComplete
            {
                get
                {
                    if (this.pageCountIncomplete == 0)
                    {
                        if (this.pageCountRunningIncomplete == 0)
                        {
                            if (this.groupIncomplete == 0)
                            {
                                if (this.reportIncomplete == 0)
                                {
                                    return this.pageIncomplete == 0;
                                }
                            }
                        }
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Saved state for one instance ID: the scalar fields ExchangePerInstance copies, that
        /// instance's layout pieces, and per-piece ExecPiece snapshots found by GetExecPiece.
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

            public ReportDataCursor dataLayer;

            public readonly ArrayList m_layoutList;

            private readonly ArrayList m_execPieces;

            public ExecEnvironment()
            {
                this.m_layoutList = new ArrayList();
                this.m_execPieces = new ArrayList();
            }

            /// <summary>
            /// Same lookup as GetExecEnv, keyed by piece ID.
            /// </summary>
            public ExecPiece GetExecPiece(uint pieceID, bool create)
            {
                int i;
                ReportLayoutEngine.ExecPiece result = null;
                int len = this.m_execPieces.Count;
                for (i = 0; i < len; i++)
                {
                    result = (ReportLayoutEngine.ExecPiece)this.m_execPieces[i];
                    if (result.m_pid == pieceID)
                    {
                        break;
                    }
                }

                if (i == len)
                {
                    if (!create)
                    {
                        return null;
                    }

                    result = ExecPiece.Create();
                    result.m_pid = pieceID;
                    this.m_execPieces.Add(result);
                }

                return result;
            }

            public void ClearLayoutList()
            {
                this.m_layoutList.Clear();
            }
        }

        /// <summary>
        /// Serialized state of one piece: the stream SaveExec2Info writes, the item and commit
        /// lists the layout engine fills, and the slice of global totals to restore.
        /// </summary>
        private class ExecPiece
        {

            public uint m_pid;

            public Stream pStream;

            public readonly ArrayList m_itemArray = new ArrayList();

            public readonly ArrayList m_commitArray = new ArrayList();

            private int _startTotalIndex = -1;

            private int _endTotalIndex = -1;

            public static ReportLayoutEngine.ExecPiece Create()
            {
                return new ReportLayoutEngine.ExecPiece();
            }

            /// <summary>
            /// Disposes the previous stream and resets the lists and indexes before a new save.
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

            public int StartTotalIndex
            {
                get
                {
                    return this._startTotalIndex;
                }

                set
                {
                    this._startTotalIndex = value;
                }
            }

            public int EndTotalIndex
            {
                get
                {
                    return this._endTotalIndex;
                }

                set
                {
                    this._endTotalIndex = value;
                }
            }
        }
    }
}
