using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer
{
	/// <summary>
	/// Represents a data set template.
	/// </summary>
	[System.Obsolete]
	public class DataSetTemplate
	{
		/// <summary>
		/// Gets or sets the data source that contains connection details.
		/// </summary>
		public DataSource DataSource { get; set; }

		/// <summary>
		/// Gets or sets the data set that contains information about data.
		/// </summary>
		public DataSet DataSet { get; set; }
	}
}
