/*
 * Holds the data source, data set and QueryValidation result of a query validation. The listener
 * takes it for both start and completion, and counts only events whose data source and data set
 * are non-null.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class ValidateQueryCompletedEventArgs : EventArgs
	{
		private readonly QueryValidation _validationResult;
		private readonly IDataSet _dataSet;
		private readonly DataSource _dataSource;

		public QueryValidation ValidationResult => _validationResult;
		public IDataSet DataSet => _dataSet;
	 	public DataSource DataSource => _dataSource;

		public ValidateQueryCompletedEventArgs(DataSource dataSource, IDataSet dataSet, QueryValidation validationResult)
		{
			_dataSource = dataSource;
			_validationResult = validationResult;
			_dataSet = dataSet;
		}
	}
}
