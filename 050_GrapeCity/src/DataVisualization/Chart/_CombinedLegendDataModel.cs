/*
 * Presents several legend data models as one legend. The adopter and option come from the first
 * model. The definition and visual type are read from the first model on each call. The kind is
 * the bitwise OR of every model's kind, and all label builders are merged into one
 * _LegendLabelBuilder. Related plot views are those whose definition belongs to any single or
 * merged model, and refresh is passed to each model in list order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CombinedLegendDataModel: ICombinedLegendDataModel
	{
		public _CombinedLegendDataModel(List<ILegendDataModel> legends)
		{
			_legends = legends;
			// With an empty list, the adopter and option stay null.
			_adopter = legends.Count > 0 ? legends.get(0)._adopter : null;
			_option = legends.Count > 0 ? legends.get(0)._option : null;
			__items = new List<_ItemizedLegendItemDataModel>();
			_labelBuilder = new _LegendLabelBuilder();

			// Kind starts at zero, so the loop's OR gives the union of the models' kind bits. For
			// example, kinds 1 and 4 give 5.
			__kind = 0;

			foreach (var legend in legends)
			{
				_applyKind(legend._kind());
				_labelBuilder._addLabelBuilder(legend._labelBuilder);
			}
		}

		public List<ILegendDataModel> _legends { get; private set; }

		public ILegendAdopter _adopter { get; private set; }

		public ILegendOption _option { get; private set; }

		public _LegendLabelBuilder _labelBuilder { get; private set; }

		public string _visualType()
		{
			return _getDefinition()._legendVisualType;
		}

		public void _applyKind(int kind)
		{
			__kind |= kind;
		}

		public int _kind()
		{
			return __kind;
		}

		public bool _getAvailable()
		{
			return true;
		}

		public ILegendDefinition _getDefinition()
		{
			return _legends.get(0)._getDefinition();
		}

		public List<_ItemizedLegendItemDataModel> _items()
		{
			return __items;
		}

		public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView)
		{
			var plotDefinitions = new List<IPlotDefinition>();
			foreach (var legend in _legends)
			{
				// A model that is neither single nor merged adds no definitions, so none of its
				// plot views are matched.
				var mergedLegend = legend as IMergedLegendDataModel;
				var singleLegend = legend as ISingleLegendDataModel;
				if (singleLegend != null)
				{
					plotDefinitions.push(singleLegend._definition._plotDefinition);
				}
				else if (mergedLegend != null)
				{
					var plds = mergedLegend._definitions.map(a => a._plotDefinition);
					plotDefinitions.push(plds.toArray());
				}
			}

			// A plot view is kept only when its definition is among the collected ones.
			return plotAreaView._getPlotViews().filter(plotView => plotDefinitions.indexOf(plotView._getDefinition()) >= 0);
		}

		public void _refresh(IPlotAreaView plotAreaView)
		{
			foreach (var legend in _legends)
			{
				legend._refresh(plotAreaView);
			}
		}

		public IQueryInterface queryInterface(string name)
		{
			// Only the name "IColorLegend" returns this model; any other name gets null.
			if (name == "IColorLegend")
			{
				return this;
			}

			return null;
		}

		public List<_ItemizedLegendItemDataModel> __items { get; private set; }

		private int __kind { get; set; }

	}
}
