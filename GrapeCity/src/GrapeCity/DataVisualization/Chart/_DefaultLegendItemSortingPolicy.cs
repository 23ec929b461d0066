/*
 * Sorts itemized legend items by the sort order in a legend option, and acts as its own builder
 * and query target. build hands back the single shared instance only for itemized legend models,
 * and null for any other model. sort then reads the option's sortOrder and either reverses the
 * list or orders it by title.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  public class _DefaultLegendItemSortingPolicy : ILegendItemSortingPolicy, IQueryInterface, ILegendItemSortingPolicyBuilder
  {
    public static readonly _DefaultLegendItemSortingPolicy _defaultLegendItemSortingPolicy = new _DefaultLegendItemSortingPolicy();

    /// <summary>
    /// The constructor is protected, so code outside this class and its subclasses uses the shared
    /// instance.
    /// </summary>
    protected _DefaultLegendItemSortingPolicy()
    {
    }

    /// <summary>
    /// An option that isn't a _LegendOption, null included, yields SortOrder.None, which leaves the
    /// items as they are.
    /// </summary>
    private SortOrder? getSortOrder(IOption option) => option is _LegendOption ? new SortOrder?(((_LegendOption)option).sortOrder) : new SortOrder?(SortOrder.None);

    public ILegendItemSortingPolicy build(ILegendDataModel model, IOption option) => model is IItemizedLegendDataModel ? (ILegendItemSortingPolicy) this : (ILegendItemSortingPolicy) null;

    public List<T> sort<T>(IPlotAreaView plotAreaView, List<T> items, IOption option) where T : IItemizedLegendItemDataModel
    {
      SortOrder? sortOrder = this.getSortOrder(option);
      if (!sortOrder.HasValue)
        return items;
      // None, and any value not listed, falls through, and the list passed in is returned as it
      // was.
      switch (sortOrder.GetValueOrDefault())
      {
        case SortOrder.Reversed:
          ArrayExtension.reverse<T>(items);
          break;
        case SortOrder.Ascending:
          ArrayExtension.sort<T>(items, new Comparison<T>(_DefaultLegendItemSortingPolicy.CompareTitles<T>));
          break;
        case SortOrder.Descending:
          ArrayExtension.sort<T>(items, new Comparison<T>(_DefaultLegendItemSortingPolicy.CompareTitlesReversed<T>));
          break;
      }
      return items;
    }

    /// <summary>
    /// Only the ILegendItemSortingPolicy name resolves to this object; any other name gives null.
    /// </summary>
    public IQueryInterface queryInterface(string name) => name == nameof (ILegendItemSortingPolicy) ? (IQueryInterface) this : (IQueryInterface) null;

    /// <summary>
    /// A null title compares as an empty string, so items without titles never cause a null to
    /// reach localeCompare.
    /// </summary>
    private static int CompareTitles<T>(T first, T second) where T : IItemizedLegendItemDataModel
    {
      string firstTitle = first._title() == null ? "" : first._title();
      string secondTitle = second._title() == null ? "" : second._title();
      return StringExtension.localeCompare(firstTitle, secondTitle);
    }

    /// <summary>
    /// The same comparison as CompareTitles with the arguments swapped, which gives descending
    /// order by title.
    /// </summary>
    private static int CompareTitlesReversed<T>(T first, T second) where T : IItemizedLegendItemDataModel
    {
      string firstTitle = first._title() == null ? "" : first._title();
      string secondTitle = second._title() == null ? "" : second._title();
      return StringExtension.localeCompare(secondTitle, firstTitle);
    }
  }
}
