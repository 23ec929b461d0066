using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// TableCell class is representing table cell. It has row as a parent.
	/// </summary>
	/// <preliminary/>
	internal sealed class TableCellComponent : RenderComponentBase, ITableCell, IRenderComponent, System.IServiceProvider, IReportItemContainer
	{
		private readonly TableRowComponent row;
		private readonly GrapeCity.ActiveReports.PageReportModel.TableCell cell;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the TableCell class.
		/// </summary>
		/// <param name="parentRow">Represents row object that contains this cell.</param>
		/// <param name="rdlCell">PageReport definition of cell.</param>
		internal TableCellComponent(TableRowComponent parentRow, GrapeCity.ActiveReports.PageReportModel.TableCell rdlCell)
		{
			if (parentRow == null)
			{
				throw new ArgumentNullException("parentRow");
			}

			if (rdlCell == null)
			{
				throw new ArgumentNullException("rdlCell");
			}

			row = parentRow;
			cell = rdlCell;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets auto merge.
		/// </summary>
		public MergePolicy AutoMerge
		{
			get { return cell.AutoMergeMode; }
		}

		/// <summary>
		/// Gets col span.
		/// </summary>
		public int ColSpan
		{
			get { return cell.ColSpan; }
		}

		/// <summary>
		/// Gets row span.
		/// </summary>
		public int RowSpan
		{
			get { return cell.RowSpan; }
		}

		/// <summary>
		/// Specify report item that is placed in the cell.
		/// </summary>
		public IReportItem ReportItem
		{
			get
			{
				// Only the first report item in the cell definition is exposed here, and null is
				// returned when the cell holds none. Use ReportItems to reach every item.
				var item = cell.ReportItems.FirstOrDefault();
				if (item == null)
				{
					return null;
				}

				// Report items are created in the row's data scope, so expressions in the cell
				// evaluate against the row's current data, not the table's.
				var dataScope = row.DataScope;
				return row.OwnerTable.Program.RenderingContext.CreateReportItem(item, dataScope);
			}
		}

		/// <summary>
		/// Gets report items.
		/// </summary>
		public IEnumerable<IReportItem> ReportItems
		{
			get
			{
				var dataScope = row.DataScope;
				// A new sequence of report items is built on every read, so callers that walk it
				// more than once get separately created items.
				return row.OwnerTable.Program.RenderingContext.CreateReportItems(cell.ReportItems, dataScope);
			}
		}

		/// <summary>
		/// Gets render components.
		/// </summary>
		public override IEnumerable<IRenderComponent> RenderComponents
		{
			// Every object produced by CreateReportItems is assumed to implement IRenderComponent.
			// The Cast throws while enumerating if one does not.
			get { return ReportItems.Cast<IRenderComponent>(); }
		}
		#endregion
	}
}
