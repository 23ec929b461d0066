/*
 * Copies the files of project items into a backup folder beside each project file before
 * conversion. CreateBackupFiles makes one uniquely named folder per project the first time that
 * project's path appears, then copies each item's main and child files into it. Copy errors are
 * passed to the UI service and the loop carries on.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
  internal class BackupService
  {
    private readonly IConverterUIService _uiService;
    private readonly IBackupFileSystem _fileSystem;
    
    public BackupService(IConverterUIService uiService, IBackupFileSystem fileSystem)
    {
      _uiService = uiService;
      _fileSystem = fileSystem;
    }

    /// <summary>
    /// Returns false as soon as any project path passes the same URI check that makes
    /// CreateBackupFiles skip an item; an empty sequence gives true.
    /// </summary>
    public bool CanBackupAll(IEnumerable<IConvertableProjectItem> projectItems)
    {
      foreach (var projectItem in projectItems)
        if (Uri.IsWellFormedUriString(projectItem.ProjectFilePath, UriKind.RelativeOrAbsolute)) return false;

      return true;
    }

    public void CreateBackupFiles(IEnumerable<IConvertableProjectItem> projectItems)
    {
      // Keyed by project path ignoring case, so all items of one project share a single backup
      // folder.
      var createdBackupFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

      foreach (var item in projectItems)
      {
        var projectFilePath = item.ProjectFilePath;
        // Only projects whose kind equals this GUID get .bak added to the name of each copy.
        var backupSuffix = (item.ProjectKind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase) ? ".bak" : string.Empty);
        if (!createdBackupFolders.TryGetValue(projectFilePath, out var backupFolderPath))
        {
          if (Uri.IsWellFormedUriString(projectFilePath, UriKind.RelativeOrAbsolute))
            continue;

          backupFolderPath = CreateUniqueBackupFolder(projectFilePath);
          createdBackupFolders.Add(projectFilePath, backupFolderPath);

          if (_fileSystem.IsNewSdkStyleProject(projectFilePath))
          {
            _fileSystem.ExcludeBackupFolderFromProject(projectFilePath, ArReportConverterHelpers.BackupFolder);
          }
        }

        var projectFolder = Path.GetDirectoryName(projectFilePath);
        // backupFolderPath ends with a separator, so this yields the folder itself
        // (C:\p\ARConverterBackup\ gives C:\p\ARConverterBackup), recreating it if it was removed.
        if(!_fileSystem.DirectoryExists(Path.GetDirectoryName(backupFolderPath)))
          _fileSystem.CreateDirectory(Path.GetDirectoryName(backupFolderPath));
        foreach (var copyFilePath in GetBackupFiles(item).Distinct())
        {
          if (string.IsNullOrEmpty(Path.GetFileName(copyFilePath)))
            continue;

          // Files under the project folder keep their relative path, so C:\p\Reports\R.cs goes to
          // <backup>\Reports\R.cs; other files land in the backup root under their file name.
          var backupPath = copyFilePath.Contains(projectFolder)
            ? Path.Combine(backupFolderPath, copyFilePath.Substring(projectFolder.Length + 1))
            : Path.Combine(backupFolderPath, Path.GetFileName(copyFilePath));

          if (!_fileSystem.DirectoryExists(Path.GetDirectoryName(backupPath)))
            _fileSystem.CreateDirectory(Path.GetDirectoryName(backupPath));

          try
          {
            _fileSystem.CopyFile(copyFilePath, backupPath + backupSuffix, false);
          }
          catch (IOException e)
          {
            _uiService.ShowError(e);
          }
        }
      }
    }

    /// <summary>
    /// Tries ARConverterBackup, then ARConverterBackup1, 2 and so on, and creates the first one
    /// that does not exist, with a trailing separator.
    /// </summary>
    private string CreateUniqueBackupFolder(string path)
    {
      var backupFolderPath = Path.Combine(Path.GetDirectoryName(path), ArReportConverterHelpers.BackupFolder);

      if (_fileSystem.DirectoryExists(backupFolderPath))
      {
        var i = 1;
        while (_fileSystem.DirectoryExists(backupFolderPath + i.ToString()))
          i++;

        backupFolderPath = backupFolderPath + i.ToString();
      }

      backupFolderPath = backupFolderPath + Path.DirectorySeparatorChar;

      _fileSystem.CreateDirectory(backupFolderPath);

      return backupFolderPath;
    }

    private static IEnumerable<string> GetBackupFiles(IConvertableProjectItem item)
    {
      yield return item.MainFile;
      foreach (var childFile in item.ChildFiles)
        yield return childFile;
    }
  }
}
