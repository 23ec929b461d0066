/*
 * Chooses how legend items get sorted. A lazily built shared collection holds two built-in sorting
 * policy builders, range first and default second. itemziedLegednSorter asks each builder in the
 * list that the base class's _objects yields for the given plugin options and collection to build
 * a policy for the legend model. The first non-null policy wins, and if none is built the default
 * policy's shared instance is returned. _convert lets the base class turn plugins into builders,
 * giving null for any plugin that isn't one.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInLegendItemSortingPolicyBuilderCollection :
    _BuildInObjectCollection<ILegendItemSortingPolicyBuilder>
  {
    private static _BuildInLegendItemSortingPolicyBuilderCollection defaultCollection;
    public const string _pluginType = "LegendItemSortingPolicy";

    /// <summary>
    /// On a static method, Synchronized locks on the type, so concurrent first calls create only
    /// one shared collection.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInLegendItemSortingPolicyBuilderCollection _defaultBuildInLegendItemSortingPolicyBuilders()
    {
      // The list order decides priority: the range builder is tried before the default one.
      if (_BuildInLegendItemSortingPolicyBuilderCollection.defaultCollection == null)
        _BuildInLegendItemSortingPolicyBuilderCollection.defaultCollection = new _BuildInLegendItemSortingPolicyBuilderCollection(new List<ILegendItemSortingPolicyBuilder>()
        {
          (ILegendItemSortingPolicyBuilder) _RangeLegendItemSortingPolicy._defaultLegendItemSortingPolicy,
          (ILegendItemSortingPolicyBuilder) _DefaultLegendItemSortingPolicy._defaultLegendItemSortingPolicy
        }, "LegendItemSortingPolicy");
      return _BuildInLegendItemSortingPolicyBuilderCollection.defaultCollection;
    }

    public _BuildInLegendItemSortingPolicyBuilderCollection(
      List<ILegendItemSortingPolicyBuilder> objects,
      string type)
      : base(objects, type)
    {
    }

    protected override ILegendItemSortingPolicyBuilder _convert(IPlugin plugin)
    {
      // A plugin of another kind yields null rather than an exception.
      return !(plugin is ILegendItemSortingPolicyBuilder) ? (ILegendItemSortingPolicyBuilder) null : plugin as ILegendItemSortingPolicyBuilder;
    }

    /// <summary>
    ///       Return the appropriate sorter for the specified model, based on the specified options and installed plugins.
    ///       </summary>
    public ILegendItemSortingPolicy itemziedLegednSorter(
      ILegendDataModel owner,
      IOption option,
      List<IConfigPluginOption> pluginOptions,
      PluginCollection pluginCollection = null)
    {
      ILegendItemSortingPolicy sortingPolicy = (ILegendItemSortingPolicy) null;
      using (List<_BuildInObjectInfo<ILegendItemSortingPolicyBuilder>>.Enumerator enumerator = this._objects(pluginOptions, pluginCollection).GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          // A builder returns null when it doesn't apply to this model, and the loop moves on to
          // the next one.
          sortingPolicy = enumerator.Current.item.build(owner, option);
          if (sortingPolicy != null)
            return sortingPolicy;
        }
      }
      // Reached when the list is empty or every builder declined, so a caller always gets a
      // policy, even for a model that no builder accepted.
      return (ILegendItemSortingPolicy) _DefaultLegendItemSortingPolicy._defaultLegendItemSortingPolicy;
    }
  }
}
