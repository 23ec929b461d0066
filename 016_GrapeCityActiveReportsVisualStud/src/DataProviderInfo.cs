/*
 * Holds a provider's display name and assembly-qualified factory type.
 */
namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class DataProviderInfo
    {
        public string? DisplayName { get; set; }
        public string? Type { get; set; }
    }
}
