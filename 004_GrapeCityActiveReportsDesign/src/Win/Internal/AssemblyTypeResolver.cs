/*
 * Resolves type and assembly names for the designer against a fixed set of assemblies. A static
 * constructor builds one shared map from assembly full names to assemblies. It fills the map from
 * known types, and from already loaded assemblies whose names appear among the collected
 * references. Each instance starts on that shared map and copies it only when ReferenceAssembly
 * adds a name, so the shared set never changes. GetType searches the registered assemblies first,
 * then falls back to a rewritten name, caching the outcomes per instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.General;
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class AssemblyTypeResolver : ITypeResolutionService
	{
		private bool _init;
		/// <summary>
		/// Keyed by assembly full name; instances read it but never add to it.
		/// </summary>
		private static readonly IDictionary<string, Assembly> Assemblies;
		/// <summary>
		/// Points either at the shared map or at this instance's private copy; ReferenceAssembly
		/// tells them apart by reference equality.
		/// </summary>
		private IDictionary<string, Assembly> _assemblies;

		private void EnsureInit()
		{
			if (_init) return;
			_init = true;
			_assemblies = Assemblies;
		}

		private static void RegisterAssembly(Assembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");

			if(!Assemblies.ContainsKey(assembly.FullName))
				Assemblies[assembly.FullName] = assembly;
		}

		static AssemblyTypeResolver()
		{
			Assemblies = new Dictionary<string, Assembly>();

			RegisterAssembly(typeof(SectionReport).Assembly);
			RegisterAssembly(typeof(SectionReportComponentDesigner).Assembly);
			RegisterAssembly(typeof(SharpGraphCore).Assembly);
			RegisterAssembly(typeof(Chart.Win.HitTest).Assembly);
			RegisterAssembly(typeof(GrapeCity.ActiveReports.Core.Document.Page).Assembly);
			RegisterAssembly(typeof(Report).Assembly);
			RegisterAssembly(typeof(Variant).Assembly);
			RegisterAssembly(typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.List).Assembly);
			RegisterAssembly(typeof(GrapeCity.ActiveReports.Drawing.Core.FontsFactory).Assembly);

			var assemblyNames = Assembly.GetExecutingAssembly().GetReferencedAssemblies()
						// Add in the refs of all the main ActiveReports assemblies, just to make sure
						.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports"))
						.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Core.Rdl"))
						.Union(FindOrLoadAssemblyAndReferences("SOLDENIX.ActiveReports.Chart"));

			// Duplicate names left by the Union do no harm, because each one is checked by full
			// name before it is added.
			foreach (var assemblyName in assemblyNames)
			{
				string assemblyFullName = assemblyName.FullName;
				if (!Assemblies.ContainsKey(assemblyFullName))
				{
					// Only assemblies already loaded in the AppDomain are added; a referenced name
					// with no loaded match is skipped rather than loaded.
					foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (assembly.FullName == null) continue;
						if (assemblyFullName.Equals(assembly.FullName))
						{
							if (!Assemblies.ContainsKey(assemblyFullName))
								Assemblies.Add(assemblyFullName, assembly);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches a loaded assembly by full or simple name first and only then tries a
		/// partial-name load. It returns that assembly's references plus its own name; a null load
		/// or any exception yields an empty sequence.
		/// </summary>
		private static IEnumerable<AssemblyName> FindOrLoadAssemblyAndReferences(string name)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.FullName == null) continue;
				if (name.Equals(assembly.FullName) || name.Equals(assembly.GetName().Name))
					return assembly.GetReferencedAssemblies().Concat(new[] { assembly.GetName() });
			}
			try
			{
				var a = Assembly.LoadWithPartialName(name);
				return (a != null
					? a.GetReferencedAssemblies().Concat(new[] { a.GetName() })
					: null) ?? Enumerable.Empty<AssemblyName>();
			}
			catch (Exception) { }
			return Enumerable.Empty<AssemblyName>();
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			EnsureInit();
			if (!_assemblies.ContainsKey(name.FullName))
			{
				// Cached misses may now resolve, so the whole type cache is dropped.
				_types.Clear();
				// The first addition detaches this instance from the shared map, keeping the
				// static set unchanged for other instances.
				if (ReferenceEquals(_assemblies, Assemblies))
					_assemblies = new Dictionary<string, Assembly>(Assemblies);
				_assemblies.Add(name.FullName, Assembly.Load(name));
			}
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			EnsureInit();
			// Without throwOnError a missing name simply returns null.
			if (!_assemblies.TryGetValue(name.FullName, out var a) && throwOnError)
				throw new Exception($"Assembly {name.Name} not found in referenced assemblies.");
			return a;
		}

		Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
		{
			return GetAssembly(name, false);
		}

		private readonly IDictionary<string, Type> _types = new Dictionary<string, Type>();

		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			EnsureInit();
			// A cached null is a remembered miss: it returns null or throws without searching
			// again.
			if (_types.TryGetValue(name, out var t))
			{
				if (t == null && throwOnError)
					throw new Exception($"The type {name} could not be found. If it is an unqualified name, then its assembly has not been referenced.");
				return t;
			}
			// First pass uses the name as given; a hit here is returned without being cached.
			var type = _assemblies?.Values.Select(a => a.GetType(name, false, ignoreCase)).FirstOrDefault(x => x != null);
			if (type != null) return type;

			// The rewritten name drives the fallback lookups and becomes the cache key below.
			name = ScriptUpdater.ReplaceCalroRenamicsNames(name);

			// Type.GetType resolves assembly-qualified names and types from the calling assembly
			// or the core library before the registered assemblies are searched again.
			t = Type.GetType(name, false, ignoreCase);
			if (t == null && _assemblies != null)
				t = _assemblies.Values.Select(a => a.GetType(name, false, ignoreCase)).FirstOrDefault(x => x != null);
			if (t == null && throwOnError)
				throw new Exception($"The type {name} could not be found. If it is an unqualified name, then its assembly has not been referenced.");
			// A miss is cached as null when throwOnError is false.
			_types[name] = t;
			return t;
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
			var assembly = GetAssembly(name, false);
			// Null when the assembly is not registered in this instance's map.
			return assembly?.Location;
		}
	}
}
