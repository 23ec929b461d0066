/*
 * Describes a category encoding whose identifier and label come from its data fields, with
 * grouping and equality inherited from the hierarchical category encoding. The identifier is built
 * once and cached, and no exclude-nulls filter is supplied at this level.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianCategoryEncodingDefinition : _HierarchicalCategoryEncodingDefinition, ICartesianCategoryEncodingDefinition
	{
		private string _identifier;

		public _CartesianCategoryEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> dataFieldDefinitions, bool excludeNulls, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
			: base(plotDefinition, dataFieldDefinitions, excludeNulls, sortDefinition, dataSliceSortDefinition)
		{
			_identifier = null;
		}
		public string _getIdentifier()
		{
			// The identifier is built on first call and reused afterwards. For example, fields
			// named Region and Year give "Region-Year".
			if (_identifier == null)
			{
				var mapList = _dataFieldDefinitions.map(dataFieldDefinition => dataFieldDefinition._dataField._name);
				_identifier = mapList.join("-");
			}

			return _identifier;
		}

		public IFilter _getExcludeNullsFilter()
		{
			return null;
		}
		public string _getLabel()
		{
			// The label comes from the first field only, so an empty field list throws here.
			return _dataFieldDefinitions[0]._label;
		}
	}
}
