namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    /// <summary>
    /// A preview supplied by the host of the section report designer (Visual Studio registers one
    /// in the designer's services): it runs the report in the context's designer host and returns
    /// the resulting RDF document with its printer settings. Without one, the designer's preview
    /// tab runs the report itself.
    /// </summary>
    public interface IPreviewService
    {
        /// <summary>Runs the report of the context's designer host and returns the document.</summary>
        PreviewResult GetPreview(PreviewContext context);
    }
}
