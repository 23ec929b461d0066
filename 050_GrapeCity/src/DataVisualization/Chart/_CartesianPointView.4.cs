/*
 * Gives a cartesian point its style, filter and x-value behaviour. Each style getter checks four
 * sources in turn (the point's own internal style, the series view's internal style, the series
 * data model's style, then the plot config style) and returns the first non-null option, or null.
 * On a filter change the point's x and y values are removed from or added back to the group's
 * linear dimensions, whose min and max are then reset to null. X values come from the cartesian
 * data model when there is one, otherwise from tdn, which _setXDimensionValue sets.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
    {
        #region public methods

        #region inherited
        /// <summary>
        /// The first non-null value wins. If the point has no style but the series view's style
        /// sets backgroundColor, that value is returned even when the plot config also sets one.
        /// </summary>
        public override IColorOption _getStyleBackgroundColor()
        {
            var style = _internalStyle();
            if (null != style && null != style.backgroundColor) { return style.backgroundColor; }
            style = _getCartesianSeriesView()._internalStyle();
            if (null != style && null != style.backgroundColor) { return style.backgroundColor; }
            style = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
            if (null != style && null != style.backgroundColor) { return style.backgroundColor; }
            style = _getDefinition()._plotConfigOption.style;
            if (null != style && null != style.backgroundColor) { return style.backgroundColor; }
            return null;
        }
        /// <summary>
        /// Uses the same four-level fallback as the other style getters, but unlike them it is not
        /// an override.
        /// </summary>
        public IBorderRadiusOption _getStyleBorderRadius()
        {
            var style = _internalStyle();
            if (null != style && null != style.borderRadius) { return style.borderRadius; }
            style = _getCartesianSeriesView()._internalStyle();
            if (null != style && null != style.borderRadius) { return style.borderRadius; }
            style = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
            if (null != style && null != style.borderRadius) { return style.borderRadius; }
            style = _getDefinition()._plotConfigOption.style;
            if (null != style && null != style.borderRadius) { return style.borderRadius; }
            return null;
        }
        public override IStrokeWidthOption _getStyleStrokeWidth()
        {
            var style = _internalStyle();
            if (null != style && null != style.strokeWidth) { return style.strokeWidth; }
            style = _getCartesianSeriesView()._internalStyle();
            if (null != style && null != style.strokeWidth) { return style.strokeWidth; }
            style = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
            if (null != style && null != style.strokeWidth) { return style.strokeWidth; }
            style = _getDefinition()._plotConfigOption.style;
            if (null != style && null != style.strokeWidth) { return style.strokeWidth; }
            return null;
        }
        /// <summary>
        /// The area used for this point's shapes is the point's own rectangle.
        /// </summary>
        protected override IRectangle _pointsRect() { return _rectangle(); }
        #endregion

        /// <summary>
        /// Without a cartesian data model, x comes from tdn and y from k and j, each only when
        /// non-null. With a data model, its x value and every one of its y values are used. Both
        /// paths go through _test with the same filtered flag.
        /// </summary>
        protected override void _onFilteredChanged(bool filtered)
        {
            var dataModel = _getCartesianPointDataModel();
            var groupDataModel = _getCartesianGroupView()._getCartesianGroupDataModel();
            var groupX = groupDataModel._x();
            var groupY = groupDataModel._y();
            if (dataModel == null)
            {
                _test(groupX, tdn, filtered);
                if (k != null)
                {
                    _test(groupY, k, filtered);
                }
                if (j != null)
                {
                    _test(groupY, j, filtered);
                }
                return;
            }
            _test(groupX, dataModel._xValue(), filtered);
            foreach (var yValue in dataModel._yValues())
            {
                _test(groupY, yValue, filtered);
            }
        }
        /// <summary>
        /// Dimensions that are not ILinearDimension are left untouched. When filtering, min and max
        /// are reset only if _removeValue reports a removal. When unfiltering, they are reset even
        /// if the dimension cannot take values.
        /// </summary>
        private void _test(IDimension dim, IDimensionValue value, bool filtered)
        {
            var dim2 = dim as ILinearDimension;
            if (dim2 == null)
            {
                return;
            }
            if (filtered)
            {
                if (dim2 is IValueModifiableDimension mm && mm._removeValue(value))
                {
                    _resetMinMax(dim2);
                }
            }
            else
            {
                if (dim2 is IValueModifiableDimension mm)
                {
                    mm._addValue(value);
                }
                _resetMinMax(dim2);
            }
        }
        /// <summary>
        /// Clears both bounds together so that neither keeps a value that disagrees with the other.
        /// </summary>
        private void _resetMinMax(ILinearDimension dim)
        {
            dim._setMin(null);
            dim._setMax(null);
        }
        #endregion
        #region internal api
        /// <summary>
        /// Returns null when _data() is not an ICartesianPointDataModel. That null sends
        /// _onFilteredChanged, _getXValueIndex and _getXValue to their tdn-based paths.
        /// </summary>
        public ICartesianPointDataModel _getCartesianPointDataModel() { return _data() as ICartesianPointDataModel; }
        public ICartesianSeriesView _getCartesianSeriesView() { return _ownerView; }
        public ICartesianSeriesView cartesianSeiresView
        {
            get { return m; }
            private set
            {
                m = value;
            }
        }
        public bool valueIsOutOfAxesRange
        {
            get { return n; }
            set
            {
                n = value;
            }
        }

        public virtual bool showSymbol() { return _NativeExtension._toNonNullBoolean(_getCartesianSeriesView()._getCartesianSeriesDataModel()._symbols(), _getCartesianPlotView().showSymbol()); }

        public _DataScaleFilteredType? _dataScaleFilteredType
        {
            get
            {
                return o;
            }

            set
            {
                o = value;
            }
        }

        /// <summary>
        /// By default the outline is the same rectangle that _pointsRect returns.
        /// </summary>
        public virtual IRectangle _getOutlineRectangle() { return _rectangle(); }

        #endregion

        #region protected methods
        /// <summary>
        /// Without a data model this returns null if tdn was never set. With a data model,
        /// _xValue() is used without a null check.
        /// </summary>
        public double? _getXValueIndex()
        {
            var dataModel = _getCartesianPointDataModel();
            if (dataModel == null)
            {
                return tdn == null ? (double?)null : tdn._value();
            }
            return dataModel._xValue()._value();
        }
        /// <summary>
        /// Uses the same fallback as _getXValueIndex, but returns rawValue instead of _value().
        /// </summary>
        public DataValueType _getXValue()
        {
            var dataModel = _getCartesianPointDataModel();
            if (dataModel == null)
            {
                return tdn == null ? null : tdn.rawValue;
            }
            return dataModel._xValue().rawValue;
        }

        /// <summary>
        /// The stored value is read only when the point has no cartesian data model, by both x
        /// getters and by _onFilteredChanged.
        /// </summary>
        public void _setXDimensionValue(IDimensionValue dimensionValue)
        {
            tdn = dimensionValue;
        }
        #endregion
    }
}
