/*
 * Adds a derived bin field to the schema of chosen data sources, as a plugin named "Bin" of type
 * "DataSourceTransform". The transform method runs only for bin transform options. For each data
 * source it picks, it asks createBinField for a number or date bin field built from an existing
 * schema field. It adds that field under its own name unless the name is already taken.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BinDataSourceTransformPlugin : IDataSourceTransform, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, so callers need not build their own plugin.
        /// </summary>
        public static readonly _BinDataSourceTransformPlugin _defaultPlugin = new _BinDataSourceTransformPlugin();

        private string pluginName;

        private string pluginType;

        private double pluginPriority;

        public _BinDataSourceTransformPlugin()
        {
            PluginName = "Bin";
            PluginType = "DataSourceTransform";
            priority = 0;
        }

        public void transform(IDataSourceDictionary dataSourceDictionary, GrapeCity.DataVisualization.Options.ITransformOption option, PluginCollection pluginCollection = null)
        {
            // Options of any other kind leave every data source unchanged. An option that passes
            // this test but is not a _BinTransformOption gives a null op, and createBinField then
            // throws OptionError.
            if (option is GrapeCity.DataVisualization.Options.IBinTransformOption)
            {
                var op = option as GrapeCity.DataVisualization.Options._BinTransformOption;
                var names = option.names;
                foreach (var dataSource in dataSourceDictionary._dataSources)
                {
                    // A null names list selects every data source. Otherwise a source is skipped
                    // when its schema has no name or its name is not in the list.
                    if (names != null)
                    {
                        if (dataSource._schema._name == null)
                        {
                            continue;
                        }
                        if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<string>(names, dataSource._schema._name) < 0)
                        {
                            continue;
                        }
                    }
                    var binField = createBinField(op, dataSource._schema);
                    if (binField == null)
                    {
                        continue;
                    }
                    // A field that already holds the bin field's name is kept and never
                    // overwritten, so running the transform again adds nothing.
                    if (GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@get<string, IDataField>(dataSource._schema._fields, binField._name) != null)
                    {
                        continue;
                    }
                    GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@set<string, IDataField>(dataSource._schema._fields, binField._name, binField);
                }
            }
        }

        public string PluginName
        {
            get => pluginName;

            private set => pluginName = value;
        }

        public string PluginType
        {
            get => pluginType;

            private set => pluginType = value;
        }

        public double priority
        {
            get => pluginPriority;

            private set => pluginPriority = value;
        }

        /// <summary>
        /// Answers only "IDataSourceTransform" and "IPlugin", both with this instance; any other
        /// name, even "IQueryInterface", returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IDataSourceTransform")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        private IBinDataField createBinField(GrapeCity.DataVisualization.Options.IBinTransformOption option, IDataSchema schema)
        {
            if (option == null)
            {
                throw new OptionError(ErrorCode.UnexpectedNullValue);
            }
            else
            {
                // Field, bin and outputAs must all be set, and field and outputAs must not be
                // empty; otherwise the method returns null, and transform skips that source.
                if (option.@field != null && option.bin != null && option.outputAs != null && option.outputAs.Length > 0 && option.@field.Length > 0)
                {
                    var field = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@get<string, IDataField>(schema._fields, option.@field);
                    // A source field that is missing, or is neither a number nor a date field,
                    // also yields null.
                    if (field != null)
                    {
                        if (field is _NumberDataField)
                        {
                            return new _BinNumberDataField(option, field as _NumberDataField);
                        }
                        else
                        {
                            if (field is _DateDataField)
                            {
                                return new _BinDateDataField(option, field as _DateDataField);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
