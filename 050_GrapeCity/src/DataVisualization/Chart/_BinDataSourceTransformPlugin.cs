/*
 * Adds binned fields to the schemas of data sources, one per source that passes the name filter.
 * transform walks every source in the dictionary, skips those whose schema name is not in the
 * option's names list (when that list is given), and asks _create for a bin field built from the
 * source's schema. _create picks a number or date bin field from the type of the source field. A
 * new field is added only when its name is not already in the schema, so existing fields are never
 * replaced. One shared instance is built in the static constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.TypeScript;
  using GrapeCity.DataVisualization;
  using GrapeCity.DataVisualization.Options;

  public class _BinDataSourceTransformPlugin : IDataSourceTransform, IQueryInterface, IPlugin
  {
    /// <summary>_default plugin</summary>
    public static readonly _BinDataSourceTransformPlugin _defaultPlugin;

    private string __name;
    

    /// <summary>name</summary>
    public string name {
      get
      {
        return this.__name;
      }
      private set
      {
        this.__name = value;
      }
    }

    private string __type;
    

    /// <summary>type</summary>
    public string type {
      get
      {
        return this.__type;
      }
      private set
      {
        this.__type = value;
      }
    }

    private double __priority;
    

    /// <summary>priority</summary>
    public double priority {
      get
      {
        return this.__priority;
      }
      private set
      {
        this.__priority = value;
      }
    }

    /// <summary>
    /// Returns null, not an error, for any missing field name, bin setting or outputAs, for an
    /// empty name, for a field not found in the schema, and for a field type that is not number or
    /// date. Only a null option throws.
    /// </summary>
    private IBinDataField _create(GrapeCity.DataVisualization.Options.IBinTransformOption option, IDataSchema schema)
    {
      if (option == null)
      {
        throw new OptionError(ErrorCode.UnexpectedNullValue);
      }
      if (option.field == null)
      {
        return null;
      }
      if (option.bin == null)
      {
        return null;
      }
      if (option.outputAs == null || option.outputAs.Length <= 0)
      {
        return null;
      }
      if (option.field.Length <= 0)
      {
        return null;
      }
      var field = DictionaryExtension.get<string, IDataField>(schema._fields, option.field);
      if (field == null)
      {
        return null;
      }
      // The bin field type follows the source field's type, so the same option bins numbers or
      // dates as the data requires.
      if (field is _NumberDataField)
      {
        return new _BinNumberDataField(option, field as _NumberDataField);
      }
      if (field is _DateDataField)
      {
        return new _BinDateDataField(option, field as _DateDataField);
      }
      return null;
    }    

    public _BinDataSourceTransformPlugin()
    {
        this.name = "Bin";
        this.type = "DataSourceTransform";
        this.priority = 0d;
    }

    /// <summary>transform</summary>
    /// <param name="dataSourceDictionary">_data source dictionary</param>
    /// <param name="option">option</param>
    /// <param name="pluginCollection">_plugin collection</param>
    public void transform(IDataSourceDictionary dataSourceDictionary, GrapeCity.DataVisualization.Options.ITransformOption option, PluginCollection pluginCollection = null)
    
    {
      // Options of other transform kinds are ignored silently, so this plugin can be run against
      // every transform option.
      if (!(option is GrapeCity.DataVisualization.Options.IBinTransformOption))
      {
        return;
      }
      var bin = option as GrapeCity.DataVisualization.Options._BinTransformOption;
      var includeNames = option.names;
      foreach (IDataSource current in dataSourceDictionary._dataSources)
      {
        // When names is null every source is binned. When it is given, sources with no schema name
        // are skipped.
        if (includeNames != null)
        {
          if (current._schema._name == null)
          {
            continue;
          }
          if (ArrayExtension.indexOf<string>(includeNames, current._schema._name) < 0)
          {
            continue;
          }
        }
        IBinDataField binDataField = this._create((GrapeCity.DataVisualization.Options.IBinTransformOption)bin, current._schema);
        if (binDataField == null)
        {
          continue;
        }
        // An existing field with the bin field's name wins, so running the same transform twice
        // adds the field only once.
        if (DictionaryExtension.get<string, IDataField>(current._schema._fields, binDataField._name) != null)
        {
          continue;
        }
        DictionaryExtension.set<string, IDataField>(current._schema._fields, binDataField._name, binDataField);
      }
    }

    /// <summary>query interface</summary>
    /// <param name="name">name</param>
    public IQueryInterface queryInterface(string name)
    {
      // Answers for exactly two interface names, returning itself, and returns null for any other
      // name.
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

    static _BinDataSourceTransformPlugin()
    {
        _BinDataSourceTransformPlugin._defaultPlugin = new _BinDataSourceTransformPlugin();
    }
  }
}
