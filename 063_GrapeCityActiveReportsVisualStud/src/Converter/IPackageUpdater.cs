/*
 * Updates package references across a solution, restricted by the given filter, logging through
 * the UI and returning a result object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IPackageUpdater
    {
        Task<PackageUpdateResult> UpdateAsync(ISolutionAdapter solution, IEnumerable<string> filter, IConversionUI ui);
    }
}
