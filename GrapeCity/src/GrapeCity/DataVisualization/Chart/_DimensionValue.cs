/*
 * Wraps a raw data value as a dimension value whose number is converted on demand or replaced by a
 * cached number. It also extends DvView with an IFlexDvModel answer and a control slot. Each class
 * answers queryInterface for its own interface name and otherwise falls back to null or the base
 * view.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DimensionValue : IDimensionValue, IQueryInterface
	{
		public _DimensionValue(DataValueType rawValue)
		{
			this.rawValue = rawValue;
		}

		private DataValueType _rawValue;

		public DataValueType rawValue { get => _rawValue; private set => _rawValue = value; }

		private double? _cachedValue;

		/// <summary>
		/// The cached number wins when set; otherwise rawValue is converted again on every call,
		/// and passing null to _updatevalue restores that conversion.
		/// </summary>
		public virtual double? _value()
		{
			if (_cachedValue.HasValue)
				return _cachedValue;
			else
				return _getValueByRawValue(rawValue);
		}

		public void _updatevalue(double? value)
		{
			_cachedValue = value;
		}

		protected double? _getValueByRawValue(DataValueType rawValue)
		{
			// Strings give null, dates give valueOf(), booleans give 1 or 0, and anything else is
			// cast to double?.
			if (_DataValueTypeExtension._isString(rawValue))
			{
				return null;
			}
			if (_DataValueTypeExtension._isDate(rawValue))
			{
				var d = (Date)rawValue;
				return d.valueOf();
			}
			if (_DataValueTypeExtension._isBoolean(rawValue))
			{
				return _DataValueTypeExtension._toBool(rawValue) ? 1d : 0d;
			}
			return (double?)rawValue;
		}

		public virtual IQueryInterface queryInterface(string name)
		{
			if (name == "IDimensionValue")
				return this;
			return null;
		}
	}

	public class _FlexDvView : DvView, IFlexDvModel, IDvModel, IViewModel, IModel, IQueryInterface
	{
		public _FlexDvView(IDvDefinition definition, IHeaderViewBuilderCallback headerViewBuilderCallback, IFooterViewBuilderCallback footerViewBuilderCallback)
			: base(definition, headerViewBuilderCallback, footerViewBuilderCallback)
		{
			control = null;
		}

		public IControl control
		{
			get => _control; private set => _control = value;
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IFlexDvModel")
				return this;
			return base.queryInterface(name);
		}

		private IControl _control;
	}
}
