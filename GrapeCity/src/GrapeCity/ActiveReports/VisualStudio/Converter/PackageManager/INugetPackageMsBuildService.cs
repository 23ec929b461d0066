using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	/// <summary>
	/// Edits project files directly when the package-manager path cannot be used. The numbered
	/// steps in each method's summary give the required order: unload only if loading fails, and
	/// reload only if the project was unloaded.
	/// </summary>
	public interface INuGetPackageMsBuildService
	{
		/// <summary>
		/// This method allows to manually modify csproj-file to add reference to package.
		/// 1. Try to load csroj-file with <see cref="Microsoft.Build.Evaluation.Project"/>.
		/// 2. If failed, then try to unload the project in Visual Studio via dte.Commands "Unload".
		/// 3. Then modify and save file with xml-commands to add reference to package.
		/// 4. If unloaded before, load project in Visual Studio again via dte.Commands "reload Project".
		/// </summary>
		Task AddPackageReferencesAsync ( string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onIninstalled = null );

		/// <summary>
		/// This method allows to manually modify csroj-file to remove reference to package.
		/// 1. Try to load csroj-file with <see cref="Microsoft.Build.Evaluation.Project"/>.
		/// 2. If failed, then try to unload the project in Visual Studio via dte.Commands "Unload".
		/// 3. Then modify and save file with xml-commands to remove reference to package.
		/// 4. If unloaded before, load project in Visual Studio again via dte.Commands "reload Project".
		/// </summary>
		Task RemovePackageReferencesAsync ( string projectPath, IDictionary<string, string> packages, EventHandler<PackageManagerEventArgs> onUninstalled = null );

		/// <summary>
		/// This method allows to manually add HintPath element in packages.config file, so that a custom path
		/// to package location can be used instead of default %UserProfile%\.nuget\packages.
		/// </summary>
		Task UpdatePackagesConfigAsync ( string projectPath, string packageName, string packageVersion );
	}
}
