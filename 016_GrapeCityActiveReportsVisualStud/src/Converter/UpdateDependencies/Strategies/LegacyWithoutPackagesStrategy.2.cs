using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies.Strategies
{
    /// <summary>
    /// Covers non-web projects from AR13 or earlier, whose AR assemblies may come without
    /// packages.config entries.
    /// </summary>
    internal class LegacyWithoutPackagesStrategy : LegacyProjectUpdateStrategyBase
    {
        public override bool CanHandle(IProjectContext context) =>
            context.IsAr13OrLower && !context.IsWebSite;

        protected override Task PrepareAsync(ProjectUpdateContext projectUpdateContext, Dictionary<string, Specification> arDependencies)
        {
            // first we remove project reference
            projectUpdateContext.ReferencesManager.RemoveReferences(projectUpdateContext.ProjectContext, ProjectHelper.IsRelatedToActiveReports);
            // this will remove dependencies for major package and referenced dlls from nuget package
            // nuget already use obsolete hintpath and dlls has been moved, so we have to remove already bad assembly
            projectUpdateContext.ReferencesManager.RemoveReferences(projectUpdateContext.ProjectContext, package => arDependencies.ContainsKey(package));
            return Task.CompletedTask;
        }
    }
}
