/*
 * Turns a JSON connection string into a data connection that loads JSON text and describes it as
 * tables, columns and foreign keys. The ConnectionString setter parses the properties. LoadData
 * fetches the text once and caches it, taking it from the LocateDataSource handler when that sets
 * data, and otherwise from the inline data or the URI through GetTextReader. The schema members
 * work from a schema that is also cached. That schema is parsed from the schema data or schema URI
 * when one is given; otherwise it is generated from the loaded data, so asking for the schema can
 * trigger loading the data.
 */
namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;
    using System.Linq;

    using GrapeCity.BI.Data.DataProviders;
    using GrapeCity.BI.Data.DataProviders.Json;
    using GrapeCity.BI.Data.DataProviders.Json.Schema;
    using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

    internal sealed class JsonDbConnection : TextDbConnection
    {
        /// <summary>
        /// Starts with empty properties so CreateDataSource and the schema lookups work before
        /// ConnectionString is ever set.
        /// </summary>
        private JsonConnectionString _csProperties = new JsonConnectionString();
        private string _connectionString = string.Empty;
        /// <summary>
        /// NotLoaded makes LoadData fetch again, while LoadedFromLocateDataSource lets
        /// TryLocateData return the cached text without calling the handler again.
        /// </summary>
        private DataLoadState _dataLoadState = DataLoadState.NotLoaded;
        private string _data;
        /// <summary>
        /// Filled on the first GetJsonSchema call and returned from then on.
        /// </summary>
        private JsonSchemaElement _jsonSchema;

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                // A null value is stored as empty, and FromString turns an empty string into
                // properties with every field null.
                _connectionString = value ?? string.Empty;
                _csProperties = JsonConnectionString.FromString(_connectionString);
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new ObjectDbCommand { Connection = this };
        }

        /// <summary>
        /// Always builds a ResourceInfo, even when neither the data nor the URI is set.
        /// </summary>
        internal ResourceInfo CreateDataSource()
        {
            return new ResourceInfo(_csProperties.Data, _csProperties.Uri, _csProperties.Method,
                _csProperties.Headers, _csProperties.Body);
        }

        /// <summary>
        /// A null result makes ReadJsonSchema generate the schema from the data instead of reading
        /// a schema source.
        /// </summary>
        private ResourceInfo GetSchemaFileInfo()
        {
            if (!string.IsNullOrEmpty(_csProperties.SchemaData) || !string.IsNullOrEmpty(_csProperties.SchemaUri))
            {
                return new ResourceInfo(_csProperties.SchemaData, _csProperties.SchemaUri,
                    _csProperties.SchemaMethod, _csProperties.SchemaHeaders, _csProperties.SchemaBody);
            }

            return null;
        }

        /// <summary>
        /// Returns the cached text once any load has succeeded. If the read text is empty, it
        /// throws and the state stays NotLoaded, so the next call tries again.
        /// </summary>
        internal string LoadData(DbParameterCollection parameters, int timeout)
        {
            if (_dataLoadState != DataLoadState.NotLoaded)
            {
                return _data;
            }

            var fileInfo = CreateDataSource();
            // Data supplied by the LocateDataSource handler takes precedence over the inline data
            // and the URI.
            if (TryLocateData(fileInfo, parameters, out var result))
            {
                return result;
            }

            // With no handler data, there must be either a URI or non-empty inline data to read.
            if (fileInfo == null || (fileInfo.Uri == null && string.IsNullOrEmpty(fileInfo.Data)))
            {
                throw JsonDataProviderException.NoDataNoLocateDataSource;
            }

            string data;
            // When both a URI and inline data are set, GetTextReader reads the URI.
            using (var reader = GetTextReader(fileInfo, timeout))
            {
                data = reader.ReadToEnd();
                if (string.IsNullOrEmpty(data))
                {
                    throw JsonDataProviderException.JsonDataSourceNotFound;
                }

                _dataLoadState = DataLoadState.Loaded;
                return _data = data;
            }
        }

        /// <summary>
        /// Passes the data URI's original string (null when there is no URI) and the parameters to
        /// the handler. A string is used as is, a Stream is read to its end and a byte array is
        /// decoded as UTF-8; any other type throws. Data left null or not marked as set gives
        /// false.
        /// </summary>
        internal bool TryLocateData(ResourceInfo fileInfo, DbParameterCollection parameters,
            out string result)
        {
            if (_dataLoadState == DataLoadState.LoadedFromLocateDataSource)
            {
                result = _data;
                return true;
            }

            var args = new LocateDataSourceArgs(fileInfo.Uri?.OriginalString, parameters);
            LocateDataSource?.Invoke(args);
            if (args.HasTheDataBeenSet && args.Data != null)
            {
                string data;
                switch (args.Data)
                {
                    case string str:
                        data = str;
                        break;
                    case Stream stream:
                        data = StreamExtensions.ReadToEnd(stream);
                        break;
                    case byte[] bytes:
                        data = System.Text.Encoding.UTF8.GetString(bytes);
                        break;
                    default:
                        throw new NotSupportedException("The objects of " + (args.Data?.GetType().Name ??
                            "<null>") + " type are not supported by Json Data Provider");
                }

                _data = result = data;
                _dataLoadState = DataLoadState.LoadedFromLocateDataSource;
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Every array element in the schema counts as a table, named by its path.
        /// </summary>
        protected override string[] GetSchemaTables()
        {
            return GetAllTables(GetJsonSchema(null, ConnectionTimeout)).ToArray();
        }

        protected override ColumnInfo[] GetSchemaTableColumns(string tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException(nameof(tableName));
            }

            // If several elements match the name, SingleOrDefault throws; if none match, the next
            // check throws ArgumentException.
            var schemaElement = JsonSchemaElementExtensions.Select(GetJsonSchema(null, ConnectionTimeout), tableName)?.SingleOrDefault();
            if (schemaElement == null)
            {
                throw new ArgumentException($"Table {tableName} not found in the schema.");
            }

            // For an array table, the columns come from its item schema rather than from the array
            // itself.
            return schemaElement.Type != JsonSchemaElementType.Array
                ? GetColumns("", schemaElement).ToArray()
                : GetColumns("", schemaElement.Items).ToArray();

            // Flattens nested objects into dotted names. For items {a: string, b: {c: integer}},
            // the top call has an empty prefix, so it yields "a" as string and then "b.c" as int.
            // A non-object item, such as a string, yields one column named "".
            IEnumerable<ColumnInfo> GetColumns(string prefix, JsonSchemaElement schema)
            {
                switch (schema.Type)
                {
                    case JsonSchemaElementType.Object:
                        if (prefix != string.Empty)
                        {
                            prefix += ".";
                        }

                        foreach (var prop in schema.Properties)
                        {
                            foreach (var column in GetColumns(prefix + prop.Key, prop.Value))
                            {
                                yield return column;
                            }
                        }

                        break;
                    default:
                        yield return new ColumnInfo(prefix, GetType(schema.Type));
                        break;
                }
            }
        }

        /// <summary>
        /// GetColumns never passes Object here. An Array maps to IDataReader, and any type not
        /// listed throws.
        /// </summary>
        private static Type GetType(JsonSchemaElementType type)
        {
            switch (type)
            {
                case JsonSchemaElementType.String:
                    return typeof(string);

                case JsonSchemaElementType.Integer:
                    return typeof(int);

                case JsonSchemaElementType.Number:
                    return typeof(double);

                case JsonSchemaElementType.Boolean:
                    return typeof(bool);

                case JsonSchemaElementType.Array:
                    return typeof(System.Data.IDataReader);
                default:
                    throw new InvalidOperationException($"Invalid property type: {type}");
            }
        }

        /// <summary>
        /// Links each nested array to the table that contains it. For "orders[*].items", indexOfDiv
        /// is 6, so SourceName is "orders", ColumnName is "items" and DestinationName is the full
        /// path. LastIndexOf splits "a[*].b[*].c" into "a[*].b" and "c". Paths without "[*]."
        /// produce no key.
        /// </summary>
        protected override ForeignKeyInfo[] GetSchemaForeignKeys()
        {
            return GetAllTables(GetJsonSchema(null, ConnectionTimeout))
                .Select(t => new { tableName = t, indexOfDiv = t.LastIndexOf("[*].", StringComparison.InvariantCulture) })
                .Where(em => em.indexOfDiv >= 0)
                .Select(em => new { em, fromTable = em.tableName.Substring(0, em.indexOfDiv) })
                .Select(ep => new { ep, fromColumn = ep.em.tableName.Substring(ep.em.indexOfDiv + 4) })
                .Select(a => new ForeignKeyInfo
                {
                    ColumnName = a.fromColumn,
                    DestinationName = a.ep.em.tableName,
                    SourceName = a.ep.fromTable,
                })
                .ToArray();
        }

        /// <summary>
        /// Walks depth first, yielding an array's own path before the paths found in its Items and
        /// then in its Properties, so parents come before their nested arrays.
        /// </summary>
        private static IEnumerable<string> GetAllTables(JsonSchemaElement element)
        {
            if (element.Type == JsonSchemaElementType.Array)
            {
                yield return element.Path;
            }

            if (element.Items != null)
            {
                foreach (var table in GetAllTables(element.Items))
                {
                    yield return table;
                }
            }

            if (element.Properties != null)
            {
                foreach (var table in element.Properties.Values.SelectMany(GetAllTables))
                {
                    yield return table;
                }
            }
        }

        /// <summary>
        /// Only the first call uses parameters and timeout. The schema members pass null
        /// parameters, so data loaded for schema generation sees no parameters.
        /// </summary>
        public JsonSchemaElement GetJsonSchema(DbParameterCollection parameters, int timeout)
        {
            if (_jsonSchema != null)
            {
                return _jsonSchema;
            }

            _jsonSchema = ReadJsonSchema(parameters, timeout);
            return _jsonSchema;
        }

        private JsonSchemaElement ReadJsonSchema(DbParameterCollection parameters, int timeout)
        {
            var fileInfo = GetSchemaFileInfo();
            if (fileInfo != null)
            {
                // An explicit schema source is parsed directly, and the data is not loaded.
                using (var reader = GetTextReader(fileInfo, timeout))
                {
                    return JsonSchemaParser.ReadJsonSchema(reader);
                }
            }

            // Without a schema source, the data is loaded, which may call the LocateDataSource
            // handler, and a schema is generated from it and then parsed.
            var data = LoadData(parameters, timeout);
            var jsonSchema = JsonSchemaGenerator.GenerateSchema(data, Formatting.Indented);
            return JsonSchemaParser.ReadJsonSchema(jsonSchema);
        }

        /// <summary>
        /// A URI takes precedence over inline data. A failure while opening the stream is wrapped
        /// in DataCanNotBeRead, and a null stream counts as not found. The caller disposes the
        /// returned reader.
        /// </summary>
        private TextReader GetTextReader(ResourceInfo fileInfo, int timeout = 0)
        {
            if (fileInfo.Uri != null)
            {
                Stream stream;
                try
                {
                    stream = ResourceLoader.GetStream(fileInfo, timeout);
                }
                catch(Exception ex)
                {
                    throw JsonDataProviderException.DataCanNotBeRead(ex);
                }

                if (stream == null)
                {
                    throw JsonDataProviderException.JsonDataSourceNotFound;
                }

                return new StreamReader(stream);
            }

            return new StringReader(fileInfo.Data);
        }

        private enum DataLoadState
        {
            NotLoaded,
            LoadedFromLocateDataSource,
            Loaded
        }
    }
}
