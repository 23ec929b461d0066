/*
 * Writes one worksheet's records by calling RecordManager.WriteRecord with chosen record ids and
 * contexts; the bytes themselves come from the manager. Each virtual method covers one section,
 * and the order of its calls is the order in which the records appear. Loops pass the current item
 * through a child context: IndexedWorksheetContext.Index for column infos, hyperlinks and
 * drawings, RowBlockContext.Row for rows, and SheetPaneContext and ConditionIndexProxy indexes for
 * views and conditional formats. WriteCells groups adjacent blank cells through FlushMulBlank.
 */
using System.Collections.Generic;
using GrapeCity.SharpCells.Implementation.Biff;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{

    internal class WorksheetSerializer
    {

        #region Constructors

        public WorksheetSerializer()
        {
        }

        #endregion

        #region Implementation

        #region Write methods

        public virtual void WriteBof(RecordManager manager, WorksheetContext context)
        {
            manager.WriteRecord(RecordId.BofBiff8, context);
        }

        public virtual void WriteIndex(RecordManager manager, WorksheetContext context)
        {
            manager.WriteRecord(RecordId.Index, context);
        }

        public virtual void WriteOptions1(RecordManager manager, WorksheetContext context)
        {
            manager.WriteRecord(RecordId.CalcMode, context);
            manager.WriteRecord(RecordId.CalcCount, context);
            manager.WriteRecord(RecordId.RefMode, context);
            manager.WriteRecord(RecordId.Iteration, context);
            manager.WriteRecord(RecordId.Delta, context);
            manager.WriteRecord(RecordId.SaveRecalc, context);

            manager.WriteRecord(RecordId.PrintHeaders, context);
            manager.WriteRecord(RecordId.PrintGridlines, context);
            manager.WriteRecord(RecordId.GridSet, context);
            manager.WriteRecord(RecordId.Guts, context);
            manager.WriteRecord(RecordId.DefaultRowHeight, context);
            manager.WriteRecord(RecordId.WSBool, context);

            manager.WriteRecord(RecordId.Header, context);
            manager.WriteRecord(RecordId.Footer, context);

            manager.WriteRecord(RecordId.HCenter, context);

            manager.WriteRecord(RecordId.VCenter, context);

            manager.WriteRecord(RecordId.LeftMargin, context);
            manager.WriteRecord(RecordId.RightMargin, context);
            manager.WriteRecord(RecordId.TopMargin, context);
            manager.WriteRecord(RecordId.BottomMargin, context);

            manager.WriteRecord(RecordId.Setup, context);

            // The four protection records are written only for a protected sheet.
            if (context.Worksheet.IsProtected)
            {
                manager.WriteRecord(RecordId.Protect, context);
                manager.WriteRecord(RecordId.ScenProtect, context);
                manager.WriteRecord(RecordId.ObjProtect, context);
                manager.WriteRecord(RecordId.PassWord, context);
            }

            manager.WriteRecord(RecordId.DefColWidth, context);

            // One ColInfo is written per ColumnInfos key, with that key as the context index.
            // context must not be an IndexedWorksheetContext, because setting Index on a context
            // built from one throws.
            IndexedWorksheetContext colcontext = new IndexedWorksheetContext(context);
            foreach (int index in colcontext.Worksheet.ColumnInfos.Keys)
            {
                colcontext.Index = index;
                manager.WriteRecord(RecordId.ColInfo, colcontext);
            }

            SheetContext dimcontext = new SheetContext(context);
            manager.WriteRecord(RecordId.Dimensions, dimcontext);
        }

        /// <summary>
        /// The current block's row numbers are RowBlocks[Index], stored as an IList&lt;int&gt;; one
        /// Row record is written for each, in list order.
        /// </summary>
        public virtual void WriteRowBlock(RecordManager manager, SheetBlockContext context)
        {
            RowBlockContext rowcontext = new RowBlockContext(context);
            IList<int> rows = (IList<int>)rowcontext.RowBlocks[rowcontext.Index];

            for (int i = 0; i < rows.Count; i++)
            {
                rowcontext.Row = rows[i];
                manager.WriteRecord(RecordId.Row, rowcontext);
            }
        }

        /// <summary>
        /// Cells come sorted by column. Runs of adjacent Blank or Merged cells are held back and
        /// written as one record, and every other cell first flushes the pending run so records
        /// stay in column order. For example, take blanks at columns 2, 3 and 5 followed by a
        /// number at 6. Columns 2 and 3 become a MulBlank when 5 breaks the run, and 5 becomes a
        /// Blank just before the Number. Any cell type not listed in the switch writes nothing.
        /// </summary>
        public virtual void WriteCells(RecordManager manager, SheetBlockContext context)
        {
            IList<int> rows = (IList<int>)context.RowBlocks[context.Index];

            for (int i = 0; i < rows.Count; i++)
            {
                SortedList<int, WorksheetCell> cells = context.Worksheet.GetRow(rows[i]);
                CellRecordContext cellcontext = new CellRecordContext(context);
                MultiCellContext mulcontext = new MultiCellContext(context);
                // Adds the current stream position to CellPositions once per row, before that
                // row's cells are written.
                context.CellPositions.Add(manager.BinaryReader.BaseStream.Position);
                foreach (KeyValuePair<int, WorksheetCell> pair in cells)
                {
                    WorksheetCell cell = pair.Value;
                    if (cell.CellType == CellType.Blank || cell.CellType == CellType.Merged)
                    {
                        // A gap in columns ends the current run.
                        if (mulcontext.Cells.Count > 0 && mulcontext.Cells[mulcontext.Cells.Count - 1].Column + 1 != cell.Column)
                        {
                            FlushMulBlank(manager, mulcontext, cellcontext);
                        }
                        mulcontext.Cells.Add(cell);
                        continue;
                    }

                    FlushMulBlank(manager, mulcontext, cellcontext);
                    cellcontext.Cell = cell;
                    switch (cell.CellType)
                    {
                        case CellType.Number:
                            manager.WriteRecord(RecordId.Number, cellcontext);
                            break;

                        case CellType.Label:
                            manager.WriteRecord(RecordId.LabelSst, cellcontext);
                            break;

                        case CellType.Formula:
                            manager.WriteRecord(RecordId.Formula, cellcontext);
                            break;

                        case CellType.Error:
                        case CellType.Boolean:
                            manager.WriteRecord(RecordId.BoolErr, cellcontext);
                            break;
                    }
                }
                // Flushes the run left at the row's end so it never joins the next row's cells.
                FlushMulBlank(manager, mulcontext, cellcontext);
            }
        }

        /// <summary>
        /// An empty run writes nothing, a single cell becomes a Blank record through cellctx, and a
        /// longer run becomes a MulBlank. The run is then cleared so it is written only once.
        /// </summary>
        private static void FlushMulBlank(RecordManager manager, MultiCellContext mulctx, CellRecordContext cellctx)
        {
            if (mulctx.Cells.Count == 0)
            {
                return;
            }
            if (mulctx.Cells.Count == 1)
            {
                cellctx.Cell = mulctx.Cells[0];
                manager.WriteRecord(RecordId.Blank, cellctx);
            }
            else
            {
                manager.WriteRecord(RecordId.MulBlank, mulctx);
            }
            mulctx.Cells.Clear();
        }

        /// <summary>
        /// Writes one DBCell record for the current block context.
        /// </summary>
        public virtual void WriteDBCell(RecordManager manager, SheetBlockContext context)
        {
            manager.WriteRecord(RecordId.DBCell, context);
        }

        /// <summary>
        /// For each view setting this writes Window2, adds Pane only when the pane is offset or
        /// frozen, and adds Scl only for a zoom other than 100 or 0. Selection uses the plain
        /// context rather than the pane context. Merge areas, conditional formats and sheet
        /// protection are then written only when present.
        /// </summary>
        public virtual void WriteOptions2(RecordManager manager, WorksheetContext context)
        {
            SheetPaneContext wictx = new SheetPaneContext(context);
            ConditionIndexProxy cctx;
            for (int i = 0; i < wictx.Sheet.Shapes2.Count; i++)
            {
                wictx.Index = i;
                SheetViewSettings wi = wictx.Sheet.Shapes2[i];

                manager.WriteRecord(RecordId.Window2, wictx);
                if (wi.PaneData.X != 0 || wi.PaneData.Y != 0 || wi.FreezePanes)
                {
                    manager.WriteRecord(RecordId.Pane, wictx);
                }
                if (wi.ZoomInNormalView != 100 && wi.ZoomInNormalView != 0)
                {
                    manager.WriteRecord(RecordId.Scl, wictx);
                }
                manager.WriteRecord(RecordId.Selection, context);
            }

            if (context.Worksheet.MergedRanges.Count != 0)
            {
                manager.WriteRecord(RecordId.MergeAreas, context);
            }

            cctx = new ConditionIndexProxy(context);

            if (context.Worksheet.FormatConditions.Count != 0)
            {
                for (int i = 0; i < context.Worksheet.FormatConditions.Count; i++)
                {
                    // Each condition group writes one CondFmt, then one CF per condition.
                    // ConditionIndex picks the group and Index picks the condition within it.
                    cctx.ConditionIndex = i;
                    manager.WriteRecord(RecordId.CondFmt, cctx);

                    ConditionalFormatData coll = (ConditionalFormatData)context.Worksheet.FormatConditions[i];
                    for (int j = 0; j < coll.Conditions.Count; j++)
                    {
                        cctx.Index = j;
                        manager.WriteRecord(RecordId.CF, cctx);
                    }
                }
            }

            if (context.Worksheet.Protection2 != null)
            {
                manager.WriteRecord(RecordId.SheetProtection, context);
            }
        }

        public virtual void WriteEof(RecordManager manager, WorksheetContext context)
        {
            manager.WriteRecord(RecordId.Eof, context);
        }

        public virtual void WritePageBreaks(RecordManager manager, WorksheetContext context)
        {
            new WorksheetContext(context);
            // Both page-break records are written with the given context.
            manager.WriteRecord(RecordId.HorizontalPageBreaks, context);
            manager.WriteRecord(RecordId.VerticalPageBreaks, context);
        }

        /// <summary>
        /// Each hyperlink writes HLink and then Quicktip with the same index.
        /// </summary>
        public virtual void WriteHyperlinks(RecordManager manager, WorksheetContext context)
        {
            IndexedWorksheetContext hlctx = new IndexedWorksheetContext(context);

            for (int i = 0; i < hlctx.Worksheet.Hyperlinks.Count; i++)
            {
                hlctx.Index = i;
                manager.WriteRecord(RecordId.HLink, hlctx);
                manager.WriteRecord(RecordId.Quicktip, hlctx);
            }
        }

        /// <summary>
        /// Writes one MsoDrawing record per shape, selected by index.
        /// </summary>
        public virtual void WriteMsoDrawings(RecordManager manager, WorksheetContext context)
        {
            IndexedWorksheetContext hlctx = new IndexedWorksheetContext(context);

            for (int i = 0; i < hlctx.Worksheet.Shapes.Count; i++)
            {
                hlctx.Index = i;
                manager.WriteRecord(RecordId.MsoDrawing, hlctx);
            }
        }
        #endregion

        #endregion
    }
}
