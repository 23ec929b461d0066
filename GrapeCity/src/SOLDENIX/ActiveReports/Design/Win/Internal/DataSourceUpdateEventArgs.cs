/*
 * Carries the data source and, when there is one, the data set that an update notification is
 * about. Both values are fixed when the object is constructed.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DataSourceUpdateEventArgs
	{
		private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
		private readonly GrapeCity.ActiveReports.PageReportModel.IDataSet _dataSet;
		public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
		{
			get
			{
				return this._dataSource;
			}
		}
		public GrapeCity.ActiveReports.PageReportModel.IDataSet DataSet
		{
			get
			{
				return this._dataSet;
			}
		}
		/// <summary>
		/// No argument is checked. Data-source validation notifications pass a null data set here.
		/// </summary>
		public DataSourceUpdateEventArgs(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
		{
			this._dataSource = dataSource;
			this._dataSet = dataSet;
		}
	}
}
