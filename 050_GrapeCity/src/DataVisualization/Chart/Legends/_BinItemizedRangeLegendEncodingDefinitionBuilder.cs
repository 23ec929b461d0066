 /*
  * Turns a color or size encoding option into a bin itemized range legend definition. It builds a
  * sort definition and a bin field definition against the plot's data schema, and attaches a
  * _BinItemizedRangeLegendBuilder for the adopter. Any other legend type returns null instead of a
  * definition, as does a missing field or a field that does not build as a bin field.
  */
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public class _BinItemizedRangeLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
	{
		/// <summary>
		/// This is the shared instance. `new` hides the inherited static of the same name, so
		/// callers must reach it through this class to get the bin behavior.
		/// </summary>
		public static readonly new _BinItemizedRangeLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _BinItemizedRangeLegendEncodingDefinitionBuilder();

		public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
		{
			var legendType = _legendType(option);
			if (!legendType.HasValue)
				return null;
			var type = legendType.Value;


			switch (type)
			{
				// The Color and Size branches differ only in which option interface supplies the
				// sort and the aggregate. In both, a null aggregate falls back to Aggregate.List.
				case LegendType.Color:
					{
						if (option.field == null)
							return null;
						var colorOption = option as IColorEncodingOption;
						var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
							colorOption.sort, plotDefinition._dataSchema, option.field);
						var fieldDefinition = _BinDataFieldDefinitionBuilder._binDataFieldDefinitionBuilder._buildDataFieldDefinition(
							option.field, plotDefinition._dataSchema, option.label);
						// A result that is not an IBinDataFieldDefinition cannot be passed to the
						// legend's constructor, so the build ends with null here.
						if (!(fieldDefinition is IBinDataFieldDefinition))
						{
							return null;
						}
						return new _BinItemizedRangeLegendEncodingDefinition(
							plotDefinition, type,
							(fieldDefinition as IBinDataFieldDefinition),
							colorOption.aggregate._toNonNullEnum(Aggregate.List),
							sortDefinition,
							new _BinItemizedRangeLegendBuilder(adopter));
					}
				case LegendType.Size:
					{
						if (option.field == null)
							return null;
						var sizeOption = option as ISizeEncodingOption;
						var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
							sizeOption.sort, plotDefinition._dataSchema, option.field);
						var fieldDefinition = _BinDataFieldDefinitionBuilder._binDataFieldDefinitionBuilder._buildDataFieldDefinition(
							option.field, plotDefinition._dataSchema, option.label);
						if (!(fieldDefinition is IBinDataFieldDefinition))
						{
							return null;
						}
						return new _BinItemizedRangeLegendEncodingDefinition(
							plotDefinition, type, (fieldDefinition as IBinDataFieldDefinition),
							sizeOption.aggregate._toNonNullEnum(Aggregate.List),
							sortDefinition,
							new _BinItemizedRangeLegendBuilder(adopter));
					}
				default:
					break;
			}
			return null;

		}
	}
}
