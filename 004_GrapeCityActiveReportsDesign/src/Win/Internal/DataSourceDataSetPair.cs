/*
 * Immutable holder that keeps a report data source together with one of its data sets; both are
 * set once in the constructor and exposed read-only.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DataSourceDataSetPair
	{
		private readonly PageReportModel.DataSource _dataSource;
		private readonly PageReportModel.IDataSet _dataSet;

		public DataSourceDataSetPair(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
		{
			_dataSource = dataSource;
			_dataSet = dataSet;
		}

		public PageReportModel.DataSource DataSource => _dataSource;
		public PageReportModel.IDataSet DataSet => _dataSet;
	}
}
