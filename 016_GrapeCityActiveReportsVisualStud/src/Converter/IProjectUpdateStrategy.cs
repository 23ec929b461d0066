/*
 * Strategy contract for updating a project's packages. CanHandle reports whether the strategy
 * applies to a project context, and UpdatePackagesAsync updates packages given the current Ar
 * references.
 */
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IProjectUpdateStrategy
    {
        bool CanHandle(IProjectContext context);

        Task UpdatePackagesAsync(ProjectUpdateContext projectUpdateContext, IEnumerable<string> currentArReferences);
    }
}
