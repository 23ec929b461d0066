/*
 * Three failure kinds: report compilation, rendering, and no RDF data generated.
 */
namespace GrapeCity.ActiveReports.VisualStudio
{
    internal enum PreviewServiceErrorCode
    {
        ReportCompilationFailed,
        RenderingFailed,
        NoRdfDataGenerated
    }
}
