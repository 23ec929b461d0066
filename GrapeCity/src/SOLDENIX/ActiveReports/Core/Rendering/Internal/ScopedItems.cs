using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TablixMemberExtensions
    {
        public static bool IsLeaf(this TablixMember tablixMember)
        {
            // A member counts as a leaf when it has a null or an empty child collection.
            return tablixMember.TablixMembers == null || tablixMember.TablixMembers.Count == 0;
        }
    }
	/// <summary>
	/// Rendering counterpart of <see cref="Tablix"/>.
	/// </summary>
	internal sealed class ScopedItems : ITablixBody
	{
		/// <summary>
		/// The source definition for both hierarchies and the body; the column and row collections
		/// are derived from it on demand rather than in the constructor.
		/// </summary>
		private readonly GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix tablixRdl;
		private IItemCollection<ITablixColumn> columnCollection;
		private IItemCollection<ITablixRow> rowCollection;
		private IItemCollection<ScopedItem<ReportItemData>> lazyColumns;

		/// <summary>
		/// Initializes a new instance of <see cref="ScopedItems"/> using <see cref="Tablix"/> as a definition.
		/// </summary>
		/// <param name="tablixDef">Tablix report definition</param>
		public ScopedItems(GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix tablixDef)
		{
			tablixRdl = tablixDef;
		}

		#region Implementation of TablixBody
		/// <summary>
		/// Gets a collection of the columns' definitions.
		/// </summary>
		public IItemCollection<ITablixColumn> ColumnCollection => columnCollection ??= (from col in MyColumns select col.RuntimeObject).ToItemCollection<ITablixColumn>();

		/// <summary>
		/// Gets a collection of the rows' definitions.
		/// </summary>
		public IItemCollection<ITablixRow> RowCollection => rowCollection ??= LazyRowCollection().ToLazyItemCollection();

		/// <summary>
		/// Gets if page breaks (<see cref="PageBreaks"/>) is specified to ignore at cell level <see cref="TablixCellItem"/>.
		/// </summary>
		public bool IgnoreCellPageBreaks => false;
		#endregion

		private IItemCollection<ScopedItem<ReportItemData>> MyColumns
		{
			get
			{
				if (lazyColumns != null)
					return lazyColumns;

				var columnDefs = tablixRdl.Definition.TablixBody.TablixColumns;
				// Leaf members are collected depth-first from the column hierarchy; a member with
				// a null or empty child list counts as a leaf, so each leaf must have exactly one
				// TablixColumn definition.
				var leafDefs = tablixRdl.Definition.TablixColumnHierarchy.TablixMembers.CollectLeafNodes(member => member.IsLeaf(), member => member.TablixMembers, false).ToList();
				// Only the counts are compared here; the DefIndex used below is not range-checked,
				// so a count mismatch would otherwise surface later as an index error.
				if (columnDefs.Count != leafDefs.Count)
					throw new Exception("Validation: Expected the same number of column definitions and leaf members");

				// Built once and cached; a failed validation throws on every access, because
				// lazyColumns stays null.
				return lazyColumns =
					(from def in tablixRdl.ColumnLeafs
					 select new ScopedItem<ReportItemData>
					 {
						 // The width comes from the definition at the member's DefIndex, so
						 // several runtime leaves from one member share one column definition.
						 RuntimeObject = new ReportItemData(columnDefs[def.DataMember.DefIndex]),
						 Member = def.DataMember
					 }).ToItemCollection();
			}
		}

		private IEnumerable<ITablixRow> LazyRowCollection()
		{
			var rowDefs = tablixRdl.Definition.TablixBody.TablixRows;
			// Row leaves are gathered the same way as column leaves, so the rules for a leaf match
			// on both axes.
			var leafDefs = tablixRdl.Definition.TablixRowHierarchy.TablixMembers.CollectLeafNodes(member => member.IsLeaf(), member => member.TablixMembers, false).ToList();
			if (rowDefs.Count != leafDefs.Count)
				throw new Exception("Validation: Expected the same number of row definitions and leaf members");

			// generate rows
			return tablixRdl.RowLeafs.Select(rowSpace => new TablixRowItem(tablixRdl, rowDefs[rowSpace.DataMember.DefIndex], rowSpace.DataMember, MyColumns));
		}

		/// <summary>
		/// Pairs a runtime object with the member scope that produced it, so that cells can later
		/// be matched to their column member.
		/// </summary>
		internal struct ScopedItem<T>
		{
			public T RuntimeObject;
			public TablixMemberScope Member;
		}
	}

	/// <summary>
	/// Rendering counterpart of <see cref="TablixCell"/>
	/// </summary>
	internal sealed class TablixCellItem : RenderComponentBase, ITablixCell
	{
		internal TablixCellItem(
			IReportRenderingContext renderingContext,
			TablixCell cellDef,
			IDataScopeInternal dataCell)
		{
			if (cellDef == null)
				throw new ArgumentNullException(nameof(cellDef));

			if (dataCell == null)
				throw new ArgumentNullException(nameof(dataCell));

			// The contents item may be null here; it is only dereferenced to create a report item
			// when CellContents exists.
			var contentsRdl = cellDef.CellContents?.ReportItem;

			DataElementName = cellDef.DataElementName;
			// The cell's Auto output is reported as ContentsOnly; other values are converted with
			// the contents' report item taken into account.
			DataElementOutput = GetDataEllementOutput(cellDef, contentsRdl);
			AutoMerge = cellDef.AutoMergeMode;

			// A cell without contents keeps CellContents null, and no report item is created for
			// it.
			if (cellDef.CellContents != null)
			{
				var reportItem = renderingContext.CreateReportItem(contentsRdl, dataCell);
				var cell = new TablixCellContents(cellDef.CellContents, reportItem);

				CellContents = cell;
			}
		}

		public ICellContents CellContents { get; private set; }

		public string DataElementName { get; private set; }

		public DataElementOutput DataElementOutput { get; private set; }

		public MergePolicy AutoMerge { get; private set; }

		private static DataElementOutput GetDataEllementOutput(TablixCell cellDef, ReportItem contentsRdl)
		{
			if (cellDef.DataElementOutput == GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Auto)
				return DataElementOutput.ContentsOnly;

			return RenderTools.ConvertRdlDataElementOutput(cellDef.DataElementOutput, contentsRdl);
		}
	}

	/// <summary>
	/// Columns definition. This component class does not need rendering context.
	/// </summary>
	internal sealed class ReportItemData : ITablixColumn
	{
		internal ReportItemData(TablixColumn column)
		{
			if (column == null)
				throw new ArgumentNullException(nameof(column));

			Width = column.Width;
		}

		public Length Width { get; private set; }
	}

	/// <summary>
	/// Rendering counterpart of <see cref="TablixCorner"/>.
	/// </summary>
	internal sealed class TablixCornerComponent : ITablixCorner
	{
		/// <summary>
		/// Initializes a new instance of <see cref="TablixCornerComponent"/>.
		/// </summary>
		/// <param name="renderingContext">Reference to <see cref="IReportRenderingContext"/>.</param>
		/// <param name="tablixCornerRdl">Reference to <see cref="TablixCorner"/>.</param>
		/// <param name="parentDataScope">Rendering section to be used as data scope of cells.</param>
		public TablixCornerComponent(
			IReportRenderingContext renderingContext,
			TablixCorner tablixCornerRdl,
			IDataScopeInternal parentDataScope)
		{
			RowCollection = (from r in tablixCornerRdl.TablixCornerRows
							 select new TablixCornerRowComponent(r, parentDataScope, renderingContext))
				.ToItemCollection<ITablixCornerRow>();
		}

		#region Implementation of TablixCorner

		/// <summary>
		/// Collection of corner rows.
		/// </summary>
		public IItemCollection<ITablixCornerRow> RowCollection { get; private set; }

		#endregion

		private sealed class TablixCornerRowComponent : ITablixCornerRow
		{
			public TablixCornerRowComponent(TablixCornerRow cornerRow, IDataScopeInternal dataScope, IReportRenderingContext renderingContext)
			{
				CellCollection = cornerRow.TablixCornerCell.Select(cell =>
				{
					var contents = cell.CellContents;
					// Corner cells may lack contents or a report item; either case yields a null
					// report item instead of throwing.
					var reportItem = contents == null
						? null
						: NullSafeExtensions.IfNotNull(contents.ReportItem, item => renderingContext.CreateReportItem(item, dataScope));
					return new TablixCornerCellComponent(cell, reportItem);
				}).ToItemCollection<ITablixCornerCell>();
			}

			public IItemCollection<ITablixCornerCell> CellCollection { get; private set; }
		}

		private sealed class TablixCornerCellComponent : ITablixCornerCell
		{
			public TablixCornerCellComponent(TablixCornerCell cornerCell, IReportItem reportItem)
			{
				// A null report item is still wrapped when the corner cell has contents; without
				// contents, CellContents stays null.
				CellContents = NullSafeExtensions.IfNotNull(cornerCell.CellContents, contents => new TablixCellContents(contents, reportItem));
			}

			public ICellContents CellContents { get; private set; }
		}
	}

	/// <summary>
	/// Implementation of TablixHeader.
	/// </summary>
	internal sealed class TablixHeaderItem : ITablixHeader
	{
		/// <summary>
		/// Initializes a new instance of <see cref="TablixHeaderItem"/> using instance of <see cref="TablixHeader"/> as a definition.
		/// </summary>
		/// <param name="renderingContext">Reference to <see cref="IReportRenderingContext"/>.</param>
		/// <param name="headerDef">Reference to definition <see cref="TablixHeader"/></param>
		/// <param name="dataScope">Data scope to be used by contents of cells.</param>
		/// <param name="spanCount">Number of rows or columns spanned by this header item.</param>
		public TablixHeaderItem(IReportRenderingContext renderingContext, TablixHeader headerDef, IDataScopeInternal dataScope, int spanCount)
		{
			if (headerDef == null)
				throw new ArgumentNullException(nameof(headerDef));

			// Unlike table cells, a header must have CellContents; a null value throws
			// NullReferenceException here.
			var contentsRdl = headerDef.CellContents.ReportItem;
			var reportItem = renderingContext.CreateReportItem(contentsRdl, dataScope);

			Size = headerDef.Size;
			CellContents = new TablixCellContents(headerDef.CellContents, reportItem);
			// The span count is given by the caller and is not derived from the definition; for
			// example, a header over a group with three leaf columns would receive 3.
			SpanCount = spanCount;
		}

		public ICellContents CellContents { get; private set; }

		public Length Size { get; private set; }

		public int SpanCount { get; private set; }
	}

	/// <summary>
	/// Implementation of the <see cref="ITablixHierarchy"/> model in rendering world.
	/// </summary>
	internal sealed class TablixHierarchyComponent : ITablixHierarchy
	{
		/// <summary>
		/// Initializes a new instance of the hierarchy.
		/// </summary>
		public TablixHierarchyComponent(IEnumerable<ITablixMember> childMembers, IList<int> levelSizes)
		{
			// Members are enumerated lazily, so building a hierarchy does not materialise its
			// child members.
			MemberCollection = childMembers.ToLazyItemCollection();
			LevelSizes = levelSizes.ToItemCollection();
		}

		/// <summary>
		/// Gets a collection of this hierarchy members.
		/// </summary>
		public IItemCollection<ITablixMember> MemberCollection { get; private set; }

		/// <summary>
		/// Holds one size for each hierarchy level, in the order given by the caller.
		/// </summary>
		public IItemCollection<int> LevelSizes { get; private set; }
	}
}
