/*
 * Applies a calculated-field transform to data sources. For each selected source, it parses the
 * option's calculate expression with the Excel-style syntax engine. It evaluates that expression
 * once per data item, through a proxy that resolves "current" identifiers against that item, and
 * stores the result on the item under the outputAs name. The type of the first stored result then
 * becomes a new schema field with that name. queryInterface exposes the object as a data source
 * transform or as a plugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _CalculateDataSourceTransformPlugin : IDataSourceTransform, IQueryInterface, IPlugin
    {
        /// <summary>
        /// 单例对象。
        /// </summary>
        public readonly static _CalculateDataSourceTransformPlugin _defaultPlugin = new _CalculateDataSourceTransformPlugin();

        /// <summary>
        /// Name and type have private setters, so every instance, including the shared default one,
        /// reports Calculate, DataSourceTransform and priority 0.
        /// </summary>
        public _CalculateDataSourceTransformPlugin()
        {
            this.name = "Calculate";
            this.type = "DataSourceTransform";
            this.priority = 0d;
        }

        // IDataSourceTransform
        #region
        /// <summary>
        /// 转换名。
        /// </summary>
        public string name
        {
            get;
            private set;
        }
        /// <summary>
        /// 转换类型。
        /// </summary>
        public string type
        {
            get;
            private set;
        }
        /// <summary>
        /// 优先级。
        /// </summary>
        public double priority
        {
            get;
            private set;
        }
        /// <summary>
        /// 对数据源做数据转换。
        /// </summary>
        /// <param name="dataSourceDictionary">数据源字典。</param>
        /// <param name="option">数据转换的描述对象。</param>
        public void transform(IDataSourceDictionary dataSourceDictionary, ITransformOption option, PluginCollection pluginCollection = null)
        {
            // Options of any other kind are ignored, and the data sources are left unchanged.
            if (!(option is ICalculateTransformOption))
            {
                return;
            }
            var calculateOption = option as ICalculateTransformOption;
            var names = option.names;

            foreach (var dataSource in dataSourceDictionary._dataSources)
            {
                // With a names list, only sources whose schema name appears in the list are
                // transformed, and unnamed sources are skipped; a null list selects every source.
                if (names != null && (dataSource._schema._name == null || names.indexOf(dataSource._schema._name) < 0))
                {
                    continue;
                }

                // 计算值表达式。
                var calculate = calculateOption.calculate;
                // The expression is parsed again for each selected source, from the same calculate
                // text.
                var engine = _ExcelSyntaxEngine._defaultSyntaxEngine();
                var expression = engine.parse(calculate);

                // 计算结果构成的数据字段。
                IDataField field = null;

                foreach (object dataItem in dataSource._items)
                {
                    // Each item gets its own proxy, so identifiers such as current.x in the
                    // expression read from the item being evaluated.
                    var context = new _DataItemIdentifierProxy(dataItem);
                    var value = engine.evaluate(expression, context,null,pluginCollection);
                    dataItem.setPropertyValue(calculateOption.outputAs, value._toAnyObject());

                    // Only the first item's result decides the field type; if the source has no
                    // items, field stays null and null is stored in the schema.
                    if (field == null)
                    {
                        field = this._anyValueToDataField(dataItem, calculateOption.outputAs, dataSource);
                    }
                }

                // An output name that already exists in the schema raises OptionError; this check
                // runs after the item loop, so by then every item already holds the written value.
                if (dataSource._schema._fields.get(calculateOption.outputAs) != null)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, calculateOption.outputAs);
                }

                // 补充schema。
                dataSource._schema._fields.set(calculateOption.outputAs, field);
            }
        }
        /// <summary>
        /// Builds the schema field for property name of value (a data item) from the
        /// JavaScript-style typeof of its stored value: number, string, a Date whose time value is
        /// not NaN, or boolean. Any other value, such as null, keeps the null field; date fields
        /// get a null parser, and strings are not tested for dates.
        /// </summary>
        private IDataField _anyValueToDataField(object value, string name, IDataSource dataSource)
        {
            IDateStringParser resolver = null;

            IDataField field = new _NullDataField(name, dataSource._schema._name);
            var itemValue = value.getPropertyValue(name);
            if (!(field is INullDataField))
            {
                return field;
            }

            if (TypeScript.Functions.TypeOf(itemValue) == "number")
            {
                field = new _NumberDataField(name, dataSource._schema._name);
            }
            else if (TypeScript.Functions.TypeOf(itemValue) == "string")
            {
                field = new _StringDataField(name, dataSource._schema._name);
            }
            else if (itemValue is Date && !TypeScript.Functions.isNaN((itemValue as Date).valueOf()))
            {
                field = new _DateDataField(name, dataSource._schema._name, resolver);
            }
            else if (TypeScript.Functions.TypeOf(itemValue) == "boolean")
            {
                field = new _BooleanDataField(name, dataSource._schema._name);
            }

            return field;
        }

        // IPlugin
        #region
        public IQueryInterface queryInterface(string name)
        {
            // Only these two interface names return this object; any other name, including
            // IQueryInterface, returns null.
            if (name == nameof(IDataSourceTransform) || name == nameof(IPlugin))
            {
                return this;
            }
            return null;
        }
        #endregion

        #endregion
    }
}
