
namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Defines modes of rendering for reports with errors (failed to read them).
    /// </summary>
    public enum ErrorsRenderingMode
    {
        /// <summary>
        /// Skip report with errors when render reports.
        /// </summary>
        Skip = 0, 

        /// <summary>
        /// Render convert exception as generic message (<see cref="Errors.FailedToRead"/>).
        /// </summary>
        GenericMessage = 1
    }
}
