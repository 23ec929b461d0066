/*
 * Confines file names to a root directory and computes relative paths between locations.
 * ValidatePath sorts a name into one of four results: empty, invalid, outside the root, or
 * accepted. It hands back the resolved absolute path only when the name is accepted.
 */
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class PathValidator
    {
        public static ValidationResult ValidatePath(string root, string fileName, out string absolutePath)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                absolutePath = null;
                return ValidationResult.Empty;
            }

            // Absolute URIs are accepted only with the file scheme, which is reduced to its local
            // path; an http URI, for example, returns Invalid.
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

            string absoluteFilePath;
            try
            {
                // GetFullPath collapses ".." segments, so the containment test below sees the real
                // target. For example, root C:\Reports with name ..\Other\a.rdlx resolves to
                // C:\Other\a.rdlx and is Prohibited. An absolute fileName replaces root in Combine
                // and is judged by the same test.
                absoluteFilePath = Path.GetFullPath(Path.Combine(root, fileName));
            }
            catch (ArgumentException)
            {
                absolutePath = null;
                return ValidationResult.Invalid;
            }

            // Case-insensitive prefix test against root ending with a separator, so a sibling folder
            // sharing the root's name prefix does not pass.
            var rootPrefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) || root.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                ? root
                : root + Path.DirectorySeparatorChar;
            // The root path itself is also accepted when it is given without a trailing separator.
            if (!absoluteFilePath.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(absoluteFilePath, root, StringComparison.OrdinalIgnoreCase))
            {
                absolutePath = null;
                return ValidationResult.Prohibited;
            }

            absolutePath = absoluteFilePath;
            return ValidationResult.Ok;
        }

        /// <summary>
        /// fromPath must be non-empty. Appending a separator makes MakeRelativeUri treat its last
        /// segment as a folder, and the result is unescaped and uses backslashes. For example, from
        /// C:\r to C:\r\sub\a.rdlx gives sub\a.rdlx.
        /// </summary>
        public static string GetRelativePath(string fromPath, string toPath)
        {
            //Determines if directory or file was passed
            if (fromPath.Last() != Path.DirectorySeparatorChar)
                fromPath += Path.DirectorySeparatorChar;

            var from = new Uri(fromPath);
            var to = new Uri(toPath);
            return Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString().Replace('/', '\\'));
        }

        public enum ValidationResult
        {
            Ok,
            Empty,
            Prohibited,
            Invalid,
            // FileResourceRepository's name for Ok.
            Success = Ok
        }
    }
}
