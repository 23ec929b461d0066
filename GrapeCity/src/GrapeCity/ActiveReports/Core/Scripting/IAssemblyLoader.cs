using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	/// <summary>
	/// Provides assembly loader.
	/// </summary>
	public interface IAssemblyLoader : IDisposable
	{
		/// <summary>
		/// Loads assembly identified by assembly name.
		/// </summary>
		Assembly LoadFromAssemblyName(AssemblyName assemblyName);
		/// <summary>
		/// Loads assembly from raw bytes stream.
		/// </summary>
		Assembly LoadFromStream(Stream rawAssembly);
		/// <summary>
		/// Gets list of all loaded assemblies.
		/// </summary>
		IEnumerable<Assembly> GetAssemblies();
		/// <summary>
		/// Creates instance of object from provided assembly. To successfully create instance 
		/// assembly scripting library used. Assembly must be loaded before creation.
		/// </summary>
		/// <param name="assemblyName">Assembly name of target assembly.</param>
		/// <param name="typeName">Type name in assembly.</param>
		/// <param name="args">Constructor arguments.</param>
		object CreateInstanceAndUnwrap(string assemblyName, string typeName, object[] args = null);
	}
}
