/*
 * Carries the data source, data set and parameter collection of a parameter event.
 * DataSourceEventsListener ignores the event when the data source or data set is null, and it
 * never reads Parameters.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class GetParametersEventArgs : EventArgs
	{
		private readonly ICollection<IDataParameter> _parameters;
		private readonly IDataSet _dataSet;
		private readonly DataSource _dataSource;

		public ICollection<IDataParameter> Parameters => _parameters;
		public IDataSet DataSet => _dataSet;
		public DataSource DataSource => _dataSource;

		public GetParametersEventArgs(DataSource dataSource, IDataSet dataSet, ICollection<IDataParameter> parameters)
		{
			_dataSource = dataSource;
			_dataSet = dataSet;
			_parameters = parameters;
		}
	}
}
