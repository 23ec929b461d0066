/*
 * Computes one aggregate value for a data field over the items of a data slice set. List
 * aggregates return the raw items, optionally cut to a limit, and skip field binding. Every other
 * aggregate binds the resolved field by name and hands the work to the shared aggregate value
 * builder. Sum and Average first screen for empty or all-NaN input.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataSlicesAggregate : IDataSlicesAggregate
    {
        public static readonly IDataSlicesAggregate _defaultAggregate = new _DataSlicesAggregate();

        public DataValueType _aggregate(IDataSlices dataSlices, IDataField dataField, Aggregate? aggregate, int? limit = null)
        {
            // With no aggregate requested there is nothing to compute, so the result is null.
            if (!aggregate.HasValue)
                return null;

            // A null slice set is treated as having no items.
            var items = (dataSlices != null)
              ? dataSlices._items
              : new List<object>();

            var checkHasValue = false;
            if (aggregate == Aggregate.List && limit == null)
                return _DataItemExtension._toItem(dataField, items);

            // Limit 3 with 5 items gives the first 3 items; limit 8 with 5 items fails this test
            // and falls through to return all 5.
            if (aggregate == Aggregate.List && limit <= items.Count)
                return _DataItemExtension._toItem(dataField, items.slice(0, limit.Value));

            if (aggregate == Aggregate.List)
                return _DataItemExtension._toItem(dataField, items);

            dataField = _DataItemExtension._getDataField(dataField);
            var binding = new _DataItemBinding(dataField._name);

            // If no item has a non-null bound value, which includes an empty item list, Sum and
            // Average return null rather than a computed zero.
            if (aggregate == Aggregate.Average || aggregate == Aggregate.Sum)
            {
                var e = items.GetEnumerator();
                object element;
                while (e.MoveNext())
                {
                    element = e.Current;
                    if (binding._getValue(element) != null)
                    {
                        checkHasValue = true;
                        break;
                    }
                }
                if (!checkHasValue)
                {
                    return null;
                }

                // The result is NaN only when every bound value is a NaN number; one null,
                // non-number or real number clears the flag.
                var allNaN = true;
                foreach (var item in items)
                {
                    var value = binding._getValue(item);
                    if (value == null || Functions.TypeOf(value) != "number" || !Functions.isNaN(value))
                    {
                        allNaN = false;
                        break;
                    }
                }

                if (allNaN)
                    return double.NaN;
            }

            return _AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregate.Value, items, binding);
        }
    }
}
