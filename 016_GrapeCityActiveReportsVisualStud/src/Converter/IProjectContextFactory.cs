using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Makes the project context the package updater reads a project's packages and references
	/// through (DteProjectContextFactory over a Visual Studio project).
	/// </summary>
	internal interface IProjectContextFactory
	{
		Task<IProjectContext> CreateAsync(IProjectAdapter project, Core.DI.INugetPackageQueryService queryService, IReferencesLogger? logger);
	}
}
