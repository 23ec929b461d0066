/*
 * Reads viewer options from an IConfigurationManager. It falls back to a default when the manager,
 * its Settings or the value is missing or can't be parsed; the font getter wraps the configured
 * font factory.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class ConfigurationExtensions
    {
        public static ScriptExecutionPolicy GetScriptExecutionPolicy(this IConfigurationManager config)
        {
            if (config == null)
                return ScriptExecutionPolicy.Auto;
            // Enum.TryParse matches names case-sensitively, so a value whose casing differs yields
            // Auto through the fallback rather than through parsing.
            if (!string.IsNullOrWhiteSpace(config.Settings?.Get("ScriptExecutionPolicy")))
            {
                if (System.Enum.TryParse(config.Settings.Get("ScriptExecutionPolicy"), out ScriptExecutionPolicy policy))
                {
                    return policy;
                }
            }
            return ScriptExecutionPolicy.Auto;
        }

        public static bool GetSkipReportValidation(this IConfigurationManager config)
        {
            if (config == null)
                return false;
            // True only when the setting parses as a boolean true. "True" or "true" give true,
            // while "yes", "1" or a missing key give false.
            return config.Settings.TryGetSetting("SkipReportValidation", out var val) && bool.TryParse(val, out var bval) && bval;
        }
        public static LineBreakingAlgorithm? GetLineBreakingAlgorithm(this IConfigurationManager config)
        {
            if (config == null)
                return null;
            if (!config.Settings.TryGetSetting("LineBreakingAlgorithm", out var val))
                return null;
            return System.Enum.TryParse(val, out LineBreakingAlgorithm algorithm) ? (LineBreakingAlgorithm?)algorithm : null;
        }

        public static IFontsFactory GetFontsFactory(this IConfigurationManager config)
        {
            if (config == null)
                return null;
            if (config.FontFactory == null)
                return null;
            return GlobalFonts.CreateConfigFactory(config.FontFactory);
        }

        /// <summary>
        /// The looked-up value is assigned before it is tested, so value is null for a null
        /// collection, and whitespace-only values count as absent.
        /// </summary>
        private static bool TryGetSetting(this NameValueCollection collection, string key, out string value)
            => !string.IsNullOrWhiteSpace(value = collection?.Get(key));
    }
}
