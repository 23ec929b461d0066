/*
 * Merges chart legend models according to legend options. Each option's merge entries pick
 * matching single-plot legends, and the first usable match becomes an anchor whose position
 * receives the merged output. Later matches are taken out of the list. Matches are split into
 * linear-scale legends, merged by the base class, and other legends, which go through three
 * base-class passes and are wrapped in one combined legend. Options are applied one after another,
 * each working on the previous option's result, and the policy keeps no per-call state, so one
 * instance serves every legend set.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _OptionLegendMergePolicy : _BaseLegendMergePolicy, IPlugin, IQueryInterface
	{
		public static readonly _OptionLegendMergePolicy _defaultPlugin = new _OptionLegendMergePolicy();
		private string _name;
		private string _type;
		private double _priority;
		public _OptionLegendMergePolicy()
		{
			// Plugin identity is fixed here and the setters are private, so name, type and
			// priority 1.0 cannot change after construction.
			this.name = "OptionLegendMergePolicy";
			this.type = "LegendMergePolicy";
			this.priority = 1.0;
		}
		public string name
		{
			get { return _name; }
			private set { _name = value; }
		}
		public string type
		{
			get { return _type; }
			private set { _type = value; }
		}
		public double priority
		{
			get { return _priority; }
			private set { _priority = value; }
		}
		public override ILegendMergePolicy _buildLegendMergePolicy(List<ILegendDataModel> legends)
		{
			return this;
		}
		public override List<ILegendDataModel> _merge(List<ILegendDataModel> legends, _LegendOptionPickPolicy optionDispatcher)
		{
			List<ILegendDataModel> _mergeLegends = ArrayExtension.slice<ILegendDataModel>(legends);
			foreach (ILegendOption _option in optionDispatcher.mergeOptions)
			{
				_mergeLegends = _mergeFromOption(_mergeLegends, _option);
			}
			return _mergeLegends;
		}
		private List<ILegendDataModel> _mergeFromOption(List<ILegendDataModel> a, GrapeCity.DataVisualization.Options.ILegendOption b)
		{
			ILegendDataModel linearLegendDataModel = null;
			List<ILegendDataModel> legends = ArrayExtension.slice<ILegendDataModel>(a);
			List<ILegendDataModel> toBeMergedLinearModels = new List<ILegendDataModel>();
			List<ILegendDataModel> toBeCombinedModels = new List<ILegendDataModel>();
			foreach (IMergeLegendTypeOption _type in b.merge)
			{
				// Only the first legend matching both the plot name and the legend type counts for
				// each entry; -1 means no match and the entry is ignored.
				int linearLegendDataModelIndex = _NativeExtension._findIndex<ILegendDataModel>(legends, (ILegendDataModel _item) => { return (_item is ISingleLegendDataModel) && (_item._getDefinition()._plotDefinition._plotOption.name == _type.plotName) && _LegendUtility._isType(_item, _type.type); });
				if (linearLegendDataModelIndex == -1)
				{
					continue;
				}
				ILegendDataModel _legend = ArrayExtension.@get<ILegendDataModel>(legends, linearLegendDataModelIndex);
				// Empty color legends are never merged, and finding the anchor again is skipped so
				// it is not collected twice.
				if ((_legend is _EmptyColorLegendDataModel) || (_legend == linearLegendDataModel))
				{
					continue;
				}
				// The first match stays in place as the anchor; each later match is removed at
				// once, so a later entry's search cannot find it again.
				if (linearLegendDataModel != null)
				{
					ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndex, 1, Array.Empty<ILegendDataModel>());
				}
				else
				{
					linearLegendDataModel = _legend;
				}
				if ((_legend is ILinearLegendDataModel) || (_legend is ILinearSizeLegendDataModel) || (_legend is ILinearLightnessLegendDataModel))
				{
					ArrayExtension.push<ILegendDataModel>(toBeMergedLinearModels, new ILegendDataModel[] { _legend });
				}
				else
				{
					ArrayExtension.push<ILegendDataModel>(toBeCombinedModels, new ILegendDataModel[] { _legend });
				}
			}
			if (linearLegendDataModel == null)
			{
				return legends;
			}
			// Looked up again because removals made in the loop may have shifted the anchor's
			// position.
			int linearLegendDataModelIndexs = ArrayExtension.indexOf<ILegendDataModel>(legends, linearLegendDataModel);
			List<ILegendDataModel> mergedLinearLegens = _mergeLinearLegend(toBeMergedLinearModels);
			List<ILegendDataModel> mergedCombinedLegends = this._mergeCombinedLegend(toBeCombinedModels);
			ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndexs, 1, Array.Empty<ILegendDataModel>());
			// Both groups are spliced in at the same index, so the group inserted last comes
			// first. For example, with a linear anchor at 2, the combined legend goes to 2, then n
			// merged linear legends land at 2 and push it to 2+n. Any other anchor puts the
			// combined legend first.
			if (linearLegendDataModel is ILinearLegendDataModel)
			{
				if (mergedCombinedLegends.Count > 0)
				{
					ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndexs, 0, new ILegendDataModel[] { new _CombinedLegendDataModel(mergedCombinedLegends) });
				}
				if (mergedLinearLegens.Count > 0)
				{
					ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndexs, 0, ArrayExtension.toArray<ILegendDataModel>(mergedLinearLegens));
				}
			}
			else
			{
				if (mergedLinearLegens.Count > 0)
				{
					ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndexs, 0, ArrayExtension.toArray<ILegendDataModel>(mergedLinearLegens));
				}
				if (mergedCombinedLegends.Count > 0)
				{
					ArrayExtension.splice<ILegendDataModel>(legends, linearLegendDataModelIndexs, 0, new ILegendDataModel[] { new _CombinedLegendDataModel(mergedCombinedLegends) });
				}
			}
			return legends;
		}
		private List<ILegendDataModel> _mergeCombinedLegend(List<ILegendDataModel> combinedLegends)
		{
			// The three passes run in this fixed order, each taking the previous pass's output.
			List<ILegendDataModel> result = ArrayExtension.slice<ILegendDataModel>(combinedLegends);
			result = _mergeColorShapeLegend(result);
			result = _mergeValuesNameLegend(result);
			result = _mergeSameTypeLegend(result);
			return result;
		}
	}
}
