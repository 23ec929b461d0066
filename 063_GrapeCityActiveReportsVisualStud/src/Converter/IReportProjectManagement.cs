/*
 * Project-level file operations: closing documents, deleting items, adding files or nested child
 * files, and obtaining a global resources folder path as a string.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IReportProjectManagement
    {
        void CloseDocument(string filePath);
        void DeleteItem(string filePath);
        void AddFileToProject(string filePath);
        void AddCodeBasedReportToProject(string filePath);
        void AddFileAsChildOfItem(string parentFilePath, string childFilePath);
        string EnsureGlobalResourcesFolder();
    }
}
