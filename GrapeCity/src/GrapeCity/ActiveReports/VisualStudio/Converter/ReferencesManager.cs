/*
 * Edits a Visual Studio project's references and config files on the UI thread, reading references
 * through the DTE project model. It adds and removes Reference items by loading the project file
 * through MSBuild evaluation and saving it back, and prunes packages.config entries and website
 * Bin files. It also rewrites binding redirects in App./Web. config files, using versions and
 * public key tokens taken from packages in a local NuGet folder. The mutating methods catch their
 * own exceptions and report them through OnFail instead of throwing. Removals are announced
 * through OnReferencesRemoved before the project file is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.IO.Compression;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using VSLangProj;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Callers outside this assembly can use the type but cannot create it, because the only
    /// constructor is internal.
    /// </summary>
    public class ReferencesManager
    {
        internal ReferencesManager()
        {
        }

        /// <summary>
        /// Raised by both RemoveReferenceMSBuild overloads with the project's FullName, whereas
        /// OnFail args carry the short proj.Name or project.Name.
        /// </summary>
        internal event EventHandler<ReferencesManagerEventArgs> OnReferencesRemoved;
        internal event EventHandler<ReferencesManagerEventArgs> OnReferencesAdded;
        /// <summary>
        /// Raised from each catch block with Error set and References left null, so handlers must
        /// not assume a reference map is present.
        /// </summary>
        internal event EventHandler<ReferencesManagerEventArgs> OnFail;

        /// <summary>
        /// Returns true only when a reference's Name matches package plus the optional suffix
        /// exactly and case-sensitively. A project whose Object is not a VSProject yields false.
        /// </summary>
        internal bool RefernceExists(Project project, string package, bool usePackageSuffix)
        {
            // DTE and VSLangProj objects must be touched on the UI thread, and this call throws at
            // once if the caller is on a background thread.
            ThreadHelper.ThrowIfNotOnUIThread("RefernceExists");
            {
                VSProject proj = project.Object as VSProject;
                if (proj != null)
                {
                    var suffix = usePackageSuffix ? NuGetHelper.PackageSuffix : string.Empty;
                    foreach (Reference reference in proj.References)
                    { // we need a full cycle because the call will fail if there is no an assembly in references
                        if (reference != null && reference.Name == (package + suffix))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the Name of every reference in DTE order. It expects project.Object to be a
        /// VSProject; otherwise the cast gives null, and the exception from the loop reaches the
        /// caller because nothing here catches it.
        /// </summary>
        internal IEnumerable<string> GetReferences(Project project)
        {
            var refs = new List<string>();

            ThreadHelper.ThrowIfNotOnUIThread("GetReferences");
            {
                foreach (Reference r in (project.Object as VSProject).References)
                {
                    refs.Add(r.Name);
                }
            }

            return refs;
        }

        /// <summary>
        /// Adds each name in references as a bare Reference include that the project lacks, then
        /// saves the project file even when nothing was added.
        /// </summary>
        internal void AddReferenceMSBuild(Project proj, List<string> references)
        {
            ThreadHelper.ThrowIfNotOnUIThread("AddReferenceMSBuild");
            try
            {
                // A fresh ProjectCollection per call means the project is read from the file on
                // disk and does not share evaluation state with other calls in this class.
                var collection = new Microsoft.Build.Evaluation.ProjectCollection();
                var msbuildProj = collection.LoadProject(proj.FullName);
                var projItems = msbuildProj.GetItems("Reference");
                foreach (var reference in references)
                {
                    if (!projItems.Any(x => x.EvaluatedInclude.Split(',')[0].Equals(reference, StringComparison.OrdinalIgnoreCase)))
                    {
                        // mscorlib is never written as an explicit Reference item, even when it is
                        // requested and missing.
                        if (!reference.Equals("mscorlib", StringComparison.OrdinalIgnoreCase))
                            msbuildProj.AddItem("Reference", reference);
                    }
                }
                msbuildProj.Save();
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Removes every Reference whose simple name passes filter, then reports the removed names
        /// with the value of each item's first direct metadata.
        /// </summary>
        internal void RemoveReferenceMSBuild(Project proj, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RemoveReferenceMSBuild");
            try
            {
                var collection = new Microsoft.Build.Evaluation.ProjectCollection();
                var msbuildProj = collection.LoadProject(proj.FullName);
                var references = msbuildProj.GetItems("Reference")
                    .Where(item => filter.Invoke(item.EvaluatedInclude.Split(',')[0])).ToList();
                var refs = new Dictionary<string, string>();
                foreach (var reference in references)
                {
                    msbuildProj.RemoveItem(reference);
                    // The value is the first direct metadata of the item, whatever its name, or
                    // null when the item has none. Two includes with the same simple name make Add
                    // throw, which skips the save so the file stays unchanged and raises OnFail.
                    refs.Add(reference.EvaluatedInclude.Split(',')[0], reference.DirectMetadata.FirstOrDefault()?.EvaluatedValue);
                }
                var args = new ReferencesManagerEventArgs(proj.FullName, refs);
                // Handlers run before Save, so if Save then fails they have already seen the
                // removals, and OnFail follows.
                OnReferencesRemoved?.Invoke(this, args);
                msbuildProj.Save();
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Removes References whose simple name matches a package key in any of four spellings,
        /// then reports the full input map rather than only the items actually removed.
        /// </summary>
        internal void RemoveReferenceMSBuild(Project proj, Dictionary<string, string> packageReferences)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RemoveReferenceMSBuild");
            try
            {
                var collection = new Microsoft.Build.Evaluation.ProjectCollection();
                var msbuildProj = collection.LoadProject(proj.FullName);
                var projItems = msbuildProj.GetItems("Reference");
                // Removal is deferred to a second loop so the collection returned by GetItems is
                // not changed while it is being enumerated.
                var itemsToRemove = new List<Microsoft.Build.Evaluation.ProjectItem>();
                foreach (var item in projItems)
                {
                    var refr = item.EvaluatedInclude.Split(',')[0];
                    if (packageReferences.ContainsKey(refr)
                        || packageReferences.ContainsKey(refr + ".VS2022")
                        || packageReferences.ContainsKey(refr + NuGetHelper.PackageSuffix)
                        || packageReferences.ContainsKey(refr + ".VS2022" + NuGetHelper.PackageSuffix))
                    {
                        itemsToRemove.Add(item);
                    }
                }
                foreach (var item in itemsToRemove)
                {
                    msbuildProj.RemoveItem(item);
                }
                var args = new ReferencesManagerEventArgs(proj.FullName, packageReferences);
                OnReferencesRemoved?.Invoke(this, args);
                msbuildProj.Save();
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(proj.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Rewrites the existing binding redirects, in every App.* or Web.* config, for assemblies
        /// named in packages, setting each one to the assembly version found in the matching local
        /// nupkg.
        /// </summary>
        internal void UpdateBindingRedirects(Project project, Dictionary<string, Specification> packages)
        {
            ThreadHelper.ThrowIfNotOnUIThread("UpdateBindingRedirects");
            try
            {
                var nugetFolder = new DirectoryInfo(InstallationPack.LocalNuGetRepository.NuGetFolder);
                // Look for web.config or app.config
                foreach (ProjectItem item in project.ProjectItems)
                {
                    // StartsWith and EndsWith here are case-sensitive, so "App.Debug.config" is
                    // processed but "app.config" is not.
                    if (item.Name.StartsWith("App.") || item.Name.StartsWith("Web."))
                    {
                        if (item.Name.EndsWith(".config"))
                        {
                            var filename = item.FileNames[0];
                            var xDoc = XDocument.Load(filename);
                            // The query depends on element positions: the first child node must be
                            // the assemblyIdentity element, and its first attribute must be the
                            // name. A comment in first position makes the cast throw, which ends
                            // the whole update through OnFail.
                            var dependentAssemblies =
                                xDoc.Descendants().Where(x =>
                                    x.Name.LocalName == "dependentAssembly" &&
                                    ((XElement)x.FirstNode).Name.LocalName == "assemblyIdentity" &&
                                    packages.ContainsKey(((XElement)x.FirstNode).FirstAttribute.Value)
                                ).ToList();

                            var updatableDependecies = UpdatableDependencies.GetDependeciesForUpdate(nugetFolder.FullName);
                            // The target framework moniker is converted into the key that
                            // UpdatableDependencies uses to pick the version set for this
                            // framework.
                            var structureFramework = Converter.ProjectHelper.ConvertTargetFrameworkName(project.Properties.Item("TargetFrameworkMoniker").Value.ToString());
                            foreach (var dependency in dependentAssemblies)
                            {
                                var value = ((XElement)dependency.FirstNode).FirstAttribute.Value;
                                // The bindingRedirect element is taken to be the last child, with
                                // oldVersion as its first attribute and newVersion as its last.
                                var oldVersion = ((XElement)dependency.LastNode).FirstAttribute;
                                var newVersion = ((XElement)dependency.LastNode).LastAttribute;
                                var version = Converter.UpdatableDependencies.GetVersionForUpdated(structureFramework, value, newVersion.Value ?? String.Empty, updatableDependecies);
                                // The package file is looked up as "{id}.{version}.nupkg" in the
                                // local folder. When no such file exists, the redirect is left as
                                // it was.
                                var file = nugetFolder.GetFiles($"{value}.{version}.nupkg").FirstOrDefault();

                                if (file != null)
                                {
                                    var assemblyVersion = NupkgReader.GetAssemblyVersion(file.FullName, value);
                                    oldVersion.Value = $"0.0.0.0-{assemblyVersion}";
                                    newVersion.Value = assemblyVersion;
                                }
                            }

                            // The config is saved whether or not any redirect was changed.
                            xDoc.Save(filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Removes package entries that pass filter or belong to the core packages, and returns a
        /// map from each removed id to the value of the attribute that follows id. On failure, the
        /// map holds what was collected before the exception.
        /// </summary>
        internal Dictionary<string, string> DeleteFromPackageConfig(Project project, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("DeleteFromPackageConfig");
            var references = new Dictionary<string, string>();
            try
            {
                foreach (ProjectItem item in project.ProjectItems)
                {
                    // Both the shared packages.config and the per-project form
                    // packages.<ProjectName>.config are handled.
                    if ((item.Name == "packages.config") || (item.Name == $"packages.{project.Name}.config"))
                    {
                        var filename = item.FileNames[0];
                        var xDoc = XDocument.Load(filename);
                        // ToList materializes the id attributes first, so removing their parent
                        // elements inside ForEach does not disturb the Descendants enumeration. A
                        // package element without an id gives a null attribute and throws.
                        xDoc.Descendants("package").Select(x => x.Attribute("id"))
                            .ToList().ForEach((packageId) =>
                            {
                                if (filter.Invoke(packageId.Value) ||
                                    InstallationPack.CorePackages.Keys.Contains(packageId.Value))
                                {
                                    packageId.Parent.Remove();
                                    // A duplicate id makes Add throw after the element is already
                                    // gone in memory. The catch then runs before Save, so that
                                    // file is left untouched.
                                    references.Add(packageId.Value, packageId.NextAttribute.Value);
                                }
                            });
                        xDoc.Save(filename);
                    }
                }
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
                }
            }
            return references;
        }

        /// <summary>
        /// Deletes .dll, .refresh and .xml files from the website's Bin folder and all of its
        /// subfolders when their names pass filter or contain a core package key.
        /// </summary>
        internal void DeleteFromWebSiteBin(Project project, Func<string, bool> filter)
        {
            ThreadHelper.ThrowIfNotOnUIThread("DeleteFromWebSiteBin");
            try
            {
                // The path is FullPath with "\Bin" appended, and Path.Combine with a single
                // argument returns it unchanged. A missing folder means nothing is deleted.
                var binPath = Path.Combine(project.Properties.Item("FullPath").Value.ToString() + @"\Bin");
                if (Directory.Exists(binPath))
                {
                    Directory.GetFiles(binPath, "*.*", SearchOption.AllDirectories)
                        .Where(filepath =>
                        {
                            FileInfo fi = new FileInfo(filepath);
                            if (fi.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase) ||
                                fi.Extension.Equals(".refresh", StringComparison.OrdinalIgnoreCase) ||
                                fi.Extension.Equals(".xml", StringComparison.OrdinalIgnoreCase))
                            {
                                // filter receives the file name with its extension, for example
                                // "Foo.dll", not a bare assembly name.
                                if (filter.Invoke(fi.Name))
                                {
                                    return true;
                                }
                                foreach (var item in InstallationPack.CorePackages.Keys)
                                {
                                    // A case-insensitive substring test, so a core key "Foo.Core"
                                    // matches both "Foo.Core.dll" and "Foo.Core.Extras.xml".
                                    if (fi.Name.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        })
                        .ForEach((file) => 
                        { 
                            // Files are deleted one at a time, and the first failing delete stops
                            // the rest and raises OnFail.
                            File.Delete(file);
                        });
                }
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Ensures every non-product dependency listed for the project's framework has a binding
        /// redirect in each App.* or Web.* config, updating existing entries and adding missing
        /// ones. Any configuration, runtime or assemblyBinding element that is absent is created.
        /// </summary>
        internal void EnsureBindingRedirects(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread("EnsureBindingRedirects");
            try
            {
                var nugetFolder = new DirectoryInfo(InstallationPack.LocalNuGetRepository.NuGetFolder);
                var updatableDeps = UpdatableDependencies.GetDependeciesForUpdate(nugetFolder.FullName);
                var structureFramework = Converter.ProjectHelper.ConvertTargetFrameworkName(project.Properties.Item("TargetFrameworkMoniker").Value.ToString());
                // Look for web.config or app.config
                foreach (ProjectItem item in project.ProjectItems)
                {
                    if (item.Name.StartsWith("App.") || item.Name.StartsWith("Web."))
                    {
                        if (item.Name.EndsWith(".config"))
                        {
                            string filename = item.FileNames[0];
                            XDocument xDoc = XDocument.Load(filename);
                            // This is the assembly binding namespace that the runtime expects. New
                            // elements are created in it, and dependentAssembly lookups use it
                            // too.
                            XNamespace ns = XNamespace.Get(@"urn:schemas-microsoft-com:asm.v1");
                            XElement configuration = xDoc.Element("configuration");
                            if (configuration == null)
                            {
                                configuration = new XElement("configuration");
                                xDoc.Add(configuration);
                            }
                            XElement runtime = configuration.Element("runtime") == null
                                ? new XElement("runtime")
                                : configuration.Element("runtime");
                            if (configuration.Element("runtime") == null)
                                configuration.Add(runtime);
                            // An existing assemblyBinding is found by local name in any namespace,
                            // and only a new one is created in the asm.v1 namespace.
                            XElement assemblyBinding =
                                runtime.Elements().FirstOrDefault(e => e.Name.LocalName == "assemblyBinding") ??
                                new XElement(ns + "assemblyBinding");
                            if (!runtime.Elements().Any(e => e.Name.LocalName == "assemblyBinding"))
                                runtime.Add(assemblyBinding);

                            // When the framework has no entry, the first version set in Data is
                            // used. If Data is empty, specifications is null and the loop below
                            // throws, which reports through OnFail.
                            if (!updatableDeps.Data.TryGetValue(structureFramework, out Dictionary<string, Specification> specifications))
                            {
                                specifications = updatableDeps.Data.FirstOrDefault().Value;
                            }
                            // Elements is deferred, so each lookup below sees dependentAssembly
                            // elements added earlier in the same loop.
                            IEnumerable<XElement> dependentAssemblies = assemblyBinding.Elements(ns + "dependentAssembly");
                            foreach (var dependency in specifications)
                            {
                                // Product-family assemblies are skipped and keep whatever
                                // redirects the config already has.
                                if (!IsRelatedToActiveReports(dependency.Key))
                                {
                                    var name = dependency.Key;
                                    var version = UpdatableDependencies.GetVersionForUpdated(structureFramework, name, "0.0.0.0", updatableDeps);
                                    var file = nugetFolder.GetFiles($"{name}.{version}.nupkg").FirstOrDefault();
                                    if (file != null)
                                    {
                                        var assemblyVersion = NupkgReader.GetAssemblyVersion(file.FullName, name);
                                        var publicKeyToken = GetPublicKeyTokenFromNupkg(file.FullName, name);
                                        // An entry is written only when both the assembly version
                                        // and the public key token could be read from the package.
                                        if (!string.IsNullOrEmpty(assemblyVersion) && !string.IsNullOrEmpty(publicKeyToken))
                                        {
                                            var existingBindingRedirect = dependentAssemblies
                                                .FirstOrDefault(x => string.Equals(
                                                    x.Element(ns + "assemblyIdentity")?.Attribute("name")?.Value,
                                                    name,
                                                    StringComparison.OrdinalIgnoreCase));
                                            // An existing entry has only its bindingRedirect
                                            // versions rewritten. Its publicKeyToken and culture
                                            // are kept, and an entry without a bindingRedirect
                                            // child is left as is.
                                            if (existingBindingRedirect != null)
                                            {
                                                var bindingRedirectElem = existingBindingRedirect.Element(ns + "bindingRedirect");

                                                if (bindingRedirectElem != null)
                                                {
                                                    bindingRedirectElem.SetAttributeValue("newVersion", assemblyVersion);
                                                    bindingRedirectElem.SetAttributeValue("oldVersion", $"0.0.0.0-{assemblyVersion}");
                                                }
                                            }
                                            else
                                            {
                                                var dependentAssemblyElem = new XElement(ns + "dependentAssembly",
                                                    new XElement(ns + "assemblyIdentity", new XAttribute("name", name), new XAttribute("publicKeyToken", publicKeyToken), new XAttribute("culture", @"neutral")),
                                                    new XElement(ns + "bindingRedirect", new XAttribute("oldVersion", $"0.0.0.0-{assemblyVersion}"), new XAttribute("newVersion", assemblyVersion))
                                                );
                                                assemblyBinding.Add(dependentAssemblyElem);
                                            }
                                        }
                                    }
                                }
                            }
                            xDoc.Save(filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (OnFail != null)
                {
                    OnFail(this, new ReferencesManagerEventArgs(project.Name) { Error = ex });
                }
            }
        }

        /// <summary>
        /// Reads the public key token of assemblyName from a .dll inside the nupkg, and returns
        /// lowercase hex or null when the entry is missing or cannot be read.
        /// </summary>
        private string GetPublicKeyTokenFromNupkg(string nupkgPath, string assemblyName)
        {
            using (var archive = ZipFile.OpenRead(nupkgPath))
            {
                // Take the matching entry with the longest path
                var entry = archive.Entries
                    .Where(e => e.FullName.StartsWith("lib/", StringComparison.OrdinalIgnoreCase)
                             && e.FullName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                             && Path.GetFileNameWithoutExtension(e.Name).Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(e => e.FullName.Length)
                    .FirstOrDefault();

                // For example, given "lib/net462/Foo.dll" (18 characters) and
                // "lib/netstandard2.0/Foo.dll" (26), the longer one is chosen. Equal lengths keep
                // archive order, because OrderByDescending is stable.
                if (entry == null) return null;

                // AssemblyName.GetAssemblyName needs a file path, so the zip entry is copied to a
                // temporary file first.
                string tempFile = Path.GetTempFileName();
                try
                {
                    using (var entryStream = entry.Open())
                    using (var fileStream = System.IO.File.Create(tempFile))
                    {
                        entryStream.CopyTo(fileStream);
                    }

                    var asmName = AssemblyName.GetAssemblyName(tempFile);
                    var publicKeyToken = asmName.GetPublicKeyToken();
                    // Bytes {0x0A, 0xFF} become "0A-FF" and then "0aff". An unsigned assembly
                    // gives an empty array, hence "", which the caller treats like null.
                    return publicKeyToken != null ? BitConverter.ToString(publicKeyToken).Replace("-", "").ToLowerInvariant() : null;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // The temporary file is removed on every path, and errors from the delete are
                    // ignored so they cannot replace the return value.
                    try { System.IO.File.Delete(tempFile); } catch { }
                }
            }
        }

        /// <summary>
        /// Returns true when reference starts, ignoring case, with one of the listed family
        /// prefixes, and those names are left out of redirect generation.
        /// </summary>
        private bool IsRelatedToActiveReports(string reference)
        {
            var assemblyPrefix = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            return reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith($"{assemblyPrefix}.Data", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith($"{assemblyPrefix}.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                   reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Carries the project name, an optional reference map and an optional exception for the three
    /// events of ReferencesManager.
    /// </summary>
    internal class ReferencesManagerEventArgs : EventArgs
    {
        public ReferencesManagerEventArgs() : base()
        {
        }

        /// <summary>
        /// References defaults to null, which is how the failure events are built.
        /// </summary>
        public ReferencesManagerEventArgs(string prjName, Dictionary<string, string> references = null) : base()
        {
            ProjectName = prjName;
            References = references;
        }

        public string ProjectName;

        /// <summary>
        /// Maps a reference or package name to a second value, which is the first metadata value
        /// for removals by filter and the caller's own values for removals by package map.
        /// </summary>
        public Dictionary<string, string> References;

        public string Message;

        public Exception Error;

        /// <summary>
        /// Error must be set before this is called, otherwise it throws a NullReferenceException.
        /// Only OnFail args set it.
        /// </summary>
        public string GetErrorMessage()
        {
            return Error.Message;
        }

        public string GetErrorStackTrace()
        {
            return Error.StackTrace;
        }
    }
}
