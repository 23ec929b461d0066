/*
 * Serves JSON text, and a schema built from it, to the data provider through a connection string.
 * The ConnectionString setter parses the string into parsedConnectionString, and CreateSource and
 * CreateSchemaSource build descriptors for the data and for the optional schema. ReadData loads
 * the data once, giving a LocateDataSource handler the first chance before inline data or a URI.
 * It records the result in loadedData and loadState. GetJsonSchema caches a schema that is read
 * from the schema source or generated from that data. The schema overrides walk that schema from
 * the root "$", and treat any field mapped to IDataReader as a nested table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using IO = System.IO;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
  internal sealed class JsonDbConnection : TextDbConnection
  {
    /// <summary>
    /// Root path of the schema; GetTableNames starts here, so the root table always comes first in
    /// the table list.
    /// </summary>
    private const string RootTable = "$";
    private string connectionString = string.Empty;
    /// <summary>
    /// Starts as an instance with all-null fields, so CreateSource called before any
    /// ConnectionString assignment describes no data at all.
    /// </summary>
    private JsonConnectionString parsedConnectionString = new JsonConnectionString();
    /// <summary>
    /// Defaults to NotLoaded; ReadData reads the source only while it has that value.
    /// </summary>
    private DataLoadState loadState;
    private string loadedData;
    private JsonSchemaElement jsonSchema;

    /// <summary>
    /// Gets or sets the string used to open a Json file.
    /// </summary>
    /// <value>The string.</value>
    public override string ConnectionString
    {
      get => connectionString;
      set
      {
        // Null is stored as empty, and FromString returns an empty instance for an empty string.
        connectionString = value ?? string.Empty;
        parsedConnectionString = JsonConnectionString.FromString(connectionString);
      }
    }

    /// <summary>
    /// Creates a <see cref="DbCommand"/> object associated with the connection.
    /// </summary>
    /// <inheritdoc />
    protected override DbCommand CreateDbCommand() => new JsonDbCommand { Connection = this };

    internal JsonSourceDescriptor CreateSource() => new JsonSourceDescriptor(parsedConnectionString.Data, parsedConnectionString.Uri, parsedConnectionString.Method, parsedConnectionString.Headers, parsedConnectionString.Body);

    private JsonSourceDescriptor CreateSchemaSource()
    {
      JsonSourceDescriptor schemaInfo = null;
      // Null means neither schemadata nor schemadoc was given, and LoadJsonSchema then generates
      // the schema from the data itself.
      if (!string.IsNullOrEmpty(parsedConnectionString.SchemaData) || !string.IsNullOrEmpty(parsedConnectionString.SchemaUri))
      {
        schemaInfo = new JsonSourceDescriptor(parsedConnectionString.SchemaData, parsedConnectionString.SchemaUri, parsedConnectionString.SchemaMethod, parsedConnectionString.SchemaHeaders, parsedConnectionString.SchemaBody);
      }
      return schemaInfo;
    }

    // gets the json that corresponds to jsonSource provided in connection string
    internal string ReadData(DbParameterCollection parameters, int timeout)
    {
      //`loadedData` is set when it is loaded through `LocateDataSource` and 'jsondata' also gets it.
      //In second case, a substituted value must be used, it can differ from value that is used
      //immediately after it is loaded.
      //First case has a higher priority.
      if (loadState == DataLoadState.NotLoaded)
      {
        // The LocateDataSource handler is asked first, even when jsondata or jsondoc is set.
        var src = CreateSource();
        if (TryGetCachedData(src, parameters, out var json))
          return json;
        // Because && binds tighter than ||, this fails when there is no Uri and the inline data is
        // null or empty.
        if (src == null || src.Uri == null && string.IsNullOrEmpty(src.Data))
        {
          // there's no 'jsondata', no 'jsondoc', no 'locatedatasource' callback
          throw JsonDataProviderException.NoDataNoLocateDataSource;
        }

        // OpenReader prefers the Uri and falls back to the inline Data.
        using (var reader = OpenReader(src, timeout))
        {
          string data = reader.ReadToEnd();
          // An empty read is reported as a missing data source, not returned as an empty document.
          if (string.IsNullOrEmpty(data))
          {
            throw JsonDataProviderException.JsonDataSourceNotFound;
          }
          // From here on, calls return loadedData without reading the source again.
          loadState = DataLoadState.Loaded;
          return loadedData = data;
        }
      }
      // Reached when the state is Loaded or LoadedFromLocateDataSource.
      return loadedData;
    }

    // returns the json that was located before or tries to locate it through the LocateDataSource event
    internal bool TryGetCachedData(
      JsonSourceDescriptor source, DbParameterCollection parameters, out string json)
    {
      // Once a handler has supplied the data, it is returned without raising the event again.
      if (loadState == DataLoadState.LoadedFromLocateDataSource)
      {
        json = loadedData;
        return true;
      }
      // an event to provide json dynamically
      if (TryReadLocatedData(source, parameters, out json))
      {
        loadedData = json;
        loadState = DataLoadState.LoadedFromLocateDataSource;
        return true;
      }
      return false;
    }

    internal bool TryReadLocatedData(JsonSourceDescriptor source, DbParameterCollection parameters, out string data)
    {
      // The handler gets the original URI text, which is null when there is no Uri, together with
      // the command parameters.
      var args = new LocateDataSourceArgs(source.Uri?.OriginalString, parameters);
      LocateDataSource?.Invoke(args);

      // Data counts only if the handler both set it and left it non-null. Strings pass through,
      // streams and byte arrays become text, with bytes decoded as UTF-8, and any other type
      // throws NotSupportedException.
      if (args.HasTheDataBeenSet && args.Data != null)
      {
        data = args.Data switch
        {
          string str => str,
          IO.Stream stream => StreamTextReader.ReadToEnd(stream),
          byte[] bytes => Encoding.UTF8.GetString(bytes),
          _ => throw new NotSupportedException(
            $"The objects of {(args.Data?.GetType().Name ?? "<null>")} type are not supported by Json Data Provider"),
        };
        return true;
      }
      data = null;
      return false;
    }

    protected override string[] GetSchemaTables()
    {
      return GetTableNames(RootTable).ToArray();
    }

    protected override ColumnInfo[] GetSchemaTableColumns(string tableName)
    {
      if (tableName == null)
        throw new ArgumentNullException(nameof(tableName));
      // GetFields orders the fields by key, so the column order does not depend on the field order
      // in the schema.
      return GetFields(tableName)
        .Select(x => new ColumnInfo(x.Name, JsonFieldMapper.GetFieldType(x)))
        .ToArray();
    }

    protected override ForeignKeyInfo[] GetSchemaForeignKeys()
    {
      // Emits one key per nested-table field: for a root field "orders" mapped to IDataReader, the
      // source is "$", the column is "orders", and the destination is
      // JsonFieldMapper.GetTableName("$", that field).
      return GetTableNames(RootTable)
        .SelectMany(GetChildFields, (parent, i) => new ForeignKeyInfo
        {
          SourceName = parent,
          ColumnName = i.Name,
          DestinationName = JsonFieldMapper.GetTableName(parent, i)
        }).ToArray();
    }
    // json data contains columns only
    // sub-tables are build on a column of datatable type

    private IEnumerable<string> GetTableNames(string parent)
    {
      // The parent is yielded before its children, giving a depth-first pre-order list of every
      // nested table.
      yield return parent;
      foreach (var field in GetTableFields(parent))
      {
        foreach (string child in GetTableNames(JsonFieldMapper.GetTableName(parent, field)))
          yield return child;
      }
    }

    private IEnumerable<JsonFieldInfo> GetTableFields(string name)
    {
      return GetFields(name).Where(IsDataReaderField);
    }

    private IEnumerable<JsonFieldInfo> GetFields(string name)
    {
      // Looks up the node for the table path in the cached schema, loaded with no parameters and
      // ConnectionTimeout. It throws ArgumentException when the path is absent and builds the
      // table from a deep clone of the node.
      var hierarchy = new JsonSchemaTable(JsonSchemaHelper.DeepClone(
        JsonSchemaHelper.Select(GetJsonSchema(null, ConnectionTimeout), name)
        ?? throw new ArgumentException($"Table {name} not found in the schema.")));
      return hierarchy
        .FieldsInfo.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value);
    }

    public JsonSchemaElement GetJsonSchema(DbParameterCollection parameters, int timeout)
    {
      // The schema is built once per connection; later calls reuse it.
      if( jsonSchema != null )
        return jsonSchema;
      jsonSchema = LoadJsonSchema(parameters, timeout);
      return jsonSchema;
    }

    private JsonSchemaElement LoadJsonSchema(DbParameterCollection parameters, int timeout)
    {
      var schemeLoc = CreateSchemaSource();
      if (schemeLoc != null)
      {
        if (schemeLoc.Uri != null)
        {
          // A schema URI is offered to the LocateDataSource handler first. If the handler supplies
          // nothing, the URI is opened directly.
          if(TryReadLocatedData(schemeLoc, parameters, out string data))
            return JsonSchemaReader.ReadJsonSchema(new IO.StringReader(data));
        }
        using var schema = OpenReader(schemeLoc, timeout);
        return JsonSchemaReader.ReadJsonSchema(schema);
      }
      // With no schema source, ReadData loads, or reuses, the data, and a schema is generated from
      // it.
      return JsonSchemaReader.ReadJsonSchema(
        JsonSchemaGenerator.GenerateSchema(ReadData(parameters, timeout), Formatting.Indented));
    }

    private IO.TextReader OpenReader(JsonSourceDescriptor source, int timeout = 0)
    {
      if (source.Uri != null)
      {
        IO.Stream stream;
        try
        {
          // Any loading failure is wrapped as DataCanNotBeRead, and a null stream is reported as
          // not found.
          stream = JsonStreamLoader.GetStream(source, timeout);
        }
        catch (Exception e)
        {
          throw JsonDataProviderException.DataCanNotBeRead(e);
        }

        if (stream == null)
        {
          throw JsonDataProviderException.JsonDataSourceNotFound;
        }
        return new IO.StreamReader(stream);
      }
      return new IO.StringReader(source.Data);
    }

    /// <summary>
    /// Only fields mapped to IDataReader count as tables; all other fields stay plain columns.
    /// </summary>
    private bool IsDataReaderField(JsonFieldInfo item) => JsonFieldMapper.GetFieldType(item) == typeof(IDataReader);

    private IEnumerable<JsonFieldInfo> GetChildFields(string t) => GetTableFields(t);

    private enum DataLoadState
    {
      NotLoaded = 0,
      LoadedFromLocateDataSource = 1,
      Loaded = 2,
    }
  }
}
