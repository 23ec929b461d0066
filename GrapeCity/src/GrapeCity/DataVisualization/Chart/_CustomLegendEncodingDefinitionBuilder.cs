/*
 * Builds a custom legend definition from the explicit item list of a color encoding, for cartesian
 * plots other than text cartesian plots. The plot type is checked first, then the base class maps
 * the option to a legend type, and only Color goes on. Items are kept only when they have a title
 * and a rule type that the built-in rule builder collection can resolve, with each rule type kept
 * once. The surviving items, the option's label, a sort definition and a _CustomLegendBuilder
 * around the adopter form the result. A shared default instance is made in the static constructor,
 * and each instance reports a fixed plugin name, type and priority.
 */
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Dynamic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
	public class _CustomLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder, IPlugin, IQueryInterface
	{
		public static readonly _CustomLegendEncodingDefinitionBuilder _defaultPlugin;
		private string pluginName;
		private string pluginType;
		private double priorityValue;
		static _CustomLegendEncodingDefinitionBuilder()
		{
			_defaultPlugin = new _CustomLegendEncodingDefinitionBuilder();
		}
		public _CustomLegendEncodingDefinitionBuilder()
		{
			(this).PluginName = ("CustomLegend");
			(this).PluginType = ("LegendDefinitionBuilder");
			(this).priority = (1);
		}

		public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
		{
			// Each early return of null means this builder produces no legend for the given plot
			// and option.
			if(!(plotDefinition is _BaseCartesianPlotDefinition) || plotDefinition is _TextCartesianPlotDefinition)
				return null;
			GrapeCity.DataVisualization.Options.LegendType? legendType = (this)._legendType(option);
			if((legendType == null))
				return null;
			GrapeCity.DataVisualization.Options.LegendType _legendType = legendType.Value;
			if(_legendType != GrapeCity.DataVisualization.Options.LegendType.Color)
				return null;
			// The cast cannot yield null here, since the base class returns Color only for an
			// IColorEncodingOption.
			GrapeCity.DataVisualization.Options.IColorEncodingOption color = option as GrapeCity.DataVisualization.Options.IColorEncodingOption;
			if((color).items == null)
				return null;
			if((color).items.Count <= 0)
				return null;
			List<GrapeCity.DataVisualization.Options.ILegendItemEncodingOption> items = color.items;

			// Holds the rule types already accepted and is shared with the filter lambda, so the
			// first item with a given rule type wins; items with rule types A, B, A keep the first
			// A and B.
			List<string> ruleTypes = new List<string>();
			items = ArrayExtension.filter(items, (GrapeCity.DataVisualization.Options.ILegendItemEncodingOption item) =>
			{
				List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginConfigs = new List<GrapeCity.DataVisualization.Options.IConfigPluginOption>();

				if((item.title == null))
					return false;
				string itemRuleType = item.ruleType;
				if((itemRuleType == null))
					return false;
				if((ArrayExtension.indexOf(ruleTypes, itemRuleType) >= 0))
					return false;
				// An empty plugin config list is built for each item and passed in; an item whose
				// rule type resolves to null is dropped.
				ICustomLegendItemRule itemRule =
_BuildInCustomLegendItemRuleBuilderCollection._defaultBuildInCustomLegendItemRuleBuilders()._rule(plotDefinition, itemRuleType, pluginConfigs, plotDefinition._pluginCollection)
					;
				if((itemRule == null))
					return false;
				// The rule type is recorded only after its rule resolves, so items that fail
				// earlier checks do not claim the type.
				ArrayExtension.push(ruleTypes, new string[] { itemRuleType });
				return true;
			});
			if((items.Count <= 0))
				return null;
			// Sorting is built from the color encoding's own sort and field against the plot's
			// data schema.
			ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(color.sort, plotDefinition._dataSchema, color.field, null);
			return new _CustomLegendEncodingDefinition(plotDefinition, _legendType, items, option.label, sortDefinition, new _CustomLegendBuilder(adopter));
		}

		public string PluginName
		{
			get
			{
				return this.pluginName;
			}private set
			{
				this.pluginName = value;
			}
		}
	


		public string PluginType
		{
			get
			{
				return this.pluginType;
			}private set
			{
				this.pluginType = value;
			}
		}
	


		public double priority
		{
			get
			{
				return this.priorityValue;
			}private set
			{
				this.priorityValue = value;
			}
		}
		/// <summary>
		/// Overrides the base lookup so that "IPlugin" is answered as well; any other name yields
		/// null.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			switch(name)
			{
				case "ILegendEncodingDefinitionBuilder":
				return this;
				case "IPlugin":
				return this;
			}
			return null;
		}
	}
}
