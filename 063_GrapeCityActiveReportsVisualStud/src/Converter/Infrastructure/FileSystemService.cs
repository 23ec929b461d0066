/*
 * Thin wrapper over System.IO used by the config and project services that tolerates missing
 * paths: listing a missing directory yields an empty list, and deleting a missing file does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    public class FileSystemService : IFileSystemService
    {
        public IEnumerable<string> GetFiles(string path, string searchPattern, bool recursive)
        {
            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            if (!Directory.Exists(path))
            {
                return new string[0];
            }

            return Directory.GetFiles(path, searchPattern, option);
        }

        public void Delete(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Returns true for either a directory or a file at the path.
        /// </summary>
        public bool Exists(string path) => Directory.Exists(path) || File.Exists(path);

        /// <summary>
        /// Both members are virtual. Here, writing is a plain XDocument.Save, and suppression
        /// returns a shared scope whose Dispose does nothing.
        /// </summary>
        public virtual void WriteXml(string path, XDocument doc) => doc.Save(path);

        public virtual IDisposable SuppressFileChanges(IEnumerable<string> paths) => NullScope.Instance;

        private sealed class NullScope : IDisposable
        {
            internal static readonly NullScope Instance = new();
            public void Dispose() { }
        }
    }
}
