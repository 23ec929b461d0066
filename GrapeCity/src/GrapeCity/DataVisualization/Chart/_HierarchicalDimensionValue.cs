/*
 * Pairs a dimension value, built from its key by the base class, with the data field definition it
 * came from, fixed at construction.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HierarchicalDimensionValue:_DimensionValue, IHierarchicalDimensionValue
	{
		public IDataFieldDefinition dataFieldDefinition { get; private set; }
		public _HierarchicalDimensionValue(DataValueType key, IDataFieldDefinition dataFieldDefinition) : base(key)
		{
			this.dataFieldDefinition = dataFieldDefinition;
		}
		
	}
}
