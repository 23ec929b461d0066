/*
 * Places report section pieces on a page surface, splits them at page and column boundaries, and
 * later draws the pieces that are settled. AddSection wraps each visible section in a LayoutPiece,
 * queues it and calls ReLayout. ReLayout resets a cursor held in the LayoutState2 field and walks
 * the queue through ReLayoutItem until the page is full, inserting repeated group headers and
 * split tails as it goes. CommitLayout then moves ready pieces to the commit list, and
 * OutputLayout draws those pieces and removes them. Each pass saves section state into
 * SectionBackup snapshots between InitSectionBackup and RestoreFromBackup, which also raise and
 * lower the engine's reentry counter. ExchangePerPiece writes the cursor state to a stream or
 * reads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
  /// <summary>
  /// Lays out report section pieces onto pages and columns.
  /// </summary>
  internal class LayoutEngine2 : IDisposable
  {
    /// <summary>
    /// Holds a saved copy of a section's state.
    /// </summary>
    internal class SectionBackup : IDisposable
    {
      public object m_savedGroupValue;
      public bool m_bVisible;
      public bool m_bPrintAtBottom;
      public Color m_backColor;
      public bool bFormatCompleted;
      public byte m_layoutAction;
      public bool m_bIsRepeating;
      public bool m_bNeedsFixUp;
      public NewPage m_newPage;
      public float m_Height;
      /// <summary>
      /// Serialized section state; it is disposed only when refCount drops to zero, because
      /// CopyData lets several pieces share one backup.
      /// </summary>
      public MemoryStream m_stream;
      /// <summary>
      /// Releases object resources including disposable members.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);
        // Move finalization code to the other Dispose
        GC.SuppressFinalize(this);
      }

      private bool bdisposed;

      /// <summary>
      /// Releases the saved stream once no piece references it.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!bdisposed)
        {
          if (disposing)
          {
            // A backup shared by several pieces loses one reference per Dispose call, and the
            // stream is released only when none are left. For example, a piece and two copies made
            // by CopyData give refCount 3, and only the third decrement reaches zero.
            refCount--;
            if (refCount == 0 && m_stream != null)
            {
              ((IDisposable) m_stream).Dispose();
              m_stream = null;
            }
          }
        }
        bdisposed = true;
      }
      /// <summary>
      /// Starts at 1 for the piece or section that created the snapshot; CopyData adds one for each
      /// piece that shares it.
      /// </summary>
      public int refCount = 1;
    }

    /// <summary>
    /// One queued slice of a section instance: either the whole section or the band from
    /// m_splitStart that is m_splitRange high. It holds the layout flags copied from the section
    /// when it was queued and the rectangle it was placed in.
    /// </summary>
    internal class LayoutPiece : IDisposable
    {
      /// <summary>
      /// True once m_SectionData holds a snapshot of the section's state for this piece, so
      /// restoring it before drawing reproduces the formatted content.
      /// </summary>
      public bool m_bSaved;
      public SectionBackup m_SectionData;
      public bool m_bOutputCompleted;
      public bool m_bCommitted;
      /// <summary>
      /// Set when the layout pass has placed the piece and no keep-together rule is holding it
      /// back. CommitLayout commits only ready or already drawn pieces.
      /// </summary>
      public bool m_bReadyForOutput;
      public Section pSection;
      /// <summary>
      /// Shared by every slice cut from the same section instance. ReLayout merges consecutive
      /// pieces with equal ids back into one piece before laying them out again.
      /// </summary>
      public uint m_instanceID;
      public float m_height;
      public bool m_bSubReportsInProgress;
      public SectionType m_sectType;
      public NewPage m_newPage;
      public NewColumn m_runningNewColumn;
      public bool m_bKeepTogether;
      public GroupKeepTogether m_grpKeepTogether;
      public bool m_colKeepTogether;
      public bool m_bColumnLayout;
      public RepeatStyle m_repStyle;
      public bool m_bRepeating;
      public bool bRepeatPiece;
      public bool m_isRepeated;
      public bool m_bPageBreak;
      /// <summary>
      /// Bit flags: bit 1 allows the piece to be drawn, and bit 2 makes the piece advance the
      /// vertical position and count toward the space used. Split heads always get bit 2.
      /// </summary>
      public byte LayoutAction;
      /// <summary>
      /// Incremented by AddSection for each hidden Detail section that arrives while this piece is
      /// the last one queued.
      /// </summary>
      public int m_unqueueCount;
      /// <summary>
      /// Number of hidden group footers, whose matching header is visible, that arrived after this
      /// piece. Layout uses it to close keep-together groups, and CommitLayout uses it to fix up
      /// group page counts.
      /// </summary>
      public int m_bGroupEndCount;
      /// <summary>
      /// Zero for a freshly queued piece; each split tail gets its parent's value plus one. It is
      /// passed to subreport calls as the second execution id.
      /// </summary>
      public uint m_uniqueID;
      public short m_layoutPieceNo;
      /// <summary>
      /// -1 means the piece is not split. Otherwise it is the offset inside the section where this
      /// slice ends. ReLayoutItem also uses -2 for the moment to mean "look for a smart cut
      /// instead".
      /// </summary>
      public float m_splitPoint;
      /// <summary>
      /// Offset inside the section's full height where this slice begins; it is 0 for the first
      /// slice.
      /// </summary>
      public float m_splitStart;
      /// <summary>
      /// Height of this slice alone. GetPieceHeight returns it, and vertical advances and output
      /// ranges are based on it.
      /// </summary>
      public float m_splitRange;
      /// <summary>
      /// Stamped with the engine's current execution id when the piece is placed. EXECID_DEFAULT,
      /// the largest uint, means the piece has not been placed since the last reset.
      /// </summary>
      public uint m_execID2;
      /// <summary>
      /// Placement relative to the destination rectangle's top-left corner. Drawing code offsets it
      /// by m_destRect before use.
      /// </summary>
      public RectangleF m_renderRect = RectangleF.Empty;
      /// <summary>
      /// False on every slice except the final one. AfterPrintSection and subreport cleanup run
      /// only when the final slice is drawn.
      /// </summary>
      public bool m_bLastPiece;

      /// <summary>
      /// A new piece counts as a whole, final slice that no layout pass has stamped yet.
      /// </summary>
      public LayoutPiece()
      {
        m_bLastPiece = true;
        m_execID2 = EXECID_DEFAULT;
      }

      public float GetPieceHeight()
      {
        return m_splitRange;
      }

      /// <summary>
      /// True when layout has chosen a split offset for this piece, that is, when m_splitPoint is
      /// no longer -1.
      /// </summary>
      public bool NeedsSplit()
      {
        return m_splitPoint != -1;
      }

      /// <summary>
      /// Copies the layout fields onto another piece. The snapshot is shared, not duplicated: it
      /// raises refCount. Readiness, commit state, the render rectangle, the last-piece flag and
      /// the page-break flag are not copied, and m_uniqueID is reset to EXECID_DEFAULT. Callers fix
      /// up the ids and split fields after this call.
      /// </summary>
      public void CopyData(LayoutPiece dest)
      {
        dest.m_bOutputCompleted = m_bOutputCompleted;
        dest.m_bSaved = m_bSaved;
        if (m_bSaved)
        {
          if (m_SectionData != null)
          {
            dest.m_SectionData = m_SectionData;
            if (dest.m_SectionData != null)
            {
              dest.m_SectionData.refCount++;
            }
            dest.m_bSaved = true;
          }
        }
        dest.m_bSubReportsInProgress = m_bSubReportsInProgress;
        dest.m_height = m_height;
        dest.pSection = pSection;
        dest.m_sectType = m_sectType;
        dest.m_newPage = m_newPage;
        dest.m_runningNewColumn = m_runningNewColumn;
        dest.m_bKeepTogether = m_bKeepTogether;
        dest.m_grpKeepTogether = m_grpKeepTogether;
        dest.m_colKeepTogether = m_colKeepTogether;
        dest.m_bColumnLayout = m_bColumnLayout;
        dest.m_bRepeating = m_bRepeating;
        dest.m_repStyle = m_repStyle;
        dest.bRepeatPiece = bRepeatPiece;
        dest.m_isRepeated = m_isRepeated;
        dest.m_instanceID = m_instanceID;
        dest.m_uniqueID = EXECID_DEFAULT;
        dest.m_layoutPieceNo = m_layoutPieceNo;
        dest.m_splitPoint = m_splitPoint;
        dest.m_splitStart = m_splitStart;
        dest.m_splitRange = m_splitRange;
        dest.LayoutAction = LayoutAction;
      }

      /// <summary>
      /// Releases object resources including disposable members.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);

        // Move finalization code to the other Dispose
        GC.SuppressFinalize(this);
      }

      bool disposed = false;
      /// <summary>
      /// Releases the section and its saved data.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!disposed)
        {
          if (disposing)
          {
            if (pSection != null)
            {
              ((IDisposable) pSection).Dispose();
              pSection = null;
            }
            if (m_SectionData != null)
            {
              ((IDisposable)m_SectionData).Dispose();
              m_SectionData = null;
            }
          }
        }

        disposed = true;
      }
    }

    /// <summary>
    /// Caches a formatted copy of a repeated group header, keyed by the piece it repeats.
    /// GetRepeatingPiece hands out the copy while m_bUsed is false, and MarkRepeatingPiecesUnused
    /// clears that flag at the start of each fresh layout pass.
    /// </summary>
    internal class RepeatingItem : IDisposable
    {
      public LayoutPiece m_pReference;
      /// <summary>
      /// One more than the count found on the last cached entry for the same reference when this
      /// entry was made.
      /// </summary>
      public int m_autoCount;
      /// <summary>
      /// Set when the copy is handed out during the current layout pass; a second request in the
      /// same pass makes a new entry.
      /// </summary>
      public bool m_bUsed;
      public LayoutPiece m_pItem;

      public RepeatingItem()
      {
        m_pReference = null;
        m_pItem = null;
      }
      /// <summary>
      /// Releases object resources including disposable members.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);

        // Move finalization code to the other Dispose
        GC.SuppressFinalize(this);
      }

      bool disposed = false;
      /// <summary>
      /// Releases the referenced and the repeated pieces.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!disposed)
        {
          if (disposing)
          {
            if (m_pReference != null)
            {
              ((IDisposable) m_pReference).Dispose();
              m_pReference = null;
            }
            if (m_pItem != null)
            {
              ((IDisposable) m_pItem).Dispose();
              m_pItem = null;
            }
          }
        }
        disposed = true;
      }
    }

    /// <summary>
    /// Cursor state for one layout pass. ReLayout resets it whenever a pass starts at queue
    /// position 0, and ExchangePerPiece writes most of its fields to a stream.
    /// </summary>
    private struct LayoutState2
    {
      /// <summary>
      /// Zero-based index of the column being filled; it only moves past 0 inside a multi-column
      /// area.
      /// </summary>
      public int curCol;
      /// <summary>
      /// True until a non-empty piece has been placed; keep-together and new-page rules are skipped
      /// while it is set.
      /// </summary>
      public bool bStartOfPage;
      public bool bStartOfColumn;
      /// <summary>
      /// True while details, and group sections with column layout, are being placed in columns
      /// rather than across the full width.
      /// </summary>
      public bool bInsideColumnArea;
      /// <summary>
      /// Set by a FirstDetail keep-together header; pieces stay not ready until the next Detail has
      /// been placed.
      /// </summary>
      public bool bGrpKeepFirst;
      /// <summary>
      /// Count of open group headers with keep-together All. While it is above zero, placed pieces
      /// are not marked ready; a matching footer or group end lowers it.
      /// </summary>
      public int grpKeepAllCount;
      /// <summary>
      /// The part of grpKeepAllCount that also asks to keep together in a column; each column move
      /// while it is non-zero calls ProcessColumnGrpKeepTogether.
      /// </summary>
      public int colGrpKeepAllCount;
      /// <summary>
      /// Vertical position where the current column band began; moving to the next column resets
      /// ypos to it.
      /// </summary>
      public float yColumnStart;
      /// <summary>
      /// Lowest position reached by any column in DownAcross mode. Leaving the column area resumes
      /// placement below it.
      /// </summary>
      public float maxColumnPos;
      /// <summary>
      /// Tallest piece in the current row in across mode; the row ends by moving ypos down by this
      /// amount.
      /// </summary>
      public float maxLineHeight;
      /// <summary>
      /// Top of the next piece, relative to the destination rectangle.
      /// </summary>
      public float ypos;
      /// <summary>
      /// Space left below ypos before the page footer reserve.
      /// </summary>
      public float vertAvailSpace;
      public float colAvailSpace;
      /// <summary>
      /// Ready, non-repeated Detail pieces on the page, read through GetDetailCountForTotals.
      /// </summary>
      public int pageTotalDetailSectionCount;

      /// <summary>
      /// When set, the next ReLayout starts over from the head of the queue instead of resuming at
      /// m_relayoutPosition.
      /// </summary>
      public bool m_fDirty;
      /// <summary>
      /// Queue index where an incremental ReLayout resumes; 0 means start a fresh pass.
      /// </summary>
      public int m_relayoutPosition;
      /// <summary>
      /// Set once a piece cannot be placed or a break ends the page; the ReLayout loop stops at the
      /// first index where it is set.
      /// </summary>
      public bool m_bPageIsFull;

      public bool bMultiColumn;
      public int colCount;
      public float colSpacing;
      public ColumnDirection colDir;
    }
    private readonly ReportLayoutEngine m_process;
    private bool m_bDidOutput;
    /// <summary>
    /// Vertical extent of the pieces that are ready from the last layout; SpaceLeft and SpaceUsed
    /// read it.
    /// </summary>
    private float m_spaceUsed;
    /// <summary>
    /// Bottom of the lowest underlaying group header, folded back into one page height by
    /// CalculateGroupHeaderHeight.
    /// </summary>
    private float m_groupHeaderBottom;
    /// <summary>
    /// Height kept free at the bottom for the page footer and subtracted from the space available
    /// at the start of each pass.
    /// </summary>
    private float m_pageFooterReserve;
    /// <summary>
    /// Full width shared by the columns; it is also the width of pieces outside a column area.
    /// </summary>
    private float m_baseWidth;
    /// <summary>
    /// While set, ReLayout does not draw ready pieces early, even when processing is not buffered.
    /// </summary>
    private bool m_lockProgressiveOutput;
    private LayoutState2 m_ld;

    /// <summary>
    /// Drawing log built over the report's sections and passed to every Section.Render call made
    /// here.
    /// </summary>
    private readonly DrawContextRegistry _layoutDrawingLog;

    /// <summary>
    /// One-shot request read by UpdateSectionNewColumnPageForRepeatToFill for the next piece
    /// queued; the method clears it.
    /// </summary>
    internal bool m_repeatDetailFilled = false;
    /// <summary>
    /// Working copy, indexed by group index, of the latest group header placed for each group.
    /// Repeated headers are copied from it during a pass, and CommitLayout copies it back into
    /// m_repeatRefs.
    /// </summary>
    private LayoutPiece[] m_runningRepeatRefs;
    /// <summary>
    /// Committed references to each group's header. AddSection allocates it together with
    /// m_runningRepeatRefs, so both have groupCount entries.
    /// </summary>
    private LayoutPiece[] m_repeatRefs;
    // * *The array of the repeating pieces
    // * *The layout records
    private ArrayList m_repeatingItems;
    /// <summary>
    /// Queue of pieces still being laid out, in page order.
    /// </summary>
    private List<LayoutPiece> m_layoutList;
    private Page m_page;
    /// <summary>
    /// Destination area on the page; render rectangles are relative to its top-left corner.
    /// </summary>
    private RectangleF m_destRect;

    /// <summary>
    /// Pieces accepted by CommitLayout and waiting for OutputLayout to draw or drop them.
    /// </summary>
    public ArrayList m_commitList;
    /// <summary>
    /// Starting value of bStartOfPage for each fresh layout pass.
    /// </summary>
    public bool m_bStartsAtNewPage;
    /// <summary>
    /// When set, a piece with no usable cut is sliced to the remaining space instead of ending the
    /// page early.
    /// </summary>
    public bool m_bParentDoesntWrap;
    public const uint EXECID_DEFAULT = uint.MaxValue;
    /// <summary>
    /// Set by CommitLayout and cleared by OutputLayout, so it is true between a commit and the next
    /// output.
    /// </summary>
    public bool m_bCommitState;

    /// <summary>
    /// Each cross-section control adds canvas items to a local list. The items are then inserted at
    /// indices 0 to n-1, so they come before the page's existing items and keep the order they were
    /// collected in.
    /// </summary>
    public void RenderCrossSectionControls(Page a)
    {
      List<CanvasItem> items = new List<CanvasItem>();
      foreach (SectionLineBase c in m_process.m_report.CrossSectionControls)
      {
        c.Render(a, m_process.m_report.DeviceInfo, m_process.m_report.TextLayout,
          m_process.m_report.ImageConverterService, DrawingLog, items);
      }
      ICanvasItemsModifier modifier = a;
      for (int i = 0; i < items.Count; ++i)
      {
        modifier.InsertCanvasItem(i, items[i]);
      }
    }

    /// <summary>
    /// When less than this much space remains and the piece offers no cut, the page ends (or the
    /// next column starts) instead of the piece being sliced into a sliver.
    /// </summary>
    private const float EMPTY_SPACE_THRESHOLD = 1;

    /// <summary>
    /// Tolerance used when comparing heights, so float rounding does not cause a split.
    /// </summary>
    private const float epsilon = 0.000001f;

    /// <summary>
    /// Counts full relayout passes made by top-level engines; subreport engines do not add to it.
    /// </summary>
    static int g_relayoutCount;

    public LayoutEngine2(ReportLayoutEngine process)
    {
      m_bDidOutput = false;
      m_process = process;
      m_baseWidth = 0;
      m_commitList = new ArrayList();
      m_repeatingItems = new ArrayList();
      m_layoutList = new List<LayoutPiece>();
      m_ld = new LayoutState2();
      _layoutDrawingLog = new DrawContextRegistry(m_process.m_report.Sections);
    }

    internal RectangleF DestRect
    {
        get
        {
            return m_destRect;
        }
    }

    public DrawContextRegistry DrawingLog
    {
      get { return _layoutDrawingLog; }
    }

    /// <summary>
    /// A width change marks the state dirty, so the next ReLayout starts over from the head of the
    /// queue.
    /// </summary>
    public void SetBaseWidth(float fBase)
    {
      if (m_baseWidth != fBase)
        m_ld.m_fDirty = true;
      m_baseWidth = fBase;
    }

    /// <summary>
    /// A reserve change alters the space available on the page, so the next ReLayout must start
    /// over.
    /// </summary>
    public void SetPageFooterReserve(float reserve)
    {
      if (m_pageFooterReserve != reserve)
        m_ld.m_fDirty = true;
      m_pageFooterReserve = reserve;
    }

    internal void LockProgressiveOutput(bool locked)
    {
      m_lockProgressiveOutput = locked;
    }

    public void SetDidOutput(bool b)
    {
      m_bDidOutput = b;
    }

    /// <summary>
    /// Sets the resume index to 0, so the next ReLayout performs a full pass.
    /// </summary>
    public void ResetIncrementalLayout()
    {
      m_ld.m_relayoutPosition = 0;
    }

    // ***********************
    // ** Clear(): Clears all queues
    // ***********************
    public void Clear()
    {
      ClearLayout();
      m_repeatRefs = null;
      m_runningRepeatRefs = null;
      if (m_repeatingItems != null)
        m_repeatingItems.Clear();
    }

    /// <summary>
    /// Empties the layout queue and the commit list without disposing the pieces, and marks the
    /// state dirty.
    /// </summary>
    public void ClearLayout()
    {
      m_spaceUsed = 0;
      m_ld.m_fDirty = true;
      m_layoutList.Clear();
      ClearCommitList();
    }

    /// <summary>
    /// Clears the commit flags and execution stamps on queued pieces, so the next ReLayout treats
    /// every queued piece as not yet placed. Committed pieces only lose their commit flag.
    /// </summary>
    public void ResetCommit()
    {
      int i;
      int nCount = m_layoutList.Count;
      for (i = 0; i < nCount; i++)
      {
        LayoutPiece li = m_layoutList[i];
        li.m_bCommitted = false;
        li.m_execID2 = EXECID_DEFAULT;
      }
      nCount = m_commitList.Count;
      for (i = 0; i < nCount; i++)
      {
        ((LayoutPiece) m_commitList[i]).m_bCommitted = false;
      }
      ResetIncrementalLayout();
    }

    internal float GetLayoutDataYPos()
    {
      return m_ld.ypos;
    }

    // ***********************
    // ** GetLocationX(): Returns the section X position
    // ***********************
    internal float GetLocationX(ReportLayoutEngine process)
    {
      float x = 0;

      if (m_ld.bInsideColumnArea)
      {
        x = ((process.m_pageLayout.m_baseWidth -
             (m_ld.colCount - 1)*m_ld.colSpacing)/m_ld.colCount + m_ld.colSpacing)*m_ld.curCol;
      }
      return x;
    }

    // ***********************
    // ** CommitLayout(): Commits the layout
    // ***********************
    /// <summary>
    /// Commits the layout for this piece of the detail and those before it. Commit removes some
    /// pieces from the list so that they are no longer managed by the layout. The pieces are
    /// moved from the layout queue to the commit queue which maintains their relationship to
    /// each other.
    /// </summary>
    public void CommitLayout()
    {
      // A commit always starts the next layout from scratch. InitSectionBackup here is paired with
      // RestoreFromBackup near the end, so section state changed while committing subreports is
      // put back.
      ResetIncrementalLayout();
      m_ld.m_fDirty = true;
      InitSectionBackup();
      // Starts the running header references from the committed set; headers committed below
      // overwrite entries, and the result is copied back at the end.
      CopyRefsToRunningRefs();
      ClearCommitList();
      int i;
      int nCount;

      ArrayList subReports = new ArrayList();
      ArrayList subReportCommitIndices = new ArrayList();
      ArrayList subReportCommitInstanceIDs = new ArrayList();

      // Scans pieces stamped with the current run or later, and unstamped ones. The scan stops at
      // the first piece stamped with a later run, and pieces from earlier runs are skipped.
      for (nCount = GetListCount(), i = 0; i < nCount; i++)
      {
        LayoutPiece item = GetItem(i);
        if (item.m_execID2 >= m_process.m_execID2)
        {
          if (item.m_execID2 != EXECID_DEFAULT && item.m_execID2 > m_process.m_execID2)
          {
            break;
          }
          Section section = item.pSection;
          // A piece committed without a snapshot gets one now, so OutputLayout can restore its
          // formatted state.
          if (!item.m_bSaved)
          {
            item.m_SectionData = section.BackupData();
            item.m_bSaved = true;
          }
          // Only pieces that layout made ready, or that were already drawn progressively, leave
          // the queue. The rest stay for the next pass.
          if (item.m_bReadyForOutput || item.m_bOutputCompleted)
          {
            // Ending a group on this page adjusts the group's page counters, first the running
            // counts and then the count for the footer's own group index.
            if (item.m_sectType == SectionType.GroupFooter)
            {
              // Adjust the groupPageCount and runningGroupPageCount values for
              // each group about to be ended
              m_process.FixupGroupPageCounts(item.m_instanceID, -1, true);
              m_process.FixupGroupPageCounts(item.m_instanceID, item.pSection.m_groupIndex, false);

              // For a print-at-bottom footer of a nested group, the outer groups are checked from
              // the outermost inward. If no outer header is visible, and every outer group value
              // changed, each outer group's count is fixed up from the innermost outward.
              if (item.pSection.m_bPrintAtBottom &&
                  item.pSection.m_groupIndex > 0)
              {
                // if this is the first visible group footer that's being printed we skip
                // the outer group's page count fixup. The only exception is an empty outer
                // group header, meaningful content is not available if the outer group header
                // is empty
                int idx;
                bool foundVisibleGroupHeader = false;
                for (idx = 0; idx < item.pSection.m_groupIndex; idx++)
                {
                  // Maps outer group idx to a section index around the footer block. For example,
                  // with groupFootersStartPos 10 and groupCount 3, idx 0 gives 10 + 1 - 2 = 9 and
                  // idx 1 gives 10.
                  int ndx = m_process.groupFootersStartPos + 1 -
                            (m_process.groupCount - idx - 1);
                  if (ndx >= 0 && ndx <= m_process.m_sections.Count)
                  {
                    GroupHeader gh = m_process.m_sections[ndx] as GroupHeader;
                    if (gh != null && gh.Visible && gh.Height != 0 ||
                        !m_process.m_report.m_bindingLayer.HasGroupValueChanged(m_process.groupHeadersStartPos + idx))
                    {
                      // group header is visible or has no group value change 
                      foundVisibleGroupHeader = true;
                      break;
                    }
                  }
                }
                if (!foundVisibleGroupHeader)
                {
                  for (idx = item.pSection.m_groupIndex - 1; idx >= 0; idx--)
                  {
                    m_process.FixupGroupPageCounts(item.m_instanceID, idx, false);
                  }
                }
              }
            }
            // Hidden footers recorded on this piece end their groups here too, so their page
            // counts are fixed up against the previous instance id.
            if (item.m_bGroupEndCount != 0)
            {
              for (int j = 0; j < item.m_bGroupEndCount; j++)
              {
                int index = m_process.m_sections.IndexOf(item.pSection);
                int totalGroupIndex;

                // Turns the section's position relative to the footer block into a group index,
                // used only as a range check. For example, with groupCount 3 and
                // groupFootersStartPos 10, index 11 gives 3 - 1 - 1 = 1, and index 9 gives 3 - 1 =
                // 2.
                if (index > m_process.groupFootersStartPos)
                {
                  totalGroupIndex = m_process.groupCount - (index - m_process.groupFootersStartPos) - 1;
                }
                else
                {
                  totalGroupIndex = m_process.groupCount - (m_process.groupFootersStartPos - index);
                }
                if (totalGroupIndex >= 0 && totalGroupIndex < m_process.groupCount)
                {
                  m_process.FixupGroupPageCounts(item.m_instanceID - 1, -1, true);
                  m_process.FixupGroupPageCounts(item.m_instanceID - 1, item.pSection.m_groupIndex, false);
                }
              }
            }
            if (item.m_sectType == SectionType.GroupHeader)
            {
              // A committed header becomes the running reference for its group, so later pages
              // repeat the committed instance.
              if (m_runningRepeatRefs != null && m_runningRepeatRefs.Length != 0)
              {
                m_runningRepeatRefs[section.m_groupIndex] = item;
              }
              if (m_process.groupPageCounters != null)
              {
                // when GroupHeader reaches too low on the page to be visible, it is committed with splitStart == GroupHeader.Height.
                // this case seems like it doesn't need to be processed below, so we need discriminate it.
                if (!item.bRepeatPiece && item.m_splitStart == 0)
                {
                  m_process.groupPageCounters[item.pSection.m_groupIndex] =
                    m_process.m_report.GetRunningPageNo();
                }
              }
            }
            // Subreports are committed against this slice's range, 'splitStart' to 'splitStart +
            // splitRange', with the piece's snapshot restored first and saved again afterwards.
            // The section and index are recorded for the second pass below.
            if (item.pSection.HasSubReports())
            {
              bool bHasBackupData = false;
              if (item.m_bSaved)
              {
                BackupSection(section);
                section.RestoreData(item.m_SectionData);
                bHasBackupData = true;
              }
              section.SR_Commit(item.m_instanceID, item.m_uniqueID, item.m_splitStart, item.m_splitStart + item.m_splitRange, m_page);
              if (bHasBackupData)
              {
                item.m_SectionData = section.ResaveData(item.m_SectionData);
              }
              subReports.Add(section);

              subReportCommitIndices.Add(i);
              subReportCommitInstanceIDs.Add(item.m_instanceID);
            }

            // Moves the piece to the commit list. i and nCount are decremented so the next piece,
            // which shifted into slot i, is not skipped.
            m_commitList.Add(item);
            m_layoutList.RemoveAt(i);
            item.m_bCommitted = true;
            --i;
            --nCount;
          }
          else
          {
            // Re-create the piece number since it may have been altered while doing the layout
            item.m_layoutPieceNo = 0;
          }
        }
      }
      // After the commit, pieces found from each recorded index that share the committed instance
      // id are remaining slices of the same section. Their subreport commit state is reset and
      // their snapshot taken again. Any exception is only written to debug output.
      if (subReports.Count != 0)
      {
        try
        {
          for (int subReportIndex = subReportCommitInstanceIDs.Count, si = 0; si < subReportIndex; si++)
          {
            Section subReport = (Section) subReports[si];
            uint subReportCommitInstanceID = (uint) subReportCommitInstanceIDs[si];
            int indexOfSubreportCommit = (int) subReportCommitIndices[si];

            // extra pieces from subreport have displaced the index
            int layoutCount = m_layoutList.Count;
            for (int j = indexOfSubreportCommit; j < layoutCount; j++)
            {
              LayoutPiece subReportPiece = GetItem(j);
              if (subReportPiece.m_instanceID != subReportCommitInstanceID)
                break;

              subReport.SR_ResetCommit(subReportPiece.m_instanceID, subReportPiece.m_uniqueID, m_page);
              subReportPiece.m_SectionData = subReport.BackupData();
            }
          }
        }
        catch (Exception e)
        {
          Debug.WriteLine(e.ToString());
        }
      }
      // Once every ready piece is committed, group and page totals are fixed up and the
      // aggregator's page totals are reset for the next page.
      m_process.FixupGroupPageCounts(0x70000000, -1, true);
      m_process.FixUpPageTotals();
      m_process.m_aggregator.ResetPageTotals();
      // The header references gathered while committing become the committed set that
      // ProcessPageRepeatGH repeats from.
      CopyRunningRefsToRefs();
      m_bCommitState = true;
      RestoreFromBackup();
      // Clears the dirty flag set at the start; the next ReLayout still starts over because the
      // resume index was reset.
      m_ld.m_fDirty = false;
    }

    public bool ContainDetailSections()
    {
      // True if any queued piece, ready or not, comes from a Detail section.
      for (int i = 0; i < m_layoutList.Count; ++i)
      {
        if (GetItem(i).m_sectType == SectionType.Detail)
        {
          return true;
        }
      }
      return false;
    }

    // ***********************
    // ** LayoutListIsEmpty(): Determine if the layout queue is empty except
    // ** for the header and footer pieces.
    // ***********************
    /// <summary>
    /// This function tells us whether every piece other than page headers and footers
    /// is ready for output.
    /// </summary>
    /// <returns></returns>
    public bool LayoutListIsEmpty()
    {
      int i;
      int nCount = GetListCount();
      for (i = 0; i < nCount; i++)
      {
        LayoutPiece pItem = GetItem(i);

        switch (pItem.pSection.Type)
        {
          case SectionType.PageHeader:
          case SectionType.PageFooter:
            continue;
        }
        if (!pItem.m_bReadyForOutput)
        {
          return false;
        }
      }
      return true;
    }

    // ***********************
    // ** ClearCommitList(): Removes all pieces from the commit queue
    // ***********************
    /// <summary>
    /// This function removes all the remaining commit units from the queue.
    /// </summary>
    private void ClearCommitList()
    {
      m_commitList.Clear();
    }

    // ***********************
    // ** GetItemCount(): Returns the number of items in the layout queue
    // ***********************
    /// <summary>
    /// Return count of items in the queue of detail section pieces.
    /// </summary>
    /// <returns></returns>
    public int GetListCount()
    {
      return m_layoutList.Count;
    }

    // ***********************
    // ** GetItem(): Get the item at position n of the layout queue.
    // ***********************
    /// <summary>
    /// Get item from queue of detail section pieces.
    /// </summary>
    /// <param name="n"></param>
    /// <returns></returns>
    public LayoutPiece GetItem(int n)
    {
      return
        m_layoutList[n];
    }

    /// <summary>
    /// Adds an item to the queue.
    /// </summary>
    /// <param name="rd"></param>
    public void AddPiece(LayoutPiece rd)
    {
      m_layoutList.Add(rd);
    }

    /// <summary>
    /// This function outputs all the committed pieces that are complete. If the piece is to be split (ie, not complete),
    /// it updates the record in the commit queue to indicate that part of the section piece has already been output.
    /// </summary>
    /// <returns></returns>
    public bool OutputLayout()
    {
      int i;
      int nCount;
      LayoutPiece item;
      Section section;
      bool bDidOutput = false;

      m_ld.m_fDirty = true;
      InitSectionBackup();

      float pieceHeight;
      RenderArgs drawData = new RenderArgs();
      for (nCount = m_commitList.Count, i = 0; i < nCount; i++)
      {
        item = (LayoutPiece) m_commitList[i];
        section = item.pSection;

        if (item.m_bReadyForOutput)
        {
          pieceHeight = item.GetPieceHeight();
          if (item.m_sectType != SectionType.PageHeader &&
              item.m_sectType != SectionType.PageFooter &&
              pieceHeight != 0)
          {
            bDidOutput = true;
          }
          if (!item.m_bOutputCompleted)
          {
            // The page footer is anchored to the bottom of the destination. For example, a
            // destination bottom of 1000 and a slice 40 high put it at Y 960, offset only
            // horizontally.
            if (section == m_process.pPageFooterSection)
            {
              drawData.outRect = item.m_renderRect;

              drawData.outRect.Y =
                m_destRect.Bottom -
                (item.m_renderRect.Bottom - item.m_renderRect.Top);
              drawData.outRect.Height = item.m_renderRect.Height;
              drawData.outRect.Offset(m_destRect.Left, 0);
            }
            else
            {
              // All other pieces keep their layout position, moved by the destination origin.
              drawData.outRect = item.m_renderRect;
              drawData.outRect.Offset(m_destRect.Left, m_destRect.Top);
            }

            // The piece's on-page bounds, kept as the clip rectangle for subreport drawing.
            var bounds = drawData.outRect;

            drawData.m_page = m_page;
            drawData.drawStartPos = item.m_splitStart;
            drawData.drawEndPos = item.m_splitStart + pieceHeight;

            // Bit 1 of LayoutAction allows drawing; pieces without it are removed without
            // rendering.
            if ((item.LayoutAction & 1) != 0)
            {
              bool bHasBackupData = false;
              // Restores the piece's snapshot over the live section; BackupSection first keeps the
              // live state for RestoreFromBackup.
              if (item.m_bSaved)
              {
                BackupSection(section);
                section.RestoreData(item.m_SectionData);
                bHasBackupData = true;
              }
              m_process.m_report.SetTOCActiveSection(section);
              // Sections that need fix-up are handed to AddFixUp with their draw arguments instead
              // of being drawn now.
              if (section.m_bNeedsFixUp)
              {
                m_process.AddFixUp(false, item, drawData);
              }
              else
              {
                // Before-print events fire only for the first slice, unless the section has
                // subreports, which need them for every slice.
                if (item.m_splitStart == 0 || section.HasSubReports())
                {
                  m_process.BeforePrintSection(section, drawData);
                }
                section.Render(drawData, DrawingLog);
                if (section.HasSubReports())
                {
                  // The subreport target uses the destination rectangle, with the piece's X and
                  // width, shifted down by the piece's top, and as high as this slice.
                  m_process.RenderSubReport.m_execID = item.m_instanceID;
                  m_process.RenderSubReport.m_execID2 = item.m_uniqueID;
                  m_process.RenderSubReport.m_page = m_page;
                  m_process.RenderSubReport.m_splitPos = item.m_splitStart;
                  m_process.RenderSubReport.m_targetRect = m_destRect;
                  m_process.RenderSubReport.m_targetRect.X = drawData.outRect.X;
                  m_process.RenderSubReport.m_targetRect.Width = drawData.outRect.Width;
                  m_process.RenderSubReport.m_targetRect.Y += item.m_renderRect.Top;
                  m_process.RenderSubReport.m_targetRect.Height = item.m_splitRange;
                  m_process.RenderSubReport.m_bParentAtStartOfPage = true;
                  m_process.RenderSubReport.m_fromFixUp = false;

                  // Subreport drawing is clipped to the piece's bounds between SaveClip and
                  // RestoreClip.
                  var canvas = new GrapeCity.ActiveReports.Document.Section.DrawCanvas(m_process.m_report.DeviceInfo, m_process.m_report.TextLayout,
                    m_process.m_report.ImageConverterService, m_page);
                  canvas.SaveClip();
                  var clipRect = bounds;
                  canvas.IntersectClip(clipRect);
                  section.SR_Render(m_process.RenderSubReport);
                  canvas.RestoreClip();

                }
                // End-of-section work runs once, on the final slice: subreport cleanup, then
                // AfterPrintSection.
                if (item.m_bLastPiece)
                {
                  if (section.HasSubReports())
                  {
                    section.SR_Cleanup(item.m_instanceID);
                  }
                  m_process.AfterPrintSection(section, drawData);
                }
              }
              if (bHasBackupData)
              {
                item.m_SectionData = section.ResaveData(item.m_SectionData);
              }
            }
          }
          // Removed whether drawn or not; i and nCount step back to keep the index aligned.
          m_commitList.RemoveAt(i);
          --i;
          --nCount;
        }
      }
      if (bDidOutput)
      {
        m_bDidOutput = true;
      }
      m_bCommitState = false;
      // Puts back section state changed by BackupSection during drawing, and clears the resume
      // index for the next layout.
      RestoreFromBackup();
      ResetIncrementalLayout();
      return bDidOutput;
    }

    internal RectangleF GetDestinationRect()
    {
      return m_destRect;
    }

    internal int GetDetailCountForTotals()
    {
      return m_ld.pageTotalDetailSectionCount;
    }

    // ***********************
    // ** SetSurface() : Set layout information that is currently unknown.
    // ***********************
    public void SetSurfaceNoLayout(Page page, float left, float top, float right, float bottom)
    {
      m_page = page;
      if (m_destRect.Left != left || m_destRect.Top != top ||
          m_destRect.Right != right || m_destRect.Bottom != bottom)
        m_ld.m_fDirty = true;
      m_destRect = new RectangleF(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// Same as SetSurfaceNoLayout but lays out at once; ReLayout starts over only when the area
    /// changed or the state was already dirty.
    /// </summary>
    public void SetSurface(Page page, float left, float top, float right, float bottom)
    {
      if (m_destRect.Left != left || m_destRect.Top != top ||
          m_destRect.Right != right || m_destRect.Bottom != bottom)
        m_ld.m_fDirty = true;
      m_page = page;
      m_destRect = new RectangleF(left, top, right - left, bottom - top);
      ReLayout();
    }

    // ***********************
    // ** MarkNotReady(): Marks all sections with a specified runid as not ready to be outputted
    // ***********************
    public void MarkNotReady(uint runid)
    {
      int i;
      int nCount = GetListCount();
      for (i = 0; i < nCount; i++)
      {
        LayoutPiece item = GetItem(i);
        if (item.m_execID2 == runid)
        {
          item.m_bReadyForOutput = false;
        }
      }
    }

    // ***********************
    // ** IsEmpty(): Determine if the layout queue is empty
    // ***********************
    /// <summary>
    /// Determines if the queues are empty.
    /// </summary>
    /// <returns></returns>
    public bool IsEmpty()
    {
      int i;
      LayoutPiece item;
      int nCount = GetListCount();
      for (i = 0; i < nCount; i++)
      {
        item = GetItem(i);

        switch (item.pSection.Type)
        {
          case SectionType.PageHeader:
          case SectionType.PageFooter:
            continue;
        }
        if (item.m_splitRange != 0 || !item.m_bReadyForOutput)
        {
          return false;
        }
      }
      nCount = m_commitList.Count;
      for (i = 0; i < nCount; i++)
      {
        item = (LayoutPiece) m_commitList[i];

        switch (item.pSection.Type)
        {
          case SectionType.PageHeader:
          case SectionType.PageFooter:
            continue;
        }
        if (item.m_splitRange != 0)
        {
          return false;
        }
      }
      return true;
    }

    public bool IsPageFull()
    {
      return m_ld.m_bPageIsFull;
    }

    public bool DidWeOutputAnything()
    {
      return m_bDidOutput;
    }

    /// <summary>
    /// Raises the engine's reentry counter and clears every section's backup flag, so BackupSection
    /// takes one fresh snapshot per section in this pass. It must be paired with RestoreFromBackup.
    /// </summary>
    private void InitSectionBackup()
    {
      // Save all sections' state
      m_process.reentry++;
      int i;
      int nCount = m_process.m_sections.Count;
      for (i = 0; i < nCount; i++)
      {
        Section section = m_process.m_sections[i];
        section.m_bBackup = false;
        section.m_backupData = null;
      }
    }

    /// <summary>
    /// Copies into the existing running array; both arrays are allocated together with the same
    /// length in AddSection.
    /// </summary>
    private void CopyRefsToRunningRefs()
    {
      if (m_repeatRefs == null)
      {
        m_runningRepeatRefs = null;
      }
      else
      {
        Array.Copy(m_repeatRefs, 0, m_runningRepeatRefs, 0, m_repeatRefs.Length);
      }
    }

    private void CopyRunningRefsToRefs()
    {
      if (m_runningRepeatRefs == null)
      {
        m_repeatRefs = null;
      }
      else
      {
        Array.Copy(m_runningRepeatRefs, 0, m_repeatRefs, 0, m_runningRepeatRefs.Length);
      }
    }

    /// <summary>
    /// The first call for a section in a pass saves its live state for RestoreFromBackup. Any
    /// queued piece of that section without a snapshot also gets one now, before a caller restores
    /// another piece's data over the live section.
    /// </summary>
    private void BackupSection(Section section)
    {
      if (!section.m_bBackup)
      {
        section.m_backupData = section.BackupData();
        section.m_bBackup = true;
      }
      LayoutPiece item;
      int i;
      int nCount = m_layoutList.Count;
      for (i = 0; i < nCount; i++)
      {
        item = GetItem(i);
        if (!item.m_bSaved)
        {
          if (section == item.pSection)
          {
            item.m_SectionData = item.pSection.BackupData();
            item.m_bSaved = true;
          }
        }
      }
    }

    /// <summary>
    /// Lowers the reentry counter and restores each section that BackupSection saved since
    /// InitSectionBackup, dropping the backup.
    /// </summary>
    private void RestoreFromBackup()
    {
      m_process.reentry--;
      int i;

      int nCount = m_process.m_sections.Count;
      for (i = 0; i < nCount; i++)
      {
        Section section = m_process.m_sections[i];
        if (section.m_bBackup)
        {
          if (section.m_backupData != null)
          {
            section.RestoreData(section.m_backupData);
            section.m_backupData = null;
          }
          section.m_bBackup = false;
        }
      }
    }

    internal bool IsDirty()
    {
      return m_ld.m_fDirty;
    }

    /// <summary>
    /// Puts each queued piece's column-break setting back to the section's own value, undoing
    /// changes made by ProcessColumnGrpKeepTogether and UpdateSectionNewColumnPageForRepeatToFill.
    /// </summary>
    internal void ResetRunningNewColumnValues()
    {
      int i;
      int numItems = GetListCount();
      for (i = 0; i < numItems; i++)
      {
        GetItem(i).m_runningNewColumn =
          GetItem(i).pSection.m_newColumn;
      }
    }
    /// <summary>
    /// Repeats passes until no ReLayoutItem call changes the queue. A fresh pass resets the cursor,
    /// marks every piece from the first unplaced one as not ready, and merges slices back into
    /// whole pieces. It then places pieces until the page is full. A later retry pass, with
    /// bRelayout set, skips the repeat reset and merge, so the inserted pieces survive.
    /// </summary>
    internal void ReLayout()
    {
      // * *Process each item in layout queue:
      LayoutPiece m_pitem;
      int i;
      int nLayoutIndex;
      int nCount;
      Section section;
      bool bRelayout = false;
      RenderArgs prData = new RenderArgs();
      SubReportRenderArgs SR_Layout = new SubReportRenderArgs();

      InitSectionBackup();

      while (true)
      {
        // A dirty state discards the resume index, so this pass starts at the head of the queue.
        if (m_ld.m_fDirty)
        {
          m_ld.m_fDirty = false;
          m_ld.m_relayoutPosition = 0;
        }
        if (m_ld.m_relayoutPosition == 0)
        {
          if (!m_process.IsSubReport)
            ++g_relayoutCount;

          if (!bRelayout)
          {
            // Only the first pass frees the cached repeated headers for reuse; retry passes keep
            // the copies they have already handed out.
            MarkRepeatingPiecesUnused();
          }

          // * *reset the output area
          m_spaceUsed = 0;
          m_groupHeaderBottom = 0;

          // The page's usable height. For example, a destination from 0 to 1000 with a reserve of
          // 50 leaves 950.
          m_ld.vertAvailSpace = m_destRect.Bottom - m_destRect.Top - m_pageFooterReserve;
          m_ld.colAvailSpace = m_ld.vertAvailSpace;
          m_ld.m_bPageIsFull = false;
          // * *reset the column count
          m_ld.curCol = 0;
          // * *reset status indicators
          m_ld.bStartOfPage = m_bStartsAtNewPage;
          m_ld.bStartOfColumn = true;
          m_ld.bInsideColumnArea = false;
          m_ld.grpKeepAllCount = 0;
          m_ld.colGrpKeepAllCount = 0;
          m_ld.bGrpKeepFirst = false;
          // * *Set Column Start Pos (for truncation in event of keep together)
          m_ld.yColumnStart = 0;
          // * *And also reset other column info
          m_ld.maxColumnPos = 0;
          // * *used to keep track of tallest column
          m_ld.maxLineHeight = 0;
          // * *printing position relative to bottom of page footer
          m_ld.ypos = 0;
          m_ld.pageTotalDetailSectionCount = 0;

          // Column settings are read from the engine on every fresh pass.
          m_ld.bMultiColumn = m_process.IsMultiColumn;
          m_ld.colCount = m_process.nColumns;
          m_ld.colSpacing = m_process.colSpacing;
          m_ld.colDir = m_process.colDir;
          if (!bRelayout)
          {
            // * *Refs are just backups used for rendering row headers during column and page fills
            CopyRefsToRunningRefs();
          }
        }
        nCount = GetListCount();
        nLayoutIndex = nCount;
        // Finds the first piece placed in the current run or later, or not placed at all. From
        // there on, every piece is made not ready and unstamped, so it is laid out again.
        if (m_ld.m_relayoutPosition == 0)
        {
          // * *Mark all sections that came after the piece just output as not ready
          // * *and calculate those again.
          for (i = 0; i < nCount; i++)
          {
            m_pitem = GetItem(i);
            if (m_pitem.m_execID2 >= m_process.m_execID2 || m_pitem.m_execID2 == EXECID_DEFAULT)
            {
              nLayoutIndex = i;
              for (; i < nCount; i++)
              {
                GetItem(i).m_bReadyForOutput = false;
                GetItem(i).m_execID2 = EXECID_DEFAULT;
              }
              break;
            }
          }
          if (!bRelayout)
          {
            for (i = nLayoutIndex; i < nCount; i++)
            {
              m_pitem = GetItem(i);
              // Repeated header copies and committed pieces not yet drawn are removed. A pass
              // regenerates repeat copies as needed.
              if (m_pitem.bRepeatPiece || m_pitem.m_bCommitted)
              {
                if (!m_pitem.m_bOutputCompleted)
                {
                  m_layoutList.RemoveAt(i);
                  --i;
                  --nCount;
                }
              }
            }
            // Merges slices: each piece's range becomes its remaining height, and following pieces
            // with the same instance id are removed. For example, a height of 300 and splitStart
            // 120 give a range of 180. The merged piece takes the last removed slice's last-piece
            // flag.
            for (i = nLayoutIndex; i < nCount; i++)
            {
              m_pitem = GetItem(i);
              if (!m_pitem.m_bOutputCompleted && !m_pitem.m_bPageBreak)
              {
                m_pitem.m_splitRange = m_pitem.m_height - m_pitem.m_splitStart;
                if (m_pitem.m_splitRange < 0)
                  m_pitem.m_splitRange = 0;

                m_pitem.m_splitPoint = -1;
                // Each iteration removes the piece at j, so j stays put while nCount shrinks, and
                // the loop ends at the first piece of another instance.
                for (int j = i + 1; j < nCount; j--, nCount--, j++)
                {
                  if (GetItem(j).m_instanceID != m_pitem.m_instanceID)
                  {
                    break;
                  }
                  LayoutPiece item = GetItem(j);
                  m_pitem.m_bLastPiece = item.m_bLastPiece;
                  m_layoutList.RemoveAt(j);
                }
                // A ready piece with nothing left to draw is dropped, except group footers, which
                // stay in the queue even when empty.
                if (GetItem(i).m_bReadyForOutput && GetItem(i).m_splitRange == 0 && GetItem(i).m_sectType != SectionType.GroupFooter)
                {
                  m_layoutList.RemoveAt(i);
                  --i;
                  --nCount;
                }
              }
              if (!m_pitem.m_bOutputCompleted)
              {
                m_pitem.m_splitPoint = -1;
              }
              m_pitem.m_bReadyForOutput = false;
            }
          }
        }
        // An incremental pass resumes where the previous one stopped, instead of at the first
        // unplaced piece.
        if (m_ld.m_relayoutPosition != 0)
          nLayoutIndex = m_ld.m_relayoutPosition;
        bool bRetry = false;
        // Places pieces until the page is full. nCount is re-read after each call because splits
        // insert tail pieces. A true result means the queue or break flags changed and the whole
        // loop runs again.
        for (i = nLayoutIndex; i < nCount; i++)
        {
          if (m_ld.m_bPageIsFull) // optimization
            break;
          if (ReLayoutItem(i))
          {
            bRelayout = true;
            bRetry = true;
            break;
          }
          nCount = m_layoutList.Count;
        }
        if (!bRetry)
          break;
      }
      // Stores the stop index so the next incremental ReLayout resumes here.
      m_ld.m_relayoutPosition = i;

      // Looks for the current page footer from the end of the queue, giving up after more than
      // three ready pieces have been passed.
      if (m_process.pPageFooterSection != null)
      {
        // if the current page footer is in the list then update the render rectangle
        // based on the current available space
        int failsafe = 0;
        int footerIndex;
        bool foundFooter = false;
        for (footerIndex = m_layoutList.Count - 1; footerIndex >= 0; --footerIndex)
        {
          m_pitem = GetItem(footerIndex);
          if (m_pitem.pSection == m_process.pPageFooterSection)
          {
            foundFooter = true;
            break;
          }
          if (m_pitem.m_bReadyForOutput)
          {
            failsafe++;
          }
          if (failsafe > 3)
          {
            break;
          }
        }
        if (foundFooter)
        {
          m_pitem = GetItem(footerIndex);
          // The footer is always drawn at the bottom of the destination. For example, a
          // destination 1000 high and a slice 40 high put it at Y 960.
          m_pitem.m_bReadyForOutput = true;
          m_pitem.m_renderRect.X = 0;
          m_pitem.m_renderRect.Width = m_baseWidth;
          m_pitem.m_renderRect.Y = m_destRect.Height - m_pitem.GetPieceHeight();
          m_pitem.m_renderRect.Height = m_pitem.GetPieceHeight();
          section = m_pitem.pSection;
          // if the pageFooter section has sub-reports then recalculate the sub-reports based
          // on the current space
          if (section.SubReportsInProgress())
          {
            var SR = new SubReportQueryArgs();
            SR.m_execID = m_pitem.m_instanceID;
            SR.m_execID2 = m_pitem.m_uniqueID;
            SR.m_page = m_page;
            SR.m_splitPos = m_pitem.m_splitStart;
            SR.m_targetRect = m_destRect;
            SR.m_targetRect.Y += m_ld.ypos;
            SR.m_targetRect.Height = m_ld.vertAvailSpace;
            if (section.Type == SectionType.PageFooter)
            {
              // add the page footer back into the available height since it is already
              // on the page footer's position
              SR.m_targetRect.Height += m_pitem.m_height;
            }
            SR.m_bParentAtStartOfPage = m_ld.bStartOfPage || section.Type == SectionType.PageFooter;
            section.SR_QueryLayout(m_process.m_report, SR);
          }
        }
      }

      // Recomputes m_spaceUsed when the piece at the stop index is ready and advances the cursor:
      // the lowest column in DownAcross mode, or the current row's height added when across mode
      // is mid-row.
      if (i < nCount &&
          GetItem(i).m_bReadyForOutput &&
          ((GetItem(i).LayoutAction & (byte) 2) != 0))
      {
        m_spaceUsed = m_ld.ypos;
        if (m_ld.bInsideColumnArea)
        {
          if (m_ld.colDir == ColumnDirection.DownAcross)
          {
            if (m_ld.maxColumnPos > m_ld.ypos)
            {
              m_spaceUsed = m_ld.maxColumnPos;
            }
          }
          else
          {
            if (m_ld.curCol != 0)
            {
              m_spaceUsed += m_ld.maxLineHeight;
            }
          }
        }
      }

      // * *Output the pieces that are already ready when rendering progressively
      if (!m_process.m_bBufferedProcessing && !m_lockProgressiveOutput)
      {
        int h = 0;
        if (nCount > 0 && GetItem(0).pSection.Type == SectionType.PageHeader)
          h++;
        var groupVals = new List<KeyValuePair<int, RepeatStyle>>();
        var isRepeatingSection = false;
        // The first loop draws pieces that have snapshots, are ready, and are followed by a ready
        // piece, and it runs only while the last queued piece has no snapshot. The loop stops
        // before the last piece.
        for (; h < nCount - 1; h++)
        {
          m_pitem = GetItem(h);
          if (m_pitem.m_sectType == SectionType.GroupHeader)
          {
            // only OutputGroupHeaders that are on the top of a stack of piled OnPage repeating
            // GroupHeaders
            var gvi = new KeyValuePair<int, RepeatStyle>(m_pitem.pSection.Identity, m_pitem.m_repStyle);
            var gvi_pos = groupVals.IndexOf(gvi);
            if (gvi_pos != -1)
            {
              isRepeatingSection = false;
              groupVals.RemoveRange(gvi_pos, groupVals.Count - gvi_pos);
            }
            groupVals.Add(gvi);
            if (!isRepeatingSection)
            {
              foreach (KeyValuePair<int, RepeatStyle> kvp in groupVals)
              {
                if (kvp.Value != RepeatStyle.None)
                {
                  isRepeatingSection = true;
                  break; // out of iteration
                }
              }
            }
          }
          if (nCount > h + 1 && m_pitem.m_bReadyForOutput && m_pitem.m_bSaved &&
              GetItem(h + 1).m_bReadyForOutput)
          {
            if (!GetItem(nCount-1).m_bSaved)
            {
              if (m_pitem.m_sectType != SectionType.PageHeader && m_pitem.m_sectType != SectionType.PageFooter)
              {
                // Drawn early only outside a later column of a multi-column layout, or for a
                // non-repeating section that is not a detail or header inside a repeating header
                // stack.
                if (!(m_ld.curCol != 0 && m_ld.colCount != 1) ||
                    (m_pitem.pSection.m_repeatStyle == RepeatStyle.None &&
                     !((m_pitem.pSection.Type == SectionType.Detail ||
                        m_pitem.pSection.Type == SectionType.GroupHeader) && isRepeatingSection)))
                {
                  int outerIndex = 0;
                  if (m_pitem.m_sectType == SectionType.GroupHeader)
                  {
                    // a group header is output only once every outer repeating group header
                    // before it has been output
                    for (outerIndex = 0; outerIndex < m_pitem.pSection.m_groupIndex; outerIndex++)
                    {
                      Section outer = m_process.m_sections[outerIndex + m_process.groupHeadersStartPos];
                      if (outer.m_repeatStyle != RepeatStyle.None)
                      {
                        int k;
                        for (k = 0; k < h; k++)
                        {
                          if (GetItem(k).pSection == outer && GetItem(k).m_bOutputCompleted)
                            break;
                        }
                        if (k == h)
                          break;
                      }
                    }
                  }
                  if (m_pitem.m_sectType != SectionType.GroupHeader || outerIndex == m_pitem.pSection.m_groupIndex)
                  {
                        if (!m_pitem.m_bOutputCompleted && m_pitem.m_bReadyForOutput)
                        {
                            // Saves the live state, restores the piece's snapshot for drawing, and
                            // puts the live state back afterwards.
                            SectionBackup saved = null;
                            section = m_pitem.pSection;
                            saved = section.BackupData();
                            if (m_pitem.m_SectionData != null)
                            {
                              section.RestoreData(m_pitem.m_SectionData);
                            }
                            prData.outRect = m_pitem.m_renderRect;
                            prData.outRect.Offset(m_destRect.Left, m_destRect.Top);
                            prData.m_page = m_page;
                            prData.drawStartPos = m_pitem.m_splitStart;
                            prData.drawEndPos = m_pitem.m_splitStart + m_pitem.GetPieceHeight();
                            if (section.m_bNeedsFixUp)
                            {
                              if (m_pitem.m_SectionData != null)
                              {
                                m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
                              }
                              m_process.AddFixUp(false, m_pitem, prData);
                            }
                            else if ((m_pitem.LayoutAction & (byte)1) != 0)
                            {
                              m_process.m_report.SetTOCActiveSection(section);
                              if (m_pitem.m_splitStart == 0 || section.HasSubReports())
                              {
                                  m_process.BeforePrintSection(section, prData);
                              }
                              // Applies the aggregator's level-0 page count for this section's
                              // index before rendering.
                              if (m_process.m_aggregator != null && m_process.m_sections != null)
                              {
                                  m_process.m_aggregator.ApplyLevel0PageCount(m_process.m_sections.IndexOf(section));
                              }
                              section.Render(prData, DrawingLog);
                              if (section.HasSubReports())
                              {
                                SR_Layout.m_execID = m_pitem.m_instanceID;
                                SR_Layout.m_execID2 = m_pitem.m_uniqueID;
                                SR_Layout.m_page = m_page;
                                SR_Layout.m_splitPos = m_pitem.m_splitStart;
                                SR_Layout.m_targetRect = m_destRect;
                                SR_Layout.m_targetRect.X = prData.outRect.X;
                                SR_Layout.m_targetRect.Width = prData.outRect.Width;
                                SR_Layout.m_targetRect.Y += m_pitem.m_renderRect.Top;
                                SR_Layout.m_targetRect.Height = m_pitem.m_splitRange;
                                SR_Layout.m_bParentAtStartOfPage = true;
                                SR_Layout.m_fromFixUp = false;

                                var canvas = new GrapeCity.ActiveReports.Document.Section.DrawCanvas(m_process.m_report.DeviceInfo, 
                                  m_process.m_report.TextLayout, m_process.m_report.ImageConverterService, m_page);
                                canvas.SaveClip();
                                var clipRect = m_pitem.m_renderRect;

                                clipRect.Offset(m_destRect.Left, m_destRect.Top);
                                canvas.IntersectClip(clipRect);
                                section.SR_Render(SR_Layout);
                                canvas.RestoreClip();
                              }
                              if (m_pitem.m_bLastPiece)
                              {
                                if (section.HasSubReports())
                                {
                                  section.SR_Cleanup(m_pitem.m_instanceID);
                                }
                                m_process.AfterPrintSection(section, prData);
                              }
                            }
                            // Marked as drawn, so OutputLayout later removes the piece without
                            // drawing it again, and the commit still counts it.
                            m_pitem.m_bOutputCompleted = true;
                            if (saved != null)
                            {
                              section.RestoreData(saved);
                            }
                        }
                  }
                }
              }
            }
          }
        }

        // The second loop draws ready pieces from the first unplaced index that have no snapshot
        // yet. It is skipped entirely when any earlier piece underlays the next section.
        groupVals.Clear();
        var isUnderlayNextSections = false;
        for (i = 0; i < nLayoutIndex; i++)
        {
          if (GetItem(i).pSection.m_bUnderlayNext) 
            isUnderlayNextSections = true;
        }
        if (!isUnderlayNextSections)
        {
          isRepeatingSection = false;
          for (i = nLayoutIndex; i < nCount; i++)
          {
            m_pitem = GetItem(i);
            if (m_pitem.m_sectType == SectionType.GroupHeader)
            {
              // only OutputGroupHeaders that are on the top of a stack of piled OnPage repeating
              // GroupHeaders
              var gvi = new KeyValuePair<int, RepeatStyle>(m_pitem.pSection.Identity, m_pitem.m_repStyle);
              var gvi_pos = groupVals.IndexOf(gvi);
              if (gvi_pos != -1)
              {
                isRepeatingSection = false;
                groupVals.RemoveRange(gvi_pos, groupVals.Count - gvi_pos);
              }
              groupVals.Add(gvi);
              if (!isRepeatingSection)
              {
                foreach (KeyValuePair<int, RepeatStyle> kvp in groupVals)
                {
                  if (kvp.Value != RepeatStyle.None)
                  {
                    isRepeatingSection = true;
                    break; // out of iteration
                  }
                }
              }
            }
            if (m_pitem.m_sectType != SectionType.PageHeader && m_pitem.m_sectType != SectionType.PageFooter)
            {
              if (!(m_ld.curCol != 0 && m_ld.colCount != 1) ||
                  (m_pitem.pSection.m_repeatStyle == RepeatStyle.None &&
                   !((m_pitem.pSection.Type == SectionType.Detail ||
                      m_pitem.pSection.Type == SectionType.GroupHeader) && isRepeatingSection)))
              {
                if (m_pitem.pSection.m_repeatStyle == RepeatStyle.None || m_ld.curCol == 0)
                {
                  int outerIndex = 0;
                  if (m_pitem.m_sectType == SectionType.GroupHeader)
                  {
                    for (outerIndex = 0; outerIndex < m_pitem.pSection.m_groupIndex; outerIndex++)
                    {
                      Section outer = m_process.m_sections[outerIndex + m_process.groupHeadersStartPos];
                      if (outer.m_repeatStyle != RepeatStyle.None)
                      {
                        int k;
                        // The outer-header scan is bounded by h, the index where the first loop
                        // stopped.
                        for (k = 0; k < h; k++)
                        {
                          if (GetItem(k).pSection == outer && GetItem(k).m_bOutputCompleted)
                            break;
                        }
                        if (k == h)
                          break;
                      }
                    }
                  }
                  if (m_pitem.m_sectType != SectionType.GroupHeader || outerIndex == m_pitem.pSection.m_groupIndex)
                  {
                      if (!m_pitem.m_bSaved && !m_pitem.m_bOutputCompleted &&
                          (m_pitem.m_bReadyForOutput))
                      {
                        section = m_pitem.pSection;
                        prData.outRect = m_pitem.m_renderRect;
                        prData.outRect.Offset(m_destRect.Left, m_destRect.Top);
                        prData.m_page = m_page;
                        prData.drawStartPos = m_pitem.m_splitStart;
                        prData.drawEndPos = m_pitem.m_splitStart + m_pitem.GetPieceHeight();
                        if (section.m_bNeedsFixUp)
                        {
                          m_process.AddFixUp(false, m_pitem, prData);
                        }
                        else if ((m_pitem.LayoutAction & (byte)1) != 0)
                        {
                          m_process.m_report.SetTOCActiveSection(section);
                          if (m_pitem.m_splitStart == 0 || section.HasSubReports())
                          {
                            m_process.BeforePrintSection(section, prData);
                          }
              
                          // A zero-height slice is not rendered, but its before- and after-print
                          // events and subreport handling still run.
                          if (m_pitem.m_splitRange != 0)
                          {
                              section.Render(prData, DrawingLog);
                          }
                          if (section.HasSubReports())
                          {
                              SR_Layout.m_execID = m_pitem.m_instanceID;
                              SR_Layout.m_execID2 = m_pitem.m_uniqueID;
                              SR_Layout.m_page = m_page;
                              SR_Layout.m_splitPos = m_pitem.m_splitStart;
                              SR_Layout.m_targetRect = m_destRect;
                              SR_Layout.m_targetRect.X = prData.outRect.X;
                              SR_Layout.m_targetRect.Width = prData.outRect.Width;
                              SR_Layout.m_targetRect.Y += m_pitem.m_renderRect.Top;
                              SR_Layout.m_targetRect.Height = m_pitem.m_splitRange;
                              SR_Layout.m_bParentAtStartOfPage = true;
                              SR_Layout.m_fromFixUp = false;

                              var canvas = new GrapeCity.ActiveReports.Document.Section.DrawCanvas(m_process.m_report.DeviceInfo, 
                                m_process.m_report.TextLayout, m_process.m_report.ImageConverterService, m_page);
                              canvas.SaveClip();
                              var clipRect = m_pitem.m_renderRect;
                              clipRect.Offset(m_destRect.Left, m_destRect.Top);
                              canvas.IntersectClip(clipRect);
                              section.SR_Render(SR_Layout);
                              canvas.RestoreClip();
                          }
                          if (m_pitem.m_bLastPiece)
                          {
                            if (section.HasSubReports())
                            {
                              section.SR_Cleanup(m_pitem.m_instanceID);
                            }
                            m_process.AfterPrintSection(section, prData);
                          }
                        }
                        m_pitem.m_bOutputCompleted = true;
                        // The remaining slices of the same instance each have their piece number
                        // lowered by one, because this slice is now drawn.
                        for (int j = i + 1; j < nCount; j++)
                        {
                          if (GetItem(j).m_instanceID != m_pitem.m_instanceID)
                          {
                            break;
                          }
                          GetItem(j).m_layoutPieceNo--;
                        }
                      }
                  }
                }
              }
            }
          }
        }
      }

      // * *Visible Updates
      // * *Restart for Total Update PLUS Also sets the iOutputRunning counter
      m_ld.pageTotalDetailSectionCount = 0;
      for (i = nLayoutIndex; i < nCount; i++)
      {
        m_pitem = GetItem(i);
        if (m_pitem.m_sectType == SectionType.Detail && m_pitem.m_bReadyForOutput && !m_pitem.m_isRepeated)
        {
          m_ld.pageTotalDetailSectionCount++;
        }
        if (m_pitem.m_sectType != SectionType.PageHeader &&
            m_pitem.m_sectType != SectionType.PageFooter &&
            !m_pitem.m_bSaved)
        {
          if (!m_pitem.m_bOutputCompleted || m_pitem.pSection.HasSubReports())
          {
            m_pitem.m_SectionData = m_pitem.pSection.BackupData();
            m_pitem.m_bSaved = true;
          }
        }
        if (m_pitem.m_sectType == SectionType.GroupHeader)
        {
          var gh = m_pitem.pSection as GroupHeader;
          // Tracks how far an underlaying group header reaches on the page, for SpaceUsed.
          if (gh != null && gh.UnderlayNext && m_groupHeaderBottom < m_pitem.m_renderRect.Bottom)
          {
            // It's a GH piece and it may need consideration when measuring page fill height
            m_groupHeaderBottom = CalculateGroupHeaderHeight(m_pitem.m_renderRect.Top + m_pitem.m_height, m_destRect);
          }
        }
      }

      RestoreFromBackup();

    }

    /// <summary>
    /// Folds an offset into the first page height. For example, a top of 250 on a destination 100
    /// high gives 50. A destination with almost no height returns the top if it is negative, else
    /// 0.
    /// </summary>
    internal static float CalculateGroupHeaderHeight(float top, RectangleF destRect)
    {
      if (destRect.Height < 0.001)
        return Math.Min(top, 0);

      while (top > destRect.Height)
        top -= destRect.Height;

      return top;
    }

    /// <summary>
    /// Scans the queue up to index. Ready group headers are counted, and each pending header that
    /// keeps together in a column and is not already breaking before gets a break before it (After
    /// becomes BeforeAfter). The flags change even when the result is false; true and a dirty state
    /// follow only if a ready header came before such a header.
    /// </summary>
    private bool ProcessColumnGrpKeepTogether(int index)
    {
      int gcount = 0;
      bool bHadTop = false;
      LayoutPiece item;

      for (int i = 0; i <= index; i++)
      {
        item = GetItem(i);
        if (item.m_bReadyForOutput)
        {
          if (item.m_sectType == SectionType.GroupHeader)
            ++gcount;
        }
        else
        {
          if (item.m_sectType == SectionType.GroupHeader &&
              item.m_colKeepTogether == true && !item.m_bOutputCompleted &&
              (item.m_runningNewColumn != NewColumn.Before) &&
              (item.m_runningNewColumn != NewColumn.BeforeAfter))
          {
            if (item.m_runningNewColumn == NewColumn.After)
            {
              item.m_runningNewColumn = NewColumn.BeforeAfter;
            }
            else
            {
              item.m_runningNewColumn = NewColumn.Before;
            }
            if (gcount > 0)
            {
              bHadTop = true;
            }
          }
        }
      }
      if (bHadTop)
      {
        m_ld.m_fDirty = true;
      }
      return bHadTop;
    }

    /// <summary>
    /// Re-layout the current item in the layout queue.
    /// </summary>
    /// <param name="nLayoutIndex"></param>
    /// <returns></returns>
    private bool ReLayoutItem(int nLayoutIndex)
    {
      bool m_bWasForcedFromEOPSplit = false;
      bool foundOutGHPiece;
      int j;
      LayoutPiece m_pitem;
      Section section;
      SectionType t;
      NewPage np;
      NewColumn newColumn;
      bool kt;
      GroupKeepTogether gkt;
      float maxVertSpace;
      float tottypieceHeight;
      bool bFinishPage;
      float splitPoint;
      bool bForceColumnFill;
      // The keep-together count is restored on every retry, so a header is counted only once per
      // placement.
      int savedGrpKeepAllCount = m_ld.grpKeepAllCount;
      while (true)
      {
        m_ld.grpKeepAllCount = savedGrpKeepAllCount;
        m_pitem = GetItem(nLayoutIndex);
        section = m_pitem.pSection;
        t = m_pitem.m_sectType;
        np = m_pitem.m_newPage;
        newColumn = m_pitem.m_runningNewColumn;
        kt = m_pitem.m_bKeepTogether;
        gkt = m_pitem.m_grpKeepTogether;
        // * *Do Page Repeats (of GHs)
        if (ProcessPageRepeatGH())
        {
          return true;
        }
        // * *Do Group Keep Together
        if (t == SectionType.GroupHeader)
        {
          // Keep-together counting applies to real headers, and to repeat copies only at the very
          // start of a page.
          if (!m_pitem.bRepeatPiece || (m_ld.curCol == 0 && m_ld.bStartOfPage))
          {
            // * *If there is a keeptogether attribute then:
            if (gkt != GroupKeepTogether.None && !m_ld.bStartOfPage)
            {
              // * *If its first detail, set flag
              if (gkt == GroupKeepTogether.FirstDetail)
              {
                m_ld.bGrpKeepFirst = true;
              }
              // * *If its all, increment count
              else
              {
                // * *If this group header has no pieces or th current piece isn't being split ...
                if ((section.IsVisible() && m_pitem.m_splitStart == -1)
                    || m_pitem.m_splitStart == 0)
                {
                  m_ld.grpKeepAllCount++;
                  if (m_pitem.m_colKeepTogether)
                    m_ld.colGrpKeepAllCount++;
                }
              }
            }
            else
            {
              // Headers nested inside an open keep-together-All group are counted too, so their
              // footers close them correctly.
              if (m_ld.grpKeepAllCount > 0)
              {
                if ((section.IsVisible() && m_pitem.m_splitStart == -1)
                    || m_pitem.m_splitStart == 0)
                {
                  m_ld.grpKeepAllCount++;
                  if (m_pitem.m_colKeepTogether)
                    m_ld.colGrpKeepAllCount++;
                }
              }
            }
          }
        }
        // * *Do New Page / FixUps
        switch (t)
        {
          case SectionType.PageHeader:
          case SectionType.PageFooter:
            break;
          default:
            // Break rules run only for the first slice. A break before a piece ends the page
            // unless the piece is a repeat copy or already at the top.
            if (m_pitem.m_splitStart == 0)
            {
              if (np == NewPage.Before || np == NewPage.BeforeAfter)
              {
                if (!(m_pitem.bRepeatPiece || (m_ld.bStartOfPage)))
                {
                  // cause an end page
                  m_ld.m_bPageIsFull = true;
                  return false;
                }
              }
              // A column break before a piece: the column area is entered first if this piece lays
              // out in columns.
              if (m_ld.bMultiColumn)
              {
                if (newColumn == NewColumn.Before || newColumn == NewColumn.BeforeAfter)
                {
                  // force a column break if item is not at start of column
                  if (!m_ld.bStartOfColumn)
                  {
                    // Unless we already are at the column area
                    if ((m_ld.bMultiColumn) && (!m_ld.bInsideColumnArea))
                    {
                      if ((t == SectionType.Detail)
                          || (((t == SectionType.GroupHeader) || (t == SectionType.GroupFooter))
                              && (m_pitem.m_bColumnLayout)))
                      {
                        m_ld.bInsideColumnArea = true;
                        m_ld.yColumnStart = m_ld.ypos;
                        m_ld.maxColumnPos = m_ld.ypos;
                        m_ld.maxLineHeight = 0;
                        m_ld.curCol = 0;
                      }
                    }
                    // DownAcross moves to the next column only if the current one holds something;
                    // in the last column the page ends. For example, with the column start at 100,
                    // ypos 400 and 500 free, the space becomes 800 and ypos 100.
                    if (m_ld.colDir == ColumnDirection.DownAcross)
                    {
                      if (m_ld.ypos != m_ld.yColumnStart)
                      {
                        if (m_ld.curCol == m_ld.colCount - 1)
                        {
                          m_ld.m_bPageIsFull = true;
                          return false;
                        }
                        m_ld.curCol++;
                        m_ld.bStartOfColumn = true;
                        if (m_ld.ypos > m_ld.maxColumnPos)
                        {
                          m_ld.maxColumnPos = m_ld.ypos;
                        }
                        m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                        m_ld.ypos = m_ld.yColumnStart;

                        ProcessColRepeatGH(nLayoutIndex);
                        if (m_ld.colGrpKeepAllCount != 0)
                        {
                          if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                            return true;
                        }
                        continue;
                      }
                    }
                    else
                    {
                      // Across mode ends the current row by moving down by its tallest piece, then
                      // retries.
                      if (m_ld.curCol != 0)
                      {
                        m_ld.curCol = 0;
                        m_ld.vertAvailSpace -= m_ld.maxLineHeight;
                        m_ld.ypos += m_ld.maxLineHeight;
                        m_ld.yColumnStart = m_ld.ypos;
                        ProcessColRepeatGH(nLayoutIndex);
                        continue;
                      }
                    }
                  }
                }
              }
            }
            break;
        }
        // A section that does not use column layout ends the column area. DownAcross resumes below
        // the lowest column, and across mode moves below the current row.
        if (m_ld.bInsideColumnArea)
        {
          bool bGoOut;
          bGoOut = false;
          if ((t != SectionType.Detail))
          {
            if ((t == SectionType.GroupHeader) || (t == SectionType.GroupFooter))
            {
              if (!m_pitem.m_bColumnLayout)
              {
                bGoOut = true;
              }
            }
            else
            {
              bGoOut = true;
            }
          }
          if (bGoOut)
          {
            m_ld.bInsideColumnArea = false;
            if (m_ld.colDir == ColumnDirection.DownAcross)
            {
              // For example, with ypos 300 and the lowest column at 450, the space shrinks by 150
              // and placement resumes at 450.
              m_ld.vertAvailSpace += m_ld.ypos - m_ld.maxColumnPos;
              m_ld.ypos = m_ld.maxColumnPos;
              m_ld.curCol = 0;
              m_ld.bStartOfColumn = true;
            }
            else
            {
              if (m_ld.curCol != 0 || m_ld.maxLineHeight != 0)
              {
                m_ld.vertAvailSpace -= m_ld.maxLineHeight;
                m_ld.ypos += m_ld.maxLineHeight;
                m_ld.curCol = 0;
                m_ld.bStartOfColumn = true;
              }
            }
          }
        }
        // -1 means subreports were not queried this time; the later query compares against it.
        maxVertSpace = -1;
        m_pitem.m_bSubReportsInProgress = false;

        if (!section.HasSubReports())
        {
          section.RestartSubReports(m_process.m_report);
        }
        // Subreports are laid out against the space left, which can change the section height. The
        // range is adjusted by the difference: a height of 200 growing to 260 turns a range of 200
        // into 260.
        if (section.HasSubReports() && !m_pitem.m_bOutputCompleted)
        {
          bool bHasBackupData = false;
          if (m_pitem.m_bSaved)
          {
            BackupSection(section);
            section.RestoreData(m_pitem.m_SectionData);
            bHasBackupData = true;
          }
          if (section.SubReportsNeedLayout())
          {
            var sr = new SubReportQueryArgs();
            sr.m_execID = m_pitem.m_instanceID;
            sr.m_execID2 = m_pitem.m_uniqueID;
            sr.m_page = m_page;
            sr.m_splitPos = m_pitem.m_splitStart;
            sr.m_targetRect = m_destRect;
            sr.m_targetRect.Y += m_ld.ypos;
            sr.m_targetRect.Height = m_ld.vertAvailSpace;
            maxVertSpace = m_ld.vertAvailSpace;
            sr.m_bParentAtStartOfPage = m_ld.bStartOfPage;
            section.SR_QueryLayout(m_process.m_report, sr);
            if (section.HasSubReports() && section.SubReportsInProgress())
            {
              m_pitem.m_bSubReportsInProgress = true;
            }
            m_pitem.m_splitRange += section.Height - m_pitem.m_height;
            m_pitem.m_height = section.Height;
            if (m_pitem.m_splitRange == 0 && m_pitem.m_height - m_pitem.m_splitStart > 0)
            {
              m_pitem.m_splitRange = m_pitem.m_height - m_pitem.m_splitStart;
            }
          }
          if (bHasBackupData)
          {
            m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
          }
        }

        tottypieceHeight = m_pitem.GetPieceHeight();
        // A keep-together piece that does not fit, and is not at the top of the page, moves to the
        // next DownAcross column if one is free and the current one is not empty; otherwise the
        // page ends. The first piece of a DownAcross column that uses column layout is exempt.
        if (kt)
        {
          if (m_ld.colCount == 1 ||
              !m_ld.bStartOfColumn ||
              m_ld.colDir != ColumnDirection.DownAcross ||
              (!m_pitem.m_bColumnLayout && (m_pitem.m_sectType == SectionType.GroupHeader ||
                                            m_pitem.m_sectType == SectionType.GroupFooter ||
                                            m_pitem.m_sectType == SectionType.ReportFooter)))
          {
            if (!m_ld.bStartOfPage)
            {
              if ((tottypieceHeight > m_ld.vertAvailSpace) || m_pitem.m_bSubReportsInProgress)
              {
                // If we aren't at the top of a page then and we are currently within a column area and 
                // are on the 'across' column direction and not on the last column then we 
                // are going to wrap to the next column
                // If there is room for as much but not all of the piece then put it on top of the next column
                // OR leave us at at the end of a page
                // if the current y point is exactly at the top of the column then don't go any further
                if (m_ld.bInsideColumnArea &&
                    m_ld.colDir == ColumnDirection.DownAcross &&
                    m_ld.curCol != m_ld.colCount - 1 &&
                    (m_ld.ypos != m_ld.yColumnStart))
                {
                  m_ld.curCol++;
                  if (m_ld.ypos > m_ld.maxColumnPos)
                  {
                    m_ld.maxColumnPos = m_ld.ypos;
                  }
                  m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                  m_ld.ypos = m_ld.yColumnStart;
                  m_ld.bStartOfColumn = true;
                  // Moving to a fresh column here also counts as a page start, so the piece is not
                  // pushed again.
                  m_ld.bStartOfPage = true;
                  if (m_ld.colGrpKeepAllCount != 0)
                  {
                    if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                      return true;
                  }
                  ProcessColRepeatGH(nLayoutIndex);
                  continue;
                }
                // Regular
                m_ld.m_bPageIsFull = true;
                return false;
              }
            }
          }
        }
        // Details, and group sections with column layout, enter the column area at the current
        // position.
        if (m_ld.bMultiColumn)
        {
          // * *Start Multiple Column Layout if necessary
          if ((m_ld.bInsideColumnArea == false))
          {
            if ((t == SectionType.Detail)
                || (((t == SectionType.GroupHeader) || (t == SectionType.GroupFooter))
                    && (m_pitem.m_bColumnLayout)))
            {
              m_ld.bInsideColumnArea = true;
              m_ld.yColumnStart = m_ld.ypos;
              m_ld.maxColumnPos = m_ld.ypos;
              m_ld.maxLineHeight = 0;
              m_ld.curCol = 0;
            }
          }
        }
        // Find the split point of the piece
        bForceColumnFill = false;
        bFinishPage = false;
        splitPoint = 0;
        // A piece already drawn keeps its split. It still finishes the page when it was split and
        // is taller than the space left.
        if (m_pitem.m_bOutputCompleted)
        {
          bFinishPage = m_pitem.m_splitPoint != -1f && m_pitem.m_height > m_ld.vertAvailSpace;
          bForceColumnFill = (m_pitem.m_height > m_ld.vertAvailSpace) && m_ld.bInsideColumnArea;
          splitPoint = m_pitem.m_splitPoint;
        }
        else
        {
          if (t != SectionType.PageFooter)
          {
            // A split is needed when the slice is taller than the space by more than epsilon, when
            // subreports are still running, or when the section has explicit breaks.
            if (((tottypieceHeight - m_ld.vertAvailSpace) > epsilon) || m_pitem.m_bSubReportsInProgress
                || (section.m_breakList != null && section.m_breakList.Count > 0))
            {
              m_bWasForcedFromEOPSplit = false;
              section = m_pitem.pSection;
              bool bHasBackupData = false;
              if (m_pitem.m_bSaved)
              {
                BackupSection(section);
                section.RestoreData(m_pitem.m_SectionData);
                bHasBackupData = true;
              }
              float printStart = m_pitem.m_splitStart;
              m_bWasForcedFromEOPSplit = false;
              splitPoint = section.CalcSplitPoint(printStart, m_ld.vertAvailSpace, ref m_bWasForcedFromEOPSplit);
              // A forced break at offset 0 on the first slice means nothing fits here, so the page
              // ends unless it is already at the top.
              if (printStart == 0)
              {
                if (m_bWasForcedFromEOPSplit)
                {
                  if (splitPoint == 0 && !m_ld.bStartOfPage)
                  {
                    m_ld.m_bPageIsFull = true;
                    return false;
                  }
                }
              }
              bool bSubReportSplit = false;
              // A subreport split position between the slice start and the proposed split wins. It
              // is clamped to the space left, and a split at 0 off the page top ends the page.
              if (m_pitem.m_bSubReportsInProgress)
              {
                if (section.m_subReportSplitPos != -1)
                {
                  if ((splitPoint > section.m_subReportSplitPos && section.m_subReportSplitPos >= m_pitem.m_splitStart) ||
                      splitPoint < 0)
                  {
                    bSubReportSplit = true;
                    if (!m_ld.bStartOfPage && section.m_subReportSplitPos == 0)
                    {
                      m_ld.m_bPageIsFull = true;
                      return false;
                    }
                    if (section.m_subReportSplitPos - m_pitem.m_splitStart >
                        m_ld.vertAvailSpace)
                      splitPoint = m_pitem.m_splitStart + m_ld.vertAvailSpace;
                    else if (section.m_subReportSplitPos > m_pitem.m_splitStart &&
                             (section.m_subReportSplitTopOfReport || splitPoint < 0))
                      splitPoint = section.m_subReportSplitPos;
                  }
                }
              }

              if (!bSubReportSplit && (splitPoint > m_pitem.m_height) &&
                (Math.Abs(splitPoint - m_pitem.m_height) > epsilon) && section.SubReportReadyExecuted)
              {
                // force shrink
                splitPoint = -1;
              }

              // A section that cannot grow is not split beyond its own height.
              if (!section.CanGrow && splitPoint > m_pitem.m_height && Math.Abs(splitPoint - m_pitem.m_height) > epsilon)
              {
                splitPoint = -1;
              }

              // prefer blank space to splitting a soft page
              // this heuristic is sort of arbitrary. It's just a large enough buffer to prompt the system
              // to use up a thin strip of blank space
              const float BLANKSPACERESERVE = 2.7777777f; // 0.10 inch buffer
              // Setting -2 sends control to the smart-cut branch below instead of splitting at
              // splitPoint.
              if (splitPoint > 0 && (m_ld.vertAvailSpace - splitPoint) > BLANKSPACERESERVE && !m_bWasForcedFromEOPSplit && tottypieceHeight > m_destRect.Height)
              {
                splitPoint = -2;
              }

              // * *Try get the section to split somewhere else:
              // * *Avoid page breaks if we can
              if (splitPoint > 0 && !m_pitem.m_bKeepTogether && !m_bWasForcedFromEOPSplit)
              {
                float testSplitPoint = section.SmartCut(printStart + m_ld.vertAvailSpace);
                if (m_pitem.m_bSubReportsInProgress)
                {
                  if (section.m_subReportSplitPos > m_pitem.m_splitStart &&
                    section.m_subReportSplitTopOfReport && testSplitPoint >= splitPoint)
                  {
                    testSplitPoint = -1;
                  }
                }
                // force smartcut if found.
                if (testSplitPoint != -1)
                {
                  splitPoint = -2;
                }
              }
              if (splitPoint > 0)
              {
                m_pitem.m_splitPoint = splitPoint;
                bFinishPage = true;
              }
              else
              {
                // Look Between printStart............
                float fBestPoint = section.SmartCut(printStart + m_ld.vertAvailSpace);
                if (fBestPoint < printStart)
                  fBestPoint = printStart;

                // With no usable cut and less than the threshold left off the page top, the piece
                // moves to the next column or ends the page. Otherwise it is cut exactly at the
                // space left: a height of 500, a start of 100 and 300 free give a split at 400.
                if (fBestPoint == -1 || fBestPoint == printStart)
                {
                  if (m_ld.vertAvailSpace < EMPTY_SPACE_THRESHOLD && !m_ld.bStartOfPage && !m_bParentDoesntWrap &&
                    (m_pitem.GetPieceHeight() > m_ld.vertAvailSpace))
                  {
                    // If we aren't at the top of a page then and we are currently within a column area and 
                    // are on the 'across' column direction and not on the last column then we 
                    // are going to wrap to the next column
                    // If there is room for as much but not all of the piece then put it on top of the next column
                    // OR leave us at at the end of a page
                    // if the current y point is exactly at the top of the column then don't go any further
                    if (m_ld.bInsideColumnArea &&
                        m_ld.colDir == ColumnDirection.DownAcross &&
                        m_ld.curCol != m_ld.colCount - 1 &&
                        (m_ld.ypos != m_ld.yColumnStart))
                    {
                      m_ld.curCol++;
                      if (m_ld.ypos > m_ld.maxColumnPos)
                      {
                        m_ld.maxColumnPos = m_ld.ypos;
                      }
                      m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                      m_ld.ypos = m_ld.yColumnStart;
                      m_ld.bStartOfColumn = true;
                      ProcessColRepeatGH(nLayoutIndex);
                      if (bHasBackupData)
                      {
                        m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
                      }
                      // Recalc the column filler group header rows
                      if (m_ld.colGrpKeepAllCount != 0)
                      {
                        if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                          return true;
                      }
                      continue;
                    }
                    m_ld.m_bPageIsFull = true;
                    if (bHasBackupData)
                    {
                      m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
                    }
                    return false;
                  }
                  else
                  {
                    float printRange = m_pitem.m_height - printStart;
                    splitPoint = -1;
                    if (printRange > m_ld.vertAvailSpace)
                    {
                      printRange = m_ld.vertAvailSpace;
                      splitPoint = printStart + printRange;
                    }
                    if (printRange < 0) printRange = 0;
                  }
                }
                else
                {
                  // A cut that makes no progress ends the page in across mode or in the last
                  // DownAcross column; in an earlier DownAcross column the piece stays in place.
                  splitPoint = fBestPoint;
                  if ((splitPoint == 0) || ((splitPoint - printStart == 0)))
                  {
                    if (m_ld.colDir == ColumnDirection.DownAcross)
                    {
                      if (m_ld.curCol == m_ld.colCount - 1)
                      {
                        m_ld.m_bPageIsFull = true;
                        if (bHasBackupData)
                        {
                          m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
                        }
                        return false;
                      }
                    }
                    else
                    {
                      m_ld.m_bPageIsFull = true;
                      if (bHasBackupData)
                      {
                        m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
                      }
                      return false;
                    }
                  }
                }
                m_pitem.m_splitPoint = splitPoint;
                // A piece still taller than the space ends the page, unless it is in a DownAcross
                // column area with columns left, where it only finishes this column.
                if (tottypieceHeight > m_ld.vertAvailSpace)
                {
                  if (!m_ld.bInsideColumnArea || m_ld.colDir != ColumnDirection.DownAcross
                      || m_ld.curCol == m_ld.colCount - 1)
                  {
                    m_ld.m_bPageIsFull = true;
                  }
                  bFinishPage = true;
                }
              }
              if (bFinishPage)
              {
                // Subreports are queried again with the real slice height when it differs from the
                // space queried earlier, and the piece height is updated.
                if (
                  m_pitem.m_splitPoint - m_pitem.m_splitStart != maxVertSpace && section.HasSubReports() &&
                  !m_pitem.m_bOutputCompleted)
                {
                  if (section.SubReportsNeedLayout())
                  {
                    var sr = new SubReportQueryArgs();
                    sr.m_execID = m_pitem.m_instanceID;
                    sr.m_execID2 = m_pitem.m_uniqueID;
                    sr.m_page = m_page;
                    sr.m_splitPos = m_pitem.m_splitStart;
                    sr.m_targetRect = m_destRect;
                    sr.m_targetRect.Y += m_ld.ypos;
                    sr.m_targetRect.Height = m_pitem.m_splitPoint - m_pitem.m_splitStart;
                    sr.m_bParentAtStartOfPage = m_ld.bStartOfPage;
                    section.SR_QueryLayout(m_process.m_report, sr);
                    m_pitem.m_height = section.Height;
                  }
                }
              }
              if (bHasBackupData)
              {
                m_pitem.m_SectionData = section.ResaveData(m_pitem.m_SectionData);
              }
            }
          }
        }
        // * *Place it in the position and column
        if (m_ld.bInsideColumnArea && bFinishPage
            && m_ld.curCol != m_ld.colCount - 1)
        {
            bFinishPage = false;
            bForceColumnFill = true;
            if (!(m_pitem.m_bSaved))
            {
              m_pitem.m_SectionData = section.BackupData();
              m_pitem.m_bSaved = true;
            }
            if (!m_pitem.m_bOutputCompleted)
            {
              // For example, a height of 500 split at 300 from start 0 leaves the head with range
              // 300 and a tail from 300 with range 200. The tail's uniqueID is the head's plus
              // one, and only the tail stays the final slice.
              LayoutPiece dummy = new LayoutPiece();
              m_pitem.CopyData(dummy);
              if (m_bWasForcedFromEOPSplit)
              {
                m_pitem.m_bPageBreak = true;
              }
              dummy.m_uniqueID = m_pitem.m_uniqueID + 1;
              dummy.m_layoutPieceNo = (short) (m_pitem.m_layoutPieceNo + 1);
              dummy.m_splitPoint = -1;
              dummy.m_splitStart = splitPoint;
              dummy.m_splitRange = m_pitem.m_height - splitPoint;
              dummy.m_bReadyForOutput = false;
              m_pitem.m_splitRange = splitPoint - m_pitem.m_splitStart;
              // The head advances the cursor by its slice height.
              m_pitem.LayoutAction |= (byte) 2;
              dummy.m_bLastPiece = m_pitem.m_bLastPiece;
              m_pitem.m_bLastPiece = false;
              // * *Put the bottom part in the layout queue
              m_layoutList.Insert(nLayoutIndex + 1, dummy);
            }
        }
        else if (bFinishPage && !m_pitem.m_bOutputCompleted)
        {
          var dummy = new LayoutPiece();
          m_pitem.CopyData(dummy);
          if (m_bWasForcedFromEOPSplit)
          {
            m_pitem.m_bPageBreak = true;
          }
          dummy.m_uniqueID = m_pitem.m_uniqueID + 1;
          dummy.m_layoutPieceNo = (short) (m_pitem.m_layoutPieceNo + 1);
          dummy.m_splitPoint = -1f;
          dummy.m_splitStart = splitPoint;
          dummy.m_splitRange = m_pitem.m_height - splitPoint;
          if (dummy.m_splitRange < 0)
            dummy.m_splitRange = 0;
          dummy.m_bReadyForOutput = false;
          m_pitem.m_splitRange = splitPoint - m_pitem.m_splitStart;
          m_pitem.LayoutAction |= 2;
          dummy.m_bLastPiece = m_pitem.m_bLastPiece;
          m_pitem.m_bLastPiece = false;
          // * *Put the bottom part in the layout queue
          m_layoutList.Insert(nLayoutIndex + 1, dummy);
        }
        // Render into the destination
        if (m_ld.bInsideColumnArea)
        {
          // For example, a width of 600 with 3 columns and spacing 30 gives areas 180 wide. Column
          // 2 gets X 420 and width 600 - 420 = 180, and the last column takes any remainder.
          float areaWidth = (m_baseWidth - (m_ld.colCount - 1)*m_ld.colSpacing)/m_ld.colCount;
          m_pitem.m_renderRect.X = (areaWidth + m_ld.colSpacing)*m_ld.curCol;
          if (m_ld.curCol == m_ld.colCount - 1)
            m_pitem.m_renderRect.Width = m_baseWidth - m_pitem.m_renderRect.X;
          else
            m_pitem.m_renderRect.Width = areaWidth;
        }
        else
        {
          m_pitem.m_renderRect.X = 0;
          m_pitem.m_renderRect.Width = m_baseWidth;
        }
        // * *When printAtBottom we need the render rectangle to only contain the part of the
        // * *section that is to be rendered and for it to be at the bottom of the available
        // * *space
        if (m_pitem.pSection.m_bPrintAtBottom)
        {
          float renderHeight;

          if (m_pitem.m_splitPoint == -1)
          {
            renderHeight = tottypieceHeight;
          }
          else
          {
            renderHeight = m_pitem.m_splitPoint - m_pitem.m_splitStart;
          }

          m_pitem.m_renderRect.Y =
            m_ld.ypos + m_ld.vertAvailSpace - renderHeight;
          m_pitem.m_renderRect.Height = renderHeight;
        }
        else
        {
          m_pitem.m_renderRect.Y = m_ld.ypos;
          if (m_pitem.m_splitPoint == -1)
          {
            m_pitem.m_renderRect.Height = tottypieceHeight;
          }
          else
          {
            m_pitem.m_renderRect.Height = m_pitem.m_splitPoint - m_pitem.m_splitStart;
          }
        }
        // The stamp marks the piece as placed in this run, so CommitLayout can pick it up.
        m_pitem.m_execID2 = m_process.m_execID2;

        // The page footer is positioned later by ReLayout, so nothing else applies to it.
        if (t == SectionType.PageFooter)
        {
          return false;
        }
        switch (t)
        {
          case SectionType.GroupHeader:
            // Repeat copies, kept-together headers, and empty headers leave the column counted as
            // not yet started.
            if (!(m_pitem.m_bRepeating || (m_ld.grpKeepAllCount != 0) ||
                  (m_ld.bGrpKeepFirst == true) ||
                  (m_pitem.m_grpKeepTogether != GroupKeepTogether.None)
                  || ((m_pitem.m_repStyle & RepeatStyle.All) != 0)
                  || (m_pitem.GetPieceHeight() == 0)))
            {
              m_ld.bStartOfColumn = false;
            }
            break;
          case SectionType.Detail:
          case SectionType.GroupFooter:
          case SectionType.ReportHeader:
            if (m_pitem.GetPieceHeight() != 0)
            {
              m_ld.bStartOfColumn = false;
            }
            break;
        }

        // *******************************************
        // ** Handle repeating grouped detail section
        // *******************************************
        if (t == SectionType.GroupHeader)
        {
          // The most recently placed header of each group becomes the one repeated on later
          // columns.
          if (m_runningRepeatRefs != null &&
              m_runningRepeatRefs.Length != 0)
          {
            int grpIndex = section.m_groupIndex;
            m_runningRepeatRefs[grpIndex] = m_pitem;
          }
        }

        // * *Account for vertAvailSpace Left
        // * *Don't advance the ypos unless its the last piece of an underlay group header,
        // * *it needs to underlay the next thing, not following things on the page
        if (!section.m_bUnderlayNext)
        {
          if ((m_pitem.LayoutAction & 2) != 0)
          {
            if (!m_ld.bInsideColumnArea)
            {
              m_ld.ypos += m_pitem.GetPieceHeight();
              m_ld.vertAvailSpace -= m_pitem.GetPieceHeight();
            }
            else
            {
              if (m_ld.colDir == ColumnDirection.DownAcross)
              {
                m_ld.ypos += m_pitem.GetPieceHeight();
                m_ld.vertAvailSpace -= m_pitem.GetPieceHeight();
                if (m_ld.ypos > m_ld.maxColumnPos)
                {
                  m_ld.maxColumnPos = m_ld.ypos;
                }

                // After a split head in DownAcross mode, the next column starts, and the page ends
                // when this was the last column. A piece already drawn is retried in the new
                // column when nothing changed the queue.
                if (bForceColumnFill)
                {
                  if (m_ld.curCol == m_ld.colCount - 1)
                  {
                    m_ld.m_bPageIsFull = true;
                    return false;
                  }
                  m_ld.curCol++;
                  m_ld.bStartOfColumn = true;
                  m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                  m_ld.ypos = m_ld.yColumnStart;
                  if (m_ld.colGrpKeepAllCount != 0)
                  {
                    if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                      return true;
                  }
                  ProcessColRepeatGH(nLayoutIndex + 1);
                  if (m_pitem.m_bOutputCompleted && !m_ld.m_fDirty)
                  {
                    continue;
                  }
                }
              }
              else
              {
                // In across mode the piece takes one slot of the current row; the row's height is
                // its tallest piece.
                if (m_pitem.GetPieceHeight() > m_ld.maxLineHeight)
                {
                  m_ld.maxLineHeight = m_pitem.GetPieceHeight();
                }

                if (bForceColumnFill)
                {
                  m_ld.curCol++;
                  m_ld.bStartOfColumn = true;
                  m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                  m_ld.ypos = m_ld.yColumnStart;
                  if (m_ld.curCol == m_ld.colCount)
                    bFinishPage = true;
                  if (m_ld.colGrpKeepAllCount != 0)
                  {
                    if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                      return true;
                  }
                  ProcessColRepeatGH(nLayoutIndex + 1);
                }
                else
                {
                  // For example, with 3 columns, pieces fill slots 0, 1 and 2. After the third,
                  // curCol reaches 3, so the row wraps: ypos moves down by the tallest piece and
                  // column 0 starts again.
                  m_ld.curCol++;
                  m_ld.bStartOfColumn = true;
                  m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                  m_ld.ypos = m_ld.yColumnStart;
                  if (m_ld.curCol == m_ld.colCount)
                  {
                    m_ld.curCol = 0;
                    m_ld.vertAvailSpace -= m_ld.maxLineHeight;
                    m_ld.ypos += m_ld.maxLineHeight;
                    m_ld.yColumnStart = m_ld.ypos;
                    m_ld.maxLineHeight = 0;
                    if (m_ld.colGrpKeepAllCount != 0)
                    {
                      if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                        return true;
                    }
                    ProcessColRepeatGH(nLayoutIndex + 1);
                  }
                }
              }
            }
          }
        }
        break;
      }

      // When set, every held piece up to this one is released. Firing the NoData event always
      // releases them.
      foundOutGHPiece = false;
      if (m_process.m_bDidFireNoData)
      {
        foundOutGHPiece = true;
      }

      // A FirstDetail keep-together ends at the first detail, and releases held pieces if no
      // keep-together-All group is open.
      if (t == SectionType.Detail && m_ld.bGrpKeepFirst)
      {
        m_ld.bGrpKeepFirst = false;
        if (m_ld.grpKeepAllCount == 0)
        {
          foundOutGHPiece = true;
        }
      }

      // Pieces are ready only while no keep-together rule holds them.
      if ((m_ld.grpKeepAllCount == 0) && (m_ld.bGrpKeepFirst == false))
      {
        m_pitem.m_bReadyForOutput = true;
      }

      // * *Calculate how much space we need
      if (m_pitem.m_bReadyForOutput &&
          ((m_pitem.LayoutAction & 2) != 0))
      {
        // Space used is the cursor, or the lowest column in DownAcross mode, or the row start plus
        // the row height when across mode is mid-row.
        m_spaceUsed = m_ld.ypos;
        if (m_ld.bInsideColumnArea)
        {
          if (m_ld.colDir == ColumnDirection.DownAcross)
          {
            if (m_ld.maxColumnPos > m_ld.ypos)
            {
              m_spaceUsed = m_ld.maxColumnPos;
            }
          }
          else
          {
            if (m_ld.curCol != 0)
            {
              m_spaceUsed = m_ld.yColumnStart + m_ld.maxLineHeight;
            }
          }
        }
      }
      // * *Initiate Group Footer Processing
      if (t == SectionType.GroupFooter)
      {
        // * *the group value has changed for one of the group footers displayed on the
        // * *page so output any detail sections up to this point because they are the group
        // * *totals.
        if ((m_ld.grpKeepAllCount > 0) && (m_pitem.m_splitPoint == -1))
        {
          int ghStart = m_process.groupHeadersStartPos + section.m_groupIndex;

          Section gh = m_process.m_sections[ghStart];
          if ((gh.IsVisible()))
          {
            m_ld.grpKeepAllCount--;
            if (gh.m_columnGrpKeepTogether)
              m_ld.colGrpKeepAllCount--;
            if ((m_ld.grpKeepAllCount == 0))
            {
              foundOutGHPiece = true;
            }
          }
        } //if a group footer is being output
      }
      // * *Count Endouts
      if (m_pitem.m_bGroupEndCount != 0)
      {
        if ((m_ld.grpKeepAllCount > 0))
        {
          m_ld.grpKeepAllCount -= m_pitem.m_bGroupEndCount;
          if ((m_ld.grpKeepAllCount <= 0))
          {
            m_ld.grpKeepAllCount = 0;
            if (m_pitem.m_colKeepTogether)
              m_ld.colGrpKeepAllCount = 0;
            foundOutGHPiece = true;
          }
        }
      }

      // * *If stuff at the top hasn't been output because it 
      // * *doesn't fit onto the page, this should output the most 
      // * *possible at that point.
      if (foundOutGHPiece)
      {
        // Releases every held piece from here back to the head of the queue, counting released
        // details for page totals.
        for (j = nLayoutIndex; j >= 0; j--)
        {
          if (GetItem(j).m_bReadyForOutput == false)
          {
            if (GetItem(j).m_sectType == SectionType.Detail)
            {
              m_ld.pageTotalDetailSectionCount++;
            }
            GetItem(j).m_bReadyForOutput = true;
          }
        }
        if (m_pitem.m_bReadyForOutput)
        {
          m_spaceUsed = m_ld.ypos;
          if (m_ld.bInsideColumnArea)
          {
            if (m_ld.colDir == ColumnDirection.DownAcross)
            {
              if (m_ld.maxColumnPos > m_ld.ypos)
              {
                m_spaceUsed = m_ld.maxColumnPos;
              }
            }
            else
            {
              if (m_ld.curCol != 0)
              {
                m_spaceUsed += m_ld.maxLineHeight;
              }
            }
          }
        }
      }

      // * *Control simulated page break for multiple groups and repeating GH's
      switch (t)
      {
        // Repeat copies, kept-together headers, page-repeating headers and empty headers leave the
        // page counted as not yet started.
        case SectionType.GroupHeader:
          if (!(m_pitem.m_bRepeating || (m_ld.grpKeepAllCount != 0) ||
                (m_ld.bGrpKeepFirst == true) ||
                (m_pitem.m_grpKeepTogether != GroupKeepTogether.None)
                || ((m_pitem.m_repStyle & RepeatStyle.OnPage) != 0)
                || ((m_pitem.m_repStyle & RepeatStyle.OnPageIncludeNoDetail) != 0)
                || (m_pitem.GetPieceHeight() == 0)))
          {
            m_ld.bStartOfPage = false;
          }
          break;
        case SectionType.ReportHeader:
        case SectionType.Detail:
          if (m_pitem.GetPieceHeight() != 0)
          {
            m_ld.bStartOfPage = false;
          }
          break;
        case SectionType.GroupFooter:
        case SectionType.ReportFooter:
          if (m_pitem.GetPieceHeight() != 0)
          {
            m_ld.bStartOfPage = false;
          }
          break;
      }
      // * *If out of space on this item then advance to the next piece
      if ((m_ld.vertAvailSpace == 0) && ((m_pitem.LayoutAction & 2) == 0))
      {
        if (m_ld.bInsideColumnArea)
        {
          if (m_ld.colDir == ColumnDirection.DownAcross)
          {
            if (m_ld.curCol == m_ld.colCount - 1)
            {
              m_ld.m_bPageIsFull = true;
              return false;
            }
            m_ld.curCol++;
            m_ld.bStartOfColumn = true;
            if (m_ld.ypos > m_ld.maxColumnPos)
            {
              m_ld.maxColumnPos = m_ld.ypos;
            }
            m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
            m_ld.ypos = m_ld.yColumnStart;
            if (m_ld.colGrpKeepAllCount != 0)
            {
              if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                return true;
            }
            ProcessColRepeatGH(nLayoutIndex + 1);
          }
          else
          {
            if (m_pitem.GetPieceHeight() > m_ld.maxLineHeight)
            {
              m_ld.maxLineHeight = m_pitem.GetPieceHeight();
            }
            if (m_ld.vertAvailSpace == 0)
            {
              m_ld.m_bPageIsFull = true;
              return false;
            }
            m_ld.curCol++;
            m_ld.bStartOfColumn = true;
            m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
            m_ld.ypos = m_ld.yColumnStart;
            if (m_ld.curCol == m_ld.colCount)
            {
              m_ld.curCol = 0;
              m_ld.vertAvailSpace -= m_ld.maxLineHeight;
              m_ld.ypos += m_ld.maxLineHeight;
              m_ld.yColumnStart = m_ld.ypos;
              m_ld.maxLineHeight = 0;
            }
            if (m_ld.colGrpKeepAllCount != 0)
            {
              if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                return true;
            }
            ProcessColRepeatGH(nLayoutIndex + 1);
          }
        }
        else
        {
          m_ld.m_bPageIsFull = true;
          return false;
        }
      }
      // The page ends when space is used up, unless a DownAcross layout still has columns, or when
      // the split above finished the page.
      if (((m_ld.vertAvailSpace <= 0) &&
           ((!(m_ld.bMultiColumn)) || (m_ld.colDir != ColumnDirection.DownAcross) ||
            (m_ld.curCol == m_ld.colCount - 1)))
          || bFinishPage)
      {
        m_ld.m_bPageIsFull = true;
        return false;
      }

      // A piece split by a forced end-of-page break ends the page after its head.
      if (m_pitem.m_bPageBreak)
      {
        m_ld.m_bPageIsFull = true;
        return false;
      }
      switch (t)
      {
        case SectionType.PageHeader:
        case SectionType.PageFooter:
          break;
        default:
          // * *Force the output of a new page if required
          bool force = (m_pitem.m_splitStart + m_pitem.m_splitRange >= m_pitem.m_height - 0.001);
          if (m_ld.colCount > 1)
          {
            // In multi-column layouts a slice that filled a column is not treated as the end of
            // the section.
            if (bForceColumnFill)
            {
              force = false;
            }
          }
          if (force)
          {
            // Page breaks after a piece, and print-at-bottom pieces other than the report footer,
            // end the page. A repeating header at the page top is exempt.
            if (t != SectionType.GroupHeader || m_pitem.m_repStyle == RepeatStyle.None || !m_ld.bStartOfPage)
            {
              if (np == NewPage.After || np == NewPage.BeforeAfter)
              {
                // cause an end page
                m_ld.m_bPageIsFull = true;
                return false;
              }
              if (m_pitem.pSection.m_bPrintAtBottom && m_pitem.GetPieceHeight() != 0)
              {
                if (t != SectionType.ReportFooter)
                {
                  m_ld.m_bPageIsFull = true;
                  return false;
                }
              }
            }
            // Column breaks after a piece apply only to pieces that advance the cursor; they move
            // to the next DownAcross column or end the current row.
            if (newColumn == NewColumn.After || newColumn == NewColumn.BeforeAfter
                || (m_pitem.pSection.m_bPrintAtBottom && t != SectionType.ReportFooter))
            {
              // force a column break if item is not at start of column

              if ((m_pitem.LayoutAction & 2) != 0)
              {
                if (t != SectionType.GroupHeader || m_pitem.m_repStyle == RepeatStyle.None || !m_ld.bStartOfPage)
                {
                  if (m_ld.colDir == ColumnDirection.DownAcross)
                  {
                    if (m_ld.ypos != m_ld.yColumnStart)
                    {
                      if (m_ld.curCol == m_ld.colCount - 1)
                      {
                        m_ld.m_bPageIsFull = true;
                        return false;
                      }
                      m_ld.curCol++;
                      m_ld.bStartOfColumn = true;
                      if (m_ld.ypos > m_ld.maxColumnPos)
                      {
                        m_ld.maxColumnPos = m_ld.ypos;
                      }
                      m_ld.vertAvailSpace += m_ld.ypos - m_ld.yColumnStart;
                      m_ld.ypos = m_ld.yColumnStart;
                      if (m_ld.colGrpKeepAllCount != 0)
                      {
                        if (ProcessColumnGrpKeepTogether(nLayoutIndex))
                          return true;
                      }
                      ProcessColRepeatGH(nLayoutIndex + 1);
                    }
                  }
                  else
                  {
                    if (m_ld.curCol != 0)
                    {
                      m_ld.curCol = 0;
                      m_ld.vertAvailSpace -= m_ld.maxLineHeight;
                      m_ld.ypos += m_ld.maxLineHeight;
                      m_ld.yColumnStart = m_ld.ypos;
                      m_ld.maxLineHeight = 0;
                      ProcessColRepeatGH(nLayoutIndex + 1);
                    }
                  }
                }
              }
            }
          }
          break;
      }
      return false;
    }

    // ***********************
    // ** MarkRepeatingPiecesUnused():
    // ***********************
    private void MarkRepeatingPiecesUnused()
    {
      // Frees every cached repeated header so the next pass can hand each one out again.
      int total = m_repeatingItems.Count;
      for (int j = 0; j < total; j++)
      {
        ((RepeatingItem) m_repeatingItems[j]).m_bUsed = false;
      }
    }

    // ***********************
    // ** ProcessPageRepeatGH():
    // ** * *Group Header Recycling
    // ***********************
    /// <summary>
    /// This private function handles the reprinting of group headers that are set to repeat on a page
    /// </summary>
    /// <returns></returns>
    private bool ProcessPageRepeatGH()
    {
      int nCount;
      LayoutPiece item;

      bool AddedOne = false;
      if ((m_repeatRefs == null) || (m_repeatRefs.Length == 0))
      {
        return false;
      }
      // * *Establish area of this list that follows the leading report and page headers
      int groupCount = m_process.groupCount;
      nCount = m_layoutList.Count;
      int i;
      for (i = 0; i < nCount; i++)
      {
        item = GetItem(i);
        if ((item.m_sectType != SectionType.ReportHeader) &&
            (item.m_sectType != SectionType.PageHeader))
        {
          break;
        }
      }
      // Number of leading report and page headers; repeated headers go after them.
      int ilsize = i;
      bool foundDetail = false;
      for (int j = ilsize; j < nCount; j++)
      {
        if (GetItem(j).m_sectType == SectionType.GroupFooter)
        {
          // the group footer of the highest group value determines which
          // repeating GH will be output. If a detail follows the group
          // footer then the page is not done so don't print anything
          groupCount = GetItem(j).pSection.m_groupIndex + 1;
          break;
        }
        else if (GetItem(j).m_sectType == SectionType.Detail)
        {
          foundDetail = true;
          break;
        }
      }
      // * *Determine which GH's are to go
      bool[] bDone = new bool[m_process.groupCount];
      for (int i2 = 0; i2 < m_process.groupCount; i2++)
      {
        bDone[i2] = false;
      }
      for (int i3 = 0; i3 < groupCount; i3++)
      {
        LayoutPiece repItem;
        bool visible2 = false;
        repItem = m_repeatRefs[i3];
        if ((repItem != null))
        {
          // A header repeats if a detail follows, or if it repeats even with no detail. The latter
          // also needs a header or footer of that group level or deeper, with height, before the
          // first such footer.
          if ((repItem.m_repStyle == RepeatStyle.OnPageIncludeNoDetail) ||
              (foundDetail == true))
          {
            int j2;
            if (repItem.m_repStyle != RepeatStyle.None)
            {
              if (repItem.m_repStyle == RepeatStyle.OnPageIncludeNoDetail &&
                  !foundDetail)
              {
                for (int i4 = ilsize; i4 < nCount; i4++)
                {
                  LayoutPiece g = GetItem(i4);

                  if (g.pSection.m_groupIndex >= i3)
                  {
                    if (g.m_sectType == SectionType.GroupFooter ||
                        g.m_sectType == SectionType.GroupHeader)
                    {
                      visible2 = (g.pSection.Height > 0);
                    }

                    if ((g.m_sectType == SectionType.GroupFooter && g.pSection.m_groupIndex >= i3)
                        || visible2)
                      break;
                  }
                }
                if (!visible2)
                  continue;
              }
              bDone[i3] = true;
            }
            // A header whose own group already opens the queue is not repeated.
            for (j2 = ilsize; j2 < nCount; j2++)
            {
              LayoutPiece itemGH = GetItem(j2);
              if (itemGH.m_sectType != SectionType.GroupHeader)
                break;
              if (itemGH.pSection.m_groupIndex == i3)
              {
                bDone[i3] = false;
                break;
              }
            }
          }
        }
      }
      // * *Put them in the list to be output
      for (int i5 = 0; i5 < m_process.groupCount; i5++)
      {
        if (bDone[i5])
        {
          // remove pitem list element if not yet output
          int j3;
          for (j3 = ilsize; j3 < nCount; j3++)
          {
            if (GetItem(j3).m_sectType != SectionType.GroupHeader ||
                GetItem(j3).pSection.m_groupIndex > i5)
              break;
          }
          LayoutPiece rItem = m_repeatRefs[i5];
          if ((rItem != null))
          {
            // Inserted only when the section is visible; nCount counts the candidate either way.
            LayoutPiece repeatPiece = GetRepeatingPiece(m_process, rItem);
            repeatPiece.bRepeatPiece = true;
            if (repeatPiece.pSection.Visible)
            {
              m_layoutList.Insert(j3, repeatPiece);
              m_ld.m_fDirty = true;
              AddedOne = true;
            }
            nCount++;
          }
        }
      }
      return AddedOne;
    }

    // ***********************
    // ** ProcessColRepeatGH():
    // ***********************
    private bool ProcessColRepeatGH(int index)
    {
      // * *Handle repeating rows
      int layoutIndex = index;
      int j;
      if ((m_runningRepeatRefs == null) || (m_runningRepeatRefs.Length == 0))
      {
        return false;
      }
      int groupCount = m_process.groupCount;
      if ((index < m_layoutList.Count))
      {
        // Finds the outermost group whose running header repeats; j equals groupCount when none
        // does.
        for (j = 0; j < groupCount; j++)
        {
          LayoutPiece refe = m_runningRepeatRefs[j];
          if (!(refe == null))
          {
            if (refe.m_repStyle != RepeatStyle.None)
            {
              break;
            }
          }
        }
        if (((GetItem(index).m_sectType != SectionType.GroupHeader) &&
             (GetItem(layoutIndex).m_sectType != SectionType.Detail)) &&
            !((GetItem(index).m_sectType == SectionType.GroupFooter) &&
              (j != groupCount) &&
              (m_process.m_sections.IndexOf(GetItem(index).pSection) <
               2*m_process.groupCount - j)))
        {
          return false;
        }
        if (GetItem(layoutIndex).m_sectType == SectionType.GroupHeader)
        {
          // A header limits the repeats to groups outside it; the outermost header gets none.
          groupCount = GetItem(layoutIndex).pSection.m_groupIndex;
          if (groupCount == 0)
          {
            return false;
          }
        }
      }
      for (j = 0; j < groupCount; j++)
      {
        LayoutPiece itemRef = m_runningRepeatRefs[j];
        if (itemRef != null &&
            (itemRef.m_repStyle & RepeatStyle.OnColumn) != 0)
        {
          LayoutPiece item = GetRepeatingPiece(m_process, itemRef);
          if (item != null && (item.m_repStyle & RepeatStyle.OnColumn) != 0)
          {
            // A second copy of the cached repeat piece is inserted, sharing its snapshot through
            // CopyData.
            LayoutPiece repeatPiece = new LayoutPiece();
            item.CopyData(repeatPiece);
            repeatPiece.bRepeatPiece = true;
            repeatPiece.m_bLastPiece = item.m_bLastPiece;
            m_layoutList.Insert(layoutIndex, repeatPiece);
            layoutIndex++;
            m_ld.m_fDirty = true;
          }
        }
      }
      if (m_ld.m_fDirty)
      {
        return true;
      }
      return false;
    }

    // ***********************
    // ** GetRepeatingPiece():
    // ***********************
    private LayoutPiece GetRepeatingPiece(ReportLayoutEngine process, LayoutPiece item)
    {
      int j;
      int autoCount = 0;
      RepeatingItem ri;
      for (j = 0; j < m_repeatingItems.Count; j++)
      {
        ri = (RepeatingItem) m_repeatingItems[j];
        if ((ri.m_pReference == item) && (ri.m_pReference.m_instanceID == item.m_instanceID))
        {
          autoCount = ri.m_autoCount;
          if (!ri.m_bUsed)
          {
            ri.m_bUsed = true;
            return ri.m_pItem;
          }
        }
      }
      ri = new RepeatingItem();
      ri.m_pReference = item;
      ri.m_autoCount = autoCount + 1;
      ri.m_bUsed = true;
      LayoutPiece repeatPiece = new LayoutPiece();
      item.CopyData(repeatPiece);
      repeatPiece.bRepeatPiece = true;
      if (repeatPiece.m_runningNewColumn == NewColumn.None)
      {
        repeatPiece.m_runningNewColumn = NewColumn.Before;
      }
      repeatPiece.m_bLastPiece = item.m_bLastPiece;
      repeatPiece.m_bOutputCompleted = false;
      ri.m_pItem = repeatPiece;

      // Saves live state for the pass-end restore. thisData is put back at the end, so formatting
      // the copy leaves the section unchanged.
      BackupSection(repeatPiece.pSection);
      SectionBackup thisData = repeatPiece.pSection.BackupData();
      // The copy's shared snapshot is restored to format from. The original gets a fresh snapshot
      // of its own, and the copy drops its shared reference.
      if (repeatPiece.m_bSaved)
      {
        repeatPiece.pSection.RestoreData(repeatPiece.m_SectionData);
        item.m_SectionData = repeatPiece.pSection.BackupData();
        repeatPiece.m_SectionData = null;
      }
      repeatPiece.pSection.m_bIsRepeating = true;
      m_process.FormatSection(repeatPiece.pSection);
      m_process.m_aggregator.ApplyLevel0PageCount(m_process.m_sections.IndexOf(repeatPiece.pSection));
      repeatPiece.m_height = repeatPiece.pSection.Height;
      repeatPiece.m_splitRange = repeatPiece.m_height;
      repeatPiece.m_splitPoint = -1;
      repeatPiece.m_SectionData = repeatPiece.pSection.BackupData();
      repeatPiece.m_bSaved = true;
      repeatPiece.pSection.m_bIsRepeating = false;
      m_repeatingItems.Add(ri);
      // Copies that need fix-up are queued with empty draw arguments, like newly added sections.
      if (repeatPiece.pSection.m_bNeedsFixUp)
        m_process.AddFixUp(true, ri.m_pItem, new RenderArgs());
      repeatPiece.pSection.RestoreData(thisData);
      return ri.m_pItem;
    }

    // ***********************
    // ** AddSection(): Adds a section to the layout
    // ***********************
    /// <summary>
    /// Adds a section to the end of the layout.
    /// </summary>
    /// <param name="section"></param>
    internal void AddSection(Section section)
    {
        AddSection(section, -1);
    }

    /// <summary>
    /// This function drops a new section into the layout.
    /// </summary>
    /// <param name="section">The new section to lay out.</param>
    internal void AddSection(Section section, int pos)
    {
      SectionType sectType;
      LayoutPiece item;
      m_process.m_instanceID++;
      if (!section.Visible)
      {
        if (section.Type == SectionType.Detail)
        {
          int layoutCount = m_layoutList.Count;
          if (layoutCount != 0)
          {
            m_layoutList[layoutCount - 1].m_unqueueCount++;
            return;
          }
        }
        else if (section.Type == SectionType.GroupFooter)
        {
          int layoutCount = m_layoutList.Count;
          if (layoutCount != 0)
          {
            int wndex = m_process.groupHeadersStartPos + section.m_groupIndex;
            if (m_process.m_sections[wndex].IsVisible())
            {
              m_layoutList[layoutCount - 1].m_bGroupEndCount += 1;
              m_ld.m_fDirty = true;
            }
          }
        }
        return;
      }
      m_bDidOutput = true;
      SpaceLeft();
      // A new piece is one unsplit slice covering the section's full height, with the section's
      // break, keep-together and repeat settings copied in.
      item = new LayoutPiece();
      item.m_execID2 = EXECID_DEFAULT;
      item.pSection = section;
      item.m_height = section.Height;
      item.m_splitPoint = -1;
      item.m_splitStart = 0;
      item.m_splitRange = item.m_height;
      item.m_uniqueID = 0;
      item.m_layoutPieceNo = 0;
      item.m_instanceID = m_process.m_instanceID;
      item.LayoutAction = section.m_layoutAction;
      item.m_sectType = section.Type;
      item.m_newPage = section.m_newPage;
      item.m_runningNewColumn = section.m_newColumn;
      item.m_bKeepTogether = section.m_bKeepTogether;
      item.m_grpKeepTogether = section.m_grpKeepTogether;
      item.m_colKeepTogether = section.m_columnGrpKeepTogether;
      item.m_bColumnLayout = section.m_bColumnLayout;
      item.m_repStyle = section.m_repeatStyle;
      item.m_bRepeating = section.m_bIsRepeating;
      item.m_isRepeated = section._isRepeated;
      UpdateSectionNewColumnPageForRepeatToFill(item);
      sectType = item.m_sectType;
      // The first group header queued allocates both reference arrays with groupCount slots. Each
      // group's first header becomes its committed reference.
      if ((sectType == SectionType.GroupHeader))
      {
        if (m_repeatRefs == null
            || m_repeatRefs.Length == 0)
        {
          int groupCount = m_process.groupCount;
          m_repeatRefs = new LayoutPiece[groupCount];
          m_runningRepeatRefs = new LayoutPiece[groupCount];
          for (int i = 0; i < groupCount; i++)
          {
            m_repeatRefs[i] = null;
            m_runningRepeatRefs[i] = null;
          }
        }
        if ((m_repeatRefs[section.m_groupIndex] == null))
        {
          m_repeatRefs[section.m_groupIndex] = item;
        }
      }
      // * *if we're not flushing the detail, add the item to the queue,
      // * *else insert it at the given position of the queue
      if (pos == -1)
      {
        // Position page headers after any leading report headers; an existing page header is replaced
        if (sectType == SectionType.PageHeader)
        {
          int layoutCount = GetListCount();
          int j;
          for (j = 0; j < layoutCount; ++j)
          {
            if (GetItem(j).m_sectType != SectionType.ReportHeader)
            {
              break;
            }
          }
          if (j != layoutCount && GetItem(j).m_sectType == SectionType.PageHeader)
          {
            m_layoutList[j] = item;
          }
          else
          {
            m_layoutList.Insert(j==0?0:j, item);
          }

        }
        else
        {
          m_layoutList.Add(item);
        }
      }
      else
      {
        // Positions are counted past a leading report or page header. The queue must not be empty
        // here.
        sectType = GetItem(0).m_sectType;
        // Position "pos" items from start of queue while accounting for the fact
        // that the first queue item may be a report header or a page header
        if (sectType == SectionType.ReportHeader || sectType == SectionType.PageHeader)
          m_layoutList.Insert(1 + pos, item);
        else
          m_layoutList.Insert(pos, item);
      }
      if (section.m_bNeedsFixUp)
      {
        m_process.AddFixUp(true, item, new RenderArgs());
      }
      // A section that cannot grow, has subreports and has zero height is queued without a layout
      // pass.
      if (item.pSection.HasSubReports() && !item.pSection.CanGrow)
      {
        if (item.m_height == 0)
          return;
      }
      // * *Now lay out if we aren't waiting to get to stuff
      ReLayout();
    }

    /// <summary>
    /// Applies a one-shot repeat-to-fill request when there is a single group. With columns,
    /// details and headers break to a new column before and footers after; without columns, the
    /// same is done with pages. The flag is cleared afterwards.
    /// </summary>
    private void UpdateSectionNewColumnPageForRepeatToFill(LayoutPiece item)
    {
      if (m_repeatDetailFilled && m_process.groupCount == 1)
      {
        Section section = item.pSection;
        if (m_process.nColumns > 1)
        {
          if (section.Type == SectionType.Detail ||
              section.Type == SectionType.GroupHeader)
          {
            if (section.m_newColumn == NewColumn.None)
            {
              item.m_runningNewColumn = NewColumn.Before;
            }
            else if (section.m_newColumn == NewColumn.After)
            {
              item.m_runningNewColumn = NewColumn.BeforeAfter;
            }
          }
          else if (section.Type == SectionType.GroupFooter &&
                   section.m_newColumn == NewColumn.None)
          {
            item.m_runningNewColumn = NewColumn.After;
          }
        }
        else
        {
          if (section.Type == SectionType.Detail ||
              section.Type == SectionType.GroupHeader)
          {
            if (section.m_newPage == NewPage.None)
            {
              item.m_newPage = NewPage.Before;
            }
            else if (section.m_newPage == NewPage.After)
            {
              item.m_newPage = NewPage.BeforeAfter;
            }
          }
          else if (section.Type == SectionType.GroupFooter &&
                   section.m_newPage == NewPage.None)
          {
            item.m_newPage = NewPage.After;
          }
        }
        m_repeatDetailFilled = false;
      }
    }

    /// <summary>
    /// Indicates whether the ReportHeader section has already been processed.
    /// </summary>
    internal bool IsReportHeaderCompleted()
    {
      return true;
    }

    // ***********************
    // ** SpaceLeft(): Returns the space left on the page
    // ***********************
    /// <summary>
    /// Returns the vertical space left on the page surface: the destination height less the
    /// page footer reserve and the space already used.
    /// </summary>
    /// <returns></returns>
    internal float SpaceLeft()
    {
      return (m_destRect.Height - m_pageFooterReserve - m_spaceUsed);
    }

    /// <summary>
    /// Returns the larger of the space used by placed pieces and the lowest point reached by an
    /// underlaying group header.
    /// </summary>
    internal float SpaceUsed()
    {
      if (m_spaceUsed > m_groupHeaderBottom)
      {
        return m_spaceUsed;
      }
      return m_groupHeaderBottom;
    }

    // ***********************
    // ** Various set functions
    // ***********************
    public void SetDirty(bool b)
    {
      m_ld.m_fDirty = b;
    }

    /// <summary>
    /// Writes or reads the rectangle, widths and cursor fields in one fixed order, which both
    /// directions must keep. Committed pieces are not serialized: they are handed over by reference
    /// through commitListCached, and reading replaces the commit list with its contents.
    /// </summary>
    public void ExchangePerPiece(System.IO.Stream stream, ArrayList commitListLocal, ArrayList commitListCached,
                                 bool bWrite)
    {
      int i;
      if (bWrite)
      {
        var bw = new BinaryWriter(stream);
        bw.Write(m_destRect.X);
        bw.Write(m_destRect.Y);
        bw.Write(m_destRect.Width);
        bw.Write(m_destRect.Height);
        bw.Write(m_baseWidth);
        bw.Write(m_spaceUsed);
        bw.Write(m_bDidOutput);
        bw.Write(m_bStartsAtNewPage);
        bw.Write(m_ld.bGrpKeepFirst);
        bw.Write(m_ld.bInsideColumnArea);
        bw.Write(m_ld.bMultiColumn);
        bw.Write(m_ld.bStartOfColumn);
        bw.Write(m_ld.bStartOfPage);
        bw.Write(m_ld.colAvailSpace);
        bw.Write(m_ld.colCount);
        bw.Write((int) m_ld.colDir);
        bw.Write(m_ld.colSpacing);
        bw.Write(m_ld.curCol);
        bw.Write(m_ld.grpKeepAllCount);
        bw.Write(m_ld.m_bPageIsFull);
        bw.Write(m_ld.m_fDirty);
        bw.Write(m_ld.m_relayoutPosition);
        bw.Write(m_ld.maxColumnPos);
        bw.Write(m_ld.maxLineHeight);
        bw.Write(m_ld.pageTotalDetailSectionCount);
        bw.Write(m_ld.vertAvailSpace);
        bw.Write(m_ld.yColumnStart);
        bw.Write(m_ld.ypos);
        bw.Write(m_pageFooterReserve);
        bw.Write(m_bCommitState);
        bw.Write(m_lockProgressiveOutput);
      }
      else
      {
        var br = new BinaryReader(stream);
        m_destRect.X = br.ReadSingle();
        m_destRect.Y = br.ReadSingle();
        m_destRect.Width = br.ReadSingle();
        m_destRect.Height = br.ReadSingle();
        m_baseWidth = br.ReadSingle();
        m_spaceUsed = br.ReadSingle();
        m_bDidOutput = br.ReadBoolean();
        m_bStartsAtNewPage = br.ReadBoolean();
        m_ld.bGrpKeepFirst = br.ReadBoolean();
        m_ld.bInsideColumnArea = br.ReadBoolean();
        m_ld.bMultiColumn = br.ReadBoolean();
        m_ld.bStartOfColumn = br.ReadBoolean();
        m_ld.bStartOfPage = br.ReadBoolean();
        m_ld.colAvailSpace = br.ReadSingle();
        m_ld.colCount = br.ReadInt32();
        m_ld.colDir = (ColumnDirection) br.ReadInt32();
        m_ld.colSpacing = br.ReadSingle();
        m_ld.curCol = br.ReadInt32();
        m_ld.grpKeepAllCount = br.ReadInt32();
        m_ld.m_bPageIsFull = br.ReadBoolean();
        m_ld.m_fDirty = br.ReadBoolean();
        m_ld.m_relayoutPosition = br.ReadInt32();
        m_ld.maxColumnPos = br.ReadSingle();
        m_ld.maxLineHeight = br.ReadSingle();
        m_ld.pageTotalDetailSectionCount = br.ReadInt32();
        m_ld.vertAvailSpace = br.ReadSingle();
        m_ld.yColumnStart = br.ReadSingle();
        m_ld.ypos = br.ReadSingle();
        m_pageFooterReserve = br.ReadSingle();
        m_bCommitState = br.ReadBoolean();
        m_lockProgressiveOutput = br.ReadBoolean();
      }
      int commitListSize;
      if (bWrite)
      {
        commitListSize = m_commitList.Count;
      }
      else
      {
        ClearCommitList();
        commitListSize = commitListCached.Count;
      }
      for (i = 0; i < commitListSize; i++)
      {
        LayoutPiece rd;
        if (bWrite)
        {
          rd = (LayoutPiece) m_commitList[i];
          commitListCached.Add(rd);
        }
        else
        {
          rd = (LayoutPiece) commitListCached[i];
          m_commitList.Add(rd);
        }
      }
    }

    // ***********************
    // ** IDISPOSABLE METHODS
    // ***********************
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Drops the queues and repeat arrays without disposing the pieces in them, then disposes the
    /// drawing log.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_commitList != null)
        {
          m_commitList.Clear();
          m_commitList = null;
        }
        if (m_layoutList != null)
        {
          m_layoutList.Clear();
          m_layoutList = null;
        }
        if (m_runningRepeatRefs != null)
        {
          m_runningRepeatRefs = null;
        }
        if (m_repeatRefs != null)
        {
          m_repeatRefs = null;
        }
        if (m_repeatingItems != null)
        {
          m_repeatingItems.Clear();
          m_repeatingItems = null;
        }
        _layoutDrawingLog.Dispose();
      }
    }

    public void ClearDrawingLog()
    {
      _layoutDrawingLog.Clear();
    }

    /// <summary>
    /// The drawing parameters for rendering a section piece.
    /// </summary>
    internal struct RenderArgs
    {
      public RectangleF outRect;
      // * *Derived rectangle where output is to be rendered
      public Page m_page;
      public float drawStartPos;
      public float drawEndPos;
    }

    /// <summary>
    /// Passed to SR_Render: execution ids, the target rectangle for this slice, the split offset,
    /// and whether the parent starts a page.
    /// </summary>
    internal struct SubReportRenderArgs
    {
      public uint m_execID;
      public uint m_execID2;
      public RectangleF m_targetRect;
      public float m_splitPos;
      public bool m_bParentAtStartOfPage;
      public Page m_page;
      public bool m_fromFixUp;
    }

    /// <summary>
    /// Passed to SR_QueryLayout to lay out subreports against a target rectangle that is as high as
    /// the space offered.
    /// </summary>
    internal struct SubReportQueryArgs
    {
      public uint m_execID;
      public uint m_execID2;
      public RectangleF m_targetRect;
      public float m_splitPos;
      public bool m_bParentAtStartOfPage;
      public Page m_page;
    }
  }
}
