/*
 * Asynchronous package operations on a project given by file path: adding or removing package
 * references from a name-to-version map, and setting one package's version in the project's
 * package configuration.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public interface INuGetPackageMsBuildService
    {
        /// <summary>
        /// NugetApi
        /// </summary>
        Task AddPackageReferencesAsync(string projectPath, IDictionary<string,string> packages);
        /// <summary>
        /// 移除项目中的包引用
        /// </summary>
        Task RemovePackageReferencesAsync(string projectPath, IDictionary<string, string> packages);
        /// <summary>
        /// 修改项目包配置文件
        /// </summary>
        Task UpdatePackagesConfigAsync(string projectPath, string packageName, string packageVersion);
    }
}
