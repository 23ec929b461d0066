/*
 * Reads the records that a JSON path selects from a connection's JSON text, one record per Read,
 * and exposes each record's fields by index through a field map built from a JSON schema cut down
 * to that path. When the connection supplies a schema, the data is loaded lazily on the first Read
 * or HasRows. Otherwise the data is loaded in the constructor and a schema is generated from it.
 * Fields holding arrays of objects or arrays open as child readers through GetDbDataReader. Those
 * child readers come from the second constructor, run over the current record's array items and
 * share the parent's schema and behaviour.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// Implementation of <see cref="IDataReader"/> / <see cref="IDataRecord"/> / <see cref="IDisposable"/> interfaces for access to sequential json data.
    /// </summary>
    internal sealed class JsonDataReader : TextDbDataReader
    {
        /// <summary>
        /// Field map for the selected records, built from the connection's schema in the first
        /// constructor, from a generated schema in EnsureLoaded, or handed in by a parent reader.
        /// </summary>
        private JsonFieldMap _recordsInformationCollector;
        /// <summary>
        /// Stays null until EnsureLoaded runs; GetValue and GetDbDataReader read its Current
        /// record, so they expect Read to have moved it onto a record.
        /// </summary>
        private System.Collections.Generic.IEnumerator<JsonElement> _enumerator;
        private bool _isLoaded;
        private readonly ObjectDbCommand _command;
        private readonly string _queryString;
        private readonly CommandBehavior _behavior;
        /// <summary>
        /// Schema of the whole document, kept so GetDbDataReader can select child paths from it;
        /// replaced by a generated one when the connection has none.
        /// </summary>
        private JsonSchemaElement _schema;
        /// <summary>
        /// Whether the selected path matched any records; set when the records are loaded.
        /// </summary>
        private bool _hasRows;

        internal JsonDataReader(string queryString, ObjectDbCommand command, CommandBehavior behavior)
        {
            _queryString = queryString;
            _command = command;
            _schema = ((JsonDbConnection) command.Connection).GetJsonSchema(command.Parameters, command.CommandTimeout);
            _behavior = behavior;

            // Without a schema the field map can only come from the data, so the data is loaded
            // right away; otherwise loading waits for the first Read or HasRows.
            if (_schema == null)
            {
                EnsureLoaded();
                return;
            }

            try
            {
                var filteredSchema = new JsonDataReaderSchema(_schema.Select(_queryString).DeepClone());
                _recordsInformationCollector = new JsonFieldMap(filteredSchema);
            }
            catch(Exception ex) when (! (ex is JsonDataProviderException))
            {
                throw JsonDataProviderException.InvalidJsonPath(ex);
            }
        }

        internal JsonDataReader(System.Collections.Generic.IEnumerable<JsonElement> records,
            JsonFieldMap fieldsCollector,
            string jsonPath,
            JsonSchemaElement schema, CommandBehavior behavior)
        {
            if (records == null)
            {
                throw new ArgumentNullException(nameof(records));
            }

            _schema = schema;
            _queryString = jsonPath;
            _recordsInformationCollector = fieldsCollector;
            // Any() walks the sequence once before GetEnumerator walks it again, so the records
            // must be enumerable twice, as an array enumeration is.
            _hasRows = records.Any();
            _enumerator = records.GetEnumerator();
            // The records are given, so EnsureLoaded never fetches data from a connection for a
            // child reader.
            _isLoaded = true;
            _behavior = behavior;
        }

        /// <summary>
        /// Ensures that _enumerator is not null.
        /// </summary>
        /// <exception cref="DataException"></exception>
        void EnsureLoaded()
        {
            if (_isLoaded)
            {
                return;
            }

            CheckSingleRow(_queryString);

            var dataString = ((JsonDbConnection) _command.Connection).LoadData(_command.Parameters, _command.CommandTimeout);

            // The enumerator is built before any schema is generated, so invalid JSON or a bad
            // path is reported from GetEnumerator and schema generation is not reached.
            _enumerator = GetEnumerator(dataString);
            if (_recordsInformationCollector == null)
            {
                GetEnumeratorAndFieldsCollector(dataString);
            }

            _isLoaded = true;
        }

        System.Collections.Generic.IEnumerator<JsonElement> GetEnumerator(string dataString)
        {
            JsonElement jsonElement;
            try
            {
                // Trailing commas are tolerated, and Clone gives an element that stays usable
                // apart from the JsonDocument.
                jsonElement = JsonDocument.Parse(dataString, new JsonDocumentOptions() {AllowTrailingCommas = true}).RootElement.Clone();
            }
            catch (JsonException ex)
            {
                throw JsonDataProviderException.InvalidJson(ex);
            }

            try
            {
                // The records are selected here at once, so path errors surface in this catch.
                var records = jsonElement.SelectJsonElements(_queryString, false).ToList();
                _hasRows = records.Count > 0;
                return records.GetEnumerator();
            }
            catch (JsonException jsonPathException)
            {
                throw JsonDataProviderException.InvalidJsonPath(jsonPathException);
            }
        }
        void GetEnumeratorAndFieldsCollector(string dataString)
        {
            // The generated schema replaces _schema so later child readers from GetDbDataReader
            // select from it.
            _schema = JsonSchemaParser.ReadJsonSchema(JsonSchemaGenerator.GenerateSchema(dataString, Formatting.Indented));

            var filteredSchema = new JsonDataReaderSchema(_schema.Select(_queryString).DeepClone());
            _recordsInformationCollector = new JsonFieldMap(filteredSchema);
        }
        void CheckSingleRow(string fieldName)
        {
            if (_behavior != CommandBehavior.SingleRow)
            {
                return;
            }

            // Only in SingleRow mode, the path is run against an empty object so a path error
            // shows up as InvalidJsonPath without touching any data.
            JsonElement jsonElement;
            try
            {
                jsonElement = JsonDocument.Parse("{}").RootElement.Clone();
            }
            catch (JsonException ex)
            {
                throw JsonDataProviderException.InvalidJson(ex);
            }

            try
            {
                jsonElement.SelectJsonElements(fieldName, false).GetEnumerator();
            }
            catch (JsonException ex)
            {
                throw JsonDataProviderException.InvalidJsonPath(ex);
            }
        }

        protected override DbDataReader GetDbDataReader(int i)
        {
            var fieldInfo =_recordsInformationCollector.GetFieldInfo(i);
            // Only arrays whose items are objects or arrays can be opened, which matches the
            // IDataReader type GetFieldType reports for them.
            if (fieldInfo.Type != JTokenType.Array ||
                fieldInfo.ItemType != JTokenType.Object && fieldInfo.ItemType != JTokenType.Array)
            {
                throw new DataException("Field type is not an Array of objects");
            }

            // With query $.orders, a field named items gives $.orders.items[*] and a field named
            // [*] gives $.orders.[*].
            var fieldName = fieldInfo.Name == "[*]" ? $"{_queryString}.[*]" : $"{_queryString}.{fieldInfo.Name}[*]";
            var fieldsCollector = new JsonFieldMap(new JsonDataReaderSchema(_schema.Select(fieldName).DeepClone()));

            System.Collections.Generic.IEnumerable<JsonElement> tokens = Enumerable.Empty<JsonElement>();

            // In SingleRow mode no values are selected, so the child reader is empty but still
            // carries the child field map.
            if (_behavior != CommandBehavior.SingleRow)
            {
                tokens = _enumerator.Current.SelectJsonElements(fieldInfo.Expression, false);
            }

            JsonElement[] jTokens = tokens as JsonElement[] ?? tokens.ToArray();
            // A single match must be a JSON array and its items become the child rows; zero or
            // several matches give an empty reader.
            if (jTokens.Length == 1)
            {
                var jToken = jTokens[0];
                if (jToken.ValueKind != JsonValueKind.Array)
                {
                    throw new DataException("Data type is not an Array");
                }

                return new JsonDataReader(jToken.EnumerateArray(), fieldsCollector, fieldName, _schema, _behavior);
            }
            else
            {
                return new JsonDataReader(Enumerable.Empty<JsonElement>(), fieldsCollector, fieldName, _schema, _behavior);
            }
        }

        public override void Close()
        {
        }

        public override bool Read()
        {
            EnsureLoaded();
            // The first call performs the deferred load; the result is false once the selected
            // records run out.
            return _enumerator.MoveNext();
        }

        public override Type GetFieldType(int fieldIndex)
        {
            return GetFieldDotNetType(_recordsInformationCollector.GetFieldInfo(fieldIndex));
        }

        Type GetFieldDotNetType(JsonFieldInfo recordFieldInfo)
        {
            // Scalars map directly, e.g. Integer to Int64; arrays of scalars become array types
            // such as Int64[] for Integer items, matching what GetValue returns.
            if (recordFieldInfo.Type != JTokenType.Array)
            {
                return recordFieldInfo.Type.ToDotNetType();
            }

            if (recordFieldInfo.ItemType == JTokenType.Object || recordFieldInfo.ItemType == JTokenType.Array)
            {
                return typeof(IDataReader);
            }

            return recordFieldInfo.ItemType.ToDotNetType().MakeArrayType();
        }

        public override string GetName(int fieldIndex)
        {
            return _recordsInformationCollector.GetFieldInfo(fieldIndex).Name;
        }

        public override int GetOrdinal(string fieldName)
        {
            if (fieldName == null)
            {
                throw new ArgumentNullException(nameof(fieldName));
            }

            int index = _recordsInformationCollector.GetFieldIndex(fieldName);

            // An unknown name becomes a custom field whose expression is the name itself: with 3
            // fields, GetOrdinal("$.x") returns 3 and FieldCount becomes 4, and a second call
            // finds it by name.
            return index >= 0 ? index : _recordsInformationCollector.AddCustomField(fieldName, fieldName);
        }

        public override int FieldCount => _recordsInformationCollector?.FieldsCount ?? 0;
        public override bool HasRows
        {
            get
            {
                EnsureLoaded();
                return _hasRows;
            }
        }

        public override object GetValue(int fieldIndex)
        {
            var recordFieldInfo = _recordsInformationCollector.GetFieldInfo(fieldIndex);
            JsonElement[] tokensList = _enumerator.Current.SelectJsonElements(recordFieldInfo.Expression, false).ToArray();

            // Only a single match gives a value; none or several give DBNull, and a JSON null
            // converts to null and so also ends as DBNull.
            if (tokensList.Count() == 1)
            {
                return tokensList.First().GetValue(recordFieldInfo.Type, recordFieldInfo.ItemType) ?? DBNull.Value;
            }
            else
            {
                return DBNull.Value;
            }
        }

        public override int GetValues(object[] values)
        {
            if (values == null)
            {
                return 0;
            }

            // Stops at FieldCount and returns the number of values filled.
            for (int i = 0; i < values.Length; i++)
            {
                if (i >= FieldCount)
                {
                    break;
                }

                values[i] = GetValue(i);
            }

            // With 5 slots and 3 fields, slots 0 to 2 are filled and 3 is returned.
            return Math.Min(values.Length, FieldCount);
        }
    }
}
