/*
 * Fits a functional trendline to this overlay slice's data and turns it into a polyline on a
 * cartesian plot. initialize runs the fit. Sorted data x values where the function is defined are
 * mapped to y values, widened to each group's x range and by the forecast periods, then densified
 * into XValues and YValues. _layoutContent re-interpolates those values against the group view and
 * builds the shape that _drawView strokes, _hitTest checks and _afterRender labels. If initialize
 * leaves _function null, no shape is built and drawing, hit testing and labels do nothing.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianFunctionalTrendlineOverlayItemView : _CartesianTrendlineOverlayItemView
	{
		/// <summary>
		/// Built in _layoutContent and stays null until then, which HasDrawableShape checks.
		/// </summary>
		private IPolylineShape _shape;
		private readonly _FunctionalTrendline _trendline;
		private readonly GrapeCity.DataVisualization.Options.ITrendlineForecastOption _forecast;
		/// <summary>
		/// Null until a fit gives a function; layout and labels test this field to decide whether
		/// to do anything.
		/// </summary>
		private IFunction _function;
		/// <summary>
		/// Taken from the trendline after a successful fit; a null value suppresses the whole label
		/// view.
		/// </summary>
		private _RSquare _rSquare;
		
		public _CartesianFunctionalTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, _FunctionalTrendline trendLine, GrapeCity.DataVisualization.Options.ITrendlineForecastOption forecast) : base(overlayView, overlayGroupView, slice)
		{
			this._trendline = trendLine;
			this._forecast = forecast;
		}
		
		public override void initialize()
		{
			base.initialize();
			_prepareTrendline();
		}
		
		/// <summary>
		/// Returns early, leaving XValues and YValues unset, when there is no trendline, no
		/// extracted data, the fit yields no function, or the function has no value at any data x.
		/// </summary>
		public void _prepareTrendline()
		{
			_FunctionalTrendline trendline = this._trendline;
			if (trendline == null)
			{
				return;
			}
			IXyPoints data = _extractData(_slice());
			if (data == null)
			{
				return;
			}
			trendline._fit(data.xs, data.ys);
			_function = trendline._getFunction();
			if (_function == null)
			{
				return;
			}
			// A missing x becomes 0 rather than being dropped, so a null x takes part as x = 0.
			List<double> xs = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, double?>(data.xs, (double? value) => value.HasValue ? value.Value : 0d);
			_rSquare = trendline._getRSquare();
			// The ascending sort makes the first and last entries the smallest and largest x,
			// which ExtendToAxisRange and ApplyForecast read as the line's ends.
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<double>(xs, (double x1, double x2) => x1 - x2);
			// Data x values where the function gives no value are dropped before the y mapping.
			xs.RemoveAll((double x) => !_function.Evaluate(x).HasValue);
			// Both extension steps read xs[0], so an empty list has to stop here.
			if (xs.Count == 0)
			{
				return;
			}
			// EvaluateFunction reads the value without a check and depends on the RemoveAll above
			// having kept only x values with a result.
			List<double> ys = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, double>(xs, EvaluateFunction);
			// Axis extension runs first, so forecast periods are measured from the widened ends.
			// For example, with data x from 2 to 8, a linear axis from 0 to 10 and backwardPeriod
			// 1, the line starts at x = -1.
			ExtendToAxisRange(_function, xs, ys);
			ApplyForecast(_function, xs, ys);
			// The x axis log base is passed when the axis is logarithmic and null otherwise.
			FunctionalSimpleInterpolator interpolator = new FunctionalSimpleInterpolator(_function, 50d, GetXAxisLogBase());
			IPolyline polyline = interpolator.interpolate(xs, ys);
			XValues = polyline.InterpolatedXs;
			YValues = polyline.InterpolatedYs;
		}
		
		/// <summary>
		/// Each group's x dimension can only widen the line. Each group is compared with ends
		/// already widened by earlier groups. A linear dimension gives its min and max, and an
		/// ordinal one gives its index base and count. Other dimension kinds add nothing.
		/// </summary>
		private void ExtendToAxisRange(IFunction function, List<double> xs, List<double> ys)
		{
			foreach (ICartesianGroupDataModel group in _cartesianTrendlineOverlayView()._getCartesianPlotView()._getCartesianPlotDataModel()._groups())
			{
				IDimension dimension = group.X();
				double? min = null;
				double? max = null;
				if (dimension is ILinearDimension)
				{
					ILinearDimension linear = dimension as ILinearDimension;
					min = linear._min();
					max = linear._max();
				}
				else if (dimension is IOrdinalDimension)
				{
					IOrdinalDimension ordinal = dimension as IOrdinalDimension;
					min = ordinal._indexBase();
					max = ordinal._count();
				}
				// A point is prepended only when the function has a value there, so the ends stay
				// in ascending order.
				if (min.HasValue && min.Value < GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(xs, 0))
				{
					IPoint point = GetPoint(function, min.Value);
					if (point != null)
					{
						GrapeCity.DataVisualization.TypeScript.ArrayExtension.unshift<double>(xs, new double[] {point.x});
						GrapeCity.DataVisualization.TypeScript.ArrayExtension.unshift<double>(ys, new double[] {point.y});
					}
				}
				if (max.HasValue && max.Value > GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(xs, xs.Count - 1))
				{
					IPoint point = GetPoint(function, max.Value);
					if (point != null)
					{
						GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xs, new double[] {point.x});
						GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ys, new double[] {point.y});
					}
				}
			}
		}
		
		/// <summary>
		/// Adds one point backwardPeriod before the first x and one forwardPeriod after the last x.
		/// A point is skipped where the function gives no value.
		/// </summary>
		private void ApplyForecast(IFunction function, List<double> xs, List<double> ys)
		{
			double backwardX = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(xs, 0) - this._forecast.backwardPeriod;
			double forwardX = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(xs, xs.Count - 1) + this._forecast.forwardPeriod;
			IPoint point = GetPoint(function, backwardX);
			if (point != null)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.unshift<double>(xs, new double[] {point.x});
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.unshift<double>(ys, new double[] {point.y});
			}
			point = GetPoint(function, forwardX);
			if (point != null)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(xs, new double[] {point.x});
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<double>(ys, new double[] {point.y});
			}
		}
		
		/// <summary>
		/// Logarithmic and power functions get x clamped to at least 0.01. A request at x = -1
		/// therefore returns the point (0.01, f(0.01)). It returns null when the function has no
		/// value at x.
		/// </summary>
		private IPoint GetPoint(IFunction function, double x)
		{
			if (function is _Logarithmic || function is _Power)
			{
				double minX = 0.01;
				x = GrapeCity.DataVisualization.TypeScript.Math.Max(x, minX);
			}
			double? y = function.Evaluate(x);
			if (y.HasValue)
			{
				return new Point(x, y.Value);
			}
			return null;
		}
		
		/// <summary>
		/// Overwrites XValues and YValues with points interpolated against the group view at the
		/// option's density, then builds the shape from those same points.
		/// </summary>
		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			if (_function != null)
			{
				CartesianFunctionalPointInterpolator interpolator = new CartesianFunctionalPointInterpolator(_function, _overlayGroupView._getCartesianGroupView(), _cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.density);
				IPolyline polyline = interpolator.interpolate(XValues, YValues);
				XValues = polyline.InterpolatedXs;
				YValues = polyline.InterpolatedYs;
				this._shape = _CartesianTrendlineVisualizer._visualize(_overlayGroupView._getCartesianGroupView(), polyline.InterpolatedXs, polyline.InterpolatedYs);
			}
		}
		
		protected override void _drawView(IRender render, IRenderContext context)
		{
			if (!HasDrawableShape())
			{
				return;
			}
			// The shape's points are split into separate x and y lists for drawLines.
			List<double> xs = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, IPoint>(_ShapeUtil._getShapePoints(this._shape), (point) => point.x);
			List<double> ys = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, IPoint>(_ShapeUtil._getShapePoints(this._shape), (point) => point.y);
			render.drawLines(xs, ys, null, null);
		}
		
		/// <summary>
		/// Attachments resolve against the plot coordinates of this overlay's cartesian group view.
		/// </summary>
		public AttachmentAgentManager _getAttachmentAgentManager()
		{
			return new AttachmentAgentManager(new AttachmentAgent[] {new _CartesianPlotCoordinatePointAttachmentAgent(_overlayGroupView._getCartesianGroupView())});
		}
		
		/// <summary>
		/// Labels are drawn after the line and are placed from the shape points plus the
		/// interpolated values.
		/// </summary>
		protected override void _afterRender(IRender render, IRenderContext context)
		{
			if (!HasDrawableShape())
			{
				return;
			}
			IExpressionsLabelView labelView = CreateExpressionsLabelView();
			if (labelView != null)
			{
				labelView._layout(render, _ShapeUtil._getShapePoints(this._shape), XValues, YValues);
				labelView._render(render, context);
			}
		}
		
		/// <summary>
		/// The equation comes first and R² second, each only if its text option is on. A plugin
		/// view from the built-in collection is used when it returns one, and otherwise the default
		/// label view is used. Both may receive an empty expression list.
		/// </summary>
		private IExpressionsLabelView CreateExpressionsLabelView()
		{
			if (_function == null || _rSquare == null)
			{
				return null;
			}
			List<Expression> expressions = new List<Expression>();
			if (_cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text.equation)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<Expression>(expressions, new Expression[] {_function.expression()});
			}
			if (_cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text.rSquaredValue)
			{
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<Expression>(expressions, new Expression[] {_rSquare.expression()});
			}
			GrapeCity.DataVisualization.Options.ITrendlineTextOption textOption = _cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text;
			List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = _ownerView._getCartesianPlotView()._getDefinition()._plotConfigOption.plugins;
			PluginCollection all = _ownerView._getCartesianPlotView()._getDefinition()._pluginCollection;
			IExpressionsLabelView pluginView = _BuildInOverlayTrendlineExpressionPluginCollection._defaultBuildInOverlayTrendlineExpressionPlugins()._overlayTrendlineExpression(this, expressions, textOption, plugins, all);
			if (pluginView != null)
			{
				return pluginView;
			}
			return new _ExpressionsLabelView(this, expressions, textOption);
		}
		
		private System.Nullable<double> GetXAxisLogBase()
		{
			IAxisView xAxisView = _overlayGroupView._getCartesianGroupView()._xAxisView();
			if (_CartesianLogAxisSupport._isLogAxis(xAxisView))
			{
				return _CartesianLogAxisSupport._getLogBase(xAxisView);
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// A line needs at least two points; fewer points means nothing is drawn, labelled or hit.
		/// </summary>
		private bool HasDrawableShape()
		{
			if (this._shape == null)
			{
				return false;
			}
			return _ShapeUtil._getShapePoints(this._shape).Count > 1;
		}
		
		/// <summary>
		/// A hit needs a matching z level, a drawable shape and the point on the stroke. A supplied
		/// prediction can still reject the result, and then the method returns null.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (_zLevel != currentZLevel)
			{
				return null;
			}
			if (!HasDrawableShape())
			{
				return null;
			}
			if (!_ShapeUtil._shapeStrokeContainsPoint(this._shape, point))
			{
				return null;
			}
			HitTestResult result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Series, null);
			if (prediction == null || prediction.predicate(result))
			{
				return result;
			}
			return null;
		}
		
		/// <summary>
		/// Throws if the function has no value at x, so callers must pass only x values that
		/// survived the RemoveAll filter.
		/// </summary>
		private double EvaluateFunction(double x)
		{
			System.Nullable<double> y = _function.Evaluate(x);
			return (double)y.Value;
		}
	}
}
