/*
 * Presents an ordinal dimension as a parallel dimension by forwarding value, group, index-base and
 * count queries to the supplied proxy. The category value model and data field definition passed
 * at construction are kept and returned unchanged.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OrdinalParallelDimension : _Dimension, IParallelDimension, IOrdinalDimension
	{
		private readonly IDataFieldDefinition _dataFieldDefinition;

		private readonly IParallelCategoryValueModel _categoryValue;

		private readonly IOrdinalDimension _ordinalDimension;

		public _OrdinalParallelDimension(IDataFieldDefinition dataFieldDefinition, IParallelCategoryValueModel categoryValue, IOrdinalDimension ordinalDimensionProxy)
		{
			_dataFieldDefinition = dataFieldDefinition;
			_categoryValue = categoryValue;
			// Unlike the linear variant, the proxy is not checked here, so a null proxy only fails
			// when a forwarding method is first called.
			_ordinalDimension = ordinalDimensionProxy;
		}

		public override IDimensionValue[] _dimensionValues()
		{
                return _ordinalDimension._dimensionValues();
		}

		public List<IDimensionValueGroup> _dimensionValueGroups1()
		{
                return _ordinalDimension._dimensionValueGroups1();
		}

		public double _indexBase()
		{
                return _ordinalDimension._indexBase();
		}

		public double _count()
		{
                return _ordinalDimension._count();
		}

		public IParallelCategoryValueModel _getCategoryValue()
		{
                return _categoryValue;
		}

		public IDataFieldDefinition _getDataFieldDefinition()
		{
                return _dataFieldDefinition;
		}
	}
}
