/*
 * Provides the file operations the backup step needs, backed directly by System.IO, plus two
 * project-file helpers: one detects SDK-style projects from the root element, the other edits the
 * project through MSBuild so the backup folder's contents are not picked up as project items.
 */
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    internal sealed class WindowsBackupFileSystem : IBackupFileSystem
    {
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public void CopyFile(string source, string dest, bool overwrite) => File.Copy(source, dest, overwrite);

        public bool IsNewSdkStyleProject(string projectFilePath)
        {
            try
            {
                using var reader = XmlReader.Create(projectFilePath);
                // Only the root element is read: a root named Project with any Sdk attribute, even
                // an empty one, counts as SDK-style; another root, a missing file or malformed XML
                // gives false.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Project")
                {
                    var sdk = reader.GetAttribute("Sdk");
                    return sdk != null;
                }
            }
            catch
            {
                // Fall through – treat as legacy
            }
            return false;
        }

        public void ExcludeBackupFolderFromProject(string projectFilePath, string folderName)
        {
            using var collection = new ProjectCollection();
            var project = collection.LoadProject(projectFilePath);
            // Each call appends a new item group, so calling twice leaves two identical groups in
            // the file.
            var newGroup = project.Xml.AddItemGroup();
            // For example folderName "Backup" gives "Backup\**", matching every file below that
            // folder.
            var removePattern = folderName + @"\**";

            var itemTypes = new[] { "Compile", "EmbeddedResource", "None" };
            foreach (var itemType in itemTypes)
            {
                var element = project.Xml.CreateItemElement(itemType);
                element.Remove = removePattern;
                newGroup.AppendChild(element);
            }
            // Saves back to the same path; the ProjectCollection is disposed on leaving the
            // method, unloading the project.
            project.Save();
        }
    }
}
