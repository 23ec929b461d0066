/*
 * Exposes the current working directory, read anew on each access, as a DirectoryInfo and as a
 * file URI with forward slashes and a trailing slash.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class DocumentPaths
    {
        public static DirectoryInfo DocumentDirectory => new DirectoryInfo(Directory.GetCurrentDirectory());

        public static Uri DocumentDirectoryUri
        {
            get
            {
                var fName = DocumentDirectory.FullName + "/";
                fName = "file://" + fName.Replace("\\", "/");
                return new Uri(fName);
            }
        }
    }
}
