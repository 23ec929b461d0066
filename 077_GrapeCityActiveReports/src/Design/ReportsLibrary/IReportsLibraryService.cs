using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
    /// <summary>
    /// Provides a collection of ARPL report libraries.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IReportsLibraryService
    {
        /// <summary>
        /// Loads the report to the library.
        /// </summary>
        /// <param name="reportPath">The full path to the report.</param>
        void LoadReport(string reportPath);

        /// <summary>
        /// Loads all reports from the providen folder.
        /// </summary>
        /// <param name="path">The full path to the folder.</param>
        void LoadFromFolder(string path);

        /// <summary>
        /// Clears the library.
        /// </summary>
        void Clear();
    }

}
