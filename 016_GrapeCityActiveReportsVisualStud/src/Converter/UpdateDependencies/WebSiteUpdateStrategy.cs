/*
 * Prepares a web site project on the main thread. It resolves the DTE project and strips
 * ActiveReports assembly references from web.config, rewriting the file as UTF-8. For versions
 * above 13 it also cleans the bin folder, drops packages.config entries for packages being updated
 * and refreshes binding redirects. For every version it then cleans the bin folder of related
 * files and of files named after any package being updated, and saves the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class WebSiteUpdateStrategy : LegacyProjectUpdateStrategyBase
    {
        public override bool CanHandle(IProjectContext context)
        {
            return context.IsWebSite;
        }

        protected override async Task PrepareAsync(
            ProjectUpdateContext projectUpdateContext,
            Dictionary<string, Specification> packagesToUpdate,
            Dictionary<string, string> installationPack)
        {
            // The DTE project lookup, the web.config edit and project.Save need the main thread.
            await Microsoft.VisualStudio.Shell.ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var context = projectUpdateContext.ProjectContext;
            var project = DIContainer.GetService<IProjectHelper>().GetDteProjectFromGuid(context.ProjectGuid);
            VsWebConfigFile.RemoveWebConfigAssemblyReferences(project, System.Text.Encoding.UTF8);

            if (!projectUpdateContext.ProjectContext.IsAr13OrLower)
            {
                projectUpdateContext.ReferencesManager.CleanBin(context, ProjectHelper.IsRelatedToActiveReports);
                projectUpdateContext.ReferencesManager.CleanPackagesConfig(context, package => packagesToUpdate.ContainsKey(package));

                // Names that are not being updated get an empty version.
                string BindingRedirectsGetter(string name) => packagesToUpdate.TryGetValue(name, out var specification) ? specification.AssemblyVersion : string.Empty;
                projectUpdateContext.ReferencesManager.UpdateBindingRedirects(context, BindingRedirectsGetter);
            }

            // Runs for every version, so on newer versions this repeats the cleanup done inside
            // the branch.
            projectUpdateContext.ReferencesManager.CleanBin(context, ProjectHelper.IsRelatedToActiveReports);
            // The prefix match ignores case: a package key "Foo" removes both "Foo.dll" and
            // "foo.bar.dll".
            projectUpdateContext.ReferencesManager.CleanBin(context, file => packagesToUpdate.Any(pair => file.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)));

            project.Save();
        }
    }
}
