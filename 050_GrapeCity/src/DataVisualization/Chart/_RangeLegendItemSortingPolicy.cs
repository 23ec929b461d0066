namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// Defines a class instance that provides logic for collection Range Legend Items.
    /// </summary>
    public class _RangeLegendItemSortingPolicy : ILegendItemSortingPolicy, IQueryInterface, ILegendItemSortingPolicyBuilder
    {
        /// <summary>
        /// Creates an instance of <see cref="_RangeLegendItemSortingPolicy"/>.
        /// </summary>
        protected _RangeLegendItemSortingPolicy()
        {
        }

        /// <summary>
        /// Returns None rather than null when the option is not a legend option, so callers that
        /// pass other option types leave the order unchanged.
        /// </summary>
        private SortOrder? getSortOrder(IOption option)
        {
            if ((option as _LegendOption) != null)
            {
                return (option as _LegendOption).sortOrder;
            }

            return SortOrder.None;
        }

        /// <summary>
        /// Defines a default legend item sorting policy for collecting Range.
        /// </summary>
        public static readonly _RangeLegendItemSortingPolicy _defaultLegendItemSortingPolicy = new _RangeLegendItemSortingPolicy();

        /// <summary>
        /// Creates an instance of <see cref="ILegendItemSortingPolicy"/>.
        /// </summary>
        /// <param name="model"> Legend Data Model.</param>
        /// <param name="option">The options of legend.</param>
        /// <returns>Symbol sorting strategy.</returns>
        public ILegendItemSortingPolicy build(ILegendDataModel model, IOption option)
        {
            // Only merged range models and range data point itemized models get this policy; any
            // other model yields null so a different builder can supply one.
            if (model is _MergedRangeLegendDataModel || model is _RangeDataPointItemizedLegendDataModel)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Sorts the Legend Items collection.
        /// </summary>
        /// <typeparam name="T">Type of items.</typeparam>
        /// <param name="plotAreaView">Plot area.</param>
        /// <param name="items">Items to be sorted.</param>
        /// <param name="option">Options of sort.</param>
        /// <returns>Sorted collection of items.</returns>
        public List<T> sort<T>(IPlotAreaView plotAreaView, List<T> items, IOption option) where T : IItemizedLegendItemDataModel
        {
            SortOrder? sortOrder = this.getSortOrder(option);
            // Reversed and Descending are both handled as a plain reversal, which assumes the
            // incoming items are already in ascending or natural order.
            if (sortOrder.HasValue && (sortOrder == SortOrder.Reversed || sortOrder == SortOrder.Descending))
            {
                // The list is reversed in place and the same instance is returned, so the caller's
                // list is changed as well.
                items.reverse();
            }

            return items;
        }

        /// <summary>
        /// The method used to find qualifying interface IQueryInterface interface.
        /// </summary>
        /// <param name="name">Name interface.</param>
        /// <returns>IQueryInterface interface.</returns>
        public IQueryInterface queryInterface(string name)
        {
            // The match is exact and case-sensitive; any other interface name yields null.
            if (name == "ILegendItemSortingPolicy")
            {
                return this;
            }

            return null;
        }
    }
}
