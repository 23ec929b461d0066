/*
 * Describes a disposable assembly loader for the scripting code. It loads assemblies by name or
 * from a raw stream, lists the assemblies it has loaded, and creates an object from an assembly
 * name and a type name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Expressions.Scripting;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAssemblyLoader : IDisposable
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		Assembly LoadFromAssemblyName(AssemblyName assemblyName);
		[EditorBrowsable(EditorBrowsableState.Never)]
		Assembly LoadFromStream(Stream rawAssembly);
		[EditorBrowsable(EditorBrowsableState.Never)]
		IEnumerable<Assembly> GetAssemblies();
		[EditorBrowsable(EditorBrowsableState.Never)]
		object CreateInstanceAndUnwrap(string assemblyName, string typeName, object[] args = null);
	}
}
