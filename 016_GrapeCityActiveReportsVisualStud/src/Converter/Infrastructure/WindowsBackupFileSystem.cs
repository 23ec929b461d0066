/*
 * Implements the backup file operations with System.IO and adds two project-file helpers. The
 * first detects an SDK-style project from the root element. The second uses MSBuild evaluation to
 * keep a backup folder's files out of a project's items.
 */
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.Build.Evaluation;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure;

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
            // MoveToContent skips the XML declaration and comments. A project counts as SDK-style
            // only when its root `<Project>` element carries an Sdk attribute, so an SDK given any
            // other way returns false.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Project")
                return reader.GetAttribute("Sdk") != null;
        }
        catch
        {
            // Unreadable project file: treat it as not SDK-style.
        }
        return false;
    }

    public void ExcludeBackupFolderFromProject(string projectFilePath, string folderName)
    {
        // Disposing the collection unloads the project once it has been saved.
        using var projectCollection = new ProjectCollection();
        var project = projectCollection.LoadProject(projectFilePath);

        var itemGroup = project.Xml.AddItemGroup();
        // For example, folderName "Backup" gives "Backup\**", which matches every file under that
        // folder recursively.
        var pattern = $"{folderName}\\**";

        // One Remove element per item type goes into a single new ItemGroup that is appended at
        // the end of the project, after the items it filters out.
        foreach (var itemType in new[] { "Compile", "EmbeddedResource", "None" })
        {
            var itemElement = project.Xml.CreateItemElement(itemType);
            itemElement.Remove = pattern;
            itemGroup.AppendChild(itemElement);
        }

        project.Save();
    }
}
