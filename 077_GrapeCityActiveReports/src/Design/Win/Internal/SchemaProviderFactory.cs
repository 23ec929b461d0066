/*
 * Turns the configured data providers into a lookup that maps a provider invariant name to a
 * delegate reading a DataSchema from a DbConnection. The lookup is lazy: each call searches the
 * configuration, loads the schema provider type by its assembly-qualified name and creates a fresh
 * instance.
 */
using System;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class SchemaProviderFactory
	{
		public static Func<string, Func<DbConnection, DataSchema>> CreateSchemaProvidersFactory(DataProviderInfoCollection config)
		{
			return (string dataProviderName) => SchemaProvider(config, dataProviderName);
		}

		/// <summary>
		/// The name match is case-insensitive and uses the invariant culture. Returns null when
		/// there is no usable match or no schema provider type name is configured. Throws when the
		/// named type cannot be loaded.
		/// </summary>
		private static Func<DbConnection, DataSchema> SchemaProvider(DataProviderInfoCollection config, string dataProviderName)
		{
			if (string.IsNullOrEmpty(dataProviderName))
			{
				throw new ArgumentOutOfRangeException("dataProviderName");
			}
			DataProviderInfo dataProviderInfo = config.FirstOrDefault((DataProviderInfo b) => string.Equals(b.InvariantName, dataProviderName, StringComparison.InvariantCultureIgnoreCase));
			if (dataProviderInfo.InvariantName == null)
			{
				return null;
			}
			string schemaProviderAssemblyQualifiedName = dataProviderInfo.SchemaProviderAssemblyQualifiedName;
			if (string.IsNullOrEmpty(schemaProviderAssemblyQualifiedName))
			{
				return null;
			}
			Type type = Type.GetType(schemaProviderAssemblyQualifiedName);
			if (type == null)
			{
				throw new Exception("Schema provider type not found: " + schemaProviderAssemblyQualifiedName);
			}
			// The instance comes from the type's parameterless constructor, and the returned
			// delegate is bound to that instance.
			return (Activator.CreateInstance(type) as IDbSchemaProvider).GetSchema;
		}
	}
}
