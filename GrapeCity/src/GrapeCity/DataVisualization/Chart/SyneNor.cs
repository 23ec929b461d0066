/*
 * Adds a computed column to chart data sources and infers a typed field for each column of a
 * schema. For each data source whose schema name is listed in the option's names (or for every
 * source when names is null), the plugin parses the calculate expression with the Excel syntax
 * engine. It evaluates the expression once per item through a proxy that resolves "current"
 * identifiers against that item, and writes the result into the item under outputAs. It then
 * registers a field typed from the first item's stored value. The unpivot schema builder walks the
 * properties of every item and probes all items to choose a null, unknown or concrete field type
 * for each column.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CalculateDataSourceTransformPlugin : IDataSourceTransform, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance that can be used instead of constructing a new plugin.
        /// </summary>
        public static readonly _CalculateDataSourceTransformPlugin _defaultPlugin = new _CalculateDataSourceTransformPlugin();

        private string pluginName;

        private string pluginType;

        private double priorityValue;

        public _CalculateDataSourceTransformPlugin() {
            PluginName = "Calculate";
            PluginType = "DataSourceTransform";
            priority = 0;
        }

        public string PluginName
        {
            get
            { return this.pluginName; }
            private set
            {
                this.pluginName = value;
            }
        }
        public string PluginType
        {
            get
            { return this.pluginType; }
            private set
            {
                this.pluginType = value;
            }
        }
        public double priority
        {
            get
            { return this.priorityValue; }
            private set
            {
                this.priorityValue = value;
            }
        }
        /// <summary>
        /// Does nothing unless the option implements ICalculateTransformOption. When names is
        /// given, a source whose schema has a null name is skipped.
        /// </summary>
        public void transform(IDataSourceDictionary dataSourceDictionary, GrapeCity.DataVisualization.Options.ITransformOption option, PluginCollection pluginCollection = null)
        {
            if (option is GrapeCity.DataVisualization.Options.ICalculateTransformOption)
            {
                var calculateOption = option as GrapeCity.DataVisualization.Options.ICalculateTransformOption;
                var names = option.names;
                foreach (var dataSource in dataSourceDictionary._dataSources)
                {
                    if (null == names || (null != dataSource._schema._name && GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(names, dataSource._schema._name) >= 0))
                    {
                        var expression = calculateOption.calculate;
                        // The engine is fetched and the expression parsed once per matching data
                        // source, then reused for every item of that source.
                        var syntaxEngine = _ExcelSyntaxEngine._defaultSyntaxEngine();
                        var syntaxExpression = syntaxEngine.parse(expression);
                        // An existing schema field with the outputAs name raises OptionError before
                        // any row is given the new value.
                        if (null != GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(dataSource._schema._fields, calculateOption.outputAs))
                        {
                            throw new OptionError(ErrorCode.UnexpectedValue, new object[] { calculateOption.outputAs });
                        }
                        // Only the first item decides the field type, so later items with
                        // differently typed results do not change it. With no items, the field
                        // stays null and null is stored under outputAs.
                        IDataField dataField = null;
                        foreach (var dataItem in dataSource._items)
                        {
                            var identifierProxy = new _DataItemIdentifierProxy(dataItem);
                            // The proxy binds the expression's identifiers to this item, so
                            // "current.x" reads property x of the row being processed.
                            var result = syntaxEngine.evaluate(syntaxExpression, identifierProxy, null, pluginCollection);
                            // The converted value is written before CreateDataField runs, because
                            // that method reads the value back from the item rather than taking
                            // the result directly.
                            _NativeExtension.setPropertyValue(dataItem, calculateOption.outputAs, _DataValueTypeExtension._toAnyObject(result));
                            if (null == dataField)
                                dataField = CreateDataField(dataItem, calculateOption.outputAs, dataSource);
                        }
                        GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(dataSource._schema._fields, calculateOption.outputAs, dataField);
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the field class by the runtime type of the stored value. It starts with a null
        /// field, which stays in place for null or unrecognised values, such as a Date whose
        /// valueOf() is NaN.
        /// </summary>
        private IDataField CreateDataField(object dataItem, string fieldName, IDataSource dataSource)
        {
            // dateParser is never assigned here, so string values always become string fields and
            // Date values get a date field with a null parser.
            IDateStringParser dateParser = null;
            var sourceName = dataSource._schema._name;
            IDataField field = new _NullDataField(fieldName, sourceName);
            var value = _NativeExtension.getPropertyValue(dataItem, fieldName);
            switch (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value))
            {
                case "number":
                    field = new _NumberDataField(fieldName, sourceName);
                    break;
                case "string":
                    if (null != dateParser && null != dateParser._parseDate((value as string)))
                    {
                        field = new _DateDataField(fieldName, sourceName, dateParser);
                    }
                    else
                    {
                        field = new _StringDataField(fieldName, sourceName);
                    }
                    break;
                default:
                    if (value is GrapeCity.DataVisualization.TypeScript.Date && false == GrapeCity.DataVisualization.TypeScript.Functions.isNaN((value as GrapeCity.DataVisualization.TypeScript.Date).valueOf()))
                    {
                        field = new _DateDataField(fieldName, sourceName, dateParser);
                    }
                    else if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value) == "boolean")
                    {
                        field = new _BooleanDataField(fieldName, sourceName);
                    }
                    break;
            }
            return field;
        }
        /// <summary>
        /// Only "IPlugin" and "IDataSourceTransform" return this object; any other name, including
        /// "IQueryInterface", yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case ("IPlugin"):
                case ("IDataSourceTransform"):
                    return this;

                default:
                    return null;
            }
        }
    }
    /// <summary>
    /// Exposes one data item to expression evaluation under the identifier "current" and its dotted
    /// property paths.
    /// </summary>
    public class _DataItemIdentifierProxy : IIdentifierProxy, IQueryInterface
    {
        private readonly object dataItem;

        public _DataItemIdentifierProxy(object dataItem) {
            this.dataItem = dataItem;
        }
        public object getIdentifierValue(string identifier)
        {
            switch (identifier)
            {
                case ("current"):
                    return dataItem;

                default:
                    // For example, "current.price" has length 13 and the "current." prefix, so
                    // "price" is bound and read from the item. "current." alone (length 8) or a
                    // null item falls through and returns null.
                    if (identifier.Length > 8 && GrapeCity.DataVisualization.TypeScript.StringExtension.substring(identifier, 0, 8) == "current." && null != dataItem)
                    {
                        var propertyBinding = new _AnyValueBinding(GrapeCity.DataVisualization.TypeScript.StringExtension.substring(identifier, 8));
                        return propertyBinding._getValue(dataItem);
                    }
                    break;
            }
            return null;
        }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Answers only for IIdentifierProxy; any other name returns null.
                case ("IIdentifierProxy"):
                    return this;

                default:
                    break;
            }
            return null;
        }
    }
    public class _UnpivotDataSchemaBuilder : _DataSchemaBuilder
    {
        /// <summary>
        /// Builds a map of property name to field across all items. A property is analysed, using
        /// the value from the current item, only while the map has no field for it.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, IDataField> _analyseItems(System.Collections.Generic.List<object> items, IDateStringParser dateParser, GrapeCity.DataVisualization.Options.IDataOption dataOption)
        {
            var map = new System.Collections.Generic.Dictionary<string, IDataField>();
            foreach (var dataItem in items)
            {
                var properties = _NativeExtension.properties(dataItem, true);
                foreach (var property in properties)
                {
                    if (null == GrapeCity.DataVisualization.TypeScript.DictionaryExtension.get(map, property))
                    {
                        var value = _NativeExtension.getPropertyValue(dataItem, property);
                        var field = CreateField(value, items, property, dateParser, dataOption);
                        GrapeCity.DataVisualization.TypeScript.DictionaryExtension.set(map, property, field);
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Holds one column's name and the first value seen for it, and supplies the predicates
        /// that CreateField runs over all items.
        /// </summary>
        private sealed class ColumnProbe
        {
            public string ColumnName;

            public object ColumnValue;

            public ColumnProbe() {
            }

            internal bool IsMissing(object item)
            {
                return null == _NativeExtension.getPropertyValue(item, this.ColumnName);
            }

            /// <summary>
            /// Null or absent values do not count as a mismatch, so a column holding 1, null and 2
            /// still counts as a number column.
            /// </summary>
            internal bool HasTypeMismatch(object item)
            {
                {
                    var value = _NativeExtension.getPropertyValue(item, this.ColumnName);
                    if (null == value)
                        return false;

                    return GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(value) != GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(this.ColumnValue);
                }
            }
        }
        private IDataField CreateField(object value, System.Collections.Generic.List<object> items, string property, IDateStringParser dateParser, GrapeCity.DataVisualization.Options.IDataOption dataOption)
        {
            var probe = new ColumnProbe();
            probe.ColumnName = property;
            probe.ColumnValue = value;
            // A null first value produces a null field only when every item lacks a value for the
            // column. Otherwise the method returns null and picks no type from this value.
            if (probe.ColumnValue == null)
            {
                if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.every(items, new System.Func<object, bool>(probe.IsMissing)))
                    return new _NullDataField(probe.ColumnName, dataOption.name);
                return null;
            }

            // A single non-null value of a different type makes the column Unknown; for example,
            // the values 1 and "a" give DataType.Unknown.
            if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.some(items, new System.Func<object, bool>(probe.HasTypeMismatch)))
                return new _BaseDataField(probe.ColumnName, GrapeCity.DataVisualization.Options.DataType.Unknown, dataOption.name);

            switch (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(probe.ColumnValue))
            {
                case "number":
                    return new _NumberDataField(probe.ColumnName, dataOption.name);
                case "string":
                    // Strings that the parser accepts as dates become date fields. dateParser must
                    // be non-null whenever a string value reaches this line.
                    if (null != dateParser._parseDate(_AnyTypeUtility._toStringOrNull(probe.ColumnValue)))
                        return new _DateDataField(probe.ColumnName, dataOption.name, dateParser);
                    return new _StringDataField(probe.ColumnName, dataOption.name);
                default:
                    if (_AnyTypeExtension._isDate(probe.ColumnValue))
                        return new _DateDataField(probe.ColumnName, dataOption.name, dateParser);
                    if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(probe.ColumnValue) == "boolean")
                        return new _BooleanDataField(probe.ColumnName, dataOption.name);
                    // Values of any other type, such as plain objects, produce no field.
                    return null;
            }
        }
    }
}
