/*
 * Builds and lays out ring-shaped bands, one per category tick, for a horizontal axis drawn in a
 * radial coordinate system. Creating the views computes a band width from the scale extent, stores
 * that extent in _bandExtent, gathers the Cartesian points whose x-scale value equals each tick,
 * and pairs them with a donut shape. Layout later rebuilds the shapes of the existing views from
 * the stored extent, so running it before creation falls back to spacing by view count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;
using System.Windows;

namespace GrapeCity.DataVisualization.Chart
{
	public class _HorizontalPolygonalAxisView : _PolygonalAxisView
	{
		// Scale extent used to size the bands when they were created.
		private double _bandExtent;

		public _HorizontalPolygonalAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition)
		{
		}

		/// <summary>
		/// In a Cartesian owner the identity hashes "horizontal" plus this view's index among the
		/// horizontal axis views, so two axes of the same owner get different identities.
		/// </summary>
		protected override string _createIdentityContent()
		{
			if (_ownerView is ICartesianCoordinateSystemView)
			{
				return _Util.HashCode("horizontal" + (((ICartesianCoordinateSystemView)_ownerView)._getHorizontalAxisViews().indexOf(this)).toString());
			}

			return base._createIdentityContent();
		}

		protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
		{
			List<ICategoryValueView> __categoryValueViews = new List<ICategoryValueView>();

			double startAngle = _startAngle();
			double ext = scale.niceMax() - scale.niceMin();
			// A zero or negative nice range falls back to the tick count; with no ticks the list
			// stays empty and _bandExtent keeps its previous value.
			if (ext <= 0)
			{
				if (scale._dataTicks().Count <= 0)
					return __categoryValueViews;
				ext = scale._dataTicks().Count;
			}
			_bandExtent = ext;
			// Example: _radius 100, _innerRadius 0.2, ext 4 gives (100 - 20) / 4 = 20 per band.
			double perSweepLength = (this._radius - this._innerRadius * this._radius) / ext;

			foreach (double tick in scale._dataTicks())
			{
				double? value = scale.value(tick);

				if (value.HasValue && !isNaN(value))
				{
					double endAngle = (double)value.Value, outerRadius;
					// With a band of 20 and a tick value of 50, this argument is min(60, 100) = 60
					// and the next one is max(40, 0) = 40.
					double innerAngle = endAngle + perSweepLength / 2 > _radius ? _radius : endAngle + perSweepLength / 2;
					if ((endAngle - perSweepLength / 2) > 0)
						outerRadius = endAngle - perSweepLength / 2;
					else
						outerRadius = 0;
					
					Options.DataValueType dataType = _itemValue(tick);

					List<IPointView> categoryValuePointViews = new List<IPointView>();

					IPlotView[] plotViews = _getCoordinateSystemView()._getPlotViews();

					if (plotViews != null && plotViews.Length > 0)
					{
						for (int i = 0; i < plotViews.Length; i++)
						{
							IPlotView plotView = plotViews[i];
							// Every plot is searched, and a point joins this tick's view only when
							// its x-scale value equals the tick exactly.
							plotView._traversePointView<ITraverseContext>(((IPointView p, ITraverseContext context) =>
							{
								if (p is ICartesianPointView cp && cp._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cp) is double v && tick == v)
								{
									categoryValuePointViews.push(p);
								}
							}), null);
						}
					}

					_DonutShape donutShape = new _DonutShape(new Point(this._cx, this._cy), innerAngle, outerRadius, startAngle, this._sweep);

					_HorizontalRadialCategoryValueView categoryValueView = new _HorizontalRadialCategoryValueView(dataType, this, categoryValuePointViews, donutShape, endAngle);

					categoryValueView._setTick(tick);

					__categoryValueViews.push(categoryValueView);
				}
			}

			return __categoryValueViews;
		}

		protected override void _layoutCategoryValueView()
		{
			if (___categoryValueViews == null || ___categoryValueViews.Count <= 0)
				return;

			IAxisScaleModel scale = _scaleModel;

			double startAngle = _startAngle();

			// Bands are spaced by the scale extent used when they were created, so their widths
			// match the first layout.
			double perSweepLength = (this._radius - this._innerRadius * this._radius) / (_bandExtent > 0 ? _bandExtent : ___categoryValueViews.Count);
			foreach (ICategoryValueView dataValueView in ___categoryValueViews)
			{
				// Ticks that now map to null or NaN are skipped, so their views keep their earlier
				// shape.
				double? valueOrND = scale._value(dataValueView._getTick());

				if (valueOrND.HasValue && !isNaN(valueOrND))
				{
					double currentOrdinal = (double)valueOrND.Value;

					double endAngle = currentOrdinal;

					// These bounds are clamped the same way as at creation, so laying out again
					// with unchanged values gives the same donut.
					double outerRadius = currentOrdinal - perSweepLength / 2 > 0 ? currentOrdinal - perSweepLength / 2 : 0;

					double innerAngle = currentOrdinal + perSweepLength / 2 > _radius ? _radius : currentOrdinal + perSweepLength / 2;

					_DonutShape donutShape = new _DonutShape(new Point(this._cx, this._cy), innerAngle, outerRadius, startAngle, this._sweep);
					dataValueView._layout(donutShape);
				}
			}
		}
	}
}
