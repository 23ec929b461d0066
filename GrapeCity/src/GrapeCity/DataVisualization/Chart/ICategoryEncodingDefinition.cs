/*
 * Encoding definition for categories that has an exclude-nulls flag and a sort definition separate
 * from the data slice sort definition.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICategoryEncodingDefinition : IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		bool _excludeNulls { get; }
		ISortDefinition _sortDefinition { get; }
		/// <summary>
		/// Sort data sections.
		/// </summary>
		ISortDefinition _dataSliceSortDefinition { get; }
	}
}
