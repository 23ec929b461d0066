/*
 * Content encoding definition carrying its data field definition and the Aggregate applied to that
 * field, both read-only.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAggregateContentEncodingDefinition : IContentEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		IDataFieldDefinition _dataFieldDefinition { get; }
		GrapeCity.DataVisualization.Options.Aggregate _aggregate { get; }
	}
}
