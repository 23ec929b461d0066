/*
 * Builds render-tree children for a matrix: the corner item if present, then one node per
 * top-level column member, then one per top-level row member. Each member node lists its own
 * report item first, when it has one, followed by its child members. Cell contents are reached
 * only through leaf row members, so column member nodes never yield cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class MatrixChildren
	{
		public sealed class MatrixColumnMember : ITreeNode2, ITreeItem
		{
			private readonly IMatrix _matrix;

			private readonly IMatrixMember _member;

			public MatrixColumnMember(IMatrix matrix, IMatrixMember member)
			{
				_matrix = matrix;
				_member = member;
			}

			public object Item => _member;

			public IEnumerable<ITreeItem> GetChildren()
			{
				IEnumerable<ITreeItem> enumerable = Enumerable.Empty<ITreeItem>();
				if (_member.Children != null && _member.Children.Count > 0)
				{
					enumerable = _member.Children.Select((IMatrixMember child) => new MatrixColumnMember(_matrix, child));
				}
				if (_member.ReportItem == null)
				{
					return enumerable;
				}
				return new ITreeItem[1]
				{
					((IReportItem)_member.ReportItem).ToRenderTreeItem()
				}.Concat(enumerable);
			}
		}

		public sealed class MatrixRowMember : ITreeNode2, ITreeItem
		{
			private readonly IMatrix _matrix;

			private readonly IMatrixMember _member;

			public MatrixRowMember(IMatrix matrix, IMatrixMember member)
			{
				_matrix = matrix;
				_member = member;
			}

			public object Item => _member;

			public IEnumerable<ITreeItem> GetChildren()
			{
				// A row member without children is a leaf and yields one container per matrix
				// column from its own cell row; for example, MemberCellIndex 2 with ColumnCount 3
				// yields cells [2,0], [2,1] and [2,2]. A member with children takes nothing from
				// the cell collection itself.
				IEnumerable<ITreeItem> enumerable = ((_member.Children != null && _member.Children.Count > 0) ? _member.Children.Select((IMatrixMember child) => new MatrixRowMember(_matrix, child)) : from column in Enumerable.Range(0, _matrix.CellCollection.ColumnCount)
					select ((IReportItemContainer)_matrix.CellCollection[_member.MemberCellIndex, column]).ToRenderTreeItem());
				if (_member.ReportItem == null)
				{
					return enumerable;
				}
				return new ITreeItem[1]
				{
					((IReportItem)_member.ReportItem).ToRenderTreeItem()
				}.Concat(enumerable);
			}
		}

		public static IEnumerable<ITreeItem> GatherChildren(IMatrix matrix)
		{
			IEnumerable<ITreeItem> second = matrix.ColumnMemberCollection.Select((IMatrixMember member) => new MatrixColumnMember(matrix, member));
			IEnumerable<ITreeItem> second2 = matrix.RowMemberCollection.Select((IMatrixMember member) => new MatrixRowMember(matrix, member));
			IEnumerable<ITreeItem> enumerable = second.Concat(second2);
			// A null corner is skipped here instead of being passed to ToRenderTreeItem, which
			// throws on null.
			if (matrix.Corner == null)
			{
				return enumerable;
			}
			return new ITreeItem[1]
			{
				matrix.Corner.ToRenderTreeItem()
			}.Concat(enumerable);
		}
	}
}
