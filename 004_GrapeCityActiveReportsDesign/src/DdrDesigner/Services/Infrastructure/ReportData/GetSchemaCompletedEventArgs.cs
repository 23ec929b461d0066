/*
 * Carries the schema view, data source and data set for both the start and the completion of a
 * schema request. The listener counts only events whose data source and data set are non-null.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class GetSchemaCompletedEventArgs : EventArgs
	{
		private readonly ISchemaView _schema;
		private readonly DataSource _dataSource;
		private readonly IDataSet _dataSet;

		public ISchemaView Schema => _schema;
		public DataSource DataSource => _dataSource;
		public IDataSet DataSet => _dataSet;

		public GetSchemaCompletedEventArgs(ISchemaView schema, DataSource dataSource, IDataSet dataSet)
		{
			_schema = schema;
			_dataSource = dataSource;
			_dataSet = dataSet;
		}
	}
}
