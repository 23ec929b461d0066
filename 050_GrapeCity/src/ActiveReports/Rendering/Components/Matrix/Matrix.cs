/*
 * Builds the rendered form of a matrix data region from its definition and tablix data.
 * Construction pairs the row and column member definitions with their data members to create
 * member trees. It then collects the leaves of those trees (row leaves keyed by data member id,
 * column leaves as a list), takes the body layout and creates the cell collection over this
 * matrix. Cell counts come from the leaves. Cell sizes and grouping descriptions are derived from
 * the body and definition on first read and cached as read-only lists.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using RdlMatrix = GrapeCity.ActiveReports.PageReportModel.Matrix;

namespace GrapeCity.ActiveReports.Rendering.Components.Matrix
{
	internal sealed class Matrix : DataRegion, IMatrix
	{
		private IList<Length> _cellWidths;
		private IList<Length> _cellHeights;
		private IList<MatrixGroupingDefinition> _rowGroupings;
		private IList<MatrixGroupingDefinition> _columnGroupings;

		public Matrix(IReportItemProgram<ReportItem> program, TablixData data)
			: base(program, data)
		{
			Init(data);		
		}

		public TablixData Data => (TablixData)this.DataScope;

		public RdlMatrix MatrixDefinition => (RdlMatrix)this.ReportItemDefinition;

		public IItemCollection<IMatrixMember> RowMemberCollection
		{
			get;
			private set;
		}

		public IItemCollection<IMatrixMember> ColumnMemberCollection
		{
			get;
			private set;
		}

		public IMatrixCellCollection CellCollection
		{
			get;
			private set;
		}

		public IMatrixCellCollection DataCells
		{
			get;
			private set;
		}

		public int CellRows
		{
			get
			{
				return this.RowLeafs.Count;
			}
		}

		public int CellColumns
		{
			get
			{
				return this.ColumnLeafs.Count;
			}
		}

		/// <summary>
		/// Computed on first read and cached, so later reads return the same read-only list.
		/// Heights below follow the same pattern from the body rows.
		/// </summary>
		public IList<Length> CellWidths => _cellWidths ?? (_cellWidths = Body.Columns.Select(col => col.Width).ToList().AsReadOnly());

		public IList<Length> CellHeights => _cellHeights ?? (_cellHeights = Body.Rows.Select(row => row.Height).ToList().AsReadOnly());

		/// <summary>
		/// Each row grouping maps to its width and its toggle item name. It also records whether it
		/// has static rows (false when StaticRows is null or empty, since a null count compares as
		/// false) and whether its dynamic rows have a subtotal. For example, a grouping with two
		/// static rows and no subtotal gives hasStatic true and hasTotal false.
		/// </summary>
		public IList<MatrixGroupingDefinition> RowGroupings => _rowGroupings ?? (_rowGroupings =
			MatrixDefinition.RowGroupings.Select(g => new {g, hasStatic = g.StaticRows?.Count > 0})
				.Select(a => new {a, hasTotal = a.g.DynamicRows.Subtotal != null})
				.Select(a => new {a, toggleItemName = a.a.g.DynamicRows.Visibility.ToggleItem})
				.Select(a => new MatrixGroupingDefinition(a.a.a.g.Width, a.a.a.hasStatic, a.a.hasTotal,
					a.toggleItemName)).
				ToList().AsReadOnly());

		/// <summary>
		/// Mirrors RowGroupings, but takes each column grouping's height and reads subtotal and
		/// toggle item from its dynamic columns.
		/// </summary>
		public IList<MatrixGroupingDefinition> ColumnGroupings => _columnGroupings ?? (_columnGroupings =
			MatrixDefinition.ColumnGroupings.Select(g => new {g, hasStatic = g.StaticColumns?.Count > 0})
				.Select(a => new {a, hasTotal = a.g.DynamicColumns.Subtotal != null})
				.Select(a => new {a, toggleItemName = a.a.g.DynamicColumns.Visibility.ToggleItem})
				.Select(a => new MatrixGroupingDefinition(a.a.a.g.Height, a.a.a.hasStatic, a.a.hasTotal,
					a.toggleItemName)).
				ToList().AsReadOnly());

		public int Rows => MatrixDefinition.MatrixRows.Count;

		public int Columns => MatrixDefinition.MatrixColumns.Count;

		public int CellsBeforeRowHeaders => MatrixDefinition.GroupsBeforeRowHeaders;

		public int GroupsBeforeRowHeaders => MatrixDefinition.GroupsBeforeRowHeaders;

		public IReportItem Corner
		{
			get
			{
				var corner = MatrixDefinition.Corner;
				// A corner with no content yields null. Otherwise only the first report item is
				// rendered, in the corner data scope.
				if (corner.ReportItems.Count == 0)
					return null;
				var reportItem = corner.ReportItems[0] as ReportItem;
				return RenderingContext.CreateReportItem(reportItem, this.Data.Corner);
			}
		}

		public LayoutDirection LayoutDirection => MatrixDefinition.LayoutDirection;

		public IDictionary<int, MatrixMember2> RowLeafs
		{
			get;
			private set;
		}

		public IList<MatrixMember2> ColumnLeafs
		{
			get;
			private set;
		}

		public MatrixLayout Body
		{
			get;
			private set;
		}

		/// <summary>
		/// Order matters here: the member collections must exist before their leaves are collected.
		/// The cell collection is created last, once members, leaves and Body are all set, and
		/// DataCells refers to the same object.
		/// </summary>
		private void Init(TablixData data)
		{
			var def = MatrixMember.GetMatrixDef(this.MatrixDefinition, RomUtils.GetReportFrodalteVik(this.MatrixDefinition));
			RowMemberCollection = CreateMembers(def.RowHierarchy, data.RowMembers).ToItemCollection();
			ColumnMemberCollection = CreateMembers(def.ColumnHierarchy, data.ColumnMembers).ToItemCollection();
			this.RowLeafs = CollectRowLeafs(RowMemberCollection);
			this.ColumnLeafs = CollectLeafs(ColumnMemberCollection);
			this.Body = def.Body;
			this.CellCollection = new MatrixCellCollection(this);
			this.DataCells = this.CellCollection;
		}

		private static IList<MatrixMember2> CollectLeafs(IEnumerable<IMatrixMember> members)
		{
			return members.Cast<MatrixMember2>().CollectLeafNodes(t => t.IsLeaf, t => t.Children.Cast<MatrixMember2>(), false).ToList();
		}

		private static IDictionary<int, MatrixMember2> CollectRowLeafs(IEnumerable<IMatrixMember> members)
		{
			// ToDictionary throws if two row leaves share a DataMemberId, so row leaf ids must be
			// unique.
			return members.Cast<MatrixMember2>().CollectLeafNodes(t => t.IsLeaf, t => t.Children.Cast<MatrixMember2>(), true).ToDictionary(m => m.DataMemberId);
		}

		private IEnumerable<IMatrixMember> CreateMembers(IEnumerable<MatrixMember> members,
			IEnumerable<TablixDataMember> data,
			IMatrixMember parent = null)
		{
			// ZipEx pairs each definition with its data member. ToArray materialises each pair's
			// members before SelectMany flattens them into one sequence.
			return members.ZipEx(data, (d, m) => CreateMember(d, m, parent).ToArray())
				.SelectMany(a => a);
		}

		private IEnumerable<IMatrixMember> CreateMember(MatrixMember def, TablixDataMember data, IMatrixMember parent)
		{
			// A collection data member yields one MatrixMember2 per data instance, all sharing the
			// same definition, while a single member yields exactly one. Each receives a delegate
			// that builds its children from the definition's children and the matching data
			// members, with the new member as their parent.
			if ((data.IsCollection))
			{
				return data.Members.Select(m =>
				{
					return new MatrixMember2(this, def, m, parent, member => CreateMembers(def.Children, m.Members, member));
				});
			}
			else
			{
				return new MatrixMember2[] { new MatrixMember2(this, def, data, parent, member => CreateMembers(def.Children, data.Members, member)) };
			}
		}
	}
}
