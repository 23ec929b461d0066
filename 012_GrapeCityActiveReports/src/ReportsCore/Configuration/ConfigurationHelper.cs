/*
 * Reads one named setting from a newly built reporting configuration and returns it as a boolean
 * flag, or null when the stored text is not a boolean.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
    [Obsolete("This class is obsolete and can be removed in future.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ConfigurationHelper
    {
        [Obsolete("This field is obsolete and can be removed in future.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string UsePdfExportFilterKey = "UsePdfExportFilter";

        [Obsolete("This method is obsolete and can be removed in future.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool? GetConfigFlag(string key)
        {
            // Each call builds its own configuration from the default provider, then looks up the
            // key through the IConfigurationManager Settings indexer.
            var value = ((IConfigurationManager)new ReportingConfiguration(new DefaultConfigurationProvider())).Settings[key];

            // TryParse accepts "true" or "false" in any letter case; null, empty or other text
            // fails.
            if (bool.TryParse(value, out var boolValue))
                return boolValue;

            // Null separates "not a valid flag" from an explicit false.
            return null;
        }
    }
}
