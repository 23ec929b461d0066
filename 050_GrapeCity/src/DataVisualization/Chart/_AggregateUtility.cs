using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Contains functions for performing aggregations.
    /// </summary>
    public class _AggregateUtility
    {
        /// <summary>
        /// Performs a custom reduction into a value.
        /// </summary>
        /// <typeparam name="T">The type resulting from the reduction.</typeparam>
        /// <param name="items">The items over which to aggregate.</param>
        /// <param name="binding">The binding to use to select values.</param>
        /// <param name="callback">The reduce callback to use.</param>
        /// <param name="initialValue">The initial reduce value.</param>
        /// <returns>A reduced value</returns>
        /// <remarks>If a binding is not provided, the data value is converted to a DataValueType.</remarks>
        public static T _reduce<T>(List<Object> items, IBinding<DataValueType> binding, AggregateReduceCallback<T> callback, T initialValue)
        {
            // Items are visited in list order and the accumulator is threaded through every call;
            // an empty list returns initialValue unchanged.
            for (var i = 0; i < items.Count; i++)
            {
                // With a binding the value is selected from the item; without one the item itself
                // is converted, so the binding decides which field is aggregated.
                var dataValue =
                    binding != null ? binding._getValue(items.@get(i)) :
                    _DataValueTypeExtension._toDataValueType(items.@get(i));
                initialValue = callback(initialValue, dataValue);
            }
            return initialValue;
        }
    }
}
