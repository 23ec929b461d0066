/*
 * Reads and edits Reference items in an MSBuild project file held as XML, keeping one loaded
 * XDocument per project path in a case-insensitive cache. Reads go through Load, which fills the
 * cache. Each add or remove edits the cached document and then calls Flush, which writes the file
 * inside a file-change suppression scope and drops the cache entry, so the next access rereads
 * from disk. Save writes a cached document only if one is still held, for example after
 * GetReferences alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    public class XmlProjectFileService : IProjectFileService
    {
        private readonly IFileSystemService _fs;
        private readonly Dictionary<string, XDocument> _cache = new(StringComparer.OrdinalIgnoreCase);

        public XmlProjectFileService(IFileSystemService fs) => _fs = fs;

        public IEnumerable<ReferenceInfo> GetReferences(string projectPath)
        {
            var doc = Load(projectPath);
            var ns = Ns(doc);
            // Element names take the root's namespace, so both namespaced and bare project files
            // match. Each reference's version is left empty, and items whose Include yields no
            // name are dropped.
            return doc.Descendants(ns + "Reference")
                .Select(e => new ReferenceInfo(
                    GetName(e.Attribute("Include")?.Value ?? ""),
                    string.Empty))
                .Where(r => !string.IsNullOrEmpty(r.Name))
                .ToList();
        }

        public void AddReference(string projectPath, string reference)
        {
            var doc = Load(projectPath);
            var ns = Ns(doc);
            // The new reference joins the first ItemGroup that already holds a Reference. If there
            // is none, a fresh ItemGroup is created and appended to the root.
            var group = doc.Root?.Elements(ns + "ItemGroup")
                .FirstOrDefault((XElement g) => g.Elements(ns + "Reference").Any())
                ?? new XElement(ns + "ItemGroup");
            if (doc.Root?.Elements(ns + "ItemGroup").Contains(group) != true)
            {
                doc.Root?.Add(group);
            }

            group.Add(new XElement(ns + "Reference", new XAttribute("Include", reference)));
            Flush(projectPath, doc);
        }

        public void RemoveReference(string projectPath, string reference)
        {
            var doc = Load(projectPath);
            var ns = Ns(doc);
            doc.Descendants(ns + "Reference")
                .Where(e => GetName(e.Attribute("Include")?.Value ?? "").Equals(reference, StringComparison.OrdinalIgnoreCase))
                .ToList()
                .ForEach(e => e.Remove());
            Flush(projectPath, doc);
        }

        public void Save(string projectPath)
        {
            if (!_cache.TryGetValue(projectPath, out var doc)) { return; }
            Flush(projectPath, doc);
        }

        private void Flush(string projectPath, XDocument doc)
        {
            // Dropping the cache entry before writing means later calls reload the file from disk
            // instead of reusing this document.
            _cache.Remove(projectPath);
            using (_fs.SuppressFileChanges(new[] { projectPath }))
            {
                _fs.WriteXml(projectPath, doc);
            }
        }

        private XDocument Load(string projectPath)
        {
            if (!_cache.TryGetValue(projectPath, out var doc))
            {
                doc = XDocument.Load(projectPath);
                _cache[projectPath] = doc;
            }
            return doc;
        }

        private static XNamespace Ns(XDocument doc) => doc.Root?.Name.Namespace ?? XNamespace.None;

        private static string GetName(string include) => include.Split(',')[0].Trim();
    }
}
