/*
 * Pairs a data source with its validation result. DataSourceEventsListener uses it for both the
 * start and the completion of data source validation, and reads only DataSource.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal sealed class ValidateDataSourceCompletedEventArgs : EventArgs
	{
		private readonly DataSourceValidation _validationResult;

		private readonly DataSource _dataSource;

		public DataSourceValidation ValidationResult => _validationResult;

		public DataSource DataSource => _dataSource;

		public ValidateDataSourceCompletedEventArgs(DataSource dataSource, DataSourceValidation validationResult)
		{
			_dataSource = dataSource;
			_validationResult = validationResult;
		}
	}
}
