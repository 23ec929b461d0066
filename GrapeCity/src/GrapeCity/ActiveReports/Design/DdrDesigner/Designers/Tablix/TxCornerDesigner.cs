/*
 * Builds the designer tree for a tablix corner: the corner designer wraps its rows in a
 * collection, each row designer wraps its cells in another collection, and each cell designer
 * wraps the cell's contents. Every collection gets an ItemSite that reads its owner's Site when
 * called. A corner cell rebuilds its contents wrapper when the model's CellContents changes
 * through its descriptor. The cell collection reports the largest row and column span among its
 * cells.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TxCornerDesigner: ItemDesignerBase, IItemDesigner<TablixCorner>
	{
		public TxCornerDesigner(TablixCorner corner)
		{
			if (corner == null)
				throw new ArgumentException(nameof(corner));
			Component = corner;
			var components = Component.TablixCornerRows;
			CornerRows = new TxCornerRowCollection(components,
				new ItemSite(() => Site, corner, nameof(CornerRows)));
			AddProperty(this, x => x.CornerRows, BrowsableAttribute.No);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixCorner Component { get; private set; }

		public TxCornerRowCollection CornerRows { get; private set; }
	}

	internal sealed class TxCornerRowDesigner: ItemDesignerBase, IItemDesigner<TablixCornerRow>
	{
		public TxCornerRowDesigner(TablixCornerRow tablixCornerRow)
		{
			if (tablixCornerRow == null)
				throw new ArgumentException(nameof(tablixCornerRow));
			Component = tablixCornerRow;
			// Corner cells resolve their site lazily through this row designer's Site.
			CornerCells = new TxCornerCellCollection(tablixCornerRow.TablixCornerCell,
				new ItemSite(() => Site, tablixCornerRow, nameof(CornerCells)));
			AddProperty(this, x => x.CornerCells, BrowsableAttribute.No);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixCornerRow Component { get; private set; }

		public TxCornerCellCollection CornerCells { get; private set; }
	}

	internal sealed class TxCornerRowCollection: DesignCollection<TablixCornerRow, TxCornerRowDesigner>
	{
		public TxCornerRowCollection(System.Collections.Generic.IList<TablixCornerRow> members, ISite site)
		{
			if (members == null)
				throw new ArgumentNullException(nameof(members));
			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;
	}

	internal sealed class TxCornerCellDesigner: ItemDesignerBase, IItemDesigner<TablixCornerCell>
	{
		private CellContentsDesigner _cellContents;
		/// <summary>
		/// Descriptor for the model cell's CellContents; the constructor attaches the rebuild
		/// handler to it.
		/// </summary>
		public PropertyDescriptor ComponentCellContentsProperty;

		public TxCornerCellDesigner(TablixCornerCell tablixCornerCell)
		{
			if (tablixCornerCell == null)
				throw new ArgumentException(nameof(tablixCornerCell));
			Component = tablixCornerCell;
			_cellContents = tablixCornerCell.CellContents != null
				? new CellContentsDesigner(tablixCornerCell.CellContents)
				: null;
			AddProperty(this, x => x.CellContents, BrowsableAttribute.No);
			ComponentCellContentsProperty = AddProperty(tablixCornerCell, x => x.CellContents, BrowsableAttribute.No);
			ComponentCellContentsProperty.AddValueChanged(Component, ComponentCellContentsPropertyChanged);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixCornerCell Component { get; private set; }

		public CellContentsDesigner CellContents
		{
			get => _cellContents;
			private set => _cellContents = value;
		}

		/// <summary>
		/// Writes through the same descriptor the constructor subscribed to, rather than assigning
		/// Component.CellContents directly.
		/// </summary>
		public void SetCellContents(CellContents value)
		{
			ComponentCellContentsProperty.SetValue(Component, value);
		}

		private void ComponentCellContentsPropertyChanged(object sender, EventArgs eventArgs)
		{
			// Null contents give a null wrapper; otherwise a new wrapper replaces the old one.
			CellContents = Component.CellContents != null ? new CellContentsDesigner(Component.CellContents) : null;
		}
	}

	internal sealed class TxCornerCellCollection: DesignCollection<TablixCornerCell, TxCornerCellDesigner>
	{
		public TxCornerCellCollection(System.Collections.Generic.IList<TablixCornerCell> members, ISite site)
		{
			if (members == null)
				throw new ArgumentNullException(nameof(members));
			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;

		/// <summary>
		/// Largest RowSpan among cells that have contents. Cells without contents are skipped, and
		/// if none remain, DefaultIfEmpty makes the result 0. For example, spans 1 and 2 plus one
		/// empty cell give 2.
		/// </summary>
		public int RowSpan => System.Linq.Enumerable.Select(this, a => a.CellContents)
			.Where(a => a != null)
			.Select(a => a.RowSpan).DefaultIfEmpty().Max();

		/// <summary>
		/// Same rule as RowSpan, applied to column spans.
		/// </summary>
		public int ColSpan => System.Linq.Enumerable.Select(this, a => a.CellContents)
			.Where(a => a != null)
			.Select(a => a.ColSpan).DefaultIfEmpty().Max();
	}
}
