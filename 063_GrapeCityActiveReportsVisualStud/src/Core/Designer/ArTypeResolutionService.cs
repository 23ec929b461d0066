using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Designer
{
	/// <summary>
	/// Type resolution service for the report designer.
	/// <para>
	/// Backed by the assemblies the designer genuinely needs (core AR, chart, expression engine, custom-code
	/// builder, and so on) and by lookups of the optional Windows/GDI+ rendering assemblies still carried
	/// for legacy reports.
	/// </para>
	/// <para>
	/// This deliberately carries no third-party assemblies: <see cref="GetType(string)"/>
	/// is consulted for every type a deserialized report names, so anything unrelated to the reports being
	/// loaded must not ride along.
	/// </para>
	/// </summary>
	public sealed class ArTypeResolutionService : ITypeResolutionService
	{
		readonly Dictionary<string, Assembly> _assemblies;

		public ArTypeResolutionService() : this(DefaultAssemblies())
		{
		}

		public ArTypeResolutionService(IEnumerable<Assembly> assemblies)
		{
			if (assemblies == null)
				throw new ArgumentNullException(nameof(assemblies));

			// Keys are full assembly names compared case-insensitively. Null entries are skipped,
			// and a duplicate full name keeps the first assembly seen.
			_assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
			foreach (var assembly in assemblies)
			{
				if (assembly != null && !_assemblies.ContainsKey(assembly.FullName))
					_assemblies[assembly.FullName] = assembly;
			}
		}

		/// <summary>
		/// The AR assemblies the designer and report runtime need.
		/// </summary>
		public static IEnumerable<Assembly> DefaultAssemblies()
		{
			// Each typeof binds to a referenced assembly, so these always load. Any overlap with
			// the optional list is dropped by the constructor.
			yield return typeof(SharpGraphCore).Assembly; // GrapeCity.ActiveReports.Chart
			yield return typeof(GrapeCity.ActiveReports.Chart.Win.HitTest).Assembly; // GrapeCity.ActiveReports.Chart.Win (its control SharpGraph is out with the older chart designer)
			yield return typeof(SectionReport).Assembly; // GrapeCity.ActiveReports
			yield return typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner).Assembly; // GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
			yield return typeof(ExpressionInfo).Assembly; // GrapeCity.Enterprise.Data.Expressions
			yield return typeof(ReportCustomCodeBuilder).Assembly; // GrapeCity.ActiveReports.Core.Scripting

			// Legacy Windows/GDI+ rendering assemblies, resolved by type name. Where a type can't be
			// loaded its assembly is simply skipped.
			foreach (var assembly in ResolveOptionalAssemblies())
				yield return assembly;
		}

		static IEnumerable<Assembly> ResolveOptionalAssemblies()
		{
			string[] legacyTypes =
			{
				"GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory",
				"GrapeCity.ActiveReports.Drawing.Core.FontsFactory",
				"GrapeCity.ActiveReports.Core.Document.Page",
				"GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.GdiCanvasItemRenderer",
				"GrapeCity.ActiveReports.Core.Document.Drawing.Gc.GcCanvasItemRenderer",
			};
			foreach (var typeName in legacyTypes)
			{
				// The assemblies already loaded in the AppDomain are searched without throwing,
				// so an unmatched name is skipped.
				var type = AppDomain.CurrentDomain.GetAssemblies()
					.Select(a => a.GetType(typeName, false))
					.FirstOrDefault(t => t != null);
				if (type?.Assembly != null)
					yield return type.Assembly;
			}
		}

		public Assembly GetAssembly(AssemblyName name)
		{
			// Lookup needs the exact full name. A request that differs only in version or public
			// key token returns null.
			return _assemblies.TryGetValue(name.FullName, out var assembly) ? assembly : null;
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			if (_assemblies.TryGetValue(name.FullName, out var assembly))
				return assembly;
			if (throwOnError)
				throw new ArgumentException("Assembly '" + name.FullName + "' not found.");
			return null;
		}

		public Type GetType(string name)
		{
			// `name` may be an AssemblyQualifiedName. Compare against the simple type name so
			// the type is found regardless of whether the fully-qualified form matches.
			int comma = name.IndexOf(',');
			string simpleName = comma > 0 ? name.Substring(0, comma) : name;

			// The held assemblies are searched first. Only when none has the type does the
			// original name go to Type.GetType, which may load from elsewhere.
			return _assemblies.Values
					   .Select(a => a.GetType(simpleName, false))
					   .FirstOrDefault(t => t != null)
				   // Fall back to full resolution of `name`.
				   ?? System.Type.GetType(name);
		}

		public Type GetType(string name, bool throwOnError)
		{
			var type = GetType(name);
			if (type == null && throwOnError)
				throw new TypeLoadException("Type '" + name + "' not found.");
			return type;
		}

		/// <summary>
		/// This overload drops any assembly part of name and has no Type.GetType fallback, so only the held
		/// assemblies are searched.
		/// </summary>
		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			// The assembly part follows the last ']', so commas inside generic arguments stay.
			int comma = name.IndexOf(',', Math.Max(0, name.LastIndexOf(']')));
			string simpleName = comma > 0 ? name.Substring(0, comma) : name;
			var type = _assemblies.Values
				.Select(a => a.GetType(simpleName, false, ignoreCase))
				.FirstOrDefault(t => t != null);
			if (type == null && throwOnError)
				throw new TypeLoadException("Type '" + name + "' not found.");
			return type;
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			if (_assemblies.TryGetValue(name.FullName, out var assembly))
				return assembly.Location;
			// Unlike GetAssembly, an unknown name always throws here.
			throw new ArgumentException("Assembly '" + name.FullName + "' not found.");
		}

		/// <summary>
		/// No-op: the assembly set is fixed at construction.
		/// </summary>
		public void ReferenceAssembly(AssemblyName name)
		{
		}
	}
}
