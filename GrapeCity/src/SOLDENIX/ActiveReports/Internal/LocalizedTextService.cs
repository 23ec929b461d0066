/*
 * Looks up localized text by reading the non-public static CoreResources property named by field,
 * returning null when no such property exists or its value is null.
 */
namespace GrapeCity.ActiveReports.Internal
{
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

    internal class LocalizedTextService : ILocalizedTextService
    {
        public string GetLocalizedText(string field)
        {
            var localeResource = typeof(CoreResources).GetProperty(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null, null);
            return localeResource is null ? null : localeResource.ToString();
        }
    }
}
