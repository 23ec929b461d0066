/*
 * Prepares a web-site project for an ActiveReports update on the main thread: it removes assembly
 * references from web.config, cleans matching files from the bin folder and, for projects not
 * flagged IsAr13OrLower, also cleans packages.config and rewrites binding redirects to the new
 * versions, then saves the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    internal class WebSiteUpdateStrategy : LegacyProjectUpdateStrategyBase
    {
        public override bool CanHandle(IProjectContext context )
            => context.IsWebSite;

        protected override async Task PrepareAsync(ProjectUpdateContext projectUpdateContext, Dictionary<string, Specification> packagesToUpdate)
        {
            // The DTE project lookup and the web.config edits need the main thread, so the switch
            // comes before any of them.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var projectContext = projectUpdateContext.ProjectContext;
            var dteProject = Core.DI.DIContainer.GetService<Core.DI.IProjectHelper>().GetDteProjectFromGuid(projectContext.ProjectGuid);
            VsWebConfigFile.RemoveWebConfigAssemblyReferences(dteProject, Encoding.UTF8);

            if (!projectUpdateContext.ProjectContext.IsAr13OrLower)
            {
                projectUpdateContext.ReferencesManager.CleanBin(projectContext, ProjectHelper.IsRelatedToActiveReports);
                projectUpdateContext.ReferencesManager.CleanPackagesConfig(projectContext, package => packagesToUpdate.ContainsKey(package));
                projectUpdateContext.ReferencesManager.UpdateBindingRedirects(projectContext, name => packagesToUpdate[name].Version);
            }

            // for AR 8.1 we still need to clean unused references
            projectUpdateContext.ReferencesManager.CleanBin(projectContext, ProjectHelper.IsRelatedToActiveReports);
            // Prefix match ignoring case: an entry named "GrapeCity.ActiveReports.Export.Pdf.dll"
            // matches the key "GrapeCity.ActiveReports".
            projectUpdateContext.ReferencesManager.CleanBin(projectContext,
                file => packagesToUpdate.Any(pair => file.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase)));
            // Saves the DTE project once, after all the cleanup above.
            dteProject.Save();
        }
    }
}
