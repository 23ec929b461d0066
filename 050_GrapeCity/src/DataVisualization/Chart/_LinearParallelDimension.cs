/*
 * Adapts a linear dimension so it can serve as a parallel dimension. Value, range and scale
 * queries are forwarded to the supplied proxy. Value additions and removals go to the same proxy,
 * viewed as a value-modifiable dimension. The category value model and the data field definition
 * are only stored and handed back unchanged.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LinearParallelDimension : _Dimension, IParallelDimension, ILinearDimension, IValueModifiableDimension
	{
		private readonly IDataFieldDefinition _dataFieldDefinition;

		private readonly IParallelCategoryValueModel _categoryValue;

		private readonly ILinearDimension _linearDimension;

		/// <summary>
		/// Same object as _linearDimension, cast once in the constructor so add and remove calls
		/// need no further type check.
		/// </summary>
		private readonly IValueModifiableDimension _modifiableDimension;

		public _LinearParallelDimension(IDataFieldDefinition dataFieldDefinition, IParallelCategoryValueModel categoryValue, ILinearDimension linearDimensionProxy)
		{
			_dataFieldDefinition = dataFieldDefinition;
			_categoryValue = categoryValue;
			_linearDimension = linearDimensionProxy;

			// The proxy must also implement IValueModifiableDimension. A null proxy, or one
			// without that interface, fails this test, and construction throws an invalid-argument
			// error.
			if ((object)_linearDimension is IValueModifiableDimension)
			{
				_modifiableDimension = (IValueModifiableDimension)(object)_linearDimension;
				return;
			}

			throw new RuntimeError(ErrorCode.InvalidArgument);
		}

		public override IDimensionValue[] _dimensionValues()
		{
            return _linearDimension._dimensionValues();
		}

		public double? _min()
		{
            return _linearDimension._min();
		}

		public double? _max()
		{
                return _linearDimension._max();
		}

		public void _setMin(double? value)
		{
			_linearDimension._setMin(value);
		}

		public void _setMax(double? value)
		{
			_linearDimension._setMax(value);
		}

		public ValueScaleType _scaleType()
		{
                return _linearDimension._scaleType();
		}

		public void _addValue(IDimensionValue value)
		{
			_modifiableDimension._addValue(value);
		}

		public bool _removeValue(IDimensionValue dimensionValue)
		{
                return _modifiableDimension._removeValue(dimensionValue);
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
