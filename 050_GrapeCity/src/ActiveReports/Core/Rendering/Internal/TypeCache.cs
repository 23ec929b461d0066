/*
 * Caches reflection results by type: one constructor per type, a two-way map between short names
 * and types, and each type's serializable members. The static constructor seeds the constructor
 * cache with chosen overloads and fixes the name maps. GetConstructor and GetMember fill their
 * caches on a type's first use, while the name lookups never add entries.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.Serialization;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
	using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
	using GrapeCity.Enterprise.Data.DataEngine;
	using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
	using GrapeCity.Enterprise.Data.DataEngine.Definitions;
	static class TypeCache {
		/// <summary>
		/// Keyed by the constructor's declaring type, so it holds at most one constructor per type.
		/// </summary>
		static ConcurrentDictionary<Type, ConstructorInfo> _constructorMaps;
		static Dictionary<string, Type> _nameToType;
		static IDictionary<Type, string> _typeToName;
		static readonly ConcurrentDictionary<Type, List<MemberInfo>> MembersMap = new ConcurrentDictionary<Type, List<MemberInfo>>();

		static TypeCache() {
			// Each First throws if no overload matches, which fails the type's initialization.
			// DataTree<> entries are keyed by the open generic type, so a lookup with
			// DataTree<object>.List does not hit them.
			ctor(new[] {
				typeof(GeoPoint).GetConstructors().First(f => f.GetParameters().Length == 4),
				typeof(GeoPolygon).GetConstructors().First(f => f.GetParameters().Length == 1),
				typeof(List).GetConstructors().First(f => f.GetParameters().Length == 7),
				typeof(Report).GetConstructors().First(f => f.GetParameters().Length == 2),
				typeof(Subreport).GetConstructors().First(f => f.GetParameters().Length == 4 && f.GetParameters()[3].ParameterType == typeof(Content)),
				typeof(DataTree<>.List).GetConstructors().First(f => f.GetParameters().Length == 3 && f.GetParameters()[1].ParameterType.IsArray),
				typeof(DataTree<>.TablixMember).GetConstructors().First(f => f.GetParameters().Length == 4 && f.GetParameters()[1].ParameterType.IsArray),
				typeof(DataTree<>.Tablix).GetConstructors().First(f => f.GetParameters().Length == 5 && f.GetParameters()[3].ParameterType.IsArray),
				typeof(DefaultResourceLocator).GetConstructors().First(f => f.GetParameters().Length == 1),
				typeof(DataVisualizerInfo).GetConstructors().First(f => f.GetParameters().Length == 2),
			});

			CreateTypeAssociations(new Dictionary<string, Type> {
				{ "datetime", typeof(DateTime) },
				{ "list", typeof(List) },
				{ "tablix", typeof(Tablix) },
				{ "simple", typeof(SimpleRegion) },
				{ "dataset", typeof(DataSet) },
				{ "report", typeof(Report) },
				{ "subreport", typeof(Subreport) },
				{ "dataObjectList", typeof(DataTree<object>.List) },
				{ "dataAggregateList", typeof(DataTree<Aggregate>.List) },
				{ "dataObjectTablix", typeof(DataTree<object>.Tablix) },
				{ "dataAggregateTablix", typeof(DataTree<Aggregate>.Tablix) },
				{ "dataVisualizerInfo", typeof(DataVisualizerInfo) }
			});
		}

		static void CreateTypeAssociations(Dictionary<string, Type> map) {
			_nameToType = map;
			// Reversing the map needs each type to appear only once; a repeated type would make
			// ToDictionary throw.
			_typeToName = _nameToType.ToDictionary(f => f.Value, f => f.Key);
		}

		public static Type GetTypeFromName(string name) {
			// Unknown names give null, and the match is case-sensitive: "datetime" is found but
			// "DateTime" is not.
			if (!_nameToType.TryGetValue(name, out var type))
				return null;
			return type;
		}

		public static string GetTypeName(Type type) {
			// Throws KeyNotFoundException for a type not in the map.
			return _typeToName[type];
		}

		static void ctor(ConstructorInfo[] tmp) {
			_constructorMaps = new ConcurrentDictionary<Type, ConstructorInfo>(tmp.Select(f => new KeyValuePair<Type, ConstructorInfo>(f.DeclaringType, f)));
		}

		public static ConstructorInfo GetConstructor(Type type, int parametersCount) {
			// A cached entry is returned whatever parametersCount asks for: GeoPoint with 2 still
			// yields its 4-parameter constructor.
			if (_constructorMaps.TryGetValue(type, out var ci)) {
				return ci;
			}
			var cci = type.GetConstructors().FirstOrDefault(t => t.GetParameters().Count() == parametersCount);
			if (cci != null) {
				// If another thread stored a constructor first, TryAdd keeps that one while this
				// call still returns its own.
				_constructorMaps.TryAdd(type, cci);
				return cci;
			}
			// With no exact count match, the first public constructor is cached; First throws if
			// the type has none.
			cci = type.GetConstructors().First();
			_constructorMaps.TryAdd(type, cci);
			return cci;
		}

		/// <summary>
		/// Возвращает произвольное свойства по его имени.
		/// </summary>
		/// <param name="type">Тип</param>
		/// <param name="propertyName">Имя свойства</param>
		public static MemberValue GetMember(Type type, string propertyName) {
			if (MembersMap.TryGetValue(type, out var mi)) {
				return GetProperty(mi, propertyName);
			}

			var results = new List<MemberInfo>();
			var bindingfFags = BindingFlags.Instance | BindingFlags.Public;
			// Members marked with IgnoreDataMemberAttribute are excluded, so they can never be
			// found by name.
			var ps = type.GetProperties(bindingfFags)
				.Where(f => !f.GetCustomAttributes().Any(a => a as IgnoreDataMemberAttribute != null));
			results.AddRange(ps);

			var fs = type.GetFields(bindingfFags)
				.Where(f => !f.GetCustomAttributes().Any(a => a as IgnoreDataMemberAttribute != null));
			results.AddRange(fs);

			// Two threads may both build the list; the first one stored is kept, and each caller
			// answers from its own list.
			MembersMap.TryAdd(type, results);

			return GetProperty(results, propertyName);
		}

		static MemberValue GetProperty(List<MemberInfo> l, string n) {
			// Names must match exactly and case-sensitively, and the first hit wins, with
			// properties ahead of fields. Returns null when nothing matches.
			return l.Where(p => p.Name == n)
				.Select(m => {
					var pi = m as PropertyInfo;
					if (pi != null) {
						return new MemberValue(pi.Name, pi.PropertyType, null);
					}
					var fi = m as FieldInfo;
					if (fi != null) {
						return new MemberValue(fi.Name, fi.FieldType, null);
					}

					return null;
				}).FirstOrDefault();
		}
	}
}
