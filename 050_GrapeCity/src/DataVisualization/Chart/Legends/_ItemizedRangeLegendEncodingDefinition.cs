 /*
  * Defines the itemized range legend for plain numeric fields. It stores a number field definition
  * under the "Default" visual type.
  */
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public class _ItemizedRangeLegendEncodingDefinition : _NumbericLegendEncodingDefinition
	{

		public _ItemizedRangeLegendEncodingDefinition(
			IPlotDefinition plotDefinition,
			LegendType type,
			INumberDataFieldDefinition fieldDefinition,
			Aggregate aggregate,
			ISortDefinition sortDefinition,
			ILegendDataModelBuilder legendDataModelBuilder
			) :
			base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
		{
		}

		public override INumberDataFieldDefinition _numberFieldDefinition()
		{
			return _fieldDefinition() as INumberDataFieldDefinition;
		}

		/// <summary>
		/// Two definitions match only when both are this type and share the same aggregate, and the
		/// rest of the comparison is left to the base. Identical fields with Sum and List
		/// aggregates are therefore unequal.
		/// </summary>
		public override bool equalsWith(ILegendDefinition definition)
		{
			if (this == definition)
				return true;
			if (!(definition is _ItemizedRangeLegendEncodingDefinition))
				return false;
			if (_aggregate() != (definition as _ItemizedRangeLegendEncodingDefinition)._aggregate())
				return false;
			return base.equalsWith(definition as _ItemizedRangeLegendEncodingDefinition);
		}
	}
}
