/*
 * Maps report components onto render-tree nodes and resolves their children. The ToRenderTreeItem
 * overloads wrap items in node classes from this file or from the table, tablix and matrix
 * helpers. Children then expands a node, asking ITreeNode2 nodes directly and sending other nodes,
 * by the runtime type of their Item, to the matching per-component gatherer. The gatherers build
 * their results with LINQ operators, so child nodes are created only when a sequence is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class RenderTreeExtensions
	{
		/// <summary>
		/// Leaf wrapper without GetChildren; Children inspects its Item's type to decide whether it
		/// has children after all.
		/// </summary>
		private sealed class ReportItemNode : ITreeItem
		{
			private readonly IReportItem reportItem;

			public ReportItemNode(IReportItem item)
			{
				reportItem = item;
			}

			public object Item => reportItem;
		}

		internal sealed class ContainerNode : ITreeNode2, ITreeItem
		{
			private readonly IReportItemContainer container;

			public ContainerNode(IReportItemContainer itemContainer)
			{
				container = itemContainer;
			}

			public object Item => container;

			public IEnumerable<ITreeItem> GetChildren()
			{
				return GatherContainerChildren(container);
			}
		}

		public static ITreeItem ToRenderTreeItem(this IReportItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// Custom items are unwrapped so the node's Item is the original report item, and
			// Children's type checks see that item instead of the wrapper.
			if (item is CustomReportItemWrapper wrapper)
			{
				item = wrapper.OriginalReportItem;
			}
			return new ReportItemNode(item);
		}

		public static ITreeItem ToRenderTreeItem(this IReportItemContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			return new ContainerNode(container);
		}

		public static ITreeItem ToRenderTreeItem(this IDocumentMapItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// The casts are tried in this order and the first match wins, so an item implementing
			// several of these interfaces gets the earliest node type. An item matching none
			// yields null, which Children treats as having no children.
			ITableGroup group = item as ITableGroup;
			if (group != null)
			{
				return new TableChildren.GroupImpl(group);
			}
			ITablixMember member = item as ITablixMember;
			if (member != null)
			{
				return new TablixChildren.Member(member);
			}
			IListContent listContent = item as IListContent;
			if (listContent != null)
			{
				return new ContainerNode(listContent);
			}
			IReportItem reportItem = item as IReportItem;
			if (reportItem != null)
			{
				return new ReportItemNode(reportItem);
			}
			ITableRow row = item as ITableRow;
			if (row != null)
			{
				return new TableChildren.RowImpl(row);
			}
			return null;
		}

		public static ITreeItem ToRenderTreeItem(this IMatrixMember member, IMatrix matrix, bool isColumn)
		{
			if (member == null)
			{
				throw new ArgumentNullException("member");
			}
			if (matrix == null)
			{
				throw new ArgumentNullException("matrix");
			}
			if (!isColumn)
			{
				return new MatrixChildren.MatrixRowMember(matrix, member);
			}
			return new MatrixChildren.MatrixColumnMember(matrix, member);
		}

		public static IEnumerable<ITreeItem> Children(this ITreeItem treeItem)
		{
			if (treeItem == null)
			{
				return Enumerable.Empty<ITreeItem>();
			}
			// Nodes that know their own children answer directly; only other nodes, such as
			// ReportItemNode, reach the type checks below.
			if (treeItem is ITreeNode2 treeNode)
			{
				return treeNode.GetChildren();
			}
			object item = treeItem.Item;
			if (item is ITextItem || item is IImage)
			{
				return Enumerable.Empty<ITreeItem>();
			}
			if (item is ITocList)
			{
				return Enumerable.Empty<ITreeItem>();
			}
			if (item is IList list)
			{
				return from content in list.Contents
					select new ContainerNode(content);
			}
			if (item is ITable table)
			{
				return TableChildren.GatherChildren(table);
			}
			if (item is IMatrix matrix)
			{
				return MatrixChildren.GatherChildren(matrix);
			}
			if (item is ITablix tablix)
			{
				return TablixChildren.GatherChildren(tablix);
			}
			if (item is IBandedList bandedList)
			{
				return BandedListChildren.GatherChildren(bandedList);
			}
			if (item is IFixedPage fixedPage)
			{
				return FixedPageChildren.GatherChildren(fixedPage);
			}
			// A subreport that failed or has no report contributes nothing; otherwise the body
			// items of each section are listed section by section, sorted by Top within each
			// section.
			if (item is ISubreport subreport)
			{
				if (!subreport.ProcessedWithError && subreport.Report != null)
				{
					return ((ReportBase)subreport.Report).ReportSections.SelectMany((ReportSectionBase section) => from reportItem in section.Body.ReportItems
						orderby reportItem.Top
						select ToRenderTreeItem(reportItem));
				}
				return Enumerable.Empty<ITreeItem>();
			}
			// The specific component types are tested first, so a type that also implements
			// IReportItemContainer still gets its specialized gathering; this generic case must
			// stay last.
			if (item is IReportItemContainer container)
			{
				return GatherContainerChildren(container);
			}
			return Enumerable.Empty<ITreeItem>();
		}

		private static IEnumerable<ITreeItem> GatherContainerChildren(IReportItemContainer container)
		{
			if (container != null && container.ReportItems != null)
			{
				// Items are sorted top to bottom by Top in twips; OrderBy is stable, so items with
				// equal Top keep their collection order.
				return from reportItem in container.ReportItems
					orderby reportItem.Top.ToTwips()
					select reportItem.ToRenderTreeItem();
			}
			return Enumerable.Empty<ITreeItem>();
		}

		/// <summary>
		/// Returns zero or one node, letting callers concatenate an optional header or footer
		/// without a null check.
		/// </summary>
		internal static IEnumerable<ITreeItem> WrapContainer(IReportItemContainer container)
		{
			if (container != null)
			{
				return new ITreeItem[1]
				{
					new ContainerNode(container)
				};
			}
			return Enumerable.Empty<ITreeItem>();
		}
	}
}
