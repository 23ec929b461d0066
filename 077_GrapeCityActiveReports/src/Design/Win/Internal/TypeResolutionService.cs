/*
 * Resolves type and assembly names for the designer against a cache of assemblies already loaded
 * in the application domain. On first use, EnsureInit gathers the names referenced by the
 * executing assembly and by three named assemblies, plus those assemblies' own names, and caches
 * only names that match a loaded assembly. GetType tries Type.GetType and then each cached
 * assembly, and remembers hits and misses alike. ReferenceAssembly loads another assembly and
 * clears the type cache so that earlier misses are retried.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class TypeResolutionService : ITypeResolutionService
	{
		/// <summary>
		/// Keyed by assembly full name.
		/// </summary>
		private readonly IDictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();

		/// <summary>
		/// Maps a type name to its resolved type; a null value records a name that was not found.
		/// </summary>
		private readonly IDictionary<string, Type> _types = new Dictionary<string, Type>();

		private bool _init;

		private void EnsureInit()
		{
			// The flag is set before the work, so the scan runs once even if part of it fails.
			if (!_init)
			{
				_init = true;
				foreach (AssemblyName item in Assembly.GetExecutingAssembly().GetReferencedAssemblies().Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports")).Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Core.Rdl"))
					.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Chart")))
				{
					string fullName = item.FullName;
					// Duplicate names across the lists are harmless because of this check; a name
					// with no loaded match is skipped, not loaded.
					if (!_assemblies.ContainsKey(fullName))
					{
						Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
						foreach (Assembly assembly in assemblies)
						{
							if (assembly != null && assembly.FullName != null && fullName.Equals(assembly.FullName))
							{
								_assemblies[fullName] = assembly;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches a loaded assembly by full or simple name and returns its references plus its own
		/// name. Otherwise it tries a partial-name load, and returns an empty sequence when that
		/// fails or finds nothing.
		/// </summary>
		private static IEnumerable<AssemblyName> FindOrLoadAssemblyAndReferences(string assemblyName)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				if (assembly != null && assembly.FullName != null && (assemblyName.Equals(assembly.FullName) || assemblyName.Equals(assembly.GetName().Name)))
				{
					return assembly.GetReferencedAssemblies().Concat(new AssemblyName[1] { assembly.GetName() });
				}
			}
			try
			{
				Assembly loaded = Assembly.LoadWithPartialName(assemblyName);
				IEnumerable<AssemblyName> references = loaded?.GetReferencedAssemblies().Concat(new AssemblyName[1] { loaded.GetName() });
				return references ?? Enumerable.Empty<AssemblyName>();
			}
			catch (Exception)
			{
			}
			return Enumerable.Empty<AssemblyName>();
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			EnsureInit();
			// Adding a new assembly clears every cached type, including cached misses, so names
			// that failed before are searched again.
			if (!_assemblies.ContainsKey(name.FullName))
			{
				_types.Clear();
				_assemblies.Add(name.FullName, Assembly.Load(name));
			}
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			EnsureInit();
			// With throwOnError false, an unknown name returns null.
			if (!_assemblies.TryGetValue(name.FullName, out var value) && throwOnError)
			{
				throw new Exception("Assembly " + name.Name + " not found in referenced assemblies.");
			}
			return value;
		}

		Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
		{
			return GetAssembly(name, false);
		}

		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			EnsureInit();
			if (_types.TryGetValue(name, out var value))
			{
				// A cached miss still throws when throwOnError is set.
				if (value == null && throwOnError)
				{
					throw new Exception("The type " + name + " could not be found. If it is an unqualified name, then its assembly has not been referenced.");
				}
				return value;
			}
			// The name is rewritten before the lookup, and the result is cached under the
			// rewritten form.
			name = ScriptUpdater.ReplaceCalroRenamicsNames(name);
			value = Type.GetType(name, false, ignoreCase);
			if (value == null && _assemblies != null)
			{
				// Assemblies are tried in dictionary order, and the first one that defines the
				// name wins.
				value = _assemblies.Values.Select((Assembly d) => d.GetType(name, false, ignoreCase)).FirstOrDefault((Type f) => f != null);
			}
			if (value == null && throwOnError)
			{
				throw new Exception("The type " + name + " could not be found. If it is an unqualified name, then its assembly has not been referenced.");
			}
			_types[name] = value;
			return value;
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError)
		{
			return GetType(name, throwOnError, false);
		}

		Type ITypeResolutionService.GetType(string name)
		{
			return GetType(name, false, false);
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			// Returns null when the assembly is not cached, otherwise its file location.
			Assembly assembly = GetAssembly(name, false);
			if (!(assembly != null))
			{
				return null;
			}
			return assembly.Location;
		}
	}
}
