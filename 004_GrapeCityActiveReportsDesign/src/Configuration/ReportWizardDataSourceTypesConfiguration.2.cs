/*
 * Holds the ordered data source types that ReportWizardDataSourceTypesSectionHandler builds for
 * the report wizard.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public class ReportWizardDataSourceTypesConfiguration
	{
		public ReportWizardDataSourceTypesConfiguration() { }

		public IEnumerable<DataSourceType> DataSourceTypes { get; set; }
	}
}
