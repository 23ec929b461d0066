using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Globalization;
using System.IO;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
internal static class CultureHelper
{
    public static CultureInfo DefaultCulture => CultureInfo.CurrentCulture;

    /// <summary>
    /// Returns null for a null or empty language and for a name the CultureInfo constructor
    /// rejects, so callers must supply their own fallback.
    /// </summary>
    public static CultureInfo CultureFromLanguage(string language)
    {
        if (string.IsNullOrEmpty(language)) return null;
        // Reuses the current culture object when the name matches, so any calendar or format
        // settings it carries are kept instead of building a fresh instance.
        if (language == DefaultCulture.Name)
            return DefaultCulture;
        CultureInfo culture = null;
        try
        {
            culture = new CultureInfo(language);
            // A neutral culture such as "fr" cannot format numbers or dates, so it is widened to a
            // specific culture such as "fr-FR".
            if (culture.IsNeutralCulture)
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
        }
        catch (ArgumentException)
        {
            // Language value is invalid
        }
        return culture;
    }
}
}
