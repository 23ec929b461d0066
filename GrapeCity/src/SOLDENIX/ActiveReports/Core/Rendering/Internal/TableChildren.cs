/*
 * Builds render-tree children for a table: header rows, then either group nodes or detail rows,
 * then footer rows. GroupImpl gives each group the same shape through its subgroups. RowImpl
 * flattens a row into the report items of its cells, cell by cell.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TableChildren
	{
		public class RowImpl : ITreeNode2, ITreeItem
		{
			private readonly ITableRow _row;

			public RowImpl(ITableRow row)
			{
				_row = row;
			}

			public object Item => _row;

			public IEnumerable<ITreeItem> GetChildren()
			{
				return from cell in _row.Cells
					from reportItem in cell.ReportItems
					select reportItem.ToRenderTreeItem();
			}
		}

		public class GroupImpl : ITreeNode2, ITreeItem
		{
			private readonly ITableGroup _group;

			public GroupImpl(ITableGroup group)
			{
				_group = group;
			}

			public object Item => _group;

			public IEnumerable<ITreeItem> GetChildren()
			{
				// Non-empty SubGroups take precedence, so detail rows are listed only at the
				// innermost group level; null header or footer rows contribute nothing.
				IEnumerable<ITreeItem> enumerable = ((_group.SubGroups != null && _group.SubGroups.Count > 0) ? _group.SubGroups.Select((ITableGroup subGroup) => new GroupImpl(subGroup)) : GatherDetailRows(_group.Details));
				return GatherRows(_group.Header).Concat(enumerable).Concat(GatherRows(_group.Footer));
			}
		}

		public static IEnumerable<ITreeItem> GatherChildren(ITable table)
		{
			IEnumerable<ITreeItem> enumerable = ((table.TableGroups != null && table.TableGroups.Count > 0) ? table.TableGroups.Select((ITableGroup group) => new GroupImpl(group)) : GatherDetailRows(table.Details));
			return GatherRows(table.Header).Concat(enumerable).Concat(GatherRows(table.Footer));
		}

		private static IEnumerable<ITreeItem> GatherRows(IEnumerable<ITableRow> rows)
		{
			if (rows != null)
			{
				return rows.Select((ITableRow row) => new RowImpl(row));
			}
			return Enumerable.Empty<ITreeItem>();
		}

		private static IEnumerable<ITreeItem> GatherDetailRows(IEnumerable<ITableDetail> details)
		{
			// Rows from all details are flattened in order; for example, details holding two rows
			// and one row give three RowImpl nodes.
			return details.SelectMany((ITableDetail detail) => detail.Rows, (ITableDetail detail, ITableRow row) => new RowImpl(row));
		}
	}
}
