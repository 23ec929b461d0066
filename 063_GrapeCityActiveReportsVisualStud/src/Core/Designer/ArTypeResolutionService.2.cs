/*
 * Answers the designer's type and assembly lookups from a fixed set of loaded assemblies held in a
 * dictionary keyed by assembly full name. The default constructor collects the core ActiveReports
 * assemblies and then any optional ones whose marker types can be found by name. Type lookups
 * strip the assembly qualifier and ask each stored assembly in turn for the bare type name. No
 * lookup adds assemblies after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Designer
{
	/// <summary>
	/// Resolves ActiveReports assemblies for the designer in a custom tool's isolated/sandboxed app domain.
	/// </summary>
	public sealed class ArTypeResolutionService : ITypeResolutionService
	{
		private readonly Dictionary<string, Assembly> _assemblies;

		public ArTypeResolutionService()
			: this(DefaultAssemblies())
		{
		}

		public ArTypeResolutionService(IEnumerable<Assembly> assemblies)
		{
			if (assemblies == null) throw new ArgumentNullException(nameof(assemblies));

			// Full names that differ only in letter case count as the same key.
			_assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

			foreach (Assembly assembly in assemblies)
			{
				// Null entries are skipped, and for a repeated full name the first one wins, so
				// several marker types from one assembly add it once.
				if (assembly != null && !_assemblies.ContainsKey(assembly.FullName))
				{
					_assemblies[assembly.FullName] = assembly;
				}
			}
		}

		public static IEnumerable<Assembly> DefaultAssemblies()
		{
			yield return typeof(GrapeCity.ActiveReports.Chart.SharpGraphCore).Assembly;
			yield return typeof(GrapeCity.ActiveReports.Chart.Win.SharpGraph).Assembly;
			yield return typeof(GrapeCity.ActiveReports.SectionReport).Assembly;
			yield return typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner).Assembly;
			yield return typeof(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo).Assembly;
			yield return typeof(GrapeCity.ActiveReports.Core.Scripting.ReportCustomCodeBuilder).Assembly;

			foreach (var assembly in ResolveOptionalAssemblies())
				yield return assembly;
		}

		private static IEnumerable<Assembly> ResolveOptionalAssemblies()
		{
			var optionalTypes = new[]
			{
				"GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory",
				"GrapeCity.ActiveReports.Drawing.Core.FontsFactory",
				"GrapeCity.ActiveReports.Core.Document.Page",
				"GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.GdiCanvasItemRenderer",
				"GrapeCity.ActiveReports.Core.Document.Drawing.Gc.GcCanvasItemRenderer"
			};
			foreach (var fqn in optionalTypes)
			{
				// Type.GetType with a bare name only searches the calling assembly and mscorlib,
				// so this falls back to scanning every assembly already loaded in the domain; a
				// name found nowhere is skipped without error.
				var type = Type.GetType(fqn) ?? AppDomain.CurrentDomain.GetAssemblies()
					.Select(a => a.GetType(fqn, false)).FirstOrDefault(t => t != null);
				if (type?.Assembly is { } asm)
					yield return asm;
			}
		}

		public Assembly GetAssembly(AssemblyName name)
		{
			// Matches only the exact full name, including version, culture and public key token.
			return _assemblies.TryGetValue(name.FullName, out var assembly) ? assembly : null;
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			if (_assemblies.TryGetValue(name.FullName, out var assembly))
			{
				return assembly;
			}

			if (throwOnError)
			{
				throw new ArgumentException($"Assembly '{name.FullName}' not found.");
			}

			return null;
		}

		public Type GetType(string name)
		{
			// "A.B, Asm" becomes "A.B"; a name without a comma is used unchanged.
			var assemblyName = name.IndexOf(',');
			var typeName = assemblyName > 0 ? name.Substring(0, assemblyName) : name;

			// The first stored assembly in dictionary order that defines the type wins, and only
			// then is the original qualified name tried.
			return _assemblies.Values
				.Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null)
				?? Type.GetType(name);
		}

		public Type GetType(string name, bool throwOnError)
		{
			Type type = GetType(name);
			if (type == null && throwOnError)
			{
				throw new TypeLoadException($"Type '{name}' not found.");
			}

			return type;
		}

		/// <summary>
		/// Unlike the other overloads, there is no Type.GetType fallback here; the assembly part
		/// after the last ']' is dropped as well.
		/// </summary>
		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			// For "G`1[[A.T, X]], Y" the search starts at the last ']', so the result is
			// "G`1[[A.T, X]]"; without any ']' the search starts at 0.
			var assemblyName = name.IndexOf(',', Math.Max(0, name.LastIndexOf(']')));
			var typeName = assemblyName > 0 ? name.Substring(0, assemblyName) : name;
			Type type = _assemblies.Values
				.Select(a => a.GetType(typeName, false, ignoreCase)).FirstOrDefault(t => t != null);

			if (type == null && throwOnError)
			{
				throw new TypeLoadException($"Type '{name}' not found.");
			}

			return type;
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			if (_assemblies.TryGetValue(name.FullName, out Assembly assembly))
			{
				return assembly.Location;
			}

			// Unlike the GetAssembly overloads, an unregistered name always throws here.
			throw new ArgumentException($"Assembly '{name.FullName}' not found.");
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			// Intentionally empty — no-op for sandboxed environment.
		}
	}
}
