/*
 * Value encoding that names two data fields, one for the lower end of a range and one for the
 * upper end.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRangeValueEncodingDefinition : IValueEncodingDefinition
	{
		IDataFieldDefinition _lowerFieldDefinition { get; }
		IDataFieldDefinition _upperFieldDefinition { get; }

	}
}
