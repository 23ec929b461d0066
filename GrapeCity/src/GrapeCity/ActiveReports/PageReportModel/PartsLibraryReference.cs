/*
 * Plain data holder that pairs a name string with a path string.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class PartsLibraryReference
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }
}
