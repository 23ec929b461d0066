/*
 * Turns a report's table details and tablix definitions into data-engine list and tablix
 * definitions, gathering the field expressions each scope needs and recording toggle, sort and
 * text-box interactivity in scope contexts. For a tablix, Build first makes one context per row
 * and column member, nested like the hierarchies, and one per body cell, made as a child of its
 * row leaf's context together with its column leaf's context. It then registers header and cell
 * text boxes in those contexts. Toggles are registered and resolved last, after every text-box
 * registration. Contexts are shared mutable state, so these calls must keep this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        private static partial class Table
        {
            /// <summary>
            /// Returns null when the table has no details. Otherwise the details get their own
            /// child scope. Toggles and sorts are registered in that scope before any fields are
            /// read, so GetSortFields("") can see them.
            /// </summary>
            private static GrapeCity.Enterprise.Data.DataEngine.Definitions.List TableDetails(Context context, Details details)
            {
                if (details == null)
                {
                    return null;
                }
                var detailsContext = context.MakeChildContext(details.Grouping);
                // The items are gathered with the outer context, while their toggles and sorts are
                // registered in the details scope below.
                var items = RowItems(context, details.TableRows).ToArray();
                detailsContext.RegisterToggleAndSort(items);
                detailsContext.ResolveToggle(details, details.Visibility);
                // A missing Visibility becomes an empty one, so a details section without
                // visibility adds only its grouping fields.
                var groupFields = EnumerableExtensions2.Uniq(Concat(GroupFields(details.Grouping), Fields(details.Visibility ?? new Visibility())));
                var contentFields = EnumerableExtensions2.Uniq(Concat(RowFields(detailsContext, details.TableRows), detailsContext.GetSortFields("")));
                // A non-empty Parent marks a recursive grouping. Its content also needs LevelExpr,
                // which Uniq keeps from being added twice.
                if (details.Grouping != null && !details.Grouping.Parent.IsNullOrEmpty())
                {
                    contentFields = EnumerableExtensions2.Uniq(contentFields.Concat(new[] { LevelExpr }));
                }
                return new GrapeCity.Enterprise.Data.DataEngine.Definitions.List(details.Grouping?.Name ?? string.Empty, // name
                    new Content(groupFields, null),
                    NoFilters, // filters
                    Group(details.Grouping), // group
                    Sort(details.Sorting), // sort
                    new Content(contentFields, Regions(detailsContext, items, false, true)), //content
                    false // noRows
                );
            }

            private static IEnumerable<ReportItem> SectionItems(Context context, HeaderFooter section) => MapOrDefault(section, headerFooter => RowItems(context, headerFooter.TableRows));
            private static IEnumerable<ReportItem> RowItems(Context context, IEnumerable<TableRow> rows) => rows.SelectMany(row => RowItems(context, row));
            private static IEnumerable<ReportItem> RowItems(Context context, TableRow row) => row.TableCells.SelectMany(cell => GetScopeItems(context, cell.ReportItems));
            /// <summary>
            /// Yields nothing for a missing header or footer, so callers can concatenate without
            /// null checks.
            /// </summary>
            private static IEnumerable<ExpressionInfo> SectionFields(Context context, HeaderFooter section) => section == null ? Enumerable.Empty<ExpressionInfo>() : RowFields(context, section.TableRows);
            /// <summary>
            /// Besides collecting fields, this resolves each row's visibility toggle in the given
            /// context, one row at a time in row order.
            /// </summary>
            private static IEnumerable<ExpressionInfo> RowFields(Context context, IEnumerable<TableRow> rows)
            {
                var fields = new List<ExpressionInfo>();
                foreach (var tableRow in rows)
                {
                    context.ResolveToggle(tableRow, tableRow.Visibility);
                    // Each row contributes its visibility fields, then the fields of the items in
                    // all its cells, then its action fields. Duplicates across rows are kept here.
                    fields.AddRange(Concat(Fields(tableRow.Visibility), Fields(RowItems(context, tableRow)), Fields(tableRow.Action)));
                }
                return fields;
            }
        }

        private static partial class Tablix
        {
            /// <summary>
            /// Everything after this line reads toggledTablix, the result of
            /// GetTablixWithToggleTotals, and never the tablix parameter itself.
            /// </summary>
            public static Region Build(Context context, GrapeCity.ActiveReports.PageReportModel.Tablix tablix)
            {
                var toggledTablix = GetTablixWithToggleTotals(context.ReportStore, tablix, context.Report);
                // Fields of tablix-wide properties are deduplicated once and then reused only by
                // the corner content.
                var tablixFields = EnumerableExtensions2.Uniq(Concat(Fields(toggledTablix), Fields(toggledTablix.NoRows), Fields(toggledTablix.ActionInfo), Fields(toggledTablix.PageName), Fields(toggledTablix.PageBreak), CustomPropsFields(toggledTablix.CustomProperties)));
                var cornerItems = CollectItems(context, toggledTablix.TablixCorner).ToArray();
                // Corner text boxes are registered in the root context, the same context that
                // later registers the corner toggles.
                context.RegisterTablixTextBoxes(cornerItems.OfType<TextBox>().ToArray());
                var cornerContent = new Content(EnumerableExtensions2.Uniq(tablixFields.Concat(Fields(cornerItems))), Regions(context, cornerItems, false, true).ToArray());
                var rowCtxs = CreateMembersContexts(context, toggledTablix.TablixRowHierarchy);
                var colCtxs = CreateMembersContexts(context, toggledTablix.TablixColumnHierarchy);
                // Cell contexts need the member context dictionaries, so they are built after both
                // hierarchies. Building them also registers cell text boxes into member contexts.
                var cellCtxs = CreateCellsContexts(context, rowCtxs, colCtxs, toggledTablix);
                RegisterMembersInteractivity(toggledTablix.TablixRowHierarchy.TablixMembers, rowCtxs);
                RegisterMembersInteractivity(toggledTablix.TablixColumnHierarchy.TablixMembers, colCtxs);
                // Each body cell is looked up in cellCtxs. A cell that got no context through the
                // leaf pairing would throw KeyNotFoundException here.
                var rows = toggledTablix.TablixBody.TablixRows.Select(row => new GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow(row.TablixCells.Select(cell => Cell(cellCtxs[cell], cell)))).ToArray();
                var rowMembers = toggledTablix.TablixRowHierarchy.TablixMembers.Select(rowMember => Member(rowMember, rowCtxs)).ToList();
                var columnMembers = toggledTablix.TablixColumnHierarchy.TablixMembers.Select(columnMember => Member(columnMember, colCtxs)).ToList();
                // Toggles for cells and the corner are registered only after every text box has
                // been registered by the calls above.
                foreach (var cell in toggledTablix.TablixBody.TablixRows.SelectMany(row => row.TablixCells))
                {
                    var cellContext = cellCtxs[cell];
                    cellContext.RegisterToggles(CollectItems(cellContext, cell).ToArray());
                }
                context.RegisterToggles(cornerItems);
                foreach (var member in rowCtxs.Concat(colCtxs))
                {
                    var tablixMember = member.Key;
                    var memberContext = member.Value;
                    var headerItem = tablixMember.TablixHeader?.CellContents?.ReportItem;
                    // If a member is toggled by a text box of its own context and its grouping has
                    // an empty Parent, the ToggleItem is cleared on the member before
                    // ResolveToggle. Recursive groupings keep their self-toggle.
                    if (!string.IsNullOrEmpty(tablixMember.Visibility.ToggleItem) && memberContext.TextBoxes.Exists(textBox => textBox.Name == tablixMember.Visibility.ToggleItem) && tablixMember.Grouping != null && tablixMember.Grouping.Parent.IsEmptyString)
                    {
                        tablixMember.Visibility.ToggleItem = "";
                    }
                    memberContext.ResolveToggle(tablixMember, tablixMember.Visibility);
                    if (headerItem != null)
                    {
                        // The header item's toggles go into a fresh unnamed child of the member
                        // context, not into the member context itself.
                        memberContext.MakeChildContext("", null).RegisterToggles(new[] { headerItem });
                    }
                }
                return new GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix(toggledTablix.Name, Filters(toggledTablix.Filters), columnMembers, rowMembers, cornerContent, rows, Sort(toggledTablix.Sorting));
            }

            /// <summary>
            /// Walks the hierarchy depth-first. Extra-total members are skipped together with all
            /// their descendants, because recursion happens only inside the filtered loop.
            /// </summary>
            static void RegisterMembersInteractivity(IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members, Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context> contexts)
            {
                foreach (var member in members.Where(m => !m.IsExtraTotal))
                {
                    var headerItem = member.TablixHeader?.CellContents?.ReportItem;
                    if (headerItem != null)
                    {
                        var memberContext = contexts[member];
                        if (memberContext != null)
                        {
                            //workaround for self-toggled hierarchies
                            if (TablixMemberExtensions2.IsRecursiveHierarchy(member) && TablixMemberExtensions2.IsSelfToggled(member))
                            {
                                // A recursive, self-toggled member registers its header for
                                // toggles and sorts at this point. Every other member registers
                                // only a header that is a TextBox; any other header item adds
                                // nothing.
                                memberContext.RegisterToggleAndSort(new[] { headerItem });
                            }
                            else
                            {
                                memberContext.RegisterTablixTextBoxes(new[] { headerItem }.OfType<TextBox>().ToArray());
                            }
                        }
                    }
                    RegisterMembersInteractivity(member.TablixMembers, contexts);
                }
            }

            /// <summary>
            /// Pairs the n-th body row with the n-th row leaf member and, within it, the n-th cell
            /// with the n-th column leaf. A leaf is any member with no child members. ToDictionary
            /// throws if a cell appears twice.
            /// </summary>
            static IDictionary<GrapeCity.ActiveReports.PageReportModel.TablixCell, Context> CreateCellsContexts(Context context, Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context> rowContexts, Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context> columnContexts, GrapeCity.ActiveReports.PageReportModel.Tablix tablix)
            {
                var rowCtxs = rowContexts;
                var colCtxs = columnContexts;
                var rootCtx = context;
                var rowLeafs = tablix.TablixRowHierarchy.TablixMembers.Flatten(m => m.TablixMembers).Where(m => m.TablixMembers.Count == 0).ToArray();
                var colLeafs = tablix.TablixColumnHierarchy.TablixMembers.Flatten(m => m.TablixMembers).Where(m => m.TablixMembers.Count == 0).ToArray();
                return tablix.TablixBody.TablixRows
                    .ZipEx(rowLeafs, (row, member) =>
                    {
                        var rowMember = member;
                        return row.TablixCells.ZipEx(colLeafs, (cell, columnMember) =>
                        {
                            var rowCtx = rowCtxs[rowMember];
                            var colCtx = colCtxs[columnMember];
                            // The cell context is named after the first component of the cell
                            // contents, or "" for an empty cell.
                            var cellCtx = rowCtx.MakeChildContext(cell.CellContents != null ? ((ReportItem)cell.CellContents.Components.First()).Name : "", colCtxs[columnMember]);
                            //only non-total members have containers
                            if (!rowMember.IsExtraTotal && !columnMember.IsExtraTotal)
                            {
                                //one of this two should be root context
                                var ownerCtx = ReferenceEquals(rowCtx.ScopeContext, rootCtx) ? colCtx : ReferenceEquals(colCtx.ScopeContext, rootCtx) ? rowCtx : null;
                                ownerCtx?.RegisterTablixTextBoxes(CollectItems(ownerCtx, cell.CellContents).OfType<TextBox>().ToArray());
                            }
                            return new KeyValuePair<GrapeCity.ActiveReports.PageReportModel.TablixCell, Context>(cell, cellCtx);
                        });
                    })
                    .SelectMany(pairs => pairs.ToArray())
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
            }

            /// <summary>
            /// Every member at every depth gets an entry, so callers can index this dictionary with
            /// any member of the hierarchy.
            /// </summary>
            static Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context> CreateMembersContexts(Context context, GrapeCity.ActiveReports.PageReportModel.TablixHierarchy hierarchy)
            {
                var contexts = new Dictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context>();

                CreateContexts(context, hierarchy.TablixMembers, contexts);
                return contexts;
            }

            static void CreateContexts(Context parent, IEnumerable<GrapeCity.ActiveReports.PageReportModel.TablixMember> members, IDictionary<GrapeCity.ActiveReports.PageReportModel.TablixMember, Context> contexts)
            {
                foreach (var member in members)
                {
                    // Each child context is made from its parent member's context, so scope
                    // nesting follows member nesting. Add throws if the same member appears twice.
                    var memberContext = parent.MakeChildContext(member.Grouping);
                    contexts.Add(member, memberContext);
                    CreateContexts(memberContext, member.TablixMembers, contexts);
                }
            }

            static Content Cell(Context context, GrapeCity.ActiveReports.PageReportModel.TablixCell cell)
            {
                // Items are collected before the empty-cell check, so CollectItems runs even for
                // cells that return Content.Empty.
                var items = CollectItems(context, cell).ToArray();
                if (cell.CellContents?.ReportItem == null)
                {
                    return Content.Empty;
                }
                return new Content(Fields(items.ToArray()), Regions(context, items, false, true).ToArray());
            }
        }
    }
}
