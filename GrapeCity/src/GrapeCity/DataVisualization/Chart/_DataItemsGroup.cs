/*
 * Gathers the data items of one group, which is identified by its key field values, and turns them
 * into a single aggregated row. Callers feed items with _append. Each item's index decides which
 * item _endItem reports, while _startItem stays the first item appended. _aggregate copies the key
 * fields and then adds one value per aggregate option, computed over all gathered items.
 * _isDuplicate tells whether another set of key values names this same group.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataItemsGroup
    {
        private readonly System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> keyFields;

        private readonly System.Collections.Generic.List<object> items;

        private int firstIndex;

        private object firstItem;

        private int lastIndex;

        private object lastItem;

        public _DataItemsGroup(System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> groupfields)
        {
            // -1 in both indexes marks an empty group; _startItem and _endItem stay null until the
            // first _append.
            firstIndex = -1;
            firstItem = null;
            lastIndex = -1;
            lastItem = null;
            keyFields = groupfields;
            items = new System.Collections.Generic.List<object>();
        }

        public object _startItem
        {
            get => firstItem;
        }

        public object _endItem
        {
            get => lastItem;
        }

        public void _append(object item, int index)
        {
            // Only the first append sets the start. After that, only a strictly larger index moves
            // the end. Example: appending (a,5), (b,3), (c,7) gives start a and end c; appending
            // (d,7) next leaves the end at c.
            if (firstIndex == -1 && lastIndex == -1)
            {
                firstIndex = index;
                lastIndex = index;
                firstItem = item;
                lastItem = item;
            }
            else
            {
                if (index > lastIndex)
                {
                    lastIndex = index;
                    lastItem = item;
                }
            }
            // Every item is kept in append order, whatever its index, and all of them feed
            // _aggregate.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<object>(items, item);
        }

        public System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> _aggregate(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAggregateOption> options)
        {
            var dataItems = new System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType>();
            // Key fields go in first, so an aggregate whose output name equals a key name
            // overwrites that key value.
            foreach (var property in _NativeExtension.properties(keyFields, true))
            {
                GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@set<string, GrapeCity.DataVisualization.Options.DataValueType>(dataItems, property, GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@get<string, GrapeCity.DataVisualization.Options.DataValueType>(keyFields, property));
            }
            foreach (var op in options)
            {
                string destKey = default(string);
                // outputAs wins over field. When both are null the value is still computed but not
                // stored. Later options with the same output name overwrite earlier ones.
                if (op.outputAs != null)
                {
                    destKey = op.outputAs;
                }
                else
                {
                    destKey = op.@field;
                }
                var binding = new _DataItemBinding(op.@field);
                var value = _AggregateValueBuilder._defaultAggregateValueBuilder._build(op.operation, items, binding);
                if (destKey != null)
                {
                    GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@set<string, GrapeCity.DataVisualization.Options.DataValueType>(dataItems, destKey, value);
                }
            }
            return dataItems;
        }

        public bool _isDuplicate(System.Collections.Generic.Dictionary<string, GrapeCity.DataVisualization.Options.DataValueType> groupfields)
        {
            // Only this group's key names are checked, so extra keys in groupfields do not matter.
            // The exception is a group with no keys, which matches only a groupfields that also
            // has none.
            var thisfields = _NativeExtension.properties(keyFields, true);
            if (thisfields.Count == 0)
            {
                return _NativeExtension.properties(groupfields, true).Count == 0;
            }
            foreach (var name in thisfields)
            {
                var thisvalue = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@get<string, GrapeCity.DataVisualization.Options.DataValueType>(keyFields, name);
                var othervalue = GrapeCity.DataVisualization.TypeScript.DictionaryExtension.@get<string, GrapeCity.DataVisualization.Options.DataValueType>(groupfields, name);
                // A key that is null on both sides counts as equal; null on just one side means
                // not a duplicate.
                if (thisvalue == null && othervalue == null)
                {
                    continue;
                }
                if (thisvalue == null || othervalue == null)
                {
                    return false;
                }
                if (thisvalue != othervalue)
                {
                    // Values that differ under != still match when both wrap Date and their
                    // toString results are equal; any other difference ends the check with false.
                    if (thisvalue.Value is GrapeCity.DataVisualization.TypeScript.Date && othervalue.Value is GrapeCity.DataVisualization.TypeScript.Date)
                    {
                        if (thisvalue.toString() != othervalue.toString())
                        {
                            return false;
                        }
                        continue;
                    }
                    return false;
                }
            }
            return true;
        }
    }
}
