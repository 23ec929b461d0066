/*
 * Keeps a process-wide registry that maps both a JSON item type name and a ReportItem runtime type
 * to one lazily built converter. Reading can then choose a converter from the "Type" value, and
 * writing from the item's class. Register stores the same Lazy in both maps, so both lookups share
 * one converter instance. The static constructor seeds the "partitem" entry. Reset restores only
 * that default, while after Clear every lookup returns null until something is registered again.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Json;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Extensibility
{
    /// <summary>
    /// The manager of ReportItem serializers/deserializers
    /// </summary>
    public static class JsonSerializersFactory
    {
        /// <summary>
        /// Keyed by the type name as it appears in JSON, using the dictionary's default string
        /// comparison, so case matters.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<JsonConverter<ReportItem>>> NameToConverter =
            new ConcurrentDictionary<string, Lazy<JsonConverter<ReportItem>>>();

        private static readonly ConcurrentDictionary<Type, Lazy<JsonConverter<ReportItem>>> TypeToConverter =
            new ConcurrentDictionary<Type, Lazy<JsonConverter<ReportItem>>>();


        static JsonSerializersFactory()
        {
            RegisterDefaults();

        }

        /// <summary>
        /// Registers the serializer for the type of ReportItems
        /// </summary>
        /// <param name="typeName">Name of the type. Typically "partitem", or as in your JSON report's "Type" attribute</param>
        /// <param name="type">Type of the ReportItem derived class</param>
        /// <param name="getConverter">Delegate which creates and returns the instance of JsonConverter</param>
        public static void Register(string typeName, Type type, Func<JsonConverter<ReportItem>> getConverter)
        {
            // With thread safety on, the factory runs at most once even under concurrent first
            // access. Registering a name or type again replaces only that key's entry.
            var lazyConverter = new Lazy<JsonConverter<ReportItem>>(getConverter, true);
            NameToConverter[typeName] = lazyConverter;
            TypeToConverter[type] = lazyConverter;
        }

        private static void RegisterDefaults()
        {
            Register("partitem", typeof(PartItem), () => JsonConverterBuilder.ToConverter<ReportItem, PartItem>(PartItemCoders.Instance));
        }

        internal static void Reset()
        {
            Clear();
            RegisterDefaults();
        }


        internal static void Clear()
        {
            NameToConverter.Clear();
            TypeToConverter.Clear();
        }

        internal static JsonConverter<ReportItem> TryGetConverter(string typeName)
        {
            return GetConverter(typeName);
        }

        internal static JsonConverter<ReportItem> TryGetConverter(ReportItem itemFor)
        {
            // The lookup uses the exact runtime type, so a class derived from a registered type
            // gets null unless it is registered itself.
            return GetConverter(itemFor.GetType());
        }

        private static JsonConverter<ReportItem> GetConverter(string name)
        {
            if (!NameToConverter.TryGetValue(name, out var converter))
            {
                return null;
            }

            // Reading Value runs the registered factory on first use.
            return converter.Value;
        }

        private static JsonConverter<ReportItem> GetConverter(Type type)
        {
            if (!TypeToConverter.TryGetValue(type, out var converter))
            {
                return null;
            }

            return converter.Value;
        }
    }
}
