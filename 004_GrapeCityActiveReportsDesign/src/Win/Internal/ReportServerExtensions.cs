global using ServerReportChecker = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using System;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides extension methods for working with a report server portraits.
    /// </summary>
    internal static class ReportServerExtensions
    {
        /// <summary>
        /// Set the Uri of the report server on which the report is stored.
        /// </summary>
        /// <param name="report">Target report.</param>
        /// <param name="uri">The destination report server address.</param>
        public static void SetReportServerUri(this Report report, string uri)
        {
            // Nothing is stored when the report has no custom property collection.
            var properties = report.CustomProperties;
            if (properties != null)
            {
                // The indexer yields null for a missing name, so a first call adds the property
                // and later calls overwrite it in place.
                CustomPropertyDefinition def = properties["ReportServerUri"];
                if (def == null)
                {
                    properties.Add(new CustomPropertyDefinition("ReportServerUri", uri));
                }
                else
                {
                    def.Value = uri;
                }
            }
        }

        /// <summary>
        /// Gets the report server address.
        /// </summary>
        /// <param name="report">Target report.</param>
        /// <returns>Returns the URI of the server.</returns>
        public static string GetReportServerUri(this Report report)
        {
            // Throws if the property was never set, unlike IsServerReport, which checks for a
            // missing entry.
            return (string)report.CustomProperties["ReportServerUri"].Value;
        }

        /// <summary>
        /// Determines whether a report is a report server portrait.
        /// </summary>
        /// <param name="report">Target report.</param>
        /// <returns>True if the report is on the server. False if it is local.</returns>
        public static bool IsServerReport(this Report report)
        {
            var uri = report.CustomProperties["ReportServerUri"];
            // An empty or null address counts as a local report.
            return uri != null && !string.IsNullOrEmpty((string)uri.Value);
        }

        /// <summary>
        /// Set the Uri of the report server on which the report is stored. This method send notification for PropertyGrid.
        /// </summary>
        /// <param name="report">Target report.</param>
        /// <param name="uri">The destination report server address.</param>
        public static void SetReportServerUriWithNotify(this Report report, string uri)
        {
            var properties = TypeDescriptor.GetProperties(typeof(Report));
            var propDesc = properties["CustomProperties"];
            // Throws if the report's site lacks the change service, so the null check below does
            // not guard that case.
            var service = report.Site.GetService<System.ComponentModel.Design.IComponentChangeService>();
            // The old collection is cloned before the change so the notification carries distinct
            // before and after values.
            var oldVal = DesignerUtilities.Clone(report.CustomProperties);

            SetReportServerUri(report, uri);

            if (service != null)
            {
                service.OnComponentChanged(report, propDesc, oldVal, report.CustomProperties);
            }
        }

        private static bool DataSourceExists(Report report, string name)
        {
            // Names are compared case-insensitively under the current culture, so "datasource1"
            // blocks "DataSource1".
            return report.DataSources.Any(dataSource =>
                string.Compare(dataSource.Name, name, true, System.Globalization.CultureInfo.CurrentCulture) == 0);
        }

        /// <summary>
        /// This method is used to find out the default name for the data source when it is added to the report
        /// </summary>
        internal static string GetDefaultDataSourceName(this Report report)
        {
            // Counting starts past the current count and climbs until unused; with two sources
            // named DataSource1 and DataSource3 the first try is DataSource3, which exists, so
            // DataSource4 is returned.
            int number = report.DataSources.Count + 1;
            string dataSourceName;
            do
            {
                dataSourceName = string.Format("DataSource{0}", number++);
            }
            while (DataSourceExists(report, dataSourceName));
            return dataSourceName;
        }
    }
}
