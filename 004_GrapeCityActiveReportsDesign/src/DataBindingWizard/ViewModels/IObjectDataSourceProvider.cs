using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	/// <summary>
	/// Provides access to the assemblies and classes for the specified project.
	/// </summary>
	public interface IObjectDataSourceProvider
	{
		/// <summary>
		/// Gets class from the specified assembly.
		/// </summary>
		/// <param name="assemblyPath">Path to the assembly</param>
		/// <returns>A collection with class names.</returns>
		IReadOnlyCollection<string> GetClasses(string assemblyPath);

		/// <summary>
		/// Gets properties of the specified class
		/// </summary>
		/// <param name="assemblyLocation">Path to the assembly</param>
		/// <param name="dataSetClassFullName">Class name</param>
		/// <returns>A collection with class properties</returns>
		IReadOnlyCollection<string> GetClassProperties(string assemblyLocation, string dataSetClassFullName);

		/// <summary>
		/// Finds referenced <see cref="System.Reflection.AssemblyName"/>s in a project
		/// that contains the report utilising this provider.
		/// </summary>
		/// <returns>A collection with references</returns>
		IReadOnlyCollection<ReferenceInfo> FindReferencedAssemblies();
	}
}
