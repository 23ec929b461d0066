using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models
{
	/// <summary>
	/// Grid row
	/// </summary>
	internal class Row
	{
		/// <summary>
		/// Gets or sets the row index.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Gets or sets the row height
		/// </summary>
		public PageReportModel.Length Height { get; set; }
	}
}
