/*
 * Central reflection lookups for serialization. It holds a name table between short JSON type
 * names and CLR types, a cache of the chosen constructor per type, and a cache of serializable
 * public members per type. The static constructor fills the name table and seeds the constructor
 * cache before any lookup can run, picking specific constructors by parameter count and sometimes
 * by parameter type. The two caches are concurrent dictionaries filled lazily; the name table is
 * not changed after the static constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ReflectionTypeRegistry
    {
        /// <summary>
        /// Keyed by declaring type. A seeded entry takes precedence over the parameter count asked
        /// for in GetConstructor.
        /// </summary>
        private static ConcurrentDictionary<Type, ConstructorInfo> _constructorMaps;
        private static Dictionary<string, Type> _nameToType;
        /// <summary>
        /// Reverse of _nameToType, built in InitMap.
        /// </summary>
        private static IDictionary<Type, string> _typeToName;
        /// <summary>
        /// Holds the public instance properties and fields without IgnoreDataMemberAttribute,
        /// cached per type by GetMember.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, List<MemberInfo>> MembersMap;

        static ReflectionTypeRegistry()
        {
            MembersMap = new ConcurrentDictionary<Type, List<MemberInfo>>();
            // Each First throws InvalidOperationException if its constructor is missing, and that
            // makes every later use of this class throw TypeInitializationException. The
            // DataTree<> entries come from open generic types, so their keys are open generic
            // types.
            InitTypes(new[]
            {
                typeof(GeoPoint).GetConstructors().First(c => c.GetParameters().Length == 4),
                typeof(GeoPolygon).GetConstructors().First(c => c.GetParameters().Length == 1),
                typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.List).GetConstructors().First(c=>c.GetParameters().Length==7),
                typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Report).GetConstructors().First(c => c.GetParameters().Length == 2),
                typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport).GetConstructors().First(c => c.GetParameters().Length == 4 && c.GetParameters()[3].ParameterType == typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Content)),
                typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<>.List).GetConstructors().First(c=>c.GetParameters().Length==3 && c.GetParameters()[1].ParameterType.IsArray),
                typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<>.TablixMember).GetConstructors().First(c=>c.GetParameters().Length==4 && c.GetParameters()[1].ParameterType.IsArray),
                typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<>.Tablix).GetConstructors().First(c=>c.GetParameters().Length==5 && c.GetParameters()[3].ParameterType.IsArray),
                typeof(DefaultResourceLocator).GetConstructors().First(c => c.GetParameters().Length == 1),
                typeof(DataVisualizerInfo).GetConstructors().First(c => c.GetParameters().Length == 2)
            });
            // Name lookups use the default case-sensitive comparer. DynamicValueSerializer writes
            // "datetime" and "dataVisualizerInfo" from this table.
            InitMap(new Dictionary<string, Type>
            {
                {"datetime", typeof(DateTime)},
                {"list", typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.List)},
                {"tablix", typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix)},
                {"simple", typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.SimpleRegion)},
                {"dataset", typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.DataSet)},
                {"report", typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Report)},
                {"subreport",typeof(GrapeCity.Enterprise.Data.DataEngine.Definitions.Subreport)},
                {"dataObjectList",typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List)},
                {"dataAggregateList",typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.List)},
                {"dataObjectTablix",typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Tablix)},
                {"dataAggregateTablix",typeof(GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Tablix)},
                {"dataVisualizerInfo", typeof(DataVisualizerInfo)}
            });
        }

        private static void InitMap(Dictionary<string, Type> map)
        {
            _nameToType = map;
            // ToDictionary throws on duplicate keys, so each type may be registered under one name
            // only.
            _typeToName = _nameToType.ToDictionary(kv => kv.Value, kv => kv.Key);
        }

        /// <summary>
        /// Returns the <see cref="Type"/> from the internal dictionary identified by the <param name="typeName"/> argument.
        /// The function returns null if it can not find corresponding <see cref="Type"/>.
        /// </summary>
        /// <param name="typeName">The type name.</param>
        public static Type GetTypeFromName(string typeName)
        {
            // A null typeName makes TryGetValue throw ArgumentNullException.
            return _nameToType.TryGetValue(typeName, out var type) ? type : null;
        }

        /// <summary>
        /// Returns the type name from internal dictionary identified by a type.
        /// </summary>
        /// <param name="type">The type.</param>
        public static string GetTypeName(Type type)
        {
            // The indexer throws KeyNotFoundException for an unregistered type instead of
            // returning null.
            return _typeToName[type];
        }

        private static void InitTypes(ConstructorInfo[] cons)
        {
            _constructorMaps = new ConcurrentDictionary<Type, ConstructorInfo>(
                cons.Select(c => new KeyValuePair<Type, ConstructorInfo>(c.DeclaringType, c)));
        }

        /// <summary>
        /// Returns the <see cref="ConstructorInfo"/> of <paramref name="type"/>
        /// </summary>
        /// <param name="type">The type which constructor is to be found.</param>
        /// <param name="parametersCount">Number of parameters.</param>
        public static ConstructorInfo GetConstructor(Type type, int parametersCount)
        {
            // A cached constructor is returned whatever parametersCount is. For example, the
            // seeded 4-parameter GeoPoint constructor is returned even when 2 is asked for.
            if (_constructorMaps.TryGetValue(type, out var cons))
                return cons;
            // Otherwise the first public constructor with exactly that many parameters is chosen.
            // For a type with constructors of 0 and 3 parameters, a request for 3 picks the
            // second.
            var con = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Count() == parametersCount);
            if (con != null)
            {
                // If another thread cached an entry first, TryAdd keeps that entry, while this
                // call still returns its own pick.
                _constructorMaps.TryAdd(type, con);
                return con;
            }
            // Falls back to the first public constructor. First throws InvalidOperationException
            // if the type has no public constructor.
            var conDef = type.GetConstructors().First();
            _constructorMaps.TryAdd(type, conDef);
            return conDef;
        }

        /// <summary>
        /// Returns member of <paramref name="type"/> providing the name of a property stored in a source JSON document.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">The name of a property in the source JSON document.</param>
        /// <returns>An instance of <see cref="JsonMember"/> class if the matching property is found,
        /// otherwise it returns null.</returns>
        public static JsonMember GetMember(Type type, string propertyName)
        {
            // gets list of members for a certain type from the cache
            if (MembersMap.TryGetValue(type, out var infos))
                return FindMember(infos, propertyName);
            // if members are not cached, then added them to the cache
            var members = GetMembersList(type);
            // Concurrent callers may each build the list. TryAdd keeps the first one added, and
            // each caller searches the list it built.
            MembersMap.TryAdd(type, members);
            return FindMember(members, propertyName);
        }

        private static List<MemberInfo> GetMembersList(Type type)
        {
            var members = new List<MemberInfo>();
            const BindingFlags flags =  BindingFlags.Instance | BindingFlags.Public;
            var info = from s in type.GetProperties(flags)
                       where !s.GetCustomAttributes().Any(a => a is IgnoreDataMemberAttribute)
                       select s;
            members.AddRange(info);
            var inf = from s in type.GetFields(flags)
                      where !s.GetCustomAttributes().Any(a => a is IgnoreDataMemberAttribute)
                      select s;
            // Properties are added before fields, so a property is found first when a field has
            // the same name.
            members.AddRange(inf);
            return members;
        }

        private static JsonMember FindMember(List<MemberInfo> members, string propertyName)
        {
            // Matching is exact and case-sensitive on the CLR member name, and null comes back
            // when nothing matches. The JsonMember carries the member's name and declared type,
            // with null as the third argument.
            return members
                .Where(s => s.Name == propertyName)
                .Select(p =>
                {
                    switch (p)
                    {
                        case PropertyInfo propertyInfo:
                            return new JsonMember(propertyInfo.Name, propertyInfo.PropertyType, null);
                        case FieldInfo fieldInfo:
                            return new JsonMember(fieldInfo.Name, fieldInfo.FieldType, null);
                        default:
                            return null;
                    }
                }).FirstOrDefault();
        }
    }
}
