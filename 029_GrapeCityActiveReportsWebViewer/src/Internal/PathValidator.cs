namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using System;
  using System.IO;

  internal static class PathValidator
  {
    /// <summary>
    /// Validates that the <paramref name="fileName"/> doesn't cause the Path Traversal vulnerability
    /// </summary>
    /// <param name="root">Absolute path to a folder which contains some files, e.g. _viewerFolder</param>
    /// <param name="fileName">Relative path to a file in the <paramref name="root"/>, e.g. path-to-validate</param>
    /// <param name="absolutePath">Absolute path to the file. If the path is invalid null value will be returned.</param>
    /// <returns>Returns ValidationResult.Ok if the field is valid.</returns>
    public static ValidationResult ValidatePath(string root, string fileName, out string absolutePath)
    {
      // file name could be empty (not specified) to return the viewer stuff files
      if (string.IsNullOrWhiteSpace(fileName))
      {
        absolutePath = null;
        return ValidationResult.Empty;
      }

      // Absolute URIs are accepted only with the file scheme and are reduced to their local path.
      // Http and other schemes are Invalid.
      if (Uri.TryCreate(fileName, UriKind.Absolute, out var uri))
      {
        if (uri.IsFile)
        {
          fileName = uri.LocalPath;
        }
        else
        {
          absolutePath = null;
          return ValidationResult.Invalid;
        }
      }

      string pathName, rootPath;
      try
      {
        // Combine returns a rooted fileName unchanged, and GetFullPath resolves "..". So with root
        // C:\r, the name ..\x becomes C:\x and fails the prefix check.
        pathName = Path.GetFullPath(Path.Combine(root, fileName));
        rootPath = Path.GetFullPath(root);
      }
      catch (ArgumentException)
      {
        // Only ArgumentException maps to Invalid. Other exceptions from GetFullPath propagate to
        // the caller.
        absolutePath = null;
        return ValidationResult.Invalid;
      }

      // The trailing separator keeps a sibling such as C:\reports2 from matching root C:\reports.
      // The root folder itself passes through the equality test.
      var rootCheck = rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()) || rootPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()) ? rootPath : rootPath + Path.DirectorySeparatorChar;
      if (!pathName.StartsWith(rootCheck, StringComparison.OrdinalIgnoreCase) &&
          !string.Equals(pathName, rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
      {
        absolutePath = null;
        return ValidationResult.Prohibited;
      }
      else
      {
        absolutePath = pathName;
        return ValidationResult.Ok;
      }
    }

    /// <summary>
    /// The result of validating a path for the Path Traversal attack
    /// </summary>
    public enum ValidationResult
    {
      /// <summary>
      /// Parameter represents valid value
      /// </summary>
      Ok,

      /// <summary>
      /// Parameter is empty, e.g. null, empty string, contains whitespaces
      /// </summary>
      Empty,

      /// <summary>
      /// Parameter presents a path outside the root folder, that is prohibited 
      /// </summary>
      Prohibited,

      /// <summary>
      /// Parameter presents an invalid path
      /// </summary>
      Invalid
    }
  }

}
