/*
 * Reduces the data items of a slice set to one value for a field and an aggregate. Count takes the
 * item list, cut to a leading prefix when a limit fits, and passes it to a typed converter that
 * returns the first non-null value of the field's kind. Other aggregates unwrap bin fields to
 * their source field and build a name-based binding. For Sum and Average they return early when
 * every value is null or NaN; otherwise they delegate to the shared aggregate value builder.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemsDataSlicesAggregate
    {
        /// <summary>
        /// The class holds no instance fields, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly _ItemsDataSlicesAggregate _defaultAggregate = new _ItemsDataSlicesAggregate();

        public DataValueType _aggregate(_DataSlices dataSlices, IDataField dataField, Aggregate aggregate, int? limit = null)
        {
            // Null slices become an empty list so the loops below run zero times; for Sum or
            // Average an empty list leaves allNull true and the result is null.
            var items = dataSlices != null ? dataSlices._items : new List<object>();

            if (aggregate == Aggregate.Count)
            {
                // The limit applies only when it does not exceed the item count: a limit of 3 with
                // 5 items converts the first three, while a limit of 7 with 5 items converts all
                // five.
                return limit != null && limit.Value <= items.Count ?
                    this._convertItem(dataField, items.slice(0, limit.Value)) :
                    this._convertItem(dataField, items);
            }

            // Bin fields are unwrapped here so the binding reads values under the original field's
            // name.
            dataField = this._getActualField(dataField);
            var binding = new _DataItemBinding(dataField._name);

            if (aggregate == Aggregate.Sum || aggregate == Aggregate.Average)
            {
                // Stays true when no item has a non-null value, including when there are no items
                // at all.
                var allNull = true;
                foreach (var item in items)
                {
                    if (binding._getValue(item) != (DataValueType)null)
                    {
                        allNull = false;
                        break;
                    }
                }

                if (allNull)
                {
                    return null;
                }

                var allNaN = true;
                foreach (var item in items)
                {
                    object val = binding._getValue(item);
                    // Any null, non-number or ordinary numeric value ends the scan, so only a list
                    // of all-NaN numbers returns NaN; values NaN and 3 stop at 3 and fall through
                    // to the builder.
                    if (val == null || Functions.TypeOf(val) != "number" || !Functions.isNaN(val))
                    {
                        allNaN = false;
                        break;
                    }
                }

                if (allNaN)
                {
                    return (DataValueType)double.NaN;
                }
            }

            return _AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregate, items, binding);
        }

        private DataValueType _convertItem(IDataField dataField, object items)
        {
            dataField = this._getActualField(dataField);

            // Field kinds are tested in the order number, string, date, boolean, null, so the
            // first matching interface decides; a field of none of these kinds yields null.
            if (dataField is INumberDataField)
            {
                return (DataValueType)this._toNumberItem((INumberDataField)dataField, items);
            }

            if (dataField is IStringDataField)
            {
                return (DataValueType)this._toStringItem((IStringDataField)dataField, items);
            }

            if (dataField is IDateDataField)
            {
                return (DataValueType)this._toDateItem((IDateDataField)dataField, items);
            }

            if (dataField is IBooleanDataField)
            {
                return (DataValueType)this._toBooleanItem((IBooleanDataField)dataField, items);
            }

            if (dataField is INullDataField)
            {
                return this._toNullItem((INullDataField)dataField, items);
            }

            return null;
        }

        private IDataField _getActualField(IDataField dataField)
        {
            // The body returns on its first pass, so the loop acts as a recursive unwrap: a bin
            // over a bin resolves to the innermost non-bin field.
            while (dataField is IBinDataField)
            {
                return this._getActualField(((IBinDataField)dataField).originalField());
            }

            return dataField;
        }

        public string _toStringItem(IStringDataField dataField, object items)
        {
            string result = default;
            if (items == null)
            {
                return null;
            }

            // For an array the result is the first item whose value for the field is non-null; an
            // empty array or all-null values give null.
            if (Array.isArray(items))
            {
                foreach (var item in items.asArray<object>())
                {
                    result = _DataItemExtension._stringValueOrNull(item, dataField._name);
                    if (result != null)
                    {
                        break;
                    }
                }
                return result;
            }

            // A non-array value that is not an object, such as a number or string, gives null
            // instead of being read as an item.
            if (Functions.TypeOf(items) != "object")
            {
                return null;
            }

            return _DataItemExtension._stringValueOrNull(items, dataField._name);
        }

        public double? _toNumberItem(INumberDataField dataField, object items)
        {
            double? result = default;
            if (items == null)
            {
                return null;
            }

            // Same scheme as the string case: first non-null number in an array, else the single
            // object's value.
            if (Array.isArray(items))
            {
                foreach (var item in items.asArray<object>())
                {
                    result = _DataItemExtension._numberValueOrNull(item, dataField._name);
                    if (result != null)
                    {
                        break;
                    }
                }
                return result;
            }

            if (Functions.TypeOf(items) != "object")
            {
                return null;
            }

            return _DataItemExtension._numberValueOrNull(items, dataField._name);
        }

        public bool? _toBooleanItem(IBooleanDataField dataField, object items)
        {
            bool? result = default;
            if (items == null)
            {
                return null;
            }

            // Same first-non-null scan as the other typed converters, using boolean extraction.
            if (Array.isArray(items))
            {
                foreach (var item in items.asArray<object>())
                {
                    result = _DataItemExtension._boolValueOrNull(item, dataField._name);
                    if (result != null)
                    {
                        break;
                    }
                }
                return result;
            }

            if (Functions.TypeOf(items) != "object")
            {
                return null;
            }

            return _DataItemExtension._boolValueOrNull(items, dataField._name);
        }

        public Date _toDateItem(IDateDataField dataField, object items)
        {
            Date result = default;
            if (items == null)
            {
                return null;
            }

            if (Array.isArray(items))
            {
                foreach (var item in items.asArray<object>())
                {

                    // The field's date parser is fetched again for each item and passed to the
                    // date extraction.
                    result = _DataItemExtension._dateValueOrNull(item, dataField._name, dataField._dateParser());
                    if (result != null)
                    {
                        break;
                    }
                }
                return result;
            }

            if (Functions.TypeOf(items) != "object")
            {
                return null;
            }

            return _DataItemExtension._dateValueOrNull(items, dataField._name, dataField._dateParser());
        }

        public DataValueType _toNullItem(INullDataField dataField, object items)
        {
            // Both arguments are ignored; a null field kind always yields null.
            return null;
        }
    }
}
