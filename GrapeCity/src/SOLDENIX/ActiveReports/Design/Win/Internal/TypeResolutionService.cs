using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.General;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
	/// <summary>
	/// Resolves type names against this assembly's references plus three product assemblies and
	/// their references, caching hits and misses.
	/// </summary>
	internal sealed class TypeResolutionService : ITypeResolutionService {
		#region members 

		private readonly IDictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();
		private readonly IDictionary<string, Type> _types = new Dictionary<string, Type>();

		private bool _init;

		#endregion

		#region methods 

		/// <summary>
		/// The flag is set first, so an exception partway through leaves the service initialised
		/// with whatever was collected.
		/// </summary>
		private void EnsureInit() {
			if (!_init) {
				_init = true;

				var currentAssemblyReferences = Assembly.GetExecutingAssembly().GetReferencedAssemblies();
				var referencedAssemblies = currentAssemblyReferences
					.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports"))
					.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Core.Rdl"))
					.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Chart"));
				// Only assemblies already loaded into the AppDomain are recorded. Referenced names
				// that are not loaded yet are left out.
				foreach (AssemblyName assemblyName in referencedAssemblies) {
					string assemblyFullName = assemblyName.FullName;
					if (!_assemblies.ContainsKey(assemblyFullName)) {
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
							// The match is on the exact full name, so another version or public
							// key token does not count.
							if ((assembly != null) && assembly.FullName!=null && assemblyFullName.Equals(assembly.FullName)) {
								_assemblies[assemblyFullName] = assembly;
							}
						}
					}
				}
			}
		}

		private static IEnumerable<AssemblyName> FindOrLoadAssemblyAndReferences(string name) {
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				// Either the full name or the simple name matches.
				if (assembly != null && assembly.FullName != null && (name.Equals(assembly.FullName) || name.Equals(assembly.GetName().Name))) {
					return assembly.GetReferencedAssemblies().Concat(new[] { assembly.GetName() });
				}
			}
			try {
				var asm = Assembly.LoadWithPartialName(name);
				// A null result or a load failure both give an empty sequence.
				return asm?.GetReferencedAssemblies().Concat(new[] { asm.GetName() }) ?? Enumerable.Empty<AssemblyName>();
			} catch(Exception ex) {
				Console.WriteLine(ex);
			}
			return Enumerable.Empty<AssemblyName>();
		}

		/// <summary>
		/// Adds an assembly to the list of assemblies to search when locating types.
		/// </summary>
		public void ReferenceAssembly(AssemblyName name) {
			EnsureInit();
			if (!_assemblies.ContainsKey(name.FullName)) {
				// Cached misses are dropped because they may now resolve in the new assembly.
				_types.Clear();
				_assemblies.Add(name.FullName, Assembly.Load(name));
			}
		}

		/// <summary>
		/// Gets an assembly when given an assembly name.
		/// </summary>
		public Assembly GetAssembly(AssemblyName name, bool throwOnErrorParameter) {
			EnsureInit();
			// Unless asked to throw, an unregistered name yields null.
			if (!_assemblies.TryGetValue(name.FullName, out Assembly result) && throwOnErrorParameter) {
				throw new Exception("Assembly " + name.Name + " not found in referenced assemblies.");
			}
			return result;
		}

		/// <summary>
		/// Gets an assembly when given an assembly name.
		/// </summary>
		Assembly ITypeResolutionService.GetAssembly(AssemblyName name) {
			return GetAssembly(name, false);
		}

		/// <summary>
		/// Gets a <see cref='Type'/> when provided its name and optionally case
		/// sensitivity.
		/// </summary>
		public Type GetType(string name, bool throwOnError, bool ignoreCase) {
			EnsureInit();

			// A cached null means an earlier miss and is returned without searching again. Only
			// ReferenceAssembly clears the cache.
			if (_types.TryGetValue(name, out Type retType)) {
				if (retType == null && throwOnError) {
					throw new Exception("The type " + name + " could not be found. If it is an unqualified name, then its assembly has not been referenced.");
				}

				return retType;
			}

			// The lookup above uses the name as passed, but the entry below is stored under this
			// rewritten name.
			name = ScriptUpdater.ReplaceCalroRenamicsNames(name);

			// Fall back to strategies that may be configured in the service container.
			retType = Type.GetType(name, false, ignoreCase);

			// But wait, that didn't work! The type name must be just a class name and
			// they may expect us to look in some other assemblies.
			if (retType == null && _assemblies != null) {
				// The assemblies are searched in dictionary order, and the first hit wins.
				retType = _assemblies.Values.Select(assembly => assembly.GetType(name, false, ignoreCase)).FirstOrDefault(type => type != null);
			}

			// Make sure we throw only if we were asked to throw, and only if we didn't
			// find the type.
			if (retType == null & throwOnError) {
				throw new Exception("The type " + name + " could not be found. If it is an unqualified name, then its assembly has not been referenced.");
			}

			// Add it to our list of types.
			_types[name] = retType;

			return retType;
		}

		Type ITypeResolutionService.GetType(string name, bool throwOnError) {
			return GetType(name, throwOnError, false);
		}

		Type ITypeResolutionService.GetType(string name) {
			return GetType(name, false, false);
		}

		/// <summary>
		/// Gets a file path when provided with an assembly. Every attempt is made to use loadFrom semantics so that if the user has chosen
		/// a different assembly that happens to have the same identity as one in the GAC, the user's assembly is used.
		/// 
		/// If the type service is unable to find a path for the given assembly, it returns null.
		/// </summary>
		public string GetPathOfAssembly(AssemblyName name) {
			Assembly assembly = GetAssembly(name, false);
			if (!(assembly != null)) {
				return null;
			}
			return assembly.Location;
		}

		#endregion
	}
}
