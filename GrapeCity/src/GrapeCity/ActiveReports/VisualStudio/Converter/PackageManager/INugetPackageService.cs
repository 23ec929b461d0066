/*
 * Declares NuGet operations on a Visual Studio project. Packages can be installed from a registry
 * repository, a Visual Studio extension or a public feed. The interface also checks whether a
 * package is installed, uninstalls packages and restores them.
 */
using NuGet.VisualStudio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	public interface INugetPackageService
	{
		/// <summary>
		/// Each install and uninstall method returns a bool and also passes an Exception out, so
		/// callers read both. The feed install takes one name and version, the others a dictionary.
		/// </summary>
		bool InstallFromRegistry ( string repositoryKey, bool isPreRelease, bool ignoreDependencies, EnvDTE.Project project, IDictionary<string, string> packages, out Exception error );
		bool InstallFromVSExtension ( string extensionId, bool isPreRelease, bool ignoreDependencies, EnvDTE.Project project, IDictionary<string, string> packages, out Exception error );
		bool InstallFromPublicFeed ( string source, EnvDTE.Project project, string packageName, string version, bool ignoreDependencies, out Exception error );
		ValueTask<bool> IsPackageInstalledAsync( EnvDTE.Project project, string packageName );
		bool UninstallPackage ( EnvDTE.Project project, string packageName, out Exception error );
		void Restore ( EnvDTE.Project project );
	}
}
