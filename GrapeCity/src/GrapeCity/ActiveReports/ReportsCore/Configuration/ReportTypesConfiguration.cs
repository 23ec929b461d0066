/*
 * Holds the configured report types as a settable sequence.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	public sealed class ReportTypesConfiguration
	{
		public ReportTypesConfiguration() { }

		public IEnumerable<ReportTypes> ReportTypes { get; set; }
	}
}
