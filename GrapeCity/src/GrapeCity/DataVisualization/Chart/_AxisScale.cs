/*
 * Maps data values onto an axis and computes its ticks. Subclasses supply the calculation through
 * _calculate and the bound accessors. Setters for domain, range, origin, reversal and units mark
 * the scale stale. The public accessors call _refresh first, so _calculate runs at most once per
 * batch of changes. Major tick value models are built lazily from ticks() and cached until
 * _setMajorTicks replaces the tick list.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _AxisScale : IAxisScale
	{
		public abstract ValueScaleType type{get;}

		protected abstract double _max();

		protected abstract double _min();

		protected abstract double _niceMax();

		protected abstract double _niceMin();

		protected abstract double _start();

		protected abstract double _end();

		protected abstract void _calculate();

		public abstract double? value(double? value);

		public abstract double? _getTickNumber();

		public abstract void _setTickNumber(double? value);

		public abstract IDataDomain _valueRange();

		private readonly ITickValueModelBuilder _majorTickValueModelBuilder;

		public _AxisScale(ITickValueModelBuilder majorTickValueModelBuilder)
		{
			_majorTickValueModelBuilder = majorTickValueModelBuilder;
		}

		/// <summary>
		/// Returns the list last stored through _setMajorTicks, after a pending recalculation has
		/// run.
		/// </summary>
		public virtual List<double> ticks()
		{
			this._refresh();
			return this._getMajorTicks();
		}

		public double max()
		{
			this._refresh();
			return this._max();
		}

		public double min()
		{
			this._refresh();
			return this._min();
		}

		public double niceMax()
		{
			this._refresh();
			return this._niceMax();
		}

		public double niceMin()
		{
			this._refresh();
			return this._niceMin();
		}

		public double start()
		{
			this._refresh();
			return this._start();
		}

		public double end()
		{
			this._refresh();
			return this._end();
		}

		private List<double?> _domain = new List<double?>();

		public List<double?> _getDomain()
		{
			return this._domain;
		}

		/// <summary>
		/// Normalizes the input into a two-ended domain. For example, [5] becomes [5, 5], [null, 8]
		/// becomes [8, 8], and [3, null] becomes [3, 3]. An empty list is ignored and does not mark
		/// the scale stale. When both ends are non-null, the whole list is taken, including any
		/// entries past the second.
		/// </summary>
		public void _setDomain(List<double?> value)
		{
			if(value.Count == 1)
			{
				this._domain = new List<double?>(){value.get(0), value.get(0)};
				this._onDomainChanged();
				return;
			}
			if(value.Count <= 1)
			{
				return;
			}
			if(!(value.get(0)!=null))
			{
				this._domain = new List<double?>(){value.get(1), value.get(1)};
			}
			else if(!(value.get(1)!=null))
			{
				this._domain = new List<double?>(){value.get(0), value.get(0)};
			}
			else
			{
				this._domain = value.slice();
			}
			this._onDomainChanged();
		}

		private List<double> _range = new List<double>();

		public List<double> _getRange()
		{
			return this._range.slice();
		}

		public void _setRange(List<double> value)
		{
			this._range = value.slice();
			this._onRangeChanged();
		}

		/// <summary>
		/// Unlike _setRange, this stores the list directly and does not mark the scale stale.
		/// </summary>
		public virtual void _internalSetRange(List<double> value)
		{
			this._range = value;
		}

		private double _origin = double.NaN;

		public double _getOrigin()
		{
			return this._origin;
		}

		public void _setOrigin(double value)
		{
			this._origin = value;
			this._onOriginChanged();
		}

		private bool _reversed = false;

		public bool _getReversed()
		{
			return this._reversed;
		}

		public void _setReversed(bool value)
		{
			this._reversed = value;
			this._onReversedChanged();
		}

		private double _majorUnit = double.NaN;

		public double _getMajorUnit()
		{
			return this._majorUnit;
		}

		/// <summary>
		/// Clearing the unit with null stores NaN. A value that fails the "number" type check is
		/// ignored. NaN is accepted, while zero or a negative value such as -2 throws. Because NaN
		/// never equals NaN, the early return never fires while the stored unit is NaN.
		/// </summary>
		public void _setMajorUnit(double? value)
		{
			if(this._majorUnit == value)
			{
				return;
			}
			if(value==null)
			{
				this._majorUnit = double.NaN;
				this._onMajorUnitChanged();
				return;
			}
			if(Functions.TypeOf(value) != "number")
			{
				return;
			}
			if(!(Functions.isNaN(value)) && !(value > 0))
			{
				throw new AssertError(ErrorCode.PositiveNumberExpected, value);
			}
			this._majorUnit = (double)(value??0);
			this._onMajorUnitChanged();
		}

		private double _minorUnit = double.NaN;

		public double _getMinorUnit()
		{
			return this._minorUnit;
		}

		/// <summary>
		/// Setting NaN always counts as a change, since NaN compares unequal to itself.
		/// </summary>
		public void _setMinorUnit(double value)
		{
			if(this._minorUnit == value)
			{
				return;
			}
			this._minorUnit = value;
			this._onMinorUnitChanged();
		}

		protected void _onDomainChanged()
		{
			this._dirty();
		}

		protected void _onRangeChanged()
		{
			this._dirty();
		}

		protected void _onOriginChanged()
		{
			this._dirty();
		}

		protected void _onReversedChanged()
		{
			this._dirty();
		}

		protected void _onMajorUnitChanged()
		{
			this._dirty();
		}

		protected void _onMinorUnitChanged()
		{
			this._dirty();
		}

		private double _actualMajorUnit = double.NaN;

		public double _getActualMajorUnit()
		{
			return this._actualMajorUnit;
		}

		/// <summary>
		/// Plain store with no staleness mark, so calling it from within _calculate does not
		/// schedule another recalculation.
		/// </summary>
		public void _setActualMajorUnit(double value)
		{
			this._actualMajorUnit = value;
		}

		private double _actualMinorUnit = double.NaN;

		public double _getActualMinorUnit()
		{
			return this._actualMinorUnit;
		}

		public void _setActualMinorUnit(double value)
		{
			this._actualMinorUnit = value;
		}

		protected List<ITickValueModel> ___majorTickValueModels = new List<ITickValueModel>();

		/// <summary>
		/// Without a builder, the cached list is returned unchanged. Otherwise an empty cache is
		/// filled from ticks(), skipping null models. Conditional formatting is applied only when
		/// at least one model was built. If every tick yields null, the cache stays empty and is
		/// rebuilt on each call.
		/// </summary>
		public List<ITickValueModel> _majorTickValueModels()
		{
			if(this._majorTickValueModelBuilder == null)
			{
				return this.___majorTickValueModels;
			}
			if(this.___majorTickValueModels.Count==0)
			{
				foreach(double tick in this.ticks())
				{
					ITickValueModel model = this._majorTickValueModelBuilder._buildTickValue(tick);
					if(model != null)
					{
						this.___majorTickValueModels.push(model);
					}
				}
				if(this.___majorTickValueModels.Count > 0)
				{
					this._majorTickValueModelBuilder.applyConditionalFormat();
				}
			}
			return this.___majorTickValueModels;
		}

		private List<double> _majorTicks = new List<double>();

		public List<double> _getMajorTicks()
		{
			return this._majorTicks;
		}

		public void _setMajorTicks(List<double> value)
		{
			this._majorTicks = value;
			// Clearing the cache forces _majorTickValueModels to rebuild from the new ticks.
			this.___majorTickValueModels = new List<ITickValueModel>();
		}

		private List<double> _minorTicks = new List<double>();

		public List<double> _getMinorTicks()
		{
			return this._minorTicks;
		}

		public void _setMinorTicks(List<double> value)
		{
			this._minorTicks = value;
		}

		public virtual double _getActualValue(double value)
		{
			return value;
		}

		protected void _dirty()
		{
			// A true flag means the next _refresh will run _calculate.
			this._refreshed = true;
		}

		/// <summary>
		/// Starts true so the first accessor call triggers a calculation.
		/// </summary>
		private bool _refreshed = true;

		public void _refresh()
		{
			if(!this._refreshed)
			{
				return;
			}
			// The flag is cleared before _calculate, so setters called during the calculation mark
			// the scale stale again rather than being lost.
			this._refreshed = false;
			this._calculate();
		}
	}
}
