/*
 * Turns report model tables and matrices into the data-engine region tree of List, Content and
 * TablixMember objects, saying which field expressions and nested regions each scope needs.
 * Table.Build first takes a table whose disabled groups have been removed, clearing a column's
 * toggle item when one of that column's cells holds the toggling text box. It then recurses
 * through TableGroup once per table group, ending in TableDetails. Each level makes child contexts
 * from its parent and registers toggles and sorts on them before its fields are gathered. Matrix
 * members are walked the same way, and each member's context is recorded in a shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;
using Timer = GrapeCity.Enterprise.Data.DataEngine.Definitions.Timer;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		private static partial class Table
		{
			public static Region Build(Context ctx, PageReportModel.Table originalTable)
			{
				// The table used may be a cached clone, so later edits such as clearing column
				// toggle items land on that clone when groups were removed.
				var table = GetTableWithDynamicGroups(ctx.ReportStore, originalTable, ctx.Report, ctx.ExpressionEvaluator);
				var reportItems = Concat(SectionItems(ctx, table.Header), SectionItems(ctx, table.Footer)).ToArray();
				ctx.RegisterToggleAndSort(reportItems);

				var rows = table.Header.TableRows.Concat(table.Footer.TableRows).ToList();
				// Header and footer rows share one grid so that a column index picks the cell
				// sitting under that column even after spans.
				var matrix = GetMatrix(rows, table.TableColumns.Count);
				for (var i = 0; i < table.TableColumns.Count; i++)
				{
					var col = table.TableColumns[i];
					// A column whose toggle item lives inside one of its own cells cannot be
					// toggled by it, so the name is cleared and the search stops at the first
					// match.
					if (!string.IsNullOrEmpty(col.Visibility?.ToggleItem))
					{
						for (var j = 0; j < rows.Count; j++)
						{
							var cell = matrix[j, i];
							if (cell?.ReportItems != null)
							{
								foreach (var item in cell.ReportItems)
								{
									if (ContainsItem(item, col.Visibility.ToggleItem))
									{
										col.Visibility.ToggleItem = "";
										break;
									}
								}

								if (string.IsNullOrEmpty(col.Visibility.ToggleItem)) 
									break;
							}
						}
						// Runs for every column that had a toggle item, whether or not it was just
						// cleared.
						ctx.ResolveToggle(col, col.Visibility);
					}
				}

				// Starts at group index 0 and returns the outermost group List, or the details
				// List when there are no groups, or null when there are neither.
				var tableGroup = TableGroup(ctx, table, 0);
				var content = new Content(
					Concat(
						Fields(table, ctx),
						Fields(new[] { table.NoRows, table.PageName }),
						table.TableColumns.SelectMany(col => Fields(col.Visibility)),
						SectionFields(ctx, table.Header),
						SectionFields(ctx, table.Footer),
						Fields(table.InteractiveFilters.Select(f => f.Expression))).Uniq(), regions: Regions(ctx, reportItems));
				// With no group or details, the table becomes a flat List with empty group
				// content.
				if (tableGroup == null)
				{
					return new List(table.Name, content, Filters(table.Filters), group: null, sort: null, groupContent: Content.Empty);
				}
				return new List(table.Name, content, Filters(table.Filters), tableGroup.Group, tableGroup.Sort, tableGroup.GroupContent);
			}

			private static bool ContainsItem(ReportItem reportItem, string searchName)
			{
				switch (reportItem)
				{
					case TextBox reportItemTextBox:
						// Text box names are matched ignoring case.
						return reportItemTextBox.Name.Equals(searchName, StringComparison.InvariantCultureIgnoreCase);
					case Container reportItemContainer:
					{
						// Containers are searched recursively through their nested items.
						return reportItemContainer.ReportItems.Any(item => ContainsItem(item, searchName));
					}
					default:
						return false;
				}
			}

			/// <summary>
			/// Returns two-dimensional array containing cells according to their actual positions, subracting row and column span.
			/// Lesser rows may contain empty last cells.
			/// </summary>
			private static TableCell[,] GetMatrix(IList<TableRow> rows, int colCount)
			{
				// Example with three columns: row 0 holds A (RowSpan 2), B and C at columns 0, 1
				// and 2, and rowSpanArr[0] becomes 2. Row 1 holds D and E, the while loop drops
				// rowSpanArr[0] to 1 and skips past A, so D lands at column 1 and E at column 2.
				var result = new TableCell[rows.Count, colCount];
				var rowSpanArr = new int[colCount];
				var colSpanArr = new int[colCount];
				for (var i = 0; i < rows.Count; i++)
				{
					var row = rows[i];
					var rowCells = row.TableCells.Count;
					var j = 0;
					// Cells beyond the column count are ignored.
					if (rowCells > colCount)
						rowCells = colCount;
					for (var k = 0; k < rowCells; k++)
					{
						var cell = row.TableCells[k];
						// Check if lesser col span fills this cell and skip 
						while (rowSpanArr[j] > 1)
						{
							// Each skip uses up one row of a span still coming down from above and
							// jumps over the columns that span covers.
							rowSpanArr[j]--;
							j += colSpanArr[j];
						}
						// Check if next cell has lesser rows and mark col span in array
						if (cell.RowSpan > 1)
						{
							// Both values are recorded at the span's starting column, and only
							// cells spanning several rows are recorded.
							colSpanArr[j] = cell.ColSpan;
							rowSpanArr[j] = cell.RowSpan;
						}
						result[i, j] = cell;
						j += cell.ColSpan;
					}
					// Empty last lesser column
					if (j != colCount)
					{
						// When a row ends short, pending spans from its last filled position
						// onward still lose a row.
						for (var k = j;k<rowSpanArr.Length;k++)
						{
							rowSpanArr[k]--;
						}
					}
				}
				return result;
			}

			private static PageReportModel.Table GetTableWithDynamicGroups(ReportStore reportStore, PageReportModel.Table originalTable, Report report, IExpressionEvaluatorService evaluator)
			{
				// if clone exists return it because if we clone again when we would lose information
				// that was appended to it by subtotal
				if (reportStore.TablesClones.TryGetValue(originalTable, out var table))
					return table;
				var dynamic = false;
				var dynamicGroupIndexes = new List<int>(originalTable.TableGroups.Count);
				// Grouping.Enabled is evaluated per group, and any group that evaluates to false
				// is marked for removal.
				foreach (var (i, groupingEnabled) in originalTable.TableGroups.Select((g, i) => (i, g.Grouping.Enabled)))
				{
					// The flag is raised only for a non-null Enabled expression that is not
					// constant, even if it evaluates to true.
					dynamic |= (groupingEnabled != null && !groupingEnabled.IsConstant);
					if (!evaluator.Evaluate(groupingEnabled, true))
						dynamicGroupIndexes.Add(i);
				}
				reportStore.HasDynamicGroupings |= dynamic;
				// With nothing to remove, the original table is returned and no clone is cached.
				if (dynamicGroupIndexes.Count == 0)
					return originalTable;

				table = (PageReportModel.Table) ReportComponentCloner.Clone(originalTable, report);
				// Removing from the highest index down keeps lower indexes valid, so indexes [1,
				// 3] are removed as 3 then 1.
				dynamicGroupIndexes.Reverse();
				foreach (var index in dynamicGroupIndexes)
				{
					table.TableGroups.RemoveAt(index);
				}
				// Keyed by the original table, so the next build of the same table returns this
				// clone.
				reportStore.TablesClones.Add(originalTable, table);
				return table;
			}

			private static List TableGroup(Context parent, PageReportModel.Table table, int groupIndex)
			{
				// Past the last group, the recursion ends at the details.
				if (groupIndex >= table.TableGroups.Count)
					return TableDetails(parent, table.Details);

				var group = table.TableGroups[groupIndex];
				// The unnamed child context takes the group's toggle, while the grouping context
				// made below scopes its nested content.
				var ctx = parent.MakeChildContext(string.Empty);
				ctx.ResolveToggle(group, group.Visibility);
				var reportItems = Concat(SectionItems(parent, group.Header), SectionItems(parent, group.Footer)).ToArray();
				ctx.RegisterToggleAndSort(reportItems);
				
				var inner = ctx.MakeChildContext(group.Grouping);
				var sortFields = inner.GetSortFields(group.Grouping);
				var fields = Concat(GroupFields(group.Grouping),
						Fields(group.Visibility),
						Fields(group.Grouping.PageBreak),
						SectionFields(ctx, group.Header),
						SectionFields(ctx, group.Footer),
						sortFields).Uniq();

				// Group content lists the next level's region first, followed by regions from the
				// header and footer items.
				return new List(group.Grouping.Name, new Content(fields, null),
					filters: NoFilters,
					group: Group(group.Grouping),
					sort: Sort(group.Sorting), 
					groupContent: new Content(fields,
						Concat(new Region[] { TableGroup(inner, table, groupIndex + 1) }, Regions(inner, reportItems))));
			}

			private static List TableDetails(Context parent, Details details)
			{
				// Null details give a null region at the bottom of the recursion.
				if (details == null!)
					return null;
				var ctx = parent.MakeChildContext(details.Grouping);
				var rowItems = RowItems(parent, details.TableRows).ToArray();
				ctx.RegisterToggleAndSort(rowItems);
				ctx.ResolveToggle(details, details.Visibility);
				var items = RowFields(ctx, details.TableRows);
				// A missing Visibility is replaced with a default one so that Fields receives an
				// object.
				var groupExpression = GroupFields(details.Grouping).Concat(Fields(details.Visibility ?? new Visibility())).Uniq().ToArray();
				var dataExpressions = items.Concat(ctx.GetSortFields("")).Concat(Fields(details.Grouping?.PageBreak)).Uniq().ToArray();
				// LevelExpr is added to the data expressions only when the details grouping names
				// a Parent.
				if(details.Grouping != null && !details.Grouping.Parent.IsNullOrEmpty())
					dataExpressions = dataExpressions.Concat(new[] {LevelExpr}).Uniq().ToArray();
				return new List(details.Grouping?.Name ?? string.Empty, 
					new Content(groupExpression, null),
					filters: NoFilters,
					group: Group(details.Grouping),
					sort: Sort(details.Sorting),
					groupContent: new Content(dataExpressions, Regions(ctx, rowItems))
				);
			}

			private static IEnumerable<ReportItem> SectionItems(Context ctx, HeaderFooter c) 
				=> MapOrDefault(c, cc => RowItems(ctx, cc.TableRows));
		}

		private static partial class Matrix
		{
			private static Content Cell(Context ctx, ReportComponentContainer cell)
			{
				// Only the items in the cell's scope are registered and turned into fields and
				// regions.
				var reportItems = GetScopeItems(ctx, cell.ReportItems).ToArray();
				ctx.RegisterToggleAndSort(reportItems);
				
				return new Content(Fields(reportItems, ctx).Uniq(),
						Regions(ctx, reportItems));
			}

			/// <summary>
			/// Builds data content for special Header&Footer cell in Matrix.
			/// </summary>
			private static Content Header(Context ctx, MatrixMember member)
			{
				var reportItems = GetItems(ctx, member.Header).ToArray();
				ctx.RegisterToggleAndSort(reportItems);
				// Sort fields are gathered before ResolveToggle runs and are combined with the
				// unnamed sort fields and the item fields.
				var sortFields = ctx.GetSortFields(member.Grouping);
				
				ctx.ResolveToggle(member, member.Visibility);
				var exprs = ((GroupFields(member.Grouping).Concat(Fields(member.Visibility)).Concat(ctx.GetSortFields(""))
					.Concat(Fields(reportItems, ctx)).Concat(sortFields)).Uniq().ToArray());

				// An empty Content is returned only when no expressions were found and the member
				// has no header.
				if (exprs.Length == 0 && member.Header == null!)
					return Content.Empty;

				return new Content(exprs, Regions(ctx, reportItems));
			}

			private static IEnumerable<TablixMember> Members(Context ctx,
				IEnumerable<MatrixMember> members, IDictionary<MatrixMember, Context> ctxs)
				=> (members ?? Enumerable.Empty<MatrixMember>()).Select(m => Member(ctx, m, ctxs));

			private static TablixMember Member(Context parent, MatrixMember m,
				IDictionary<MatrixMember, Context> ctxs)
			{
				// Static members get an unnamed child context, and dynamic members get one scoped
				// by their grouping.
				var ctx = m.IsStatic ? parent.MakeChildContext(string.Empty) : parent.MakeChildContext(m.Grouping);
				// Each member's context is stored so the caller can look it up later, and a
				// repeated member overwrites its entry.
				ctxs[m] = ctx;
				return new TablixMember(Group(m.Grouping), Sort(m.Sorting), Header(ctx, m),
					Members(ctx, m.Children, ctxs));
			}

			private static IEnumerable<ReportItem> GetItems(Context ctx, IRdlContainer container) 
				=> container != null ? GetScopeItems(ctx, container.ReportItems) : Enumerable.Empty<ReportItem>();
		}
	}
}
