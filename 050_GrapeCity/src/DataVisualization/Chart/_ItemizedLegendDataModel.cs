/*
 * Abstract legend data model that keeps its legend item models in one list. The constructor
 * creates the list empty. The `__items` property and the `_items()` accessor both return that same
 * list, and the property setter can replace it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart.DataModel;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Dt = GrapeCity.DataVisualization.Chart.DataModel;
using Rd = GrapeCity.DataVisualization.Chart.RenderingData;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _ItemizedLegendDataModel : _SingleLegendDataModel, IItemizedLegendDataModel, ILegendDataModel, IQueryInterface
	{
		private List<_ItemizedLegendItemDataModel> __Member_PrefixUnderscoresSOnly__items;

		public List<_ItemizedLegendItemDataModel> __items 
        {
			get
            {
				return this.__Member_PrefixUnderscoresSOnly__items;
			}
			set
            {
				this.__Member_PrefixUnderscoresSOnly__items = value;
			}
		}

		public _ItemizedLegendDataModel(ILegendDefinition encodingDefinition, ILegendOption legendOption, ILegendAdopter adopter = null):base( encodingDefinition,  legendOption,  adopter) {
			// Creating the list here means `_items()` returns an empty list rather than null
			// before any items are added.
			this.__items = new List<_ItemizedLegendItemDataModel>();
		}

		public List<_ItemizedLegendItemDataModel> _items() {
			return this.__items;
		}
	}
}
