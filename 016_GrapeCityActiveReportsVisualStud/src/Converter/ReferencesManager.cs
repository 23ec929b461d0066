/*
 * Edits the references, packages.config entries, website Bin files and binding redirects of Visual
 * Studio projects. It works through two routes: the live DTE object model (reference lookup,
 * project items, properties) and a fresh MSBuild load of the project file from disk, which is
 * changed and saved directly. Each public operation stands alone and needs no call order, apart
 * from the caller's own sequence of remove, clean and ensure steps. Failures inside an operation
 * are caught and reported through the OnFail event, so callers must subscribe to learn of errors.
 * The UI-thread check sits before each try block, so a wrong-thread call still throws.
 */
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Project = EnvDTE.Project;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Holds no state beyond its three events, so one instance can serve many projects. Each
    /// MSBuild-based method builds its own ProjectCollection, so edits are made to the file on disk
    /// rather than to the project Visual Studio has open.
    /// </summary>
    public class ReferencesManager
    {
        internal ReferencesManager() { }

        /// <summary>
        /// Raised by both RemoveReferenceMSBuild overloads after the items are removed but before
        /// Save, inside the try, so an exception from a handler skips the save and is reported
        /// through OnFail.
        /// </summary>
        internal event EventHandler<ReferencesManagerEventArgs> OnReferencesRemoved;
        internal event EventHandler<ReferencesManagerEventArgs> OnReferencesAdded;
        /// <summary>
        /// Carries the exception in Error and, as ProjectName, the short DTE project name, while
        /// removal events carry the full path.
        /// </summary>
        internal event EventHandler<ReferencesManagerEventArgs> OnFail;

        /// <summary>
        /// Matches the DTE reference name exactly and case-sensitively against the package id, with
        /// the NuGet package suffix appended when usePackageSuffix is set. A project whose Object
        /// is not a VSProject gives false.
        /// </summary>
        internal bool RefernceExists(Project project, string package, bool usePackageSuffix)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RefernceExists");

            // Only VSLangProj projects expose a References collection; other project kinds fall
            // through to false.
            if (project.Object is VSLangProj.VSProject vsproject)
            {
                var packageSuffix = usePackageSuffix ? Web.Design.NuGetHelper.PackageSuffix : string.Empty;
                foreach (VSLangProj.Reference reference in vsproject.References)
                {
                    if (reference != null && reference.Name == (package + packageSuffix))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the DTE reference names in the order the project lists them, as a new list the
        /// caller owns.
        /// </summary>
        internal IEnumerable<string> GetReferences(Project project)
        {
            List<string> references = new List<string>();
            ThreadHelper.ThrowIfNotOnUIThread("GetReferences");
            var vsproject = project.Object as VSLangProj.VSProject;
            foreach (VSLangProj.Reference reference in vsproject.References)
                references.Add(reference.Name);

            return references;
        }

        /// <summary>
        /// Adds each requested reference whose simple name is not already present, comparing
        /// case-insensitively, and saves the project file once at the end.
        /// </summary>
        internal void AddReferenceMSBuild(Project proj, List<string> references)
        {
            ThreadHelper.ThrowIfNotOnUIThread("AddReferenceMSBuild");
            try
            {
                var pc = new ProjectCollection();
                var p = pc.LoadProject(proj.FullName);
                var items = p.GetItems("Reference");
                foreach (var reference in references)
                {
                    if (items.Any(x => x.EvaluatedInclude.Split(new[] { ',' })[0].Equals(reference, StringComparison.OrdinalIgnoreCase)) == false)
                    {
                        // mscorlib is never added, even when the caller asks for it.
                        if (!reference.Equals("mscorlib", StringComparison.OrdinalIgnoreCase))
                            p.AddItem("Reference", reference);
                    }
                }
                p.Save();
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
            }

        }

        /// <summary>
        /// Removes every reference whose simple name passes the filter, tells subscribers which
        /// names went, then saves.
        /// </summary>
        internal void RemoveReferenceMSBuild(Project proj, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RemoveReferenceMSBuild");
            try
            {
                var pc = new ProjectCollection();

                var project = pc.LoadProject(proj.FullName);
                // ToList fixes the matches before any removal, so RemoveItem does not change a
                // collection that is still being enumerated.
                var references = project.GetItems("Reference")
                    .Where(item => filter(item.EvaluatedInclude.Split(new[] { ',' })[0])).ToList();

                // Maps each removed simple name to the value of its first direct metadata, such as
                // a HintPath, or to null when it has none.
                var check = new Dictionary<string, string>();

                foreach (var reference in references)
                {
                    project.RemoveItem(reference);
                    // Dictionary.Add throws on a second reference with the same simple name; the
                    // catch then reports OnFail and the project is not saved.
                    check.Add(reference.EvaluatedInclude.Split(new[] { ',' })[0], reference.DirectMetadata.FirstOrDefault()?.EvaluatedValue);
                }

                var args = new ReferencesManagerEventArgs(proj.FullName, check);

                OnReferencesRemoved?.Invoke(this, args);

                project.Save();
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Removes the references whose simple names are keys of the given dictionary and passes
        /// that same dictionary to OnReferencesRemoved, so handlers see the caller's entries rather
        /// than what was found.
        /// </summary>
        internal void RemoveReferenceMSBuild(Project proj, Dictionary<string, string> references)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RemoveReferenceMSBuild");
            try
            {
                var pc = new ProjectCollection();

                var project = pc.LoadProject(proj.FullName);
                var items = project.GetItems("Reference");

                // Matches are gathered first and removed afterwards, for the same reason the
                // filter overload calls ToList.
                var del = new List<ProjectItem>();

                foreach (var item in items)
                {
                    var itemName = item.EvaluatedInclude.Split(new[] { ',' })[0];
                    if (references.ContainsKey(itemName))
                    {
                        del.Add(item);
                    }
                }

                foreach (var d in del)
                {
                    project.RemoveItem(d);
                }

                var args = new ReferencesManagerEventArgs(proj.FullName, references);

                OnReferencesRemoved?.Invoke(this, args);

                project.Save();
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Rewrites existing redirects in App.* and Web.* .config items for the ids in packages,
        /// taking versions from the local NuGet folder.
        /// </summary>
        internal void UpdateBindingRedirects(Project project, Dictionary<string, Specification> packages)
        {
            ThreadHelper.ThrowIfNotOnUIThread("UpdateBindingRedirects");
            try
            {
                var nugetFolder = new DirectoryInfo(InstallationPack.LocalNuGetRepository.NuGetFolder);
                foreach (EnvDTE.ProjectItem projectItem in project.ProjectItems)
                {
                    if (!projectItem.Name.StartsWith("App.") && !projectItem.Name.StartsWith("Web."))
                        continue;

                    if (!projectItem.Name.EndsWith(".config"))
                        continue;

                    var file = projectItem.FileNames[0];
                    var cfg = XDocument.Load(file);

                    // Picks dependentAssembly elements whose first child is assemblyIdentity with
                    // a first attribute naming a package key. A first child that is not an
                    // element, such as a comment, fails the cast, and the whole call then ends in
                    // OnFail.
                    var bindingRedirects = cfg.Descendants()
                        .Where(x => x.Name.LocalName == "dependentAssembly" &&
                                    ((XElement)x.FirstNode).Name.LocalName == "assemblyIdentity" &&
                                    packages.ContainsKey(((XElement)x.FirstNode).FirstAttribute.Value))
                        .ToList();

                    var dependencies = UpdatableDependencies.GetDependeciesForUpdate(nugetFolder.FullName);
                    var targetFrameworkName = ProjectHelper.ConvertTargetFrameworkName(project.Properties.Item("TargetFrameworkMoniker").Value.ToString());
                    foreach (var el in bindingRedirects)
                    {
                        var id = ((XElement)el.FirstNode).FirstAttribute.Value;
                        var newVersion = ((XElement)el.LastNode).FirstAttribute;
                        var oldVersion = ((XElement)el.LastNode).LastAttribute;

                        var version = UpdatableDependencies.GetVersionForUpdated(targetFrameworkName, id, oldVersion.Value ?? String.Empty, dependencies);
                        // Only a package file named "{id}.{version}.nupkg" in the NuGet folder
                        // counts; if it is missing, the element is left as it is.
                        var pkg = nugetFolder.GetFiles($"{id}.{version}.nupkg").FirstOrDefault();
                        if (pkg != null)
                        {
                            var resver = NupkgReader.GetAssemblyVersion(pkg.FullName, id);
                            newVersion.Value = $"0.0.0.0-{resver}";
                            oldVersion.Value = resver;
                        }
                    }

                    // Each matching config is saved even when none of its redirects changed.
                    cfg.Save(file);
                }
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Strips package entries matching the filter, or any core package, from packages.config
        /// and packages.{ProjectName}.config. It returns id mapped to the attribute that follows
        /// id, normally the version.
        /// </summary>
        internal Dictionary<string, string> DeleteFromPackageConfig(Project project, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("DeleteFromPackageConfig");
            Dictionary<string, string> references = new Dictionary<string, string>();

            try
            {
                foreach (EnvDTE.ProjectItem projectItem in project.ProjectItems)
                {
                    if (projectItem.Name == "packages.config" || projectItem.Name == $"packages.{project.Name}.config")
                    {
                        var cfg = XDocument.Load(projectItem.FileNames[0]);
                        // ToList materializes the id attributes first, because removing parent
                        // elements during a lazy Descendants walk would disturb the enumeration.
                        cfg.Descendants("package").Select(x => x.Attribute("id")).ToList()
                            .ForEach(packageId =>
                            {
                                if (filter(packageId.Value) || InstallationPack.CorePackages.Keys.Contains(packageId.Value))
                                {
                                    packageId.Parent.Remove();
                                    // A duplicate id throws here; the catch reports OnFail, that
                                    // file is left unsaved, and the entries collected so far are
                                    // still returned.
                                    references.Add(packageId.Value, packageId.NextAttribute.Value);
                                }
                            });

                        cfg.Save(projectItem.FileNames[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
            }

            return references;
        }

        /// <summary>
        /// Deletes .dll, .refresh and .xml files, searching every subfolder under the website's Bin
        /// folder. A file goes when its name with extension passes the filter or contains any core
        /// package key anywhere in it, ignoring case.
        /// </summary>
        internal void DeleteFromWebSiteBin(Project project, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("DeleteFromWebSiteBin");
            try
            {
                // FullPath is read from the DTE website properties and "\Bin" is appended as text,
                // so a missing Bin folder simply means nothing to delete.
                var path = Path.Combine(project.Properties.Item("FullPath").Value.ToString() + "\\Bin");
                if (Directory.Exists(path))
                {
                    Directory.GetFiles(path, "*.*", SearchOption.AllDirectories)
                        .Where(filepath =>
                        {
                            var file = new FileInfo(filepath);
                            if (file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase) ||
                                file.Extension.Equals(".refresh", StringComparison.OrdinalIgnoreCase) ||
                                file.Extension.Equals(".xml", StringComparison.OrdinalIgnoreCase))
                            {
                                if (filter(file.Name))
                                    return true;

                                foreach (var package in InstallationPack.CorePackages.Keys)
                                {
                                    if (file.Name.IndexOf(package, StringComparison.OrdinalIgnoreCase) >= 0)
                                        return true;
                                }
                            }

                            return false;
                        })
                        .ForEach(file => { File.Delete(file); });
                }
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Makes sure every App.* or Web.* config has redirects for the non-product packages that
        /// are listed for the project's target framework. Missing configuration, runtime and
        /// assemblyBinding elements are created on the way.
        /// </summary>
        internal void EnsureBindingRedirects(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread("EnsureBindingRedirects");
            try
            {
                var nugetFolder = new DirectoryInfo(InstallationPack.LocalNuGetRepository.NuGetFolder);
                var dependencies = UpdatableDependencies.GetDependeciesForUpdate(nugetFolder.FullName);
                var targetFrameworkName = ProjectHelper.ConvertTargetFrameworkName(project.Properties.Item("TargetFrameworkMoniker").Value.ToString());

                foreach (EnvDTE.ProjectItem projectItem in project.ProjectItems)
                {
                    if (!projectItem.Name.StartsWith("App.") && !projectItem.Name.StartsWith("Web."))
                        continue;

                    if (!projectItem.Name.EndsWith(".config"))
                        continue;

                    var file = projectItem.FileNames[0];
                    var cfg = XDocument.Load(file);
                    // New assemblyBinding and dependentAssembly elements go in the asm.v1
                    // namespace, while the runtime element is created without one.
                    var ns = XNamespace.Get("urn:schemas-microsoft-com:asm.v1");
                    var configuration = cfg.Element("configuration");
                    if (configuration == null)
                    {
                        configuration = new XElement("configuration");
                        cfg.Add(configuration);
                    }

                    var runtime = configuration.Element("runtime") ?? new XElement("runtime");
                    if (configuration.Element("runtime") == null)
                    {
                        configuration.Add(runtime);
                    }

                    // An existing assemblyBinding is found by local name only, whatever its
                    // namespace; a new one is made only when none is found.
                    var assemblyBinding = runtime.Elements().FirstOrDefault(e => e.Name.LocalName == "assemblyBinding") ?? new XElement(ns + "assemblyBinding");
                    if (!runtime.Elements().Any(e => e.Name.LocalName == "assemblyBinding"))
                    {
                        runtime.Add(assemblyBinding);
                    }

                    Dictionary<string, Specification> packages = null;
                    // When the project's framework has no entry, the first framework in the
                    // dependency data stands in for it.
                    if (!dependencies.Data.TryGetValue(targetFrameworkName, out packages))
                    {
                        packages = dependencies.Data.FirstOrDefault().Value;
                    }

                    // This query is deferred and runs again for each package, so elements inserted
                    // earlier in the loop are found and not added twice.
                    var dependentAssemblies = assemblyBinding.Elements(ns + "dependentAssembly");

                    //processing items from NugetFolder
                    foreach (var item in packages)
                    {
                        // Packages whose names start with any prefix listed in
                        // IsRelatedToActiveReports are never redirected here.
                        if (IsRelatedToActiveReports(item.Key))
                            continue;

                        var newItem = item.Key;
                        var version = UpdatableDependencies.GetVersionForUpdated(targetFrameworkName, newItem, "0.0.0.0", dependencies);
                        var pkg = nugetFolder.GetFiles($"{newItem}.{version}.nupkg").FirstOrDefault();
                        if (pkg != null)
                        {
                            var resver = NupkgReader.GetAssemblyVersion(pkg.FullName, newItem);
                            var pkt = GetPublicKeyTokenFromNupkg(pkg.FullName, newItem);
                            // Both an assembly version and a public key token are required; an
                            // unsigned assembly gives an empty token and is skipped.
                            if (!string.IsNullOrEmpty(resver) && !string.IsNullOrEmpty(pkt))
                            {
                                // search for existing dependentAssembly element
                                var existingDependentAssembly = dependentAssemblies
                                    .Where(x => string.Equals(
                                        x.Element(ns + "assemblyIdentity")?.Attribute("name")?.Value,
                                        newItem,
                                        StringComparison.OrdinalIgnoreCase))
                                    .FirstOrDefault();

                                // An existing entry is only updated when it already has a
                                // bindingRedirect. An entry without one is left untouched, and a
                                // second one is not added.
                                if (existingDependentAssembly != null)
                                {
                                    // update
                                    var existingBindingRedirect = existingDependentAssembly.Element(ns + "bindingRedirect");
                                    if (existingBindingRedirect != null)
                                    {
                                        existingBindingRedirect.SetAttributeValue("newVersion", resver);
                                        existingBindingRedirect.SetAttributeValue("oldVersion", $"0.0.0.0-{resver}");
                                    }
                                }
                                else if (RefernceExists(project, item.Key, false))
                                {
                                    // insert new
                                    var dependentAssembly =
                                        new XElement(
                                            ns + "dependentAssembly",
                                            new XElement(
                                                ns + "assemblyIdentity",
                                                new XAttribute("name", newItem),
                                                new XAttribute("publicKeyToken", pkt),
                                                new XAttribute("culture", "neutral")),
                                            new XElement(
                                                ns + "bindingRedirect",
                                                new XAttribute("oldVersion", $"0.0.0.0-{resver}"),
                                                new XAttribute("newVersion", resver)));
                                    // New entries are written only for packages the project
                                    // references by their exact name, without the package suffix.
                                    assemblyBinding.Add(dependentAssembly);
                                }
                            }
                        }
                    }

                    // The config is saved whether or not anything changed.
                    cfg.Save(file);
                }
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Gives the public key token of the assembly named assemblyName inside a nupkg as
        /// lowercase hex, or null when there is no matching lib DLL or it cannot be read.
        /// </summary>
        private string GetPublicKeyTokenFromNupkg(string nupkgPath, string assemblyName)
        {
            using (var archive = System.IO.Compression.ZipFile.OpenRead(nupkgPath))
            {
                // Among the matching lib/ DLLs, the one with the longest path wins, and ties go to
                // the first in archive order. For example "lib/net462/Foo.dll" is chosen over
                // "lib/Foo.dll".
                var entry = archive.Entries
                    .Where(e => e.FullName.StartsWith("lib/", StringComparison.OrdinalIgnoreCase) &&
                                e.FullName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) &&
                                Path.GetFileNameWithoutExtension(e.Name).Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(e => e.FullName.Length)
                    .FirstOrDefault();

                if (entry == null)
                    return null;

                // Extract to temp file to read assembly info
                var tempFile = Path.GetTempFileName();
                try
                {
                    using (var stream = entry.Open())
                    using (var fs = File.Create(tempFile))
                    {
                        stream.CopyTo(fs);
                    }

                    // AssemblyName.GetAssemblyName needs a file path, hence the copy to a
                    // temporary file first.
                    var assemblyName_Parsed = AssemblyName.GetAssemblyName(tempFile);
                    var pkt = assemblyName_Parsed.GetPublicKeyToken();
                    // Bytes {0xAB, 0x01} become "AB-01" and then "ab01". An empty token array
                    // gives "".
                    return pkt != null ? BitConverter.ToString(pkt).Replace("-", "").ToLowerInvariant() : null;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // A failed delete of the temporary file is ignored so it cannot hide the
                    // result.
                    try { File.Delete(tempFile); } catch { }
                }
            }
        }

        /// <summary>
        /// True when the name starts, ignoring case, with one of the listed prefixes. These include
        /// two built from the first dot-separated part of the executing assembly's full name:
        /// "Abc.Def, Version=..." gives "Abc", so "Abc.Data" and "Abc.ActiveReports" are checked.
        /// </summary>
        private bool IsRelatedToActiveReports(string reference)
        {
            var language = Assembly.GetExecutingAssembly().FullName.Split(new[] { '.' })[0];
            return reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith(language + ".Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith(language + ".ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Removes every reference whose whole include starts with the serializer prefix. It saves
        /// only when something was removed, then unloads the project from its private collection.
        /// </summary>
        internal void ForceRemoveLegacySerializer(Project proj)
        {
            ThreadHelper.ThrowIfNotOnUIThread("ForceRemoveLegacySerializer");
            try
            {
                var pc = new ProjectCollection();
                var project = pc.LoadProject(proj.FullName);
                // ToList copies the items so removal does not alter the collection being walked.
                var refs = project.GetItems("Reference").ToList();
                bool changed = false;
                foreach (var item in refs)
                {
                    if (item.EvaluatedInclude.StartsWith("GrapeCity.ActiveReports.Serializer", StringComparison.OrdinalIgnoreCase))
                    {
                        project.RemoveItem(item);
                        changed = true;
                    }
                }
                if (changed)
                {
                    project.Save();
                }
                pc.UnloadProject(project);
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
            }
        }

        /// <summary>
        /// Deletes the whole runtime element, with every binding redirect in it, from items named
        /// exactly app.config or web.config in any letter case. It saves only when that element
        /// existed.
        /// </summary>
        internal void CleanAppConfig(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread("CleanAppConfig");
            try
            {
                foreach (EnvDTE.ProjectItem projectItem in project.ProjectItems)
                {
                    if (projectItem.Name.Equals("app.config", StringComparison.InvariantCultureIgnoreCase) ||
                        projectItem.Name.Equals("web.config", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var file = projectItem.FileNames[0];
                        if (File.Exists(file))
                        {
                            var cfg = XDocument.Load(file);
                            var configuration = cfg.Element("configuration");
                            if (configuration != null)
                            {
                                var runtime = configuration.Element("runtime");
                                if (runtime != null)
                                {
                                    runtime.Remove();
                                    cfg.Save(file);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnFail?.Invoke(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
            }
        }
    }

    internal class ReferencesManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Removal events set this to the project's full path and OnFail sets it to the DTE name.
        /// </summary>
        public string ProjectName;

        /// <summary>
        /// For the filter removal, maps each removed name to its first metadata value, which may be
        /// null. For the dictionary removal, it is the caller's dictionary. It stays null for
        /// OnFail.
        /// </summary>
        public IDictionary<string, string> References;

        /// <summary>
        /// Set only on OnFail arguments.
        /// </summary>
        public Exception Error;

        public ReferencesManagerEventArgs()
        {
        }

        public ReferencesManagerEventArgs(string prjName, IDictionary<string, string> references = null)
        {
            ProjectName = prjName;
            References = references;
        }

        /// <summary>
        /// Error is set only for OnFail arguments; on others this accessor and GetErrorStackTrace
        /// dereference null and throw NullReferenceException.
        /// </summary>
        public string GetErrorMessage()
        {
            return this.Error.Message;
        }

        public string GetErrorStackTrace()
        {
            return this.Error.StackTrace;
        }
    }
}
