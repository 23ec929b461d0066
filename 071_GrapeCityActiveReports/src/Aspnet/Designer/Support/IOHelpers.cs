using System;
using System.IO;
using System.Linq;
using System.Text.Json;


namespace GrapeCity.ActiveReports.Aspnet.Designer.Support
{
    static class PathValidator
    {
        public enum ValidationResult
        {
            Ok,
            Empty,
            Prohibited,
            Invalid
        }

        /// <summary>
        /// Safely combines <paramref name="root"/> and <paramref name="fileName"/> into the absolute file path.
        /// Depending on the scenario the result will be of the following:
        /// <see cref="ValidationResult.Empty"/> - <paramref name="fileName"/> param is empty string (null, "", "    ").
        /// <see cref="ValidationResult.Prohibited"/> - the resulting path is "outside" the Root, e.g. <paramref name="fileName"/> = "/root/../secretfile".
        /// <see cref="ValidationResult.Invalid"/> - <paramref name="fileName"/> or <paramref name="root"/> are invalid for this machine, e.g. have invalid characters like ![?*"].
        /// <see cref="ValidationResult.Ok"/> - <paramref name="absolutePath"/> can be used to access the resource safely.
        /// </summary>
        /// <param name="root">Some root folder until which access is allowed.</param>
        /// <param name="fileName">Any file path. If it is absolute path the relative file path from Root will be used.</param>
        /// <param name="absolutePath">
        /// Path that <see cref="ValidationResult.Ok"/> result query without any file system checks. 
        /// It's safe to use this value to access to file system.
        /// </param>
        public static ValidationResult ValidatePath(string root, string fileName, out string absolutePath)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                absolutePath = null;
                return ValidationResult.Empty;
            }

            // Absolute URIs are accepted only when they are file URIs, and their local path is
            // then checked like any other name. An absolute URI of any other scheme, such as an
            // http link, returns Invalid.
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

            string fp, rt;
            try
            {
                // Path.Combine returns fileName unchanged when it is rooted, so an absolute name
                // outside root is caught by the prefix test below. GetFullPath resolves ".."
                // segments first, so "a\..\..\x" is judged by where it really lands.
                fp = Path.GetFullPath(Path.Combine(root, fileName));
                rt = Path.GetFullPath(root);
            }
            catch (ArgumentException)
            {
                absolutePath = null;
                return ValidationResult.Invalid;
            }
            // The trailing separator stops a sibling folder from passing the prefix test. For
            // example, root "C:\data" must not accept "C:\database\x".
            var rootPath = rt.EndsWith(Path.DirectorySeparatorChar.ToString()) || rt.EndsWith(Path.AltDirectorySeparatorChar.ToString()) ? rt : rt + Path.DirectorySeparatorChar;
            // The comparison ignores case. The root folder itself, with or without a trailing
            // separator, also counts as inside.
            if (!fp.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) && !String.Equals(fp, rt.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                absolutePath = null;
                return ValidationResult.Prohibited;
            }
            absolutePath = fp;
            return ValidationResult.Ok;
        }

        public static string GetRelativePath(string fromPath, string toPath)
        {
            // Without a trailing separator the last segment of fromPath is treated as a file name.
            // From "C:\a\b" to "C:\a\b\c.txt" would then give "b\c.txt" instead of "c.txt". An
            // empty fromPath throws here.
            if (fromPath.Last() != Path.DirectorySeparatorChar)
                fromPath += Path.DirectorySeparatorChar;

            var fromUri = new Uri(fromPath);
            var toUri = new Uri(toPath);

            // MakeRelativeUri returns '/' separators and percent-escapes; both are turned back
            // into a plain path.
            return Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }
    }

    static class ObjectJsonExtensions
    {
        /// <summary>
        /// The stream is rewound so the caller reads from the start; the caller owns and disposes
        /// it.
        /// </summary>
        public static Stream ToJsonStream(this object obj)
        {
            var ms = new MemoryStream();
            JsonSerializer.Serialize<object>(ms, obj, JsonDefaults.JsonSerializerOptions);
            ms.Position = 0;
            return ms;
        }
    }
}
