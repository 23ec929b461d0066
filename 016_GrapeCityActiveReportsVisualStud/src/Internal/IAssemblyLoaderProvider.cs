using GrapeCity.ActiveReports.Core.Scripting;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// A designer host service that hands out the assembly loader a report's scripts and custom code load through
	/// (the Visual Studio editors add VsAssemblyLoaderProvider, which loads into a domain of its own).
	/// </summary>
	public interface IAssemblyLoaderProvider
	{
		IAssemblyLoader GetAssemblyLoader();
	}
}
