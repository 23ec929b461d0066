/*
 * Edits project files directly through MSBuild evaluation rather than through the NuGet installer:
 * it adds or removes PackageReference items and rewrites entries in packages.config. Each public
 * method first switches to the Visual Studio main thread, loads the project into a new
 * ProjectCollection and passes the Project to private helpers. The add and remove helpers look up
 * an existing reference by exact name, so adding a present package or removing an absent one
 * changes nothing, and they save the project after each change. The packages.config path is found
 * among the evaluated items, and that XML is rewritten in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    internal class NuGetPackageMsBuildService : INuGetPackageMsBuildService
    {
        public async Task AddPackageReferencesAsync(string projectPath, IDictionary<string, string> packages, IReferencesLogger logger = null)
        {
            // The switch happens before the project is loaded so that every MSBuild and Visual
            // Studio call below runs on the main thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            // A new collection per call means the project is read from disk each time, so edits
            // saved by an earlier call are seen.
            var projects = new ProjectCollection();
            var project = projects.LoadProject(projectPath);

            // The logger gets only the file name without extension, for example "App.csproj" gives
            // "App".
            var projectName = Path.GetFileNameWithoutExtension(projectPath);

            foreach (var package in packages)
            {
                // The dictionary value is used as the version only when no reference with that
                // name exists, and an existing reference keeps its old version. The logger is told
                // the reference was added in either case.
                AddPackageReference(project, package.Key, package.Value);
                logger?.ReferenceAdded(projectName, package.Key);
            }
        }

        public async Task RemovePackageReferencesAsync(string projectPath, IDictionary<string, string> packages, IReferencesLogger logger = null)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var projects = new ProjectCollection();
            var project = projects.LoadProject(projectPath);

            var projectName = Path.GetFileNameWithoutExtension(projectPath);

            foreach (var package in packages)
            {
                // Logged as removed even when the project had no such reference.
                RemovePackageReference(project, package.Key);
                logger?.ReferenceRemoved(projectName, package.Key);
            }
        }

        public async Task UpdatePackagesConfigAsync(string projectPath, string packageName, string packageVersion)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var projects = new ProjectCollection();
            var project = projects.LoadProject(projectPath);

            // A null result, meaning no evaluated item ends with packages.config, becomes a
            // FileNotFoundException before any XML is read.
            string packagesConfigPath = GetPackagesConfigPath(project);
            if (string.IsNullOrEmpty(packagesConfigPath))
            {
                throw new FileNotFoundException("Could not find packages.config in the project.");
            }

            UpdatePackagesConfigFile(packagesConfigPath, packageName, packageVersion);
        }

        private string GetPackagesConfigPath(Project project)
        {
            foreach (var item in project.AllEvaluatedItems)
            {
                // The match is case-insensitive and also catches includes such as
                // "sub\Packages.Config". The first match wins and is combined with the project
                // directory.
                if (item.EvaluatedInclude.EndsWith("packages.config", StringComparison.OrdinalIgnoreCase))
                {
                    return Path.Combine(project.DirectoryPath, item.EvaluatedInclude);
                }
            }
            return null;
        }

        private void UpdatePackagesConfigFile(string packagesConfigPath, string packageName, string packageVersion)
        {
            var xmlDoc = new XmlDocument();
            // With these settings, a file that contains a DTD makes loading throw, and no external
            // resources are resolved.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };

            using (var reader = XmlReader.Create(packagesConfigPath, settings))
            {
                xmlDoc.Load(reader);
            }

            // "//packages" takes the first packages element anywhere in the document. If there is
            // none, the method throws before anything is changed.
            XmlNode packagesNode = xmlDoc.SelectSingleNode("//packages");
            if (packagesNode == null)
            {
                throw new InvalidOperationException("Invalid packages.config format.");
            }

            XmlNode packageNode = null;
            foreach (XmlNode node in packagesNode.SelectNodes("package"))
            {
                // The id comparison is exact and case-sensitive, so "Foo" and "foo" count as
                // different packages.
                if (node.Attributes?["id"]?.Value == packageName)
                {
                    packageNode = node;
                    break;
                }
            }
            if (packageNode != null)
            {
                // An existing entry has its version attribute overwritten in place.
                XmlAttribute versionAttribute = packageNode.Attributes["version"];
                if (versionAttribute != null)
                {
                    versionAttribute.Value = packageVersion;
                }
            }
            else
            {
                // A package not yet listed is appended with both id and version.
                XmlElement newPackageNode = xmlDoc.CreateElement("package");
                newPackageNode.SetAttribute("id", packageName);
                newPackageNode.SetAttribute("version", packageVersion);
                packagesNode.AppendChild(newPackageNode);
            }

            // The document is saved back over the file it was read from.
            xmlDoc.Save(packagesConfigPath);
        }

        private void AddPackageReference(Project project, string packageName, string packageVersion)
        {
            // This check skips duplicates, so calling the method twice with the same name adds
            // only one item.
            if (GetPackageReference(project, packageName) == null)
            {
                project.AddItem("PackageReference", packageName, new[]
                {
                    new KeyValuePair<string, string>("Version", packageVersion)
                });
                // The project is saved after each added package, so a batch of N new packages
                // writes the file N times.
                project.Save();
            }
        }

        private void RemovePackageReference(Project project, string packageName)
        {
            var reference = GetPackageReference(project, packageName);
            if (reference != null)
            {
                project.RemoveItem(reference);
                project.Save();
            }
        }

        private Microsoft.Build.Evaluation.ProjectItem GetPackageReference(Project project, string packageName)
        {
            // Returns the first PackageReference whose evaluated include equals the name exactly,
            // or null if there is none.
            return project.Items
                .Where(item => item.ItemType == "PackageReference" && item.EvaluatedInclude == packageName)
                .FirstOrDefault();
        }
    }
}
