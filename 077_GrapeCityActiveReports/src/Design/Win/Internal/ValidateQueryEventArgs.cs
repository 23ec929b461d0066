using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Written for the build: declared nowhere in the tree; members from its callers (DataSourceProvider, SchemaUpdateTracker).
	internal sealed class ValidateQueryEventArgs : EventArgs
	{
		public ValidateQueryEventArgs(DataSource dataSource, IDataSet dataSet, QueryValidationOutcome validationResult)
		{
			DataSource = dataSource;
			DataSet = dataSet;
			ValidationResult = validationResult;
		}

		public DataSource DataSource { get; }

		public IDataSet DataSet { get; }

		public QueryValidationOutcome ValidationResult { get; }
	}
}
