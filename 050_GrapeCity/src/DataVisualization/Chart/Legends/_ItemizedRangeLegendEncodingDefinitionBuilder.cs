/*
 * Declares the numeric single-field legend base, which reads its number field from its field
 * definition. Also declares the builder that turns a size encoding option into an itemized range
 * legend over a number field. The builder resolves the legend type first, then builds sort and
 * number field definitions from the plot's data schema. Every other legend type yields null.
 */
using System.Collections.Generic;
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public class _NumbericLegendEncodingDefinition : _NumbericBaseLegendEncodingDefinition 
	{

		public _NumbericLegendEncodingDefinition(
			IPlotDefinition plotDefinition,
				LegendType type,
		 string legendVisualType,
		 INumberDataFieldDefinition fieldDefinition,
		 Aggregate aggregate,
		 ISortDefinition sortDefinition,
		 ILegendDataModelBuilder legendDataModelBuilder
			) : 
			base(plotDefinition, type, legendVisualType, fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
		{
		}

		public virtual INumberDataFieldDefinition _numberFieldDefinition()
		{
			return _fieldDefinition() as INumberDataFieldDefinition;
		}
		/// <summary>
		/// The field is found through the virtual _numberFieldDefinition, so a subclass that
		/// overrides that method also changes the field returned here.
		/// </summary>
		public override INumberDataField _numberFieldInfo()
		{
			return _numberFieldDefinition().numberDataField();
		}
	}



	public class _ItemizedRangeLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
	{
		/// <summary>
		/// This is the shared instance. `new` hides the inherited static of the same name.
		/// </summary>
		public static readonly new _ItemizedRangeLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _ItemizedRangeLegendEncodingDefinitionBuilder();

		public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
		{
			var legendType = _legendType(option);
			if (!legendType.HasValue)
				return null;
			var type = legendType.Value;
			switch (type)
			{
				// Only size encodings produce this legend. A missing field returns null, and a
				// null aggregate falls back to Aggregate.List.
				case LegendType.Size:
					if (option.field == null)
						return null;
					var sizeOption = option as ISizeEncodingOption;
					var sortDefinition1 = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
						sizeOption.sort, plotDefinition._dataSchema, option.field);
					var fieldDefinition1 = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(
						option.field, plotDefinition._dataSchema, option.label);
					if (!(fieldDefinition1 is INumberDataFieldDefinition))
						return null;
					return new _ItemizedRangeLegendEncodingDefinition(
						plotDefinition, type, fieldDefinition1 as INumberDataFieldDefinition,
						sizeOption.aggregate._toNonNullEnum(Aggregate.List),
						sortDefinition1, new _ItemizedRangeLegendBuilder(adopter));
				default:
					break;
			}
			return null;

		}
	}
}
