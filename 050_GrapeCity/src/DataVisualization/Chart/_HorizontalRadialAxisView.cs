/*
 * Builds and lays out the category bands of a radial axis whose categories map to radius, so each
 * category becomes a ring around the chart centre. `_createCategoryValueViews` turns each scale
 * tick into a view that holds a `_DonutShape`, the tick, and the cartesian point views whose x
 * scale value equals that tick. `_layoutCategoryValueView` later rebuilds the shapes of those
 * stored views from `_scaleModel`, reusing the tick saved on each view. Both methods centre a band
 * on the tick's scaled radius and clamp it to lie between 0 and `_radius`.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// horizontal radial axis view
	/// </summary>
	public class _HorizontalRadialAxisView : _RadialAxisView
	{
		/// <summary>
		/// horizontal radial axis view
		/// </summary>
		/// <param name="coordinateSystemView"></param>
		/// <param name="definition"></param>
		public _HorizontalRadialAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition)
			: base(coordinateSystemView, definition)
		{
		}

		/// <summary>
		/// createIdentityContent
		/// </summary>
		/// <returns></returns>
		protected override string _createIdentityContent()
		{
			// Under a cartesian owner, the identity hashes "horizontal" plus this axis's index
			// among the owner's horizontal axis views, so two horizontal axes get different
			// identities; other owners use the base identity.
			if (_ownerView is ICartesianCoordinateSystemView)
			{
				var index = (_ownerView as ICartesianCoordinateSystemView)._getHorizontalAxisViews().indexOf(this as IAxisView).toString();
				return _Util.HashCode("horizontal" + index);
			}
			return base._createIdentityContent();
		}

		/// <summary>
		/// createCategoryValueViews
		/// </summary>
		/// <param name="scale"></param>
		/// <returns></returns>
		protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
		{
			var categoryValueViews = new List<ICategoryValueView>();

			double startAngle = _startAngle();

			double range = scale.niceMax() - scale.niceMin();

			// A zero or negative nice range, for example when niceMin equals niceMax, falls back
			// to the tick count; with no ticks at all, an empty list is returned.
			if (range <= 0)
			{
				if (scale._dataTicks().Count <= 0)
				{
					return categoryValueViews;
				}

				range = scale._dataTicks().Count;
			}

			// The ring thickness, `_radius` minus the `_innerRadius` fraction of it, is split
			// evenly: `_radius` 100, `_innerRadius` 0.2 and range 4 give (100 - 20) / 4 = 20 per
			// band.
			double bandWidth = (_radius - _innerRadius * _radius) / range;

			foreach (var tick in scale._dataTicks())
			{
				var scaledValue = scale.value(tick);

				// Ticks the scale cannot map, or maps to NaN, get no view.
				if (!scaledValue.HasValue || double.IsNaN(scaledValue.Value))
				{
					continue;
				}

				var radiusValue = scaledValue.Value;

				var halfBand = bandWidth / 2;

				double outerRadius;

				// The band is centred on the tick's radius and clamped: radiusValue 95 with
				// halfBand 10 gives outer 105, clamped to 100, and inner 85.
				if ((radiusValue + halfBand) > _radius)
				{
					outerRadius = _radius;
				}
				else
				{
					outerRadius = radiusValue + halfBand;
				}

				double innerRadius;

				if ((radiusValue - halfBand) > 0)
				{
					innerRadius = radiusValue - halfBand;
				}
				else
				{
					innerRadius = 0;
				}

				var dataValue = _itemValue(tick);

				var pointViews = new List<IPointView>();

				// Collects only cartesian point views whose group x scale value equals this tick;
				// all other point views are ignored.
				ITraverseViewCallBack<IPointView, ITraverseContext> callBack = (pointView, traverseContext) =>
				{
					if (!(pointView is ICartesianPointView))
					{
						return;
					}

					var cartesianPointView = pointView as ICartesianPointView;

					var xValue = cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView);

					if (xValue != tick)
					{
						return;
					}

					pointViews.push(pointView);
				};

				// With no plot views, the category view gets an empty point list.
				var plotViews = _getCoordinateSystemView()._getPlotViews();

				if (plotViews != null)
				{
					foreach (IPlotView plotView in plotViews)
					{
						plotView._traversePointView(callBack, null);
					}
				}

				var shape = new _DonutShape(
				new Point(_cx, _cy),
				outerRadius,
				innerRadius,
				startAngle,
				_sweep);

				var categoryValueView = new _HorizontalRadialCategoryValueView(dataValue, this, pointViews, shape, radiusValue);

				// The tick is stored so that `_layoutCategoryValueView` can rescale it later.
				categoryValueView._setTick(tick);

				categoryValueViews.push(categoryValueView);
			}

			return categoryValueViews;
		}

		/// <summary>
		/// layoutCategoryValueView
		/// </summary>
		protected override void _layoutCategoryValueView()
		{
			if (___categoryValueViews == null)
			{
				return;
			}

			if (___categoryValueViews.Count <= 0)
			{
				return;
			}

			var scaleModel = _scaleModel;

			double startAngle = _startAngle();

			// Here the band width divides by the number of existing views, not by the scale range
			// used when the views were created.
			double bandWidth = (_radius - _innerRadius * _radius) / ___categoryValueViews.Count;

			foreach (var categoryValueView in ___categoryValueViews)
			{
				var scaledValue = scaleModel._value(categoryValueView._getTick());

				// Views whose tick no longer scales are skipped and get no new shape in this pass.
				if (!scaledValue.HasValue || double.IsNaN(scaledValue.Value))
				{
					continue;
				}

				double radiusValue = (double)scaledValue.Value;

				double halfBand = bandWidth / 2;

				double outerRadius;

				if ((radiusValue + halfBand) > _radius)
				{
					outerRadius = _radius;
				}
				else
				{
					outerRadius = radiusValue + halfBand;
				}

				double innerRadius;

				if ((radiusValue - halfBand) > 0)
				{
					innerRadius = radiusValue - halfBand;
				}
				else
				{
					innerRadius = 0;
				}

				var shape = new _DonutShape(
				new Point(_cx, _cy),
				outerRadius,
				innerRadius,
				startAngle,
				_sweep);

				categoryValueView._layout(shape);
			}
		}
	}
}
