/*
 * Reads optional viewer settings from an IConfigurationManager and turns them into typed values.
 * Each getter tolerates a null manager, a missing key or an unparsable string and falls back to
 * the enum default, false or null.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using GrapeCity.ActiveReports.Configuration;
  using GrapeCity.ActiveReports.Drawing.Core;
  using System;
  using System.Collections.Specialized;

  internal static class ConfigurationExtensions
  {
    public static ScriptExecutionPolicy GetScriptExecutionPolicy(this IConfigurationManager config)
    {
      // Enum.TryParse with this overload is case-sensitive, so a value differing only in case
      // falls back to default.
      return config?.Settings?.Get("ScriptExecutionPolicy") is string policyStr && Enum.TryParse(policyStr, out ScriptExecutionPolicy val)
        ? val
        : default;
    }

    public static bool GetSkipReportValidation(this IConfigurationManager config)
    {
      // True only when the key is present and bool.TryParse succeeds with true, so "yes" or "1"
      // read as false.
      return config?.Settings.TryGetValue("SkipReportValidation", out var val) == true && bool.TryParse(val, out var result) && result;
    }

    public static LineBreakingAlgorithm? GetLineBreakingAlgorithm(this IConfigurationManager config)
    {
      if (config?.Settings.TryGetValue("LineBreakingAlgorithm", out var str) == true && Enum.TryParse(str, out LineBreakingAlgorithm val))
        return val;

      return null;
    }

    public static IFontsFactory GetFontsFactory(this IConfigurationManager config)
    {
      return (config?.FontFactory != null) ? GlobalFonts.CreateConfigFactory(config.FontFactory) : null;
    }

    /// <summary>
    /// Treats a null collection and a whitespace-only value as missing, returning false.
    /// </summary>
    static bool TryGetValue(this NameValueCollection e, string v, out string val)
    {
      val = e?.Get(v);
      return !string.IsNullOrWhiteSpace(val);
    }
  }
}
