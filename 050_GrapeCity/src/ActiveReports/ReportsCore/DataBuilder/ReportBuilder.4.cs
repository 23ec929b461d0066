/*
 * Prepares a tablix for toggle totals and provides small shared helpers for the report builder.
 * GetTablixWithToggleTotals clones a tablix once per source and caches the clone in the report
 * store. AddToggleTotals then walks the column hierarchy and then the row hierarchy. For each
 * toggle-controlled grouped member it inserts a copy of the member's subtree with inverted
 * visibility, so one of the two always shows. It then duplicates the matching body columns or
 * rows, found by indexing leaf members in depth-first order.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        /// <summary>
        /// Shared empty sentinels, so callers needing "no filters, group or sort" need not allocate
        /// new ones.
        /// </summary>
        private static readonly Filter[] NoFilters = new Filter[0];
        private static readonly Group NoGroup = new Group(null, null, null, null);
        private static readonly Sort[] NoSort = new Sort[0];
        private static readonly ExpressionInfo LevelExpr = "=Level()";

        /// <summary>
        /// Returns the style's expression properties in a fixed order, or an empty sequence for a
        /// null style; null entries are not removed here.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(Style style)
        {
            if (style == null)
                return Enumerable.Empty<ExpressionInfo>();

            return new ExpressionInfo[] {
                style.BackgroundColor
                , style.BackgroundGradientType
                , style.BackgroundGradientEndColor
                , style.FontStyle
                , style.FontFamily
                , style.FontSize
                , style.FontWeight
                , style.Format
                , style.TextDecoration
                , style.TextAlign
                , style.VerticalAlign
                , style.Color
                , style.PaddingLeft
                , style.PaddingRight
                , style.PaddingTop
                , style.PaddingBottom
                , style.LineHeight
                , style.Direction
                , style.WrapMode
                , style.WritingMode
                , style.UprightInVerticalText
                , style.Language
                , style.UnicodeBiDi
                , style.Calendar
                , style.NumeralLanguage
                , style.NumeralVariant
                , style.BorderStyle.Default
                , style.BorderStyle.Left
                , style.BorderStyle.Right
                , style.BorderStyle.Top
                , style.BorderStyle.Bottom
                , style.BorderColor.Default
                , style.BorderColor.Left
                , style.BorderColor.Right
                , style.BorderColor.Top
                , style.BorderColor.Bottom
                , style.BorderWidth.Default
                , style.BorderWidth.Left
                , style.BorderWidth.Right
                , style.BorderWidth.Top
                , style.BorderWidth.Bottom
                , style.BackgroundImage.Value
                , style.BackgroundImage.MIMEType
                , style.BackgroundImage.BackgroundRepeat
                , style.TextJustify
                , style.LineSpacing
                , style.CharacterSpacing
                , style.HeadingLevel
                , style.ShrinkToFit
                , style.MinCondenseRate
                , style.Angle
                , style.NumberingStyle
                , style.MaxLevel
                , style.LabelExpression
                , style.LeadingChar
                , style.TextIndent
                , style.BackgroundHatchType
                , style.ShadowOffset
                , style.StyleName
            };
        }

        /// <summary>
        /// Calls map only when t is non-null; otherwise returns default(TR), for example null for
        /// reference types or 0 for int.
        /// </summary>
        private static TR MapOrDefault<TI, TR>(this TI t, Func<TI, TR> map) where TI : class
        {
            if (t == null)
                return default(TR);
            return map(t);
        }

        /// <summary>
        /// Flattens several sequences, skipping any set that is null and any element that is null.
        /// </summary>
        private static IEnumerable<T> Concat<T>(params IEnumerable<T>[] sets) where T : class =>
            from s in sets
            where s != null
            from e in s
            where e != null
            select e;

        /// <summary>
        /// Resolves a report part to its items, caching one forked context per part item in
        /// ctx.PartItemContexts so every reference to the same item reuses it.
        /// </summary>
        private static IEnumerable<ReportItem> GetReportItems(Context ctx, PartItem partItem)
        {
            try
            {
                var lib = ctx.ReportStore.GetReportPartsLibrary(ctx.ResourceLocator, partItem);
                var item = lib.GetReportPartItem(partItem);
                Context pctx;
                if (!ctx.PartItemContexts.TryGetValue(item, out pctx))
                {
                    // The fork uses the library's resource locator, so the part's resources
                    // resolve relative to its library rather than the host report.
                    pctx = ctx.Fork(lib.ResourceLocator);
                    ctx.PartItemContexts.Add(item, pctx);
                }
                return GetScopeItems(pctx, new[] { item });
            }
            catch (ReportStoreException)
            {
                // A part that cannot be loaded from the store contributes no items instead of
                // failing the build.
                return Enumerable.Empty<ReportItem>();
            }
        }

        /// <summary>
        /// Recursively copies member's subtree under parent and records in bounds the first and
        /// last leaf of the original subtree. Deeper grouped members that carry headers get no
        /// header, only ExtraTotalSize. Grouped members without headers are only kept, as zero-span
        /// members, when isExtraTotal is set. Otherwise their children attach directly to the
        /// nearest kept ancestor.
        /// </summary>
        private static void CloneSubTree(this TablixMember member, TablixMember parent, Range<TablixMember> bounds, int level, bool isExtraTotal)
        {
            TablixMember clone = null;
            if (member.TablixHeader != null)
            {
                clone = new TablixMember
                {
                    IsExtraTotal = isExtraTotal
                };
                // Headers are copied only at the top level or for non-grouped members; a grouped
                // header gets empty contents, since its group values must not repeat in the total.
                if (level == 0 || member.Grouping == null)
                {
                    var cellContents = member.TablixHeader.CellContents;
                    clone.TablixHeader = new TablixHeader
                    {
                        Size = member.TablixHeader.Size,
                        CellContents = member.Grouping == null ? cellContents : CreateEmptyCellContents(cellContents)
                    };
                }
                else
                {
                    clone.ExtraTotalSize = member.TablixHeader.Size;
                }
            }
            else if (member.Grouping == null)
            {
                clone = new TablixMember { IsExtraTotal = isExtraTotal };
            }
            else if (isExtraTotal)
            {
                clone = new TablixMember { IsExtraTotal = true, IsZeroSpan = true };
            }
            if (clone != null)
            {
                parent.TablixMembers.Add(clone);
            }
            foreach (var child in member.TablixMembers)
            {
                // Children are flagged as extra totals only when they are themselves grouped.
                CloneSubTree(child, clone ?? parent, bounds, level + 1, child.Grouping != null);
            }
            // Leaves are visited in the same depth-first order as IndexMember, so the first leaf
            // sets Start and each later leaf overwrites End, leaving End at the last leaf; with
            // one leaf End stays null.
            if (!member.TablixMembers.Any())
            {
                if (bounds.Start == null)
                    bounds.Start = member;
                else
                    bounds.End = member;
            }
        }

        /// <summary>
        /// Keeps the span and shares the template's Style object, but replaces the content with an
        /// empty TextBox.
        /// </summary>
        private static CellContents CreateEmptyCellContents(CellContents template)
            => new CellContents
            {
                ColSpan = template.ColSpan,
                RowSpan = template.RowSpan,
                ReportItem = new TextBox
                {
                    Style = template.ReportItem.Style
                }
            };

        /// <summary>
        /// Duplicates the body columns bounds.Start..bounds.End, placing the copies directly after
        /// bounds.End with the same widths; for bounds 1..2 the new columns land at indexes 3 and
        /// 4.
        /// </summary>
        private static void CloneBodyForColumnTotal(this TablixBody body, Range<int> bounds, Report report)
        {
            foreach (var row in body.TablixRows)
            {
                CloneRowCells(row, bounds, report);
            }
            int index = bounds.End + 1;
            for (int i = bounds.Start; i <= bounds.End; i++)
            {
                body.TablixColumns.Insert(index, new TablixColumn { Width = body.TablixColumns[i].Width });
                index++;
            }
        }

        /// <summary>
        /// Finds the cells whose starting column falls within bounds and inserts clones of them
        /// right after the last scanned cell. cc is the running column position, the sum of
        /// ColSpans so far. With spans 1,2,1 and bounds 1..2, cell 1 (cc=1) is taken, cc becomes 3
        /// &gt; End, the loop stops with insertAt=2, and the clone goes at index 2.
        /// </summary>
        private static void CloneRowCells(this TablixRow row, Range<int> bounds, Report report)
        {
            var fakeCells = new List<TablixCell>();
            int cc = 0;
            int insertAt = 0;
            for (int i = 0; true; i++)
            {
                insertAt = i;
                // insertAt is set before this check, so it ends as the index of the first cell
                // past the range, or the cell count.
                if (i == row.TablixCells.Count || cc > bounds.End)
                    break;
                var cell = row.TablixCells[i];
                if (cc >= bounds.Start && cc <= bounds.End)
                {
                    fakeCells.Add(cell);
                }
                cc += cell.CellContents.ColSpan;
            }
            foreach (var cell in fakeCells)
            {
                row.TablixCells.Insert(insertAt, new TablixCell
                {
                    CellContents = MakeFakeCellContents(cell.CellContents, report)
                });
                insertAt++;
            }
        }

        /// <summary>
        /// Deep-clones the cell's report item and blanks its Label on the copy; if the clone is not
        /// a ReportItem, an empty TextBox is used instead.
        /// </summary>
        private static CellContents MakeFakeCellContents(CellContents cellContents, Report report)
        {
            var newReportItem = ReportComponentCloner.Clone(cellContents.ReportItem, report) as ReportItem;
            if (newReportItem != null)
            {
                newReportItem.Label = string.Empty;
            }
            else
            {
                newReportItem = new TextBox();
            }
            return new CellContents
            {
                ColSpan = cellContents.ColSpan,
                RowSpan = cellContents.RowSpan,
                ReportItem = newReportItem
            };
        }

        /// <summary>
        /// Copies rows bounds.Start..bounds.End to just after bounds.End; unlike the column path,
        /// the new cells share the original CellContents objects rather than cloning them.
        /// </summary>
        private static void CloneBodyForRowTotal(this TablixBody body, Range<int> bounds)
        {
            int index = bounds.End + 1;
            for (int i = bounds.Start; i <= bounds.End; i++)
            {
                var row = body.TablixRows[i];
                var newRow = new TablixRow { Height = row.Height };
                newRow.TablixCells.AddRange(
                    from cell in row.TablixCells
                    select new TablixCell { CellContents = cell.CellContents });
                body.TablixRows.Insert(index, newRow);
                index++;
            }
        }

        /// <summary>
        /// Lists leaf members in depth-first order; a leaf's position in this list is used as its
        /// body column or row index.
        /// </summary>
        private static IEnumerable<TablixMember> IndexMembers(this TablixHierarchy hierarchy)
        {
            foreach (var child in hierarchy.TablixMembers)
                foreach (var member in IndexMember(child))
                    yield return member;
        }

        private static IEnumerable<TablixMember> IndexMember(this TablixMember member)
        {
            if (!member.TablixMembers.Any())
                yield return member;
            foreach (var child in member.TablixMembers)
            {
                foreach (var subtree in IndexMember(child))
                {
                    yield return subtree;
                }
            }
        }

        /// <summary>
        /// Copies the member's subtree under a throwaway parent and inserts each top-level copy
        /// right after member in parentMembers. Each copy takes the negated Hidden expression and
        /// the same ToggleItem, so it shows exactly when the original is hidden. Returns the
        /// original subtree's leaf range as indexes into indexedMembers.
        /// </summary>
        private static Range<int> AddToggleTotal(this TablixMember member, IList<TablixMember> parentMembers, IList<TablixMember> indexedMembers, int level)
        {
            var bounds = new Range<TablixMember>();
            var fake = new TablixMember();
            CloneSubTree(member, fake, bounds, level, isExtraTotal: true);
            int i = parentMembers.IndexOf(member) + 1;
            foreach (var child in fake.TablixMembers)
            {
                child.Visibility = new Visibility
                {
                    Hidden = member.Visibility.Hidden.Not(),
                    ToggleItem = member.Visibility.ToggleItem
                };
                parentMembers.Insert(i, child);
                i++;
            }
            // A subtree with a single leaf sets only Start, so the range collapses to that one
            // leaf.
            if (bounds.End == null)
            {
                bounds.End = bounds.Start;
            }
            return new Range<int>
            {
                Start = indexedMembers.IndexOf(bounds.Start),
                End = indexedMembers.IndexOf(bounds.End)
            };
        }

        private static void AddToggleTotalForMember(TablixMember member, IList<TablixMember> parentMembers, IList<TablixMember> indexedMembers, TablixBody body, bool isColumn, int level, Report report)
        {
            // A total is added only for a grouped, toggle-controlled member. Every sibling other
            // than itself must share the same ToggleItem and an equal Hidden expression; with no
            // siblings this holds trivially.
            if (member.Grouping != null
                && member.Visibility != null
                && !string.IsNullOrEmpty(member.Visibility.ToggleItem)
                && parentMembers.Where(m => !m.Equals(member))
                    .All(m =>
                        m.Visibility != null
                        && m.Visibility.ToggleItem == member.Visibility.ToggleItem
                        && m.Visibility.Hidden == member.Visibility.Hidden))
            {
                if (isColumn)
                {
                    body.CloneBodyForColumnTotal(member.AddToggleTotal(parentMembers, indexedMembers, level), report);
                }
                else
                {
                    body.CloneBodyForRowTotal(member.AddToggleTotal(parentMembers, indexedMembers, level));
                }
            }
            // Iterates a snapshot because recursion inserts copies into member.TablixMembers, and
            // those inserted copies must not be processed themselves.
            foreach (var child in member.TablixMembers.ToArray())
            {
                AddToggleTotalForMember(child, member.TablixMembers, indexedMembers, body, isColumn, level + 1, report);
            }
        }

        /// <summary>
        /// Columns are handled before rows, so row copies made afterwards already include the cells
        /// added for column totals.
        /// </summary>
        internal static void AddToggleTotals(Tablix tablixToModify, Report report)
        {
            AddToggleTotals(tablixToModify.TablixColumnHierarchy, tablixToModify.TablixBody, isColumn: true, report: report);
            AddToggleTotals(tablixToModify.TablixRowHierarchy, tablixToModify.TablixBody, isColumn: false, report: report);
        }

        private static void AddToggleTotals(TablixHierarchy tablixHierarchy, TablixBody tablixBody, bool isColumn, Report report)
        {
            // Leaf indexes are taken once, before any copies are inserted into the hierarchy.
            var indexedMembers = tablixHierarchy.IndexMembers().ToList();
            foreach (var member in tablixHierarchy.TablixMembers.ToArray())
            {
                AddToggleTotalForMember(member, tablixHierarchy.TablixMembers, indexedMembers, tablixBody, isColumn: isColumn, level: 0, report: report);
            }
        }

        /// <summary>
        /// Builds the toggle-total clone only on first request for tx and caches it in
        /// reportStore.TablixClones.
        /// </summary>
        internal static Tablix GetTablixWithToggleTotals(ReportStore reportStore, Tablix tx, Report report, IExpressionEvaluatorService constEvaluator = null)
        {
            if (!reportStore.TablixClones.TryGetValue(tx, out Tablix result))
            {
                result = ReportComponentCloner.Clone(tx, report);
                AddToggleTotals(result, report);
                reportStore.TablixClones.Add(tx, result);
            }
            // DataElementOutput and DataElementName are copied from the source on every call, so
            // the cached clone reflects the source's current values.
            if (result.DataElementOutput != tx.DataElementOutput)
            {
                result.DataElementOutput = tx.DataElementOutput;
            }
            if (!string.Equals(result.DataElementName, tx.DataElementName))
            {
                result.DataElementName = tx.DataElementName;
            }
            return result;
        }
    }
}
