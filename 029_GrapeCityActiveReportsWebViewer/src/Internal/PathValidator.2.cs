/*
 * Resolves a file name against a root directory and reports whether the result stays inside it;
 * the absolute path is returned only for Ok.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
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

            // Absolute URIs are accepted only as file URIs, which are reduced to their local path;
            // any other scheme, such as http, is Invalid.
            if (Uri.TryCreate(fileName, UriKind.Absolute, out var url))
            {
                if (url.IsFile)
                {
                    fileName = url.LocalPath;
                }
                else
                {
                    absolutePath = null;
                    return ValidationResult.Invalid;
                }
            }

            string path;
            try
            {
                path = Path.GetFullPath(Path.Combine(root, fileName));
            }
            catch (ArgumentException)
            {
                absolutePath = null;
                return ValidationResult.Invalid;
            }

            // Appending a separator stops a sibling such as C:\reports2\a.rdlx from matching root
            // C:\reports. For example, ..\x.rdlx under C:\reports resolves to C:\x.rdlx and is
            // Prohibited, while the root itself still passes the equality test.
            var rootPrefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) || root.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                ? root
                : root + Path.DirectorySeparatorChar;
            if (!path.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase) && !path.Equals(root, StringComparison.OrdinalIgnoreCase))
            {
                absolutePath = null;
                return ValidationResult.Prohibited;
            }

            absolutePath = path;
            return ValidationResult.Ok;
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
