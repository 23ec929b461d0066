/*
 * Appends aggregate rows to each selected data source. transform keeps the sources whose schema
 * name passes the option's names filter. For each one it either splits the items into groups with
 * GroupItems and aggregates each group, or aggregates the whole item list once. Each result
 * becomes an object row, and InsertAggregateItem splices it into the items at a position chosen by
 * the concat type. After insertion, _reIndexes is called and UpdateSchema registers fields for any
 * new properties. A single shared instance is exposed, since the constructor is private.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class _AggregateDataSourceTransformPlugin : IDataSourceTransform, IPlugin
  {
    /// <summary>
    /// The private constructor makes this the only instance, and it is registered under the name
    /// "Aggregate".
    /// </summary>
    public static readonly _AggregateDataSourceTransformPlugin _defaultPlugin = new _AggregateDataSourceTransformPlugin();

    private _AggregateDataSourceTransformPlugin()
    {
      PluginName = "Aggregate";
      PluginType = "DataSourceTransform";
      priority = 0;
    }

    private string _pluginName;
    public string PluginName { get => _pluginName; private set => _pluginName = value; }

    private string _pluginType;
    public string PluginType { get => _pluginType; private set => _pluginType = value; }

    private double _priority;
    public double priority { get => _priority; private set => _priority = value; }

    /// <summary>
    /// Returns this instance for the two interface names it implements and null for any other name.
    /// </summary>
    public IQueryInterface queryInterface(string name)
    {
      switch (name)
      {
        case "IPlugin":
        case "IDataSourceTransform":
          return this;
        default:
          break;
      }
      return null;
    }

    public void transform(IDataSourceDictionary dataSourceDictionary, ITransformOption option, PluginCollection pluginCollection = null)
    {
      // Options of any other kind leave every data source untouched.
      if (!(option is IAggregateTransformOption))
      {
        return;
      }
      var names = option.names;
      foreach (var ds in dataSourceDictionary._dataSources)
      {
        // When names is set, a source is skipped if it is unnamed or its name is not listed; a
        // null names list selects every source.
        if (!(names == null) && (ds._schema._name == null || ArrayExtension.indexOf<string>(names, ds._schema._name) < 0))
        {
          continue;
        }
        else
        {
          var op = option as IAggregateTransformOption;
          var gby = op.groupby;
          var values = ds._items;
          var aggregate = op.aggregate;
          var concat = op.concat;
          // Stays empty unless the concat type is Custom, in which case it holds the anchor items
          // picked by index.
          List<object> custom = new List<object>();
          switch (concat.type)
          {
            case ConcatType.Custom:
              custom = this.PickCustomItems(values, concat.customArray);
              break;
            default:
              break;
          }
          if (gby != null)
          {
            foreach (var group in this.GroupItems(ds, gby))
            {
              // A group whose aggregation yields null gets no row.
              var aggMetaDic = group._aggregate(aggregate);
              if (aggMetaDic == null)
              {
                continue;
              }
              object t = null;
              // Anchors are consumed in order while more than one remains, and the last is reused
              // for the remaining groups. With customArray [2,5] and three groups, group 1 anchors
              // at item 2 and groups 2 and 3 anchor at item 5.
              if (custom.Count > 1)
              {
                t = custom.shift();
              }
              else if (custom.Count > 0)
              {
                t = custom.get(0);
              }

              this.InsertAggregateItem(values, group, aggMetaDic, concat.type, t);
            }
          }
          else
          {
            Dictionary<string, DataValueType> aggMetaDic = new Dictionary<string, DataValueType>();
            foreach (var aggregateOption in aggregate)
            {
              // The output key defaults to the aggregated field name; when both field and outputAs
              // are null, the value is computed but not stored.
              string outputAs = aggregateOption.@field;
              if (aggregateOption.outputAs != null)
              {
                outputAs = aggregateOption.outputAs;
              }

              var columnRef = new _DataItemBinding(aggregateOption.@field);
              var agg_value = _AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregateOption.operation, values, columnRef);

              if (outputAs != null)
              {
                aggMetaDic.set(outputAs, agg_value);
              }
            }

            var t = new _DataItemsGroup(aggMetaDic);
            // Without grouping, only the first anchor is used.
            object customObj = custom.get(0);
            this.InsertAggregateItem(values, t, aggMetaDic, concat.type, customObj);
          }
          ds._reIndexes(null);
          this.UpdateSchema(ds);
        }
      }
    }

    /// <summary>
    /// Groups keep the order in which their first item appears. Each item is matched against the
    /// existing groups with _isDuplicate and appended with its index, or it starts a new group.
    /// </summary>
    private List<_DataItemsGroup> GroupItems(IDataSource dataSource, List<string> groupBy)
    {
      var data = new List<_DataItemsGroup>();

      for (int i = 0; i < dataSource._items.Count; i++)
      {
        var item = dataSource._items.get(i);
        var metaData = new Dictionary<string, DataValueType>();

        foreach (var f in groupBy)
        {
          // A groupby field missing from an item is left out of that item's key.
          if (_NativeExtension.hasProperty(item, f, true))
          {
            metaData.set(f, _DataValueTypeExtension._toDataValueType(_NativeExtension.getPropertyValue(item, dataSource._schema._fields.get(f)._name)));
          }
        }

        var p = false;
        foreach (var d in data)
        {
          if (d._isDuplicate(metaData))
          {
            p = true;
            d._append(item, i);
            break;
          }
        }

        if (!p)
        {
          var d = new _DataItemsGroup(metaData);
          d._append(item, i);
          data.push(d);
        }
      }

      return data;
    }

    /// <summary>
    /// End appends and Start prepends. GroupEnd inserts right after the group's end item,
    /// GroupStart before its start item, and Custom before the anchor. A missing end item or anchor
    /// falls back to the end of the list, and a missing start item falls back to the start.
    /// </summary>
    private void InsertAggregateItem(List<object> items, _DataItemsGroup group, Dictionary<string, DataValueType> aggregateValues, ConcatType concatType, object customItem)
    {
      var index = 0;
      switch (concatType)
      {
        case ConcatType.End:
          index = items.Count;
          break;
        case ConcatType.Start:
          index = 0;
          break;
        case ConcatType.GroupEnd:
          index = group._endItem == null ? items.Count : items.indexOf(group._endItem) + 1;
          break;
        case ConcatType.GroupStart:
          index = group._startItem == null ? 0 : items.indexOf(group._startItem);
          break;
        case ConcatType.Custom:
          index = customItem == null ? items.Count : items.indexOf(customItem);
          break;
      }
      items.splice(index, 0, new object[] { _DataValueTypeExtension._toObjectItem(aggregateValues) });
    }

    /// <summary>
    /// An index that is negative or past the last item yields a new array holding null instead of
    /// an item.
    /// </summary>
    private List<object> PickCustomItems(List<object> items, List<int> indexes)
    {
      var values = new List<object>();

      foreach (var i in indexes)
      {
        if (i >= items.Count || 0 > i)
        {
          values.push(new object[] { null });
        }
        else
        {
          var item = items.get(i);
          values.push(item);
        }
      }

      return values;
    }

    /// <summary>
    /// Covers inserted aggregate rows too. An unknown property name is registered as a
    /// _NullDataField, and a _NullDataField is replaced by a _NumberDataField once any value for it
    /// is a number. Fields of other types are left unchanged.
    /// </summary>
    private void UpdateSchema(IDataSource dataSource)
    {
      var schema = dataSource._schema._fields;
      var values = dataSource._items;
      var dsName = dataSource._schema._name;

      foreach (var item in values)
      {
        foreach (var f in _NativeExtension.properties(item, true))
        {
          var field = schema.get(f);
          if (field == null)
          {
            field = new _NullDataField(f, dsName);
            schema.set(f, field);
          }
          if (field is _NullDataField)
          {
            var value = _NativeExtension.getPropertyValue(item, f);
            if (Functions.TypeOf(value) == "number")
            {
              schema.set(f, new _NumberDataField(f, dsName));
            }
          }
        }
      }
    }
  }
}
