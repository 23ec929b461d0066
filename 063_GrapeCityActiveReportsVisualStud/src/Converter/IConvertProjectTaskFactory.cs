/*
 * Decides asynchronously whether a project needs conversion, and builds the convertible item that
 * represents a project.
 */
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public interface IConvertProjectTaskFactory
    {
        Task<bool> IsProjectShouldBeConvertedAsync(IProjectAdapter project);
        Task<IConvertableProjectItem> CreateAsync(IProjectAdapter project);
    }
}
