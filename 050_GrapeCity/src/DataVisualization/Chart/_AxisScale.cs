/*
 * Defines the contract for a chart axis scale and an abstract base that holds its settings and
 * recomputes derived values lazily. Each setter for domain, range, origin, reversal or units marks
 * the scale dirty. Public readers such as max, min, niceMax, start, end and ticks call _refresh,
 * which runs the subclass's _calculate once, then not again until the next change. Subclasses
 * supply the computed bounds, the value mapping and the tick number. ticks returns whatever major
 * ticks were last stored with _setMajorTicks, and tick value models are built from those ticks
 * through the injected builder and cached.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Members prefixed with an underscore come in _get/_set pairs instead of C# properties; the
    /// unprefixed ones return computed results.
    /// </summary>
    public interface IAxisScale
    {
        ValueScaleType type
        {
            get;
        }
        double max();
        double min();
        double niceMax();
        double niceMin();
        double start();
        double end();
        List<double?> _getDomain();
        void _setDomain(List<double?> value);
        List<double> _getRange();
        void _setRange(List<double> value);
        double _getOrigin();
        void _setOrigin(double value);
        bool _getReversed();
        void _setReversed(bool value);
        double _getMajorUnit();
        void _setMajorUnit(double? value);
        double _getMinorUnit();
        void _setMinorUnit(double value);
        List<double> ticks();
        double? value(double? value);
        List<ITickValueModel> _majorTickValueModels();
        List<double> _getMajorTicks();
        void _setMajorTicks(List<double> value);
        List<double> _getMinorTicks();
        void _setMinorTicks(List<double> value);
        double? _getTickNumber();
        void _setTickNumber(double? value);
        IDataDomain _valueRange();
        double _getActualValue(double value);
    }

    public abstract class _AxisScale : IAxisScale
    {
        /// <summary>
        /// May be null, in which case _majorTickValueModels never builds anything and returns the
        /// empty cache.
        /// </summary>
        readonly ITickValueModelBuilder _majorTickValueModelBuilder;

        public _AxisScale(ITickValueModelBuilder majorTickValueModelBuilder)
        {
            this._majorTickValueModelBuilder = majorTickValueModelBuilder;
        }

        /// <summary>
        /// Cache of built models; _setMajorTicks swaps in a fresh empty list so the next read
        /// rebuilds from the new ticks.
        /// </summary>
        protected List<ITickValueModel> ___majorTickValueModels = new List<ITickValueModel>();
        /// <summary>
        /// Builds only when the cache is empty, one model per tick, skipping ticks for which the
        /// builder returns null. Because ticks() calls _refresh, this may run _calculate first.
        /// Conditional formatting is applied only when at least one model was built. If every tick
        /// yields null, the cache stays empty and the build is retried on each call.
        /// </summary>
        public List<ITickValueModel> _majorTickValueModels()
        {
            if (this.___majorTickValueModels.Count <= 0 && this._majorTickValueModelBuilder != null)
            {
                foreach (var tick in this.ticks())
                {
                    ITickValueModel model = this._majorTickValueModelBuilder._buildTickValue(tick);
                    if (model != null)
                    {
                        this.___majorTickValueModels.push(model);
                    }
                }
                if (this.___majorTickValueModels.Count > 0)
                {
                    this._majorTickValueModelBuilder.applyConditionalFormat();
                }
            }
            return this.___majorTickValueModels;
        }

        public abstract ValueScaleType type
        {
            get;
        }

        /// <summary>
        /// Each bound reader refreshes first, so the abstract _max, _min and similar methods can
        /// assume _calculate has run against the current settings.
        /// </summary>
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

        protected abstract double _max();

        protected abstract double _min();

        protected abstract double _niceMax();

        protected abstract double _niceMin();

        protected abstract double _start();

        protected abstract double _end();

        List<double?> _domain = new List<double?>();
        /// <summary>
        /// Returns the stored list itself, not a copy, unlike _getRange.
        /// </summary>
        public List<double?> _getDomain()
        {
            return this._domain;
        }
        /// <summary>
        /// Normalizes the input to a two-value domain, then marks the scale dirty. [5] becomes
        /// [5,5]; [null,8] becomes [8,8]; [3,null] becomes [3,3]; [2,9] is copied as is. Only the
        /// first two entries are checked for null, so longer lists are copied whole, and
        /// [null,null] stays [null,null]. An empty list is ignored: the domain is unchanged and
        /// nothing is marked dirty.
        /// </summary>
        public void _setDomain(List<double?> value)
        {
            if (value.Count == 1)
            {
                this._domain = new List<double?> { value.get(0), value.get(0) };
                this._onDomainChanged();
            }
            else if (value.Count > 1)
            {
                if (!value.get(0).HasValue)
                {
                    this._domain = new List<double?> { value.get(1), value.get(1) };
                }
                else if (!value.get(1).HasValue)
                {
                    this._domain = new List<double?> { value.get(0), value.get(0) };
                }
                else
                {
                    this._domain = value.slice();
                }
                this._onDomainChanged();
            }
        }

        public abstract IDataDomain _valueRange();

        protected void _onDomainChanged()
        {
            this._dirty();
        }

        List<double> _range = new List<double>();
        /// <summary>
        /// Copies on both read and write, so callers cannot alter the stored range without going
        /// through _setRange.
        /// </summary>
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
        /// Stores the caller's list by reference and does not mark the scale dirty, so no
        /// recalculation follows.
        /// </summary>
        public virtual void _internalSetRange(List<double> value)
        {
            this._range = value;
        }

        protected void _onRangeChanged()
        {
            this._dirty();
        }

        /// <summary>
        /// NaN is the "not set" value for origin and both units.
        /// </summary>
        double _origin = double.NaN;
        public double _getOrigin()
        {
            return this._origin;
        }
        public void _setOrigin(double value)
        {
            this._origin = value;
            this._onOriginChanged();
        }
        protected void _onOriginChanged()
        {
            this._dirty();
        }

        bool _reversed = false;
        public bool _getReversed()
        {
            return this._reversed;
        }
        public void _setReversed(bool value)
        {
            this._reversed = value;
            this._onReversedChanged();
        }
        protected void _onReversedChanged()
        {
            this._dirty();
        }

        double _majorUnit = double.NaN;
        public double _getMajorUnit()
        {
            return this._majorUnit;
        }
        /// <summary>
        /// A null value always passes the inequality check, because a double compared with a null
        /// double? is unequal, and null clears the unit to NaN. A number is stored only when
        /// Functions.TypeOf reports "number". NaN is allowed, but 0 or -2 throws AssertError with
        /// PositiveNumberExpected, while 5 is stored and marks the scale dirty. Since NaN never
        /// equals itself, setting NaN marks the scale dirty again even when the unit is already
        /// NaN.
        /// </summary>
        public void _setMajorUnit(double? value)
        {
            if (this._majorUnit != value)
            {
                if (!value.HasValue)
                {
                    this._majorUnit = double.NaN;
                    this._onMajorUnitChanged();
                }
                else if (Functions.TypeOf(value) == "number")
                {
                    if (!Functions.isNaN(value) && value.Value <= 0)
                    {
                        throw new AssertError(ErrorCode.PositiveNumberExpected, value);
                    }
                    this._majorUnit = value.Value;
                    this._onMajorUnitChanged();
                }
            }
        }
        double _minorUnit = double.NaN;
        public double _getMinorUnit()
        {
            return this._minorUnit;
        }
        /// <summary>
        /// No positivity check here, unlike _setMajorUnit. Setting NaN still counts as a change
        /// because NaN never equals itself.
        /// </summary>
        public void _setMinorUnit(double value)
        {
            if (this._minorUnit != value)
            {
                this._minorUnit = value;
                this._onMinorUnitChanged();
            }
        }

        protected void _onMajorUnitChanged()
        {
            this._dirty();
        }
        protected void _onMinorUnitChanged()
        {
            this._dirty();
        }

        /// <summary>
        /// These setters do not mark the scale dirty, so writing them from within _calculate does
        /// not queue another recalculation.
        /// </summary>
        double _actualMajorUnit = double.NaN;
        public double _getActualMajorUnit()
        {
            return this._actualMajorUnit;
        }
        public void _setActualMajorUnit(double value)
        {
            this._actualMajorUnit = value;
        }

        double _actualMinorUnit = double.NaN;
        public double _getActualMinorUnit()
        {
            return this._actualMinorUnit;
        }
        public void _setActualMinorUnit(double value)
        {
            this._actualMinorUnit = value;
        }

        protected abstract void _calculate();

        /// <summary>
        /// Starts true so the first read of any computed value runs _calculate.
        /// </summary>
        bool _dirty_ = true;
        protected void _dirty()
        {
            this._dirty_ = true;
        }
        /// <summary>
        /// The flag is cleared before calling _calculate, so readers like max() invoked during the
        /// calculation see a clean scale and do not recurse into it.
        /// </summary>
        public void _refresh()
        {
            if (this._dirty_)
            {
                this._dirty_ = false;
                this._calculate();
            }
        }

        /// <summary>
        /// Refreshes so the stored major ticks reflect the current settings before they are
        /// returned.
        /// </summary>
        public virtual List<double> ticks()
        {
            this._refresh();
            return this._getMajorTicks();
        }

        List<double> _majorTicks = new List<double>();
        public List<double> _getMajorTicks()
        {
            return this._majorTicks;
        }
        /// <summary>
        /// Replacing the ticks does not mark the scale dirty; it only clears the model cache.
        /// </summary>
        public void _setMajorTicks(List<double> value)
        {
            this._majorTicks = value;
            this.___majorTickValueModels = new List<ITickValueModel>();
        }

        List<double> _minorTicks = new List<double>();
        public List<double> _getMinorTicks()
        {
            return this._minorTicks;
        }
        /// <summary>
        /// Minor ticks have no derived cache, so the list is just stored.
        /// </summary>
        public void _setMinorTicks(List<double> value)
        {
            this._minorTicks = value;
        }

        public abstract double? value(double? value);


        public abstract double? _getTickNumber();
        public abstract void _setTickNumber(double? value);

        /// <summary>
        /// Returns the input unchanged unless a subclass overrides it.
        /// </summary>
        public virtual double _getActualValue(double value)
        {
            return value;
        }
    }
}
