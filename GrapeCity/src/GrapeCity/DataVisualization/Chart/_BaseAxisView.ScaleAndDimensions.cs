/*
 * Exposes an axis's scale values and type, answers interface queries with wrappers around its
 * title, label, grid line and category views, and configures scale objects from the axis
 * definition. _getScaleReversed feeds ApplyScaleSettings, which pushes units, reversal, date modes
 * and padding into a scale. _adjustOrigin clamps this axis's origin to another axis's current
 * scale range, and the dimension methods delegate to mergedDimension.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView
        where TDefinition : IAxisDefinition
        where TOwnerView : ICoordinateSystemView
    {

// #region implements IAxisView

        // #region implements  IAxisScaleModel/ IAxisModel

        public double? min
        {
            // These scale getters read the scale model's fields directly, so they report whatever
            // the model currently holds and never fall back to the definition's options.
            get { return _scaleModel._minimum; }
        }

        public double? max
        {
            get { return _scaleModel._maximum; }
        }

        public double? majorUnit
        {
            get { return _scaleModel._majorUnit; }
        }

        public double? minorUnit
        {
            get { return _scaleModel._minorUnit; }
        }

        public AxisPosition position { get { return _position(); } }

        public AxisType axisType
        {
            get
            {
                return _definition._option.type;
            }
        }

        // #endregion

        public override IQueryInterface queryInterface(string name)
        {
            // IShapeModel and IAxisModel return this view itself, while the other cases build a
            // new wrapper on each call; unmatched names go to the base class.
            switch (name)
            {
                case "IShapeModel":
                case "IAxisModel":
                    return this;
                case "IAxisTitle":
                    var title = _titleView();
                    if (title != null)
                    {
                        return new _AxisTitle(title);
                    }
                    // A missing title view yields null rather than an empty wrapper.
                    return null;
                case "IAxisLabel":
                    return new _AxisLabel(_labelViews());
                case "IGridLine":
                    // Major grid lines come first, then minor ones, in one wrapper.
                    return new _GridLine(_majorGridLineViews().concat(_minorGridLineViews()));
                case "IAxisCategoryModel":
                    return new _AxisCategoryModel(_categoryValueViews());
            }
            return base.queryInterface(name);
        }
// #endregion

        public virtual IShape _shape()
        {
            // The shape is centred on the rectangle with zero rotation.
            return new _RectangleShape(_rectangle().center.x, _rectangle().center.y,
                _rectangle().width, _rectangle().height, 0);
        }

        protected virtual bool _getScaleReversed()
        {
            if (!_isMirror())
            {
                return _definition._option.reversed;
            }

            // A mirrored axis keeps the configured reversal only when this is true; false or null
            // inverts it, so a mirrored axis with reversed false and a non-forward direction
            // returns true.
            var map = this._getIsForwardDirection();
            if (map == true)
            {
                return _definition._option.reversed;
            }

            return !_definition._option.reversed;
        }

        private void ApplyScaleSettings(IAxisScale scale)
        {
            {
                // Units are set only when present and not NaN, so otherwise the scale keeps its
                // own units.
                var maxUnit = this._majorUnit();
                if (maxUnit != null && !Functions.isNaN(maxUnit))
                {
                    scale._setMajorUnit(maxUnit);
                }

                var minUnit = this._minorUnit();
                if (minUnit != null && !Functions.isNaN(minUnit))
                {
                    scale._setMinorUnit((double)minUnit);
                }

                // Reversal is always applied, unlike the units.
                scale._setReversed(this._getScaleReversed());

                // Date modes apply only to time scales and padding only to padding scales; a scale
                // may be both.
                var timeScale = scale as ITimeAxisScale;
                if (timeScale != null)
                {
                    timeScale._setBaseDateMode(this._dateMode());
                    timeScale._setMajorDateMode(this._majorDateMode());
                    timeScale._setMinorDateMode(this._minorDateMode());
                }

                var paddingScale = scale as IPaddingAxisScale;
                if (paddingScale != null)
                {
                    // The same axisPadding is used for both ends of the domain.
                    paddingScale._setDomainPadding(new List<double>() { _definition._option.axisPadding, _definition._option.axisPadding });
                }
            }
        }

        public void _adjustOrigin(IAxisOption otherOption, IAxisView otherAxisView)
        {
            // Clearing first means a clamp from an earlier call never survives.
            this.originOverride = null;
            var v = this._origin();
            // Clamping happens only when the other axis has an explicit bound or uses its actual
            // bound on that side.
            var clampToMin = otherOption.min != null || otherOption.useActualMin;
            var clampToMax = otherOption.max != null || otherOption.useActualMax;

            if (v != null && otherAxisView != null)
            {
                double? minimum = otherAxisView._scaleModel._minimum;
                double? maximum = otherAxisView._scaleModel._maximum;

                // A missing bound counts as 0. With origin -5, minimum 0 and clampToMin set, the
                // override becomes 0 and the maximum check is skipped.
                if (v < (minimum ?? 0) && clampToMin)
                {
                    this.originOverride = minimum;
                    return;
                }

                if (v > (maximum ?? 0) && clampToMax)
                {
                    this.originOverride = maximum;
                }
            }
        }

        public void _applyDimension(IView view, IDimension dimension)
        {
            this.mergedDimension._applyDimension(view, dimension);
        }

        public List<IDimension> _getDimensions()
        {
            // A new list is returned, so adding to or removing from it leaves the merged
            // dimensions unchanged.
            return new List<IDimension>(this.mergedDimension._getMergedDimensions());
        }

        public IViewDimension[] _getViewDimensions()
        {
            return this.mergedDimension._getViewDimensions();
        }

        public ValueScaleType _getScaleType()
        {
            return this.mergedDimension._getValueScaleType();
        }
    }
}
