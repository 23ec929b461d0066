/*
 * Resolves a file name against a root directory and rejects results outside it. ValidatePath
 * accepts relative paths and file URIs. It returns Invalid for other absolute URIs or paths the
 * Path APIs reject, and Prohibited when the full path escapes the root. The resolved path is
 * passed out only on Ok.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
  internal static class FilePathHelper
  {
    public static ValidationResult ValidatePath(string root, string fileName, out string absolutePath)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        absolutePath = null;
        return ValidationResult.Empty;
      }

      // A file URI becomes its local path. Because that path is rooted, Path.Combine returns it
      // unchanged, and the containment check decides the result.
      if (Uri.TryCreate(fileName, UriKind.Absolute, out var uri))
      {
        if (uri.IsFile)
          fileName = uri.LocalPath;
        else
        {
          absolutePath = null;
          return ValidationResult.Invalid;
        }
      }

      string basePath;
      try
      {
        // Combining the root with "." and normalising puts it in the same canonical form as the
        // candidate, so segments such as .. are resolved before the comparison.
        basePath = Path.GetFullPath(Path.Combine(root, "."));
        absolutePath = Path.GetFullPath(Path.Combine(root, fileName));
      }
      catch (ArgumentException)
      {
        absolutePath = null;
        return ValidationResult.Invalid;
      }

      // For example, root C:\Data with file name ..\secret.txt resolves to C:\secret.txt and is
      // Prohibited.
      if (!IsWithin(basePath, absolutePath))
      {
        absolutePath = null;
        return ValidationResult.Prohibited;
      }

      return ValidationResult.Ok;
    }

    private static bool IsWithin(string basePath, string path)
    {
      var baseDir = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      if (string.Equals(path, baseDir, StringComparison.OrdinalIgnoreCase))
        return true;
      // Appending a separator stops a sibling such as C:\DataOld from matching root C:\Data. The
      // comparison ignores case.
      return path.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    public enum ValidationResult
    {
      Ok,
      Empty,
      Prohibited,
      Invalid
    }
  }
}
