using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// This GUID is the COM interface identifier, so changing it breaks callers that look the
    /// service up by it.
    /// </summary>
    [Guid("CF292A02-50D2-45E1-877C-029FCCFFE24C")] //IID
    public interface IReportConverterService
    {
        /// <summary>
        ///Get the number of report items need to be converting.
        /// </summary>
        /// <param name="uiService">The VS Design Interface</param>
        /// <param name="processingMode"> Report project processing mode.</param>
        /// <returns>The number of report items need to be converting.</returns>
        ValueTask<int> GetCountReportItemsAsync(IUIService uiService, ProcessingMode processingMode);

        /// <summary>
        /// Run the report converter.
        /// </summary>
        /// <param name="uiService">The VS Design Interface</param>
        /// <param name="processingMode"> Report project processing mode.</param>
        /// <returns>True if the converter finished successfully.</returns>
        ValueTask<bool> RunConverterAsync(IUIService uiService, ProcessingMode processingMode);

        /// <summary>
        /// Get all errors while running converter.
        /// </summary>
        /// <returns>String with errors.</returns>
        string GetErrors();
    }
}
