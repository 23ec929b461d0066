using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.References;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Infrastructure
{
    public class ConfigService : IConfigService
    {
        private readonly IFileSystemService _fs;
        /// <summary>
        /// XML namespace of the assemblyBinding section. New elements are created in it, and
        /// EnsureBindingRedirects looks up existing dependentAssembly, assemblyIdentity and
        /// bindingRedirect children only in this namespace.
        /// </summary>
        private static readonly XNamespace Ns = "urn:schemas-microsoft-com:asm.v1";
        /// <summary>
        /// Assembly names whose redirects are deleted rather than updated, and for which no
        /// redirect is ever added; matching ignores case.
        /// </summary>
        private static readonly HashSet<string> _frameworkBuiltIns = new(StringComparer.OrdinalIgnoreCase)
        {
            "System.ValueTuple",
        };

        public ConfigService(IFileSystemService fs) => _fs = fs;

        public void UpdateBindingRedirects(string configPath, Func<string, string> resolveVersion)
        {
            var doc = XDocument.Load(configPath);
            UpdateBindingRedirects(doc, resolveVersion);
            // Writing goes through the file system service rather than XDocument.Save, so any
            // override of WriteXml applies here.
            _fs.WriteXml(configPath, doc);
        }

        public void UpdateBindingRedirects(XDocument doc, Func<string, string> resolveVersion)
        {
            // Remove redirects for framework built-ins
            foreach (var depAssembly in doc.Descendants().Where(x => x.Name.LocalName == "dependentAssembly").ToList())
            {
                // Children are matched by local name only, so entries in any namespace, or none,
                // are handled. The ToList above takes a snapshot, so removing an element inside
                // the loop does not disturb enumeration.
                var identity = depAssembly.Elements().FirstOrDefault(e => e.Name.LocalName == "assemblyIdentity");
                var binding = depAssembly.Elements().FirstOrDefault(e => e.Name.LocalName == "bindingRedirect");
                // Entries lacking either child, or lacking a name, are left untouched.
                if (identity == null || binding == null) { continue; }

                var name = identity.Attribute("name")?.Value;
                if (string.IsNullOrEmpty(name)) { continue; }

                if (_frameworkBuiltIns.Contains(name))
                {
                    depAssembly.Remove();
                    continue;
                }

                var version = resolveVersion(name);
                if (!string.IsNullOrEmpty(version))
                {
                    binding.SetAttributeValue("oldVersion", $"0.0.0.0-{version}");
                    binding.SetAttributeValue("newVersion", version);
                }
            }
        }

        public void EnsureBindingRedirects(string configPath, IEnumerable<ReferenceInfo> references)
        {
            var doc = XDocument.Load(configPath);
            EnsureBindingRedirects(doc, references);
            _fs.WriteXml(configPath, doc);
        }

        public void EnsureBindingRedirects(XDocument doc, IEnumerable<ReferenceInfo> references)
        {
            // The configuration and runtime elements are looked up without a namespace; when
            // absent they are created and appended, so the chain down to assemblyBinding always
            // exists afterwards.
            var root = doc.Element("configuration");
            if (root == null)
            {
                root = new XElement("configuration");
                doc.Add(root);
            }

            var runtime = root.Element("runtime") ?? new XElement("runtime");
            if (root.Element("runtime") == null)
            {
                root.Add(runtime);
            }

            // The first assemblyBinding child is accepted in any namespace, but a newly created
            // one is placed in Ns.
            var assemblyBinding = runtime.Elements()
                .FirstOrDefault(e => e.Name.LocalName == "assemblyBinding");
            if (assemblyBinding == null)
            {
                assemblyBinding = new XElement(Ns + "assemblyBinding");
                runtime.Add(assemblyBinding);
            }

            // Snapshot of the existing redirects, kept in step with the removals below so the
            // matching loop never finds an entry already detached from the document.
            var existing = assemblyBinding.Elements(Ns + "dependentAssembly").ToList();

            // Remove redirects for framework built-ins
            foreach (var dep in existing.Where(e =>
                _frameworkBuiltIns.Contains(e.Element(Ns + "assemblyIdentity")?.Attribute("name")?.Value ?? ""))
                .ToList())
            {
                dep.Remove();
                existing.Remove(dep);
            }

            foreach (var reference in references)
            {
                if (_frameworkBuiltIns.Contains(reference.Name)) { continue; }
                if (string.IsNullOrWhiteSpace(reference.Version) || reference.Version == "0.0.0.0") { continue; }

                // Names are compared ignoring case. An existing entry without a bindingRedirect
                // child is kept as it is, and no second entry is added for it.
                var dep = existing.FirstOrDefault((XElement x) => string.Equals(
                    x.Element(Ns + "assemblyIdentity")?.Attribute("name")?.Value,
                    reference.Name,
                    StringComparison.OrdinalIgnoreCase));

                if (dep != null)
                {
                    var redirect = dep.Element(Ns + "bindingRedirect");
                    if (redirect != null)
                    {
                        redirect.SetAttributeValue("oldVersion", $"0.0.0.0-{reference.Version}");
                        redirect.SetAttributeValue("newVersion", reference.Version);
                    }
                    continue;
                }

                // A new entry uses the reference's public key token, or the literal text null when
                // it has none, and always a neutral culture.
                assemblyBinding.Add(new XElement(Ns + "dependentAssembly",
                    new XElement(Ns + "assemblyIdentity",
                        new XAttribute("name", reference.Name),
                        new XAttribute("publicKeyToken", reference.PublicKeyToken ?? "null"),
                        new XAttribute("culture", "neutral")),
                    new XElement(Ns + "bindingRedirect",
                        new XAttribute("oldVersion", $"0.0.0.0-{reference.Version}"),
                        new XAttribute("newVersion", reference.Version))));
            }
        }
    }
}
