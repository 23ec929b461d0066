/*
 * Holds the data source types offered by the report wizard; the property stays null until it is
 * assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public class ReportWizardDataSourceTypesConfiguration
	{
		public IEnumerable<DataSourceType> DataSourceTypes { get; set; }

		public ReportWizardDataSourceTypesConfiguration()
		{
		}
	}
}
