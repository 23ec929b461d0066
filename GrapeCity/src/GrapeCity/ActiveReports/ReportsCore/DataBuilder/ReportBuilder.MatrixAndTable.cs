/*
 * Converts a report-model matrix or table into data-engine region definitions. A matrix becomes a
 * Tablix with column and row member trees and a body of cells; a table becomes nested Lists with
 * one level per table group, ending in the details. Each member or group gets a child Context.
 * Matrix cell contexts come from the contexts stored for the row and column leaves, so member
 * contexts must exist before cells are built. Fields used by items, visibility, grouping and
 * sorting are gathered and deduplicated into each scope's Content, and toggles and sorts are
 * registered before items become regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using List = GrapeCity.Enterprise.Data.DataEngine.Definitions.List;
using Tablix = GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
	public static partial class ReportBuilder
	{
		private static class Matrix
		{
			public static Region Build(Context a, GrapeCity.ActiveReports.PageReportModel.Matrix b)
			{
				var matrix = MatrixNode.GetMatrixDef(b, a.Report);
				var cornerItems = GetItems(a, b.Corner).ToArray();
				var parentItems = Concat(Fields(b), Fields(b.NoRows), Fields(cornerItems)).Uniq();
				var cornerContext = a.MakeChildContext(string.Empty, null);
				cornerContext.RegisterToggleAndSort(cornerItems);
				// An empty Content is used only when the matrix has no fields of its own and no
				// corner.
				Content parentContent = (parentItems.Length != 0 || b.Corner != null) ? new Content(parentItems,
					Regions(cornerContext, cornerItems, false, true)) : Content.Empty;
				// context for each member (row and column)
				var rowCtxs = new Dictionary<MatrixNode, Context>(MatrixNode.EqualityComparer);
				var colCtxs = new Dictionary<MatrixNode, Context>(MatrixNode.EqualityComparer);
				// ToArray runs Member for each top-level node right away, which stores its context
				// in the dictionary that CreateCellsContexts reads.
				var columns = Members(cornerContext, matrix.ColumnHierarchy, colCtxs).ToArray();
				var rows = Members(cornerContext, matrix.RowHierarchy, rowCtxs).ToArray();

				var cellCtxs = CreateCellsContexts(rowCtxs, colCtxs, matrix);

				var body = matrix.Body.Rows.Select(row => new TablixRow(row.MatrixCells.Select(cell => Cell(cellCtxs[cell], cell)))).ToArray();
				return new GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix(b.Name, Filters(b.Filters), columns, rows, parentContent, body, null);
			}

			/// <summary>
			/// Pairs body rows with row leaves in flattened order, and cells with column leaves.
			/// Each cell context is a child of its row leaf's context and also receives the column
			/// leaf's context. It is named after the cell's first component, or empty for a null
			/// cell. For example, two body rows of three cells give six contexts, keyed by cell so
			/// Build can look each one up.
			/// </summary>
			private static IDictionary<ReportComponentContainer, Context> CreateCellsContexts(IDictionary<MatrixNode, Context> rowCtxs, IDictionary<MatrixNode, Context> colCtxs, MatrixLayout def)
			{
				var rowLeafs = def.RowHierarchy.Flatten(c => c.Children).Where(c => c.IsLeaf).ToArray();
				var colLeafs = def.ColumnHierarchy.Flatten(c => c.Children).Where(c => c.IsLeaf).ToArray();

				return def.Body.Rows.ZipEx(rowLeafs, (row, rowMember) =>
						row.MatrixCells.ZipEx(colLeafs, (cell, colMember) => new KeyValuePair<ReportComponentContainer, Context>(cell,
							rowCtxs[rowMember].MakeChildContext(cell != null ? ((ReportItem)cell.Components.First()).Name : string.Empty, colCtxs[colMember]))))
					.SelectMany(ch => ch.ToArray()).ToDictionary(ch => ch.Key, ch => ch.Value);
			}

			private static Content Cell(Context a, ReportComponentContainer b)
			{
				var items = GetScopeItems(a, b.ReportItems).ToArray();
				a.RegisterToggleAndSort(items);
				return new Content(Fields(items).Uniq(), Regions(a, items, false, true));
			}

			/// <summary>
			/// Returns Content.Empty when the node has no header and no fields come from grouping,
			/// visibility, sorting or items.
			/// </summary>
			private static Content Header(Context a, MatrixNode b)
			{
				var items = GetItems(a, b.Header).ToArray();
				a.RegisterToggleAndSort(items);
				var sortFields = a.GetSortFields(b.Grouping);
				a.ResolveToggle(b, b.Visibility);
				var fields = Concat(GroupFields(b.Grouping), Fields(b.Visibility), a.GetSortFields(""), Fields(items), sortFields).Uniq().ToArray();
				if (fields.Length == 0 && b.Header == null)
				{
					return Content.Empty;
				}

				return new Content(fields, Regions(a, items, false, true));
			}

			private static IEnumerable<TablixMember> Members(Context a, IEnumerable<MatrixNode> b, IDictionary<MatrixNode, Context> c)
			{
				return (b ?? Enumerable.Empty<MatrixNode>()).Select(by => Member(a, by, c));
			}

			private static TablixMember Member(Context a, MatrixNode b, IDictionary<MatrixNode, Context> c)
			{
				// A static node gets an unnamed child context with no grouping, while a dynamic
				// node scopes its context to its grouping.
				var context = b.IsStatic
					? a.MakeChildContext(string.Empty, null)
					: a.MakeChildContext(b.Grouping);
				c[b] = context;
				return new TablixMember(Group(b.Grouping), Sort(b.Sorting), Header(context, b), Members(context, b.Children, c));
			}

			private static IEnumerable<ReportItem> GetItems(Context a, IRdlContainer b)
			{
				return b != null ? GetScopeItems(a, b.ReportItems) : Enumerable.Empty<ReportItem>();
			}
		}

		private static partial class Table
		{
			public static Region Build(Context a, GrapeCity.ActiveReports.PageReportModel.Table b)
			{
				var reportItems = Concat(SectionItems(a, b.Header), SectionItems(a, b.Footer)).ToArray();
				a.RegisterToggleAndSort(reportItems);
				// When a column's toggle item sits in the header or footer cell that starts at
				// that column, the toggle reference is cleared before ResolveToggle.
				for (int index = 0; index < b.TableColumns.Count; index++)
				{
					var col = b.TableColumns[index];
					if (string.IsNullOrEmpty(col.Visibility?.ToggleItem))
					{
						a.ResolveToggle(col, col.Visibility);
						continue;
					}

					foreach (var section in Concat(b.Header.TableRows, b.Footer.TableRows))
					{
						// Position is the starting column of the current cell, advanced by
						// ColSpan. With spans 2,1 and index 2, the first cell moves position to 2
						// and the second cell is checked. With index 1, position jumps to 2 and
						// the search stops, so no cell is checked.
						var position = 0;
						foreach (var cell in section.TableCells)
						{
							if (position != index)
							{
								position += cell.ColSpan;
								if (position <= index)
								{
									continue;
								}

								break;
							}

							foreach (var item in cell.ReportItems)
							{
								if (ContainsItem(item, col.Visibility?.ToggleItem))
								{
									col.Visibility.ToggleItem = "";
									break;
								}
							}

							break;
						}

						// Once the reference is cleared, the remaining sections are skipped.
						if (string.IsNullOrEmpty(col.Visibility?.ToggleItem))
						{
							break;
						}
					}

					a.ResolveToggle(col, col.Visibility);
				}

				var details = TableGroup(a, b, 0);
				var content = new Content(Concat(Fields(b), Fields(new ExpressionInfo[] { b.NoRows, b.PageName }), b.TableColumns.SelectMany(cs => Fields(cs.Visibility), (cx, cy) => cy),
					SectionFields(a, b.Header), SectionFields(a, b.Footer)).Uniq().Uniq(), Regions(a, reportItems, false, true));

				// Without a details list the table gets no group, no sort and empty group content.
				return details != null
					? new List(b.Name, content, Filters(b.Filters), details.Group, details.Sort, details.GroupContent, false)
					: new List(b.Name, content, Filters(b.Filters),
						null, null, Content.Empty, false);
			}

			/// <summary>
			/// Matches text boxes by name, ignoring case, and searches containers recursively. Any
			/// other item type never matches.
			/// </summary>
			private static bool ContainsItem(ReportItem a, string b)
			{
				var searchName = b;
				switch (a)
				{
					case TextBox textBox:
						return textBox.Name.Equals(searchName, StringComparison.InvariantCultureIgnoreCase);
					case Container container:
						return container.ReportItems.Any(by => ContainsItem(by, searchName));
				}

				return false;
			}
			/// <summary>
			/// Recurses once per table group. Level c wraps the List for level c+1, and past the
			/// last group it returns the details. With two groups this gives group0 → group1 →
			/// details.
			/// </summary>
			private static List TableGroup(Context a, GrapeCity.ActiveReports.PageReportModel.Table b, int c)
			{
				if (c >= b.TableGroups.Count)
				{
					return TableDetails(a, b.Details);
				}

				var by = b.TableGroups[c];
				// The unnamed context cb holds the group's toggles and sorts. The grouped child cd
				// scopes the nested level and the section regions.
				Context cb = a.MakeChildContext(string.Empty, null);
				cb.ResolveToggle(by, by.Visibility);
				var reportItems = Concat(SectionItems(a, by.Header), SectionItems(a, by.Footer)).ToArray();
				cb.RegisterToggleAndSort(reportItems);
				var cd = cb.MakeChildContext(by.Grouping);
				var sortFields = cd.GetSortFields(by.Grouping);
				var groupFields = Concat(GroupFields(by.Grouping), Fields(by.Visibility), SectionFields(cb, by.Header), SectionFields(cb, by.Footer), sortFields).Uniq();
				// The group's field set is used both as the List's own content and as the group
				// content that holds the nested level.
				return new List(by.Grouping.Name, new Content(groupFields, null), NoFilters, Group(by.Grouping), Sort(by.Sorting),
					new Content(groupFields, Concat<Region>(new[] { new[] { TableGroup(cd, b, c + 1) }, Regions(cd, reportItems, false, true) })), false);
			}
		}
	}
}
