using System.Linq;
 using GrapeCity;

using GrapeCity.DataVisualization.Chart.Expressions;
using GrapeCity.DataVisualization.Chart.Legends;
#if SERVERSIDE
using GrapeCity.Common.Collections;
#endif
namespace GrapeCity.DataVisualization.Chart
{
	public interface IDataFieldGroupingDefinition : IGroupingDefinition
	{
		IDataFieldDefinition _dataFieldDefinition { get; }
	}

	public class _DataFieldGroupingDefinition<TKey, TGrouping> : IDataFieldGroupingDefinition
		where TGrouping : IGrouping<TKey>
	{

		public _DataFieldGroupingDefinition(
			IDataFieldDefinition fieldDefinition,
			_GroupingsSorter<TKey,TGrouping> sorter = null,
			IFilter filter = null)
		{
			_dataFieldDefinition = fieldDefinition;
			_sorter = sorter;
			_filter = filter;
		}

		public ISorter _sorter { get; private set; }
		public IFilter _filter { get; private set; }

		public IDataFieldDefinition _dataFieldDefinition { get; private set; }

		public string _getLabel()
		{
			return _dataFieldDefinition._label;
		}



		public bool equalsWith(IGroupingDefinition definition)
		{
			if (this == definition)
				return true;
			if (!(definition is IDataFieldGroupingDefinition))
				return false;
			var d = definition as IDataFieldGroupingDefinition;
			return _dataFieldDefinition.equalsWith(d._dataFieldDefinition);
		}

		public IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
}
