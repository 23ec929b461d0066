using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models
{
	/// <summary>
	/// Grid cell
	/// </summary>
	internal class Cell
	{
		/// <summary>
		/// A cell spanning several columns still keeps only its first column here, so Width is that
		/// column's width, not the spanned width.
		/// </summary>
		public Column Column { get; set; }

		public Row Row { get; set; }

		/// <summary>
		/// Gets the cell width.
		/// </summary>
		public PageReportModel.Length Width => Column.Width;

		/// <summary>
		/// Gets the cell height.
		/// </summary>
		public PageReportModel.Length Height => Row.Height;

		/// <summary>
		/// Gets or sets the column's span via which a cell is merged horizontally.
		/// </summary>
		public int ColSpan { get; set; }

		/// <summary>
		/// Gets or sets the row's span via which a cell is merged vertically.
		/// </summary>
		public int RowSpan { get; set; }

		/// <summary>
		/// Gets the index of the column from which cell starts.
		/// </summary>
		public int StartColumnIndex => Column.Index;

		/// <summary>
		/// Gets the index of the row from which cell starts.
		/// </summary>
		public int StartRowIndex => Row.Index;

		/// <summary>
		/// Gets the index of the column at which the cell ends.
		/// </summary>
		public int EndColumnIndex => Column.Index + ColSpan - 1;

		/// <summary>
		/// Gets the index of the row at which the cell ends.
		/// </summary>
		public int EndRowIndex => Row.Index + RowSpan - 1;

		/// <summary>
		/// Gets the designer for the cell's report item.
		/// </summary>
		public ReportItemDesigner ReportItemDesigner
		{
			// Returns null until the report item is sited, because the designer host can only look
			// up designers for sited components.
			get
			{
				if (ReportItem == null || ReportItem.Site == null)
				{
					return null;
				}

				return _designerHost.GetDesigner(ReportItem) as ReportItemDesigner;
			}
		}

		private PageReportModel.ReportItem _reportItem;

		/// <summary>
		/// Gets or sets the cell's report item.
		/// </summary>
		public PageReportModel.ReportItem ReportItem
		{
			get { return _reportItem; }
			set { _reportItem = value; }
		}

		private readonly IDesignerHost _designerHost;

		/// <summary>
		/// Constructor to initialize cell object.
		/// </summary>
		public Cell(Column column, Row row, IDesignerHost designerHost, PageReportModel.ReportItem reportItem)
		{
			Column = column;
			Row = row;
			_designerHost = designerHost;
			_reportItem = reportItem;
		}
	}
}
