/*
 * Designer wrapper for one body row: it holds the row's cells as a TxBodyCellCollection and a
 * hidden Height descriptor. A collection type builds one wrapper per row of a body.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TxBodyRowDesigner: ItemDesignerBase, IItemDesigner<TablixRow>
	{
		public TxBodyRowDesigner(TablixRow tablixBodyRow)
		{
			if (tablixBodyRow == null)
				throw new ArgumentException(nameof(tablixBodyRow));
			Component = tablixBodyRow;
			// Cells resolve their site lazily through this row designer's Site, just as body
			// columns and rows do through the body designer.
			Cells = new TxBodyCellCollection(tablixBodyRow.TablixCells, new ItemSite(() => Site, tablixBodyRow, nameof(Cells)));
			HeightProperty = AddProperty(tablixBodyRow, x => x.Height, BrowsableAttribute.No);
			AddProperty(this, x => x.Cells, BrowsableAttribute.No);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixRow Component { get; private set; }

		public TxBodyCellCollection Cells { get; private set; }

		public PropertyDescriptor HeightProperty { get; private set; }

		/// <summary>
		/// Like SetWidth on columns, this routes the change through the descriptor.
		/// </summary>
		public void SetHeight(Length value)
		{
			HeightProperty.SetValue(Component, value);
		}
	}

	internal sealed class TxBodyRowCollection: DesignCollection<TablixRow, TxBodyRowDesigner>
	{
		public TxBodyRowCollection(System.Collections.Generic.IList<TablixRow> members, ISite site)
		{
			if (members == null)
				throw new ArgumentNullException(nameof(members));
			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;
	}
}
