/*
 * Read-only holder that pairs a report item with the number of columns and rows its cell spans,
 * exposed as ICellContents.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class CellContents2 : ICellContents
	{
		int colSpan;
		int rowSpan;
		IReportItem reportItem;
		/// <summary>
		/// Spans are stored as given, with no range check. Zero or negative values and a null item
		/// reach readers unchanged.
		/// </summary>
		public CellContents2(int colSpan, int rowSpan, IReportItem reportItem) {
			this.ColSpan = colSpan;
			this.RowSpan = rowSpan;
			this.ReportItem = reportItem;
		}

		///<inheritdoc />
		public int ColSpan {
			get {
				return this.colSpan;
			}
			private set {
				this.colSpan = value;
			}
		}

		///<inheritdoc />
		public int RowSpan {
			get {
				return this.rowSpan;
			}
			private set {
				this.rowSpan = value;
			}
		}

		///<inheritdoc />
		public IReportItem ReportItem {
			get {
				return this.reportItem;
			}
			private set {
				this.reportItem = value;
			}
		}
	}
}
