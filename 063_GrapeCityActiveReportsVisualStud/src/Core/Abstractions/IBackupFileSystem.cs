/*
 * File-system calls for backups: checking and creating folders, copying with optional overwrite,
 * detecting SDK-style projects and excluding a folder from a project.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    public interface IBackupFileSystem
    {
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void CopyFile(string source, string dest, bool overwrite);
        bool IsNewSdkStyleProject(string projectFilePath);
        void ExcludeBackupFolderFromProject(string projectFilePath, string folderName);
    }
}
