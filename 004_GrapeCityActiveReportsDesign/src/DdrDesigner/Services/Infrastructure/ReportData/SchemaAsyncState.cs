/*
 * Pairs an arbitrary caller state object with a data source and a data set. All three are stored
 * as given, nulls included, and cannot be changed afterwards.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class SchemaAsyncState
	{
		private readonly object _state;
		private readonly DataSource _dataSource;
		private readonly IDataSet _dataSet;

		public SchemaAsyncState(object state, DataSource dataSource, IDataSet dataSet)
		{
			_state = state;
			_dataSource = dataSource;
			_dataSet = dataSet;
		}

		public object State => _state;
		public DataSource DataSource => _dataSource;
		public IDataSet DataSet => _dataSet;
	}
}
