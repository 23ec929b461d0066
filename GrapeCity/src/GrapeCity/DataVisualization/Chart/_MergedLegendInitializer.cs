/*
 * Sets up a merged legend from a list of legend definitions that share one plot area view. _init
 * calls the subclass hook _setUp before _apply. Subclasses take the legend symbol, color iterator
 * and value color provider from the first definition's plot definition through the protected
 * helpers. _adopterApply passes the work to the model's adopter when one is set.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using TS = GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _MergedLegendInitializer<T, U> : ILegendInitializer where T : IMergedLegendDataModel where U : ILegendDefinition
	{
		protected readonly IPlotAreaView _plotAreaView;
		protected readonly T _mergedLegend;

		protected readonly List<U> _definitions;

		public _MergedLegendInitializer(IPlotAreaView plotAreaView, T mergedLegend, List<U> definitions)
		{
			_plotAreaView = plotAreaView;
			_mergedLegend = mergedLegend;
			_definitions = definitions;
		}

		public void _init()
		{
			_setUp();
			_apply();
		}

		/// <summary>
		/// Only the first definition is read here and in the color helpers, so the list needs at
		/// least one entry.
		/// </summary>
		protected ILegendSymbolView _getLegendSymbol()
		{
			var definition = _definitions.get(0);
			return definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(definition._plotDefinition);
		}

		abstract protected void _setUp();

		protected void _adopterApply(IPlotAreaView plotAreaView)
		{
			if (_mergedLegend._adopter != null)
			{
				_mergedLegend._adopter._apply(plotAreaView, _mergedLegend);
				return;
			}
		}

		protected IColorIterator _getColorIterator(IPlotAreaView plotAreaView)
		{
			// A color iterator already set on the plot area view wins over the first definition's
			// own iterator.
			if (plotAreaView._colorIterator != null)
			{
				return plotAreaView._colorIterator;
			}
			var definition = _definitions.get(0);
			return definition._plotDefinition.colorIterator();
		}

		protected IValueColorProvider _getColorProvider()
		{
			var definition = _definitions.get(0);
			return definition._plotDefinition._valueColorProvider;
		}

		abstract protected void _apply();
	}
}
