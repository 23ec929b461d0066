/*
 * Holds the configured data source types as a settable sequence.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	public class DataSourceTypesConfiguration
	{
		public DataSourceTypesConfiguration() { }

		public IEnumerable<DataSourceType> DataSourceTypes { get; set; }
	}
}
