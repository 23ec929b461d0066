/*
 * Bundles the chosen provider, a connection string or shared connection name, parameters and
 * dataset definitions that ReportBinder.ApplyToReport writes into a report.
 */
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSourceDefinition
	{
		public DataSourceProvider DataSource;
		public string ConnectionString;
		public string ConnectionName { get; set; }
		public bool IsIntegratedSecurity;
		public IEnumerable<ParameterViewModel2> Parameters;
		public DataSetDefinition[] DataSets;
		public ReportTypes ReportType;
		public string ProjectType;
	}
}
