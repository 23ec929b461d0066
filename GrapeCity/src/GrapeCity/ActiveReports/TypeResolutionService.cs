/*
 * Resolves type and assembly names for design-time services from a fixed set of assemblies
 * gathered once by the static constructor. That set holds the executing assembly's filtered
 * references, reused from the current AppDomain when already loaded and otherwise loaded by name,
 * plus the executing assembly itself. GetType first rewrites the name through ScriptUpdater, then
 * tries Type.GetType, and only then scans the set. The overloads without throwOnError pass false
 * and return null on a miss. ReferenceAssembly does nothing, so the set never grows after startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports {
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class TypeResolutionService : ITypeResolutionService
	{
		private static readonly IDictionary<string, Assembly> _assemblies;

		static TypeResolutionService()
		{
			_assemblies = new Dictionary<string, Assembly>();

			var loadedAssemblies = new Dictionary<string, Assembly>();

			foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (item == null || item.FullName == null)
					continue;

				// Keyed by full name, so a later assembly with the same full name overwrites an
				// earlier one.
				loadedAssemblies[item.FullName] = item;
			}

			foreach (var name in FilterAssemblies(Assembly.GetExecutingAssembly().GetReferencedAssemblies()))
			{
				// A reference that fails to load is skipped silently; Add throwing on a duplicate
				// full name is swallowed by the same catch.
				try
				{
					Assembly existingAssembly;
					if (!loadedAssemblies.TryGetValue(name.FullName, out existingAssembly))
						existingAssembly = Assembly.Load(name);
					_assemblies.Add(name.FullName, existingAssembly);
				}
				catch(Exception){}
			}
			// The report controls the designer's toolbox items name are built in this library itself (one assembly with
			// the designer), which is not among its own references.
			_assemblies[Assembly.GetExecutingAssembly().FullName] = Assembly.GetExecutingAssembly();
		}

		private static IEnumerable<AssemblyName> FilterAssemblies(IEnumerable<AssemblyName> assemblyNames)
		{
			// Drops references with no simple name and those whose name starts with "velneno",
			// ignoring case.
			return assemblyNames.Where(_ => _.Name != null && !_.Name.StartsWith("velneno", StringComparison.InvariantCultureIgnoreCase));
		}

		void ITypeResolutionService.ReferenceAssembly(AssemblyName name)
		{
		}

		Assembly ITypeResolutionService.GetAssembly(AssemblyName name, bool throwOnError)
		{
      // With throwOnError false, a miss returns null because TryGetValue leaves oa at its default.
      if (!_assemblies.TryGetValue(name.FullName, out Assembly oa) && throwOnError)
				throw new Exception("Assembly " + name.Name + " not found in referenced assemblies.");
			return oa;
		}

		Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
		{
			return ((ITypeResolutionService)this).GetAssembly(name, false);
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
		{
			var nameToResolve = name;
			nameToResolve = ScriptUpdater.ReplaceCalroRenamicsNames(nameToResolve);
			// Unless the name is assembly-qualified, Type.GetType searches only the calling
			// assembly and mscorlib, hence the fallback over the cached assemblies.
			Type ot = Type.GetType(nameToResolve, false, ignoreCase);
			if (ot == null && _assemblies != null)
			{
				// Falls back to each referenced assembly in dictionary order and takes the first
				// hit.
				ot = _assemblies.Values.Select(_ => _.GetType(nameToResolve, false, ignoreCase)).FirstOrDefault(_ => _ != null);
			}
			if (ot == null & throwOnError)
				throw new Exception("The type " + nameToResolve + " could not be found. If it is an unqualified name, then its assembly has not been referenced.");
			return ot;
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError)
		{
			return ((ITypeResolutionService)this).GetType(name, throwOnError, false);
		}

		Type ITypeResolutionService.GetType(string name)
		{
			return ((ITypeResolutionService)this).GetType(name, false, false);
		}

		string ITypeResolutionService.GetPathOfAssembly(AssemblyName name)
		{
			Assembly oa = ((ITypeResolutionService)this).GetAssembly(name, false);
			if (oa != null)
			{
				return oa.Location;
			}
			return null;
		}
	}
}
