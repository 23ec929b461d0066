/*
 * Reshapes one named data source from wide to long form. Each input item becomes one output item
 * per selected column; that item keeps the unselected fields and adds a name field holding the
 * column's name and a value field holding its value. transform drives the whole flow. It resolves
 * the single source name and skips a source that is empty, unnamed and not the dictionary default.
 * It then picks the columns, checks the two new field names against the existing schema, builds
 * the rows, wraps them in a new data source and adds that to the dictionary. The private
 * constructor makes _defaultPlugin the only instance.
 */
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Identifies itself as plugin "Unpivot" of type "DataSourceTransform" with priority 0, all set
    /// once in the constructor and read-only from outside.
    /// </summary>
    public class _UnpivotDataSourceTransformPlugin : GrapeCity.DataVisualization.Chart.IDataSourceTransform, GrapeCity.DataVisualization.Chart.IQueryInterface, GrapeCity.DataVisualization.Chart.IPlugin {
        private _UnpivotDataSourceTransformPlugin() {
            this.PluginName = "Unpivot";
            this.PluginType = "DataSourceTransform";
            this.priority = 0;
        }
        public static readonly GrapeCity.DataVisualization.Chart._UnpivotDataSourceTransformPlugin _defaultPlugin = new GrapeCity.DataVisualization.Chart._UnpivotDataSourceTransformPlugin();
        private string _pluginName;
        public string PluginName {
            get {
                {
                    return this._pluginName;
                }
            }
            private set {
                {
                    this._pluginName = value;
                }
            }
        }
        private string _pluginType;
        public string PluginType {
            get {
                {
                    return this._pluginType;
                }
            }
            private set {
                {
                    this._pluginType = value;
                }
            }
        }
        private double _priority;
        public double priority {
            get {
                {
                    return this._priority;
                }
            }
            private set {
                {
                    this._priority = value;
                }
            }
        }
        /// <summary>
        /// Answers for "IPlugin" and "IDataSourceTransform" only; any other name, "IQueryInterface"
        /// included, returns null.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IPlugin": {
                    return this;
                }
                case "IDataSourceTransform": {
                    return this;
                }
            }
            return null;
        }
        /// <summary>
        /// A null list yields null, and a list of exactly one name yields that name, so ["sales"]
        /// gives "sales". An empty list or one with several names, such as ["a","b"], throws a
        /// RuntimeError with UnexpectedValue carrying the list.
        /// </summary>
        private string _extractField(System.Collections.Generic.List<string> names) {
            if (names == null) {
                return null;
            }
            if (GrapeCity.DataVisualization.TypeScript.Array.isArray(names) && names.Count == 1) {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(names, 0);
            }
            throw new GrapeCity.DataVisualization.Chart.RuntimeError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue, new object[] { names });
        }
        /// <summary>
        /// True only when the resolved source has no items, has a null schema name and is not the
        /// dictionary's default source; transform then returns without adding anything.
        /// </summary>
        private bool _useDefaultDataSource(GrapeCity.DataVisualization.Chart.IDataSource itemDataSource, GrapeCity.DataVisualization.Chart.IDataSourceDictionary dataSourceDictionary) {
            return itemDataSource._items.Count == 0 && itemDataSource._schema._name == null && (object)itemDataSource != (object)dataSourceDictionary._defaultDataSource;
        }
        /// <summary>
        /// Returns the columns to unpivot. A null or empty from list selects every schema field;
        /// otherwise the listed names are kept in from's order and those absent from the schema are
        /// dropped, so schema {region,q1,q2} with from [q2,x] gives [q2].
        /// </summary>
        private System.Collections.Generic.List<string> _fromFields(GrapeCity.DataVisualization.Options.IUnpivotCategoryOption categoryOption, GrapeCity.DataVisualization.Chart.IDataSource itemDataSource) {
            System.Collections.Generic.List<string> allHeaders = GrapeCity.DataVisualization.Chart._NativeExtension.properties(itemDataSource._schema._fields, true);
            var from = categoryOption.from;
            if (from == null || from.Count == 0) {
                return allHeaders;
            }
            System.Collections.Generic.List<string> fromFields = from;
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter(fromFields, (string fieldName) => {
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(allHeaders, fieldName) > -1;
            });
        }
        private string _namesField(GrapeCity.DataVisualization.Options.IUnpivotCategoryOption categoryOption, GrapeCity.DataVisualization.Chart.IDataSource itemDataSource) {
            var namesField = categoryOption.fieldAs;
            System.Collections.Generic.List<string> allHeaders = GrapeCity.DataVisualization.Chart._NativeExtension.properties(itemDataSource._schema._fields, true);
            // The new name field must not reuse an existing schema field name, or the output rows
            // would overwrite that field; a clash throws UnexpectedValue with the offending name.
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.some(allHeaders, (string fieldName) => namesField == fieldName)) {
                throw new GrapeCity.DataVisualization.Chart.RuntimeError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue, new object[] { namesField });
            }
            return namesField;
        }
        private string _valueField(GrapeCity.DataVisualization.Options.IUnpivotTransformOption transformOption, GrapeCity.DataVisualization.Chart.IDataSource itemDataSource) {
            var valueField = transformOption.valueFieldAs;
            var namesField = transformOption.category.fieldAs;
            System.Collections.Generic.List<string> allHeaders = GrapeCity.DataVisualization.Chart._NativeExtension.properties(itemDataSource._schema._fields, true);
            // The name field is added to the candidate list so that the value field may equal
            // neither an existing field nor the new name field. For example, fieldAs "quarter"
            // with valueFieldAs "quarter" throws.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(allHeaders, new string[] { namesField });
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.some(allHeaders, (string fieldName) => valueField == fieldName)) {
                throw new GrapeCity.DataVisualization.Chart.RuntimeError(GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue, new object[] { valueField });
            }
            return valueField;
        }
        /// <summary>
        /// With item {region:"N", q1:10, q2:20}, fromFields [q1,q2], name field "quarter" and value
        /// field "amount", the output is {region:"N", quarter:"q1", amount:10} followed by
        /// {region:"N", quarter:"q2", amount:20}. At most items times fromFields rows are produced,
        /// in item-major order.
        /// </summary>
        private System.Collections.Generic.List<object> _unpivot(System.Collections.Generic.List<object> items, System.Collections.Generic.List<string> fromFields, string namesField, string valueField) {
            var itemsResult = new System.Collections.Generic.List<object>();
            // With no columns to unpivot, each item is copied field by field into a new dictionary
            // and the row count is unchanged.
            if (fromFields.Count == 0) {
                return this._removeFields(items, itemsResult);
            }
            foreach (var item in items) {
                foreach (var fromField in fromFields) {
                    var result = new System.Collections.Generic.Dictionary<string, object>();
                    foreach (var fieldName in GrapeCity.DataVisualization.Chart._NativeExtension.properties(item, true)) {
                        var fieldValue = GrapeCity.DataVisualization.Chart._NativeExtension.getPropertyValue(item, fieldName);
                        // Fields not being unpivoted are repeated on every output row made from
                        // this item.
                        if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(fromFields, fieldName) == -1) {
                            GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(result, fieldName, fieldValue);
                            continue;
                        }
                        // Other selected columns are left out of this row; each row carries only
                        // the column named by the current fromField.
                        if (fromField != fieldName) {
                            continue;
                        }
                        // The column name is cast to DataValueType and passed through _toAnyObject
                        // before it is stored as the name field's value.
                        GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(result, namesField, GrapeCity.DataVisualization.Chart._DataValueTypeExtension._toAnyObject((GrapeCity.DataVisualization.Options.DataValueType)fieldName));
                        GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(result, valueField, fieldValue);
                    }
                    // An empty result is not added. This happens, for example, with item {q2:20}
                    // while fromField is q1, because q2 is skipped and no other field exists.
                    if (GrapeCity.DataVisualization.Chart._NativeExtension.properties(result, true).Count > 0) {
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(itemsResult, new object[] {
                            result
                        });
                    }
                }
            }
            return itemsResult;
        }
        /// <summary>
        /// Appends a field-by-field dictionary copy of each item to newItems and returns that same
        /// list, so the caller receives the list it passed in.
        /// </summary>
        private System.Collections.Generic.List<object> _removeFields(System.Collections.Generic.List<object> items, System.Collections.Generic.List<object> newItems) {
            foreach (var item in items) {
                var newItem = new System.Collections.Generic.Dictionary<string, object>();
                foreach (var fieldName in GrapeCity.DataVisualization.Chart._NativeExtension.properties(item, true)) {
                    GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(newItem, fieldName, GrapeCity.DataVisualization.Chart._NativeExtension.getPropertyValue(item, fieldName));
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(newItems, new object[] {
                    newItem
                });
            }
            return newItems;
        }
        /// <summary>
        /// _buildData places the items under the given name, _UnpivotDataSchemaBuilder derives the
        /// schema from the resulting values, and the new _DataSource is built from those values
        /// with that schema.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.IDataSource _createDataSource(string name, System.Collections.Generic.List<object> items, GrapeCity.DataVisualization.Chart.PluginCollection pluginCollection) {
            var dataOption = GrapeCity.DataVisualization.Chart._DataUtility._buildData(name, items, null);
            var builder = new GrapeCity.DataVisualization.Chart._UnpivotDataSchemaBuilder();
            GrapeCity.DataVisualization.Chart.IDataSchema fields = builder._buildDataSchema(dataOption.values, dataOption, pluginCollection);
            return new GrapeCity.DataVisualization.Chart._DataSource(dataOption.values, null, fields);
        }
        /// <summary>
        /// An option that is not an unpivot option is ignored. Both new field names are validated
        /// before any row is built, so a name clash throws before the dictionary is changed.
        /// </summary>
        public void transform(GrapeCity.DataVisualization.Chart.IDataSourceDictionary dataSourceDictionary, GrapeCity.DataVisualization.Options.ITransformOption transformOption, GrapeCity.DataVisualization.Chart.PluginCollection pluginCollection = null) {
            var unpivotTransformOption = transformOption as GrapeCity.DataVisualization.Options.IUnpivotTransformOption;
            if (unpivotTransformOption == null) {
                return;
            }
            var names = this._extractField(unpivotTransformOption.names);
            var itemDataSource = dataSourceDictionary._dataSource(names);
            if (this._useDefaultDataSource(itemDataSource, dataSourceDictionary)) {
                return;
            }
            var items = itemDataSource._items;
            var categoryOption = unpivotTransformOption.category;
            var fromFields = this._fromFields(categoryOption, itemDataSource);
            var namesField = this._namesField(categoryOption, itemDataSource);
            var valueField = this._valueField(unpivotTransformOption, itemDataSource);
            var outputName = unpivotTransformOption.outputAs;
            var newItems = this._unpivot(items, fromFields, namesField, valueField);
            var unpivotedDataSource = this._createDataSource(outputName, newItems, pluginCollection);
            // The new source is added under outputAs, and the input source is not removed.
            dataSourceDictionary._add(unpivotedDataSource);
        }
    }
}
