using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Def = GrapeCity.Enterprise.Data.DataEngine.Definitions;
using TablixMember = GrapeCity.ActiveReports.PageReportModel.TablixMember;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	/// <summary>
	/// Builds a data set specification for a report, based on its structure. Analyzes
	/// all expressions inside a report and finds the dependencies - report fields,
	/// datasets, external parameters and user parameters.
	/// </summary>
	public static partial class ReportBuilder
	{
		// ReSharper disable once UnusedMember.Local
		private static partial class Table
		{
			private static IEnumerable<ReportItem> RowItems(Context ctx, IEnumerable<TableRow> rows)
			{
				return rows.SelectMany(x => RowItems(ctx, x));
			}

			private static IEnumerable<ReportItem> RowItems(Context ctx, TableRow row)
			{
				return row.TableCells.SelectMany(t => GetScopeItems(ctx, t.ReportItems));
			}

			private static IEnumerable<ExpressionInfo> SectionFields(Context ctx, HeaderFooter c)
			{
				// A missing header or footer adds no fields.
				if (c == null) return Enumerable.Empty<ExpressionInfo>();
				return RowFields(ctx, c.TableRows);
			}

			private static IEnumerable<ExpressionInfo> RowFields(Context ctx, IEnumerable<TableRow> rows)
			{
				var ret = new List<ExpressionInfo>();
				foreach (var row in rows)
				{
					// The toggle is resolved before the row's fields are gathered, so it also runs
					// for rows that add no fields.
					ctx.ResolveToggle(row, row.Visibility);
					ret.AddRange(Concat(
						Fields(row.Visibility),
						Fields(RowItems(ctx, row), ctx),
						Fields(row.Action)));
				}

				return ret;
			}
		}

		// ReSharper disable once UnusedMember.Local
		private static partial class Tablix
		{
			public static Region Build(Context ctx, PageReportModel.Tablix originalTablix)
			{
				// work with fixed copy
				var tablix = ReportBuilder.GetTablixWithToggleTotals(ctx.ReportStore, originalTablix, ctx.Report, ctx.ExpressionEvaluator);

				// Header visibility expressions at every depth of both hierarchies are part of the
				// base fields.
				var rowHeaderVisibilityFields = tablix.TablixRowHierarchy.TablixMembers
					.Flatten(m => m.TablixMembers)
					.Where(m => m?.TablixHeader?.Visibility != null)
					.Select(m => m.TablixHeader.Visibility.Hidden);
				var colHeaderVisibilityFields = tablix.TablixColumnHierarchy.TablixMembers
					.Flatten(m => m.TablixMembers)
					.Where(m => m?.TablixHeader?.Visibility != null)
					.Select(m => m.TablixHeader.Visibility.Hidden);

				// base fields
				var baseFields = Concat(
					// tablix specific
					Fields(tablix, ctx),
					Fields(tablix.NoRows),
					Fields(tablix.ActionInfo),
					Fields(tablix.PageName),
					Fields(tablix.PageBreak),
					CustomPropsFields(tablix.CustomProperties),
					// toggle/sorted header/total visibility
					Fields(rowHeaderVisibilityFields),
					Fields(colHeaderVisibilityFields)
				).Uniq().ToArray();

				var corners = CollectItems(ctx, tablix.TablixCorner).ToArray();
				ctx.RegisterTablixTextBoxes(corners.OfType<TextBox>().ToArray());

				// The content scope holds the base fields plus corner and interactive filter
				// fields, with duplicates removed.
				var tablixContent = new Content(
					Concat(
						baseFields,
						Fields(corners, ctx),
						// interactive filters
						Fields(tablix.InteractiveFilters.Select(x => x.Expression)))
						.Uniq(),
					Regions(ctx, corners, false, true).ToArray());

				// register member label toggling
				var rowCtxs = CreateMembersContexts(ctx, tablix.TablixRowHierarchy);
				var colCtxs = CreateMembersContexts(ctx, tablix.TablixColumnHierarchy);

				// Cell contexts need the member contexts created above, and must exist before the
				// body rows below look them up by cell.
				var cellCtxs = CreateCellsContexts(ctx, rowCtxs, colCtxs, tablix);

				RegisterMembersInteractivity(tablix.TablixRowHierarchy.TablixMembers, rowCtxs);
				RegisterMembersInteractivity(tablix.TablixColumnHierarchy.TablixMembers, colCtxs);

				// Any interactive filter, whether on the tablix or on a grouping at any depth,
				// marks every member built below.
				bool hasInteractiveFilters = tablix.InteractiveFilters?.Count > 0 ||
					tablix.TablixRowHierarchy.TablixMembers
						.Flatten(m => m.TablixMembers)
						.Concat(tablix.TablixColumnHierarchy.TablixMembers.Flatten(m => m.TablixMembers))
						.Any(m => m.Grouping?.InteractiveFilters?.Count > 0);

				var rows = tablix.TablixBody.TablixRows
					.Select(row => new Def.TablixRow(row.TablixCells.Select(cell => Cell(cellCtxs[cell], cell))))
				.ToArray();
				var rowMembers = tablix.TablixRowHierarchy.TablixMembers.Select(m => Member(m, rowCtxs, hasInteractiveFilters)).ToList();
				var colMembers = tablix.TablixColumnHierarchy.TablixMembers.Select(m => Member(m, colCtxs, hasInteractiveFilters)).ToList();

				// Register toggles on tablix cells (inside subtotal)
				// It should be evaluated in context of tablix cell and its beginning should not depend on
				// toggling tablix rows and columns.
				foreach (var cell in tablix.TablixBody.TablixRows.SelectMany(row => row.TablixCells))
				{
					var cellCtx = cellCtxs[cell];
					cellCtx.RegisterToggles(CollectItems(cellCtx, cell).ToArray());
				}

				// Register all table toggles
				ctx.RegisterToggles(corners);

				foreach (var r in rowCtxs.Concat(colCtxs))
				{
					var member = r.Key;
					var memberCtx = r.Value;

					var item = member.TablixHeader?.CellContents?.ReportItem;

					// The toggle item is cleared only when it names a text box in the member's own
					// context and the grouping has an empty parent expression.
					if (!string.IsNullOrEmpty(member.Visibility.ToggleItem) &&
					    memberCtx.TextBoxes.Exists(textBox => textBox.Name == member.Visibility.ToggleItem) &&
					    member.Grouping != null && member.Grouping.Parent.IsEmptyString)
					{
						//This is a hack for case when row/column ancestor(s) is not static (this is possible for totlals).
						//We remove the toggle item here as it will never be rendered, and it fails validation.
						member.Visibility.ToggleItem = "";
					}

					//Optimize visibility toggling.
					memberCtx.ResolveToggle(member, member.Visibility);

					//Only totals and headers can use toggle.
					if (item != null)
					{
						// register the toggleable item inside new subcontext as a tablix cell
						memberCtx.MakeChildContext("", null)
							.RegisterToggles(item);
					}
				}

				return new Def.Tablix(
					tablix.Name,
					Filters(tablix.Filters),
					colMembers,
					rowMembers,
					tablixContent,
					rows,
					Sort(tablix.Sorting));
			}

			private static void RegisterMembersInteractivity(IEnumerable<TablixMember> members, Dictionary<TablixMember, Context> ctxs)
			{
				// Extra totals are skipped, but recursion still visits their children.
				foreach (var m in members.Where(m => !m.IsExtraTotal))
				{
					var item = m.TablixHeader?.CellContents?.ReportItem;
					if (item != null)
					{
						var memberCtx = ctxs[m];
						// Only a recursive, self-toggled member registers its header item for both
						// toggling and sorting; other headers register only text boxes.
						if (TablixMemberExtensions2.IsRecursiveHierarchy(m) && TablixMemberExtensions2.IsSelfToggled(m))
						{
							memberCtx.RegisterToggleAndSort(item);
						}
						else
						{
							memberCtx.RegisterTablixTextBoxes(new[] { item }.OfType<TextBox>().ToArray());
						}
					}
					RegisterMembersInteractivity(m.TablixMembers, ctxs);
				}
			}

			private static IDictionary<TablixCell, Context> CreateCellsContexts(Context rootCtx, Dictionary<TablixMember, Context> rowCtxs, Dictionary<TablixMember, Context> colCtxs, PageReportModel.Tablix tablix)
			{
				// Leaves are members with no children; they are the ones matched to body rows and
				// cells.
				var rowLeafs = tablix.TablixRowHierarchy.TablixMembers
					.Flatten(x => x.TablixMembers)
					.Where(x => x.TablixMembers.Count == 0).ToArray();
				var colLeafs = tablix.TablixColumnHierarchy.TablixMembers
					.Flatten(x => x.TablixMembers)
					.Where(x => x.TablixMembers.Count == 0).ToArray();

				// Create a context for each cell
				var cellCtxs = tablix.TablixBody.TablixRows.ZipEx(rowLeafs, (row, rowMember) =>
				{
					return row.TablixCells.ZipEx(colLeafs, (column, columnMember) =>
					{
						var rowCtx = rowCtxs[rowMember];
						var colCtx = colCtxs[columnMember];
						// Create child context with its own scope for tablix cell
						var cellCtx = rowCtx.MakeChildContext(column.CellContents == null
								? ""
								: ((ReportItem)column.CellContents.Components.First()).Name,
							colCtxs[columnMember]);

						// Extra totals are skipped here, so their text boxes are not registered
						// with a subtotal context.
						if (!rowMember.IsExtraTotal && !columnMember.IsExtraTotal)
						{
							// A cell under a static (root-scoped) row leaf takes the column
							// context as its subtotal scope, and under a static column leaf the
							// row context; when neither is root-scoped, no subtotal scope is
							// registered.
							var subtotalRowCtx = rowCtx.ScopeContext == rootCtx ? colCtx : colCtx.ScopeContext == rootCtx ? rowCtx : null;
							subtotalRowCtx?.RegisterTablixTextBoxes(CollectItems(subtotalRowCtx, column.CellContents).OfType<TextBox>().ToArray());
						}

						return new KeyValuePair<TablixCell, Context>(column, cellCtx);
					});
				}).SelectMany(x => x.ToArray()).ToArray();
				// ... then flatten this into a cell:context dictionary.
				return cellCtxs.ToDictionary(x => x.Key, x => x.Value);
			}
		}
	}
}
