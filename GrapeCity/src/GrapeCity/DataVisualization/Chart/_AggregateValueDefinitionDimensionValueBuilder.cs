/*
 * Turns an aggregate value encoding definition into at most one dimension value.
 * _buildDimensionBuilder accepts only aggregate definitions and returns itself for them.
 * _buildDimensionValues filters the slices with the definition's exclude-nulls filter, keyed on
 * its data field name. It then aggregates the remaining slices with the default aggregator into a
 * single value.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Build dimension value from IAggregateValueEncodingDefinition.
/// </summary>
public class _AggregateValueDefinitionDimensionValueBuilder : IDimensionValueBuilder
	{
		public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueDefinition)
		{
			if (valueDefinition is IAggregateValueEncodingDefinition)
			{
				return this;
			}
			return null;
		}

		public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
		{
			if (valueEncodingDefinition is IAggregateValueEncodingDefinition)
			{
				IAggregateValueEncodingDefinition dimensionValue = valueEncodingDefinition as IAggregateValueEncodingDefinition;
				List<IDimensionValue> result = new List<IDimensionValue>();

				_DataSlicesKeysFilter keysFilter = new _DataSlicesKeysFilter(dimensionValue._getExcludeNullsFilter(), new List<string>() { dimensionValue._getDataFieldDefinition()._dataField._name });
				IDataSlices dataSlices2 = keysFilter._filter(dataSlices);
				// If no slices survive the filter, the method returns an empty list. It returns
				// null only when the definition is not an aggregate one.
				if (dataSlices2._length > 0)
				{
					_DimensionValue dim = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices2, dimensionValue._getDataFieldDefinition()._dataField, dimensionValue._getAggregate()));
					result.Add(dim);
				}
				return result;
			}
			return null;
		}

		public IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
}
