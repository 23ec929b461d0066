/*
 * Bundles a plot definition, an item count and a list of legend items. The constructor fills all
 * three through private setters, so callers can read the values but not replace them.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

internal class ItemizedLegendData<T> where T : IItemizedLegendItemDataModel
{
	private IPlotDefinition plotDefinition;
	/// <summary>
	/// Stored as given; the code never checks it against the length of the item list.
	/// </summary>
	private int count;
	private List<T> items;

	public ItemizedLegendData(IPlotDefinition plotDefinition, int count, List<T> items)
	{
		this.SetPlotDefinition(plotDefinition);
		this.SetCount(count);
		this.SetItems(items);
	}

	public IPlotDefinition GetPlotDefinition()
	{
		return this.plotDefinition;
	}

	private void SetPlotDefinition(IPlotDefinition value)
	{
		this.plotDefinition = value;
	}

	public int GetCount()
	{
		return this.count;
	}

	private void SetCount(int value)
	{
		this.count = value;
	}

	/// <summary>
	/// Returns the stored list itself, so a caller's changes to it show up here too.
	/// </summary>
	public List<T> GetItems()
	{
		return this.items;
	}

	private void SetItems(List<T> value)
	{
		this.items = value;
	}
}
