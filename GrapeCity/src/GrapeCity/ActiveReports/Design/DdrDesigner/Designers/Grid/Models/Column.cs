using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models
{
	/// <summary>
	/// Grid column
	/// </summary>
	internal class Column
	{
		/// <summary>
		/// Gets or sets the column index.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Gets or sets the column width
		/// </summary>
		public PageReportModel.Length Width { get; set; }
	}
}
