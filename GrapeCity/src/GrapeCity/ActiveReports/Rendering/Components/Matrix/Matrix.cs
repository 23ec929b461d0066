/*
 * Builds the render-time view of a page-report matrix. Construction looks up the internal layout
 * for the definition, pairs each hierarchy node with its data scope to build the row and column
 * member trees, gathers their leaf members and keeps the layout body. The cell collection reads
 * those leaves and the body only when a cell is requested, so Init has to finish before any cell
 * is read. Sizes, groupings and the corner item are derived from the report definition the first
 * time they are read.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using GrapeCity.Enterprise.Data.DataEngine;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Matrix
{
	internal sealed class Matrix : DataRegionBase2, IMatrix
	{
		private IList<Length> _cellWidths;

		private IList<Length> _cellHeights;

		private IList<MatrixGroupingDefinition> _rowGroupings;

		private IList<MatrixGroupingDefinition> _columnGroupings;

		public Matrix(IReportItemProgram<ReportItem> def, TablixScope data) : base(def, data)
		{
			Init(data);
		}

		public TablixScope Data => (TablixScope)DataScope;

		public ActiveReports.PageReportModel.Matrix MatrixDefinition => (ActiveReports.PageReportModel.Matrix)ReportItemDefinition;

		public IItemCollection<IMatrixMember> RowMemberCollection { get; private set; }

		public IItemCollection<IMatrixMember> ColumnMemberCollection { get; private set; }

		public IMatrixCellCollection CellCollection { get; private set; }

		public IMatrixCellCollection DataCells { get; private set; }

		/// <summary>
		/// Keyed by each leaf's DataMemberId rather than by position; CellRows is the number of
		/// entries.
		/// </summary>
		public IDictionary<int, MatrixMember> RowLeafs { get; private set; }

		public IList<MatrixMember> ColumnLeafs { get; private set; }

		public int CellRows => RowLeafs.Count;

		public int CellColumns => ColumnLeafs.Count;

		public IList<Length> CellWidths
		{
			get
			{
				// The first read builds a read-only list of the body's column widths and caches
				// it. Later reads return that same list, so a change to Body afterwards is not
				// picked up.
				IList<Length> obj = _cellWidths ?? (_cellWidths = Body.Columns.Select((MatrixBody.Column a) => a.Width).ToList().AsReadOnly());
				return obj;
			}
		}

		public IList<Length> CellHeights
		{
			get
			{
				IList<Length> obj = _cellHeights ?? (_cellHeights = Body.Rows.Select((MatrixRow a) => a.Height).ToList().AsReadOnly());
				return obj;
			}
		}

		public IList<MatrixGroupingDefinition> RowGroupings
		{
			get
			{
				// Yields one entry per row grouping. hasStatic is true only when StaticRows exists
				// and has at least one item, and hasTotal is true when the dynamic rows define a
				// Subtotal. Row groupings carry their Width, while column groupings below carry
				// their Height.
				IList<MatrixGroupingDefinition> obj = _rowGroupings ?? (_rowGroupings = (from g in MatrixDefinition.RowGroupings
					let hasStatic = g.StaticRows != null && g.StaticRows.Count > 0
					let hasTotal = g.DynamicRows.Subtotal != null
					let toggleItemName = g.DynamicRows.Visibility.ToggleItem
					select new MatrixGroupingDefinition(g.Width, hasStatic, hasTotal, toggleItemName)).ToList().AsReadOnly());
				return obj;
			}
		}

		public IList<MatrixGroupingDefinition> ColumnGroupings
		{
			get
			{
				IList<MatrixGroupingDefinition> obj = _columnGroupings ?? (_columnGroupings = (from g in MatrixDefinition.ColumnGroupings
					let hasStatic = g.StaticColumns != null && g.StaticColumns.Count > 0
					let hasTotal = g.DynamicColumns.Subtotal != null
					let toggleItemName = g.DynamicColumns.Visibility.ToggleItem
					select new MatrixGroupingDefinition(g.Height, hasStatic, hasTotal, toggleItemName)).ToList().AsReadOnly());
				return obj;
			}
		}

		public int Rows => MatrixDefinition.MatrixRows.Count;

		public int Columns => MatrixDefinition.MatrixColumns.Count;

		public int CellsBeforeRowHeaders => MatrixDefinition.GroupsBeforeRowHeaders;

		public int GroupsBeforeRowHeaders => MatrixDefinition.GroupsBeforeRowHeaders;

		public IReportItem Corner
		{
			get
			{
				GrapeCity.ActiveReports.PageReportModel.Corner corner = MatrixDefinition.Corner;
				// When the corner has no items the result is null. Otherwise only the first item
				// is used, and it is created again on every read, bound to the corner's data
				// scope.
				if (corner.ReportItems.Count == 0)
				{
					return null;
				}
				ReportItem item = corner.ReportItems[0];
				return RenderingContext.CreateReportItem(item, Data.Corner);
			}
		}

		public LayoutDirection LayoutDirection => MatrixDefinition.LayoutDirection;

		public MatrixBody Body { get; private set; }

		private void Init(TablixScope data)
		{
			// Construction stops with InvalidDefinitionException when no internal layout is found
			// for the definition.
			MatrixLayout matrixDef = MatrixNode.GetMatrixDef(MatrixDefinition, RomUtils.GetReportFrodalteVik(MatrixDefinition));
			if (matrixDef == null)
			{
				throw new InvalidDefinitionException("Not found the internal definition.");
			}
			RowMemberCollection = CreateMembers(matrixDef.RowHierarchy, data.RowMembers).ToItemCollection();
			ColumnMemberCollection = CreateMembers(matrixDef.ColumnHierarchy, data.ColumnMembers).ToItemCollection();
			// Leaves are collected only after both member collections exist, because the walk
			// follows IsLeaf and Children on those trees.
			RowLeafs = CollectRowLeafs(RowMemberCollection);
			ColumnLeafs = CollectLeafs(ColumnMemberCollection);
			Body = matrixDef.Body;
			// The collection keeps only a reference to this matrix and reads the leaves and Body
			// on each access; DataCells is the same instance.
			CellCollection = new GrapeCity.ActiveReports.Core.Rendering.Internal.MatrixCellCollection(this);
			DataCells = CellCollection;
		}

		private static IList<MatrixMember> CollectLeafs(IEnumerable<IMatrixMember> members)
		{
			return (from leaf in members.Cast<MatrixMember>().CollectLeafNodes((MatrixMember member) => member.IsLeaf, (MatrixMember member) => member.Children.Cast<MatrixMember>(), false)
				select leaf).ToList();
		}

		private static IDictionary<int, MatrixMember> CollectRowLeafs(IEnumerable<IMatrixMember> members)
		{
			// ToDictionary throws ArgumentException if two row leaves share a DataMemberId.
			return (from leaf in members.Cast<MatrixMember>().CollectLeafNodes((MatrixMember member) => member.IsLeaf, (MatrixMember member) => member.Children.Cast<MatrixMember>(), true)
				select leaf).ToDictionary((MatrixMember member) => member.DataMemberId);
		}

		private IEnumerable<IMatrixMember> CreateMembers(IEnumerable<MatrixNode> nodes, IEnumerable<TablixMemberScope> scopes, IMatrixMember parentMember = null)
		{
			// The parent is copied into a local so the lambda below captures it.
			IMatrixMember parent = parentMember;
			// ZipEx pairs each node with a scope. Each pair produces an array of members, and
			// these are flattened in order into one sequence.
			return (from member in nodes.ZipEx(scopes, (MatrixNode node, TablixMemberScope scope) => CreateMember(node, scope, parent).ToArray()).SelectMany((IMatrixMember[] members) => members)
				select member).AsEnumerable();
		}

		private IEnumerable<IMatrixMember> CreateMember(MatrixNode def, TablixMemberScope data, IMatrixMember parent)
		{
			// A collection scope yields one member per data member, all sharing the same node
			// definition; each member's child factory uses that data member's own Members. For
			// example, a scope holding 3 data members gives 3 siblings. Any other scope gives a
			// single member whose children come from the scope's Members.
			if (data.IsCollection)
			{
				return from dataMember in data.Members
					select new MatrixMember(this, def, dataMember, parent, (MatrixMember member) => CreateMembers(def.Children, dataMember.Members, member));
			}
			return new MatrixMember[1]
			{
				new MatrixMember(this, def, data, parent, (MatrixMember member) => CreateMembers(def.Children, data.Members, member))
			};
		}
	}
}
