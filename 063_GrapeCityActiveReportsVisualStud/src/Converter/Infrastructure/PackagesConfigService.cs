/*
 * Strips package entries chosen by a filter from a packages config XML file and reports what was
 * removed. The path overload loads the file, delegates to the in-memory overload and saves the
 * result in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    public class PackagesConfigService : IPackagesConfigService
    {
        public IDictionary<string, string> Remove(string configPath, System.Func<string, bool> filter)
        {
            var doc = XDocument.Load(configPath);
            var removed = Remove(doc, filter);
            doc.Save(configPath);
            return removed;
        }

        public IDictionary<string, string> Remove(XDocument doc, System.Func<string, bool> filter)
        {
            var removed = new Dictionary<string, string>();
            // Only package elements without a namespace are matched, and entries missing an id or
            // version are never removed. A duplicate id keeps the last version seen: entries for
            // one id at 1.0 then 2.0 report 2.0.
            foreach (var el in doc.Descendants("package").ToList())
            {
                var id = el.Attribute("id")?.Value;
                var version = el.Attribute("version")?.Value;
                if (id != null && version != null && filter(id))
                {
                    removed[id] = version;
                    el.Remove();
                }
            }
            return removed;
        }
    }
}
