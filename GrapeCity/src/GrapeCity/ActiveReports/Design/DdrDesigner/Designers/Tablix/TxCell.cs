/*
 * One slot in the designer's flat grid view of a tablix. It ties a TxColumn and a TxRow together,
 * records how many columns and rows the slot spans, and points to whichever model part fills it: a
 * member header, a body cell or a corner cell. Width and height are read from the shared column
 * and row.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal class TxCell
	{
		private readonly IDesignerHost _designerHost;

		public TxColumn Column { get; set; }

		public TxRow Row { get; set; }

		public Length Width => Column.Width;

		public Length Height => Row.Height;

		public int ColSpan { get; set; }

		public int RowSpan { get; set; }

		public int StartColumnIndex => Column.Index;

		public int StartRowIndex => Row.Index;

		/// <summary>
		/// Inclusive: Column.Index 2 with ColSpan 3 ends at 4. ColSpan starts at 0, so the end
		/// stays one less than the start until it is set.
		/// </summary>
		public int EndColumnIndex => Column.Index + ColSpan - 1;

		public int EndRowIndex => Row.Index + RowSpan - 1;

		public Areas Area { get; set; }

		public TxMemberDesigner Member { get; set; }

		public TxBodyCellDesigner BodyCell { get; set; }

		public TxCornerCellDesigner CornerCell { get; set; }

		/// <summary>
		/// Null when there are no contents, no report item, or the item has no Site; otherwise the
		/// designer host is asked for the item's designer.
		/// </summary>
		public ReportItemDesigner ReportItemDesigner =>
			Contents?.ReportItem == null || Contents.ReportItem.Site == null
				? null
				: _designerHost.GetDesigner(Contents.ReportItem) as ReportItemDesigner;

		public ReportItem ReportItem => Contents != null ? Contents.ReportItem : null;

		public CellContents Contents { get; set; }

		public TxCell(TxColumn column, TxRow row, IDesignerHost designerHost)
		{
			Column = column;
			Row = row;
			_designerHost = designerHost;
		}
	}

}
