using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// Allows to get access to database schema using provider.
    /// </summary>
    public static class SchemaProvidersFactory
    {
        /// <summary>
        /// Creates a factory for obtaining database schemas by invariant data provider name.
        /// </summary>
        /// <param name="config">The data provider collection from application config file.</param>
        /// <returns>The schema provider factory.</returns>
        public static Func<string, Func<System.Data.Common.DbConnection, DataSchema>> CreateSchemaProvidersFactory(
            ActiveReports.Configuration.DataProviderInfoCollection config)
            => dataProviderName =>
            {
                // Validation runs only when the returned function is called with a name, not when
                // the factory is created, so a bad name surfaces per lookup.
                if (string.IsNullOrEmpty(dataProviderName))
                    throw new ArgumentOutOfRangeException(nameof(dataProviderName));

                var providerInfo = config.FirstOrDefault(info => string.Equals(info.InvariantName, dataProviderName, StringComparison.InvariantCultureIgnoreCase));
                // FirstOrDefault yields a default value with a null InvariantName when nothing
                // matches, so this check stands for "provider not configured".
                if (providerInfo.InvariantName == null)
                    return null;
                var schemaProviderTypeName = providerInfo.SchemaProviderAssemblyQualifiedName;
                if (string.IsNullOrEmpty(schemaProviderTypeName))
                    return null;

                // Type.GetType returns null rather than throwing when the assembly-qualified name
                // cannot be resolved, hence the explicit check below.
                var providerType = Type.GetType(schemaProviderTypeName);

                if (providerType == null)
                    throw new Exception($"Schema provider type not found: {schemaProviderTypeName}");

                // A new provider instance is created on every lookup; if the type does not
                // implement IDbSchemaProvider the cast yields null and taking GetSchema throws.
                return (Activator.CreateInstance(providerType) as Extensibility.Data.IDbSchemaProvider).GetSchema;
            };
    }
}
