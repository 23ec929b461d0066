/*
 * Extension methods on Report that store a server address in the custom property ReportServerUri,
 * and that pick a data source name no existing source uses. SetReportServerUriWithNotify wraps the
 * plain setter so that the design-time change service is told the old and new custom properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal static class ReportExtensions {

		public static void SetReportServerUri(this Report report, string uri) {
			var customProperties = report.CustomProperties;
			if (customProperties != null) {
				if (customProperties["ReportServerUri"] == null) {
					customProperties.Add(new CustomPropertyDefinition("ReportServerUri", uri));
				}
				else {
					customProperties["ReportServerUri"].Value = uri;
				}
			}
		}

		public static string GetReportServerUri(this Report report) {
			return (string)report.CustomProperties["ReportServerUri"].Value;
		}

		public static bool IsServerReport(this Report report) {
			var serverUri = report.CustomProperties["ReportServerUri"];
			// Returns false both when the property is missing and when its value is null or empty.
			return serverUri != null && !string.IsNullOrEmpty((string)serverUri.Value);
		}

		public static void SetReportServerUriWithNotify(this Report report, string uri) {
			var property = TypeDescriptor.GetProperties(typeof(Report))["CustomProperties"];
			var changeService = ((IServiceProvider)report.Site).GetService<IComponentChangeService>();
			// The clone is taken before the setter runs, because the setter changes
			// report.CustomProperties in place. Without it, the old value would already hold the
			// new URI.
			var oldValue = Win.Internal.DesignerUtilities.Clone(report.CustomProperties);
			report.SetReportServerUri(uri);
			changeService?.OnComponentChanged(report, property, oldValue, report.CustomProperties);
		}

		private static bool DataSourceExists(Report report, string name) {
			// Names are compared without regard to case, using the current culture.
			return report.DataSources.Any(dataSource => string.Compare(dataSource.Name, name, true, CultureInfo.CurrentCulture) == 0);
		}

		internal static string GetDefaultDataSourceName(this Report report) {
			// Counting starts at Count + 1 and goes up until a free name is found. With sources
			// DataSource1 and DataSource3 (Count 2), it tries DataSource3, which is taken, and
			// returns DataSource4.
			var i = report.DataSources.Count + 1;
			string suggestedName;
			do {
				suggestedName = string.Format(CultureInfo.CurrentCulture, @"DataSource{0}", i++);
			} while (DataSourceExists(report, suggestedName));
			return suggestedName;
		}
	}
}
