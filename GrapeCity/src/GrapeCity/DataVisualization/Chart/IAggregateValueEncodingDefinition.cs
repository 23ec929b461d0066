/*
 * Value encoding definition returning its data field definition and a nullable Aggregate, which
 * may be null.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAggregateValueEncodingDefinition : IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		IDataFieldDefinition _getDataFieldDefinition();

		GrapeCity.DataVisualization.Options.Aggregate? _getAggregate();
	}
}
