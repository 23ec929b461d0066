/*
 * Collects every _ValuesNameDataPointItemizedLegendDataModel legend into one merged entry and
 * keeps the other legends in their order. _buildLegendMergePolicy offers this policy only when
 * such a legend exists. _merge then merges those legends through _mergeValuesNameLegend and
 * inserts the result where the first of them stood.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ValuesNameLegendMergePolicy : _BaseLegendMergePolicy, IPlugin, IQueryInterface
	{
		public static readonly _ValuesNameLegendMergePolicy _defaultPlugin = new _ValuesNameLegendMergePolicy();

		public _ValuesNameLegendMergePolicy()
		{
			this.name = "ValuesNameLegendMergePolicy";
			this.type = "LegendMergePolicy";
			this.priority = 0;
		}

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }

		public override ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends)
		{
			bool hasValuesNameItemizedModel = legends.some(a => a is _ValuesNameDataPointItemizedLegendDataModel);
			if (hasValuesNameItemizedModel)
			{
				return this;
			}
			// Returning null signals that this policy does not apply to the given legends.
			return null;
		}

		public override List<ILegendDataModel> _merge(List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher)
		{
			var mergeIndex = -1;
			var resItems = new List<ILegendDataModel>();
			var valuesNameLegends = new List<ILegendDataModel>();

			for (var i = 0; i < legends.Count; ++i)
			{
				var legend = legends[i];
				if (legend is _ValuesNameDataPointItemizedLegendDataModel)
				{
					if (mergeIndex == -1)
					{
						mergeIndex = i;
					}

					valuesNameLegends.push(legend as _ValuesNameDataPointItemizedLegendDataModel);
				}
				else
				{
					resItems.push(legend);
				}
			}

			if (mergeIndex != -1)
			{
				var merged = this._mergeValuesNameLegend(valuesNameLegends);
				// An empty merge result inserts nothing, and several results are wrapped in one
				// combined model.
				if (merged.Count == 1)
				{
					// mergeIndex is still correct in resItems because every legend before the
					// first match went into resItems: legends [A, V1, B, V2] give resItems [A, B],
					// and inserting at 1 yields [A, merged, B].
					resItems.splice(mergeIndex, 0, merged[0]);
				}
				else if (merged.Count > 1)
				{
					resItems.splice(mergeIndex, 0, new _CombinedLegendDataModel(merged));
				}
			}

			return resItems;
		}
	}
}
