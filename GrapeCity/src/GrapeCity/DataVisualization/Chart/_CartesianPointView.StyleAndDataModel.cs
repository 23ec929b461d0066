/*
 * Resolves a Cartesian data point's background color, border radius and stroke width by walking a
 * fixed chain of style sources. The chain is the point's own style, then the series view style,
 * then the series data model style, then the plot configuration style. When the point is filtered
 * in or out, it also adds or removes the point's values in the group's X and Y dimensions. When no
 * point data model exists, the X value comes from `baseDimensionValue`.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
	{
		/// <summary>
		/// The first source whose style is non-null and sets `backgroundColor` wins. For example,
		/// if the point has no style but the series view sets a color, the series color is returned
		/// and the data model and plot styles are never read. Null means no source sets it.
		/// </summary>
		public override IColorOption _getStyleBackgroundColor()
		{
			IDataPointStyleOption s = _internalStyle();
			if (s != null && s.backgroundColor != null)
				return s.backgroundColor;
			s = _getCartesianSeriesView()._internalStyle();
			if (s != null && s.backgroundColor != null)
				return s.backgroundColor;
			s = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
			if (s != null && s.backgroundColor != null)
				return s.backgroundColor;
			s = _getDefinition()._plotConfigOption.style;
			if (s != null && s.backgroundColor != null)
				return s.backgroundColor;
			return null;
		}
		/// <summary>
		/// Uses the same four-level lookup as the background color, applied to `borderRadius`.
		/// </summary>
		public IBorderRadiusOption _getStyleBorderRadius()
		{
			IDataPointStyleOption s = _internalStyle();
			if (s != null && s.borderRadius != null)
				return s.borderRadius;
			s = _getCartesianSeriesView()._internalStyle();
			if (s != null && s.borderRadius != null)
				return s.borderRadius;
			s = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
			if (s != null && s.borderRadius != null)
				return s.borderRadius;
			s = _getDefinition()._plotConfigOption.style;
			if (s != null && s.borderRadius != null)
				return s.borderRadius;
			return null;
		}
		/// <summary>
		/// Uses the same four-level lookup, applied to `strokeWidth`.
		/// </summary>
		public override IStrokeWidthOption _getStyleStrokeWidth()
		{
			IDataPointStyleOption s = _internalStyle();
			if (s != null && s.strokeWidth != null)
				return s.strokeWidth;
			s = _getCartesianSeriesView()._internalStyle();
			if (s != null && s.strokeWidth != null)
				return s.strokeWidth;
			s = _getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle();
			if (s != null && s.strokeWidth != null)
				return s.strokeWidth;
			s = _getDefinition()._plotConfigOption.style;
			if (s != null && s.strokeWidth != null)
				return s.strokeWidth;
			return null;
		}

		protected override IRectangle _pointsRect()
		{
			return _rectangle();
		}

		/// <summary>
		/// When `filtered` is true, the point's values are removed from the group dimensions; when
		/// false, they are added back. With a data model, the single X value and every Y value are
		/// used. Without one, `baseDimensionValue` goes to X, and `displayDimensionValue` and
		/// `categoryValue` each go to Y when non-null.
		/// </summary>
		protected override void _onFilteredChanged(bool filtered)
		{
			ICartesianPointDataModel m = _getCartesianPointDataModel();
			IDimension x = _getCartesianGroupView()._getCartesianGroupDataModel().X();
			IDimension y = _getCartesianGroupView()._getCartesianGroupDataModel().Y();
			if (m != null)
			{
				UpdateDimension(x, m._xValue(), filtered);
				foreach (var v in m._yValues())
					UpdateDimension(y, v, filtered);
			}
			else
			{
				UpdateDimension(x, baseDimensionValue, filtered);
				if (displayDimensionValue != null)
					UpdateDimension(y, displayDimensionValue, filtered);
				if (categoryValue != null)
					UpdateDimension(y, categoryValue, filtered);
			}
		}

		void UpdateDimension(IDimension a, IDimensionValue b, bool c)
		{
			// Non-linear dimensions are left untouched.
			if (!(a is ILinearDimension))
				return;
			ILinearDimension l = a as ILinearDimension;
			if (c)
			{
				if (l is IValueModifiableDimension)
				{
					IValueModifiableDimension m = l as IValueModifiableDimension;
					// On removal, the range is cleared only when `_removeValue` reports true.
					if (m._removeValue(b))
						ResetLinearRange(l);
				}
			}
			else
			{
				if (l is IValueModifiableDimension)
				{
					IValueModifiableDimension m2 = l as IValueModifiableDimension;
					m2._addValue(b);
				}
				// On re-adding, the range is always cleared, even when the dimension cannot take
				// values.
				ResetLinearRange(l);
			}
		}

		void ResetLinearRange(ILinearDimension a)
		{
			// Clears both bounds to null so the min and max set before the value change are not
			// kept.
			a._setMin(null);
			a._setMax(null);
		}

		public ICartesianPointDataModel _getCartesianPointDataModel()
		{
			return _data() as ICartesianPointDataModel;
		}

		public ICartesianSeriesView _getCartesianSeriesView()
		{
			return _ownerView;
		}

		public ICartesianSeriesView cartesianSeiresView { get { return seriesView; } private set { seriesView = value; } }

		public bool valueIsOutOfAxesRange { get { return hasXPosOverride; } set { hasXPosOverride = value; } }

		public virtual bool showSymbol()
		{
			return _NativeExtension._toNonNullBoolean(_getCartesianSeriesView()._getCartesianSeriesDataModel()._symbols(), _getCartesianPlotView().showSymbol());
		}

		public _DataScaleFilteredType? _dataScaleFilteredType { get { return dataScaleFilter; } set { dataScaleFilter = value; } }

		public virtual IRectangle _getOutlineRectangle()
		{
			return _rectangle();
		}

		public double? _getXValueIndex()
		{
			var a = _getCartesianPointDataModel();
			// Takes the data model's X value first, then `baseDimensionValue`, and returns null
			// when neither exists.
			return a != null ? a._xValue()._value() : baseDimensionValue != null ? baseDimensionValue._value() : null;
		}

		public DataValueType _getXValue()
		{
			var a = _getCartesianPointDataModel();
			// Follows the same order as `_getXValueIndex`, but returns the raw value instead of
			// the numeric one.
			return a != null ? a._xValue().rawValue : baseDimensionValue != null ? baseDimensionValue.rawValue : null;
		}
		/// <summary>
		/// This value is read only when the point has no Cartesian data model.
		/// </summary>
		public void _setXDimensionValue(IDimensionValue dimensionValue) { baseDimensionValue = dimensionValue; }
	}
}
