/*
 * Handles projects on AR13 or lower that are not web sites. Instead of editing packages.config, it
 * deletes every assembly reference that is ActiveReports-related or named among the new
 * dependencies. The project is updated through ReferencesManager in two passes, and then the
 * in-memory model is updated with the combined test. The installation pack is not used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.DI;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies.Strategies
{
    internal class LegacyWithoutPackagesStrategy : LegacyProjectUpdateStrategyBase
    {
        public override bool CanHandle(IProjectContext context)
        {
            return context.IsAr13OrLower && !context.IsWebSite;
        }

        protected override Task PrepareAsync(
            ProjectUpdateContext projectUpdateContext,
            Dictionary<string, Specification> arDependencies,
            Dictionary<string, string> installationPack)
        {
            var context = projectUpdateContext.ProjectContext;
            projectUpdateContext.ReferencesManager.RemoveReferences(context, ProjectHelper.IsRelatedToActiveReports);
            // The second pass catches dependency assemblies whose names are not recognised as
            // ActiveReports-related.
            projectUpdateContext.ReferencesManager.RemoveReferences(context, package => arDependencies.ContainsKey(package));
            context.RemoveReferencesFromModel(package => ProjectHelper.IsRelatedToActiveReports(package) || arDependencies.ContainsKey(package));
            return Task.CompletedTask;
        }
    }
}
