using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Written for the build: declared nowhere in the tree; members from its callers (DataSourceProvider, SchemaUpdateTracker,
	// DataSourceConnectionStringPage).
	internal sealed class ValidateDataSourceEventArgs : EventArgs
	{
		public ValidateDataSourceEventArgs(DataSource dataSource, DataSourceValidationOutcome validationResult)
		{
			DataSource = dataSource;
			ValidationResult = validationResult;
		}

		public DataSource DataSource { get; }

		public DataSourceValidationOutcome ValidationResult { get; }
	}
}
