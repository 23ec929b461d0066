 /*
  * Defines a legend encoding definition for binned fields. It stores a bin field definition under
  * the "Default" visual type. It finds the numeric field behind the bins through the bin field's
  * original field.
  */
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public class _BinItemizedRangeLegendEncodingDefinition : _NumbericBaseLegendEncodingDefinition
	{
		public _BinItemizedRangeLegendEncodingDefinition(
			IPlotDefinition plotDefinition,
			LegendType type,
			IBinDataFieldDefinition fieldDefinition,
			Aggregate aggregate,
			ISortDefinition sortDefinition,
			ILegendDataModelBuilder legendDataModelBuilder) :
				base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
		{
		}

		/// <summary>
		/// Returns the field the bins were built from only when it is a _NumberDataField. A binned
		/// field over any other kind of data yields null.
		/// </summary>
		public override INumberDataField _numberFieldInfo()
		{
			var field = _binFieldDefinition().binDataField().originalField();
			if (field is _NumberDataField)
				return field as _NumberDataField;

			return null;
		}

		public IBinDataFieldDefinition _binFieldDefinition()
		{
			return _fieldDefinition() as IBinDataFieldDefinition;
		}

		public override bool equalsWith(ILegendDefinition definition)
		{
			if (this == definition)
				return true;
			if (!(definition is _BinItemizedRangeLegendEncodingDefinition))
				return false;
			return base.equalsWith(definition as _BinItemizedRangeLegendEncodingDefinition);
		}
	}
}
