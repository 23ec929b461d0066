/*
 * Asynchronously yields the reference names for a project context; the selector interface chooses
 * an instance per context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies
{
    public interface IArReferenceProvider
    {
        Task<IEnumerable<string>> GetAsync(GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.IProjectContext context);
    }
}
