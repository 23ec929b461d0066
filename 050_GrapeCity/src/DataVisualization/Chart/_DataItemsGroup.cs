/*
 * Collects the items of one group, keyed by the group-by values that define it, and turns them
 * into one aggregated row. _append is called once per matching item with that item's position in
 * the source. The first call fixes the start item, and later calls move only the end item forward.
 * _aggregate copies the group-by values into a new dictionary, then adds one computed value per
 * aggregate option over all collected items. _isDuplicate tells whether another set of group-by
 * values names this same group.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.TypeScript;
  using System.Collections.Generic;
  using GrapeCity.DataVisualization;
  using GrapeCity.DataVisualization.Options;

  public class _DataItemsGroup
  {
    private readonly System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> _groupBy;
    private readonly System.Collections.Generic.List<object> _items;

    /// <summary>
    /// -1 marks that nothing has been appended yet. _append checks both indexes for that value.
    /// </summary>
    private int _startIndex = -1;
    private object _startItemValue = null;
    public object _startItem {
      get
      {
        return _startItemValue;
      }
    }

    private int _endIndex = -1;
    private object _endItemValue = null;
    public object _endItem {
      get
      {
        return _endItemValue;
      }
    }

    /// <summary>constructor</summary>
    /// <param name="groupfields">groupfields</param>
    public _DataItemsGroup(System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> groupfields)
    
    {
      {
        this._groupBy = groupfields;
        this._items = new System.Collections.Generic.List<object>();
      }
    }
    /// <summary>
    /// The start is set only by the first call. After that only a higher index moves the end.
    /// Appending indexes 3, 1, 5 gives start 3 and end 5, and the item at 1 is kept in _items but
    /// never becomes the start.
    /// </summary>
    public void _append(object item, int index)
    {
      ArrayExtension.push(this._items, item);
      if (this._startIndex == -1 && this._endIndex == -1)
      {
        this._startIndex = index;
        this._endIndex = index;
        this._startItemValue = item;
        this._endItemValue = item;
        return;
      }
      if (index > this._endIndex)
      {
        this._endIndex = index;
        this._endItemValue = item;
      }
    }
    /// <summary>
    /// Output keys come from outputAs, or from field when outputAs is null. A key equal to a
    /// group-by name, or to an earlier option's key, overwrites that value. An option with neither
    /// is computed but dropped.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> _aggregate(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAggregateOption> options)
    {
      System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> dictionary = new System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType>();
      foreach (string item in _NativeExtension.properties(this._groupBy, true))
      {
        DictionaryExtension.set<string, GrapeCity.DataVisualization.Options.DataValueType>(dictionary, item, DictionaryExtension.get<string, GrapeCity.DataVisualization.Options.DataValueType>(this._groupBy, item));
      }
      foreach (GrapeCity.DataVisualization.Options.IAggregateOption option in options)
      {
        var groupItemsField = new _DataItemBinding(option.field);
        GrapeCity.DataVisualization.Options.DataValueType dataValueType = _AggregateValueBuilder._defaultAggregateValueBuilder._build(option.op, this._items, groupItemsField);
        string text = option.outputAs ?? option.field;
        if (text != null)
        {
          DictionaryExtension.set<string, GrapeCity.DataVisualization.Options.DataValueType>(dictionary, text, dataValueType);
        }
      }
      return dictionary;
    }

    /// <summary>
    /// Only the keys of this group are checked, so extra keys in groupfields do not stop a match.
    /// With no group-by keys, only an empty groupfields matches.
    /// </summary>
    public bool _isDuplicate(System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> groupfields)
    {
      System.Collections.Generic.List<string> properties = _NativeExtension.properties(this._groupBy, true);
      if (properties.Count == 0)
      {
        return _NativeExtension.properties(groupfields, true).Count == 0;
      }
      foreach (string current in properties)
      {
        GrapeCity.DataVisualization.Options.DataValueType groupCurrent = DictionaryExtension.get<string, GrapeCity.DataVisualization.Options.DataValueType>(this._groupBy, current);
        GrapeCity.DataVisualization.Options.DataValueType groupfieldsCurrent = DictionaryExtension.get<string, GrapeCity.DataVisualization.Options.DataValueType>(groupfields, current);
        // A null value here matches only a null value on the other side.
        if (groupCurrent == (GrapeCity.DataVisualization.Options.DataValueType)null)
        {
          if (groupfieldsCurrent == (GrapeCity.DataVisualization.Options.DataValueType)null)
          {
            continue;
          }
          return false;
        }
        if (groupCurrent == groupfieldsCurrent)
        {
          continue;
        }
        // When the values are not equal, they can still match only if both are dates. Dates are
        // then compared by their string form, so two distinct date objects for the same moment
        // count as equal.
        if (!(groupCurrent.Value is GrapeCity.DataVisualization.TypeScript.Date) || !(groupfieldsCurrent.Value is GrapeCity.DataVisualization.TypeScript.Date))
        {
          return false;
        }
        if (groupCurrent.toString() != groupfieldsCurrent.toString())
        {
          return false;
        }
      }
      return true;
    }
  }
}
