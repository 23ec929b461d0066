/*
 * Finds and rewrites references to other resources inside report XML: subreports, libraries,
 * master reports, external images, themes and shared data sources. Both public methods parse the
 * bytes, bind namespace prefixes to the root's default namespace, and run the same XPath
 * selectors. The lateBinding flag adds drillthrough selectors to the set. UpdateReferences then
 * saves the changed document back to bytes.
 */
using GrapeCity.ActiveReports.Web.Designer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ReportReferences
    {
        /// <summary>
        /// Drillthrough targets are only searched when a caller passes lateBinding as true.
        /// </summary>
        private static readonly Dictionary<string, string[]> LateBindingResourceSelectorGroups = new Dictionary<string, string[]>
        {
            {
                "report", new[]
                {
                    "//ns:Drillthrough/ns:ReportName",
                    "//ns:CustomProperty[ns:Name=\"calendar:Action.Drillthrough\"]/ns:Value"
                }
            },
        };

        /// <summary>
        /// The group keys are never read by the methods below; only the flattened selector lists
        /// are used. The image selectors match only images whose Source is missing or External.
        /// </summary>
        private static readonly Dictionary<string, string[]> ResourceSelectorGroups = new Dictionary<string, string[]>
        {
            {
                "report", new[]
                {
                    "//ns:Subreport/ns:ReportName",
                    "//rdl:Libraries/rdl:Library/rdl:Path",
                    "//ns:Libraries/ns:Library/ns:Path",
                    "//ns:CustomProperty[ns:Name=\"MasterReport\"]/ns:Value"
                }
            },
            {
                "image", new[]
                {
                    "//ns:Image[not(ns:Source) or (ns:Source = \"External\")]/ns:Value",
                    "//ns:BackgroundImage[not(ns:Source) or (ns:Source = \"External\")]/ns:Value"
                }
            },
            {
                "theme", new[]
                {
                    "//rdl:ReportThemes/ns:ThemeUri",
                    "//ns:ReportThemes/ns:ThemeUri",
                    "//ns:CustomProperty[ns:Name = \"Theme\"]/ns:Value"
                }
            },
            {
                "dataSourceReference", new[]
                {
                    "//ns:DataSources/ns:DataSource/ns:DataSourceReference"
                }
            },
        };

        /// <summary>
        /// Returns the text of every matched element, skipping empty values and removing
        /// duplicates. The result is a deferred query, so the XPath runs when the caller enumerates
        /// it.
        /// </summary>
        public static IEnumerable<string> GetReferences(byte[] content, bool lateBinding = false)
        {
            var xDocument = GetXDocument(content);
            if (xDocument.Root == null)
                return Array.Empty<string>();
            var namespaceManager = GetNamespaceManager(xDocument);
            var selectorGroups = ResourceSelectorGroups.Concat(lateBinding ? LateBindingResourceSelectorGroups : Enumerable.Empty<KeyValuePair<string, string[]>>());
            return selectorGroups
                .SelectMany(d => d.Value, (pair, selector) => new { pair, selector })
                .SelectMany(d => xDocument.XPathSelectElements(d.selector, namespaceManager), (d, element) => new {d, element})
                .Where(d => !string.IsNullOrEmpty(d.element.Value))
                .Select(d => d.element.Value)
                .Distinct();
        }

        /// <summary>
        /// Replaces each matched element whose whole value is a key in referencesMap. For example,
        /// with {"a.rdlx" → "b.rdlx"}, a Subreport ReportName of "a.rdlx" becomes "b.rdlx", while
        /// values that are not keys stay unchanged. An empty map returns the input array without
        /// parsing it.
        /// </summary>
        public static byte[] UpdateReferences(byte[] content, Dictionary<string, string> referencesMap, bool lateBinding = false)
        {
            if (!referencesMap.Any())
                return content;
            var xDocument = GetXDocument(content);
            var namespaceManager = GetNamespaceManager(xDocument);
            var selectorGroups = ResourceSelectorGroups.Concat(lateBinding ? LateBindingResourceSelectorGroups : Enumerable.Empty<KeyValuePair<string, string[]>>());
            var elements = selectorGroups
                .SelectMany(d => d.Value, (pair, selector) => new { pair, selector })
                .SelectMany(d => xDocument.XPathSelectElements(d.selector, namespaceManager), (d, element) => new { d, element } )
                .Where(d => referencesMap.ContainsKey(d.element.Value))
                .Select(d => d.element);
            foreach (var element in elements)
            {
                element.SetValue(referencesMap[element.Value]);
            }

            return GetContent(xDocument);
        }

        /// <summary>
        /// XPath has no default namespace, so "ns" is bound to the root's default namespace. This
        /// lets the selectors match elements in whatever namespace the report declares. "rdl" is
        /// bound to one fixed URI.
        /// </summary>
        private static XmlNamespaceManager GetNamespaceManager(XDocument xDocument)
        {
            XNamespace defaultNamespace = xDocument.Root.GetDefaultNamespace();
            var namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("ns", defaultNamespace.NamespaceName);
            namespaceManager.AddNamespace("rdl", "http://schemas.calrorenamics.com/reporting/2005/02/reportdefinition");

            return namespaceManager;
        }

        /// <summary>
        /// Any load failure is rethrown as InvalidReportContentException, carrying the parser's
        /// message.
        /// </summary>
        private static XDocument GetXDocument(byte[] b)
        {
            try
            {
                using var ms = new MemoryStream(b);
                return XDocument.Load(ms);
            }
            catch (Exception e)
            {
                throw new InvalidReportContentException($"Report XML content is invalid. {e.Message}");
            }
        }

        private static byte[] GetContent(XDocument xmlDocument)
        {
            using var ms = new MemoryStream();
            xmlDocument.Save(ms);
            ms.Position = 0;
            // ToArray copies the whole buffer whatever Position is.
            return ms.ToArray();
        }
    }
}
