/*
 * Turns data slices into dimension values for XY value encoding definitions.
 * _buildDimensionBuilder offers this instance only for such definitions, which is how the builder
 * collection selects it. _buildDimensionValues first filters the slices by the definition's
 * exclude-nulls setting on its data field. It then aggregates the remaining slices on that field
 * into one dimension value.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart{
	public class _XyValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface{
		public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition){
			
			if(valueEncodingDefinition is IXyValueEncodingDefinition)
			{
				return this;
			}
			
			return null;
		}
		
		public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition){
			
			IXyValueEncodingDefinition xyDimDef = null;
			List<IDimensionValue> dimensionValues = null;
			
			if(valueEncodingDefinition is IXyValueEncodingDefinition)
			{
				xyDimDef = (IXyValueEncodingDefinition)valueEncodingDefinition;
				
				 dimensionValues = new List<IDimensionValue>();
				
				var filter = new _DataSlicesKeysFilter(xyDimDef._getExcludeNullsFilter(), new List<string> { xyDimDef._getDataFieldDefinition()._dataField._name } );
				
				dataSlices = filter._filter(dataSlices);
			}
			else
			{
				return null;
			}
			
			// Null is returned only for other definition types; when no slices remain after
			// filtering, the result is an empty list.
			if( dataSlices._length > 0 )
			{
				var dimensionValue = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, xyDimDef._getDataFieldDefinition()._dataField, xyDimDef._getAggregate(), null ));
				dimensionValues.Add(dimensionValue);
			}
			
			return dimensionValues;
		}
		
		/// <summary>
		/// Returns null for every name.
		/// </summary>
		public IQueryInterface queryInterface(string name){
			return null;
		}
	}
}
