/*
 * Installs, uninstalls and rewrites NuGet package references for a Visual Studio project.
 * NugetPackageManager tries each package in turn, first against a configured local repository and
 * then against a public feed. It raises events for each package so callers can track progress and
 * collect failures. The feed address and local repository are static and are overwritten by every
 * constructor call. For projects without packages.config, the work is passed to
 * NuGetPackageMsBuildService, which loads the project file through MSBuild, adds or removes
 * PackageReference items and saves after each change; that service can also edit an existing
 * packages.config file directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using NuGet.Configuration;
using NuGet.VisualStudio;
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
public class NugetPackageManager
{
    /// <summary>
    /// Fallback feed, used when the user setting cannot be read or is not an absolute, well-formed
    /// URI.
    /// </summary>
    private const string NuGetDefaultFeedURL = "https://www.nuget.org/api/v2/";
    /// <summary>
    /// Static, so every instance shares these values, and each new manager overwrites them when
    /// SetNugetSettings runs.
    /// </summary>
    private static String nugetUri;
    private static NuGetRepository localNuGetRepository;

    /// <summary>
    /// Carries out the actual install, uninstall and restore calls; it is required, so the
    /// constructor rejects null.
    /// </summary>
    private readonly INugetPackageService _packageService;

    /// <summary>
    /// For each package, the "-ing" event is raised before the attempt and is followed by either
    /// the matching completed event or OnFail; all three receive the same args instance, so OnFail
    /// handlers see Error set on it.
    /// </summary>
    public event EventHandler<PackageManagerEventArgs> OnPackageUninstalling;
    public event EventHandler<PackageManagerEventArgs> OnPackageUninstalled;
    public event EventHandler<PackageManagerEventArgs> OnPackageInstalling;
    public event EventHandler<PackageManagerEventArgs> OnPackageInstalled;
    public event EventHandler<PackageManagerEventArgs> OnFail;

    public NugetPackageManager(INugetPackageService packageService)
    {
        _packageService = packageService ?? throw new ArgumentNullException(nameof(packageService));
        SetNugetSettings();
    }

    /// <summary>
    /// Читаем пользовательские настройки в реестре
    /// </summary>
    private void SetNugetSettings()
    {
        // Starting from the default means any exception from the settings read leaves a usable
        // value.
        String nugetUrl = NuGetDefaultFeedURL;
        try
        {
            nugetUrl = Design.GlobalUserSettings.GetString("NuGetFeedURL", NuGetDefaultFeedURL);
        }
        catch { }


        // A relative or malformed value, for example "packages", fails the absolute-URI check, so
        // the default feed is used instead.
        nugetUri = Uri.IsWellFormedUriString(nugetUrl, UriKind.Absolute) ? nugetUrl : NuGetDefaultFeedURL;

        // The kind of this repository decides which local install route InstallPackagesAsync tries
        // before the public feed.
        localNuGetRepository = InstallationPack.LocalNuGetRepository;
    }

    public INugetPackageService NuGetPackageServiceInstance { get => _packageService; }

    public async Task<Dictionary<string, string>> InstallPackagesAsync
        (EnvDTE.Project project, IDictionary<string, string> packages, ReferencesManager referencesManager, bool ignoreDependencies = true)
    {
        // Switches to the UI thread because the EnvDTE project and the package service calls below
        // run on it.
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        var list = new Dictionary<string, string>();
        // An index loop is used so the event args can carry a 1-based position and the total; for
        // example, the third of five packages reports 3 and 5.
        for (int i = 0; i < packages.Count; i++)
        {
            var package = packages.ElementAt(i);
            string packageName = package.Key;
            string packageVersion = package.Value;
            Exception exception = null;

            var args = new PackageManagerEventArgs(project.Name, packageName, packageVersion, i + 1, packages.Count);

            OnPackageInstalling?.Invoke(this, args);

            bool result = false;

            // Only the extension and registry repository kinds get a local attempt, and each call
            // installs just one package, wrapped in a single-entry dictionary; any other
            // repository kind goes straight to the public feed.
            if (localNuGetRepository is NuGetExtensionRepository)
            {
                NuGetExtensionRepository repo = (NuGetExtensionRepository)localNuGetRepository;
                result = _packageService.InstallFromVSExtension(repo.ExtensionId, false, ignoreDependencies,
                    project, new Dictionary<string, string> { { packageName, packageVersion } },
                    out exception);
            }
            else if (localNuGetRepository is NuGetRegistryRepository)
            {
                NuGetRegistryRepository repo = (NuGetRegistryRepository)localNuGetRepository;

                result = _packageService.InstallFromRegistry(repo.RepositoryKey, false, ignoreDependencies, project,
                    new Dictionary<string, string> { { packageName, packageVersion } }, out exception);
            }

            // The public feed is used when the local attempt failed or was never made; its
            // exception replaces any earlier one.
            if (!result)
            {
                result = _packageService.InstallFromPublicFeed(nugetUri, project, packageName, packageVersion,
                    ignoreDependencies, out exception);
            }
            // A failed install still counts as success when the project already has a reference
            // with the package's name.
            if (!result && referencesManager.RefernceExists(project,packageName,false)) 
            {
                // если ссылка есть, то считаем, что все ок
                result = true;
            }

            // Only successful packages go into the returned dictionary; because the input is keyed
            // by name, Add cannot meet a duplicate key.
            if (result)
            {
                list.Add(packageName, packageVersion);
                OnPackageInstalled?.Invoke(this, args);
            }
            else
            {
                args.Error = exception;
                OnFail?.Invoke(this, args);
            }
        }
        // Restore runs once after the loop, even when some packages failed or the input was empty.
        _packageService.Restore(project);
        return list;
    }

    public async Task<bool> UninstallPackagesAsync(EnvDTE.Project project, IEnumerable<string> packageNames)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        // The result stays true only if every uninstall succeeds, so empty input returns true.
        bool result = true;
        foreach (string packageName in packageNames)
        {
            Exception exception;
            // The position is always 0 here, and Count() enumerates packageNames again on each
            // iteration.
            var args = new PackageManagerEventArgs(project.Name, packageName, null, 0, packageNames.Count());

            OnPackageUninstalling?.Invoke(this, args);

            if (_packageService.UninstallPackage(project, packageName, out exception))
            {
                OnPackageUninstalled?.Invoke(this, args);
            }
            else
            {
                result = false;
                args.Error = exception;
                OnFail?.Invoke(this, args);
            }
        }
        return result;
    }

    /// <summary>
    /// Запускаем функцию, которая вернет true, когда добавление пакета закончится
    /// </summary>
    public void Confirm(EnvDTE.Project project, string package, Func<string, ValueTask<bool>> check)
    {
        // JoinableTaskFactory.Run blocks the caller until polling ends; the method returns
        // nothing, so the caller cannot tell whether the check ever passed.
        ThreadHelper.JoinableTaskFactory.Run(async () =>
        {
            int maxAttempts = 10;
            int attempts = 0;
            // A false check is followed by a 500 ms delay, and this happens even after the tenth
            // check, so a check that never passes costs ten calls and ten delays.
            while (attempts < maxAttempts) // пробуем 5 секунд с интервалом 500 мс
            {
                if (await check(package))
                    break;
                await Task.Delay(500);
                attempts++;
            }
        });
    }

    /// <summary>
    /// Обновляем секцию ItemGroup в проекте, для подключения пакетов Nuget. для случая, когда packages.config отсутствует
    /// </summary>
    internal async Task UpdatePackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> packages)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        // With an empty dictionary the method returns before the project file is loaded.
        if (!packages.Any())
            return;
        var msbuildSrv = new NuGetPackageMsBuildService();

        // Removing before adding makes the requested version win, because AddPackageReference
        // skips names that are already present; for example, an existing Foo 1.0 with Foo 2.0
        // requested ends up as Foo 2.0.
        await msbuildSrv.RemovePackageReferencesAsync(project.FullName, packages, OnPackageUninstalled);
        await msbuildSrv.AddPackageReferencesAsync(project.FullName, packages, OnPackageInstalled);
    }

    internal async Task RemovePackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> removePackages)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        if (!removePackages.Any())
            return;
        var msbuildSrv = new NuGetPackageMsBuildService();

        await msbuildSrv.RemovePackageReferencesAsync(project.FullName, removePackages, OnPackageUninstalled);
    }

    internal async Task AddPackageReferenceAsync(EnvDTE.Project project, IDictionary<string, string> packages)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        if (!packages.Any())
            return;
        var msbuildSrv = new NuGetPackageMsBuildService();

        await msbuildSrv.AddPackageReferencesAsync(project.FullName, packages, OnPackageInstalled);
    }
}

/// <summary>
/// Выполняет обновление проектного файла в случае, когда packages.config не найден
/// </summary>
internal class NuGetPackageMsBuildService : INuGetPackageMsBuildService
{
    /// <summary>
    /// Each call loads the project into a new ProjectCollection; the callback fires for every
    /// package, with position and total 0, even when the reference already existed and nothing was
    /// added.
    /// </summary>
    public async Task AddPackageReferencesAsync(string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onIninstalled = null)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        var projCollection = new ProjectCollection();
        var project = projCollection.LoadProject(projectPath);

        foreach (var package in packages)
        {
            AddPackageReference(project, package.Key, package.Value);

            onIninstalled?.Invoke(this, new PackageManagerEventArgs(projectPath, package.Key, package.Value, 0, 0)); 
        }
    }

    /// <summary>
    /// The callback is raised inside RemovePackageReference, so only references that actually
    /// existed and were removed are reported.
    /// </summary>
    public async Task RemovePackageReferencesAsync(string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onUninstalled = null)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        var projCollection = new ProjectCollection();
        var project = projCollection.LoadProject(projectPath);

        foreach (var package in packages)
        {
            RemovePackageReference(project, package.Key, onUninstalled);
        }
    }

    /// <summary>
    /// Throws FileNotFoundException when no evaluated item of the project ends with
    /// packages.config.
    /// </summary>
    public async Task UpdatePackagesConfigAsync(string projectPath, string packageName, string packageVersion)
    {
        await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
        var projCollection = new ProjectCollection();
        var project = projCollection.LoadProject(projectPath);

        string packagesConfigPath = GetPackagesConfigPath(project);
        if (String.IsNullOrEmpty(packagesConfigPath))
        {
            throw new FileNotFoundException("Could not find packages.config in the project.");
        }

        UpdatePackagesConfigFile(packagesConfigPath, packageName, packageVersion);
    }

    private string GetPackagesConfigPath(Project project)
    {
        // Returns the first evaluated item whose include ends with packages.config, ignoring case,
        // resolved against the project folder; for example, folder P with include
        // "packages.config" gives P\packages.config.
        foreach (var item in project.AllEvaluatedItems)
        {
            if (item.EvaluatedInclude.EndsWith("packages.config", StringComparison.OrdinalIgnoreCase))
            {
                return Path.Combine(project.DirectoryPath, item.EvaluatedInclude);
            }
        }
        return null;
    }

    private void UpdatePackagesConfigFile(string packagesConfigPath, string packageName, string packageVersion)
    {
        var doc = new XmlDocument();
        var settings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit, // Replaces ProhibitDtd = true for .NET 4.0+
            XmlResolver = null // Ensures no external resources are resolved
        };

        using (var reader = XmlReader.Create(packagesConfigPath, settings))
        {
            doc.Load(reader);
        }

        // Takes the first packages element anywhere in the document; if there is none, the file is
        // rejected before any change is made.
        var packagesNode = doc.SelectSingleNode("//packages");

        if (packagesNode == null)
        {
            throw new InvalidOperationException("Invalid packages.config format.");
        }

        var existingPackageNode = packagesNode.SelectSingleNode($"package[@id='{packageName}']");

        // An existing entry only has its version attribute updated, and an entry without that
        // attribute is left as it is; a missing entry is appended with both id and version.
        if (existingPackageNode != null)
        {
            var existingVersion = existingPackageNode.Attributes["version"];
            if (existingVersion != null)
            {
                existingVersion.Value = packageVersion;
            }
        }
        else
        {
            var newPackageNode = doc.CreateElement("package");
            newPackageNode.SetAttribute("id", packageName);
            newPackageNode.SetAttribute("version", packageVersion);
            packagesNode.AppendChild(newPackageNode);
        }
        // The edited document overwrites the original file.
        doc.Save(packagesConfigPath);
    }

    private void AddPackageReference(Project project, string packageName, string packageVersion)
    {
        // The name match uses ordinal string equality, so it is case-sensitive; the project is
        // saved once for each package that is added.
        if (GetPackageReference(project, packageName) == null)
        {
            project.AddItem("PackageReference", packageName, new[]
            {
                    new KeyValuePair<string, string>("Version", packageVersion)
            });
            project.Save();
        }
    }

    private void RemovePackageReference(Project project, string packageName, EventHandler<PackageManagerEventArgs> onUninstalled = null)
    {
        ProjectItem packageReference = GetPackageReference(project, packageName);
        if (packageReference != null)
        {
            project.RemoveItem(packageReference);
            project.Save();

            if (onUninstalled != null)
                onUninstalled.Invoke(this, new PackageManagerEventArgs(project.FullPath, packageName, packageReference.DirectMetadata.FirstOrDefault()?.EvaluatedValue, 0, 0));
        }
    }

    private ProjectItem GetPackageReference(Project project, string packageName)
    {
        // Searches the project's evaluated items and returns null when no PackageReference has
        // that exact name.
        return project.Items
            .Where(item => item.ItemType == "PackageReference" && item.EvaluatedInclude == packageName)
            .FirstOrDefault();
    }
}
