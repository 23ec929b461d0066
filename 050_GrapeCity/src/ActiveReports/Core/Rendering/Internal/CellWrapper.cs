/*
 * Adapts one model table cell to the rendering table-cell interface. Span and merge settings are
 * read straight from the cell definition. Report items are built on demand by the rendering
 * context of the parent row's table program, in the parent row's data scope; nothing is cached
 * here, so each read asks the context again.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class CellWrapper : RenderComponent, ITableCell
	{
		private readonly TableRowComponent parentRow;
		private readonly TableCell rdlCell;

		/// <summary>
		/// Both the row and the cell are required; the row supplies the data scope and the path to
		/// the rendering context.
		/// </summary>
		internal CellWrapper(TableRowComponent parentRow, TableCell rdlCell)
		{
			if (parentRow == null)
			{
				throw new System.ArgumentException(nameof(parentRow));
			}
			if (rdlCell == null)
			{
				throw new System.ArgumentNullException(nameof(rdlCell));
			}
			this.parentRow = parentRow;
			this.rdlCell = rdlCell;
		}

		public MergePolicy AutoMerge { get { return this.rdlCell.AutoMergeMode; } }
		public int ColSpan { get { return this.rdlCell.ColSpan; } }
		public int RowSpan { get { return this.rdlCell.RowSpan; } }
		/// <summary>
		/// Only the cell's first report item is built; a cell with no report items yields null.
		/// </summary>
		public IReportItem ReportItem
		{
			get
			{
				var f = this.rdlCell.ReportItems.FirstOrDefault();
				if (f == null)
				{
					return null;
				}
				var e = this.parentRow.DataScope;
				return this.parentRow.ParentTable.Program.RenderingContext.CreateReportItem(f, e);
			}
		}
		public IEnumerable<IReportItem> ReportItems
		{
			get
			{
				var c = this.parentRow.DataScope;
				return this.parentRow.ParentTable.Program.RenderingContext.CreateReportItems(this.rdlCell.ReportItems, c);
			}
		}
		/// <summary>
		/// Cast is applied lazily, during enumeration, so an item that is not a render component
		/// throws only when it is reached.
		/// </summary>
		public override IEnumerable<IRenderComponent> RenderComponents
		{
			get
			{
				return this.ReportItems.Cast<IRenderComponent>();
			}
		}
	}
}
