/*
 * Parses its connection string as soon as it is set and, for each command, builds JsonDataSource2
 * objects from the parsed fields. The main source is always built, and a schema source is added
 * only when schema data or a schema file is given. The stream opener in ResourceLocator is passed
 * to each command as is, null included.
 */
using System;
using System.Data.Common;
using System.IO;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    /// <summary>
    /// Represents an open connection to a json data source.
    /// </summary>
    internal sealed class JsonDbConnection : TextDbConnection, IResourceLocatorEnabled
    {
        private string connectionString = string.Empty;
        private JsonConnectionString connectionStringParsed = new JsonConnectionString();
        private Func<string, Stream> resourceLocator;

        public JsonDbConnection()
        {
        }

        public override string ConnectionString
        {
            get => connectionString;

            set
            {
                // Null is stored as empty, which parses to all-null fields; an unknown key throws
                // here in the setter, not when a command runs.
                connectionString = value ?? string.Empty;
                connectionStringParsed = JsonConnectionString.FromString(connectionString);
            }
        }


        protected override DbCommand CreateDbCommand()
        {
            var dataSource = new JsonDataSource2(connectionStringParsed.Data, connectionStringParsed.Uri, connectionStringParsed.Method, connectionStringParsed.Headers, connectionStringParsed.Body);

            JsonDataSource2 schemaSource = null;
            // Schema method, headers or body alone do not create a schema source.
            if (!string.IsNullOrEmpty(connectionStringParsed.SchemaData) || !string.IsNullOrEmpty(connectionStringParsed.SchemaUri))
            {
                schemaSource = new JsonDataSource2(connectionStringParsed.SchemaData, connectionStringParsed.SchemaUri, connectionStringParsed.SchemaMethod, connectionStringParsed.SchemaHeaders, connectionStringParsed.SchemaBody);
            }
            return new JsonDbCommand(dataSource, schemaSource, ResourceLocator)
            {
                Connection = this
            };
        }

        [Obsolete]
        public Func<string, Stream> ResourceLocator
        {
            get => resourceLocator;
            set => resourceLocator = value;
        }
    }
}
