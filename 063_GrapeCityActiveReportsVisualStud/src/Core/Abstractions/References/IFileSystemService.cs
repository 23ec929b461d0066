/*
 * Wraps file-system access for reference handling: listing files, checking, deleting, and writing
 * XML documents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References
{
    public interface IFileSystemService
    {
        IEnumerable<string> GetFiles(string path, string searchPattern, bool recursive);

        void Delete(string filePath);

        bool Exists(string path);

        void WriteXml(string path, XDocument doc);

        /// <summary>
        /// The returned IDisposable scopes the suppression for those paths.
        /// </summary>
        IDisposable SuppressFileChanges(IEnumerable<string> paths);
    }
}
