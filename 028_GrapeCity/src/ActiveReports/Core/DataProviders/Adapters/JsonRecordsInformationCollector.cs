using System;
using System.Collections.Generic;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// Describes one output column: its name, token kind, the path relative to a record, and the
    /// item kind for arrays.
    /// </summary>
    internal struct JsonFieldInfo
    {
        public string Name{ readonly get; private set; }
        public JTokenType Type{ readonly get; private set; }
        public string Expression{ readonly get; private set; }
        public JTokenType ItemType{ readonly get; set; }

        public JsonFieldInfo(string name, JTokenType type, string expression) : this()
        {
            Name = name;
            Type = type;
            Expression = expression;
        }
    }

    /// <summary>
    /// Maps column indexes and names to field info; starts from the provider's fields and grows by
    /// custom fields.
    /// </summary>
    internal sealed class JsonFieldMap
    {
        public const string DefaultFieldName = "Field1";
        const string InvalidFieldIndexMessage = "Invalid field index!";

        readonly IFieldInfoProvider _recordsInformationCollectorBase;

        /// <summary>
        /// Counts the provider's fields together with any added custom fields.
        /// </summary>
        public int FieldsCount => _fields.Count;

        readonly IDictionary<int, JsonFieldInfo> _fields = new Dictionary<int, JsonFieldInfo>();
        readonly IDictionary<string, int> _names = new Dictionary<string, int>();

        /// <summary>
        /// Stores the collected field information.
        /// </summary>
        public JsonFieldMap(IFieldInfoProvider fieldsCollector)
        {
            _recordsInformationCollectorBase = fieldsCollector;
            _fields.AddRange(fieldsCollector.FieldsInfo);
            _names.AddRange(fieldsCollector.FieldsIndexes);
        }

        /// <summary>
        /// Get information (name, type, expression) about the collected field.
        /// </summary>
        /// <param name="fieldIndex">Zero-based index of the column to return.</param>
        public JsonFieldInfo GetFieldInfo(int fieldIndex)
        {
            if (!_fields.ContainsKey(fieldIndex))
            {
                throw new ArgumentOutOfRangeException(nameof(fieldIndex), InvalidFieldIndexMessage);
            }

            return _fields[fieldIndex];
        }

        /// <summary>
        /// Gets the zero-based field index by the field name, -1 if field not found.
        /// </summary>
        public int GetFieldIndex(string fieldName)
        {
            // Lookup is case-sensitive as the dictionary uses the default comparer.
            if (!_names.ContainsKey(fieldName))
            {
                return -1;
            }

            return _names[fieldName];
        }

        /// <summary>
        /// The name doubles as the path here; repeating a name overwrites its entry in the name map
        /// but still adds a new index.
        /// </summary>
        public int AddCustomField(string name, string expression)
        {
            var type = _recordsInformationCollectorBase.DetermineFieldType(expression);
            // The new index is the current count, keeping indexes dense from zero as long as the
            // initial indexes were.
            var valueIndex = _fields.Count;
            _fields[valueIndex] = new JsonFieldInfo(name, type, expression);
            _names[name] = valueIndex;

            return valueIndex;
        }
    }
}
