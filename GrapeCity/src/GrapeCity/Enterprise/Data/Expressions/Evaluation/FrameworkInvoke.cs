using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Expressions;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
	/// <summary>
	/// Provides set of static constants and methods
	/// for fast searching of the specified identifiers
	/// known as frequent (known) types, in expression text,
	/// as well as implements methods that used when identifier
	/// cannot be properly resolved (as non-aliased safe callback).
	/// </summary>
	public static class FrameworkInvoke
	{
		/// <summary>
		/// Wraps list of types for usage in expressions.
		/// </summary>
		private class Module : MarshalByRefObject, IDynamicObject
		{
			private readonly IDictionary<string, IDynamicObject> _values;

			public Module(IDictionary<string, IDynamicObject> values)
			{
				_values = values;
			}

			public object GetValue(string name) =>
				_values.TryGetValue(name, out IDynamicObject value)
					? value
					: (object) null;

			public object Invoke(string name, object[] args) => null;
		}

		private interface INamedDynamicObject : IDynamicObject
		{
			string Name { get; }
		}

		private class TypeInstance : MarshalByRefObject, INamedDynamicObject
		{
			public TypeInstance(Type type, string name = null)
			{
				Type = type;
				Name = name ?? type.Name;
			}

			public Type Type { get; private set; }

			public string Name { get; private set; }

			public object GetValue(string name) => DynamicDispatch.InvokeStatic(name, Type, null);

			public object Invoke(string name, object[] args) => DynamicDispatch.InvokeStatic(name, Type, args);
		}

		private class Namespace : MarshalByRefObject, INamedDynamicObject
		{
			private readonly IDictionary<string, INamedDynamicObject> _values;

			public Namespace(string name, IEnumerable<INamedDynamicObject> values = null)
			{
				Name = name;
				_values = (values ?? Enumerable.Empty<INamedDynamicObject>()).ToDictionary(t => t.Name, t => t, StringComparer.OrdinalIgnoreCase);
			}

			public string Name { get; private set; }

			public object GetValue(string name) => _values.TryGetValue(name, out INamedDynamicObject value) ? value : null;

			public object Invoke(string name, object[] args) => null;
		}

		private class EnumObject : MarshalByRefObject, INamedDynamicObject
		{
			private readonly Type _type;

			private readonly IDictionary<string, object> _fields;

			public EnumObject(Type type)
			{
				_type = type;
				// Public static fields of an enum are its members, stored as their boxed enum
				// values and looked up case-insensitively.
				_fields = type.GetTypeInfo().GetFields(BindingFlags.Static | BindingFlags.Public).ToDictionary(f => f.Name, f => f.GetValue(null), StringComparer.OrdinalIgnoreCase);
			}

			public string Name { get { return _type.Name; } }

			public object GetValue(string name) => _fields.TryGetValue(name, out object value) ? value : null;

			/// <summary>
			/// Members are reachable as calls only with no arguments, so FirstDayOfWeek.Monday()
			/// and FirstDayOfWeek.Monday give the same value.
			/// </summary>
			public object Invoke(string name, object[] args) => args.Length == 0 ? GetValue(name) : null;
		}

		/// <summary>
		/// Each type appears under its CLR name and, where it differs, under its C# or Basic alias,
		/// e.g. int, integer and Int32. Names must stay unique ignoring case, or building
		/// FrequentObjects and NsSystem throws.
		/// </summary>
		private static readonly TypeInstance[] SystemTypes = new TypeInstance[] {
			new TypeInstance(typeof(Convert)),
			new TypeInstance(typeof(DateTime)),
			new TypeInstance(typeof(TimeSpan)),
			new TypeInstance(typeof(global::System.Math)),

			new TypeInstance(typeof(bool)),
			new TypeInstance(typeof(bool), "bool"),
			new TypeInstance(typeof(sbyte)),
			new TypeInstance(typeof(byte)),
			new TypeInstance(typeof(short)),
			new TypeInstance(typeof(short), "short"),
			new TypeInstance(typeof(ushort)),
			new TypeInstance(typeof(ushort), "ushort"),
			new TypeInstance(typeof(int)),
			new TypeInstance(typeof(int), "int"),
			new TypeInstance(typeof(int), "integer"),
			new TypeInstance(typeof(uint)),
			new TypeInstance(typeof(uint), "uint"),
			new TypeInstance(typeof(long)),
			new TypeInstance(typeof(long), "long"),
			new TypeInstance(typeof(ulong)),
			new TypeInstance(typeof(ulong), "ulong"),
			new TypeInstance(typeof(float)),
			new TypeInstance(typeof(float), "float"),
			new TypeInstance(typeof(double)),
			new TypeInstance(typeof(decimal)),
			new TypeInstance(typeof(char)),
			new TypeInstance(typeof(string)),
			new TypeInstance(typeof(object)),
			new TypeInstance(typeof(DBNull), "DBNull")
		};

		private static readonly INamedDynamicObject[] VisualBasicTypes = new INamedDynamicObject[]{
			MakeEnum(typeof(VisualBasicReplacement.DateInterval)),
			MakeEnum(typeof(VisualBasicReplacement.FirstDayOfWeek)),
			MakeEnum(typeof(VisualBasicReplacement.FirstWeekOfYear)),
			MakeEnum(typeof(VisualBasicReplacement.CompareMethod)),

			new TypeInstance(typeof(VisualBasicReplacement.Strings)),
			new TypeInstance(typeof(VisualBasicReplacement.Conversion)),
			new TypeInstance(typeof(VisualBasicReplacement.DateAndTime)),
			new TypeInstance(typeof(VisualBasicReplacement.Information)),
			new TypeInstance(typeof(VisualBasicReplacement.VBMath))
		};

		private static readonly Namespace NsSystem = new Namespace("System", SystemTypes);
		private static readonly Namespace NsVisualBasic = new Namespace("VisualBasic", VisualBasicTypes);
		/// <summary>
		/// Nesting VisualBasic under Microsoft lets Microsoft.VisualBasic.Strings resolve, while
		/// NsVisualBasic is also a top-level entry in its own right.
		/// </summary>
		private static readonly Namespace NsMicrosoft = new Namespace("Microsoft", new Namespace[] { NsVisualBasic });

		/// <summary>
		/// Contains set of frequent objects available as
		/// top level objects by default, so even direct identifiers of these
		/// objects can forces loading of extended library.
		/// </summary>
		private static readonly IDictionary<string, IDynamicObject> FrequentObjects =
			SystemTypes
				.Concat(VisualBasicTypes)
				.Concat(new[] { NsSystem, NsVisualBasic, NsMicrosoft })
				.ToDictionary(t => t.Name, t => (IDynamicObject)t, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Tries to find frequently used type and return its wrapper.
		/// This is frequent helper that usually calls from compiled expression.
		/// </summary>
		/// <param name="name">Name of proposed object.</param>
		/// <param name="value">Wrapper of instance that represents frequently used type.</param>
		/// <returns><b>True</b> if type is found; otherwise false.</returns>
		public static bool TryGetValue(string name, out IDynamicObject value) => FrequentObjects.TryGetValue(name, out value);

		private static INamedDynamicObject MakeEnum(Type type) => new EnumObject(type);

		/// <summary>
		/// Tries to contains known type from specified assemblies
		/// by type name (with full namespace).
		/// </summary>
		/// <param name="name">Full classname of the proposed type.</param>
		/// <returns>Reference to the found type; otherwise null.</returns>
		public static Type ResolveType(string name)
		{
			// Lookup runs from cheapest to most costly: the known system types, then System. or
			// VisualBasic. prefixes, then Type.GetType, then a scan of every loaded assembly.
			TypeInstance result =
				SystemTypes.FirstOrDefault(x => string.Equals(x.Type.Name, name, StringComparison.OrdinalIgnoreCase));
			if (result != null)
				return result.Type;

			// The prefixed name is checked only against SystemTypes, so VisualBasic.Strings is not
			// found here and falls through to the later steps.
			result =
				new[] { NsSystem, NsVisualBasic }
					.Where(ns => name.StartsWith(ns.Name + ".", StringComparison.OrdinalIgnoreCase))
					.Select((Namespace ns) => new { ns, typeName = name.Substring(ns.Name.Length + 1) })
					.Select(by => new { by.ns, Type = SystemTypes.FirstOrDefault(x => string.Equals(x.Type.Name, by.typeName, StringComparison.OrdinalIgnoreCase)) })
					.Select(by => by.Type)
					.FirstOrDefault(t => t != null);
			if (result != null)
				return result.Type;

			// Type.GetType without an assembly name only searches the calling assembly and
			// mscorlib.
			Type type = Type.GetType(name, throwOnError: false, ignoreCase:true);
			if (type != null)
				return type;

			// The scan goes through all exported types of every loaded assembly on each call. Null
			// is returned if no match is found.
			return GetTypes(AppDomain.CurrentDomain.GetAssemblies()).FirstOrDefault(t => StringComparer.InvariantCultureIgnoreCase.Equals(t.FullName, name));
		}

		/// <summary>
		/// Wraps specified types in original namespace to use
		/// in expressions by full type name or by
		/// using Imports directive (when expression language
		/// supports this).
		/// </summary>
		/// <param name="assemblies">List of assemblies to load.</param>
		/// <returns>Wraps loaded namespaces in wrapper object when this
		/// object has all necessary methods to use it in expression.</returns>
		public static IDynamicObject LoadModule(IEnumerable<Assembly> assemblies)
		{
			// Keys here are compared with case, unlike the other dictionaries. Top-level
			// namespaces with the same first part are merged, and types with no namespace are
			// added directly, so a duplicate name makes ToDictionary throw.
			IDictionary<string, IDynamicObject> values = LoadDynamicObjects(assemblies ?? Enumerable.Empty<Assembly>()).ToDictionary(t => t.Name, t => (IDynamicObject)t);
			return new Module(values);
		}

		/// <summary>
		/// Loads types from the specified assemblies
		/// and build hierarchy of namespaces.
		/// </summary>
		/// <param name="assemblies">List of the assemblies to process.</param>
		/// <returns>List of top-level namespaces (hierarchy of namespaces is contained
		/// inside these namespaces).</returns>
		private static IEnumerable<INamedDynamicObject> LoadDynamicObjects(IEnumerable<Assembly> assemblies)
		{
			// Nested types are left out because they have no place of their own in the namespace
			// tree, and interfaces are left out because they have no static members worth calling.
			var a = GetTypes(assemblies)
				// Filter nested types and interfaces
				.Where(t => !(t.GetTypeInfo().IsInterface || t.IsNested))
				// Group by namespace
				.GroupBy(t => t.Namespace ?? String.Empty)
				// Will build hierarchy of namespaces so make array with separated namespace parts.
				.Select(n => new { n, ns = n.Key.Split('.') })
				// Will use temporary list of namespaces and children (types)
				.Select(by => new KeyValuePair<string[], INamedDynamicObject[]>(by.ns, ToObjects(by.n).ToArray()))
				// then will process each namespace hierarchy separately
				.GroupBy(t => t.Key.FirstOrDefault() ?? string.Empty)
				// then process types
				.SelectMany(n => n.Key.Length == 0 ? n.SelectMany(t => t.Value) : MakeNamespace(n.Key, 0, n), (n, t) => t);

			return a;
		}

		private static IEnumerable<INamedDynamicObject> MakeNamespace(
			string name,
			int level,
			IEnumerable<KeyValuePair<string[], INamedDynamicObject[]>> subtree)
		{
			IEnumerable<IGrouping<string, KeyValuePair<string[], INamedDynamicObject[]>>> nested =
				subtree.GroupBy(t => level + 1 < t.Key.Length ? t.Key[level + 1] : "");
			IEnumerable<INamedDynamicObject> objects =
				nested.SelectMany(
					n => n.Key.Length == 0 ?
							n.SelectMany(t => t.Value) :
							MakeNamespace(n.Key, level + 1, n),
					(n, t) => t);
			// The objects are built lazily when the Namespace constructor runs ToDictionary on
			// them.
			yield return new Namespace(name, objects);
		}

		private static IEnumerable<INamedDynamicObject> ToObjects(IEnumerable<Type> types)
			=> types.Select(t => (INamedDynamicObject)new TypeInstance(t));

		private static IEnumerable<Type> GetTypes(IEnumerable<Assembly> assemblies)
		{
			foreach (var assembly in assemblies)
			{
				// An assembly that cannot list its exported types, such as a dynamic one, adds
				// nothing instead of failing the whole load.
				Type[] types = Type.EmptyTypes;
				try
				{
					types = assembly.GetExportedTypes();
				}
				catch (NotSupportedException)
				{
				}
				catch (Exception)
				{
				}

				foreach (var type in types)
					yield return type;
			}
		}
	}
}
