using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Contents of a TablixCell or TablixCorner.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class CellContents : ReportComponent, IReportComponentContainer
    {
		#region Properties

		/// <summary>
		/// ColSpan and RowSpan default to 1. The validators treat values of 1 or less as covering
		/// no extra cells.
		/// </summary>
		private ReportItem _reportItem;

		/// <summary>
		/// The number of columns in a Tablix that this cell spans.
		/// </summary>
		public int ColSpan { get; set; } = 1;

		/// <summary>
		/// The number of rows in a Tablix that this cell spans.
		/// </summary>
		public int RowSpan { get; set; } = 1;

		/// <summary>
		/// Report item contained within a Tablix cell.
		/// </summary>
		public ReportItem ReportItem
        {
            get { return _reportItem; }
            set { _reportItem = value; }
        }
		#endregion

		#region IReportComponentContainer Members
		/// <summary>
		/// List of child report components that are contained within the <see cref="CellContents"/> object
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				// An empty collection is returned when there is no report item.
				if (this.ReportItem != null)
					return new ReportComponentCollection(new IReportComponent[] { this.ReportItem });
				else
					return new ReportComponentCollection(new IReportComponent[0]);
			}
		}
		#endregion
    }
}
