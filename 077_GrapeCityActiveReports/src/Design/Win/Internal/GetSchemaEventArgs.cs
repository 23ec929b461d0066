using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Written for the build: declared nowhere in the tree; members from its callers (DataSourceProvider: a null schema when
	// started, the result when completed; SchemaUpdateTracker).
	internal sealed class GetSchemaEventArgs : EventArgs
	{
		public GetSchemaEventArgs(ISchemaModel schema, DataSource dataSource, IDataSet dataSet)
		{
			Schema = schema;
			DataSource = dataSource;
			DataSet = dataSet;
		}

		public ISchemaModel Schema { get; }

		public DataSource DataSource { get; }

		public IDataSet DataSet { get; }
	}
}
