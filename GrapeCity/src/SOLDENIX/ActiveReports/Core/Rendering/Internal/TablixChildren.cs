/*
 * Builds render-tree children for a tablix: the report items of the corner cells row by row, then
 * those of the body cells row by row, then one Member node per top-level column member and one per
 * top-level row member. Cells whose contents are null are dropped before conversion.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixChildren
	{
		public class Member : ITreeNode2, ITreeItem
		{
			private readonly ITablixMember _member;

			public Member(ITablixMember member)
			{
				_member = member;
			}

			public object Item => _member;

			public IEnumerable<ITreeItem> GetChildren()
			{
				// A member lists its child members first and its header cell's report item last,
				// the reverse of matrix members, which put their own item first.
				IEnumerable<ITreeItem> enumerable = _member.Children.Select((ITablixMember child) => child.ToRenderTreeItem());
				if (_member.TablixHeader != null)
				{
					enumerable = enumerable.Concat(new ITreeItem[1]
					{
						_member.TablixHeader.CellContents.ReportItem.ToRenderTreeItem()
					});
				}
				return enumerable;
			}
		}

		public static IEnumerable<ITreeItem> GatherChildren(ITablix tablix)
		{
			// A missing corner contributes no cells instead of failing.
			IEnumerable<ICellContents> first = ((tablix.Corner == null) ? Enumerable.Empty<ICellContents>() : from cell in tablix.Corner.RowCollection.SelectMany((ITablixCornerRow row) => row.CellCollection)
				select cell.CellContents);
			IEnumerable<ICellContents> second = tablix.Body.RowCollection.SelectMany((ITablixRow row) => row.Cells).Select((ITablixCell cell) => cell.CellContents);
			IEnumerable<ITreeItem> second2 = tablix.ColumnHierarchy.MemberCollection.Select((ITablixMember member) => new Member(member));
			IEnumerable<ITreeItem> second3 = tablix.RowHierarchy.MemberCollection.Select((ITablixMember member) => new Member(member));
			return first.Concat(second).Where((ICellContents contents) => contents != null).Select((ICellContents contents) => contents.ReportItem.ToRenderTreeItem())
				.Concat(second2)
				.Concat(second3);
		}
	}
}
