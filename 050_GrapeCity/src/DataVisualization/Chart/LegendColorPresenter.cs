/*
 * Chooses and applies an ordering for itemized legend items. A lazily created shared collection
 * lists the built-in sorting policy builders, the range policy before the default one.
 * itemziedLegednSorter tries the builders that _objects yields for the given plugin options and
 * plugin collection, and returns the first policy any of them builds, falling back to the default
 * policy. The default policy builds itself only for itemized legend models. It reorders the list
 * in place by the legend option's sort order, comparing titles with a locale-aware string
 * comparison.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendItemSortingPolicyBuilderCollection : _BuildInObjectCollection<ILegendItemSortingPolicyBuilder>
    {
        public _BuildInLegendItemSortingPolicyBuilderCollection(System.Collections.Generic.List<ILegendItemSortingPolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Built on the first request and then shared by every caller.
        /// </summary>
        private static _BuildInLegendItemSortingPolicyBuilderCollection defaultBuilders_;
        public const string _pluginType = "LegendItemSortingPolicy";
        /// <summary>
        /// Synchronized locks the method, so concurrent first calls cannot each build their own
        /// collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInLegendItemSortingPolicyBuilderCollection _defaultBuildInLegendItemSortingPolicyBuilders()
        {
            if (defaultBuilders_ == null)
            {
                defaultBuilders_ = new _BuildInLegendItemSortingPolicyBuilderCollection(new System.Collections.Generic.List<ILegendItemSortingPolicyBuilder>
                {
                    _RangeLegendItemSortingPolicy._defaultLegendItemSortingPolicy,
                    _DefaultLegendItemSortingPolicy._defaultLegendItemSortingPolicy
                }, _pluginType);
            }
            return defaultBuilders_;
        }

        /// <summary>
        /// Plugins that do not implement the builder interface convert to null.
        /// </summary>
        protected override ILegendItemSortingPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is ILegendItemSortingPolicyBuilder)
            {
                return plugin as ILegendItemSortingPolicyBuilder;
            }
            return null;
        }

        /// <summary>
        /// Builders are tried in the order _objects returns them, and the first non-null policy
        /// wins; for an itemized model, the default builder returns itself. If every builder
        /// returns null, or there are none, the default policy is still returned.
        /// </summary>
        public ILegendItemSortingPolicy itemziedLegednSorter(ILegendDataModel owner, GrapeCity.DataVisualization.Options.IOption option, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            ILegendItemSortingPolicy result = default;
            foreach (var info in _objects(pluginOptions, pluginCollection))
            {
                result = info.item.build(owner, option);
                if (result != null)
                {
                    return result;
                }
            }
            return _DefaultLegendItemSortingPolicy._defaultLegendItemSortingPolicy;
        }
    }

    public class _DefaultLegendItemSortingPolicy : ILegendItemSortingPolicy, GrapeCity.DataVisualization.Chart.IQueryInterface, ILegendItemSortingPolicyBuilder
    {
        /// <summary>
        /// A _LegendOption supplies its sortOrder, which may be null. Any other option type yields
        /// SortOrder.None.
        /// </summary>
        private GrapeCity.DataVisualization.Options.SortOrder? _order(GrapeCity.DataVisualization.Options.IOption option)
        {
            if (option is GrapeCity.DataVisualization.Options._LegendOption)
            {
                return (option as GrapeCity.DataVisualization.Options._LegendOption).sortOrder;
            }
            return GrapeCity.DataVisualization.Options.SortOrder.None;
        }

        /// <exclude/>
        protected _DefaultLegendItemSortingPolicy()
        {
        }
        /// <summary>
        /// Acts as its own builder. Returning null for non-itemized models lets the collection move
        /// on to the next builder.
        /// </summary>
        public ILegendItemSortingPolicy build(ILegendDataModel model, GrapeCity.DataVisualization.Options.IOption option)
        {
            if (model is IItemizedLegendDataModel)
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// The list is reordered in place and that same list is returned. A null order leaves it
        /// untouched, as does None or any value without a case below.
        /// </summary>
        public System.Collections.Generic.List<T> sort<T>(IPlotAreaView plotAreaView, System.Collections.Generic.List<T> items, GrapeCity.DataVisualization.Options.IOption option) where T : IItemizedLegendItemDataModel
        {
            var order = _order(option);
            if (!order.HasValue)
            {
                return items;
            }
            switch (order.GetValueOrDefault())
            {
                case GrapeCity.DataVisualization.Options.SortOrder.Reversed:
                    // Reversed only flips the current order, ignoring titles; for example [A, C,
                    // B] becomes [B, C, A].
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse(items);
                    break;
                case GrapeCity.DataVisualization.Options.SortOrder.Ascending:
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort(items, (a_, b_) =>
                    {
                        // Null titles compare as empty strings, so untitled items sort ahead of
                        // titled ones in ascending order.
                        return GrapeCity.DataVisualization.TypeScript.StringExtension.localeCompare(a_._title() == null ? "" : a_._title(), b_._title() == null ? "" : b_._title());
                    });
                    break;
                case GrapeCity.DataVisualization.Options.SortOrder.Descending:
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort(items, (a_, b_) =>
                    {
                        // The arguments are swapped relative to the ascending case to invert the
                        // result, so untitled items end up last.
                        return GrapeCity.DataVisualization.TypeScript.StringExtension.localeCompare(b_._title() == null ? "" : b_._title(), a_._title() == null ? "" : a_._title());
                    });
                    break;
            }
            return items;
        }
        /// <summary>
        /// Shared instance. Because the constructor is protected, outside code uses this field or a
        /// subclass.
        /// </summary>
        public static readonly _DefaultLegendItemSortingPolicy _defaultLegendItemSortingPolicy = new _DefaultLegendItemSortingPolicy();
        /// <summary>
        /// Answers only the exact name "ILegendItemSortingPolicy". Any other name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendItemSortingPolicy")
            {
                return this;
            }
            return null;
        }
    }
}
