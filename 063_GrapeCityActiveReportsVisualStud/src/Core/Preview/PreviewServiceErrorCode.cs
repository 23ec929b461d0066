/*
 * Names the ways a report preview can fail: compilation, rendering, or no Rdf data.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.Preview
{
    public enum PreviewServiceErrorCode
    {
        ReportCompilationFailed,
        RenderingFailed,
        NoRdfDataGenerated,
    }
}
