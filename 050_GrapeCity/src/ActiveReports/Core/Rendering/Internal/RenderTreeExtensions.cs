/*
 * Builds a lazily enumerated tree over report objects: wrapper nodes implement ITreeItem, and
 * those that can list their own children also implement ITreeNode. The ToRenderTreeItem overloads
 * pick a wrapper for a report item, container, document map item or matrix member. Children first
 * asks an ITreeNode for its children; otherwise it tests the wrapped object's runtime type and
 * sends it to the nested helper for that layout (table, matrix, tablix, banded list, fixed page)
 * or to the subreport and generic-container paths. The helpers build header, then groups or
 * details, then footer sequences, and recurse through nested groups and members. Every result is a
 * deferred LINQ sequence, so the report model is read only when a caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using IReportItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class RenderTreeExtensions
	{
		#region Wrappers

		/// <summary>
		/// Returns a wrapper <see cref="ITreeItem"/> over a specified report item.
		/// If the report item is a custom report item adapter, wraps its original report item.
		/// </summary>
		/// <param name="item">Report item from a report.</param>
		/// <returns>Render tree item.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="item"/> is <c>null</c>.</exception>
		public static ITreeItem ToRenderTreeItem(this IReportItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			// Unwrapping means Item exposes the original report item rather than the adapter, so
			// the type tests in Children see the real kind of item.
			var adapter = item as CustomReportItemAdapter;
			if (adapter != null)
			{
				item = adapter.OriginalReportItem;
			}

			return new ReportItemNode(item);
		}

		/// <summary>
		/// Returns a wrapper <see cref="ITreeItem"/> over <see cref="IReportItemContainer"/>.
		/// </summary>
		/// <param name="container">The report item container.</param>
		/// <returns>Render tree item.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="container"/> is <c>null</c>.</exception>
		public static ITreeItem ToRenderTreeItem(this IReportItemContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			return new ReportItemContainerNode(container);
		}

		/// <summary>
		/// Returns a wrapper <see cref="ITreeItem"/> over <see cref="IDocumentMapItem"/>.
		/// If the map item is a table group, a tablix member, a list content, a report item or a table row, returns the corresponding wrapper.
		/// </summary>
		/// <param name="item">The document map item.</param>
		/// <returns>Render tree item.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="item"/> is <c>null</c>.</exception>
		public static ITreeItem ToRenderTreeItem(this IDocumentMapItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			// The tests run in order and the first match wins, so an object implementing several
			// of these interfaces gets the wrapper of the earliest one.
			var tableGroup = item as ITableGroup;
			if (tableGroup != null)
			{
				return new TableNodes.GroupImpl(tableGroup);
			}

			var member = item as ITablixMember;
			if (member != null)
			{
				return new TablixNodes.Member(member);
			}

			var listContent = item as IListContent;
			if (listContent != null)
			{
				return new ReportItemContainerNode(listContent);
			}

			var reportItem = item as IReportItem;
			if (reportItem != null)
			{
				return new ReportItemNode(reportItem);
			}

			var row = item as ITableRow;
			if (row != null)
			{
				return new TableNodes.RowImpl(row);
			}
			
			// An unrecognised map item yields null rather than an exception; Children(null)
			// returns an empty sequence, so passing this result straight to Children is tolerated.
			return null;
		}

		public static ITreeItem ToRenderTreeItem(this IMatrixMember member, IMatrix matrix, bool isColumn)
		{
			if (member == null)
			{
				throw new ArgumentNullException(nameof(member));
			}

			if (matrix == null)
			{
				throw new ArgumentNullException(nameof(matrix));
			}

			// Column members recurse only into column members, while row members expand into
			// matrix cells at their leaves, so the flag decides which expansion the node will use.
			return isColumn ? (ITreeItem) new MatrixNodes.MatrixColumnMember(matrix, member) : new MatrixNodes.MatrixRowMember(matrix, member);
		}
		#endregion

		#region GetChildren
		/// <summary>
		/// Returns children of a render tree node.
		/// If an item is a container item, gathers children of the node.
		/// If an item is an instance of <see cref="ITextItem"/> or <see cref="IImage"/>, returns <see cref="Enumerable"/> empty.
		/// </summary>
		/// <param name="item">Render tree item.</param>
		/// <returns>Collection of children report items.</returns>
		public static IEnumerable<ITreeItem> Children(this ITreeItem item)
		{
			// A null item gives no children instead of throwing, which keeps a null returned by
			// the document-map overload harmless.
			if (item == null)
			{
				return Enumerable.Empty<ITreeItem>();
			}

			// item with children
			var withChildrenItem = item as ITreeNode;
			if (withChildrenItem != null)
			{
				return withChildrenItem.GetChildren();
			}

			// Item is typed as object, so each branch narrows it with a cast; text items, images
			// and tables of contents are leaves.
			var reportItem = item.Item;
			if (reportItem is ITextItem || reportItem is IImage)
			{
				return Enumerable.Empty<ITreeItem>();
			}

			// table of contents has no children
			if (reportItem is ITocList)
			{
				return Enumerable.Empty<ITreeItem>();	
			}

			var list = reportItem as IList;
			if (list != null)
			{
				// Each list content becomes a container node whose own children are ordered by
				// their Top position.
				return list.Contents.Select(it => (ITreeItem)new ReportItemContainerNode(it));
			}

			var table = reportItem as ITable;
			if (table != null)
			{
				return TableNodes.GatherChildren(table);
			}

			var matrix = reportItem as IMatrix;
			if (matrix != null)
			{
				return MatrixNodes.GatherChildren(matrix);
			}

			var tablix = reportItem as ITablix;
			if (tablix != null)
			{
				return TablixNodes.GatherChildren(tablix);
			}

			var bandedList = reportItem as IBandedList;
			if (bandedList != null)
			{
				return BandedListNodes.GatherChildren(bandedList);
			}
			
			// pages of fixed page and their children
			var fixedPage = reportItem as IFixedPage;
			if (fixedPage != null)
			{
				return FixedPageNodes.GatherChildren(fixedPage);
			}

			var subreport = reportItem as ISubreport;
			if (subreport != null)
			{
				// A subreport contributes nothing if it failed to process or has no report;
				// otherwise its children are the body items of each visible section, section after
				// section.
				return (!subreport.ProcessedWithError && subreport.Report != null) ?
					((ReportBase)subreport.Report).VisibleReportSections.SelectMany(GatherSectionChildren) :
					Enumerable.Empty<ITreeItem>();
				
			}

			// any other IReportItemContainer (section, etc.)
			var container = reportItem as IReportItemContainer;
			if (container != null)
			{
				return GatherChildrenOfContainer(container);
			}

			return Enumerable.Empty<ITreeItem>();
		}

		/// <summary>
		/// Items are ordered top to bottom by Top converted to twips; OrderBy is stable, so items
		/// with equal Top keep their collection order. A null container or a null ReportItems
		/// collection gives an empty sequence.
		/// </summary>
		private static IEnumerable<ITreeItem> GatherChildrenOfContainer(IReportItemContainer container)
		{
			if (container != null)
			{
				if (container.ReportItems != null)
				{
					return container.ReportItems
						.OrderBy(it => it.Top.ToTwips())
						.Select(it => it.ToRenderTreeItem());
				}
			}

			return Enumerable.Empty<ITreeItem>();
		}

		/// <summary>
		/// Unlike GatherChildrenOfContainer, this wraps the container itself as a single child, so
		/// a band shows up as one node whose items appear a level lower. A null band contributes
		/// nothing.
		/// </summary>
		private static IEnumerable<ITreeItem> GatherChildrenOfReportItem(IReportItemContainer container)
		{
			if (container != null)
			{
				return new ITreeItem[] { new ReportItemContainerNode(container) };
			}

			return Enumerable.Empty<ITreeItem>();
		}
		#endregion

		#region Implementations
		/// <summary>
		/// An implementation wrapper for <see cref="IReportItem"/>.
		/// </summary>
		private sealed class ReportItemNode : ITreeItem
		{
			private readonly IReportItem _item;

			/// <summary>
			/// Create a wrapper for <see cref="IReportItem"/>.
			/// This item has no children.
			/// </summary>
			/// <param name="item">The report item.</param>
			public ReportItemNode(IReportItem item)
			{
				// No null check here: the public overloads reject null, and the document-map path
				// creates this node only after a successful cast.
				_item = item;
			}

			/// <summary>
			/// Implements <see cref="ITreeItem"/>.
			/// </summary>
			public object Item
			{
				get { return _item; }
			}
		}

		/// <summary>
		/// An implementation wrapper for an <see cref="IReportItemContainer"/>.
		/// </summary>
		private sealed class ReportItemContainerNode : ITreeNode, ITreeItem
		{
			private readonly IReportItemContainer _item;
			
			/// <summary>
			/// Create a wrapper for an <see cref="IReportItemContainer"/>.
			/// This item have children report items.
			/// </summary>
			/// <param name="item">The report item container.</param>
			public ReportItemContainerNode(IReportItemContainer item)
			{
				_item = item;
			}

			/// <summary>
			/// Implements <see cref="ITreeItem"/>.
			/// </summary>
			public object Item
			{
				get { return _item; }
			}

			/// <summary>
			/// Implements <see cref="ITreeNode"/>.
			/// </summary>
			/// <returns>Collection of render tree items.</returns>
			public IEnumerable<ITreeItem> GetChildren()
			{
				// Children of a container are its report items ordered by Top, through the shared
				// helper.
				return GatherChildrenOfContainer(_item);
			}
		}

		#region TablixImpl

		#region TablixFactoryMethods
		private static class TablixNodes
		{
			/// <summary>
			/// Children come in a fixed order: corner cell items, then body cell items row by row,
			/// then column hierarchy members, then row hierarchy members. Without a corner, that
			/// part is empty.
			/// </summary>
			public static IEnumerable<ITreeItem> GatherChildren(ITablix tablix)
			{
				var corner = (tablix.Corner == null)
					? Enumerable.Empty<ICellContents>()
					: tablix.Corner.RowCollection.SelectMany(it => it.CellCollection).Select(it => it.CellContents);

				var cells =
					tablix.Body.RowCollection.SelectMany(it => it.Cells).Select(it => it.CellContents);

				var columns =
					tablix.ColumnHierarchy.MemberCollection.Select(it => (ITreeItem)new Member(it)); 

				var rows =
					tablix.RowHierarchy.MemberCollection.Select(it => (ITreeItem)new Member(it));
				
				// Null cell contents are filtered out before ReportItem is read, so empty cells
				// produce no node.
				return corner.Concat(cells).Where(it => it != null).Select(it => it.ReportItem.ToRenderTreeItem()).Concat(columns).Concat(rows);
			}

			public class Member : ITreeNode, ITreeItem
			{
				private readonly ITablixMember _member;

				public Member(ITablixMember member)
				{
					_member = member;
				}

				public object Item
				{
					get { return _member; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// Because the method is an iterator, this check runs on the first enumeration,
					// not when GetChildren is called.
					if (_member.Children == null || !_member.Children.Any())
					{
						yield break;
					}
					foreach (var child in _member.Children.Select(m => new Member(m)))
					{
						yield return child;
					}
				}
			}
		}
		#endregion

		#region Table & Group & Match
		private static class TableNodes
		{
			public static IEnumerable<ITreeItem> GatherChildren(ITable table)
			{
				// When the table has groups, detail rows are reached through the groups; only an
				// ungrouped table lists its detail rows directly. In both cases the header rows
				// come first and the footer rows last.
				var detailItems = table.TableGroups != null && table.TableGroups.Count > 0 ?
					table.TableGroups.Select(it => (ITreeItem)new GroupImpl(it)) :
					GatherTableDetailRows(table.Details);

				return ConvertTableRowsToRenderTreeItems(table.Header)
					.Concat(detailItems)
					.Concat(ConvertTableRowsToRenderTreeItems(table.Footer));
			}

			private static IEnumerable<ITreeItem> ConvertTableRowsToRenderTreeItems(IEnumerable<ITableRow> rows)
			{
				if (rows != null)
				{
					return rows.Select(it => (ITreeItem)new RowImpl(it));
				}

				return Enumerable.Empty<ITreeItem>();
			}

			private static IEnumerable<ITreeItem> GatherTableDetailRows(IEnumerable<ITableDetail> details)
			{
				// Flattens every row of every detail block in order; for example, two detail
				// blocks with 2 and 1 rows give three RowImpl nodes.
				return
					details
						.SelectMany(it => it.Rows, (detail, row) => new RowImpl(row))
						.Cast<ITreeItem>();
			}

			public class RowImpl : ITreeNode, ITreeItem
			{
				private readonly ITableRow _row;
				public RowImpl(ITableRow row)
				{
					_row = row;
				}

				public object Item
				{
					get { return _row; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// A row's children are the report items of its cells, cell by cell, keeping
					// each cell's item order.
					return _row.Cells.SelectMany(cell => cell.ReportItems, (cell, it) => it.ToRenderTreeItem());
				}
			}

			public class GroupImpl : ITreeNode, ITreeItem
			{
				private readonly ITableGroup _group;

				public GroupImpl(ITableGroup tableGroup)
				{
					_group = tableGroup;
				}

				public object Item
				{
					get { return _group; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// Same rule as the table: subgroups, when present, take the place of detail
					// rows, between this group's header and footer rows.
					var details = _group.SubGroups != null && _group.SubGroups.Count > 0 ?
						_group.SubGroups.Select(g => (ITreeItem)new GroupImpl(g)) :
						GatherTableDetailRows(_group.Details);

					return ConvertTableRowsToRenderTreeItems(_group.Header)
						.Concat(details)
						.Concat(ConvertTableRowsToRenderTreeItems(_group.Footer));
				}
			}
		}
		#endregion

		#region Matrix
		private static class MatrixNodes
		{
			/// <summary>
			/// The corner, when present, comes first, then every column header member, then every
			/// row header member.
			/// </summary>
			public static IEnumerable<ITreeItem> GatherChildren(IMatrix matrix)
			{
				var columnHeaders = matrix.ColumnMemberCollection.Select(it => (ITreeItem)new MatrixColumnMember(matrix, it));
				var rowHeaders = matrix.RowMemberCollection.Select(it => (ITreeItem)new MatrixRowMember(matrix, it));
				var headers = columnHeaders.Concat(rowHeaders);

				return matrix.Corner == null ? headers : new[] {matrix.Corner.ToRenderTreeItem()}.Concat(headers);
			}

			public sealed class MatrixColumnMember : ITreeNode, ITreeItem
			{
				private readonly IMatrix _matrix;
				private readonly IMatrixMember _member;

				public MatrixColumnMember(IMatrix matrix, IMatrixMember member)
				{
					_matrix = matrix;
					_member = member;
				}

				public object Item
				{
					get { return _member; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					var children = Enumerable.Empty<ITreeItem>();
					if (_member.Children != null && _member.Children.Count > 0)
					{
						// A column member recurses only into column members; a leaf column member
						// contributes just its own header item.
						children = _member.Children.Select(m => (ITreeItem)new MatrixColumnMember(_matrix, m));
					}

					// The member's header report item, if any, precedes its nested members.
					return _member.ReportItem == null ? children : new[] { _member.ReportItem.ToRenderTreeItem() }.Concat(children);
				}
			}

			public sealed class MatrixRowMember : ITreeNode, ITreeItem
			{
				private readonly IMatrix _matrix;
				private readonly IMatrixMember _member;

				public MatrixRowMember(IMatrix matrix, IMatrixMember member)
				{
					_matrix = matrix;
					_member = member;
				}

				public object Item
				{
					get { return _member; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// A leaf row member expands into one node per matrix column, taken from the
					// cell row at MemberCellIndex. For example, with ColumnCount 3 and
					// MemberCellIndex 1 the children are the cells at [1,0], [1,1] and [1,2], each
					// treated as a container.
					var children = (_member.Children != null && _member.Children.Count > 0)
						? _member.Children.Select(m => (ITreeItem)new MatrixRowMember(_matrix, m))
						: Enumerable.Range(0, _matrix.CellCollection.ColumnCount).Select(i => ((IReportItemContainer)_matrix.CellCollection[_member.MemberCellIndex, i]).ToRenderTreeItem());

					// As with column members, the header item comes before the subrows or cells.
					return _member.ReportItem == null ? children : new[] { _member.ReportItem.ToRenderTreeItem() }.Concat(children);
				}
			}
		}
		#endregion

		#region BandedList
		private static class BandedListNodes
		{
			public static IEnumerable<ITreeItem> GatherChildren(IBandedList list)
			{
				// Groups, when present, replace the detail bands, so a grouped banded list reaches
				// its details through BandedListGroupNode.
				var details = (list.Groups != null && list.Groups.Count > 0) ?
					list.Groups.Select(it => (ITreeItem)new BandedListGroupNode(it)) :
					GatherChildrenOfBands(list.Details);

				// The list header and footer each become one container node placed around the
				// details.
				return GatherChildrenOfReportItem(list.Header).Concat(details).Concat(GatherChildrenOfReportItem(list.Footer));
			}

			private static IEnumerable<ITreeItem> GatherChildrenOfBands(IEnumerable<IBand> details)
			{
				if (details != null)
				{
					// Each detail band becomes a container node; its items are then ordered by
					// Top.
					return details.Select(it => (ITreeItem)new ReportItemContainerNode(it));
				}

				return Enumerable.Empty<ITreeItem>();
			}

			internal class BandedListGroupNode : ITreeNode, ITreeItem
			{
				private readonly IBandedListGroup groupImpl;

				public BandedListGroupNode(IBandedListGroup listGroup)
				{
					groupImpl = listGroup;
				}
				public object Item
				{
					get { return groupImpl; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// Subgroups, when present, take the place of detail bands, mirroring the
					// list-level rule.
					var details = groupImpl.SubGroups != null && groupImpl.SubGroups.Count > 0 ?
						groupImpl.SubGroups.Select(it => (ITreeItem)new BandedListGroupNode(it)) :
						GatherChildrenOfBands(groupImpl.Details);

					// The group header and footer each become a single node wrapping that band.
					return GatherChildrenOfReportItem(groupImpl.GroupHeader)
						.Concat(details)
						.Concat(GatherChildrenOfReportItem(groupImpl.GroupFooter));
				}
			}
		}
		#endregion

		#region FixedPage
		private static class FixedPageNodes
		{
			public static IEnumerable<ITreeItem> GatherChildren(IFixedPage fixedPage)
			{
				// Each content block of the fixed page becomes a node; its pages are only expanded
				// when that node's children are enumerated.
				return fixedPage.Contents.Select(it => (ITreeItem)new FixedPageContentNode(it));
			}

			internal class FixedPageContentNode : ITreeNode, ITreeItem
			{
				private readonly IFixedPageContent _contentImpl;

				public FixedPageContentNode(IFixedPageContent content)
				{
					_contentImpl = content;
				}

				public object Item
				{
					get { return _contentImpl; }
				}

				public IEnumerable<ITreeItem> GetChildren()
				{
					// Hidden pages are skipped, and the report items of the remaining pages are
					// flattened into one sequence in page order.
					return _contentImpl.Pages
						.Where(it => !it.Hidden)
						.SelectMany(it => it.ReportItems, (p, it) => it.ToRenderTreeItem());
				}
			}
		}
		#endregion
		#endregion

		#region Utils

		/// <summary>
		/// Orders a section's body items by their Top value and wraps each one; the subreport
		/// branch of Children uses it to concatenate the visible sections.
		/// </summary>
		private static IEnumerable<ITreeItem> GatherSectionChildren(ReportSectionBase section)
		{
			return section
				.Body
				.ReportItems
				.OrderBy(it => it.Top)
				.Select(it => it.ToRenderTreeItem());
		}

		#endregion
		#endregion
	}
}
