/*
 * Installs NuGet packages into an EnvDTE project from a registered or local repository, a Visual
 * Studio extension or a public feed, and can check for or uninstall a package. The install and
 * uninstall members return a bool and hand failure details back through an out Exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public interface INugetPackageService
    {

        /// <summary>
        /// 通过脚本指定源的nuGet包安装
        /// </summary>
        /// <param name="repositoryKey"> 指定注册的Nuget源或local本地安装包仓库</param>
        /// <param name="isPreRelease"> 是否预览版</param>
        /// <param name="ignoreDependencies">是否忽略之前依赖包</param>
        /// <param name="project">目标项目</param>
        /// <param name="packages">[packageName,version]列表</param>
        bool InstallFromRegistry(string repositoryKey, bool isPreRelease, bool ignoreDependencies,
            Project project, IDictionary<string, string> packages, out Exception error);

        /// <summary>
        /// 通过VS扩展中的安装包安装NuGet包
        /// </summary>
        bool InstallFromVSExtension(string extensionId, bool isPreRelease, bool ignoreDependencies,
            Project project, IDictionary<string, string> packages, out Exception error);
        /// <summary>
        /// 从公共源安装指定的NuGet包
        /// </summary>
        bool InstallFromPublicFeed(string source, Project project, string packageName, string version, bool ignoreDependencies, out Exception error);
        /// <summary>
        /// Unlike the other members this one is awaitable; it answers whether packageName is
        /// present in the project.
        /// </summary>
        ValueTask<bool> IsPackageInstalledAsync(Project project, string packageName);

        bool UninstallPackage(Project project, string packageName, out Exception error);

    }
}
