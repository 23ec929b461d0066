/*
 * Fits a functional trendline to one overlay data slice and turns it into a drawable polyline,
 * with hit testing and an optional equation and R² label. initialize runs the fit once: the
 * slice's xs and ys go to the trendline, and its function predicts y for the sorted xs. Forecast
 * and fitted extension points are then added, and a simple interpolator densifies the result into
 * ___xs and ___ys. At layout, a point interpolator tied to the group view refines those arrays
 * again, and the visualizer builds the polyline shape that drawing, labelling and hit testing all
 * read. Nothing is drawn or hit until _func and _polylineShape are both set.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    
    public class _CartesianFunctionalTrendlineOverlayItemView : _CartesianTrendlineOverlayItemView
    {
        /// <summary>
        /// Built in _layoutContent and left null when no function was fitted; _showTrendline treats
        /// null as hidden.
        /// </summary>
        private IPolylineShape _polylineShape;
        
        private readonly _FunctionalTrendline _trendLine;
        
        private readonly ITrendlineForecastOption _forecastOption;
        
        /// <summary>
        /// Stays null when there is no trendline, no extracted data or no fitted function, which
        /// disables layout, the label and drawing.
        /// </summary>
        private IFunction _func;
        
        /// <summary>
        /// R² from the same fit; the label view is skipped while this is null.
        /// </summary>
        private _RSquare _rSquare;
        
        public _CartesianFunctionalTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, _FunctionalTrendline trendLine, ITrendlineForecastOption forecast) : 
                base(overlayView, overlayGroupView, slice)
        {
            this._trendLine = trendLine;
            this._forecastOption = forecast;
        }
        
        public override void initialize()
        {
            base.initialize();
            this._prepareTrendline();
        }
        
        /// <summary>
        /// Each early return leaves _func unset, so every later stage quietly does nothing.
        /// </summary>
        public void _prepareTrendline()
        {
            if (this._trendLine == null)
            {
                return;
            }
            
            IXyPoints data = this._extractData(this._slice());
            if (data == null)
            {
                return;
            }
            
            List<double?> x = data.xs;
            List<double?> y = data.ys;
            this._trendLine._fit(x, y);
            this._func = this._trendLine._getFunction();
            if (this._func == null)
            {
                return;
            }
            
            // Null x values become 0 before sorting; for example, xs [3, null, 1] become [0, 1,
            // 3].
            List<double> z = x.map(v => v ?? 0);
            this._rSquare = this._trendLine._getRSquare();
            // Sorting comes before prediction so that xs and predictions stay paired by index, and
            // the helpers below can treat index 0 and the last index as the smallest and largest
            // x.
            z.sort((a, b) => a - b);
            // The plotted y values are predictions from the fitted function, not the observed ys,
            // which were only used for the fit.
            List<double> predictions = z.map(this._predictY);
            // Forecast points first stretch the line to the axis bounds, and fitted points then
            // extend from those new ends. For example, data xs 2..8 on a linear axis from 0 to 10,
            // with backwardPeriod 1 and forwardPeriod 2, end up as -1, 0, 2..8, 10, 12.
            this._appendForecastPoints(this._func, z, predictions);
            this._appendFittedPoints(this._func, z, predictions);
            // _getLogBase returns null unless the x axis is logarithmic.
            FunctionalSimpleInterpolator interpolator = new FunctionalSimpleInterpolator(this._func, 50d, this._getLogBase());
            IPolyline p = interpolator.interpolate(z, predictions);
            this.___xs = p._xs;
            this.___ys = p._ys;
        }
        
        /// <summary>
        /// Linear dimensions give their min and max as bounds, and ordinal dimensions give their
        /// index base and count; other dimension kinds are skipped. Each group is compared with the
        /// current ends, so a later group adds a point only if it lies further out, which keeps xs
        /// sorted.
        /// </summary>
        private void _appendForecastPoints(IFunction func, List<double> xs, List<double> ys)
        {
            ICartesianPlotDataModel plotData = this._cartesianTrendlineOverlayView()._getCartesianPlotView()._getCartesianPlotDataModel();
            foreach (ICartesianGroupDataModel g in plotData._groups())
            {
                IDimension a = g._x();
                double? indexBase = default(double?);
                double? count = default(double?);
                if (a is ILinearDimension)
                {
                    ILinearDimension l = a as ILinearDimension;
                    indexBase = l._min();
                    count = l._max();
                }
                else if (a is IOrdinalDimension)
                {
                    IOrdinalDimension o = a as IOrdinalDimension;
                    indexBase = o._indexBase();
                    count = o._count();
                }
                else
                {
                    continue;
                }
                
                if (indexBase.HasValue)
                {
                    double minValue = indexBase.Value;
                    // Prepending is only done for a bound below the current first x, so the list
                    // stays in ascending order.
                    if (minValue < xs.get(0))
                    {
                        IPoint forecastPoint = this._predict(func, minValue);
                        if (forecastPoint != null)
                        {
                            xs.unshift(forecastPoint.x);
                            ys.unshift(forecastPoint.y);
                        }
                    }
                }
                
                if (count.HasValue)
                {
                    double maxValue = count.Value;
                    if (maxValue > xs.get(xs.Count - 1))
                    {
                        IPoint forecastPoint = this._predict(func, maxValue);
                        if (forecastPoint != null)
                        {
                            xs.push(forecastPoint.x);
                            ys.push(forecastPoint.y);
                        }
                    }
                }
            }
        }
        
        private void _appendFittedPoints(IFunction func, List<double> xs, List<double> ys)
        {
            // The periods are in x units. With both set to zero, points are still appended at the
            // existing ends, which duplicates those x values.
            double first = xs.get(0) - this._forecastOption.backwardPeriod;
            double last = xs.get(xs.Count - 1) + this._forecastOption.forwardPeriod;
            IPoint pointBeforeFirst = this._predict(func, first);
            if (pointBeforeFirst != null)
            {
                xs.unshift(pointBeforeFirst.x);
                ys.unshift(pointBeforeFirst.y);
            }
            
            IPoint pointAfterLast = this._predict(func, last);
            if (pointAfterLast != null)
            {
                xs.push(pointAfterLast.x);
                ys.push(pointAfterLast.y);
            }
        }
        
        private IPoint _predict(IFunction func, double x)
        {
            // Logarithmic and power functions are undefined at x ≤ 0, so x is raised to at least
            // 0.01. For example, a backward point at -1 is placed at 0.01 instead.
            if (func is _Logarithmic || func is _Power)
            {
                x = System.Math.Max(x, 0.01);
            }
            
            // A null y drops that point instead of adding a gap or a bad value.
            double? y = func.y(x);
            if (!y.HasValue)
            {
                return null;
            }
             
            return new Point(x, y.Value);
        }
        
        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Reads ___xs and ___ys and then replaces them with the refined arrays, so each layout
            // pass starts from the previous pass's output.
            if (this._func != null)
            {
                CartesianFunctionalPointInterpolator p = new CartesianFunctionalPointInterpolator(this._func, this._overlayGroupView._getCartesianGroupView(), this._cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.density);
                IPolyline xyPolyline = p.interpolate(this.___xs, this.___ys);
                this.___xs = xyPolyline._xs;
                this.___ys = xyPolyline._ys;
                this._polylineShape = _CartesianTrendlineVisualizer._visualize(this._overlayGroupView._getCartesianGroupView(), xyPolyline._xs, xyPolyline._ys, null);
            }
        }
        
        protected override void _drawView(IRender render, IRenderContext context)
        {
            if (this._showTrendline())
            {
                // Draws the vertices of the shape stored at layout, so what is drawn reflects the
                // last layout.
                List<double> xs = _ShapeUtil._getShapePoints(this._polylineShape).map(p => p.x);
                List<double> ys = _ShapeUtil._getShapePoints(this._polylineShape).map(p => p.y);
                render.drawLines(xs, ys, null, null);
            }
        }
        
        public AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[]{new _CartesianPlotCoordinatePointAttachmentAgent(this._overlayGroupView._getCartesianGroupView())});
        }
        
        /// <summary>
        /// The label is handled after rendering. It is laid out against the drawn shape's points
        /// and the refined data arrays, and is skipped when the trendline is hidden.
        /// </summary>
        protected override void _afterRender(IRender render, IRenderContext context)
        {
            if (this._showTrendline())
            {
                IExpressionsLabelView label = this._getLabelView();
                if (label != null)
                {
                    label._layout(render, _ShapeUtil._getShapePoints(this._polylineShape), this.___xs, this.___ys);
                    label._render(render, context);
                }
            }
        }
        
        private IExpressionsLabelView _getLabelView()
        {
            // Without both values the label is omitted entirely, even if only the equation is
            // enabled.
            if (this._func == null || this._rSquare == null)
            {
                return null;
            }
            
            List<Expression> expressions = new List<Expression>();
            // Expressions go in a fixed order: the equation first, then R², each only when its
            // text option is on.
            if (this._cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text.equation)
            {
                expressions.push(this._func.expression());
            }
            
            if (this._cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text.rSquaredValue)
            {
                expressions.push(this._rSquare.expression());
            }
            
            ITrendlineTextOption textOption = this._cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.text;
            List<IConfigPluginOption> plugins = this._ownerView._getCartesianPlotView()._getDefinition()._plotConfigOption.plugins;
            PluginCollection pluginCollection = this._ownerView._getCartesianPlotView()._getDefinition()._pluginCollection;
            // A built-in plugin may supply the label view; a null result falls back to the default
            // _ExpressionsLabelView with the same expressions.
            IExpressionsLabelView label = _BuildInOverlayTrendlineExpressionPluginCollection._defaultBuildInOverlayTrendlineExpressionPlugins()._overlayTrendlineExpression(this, expressions, textOption, plugins, pluginCollection);
            if (label == null)
            {
                return new _ExpressionsLabelView(this, expressions, textOption);
            }
            
            return label;
        }
        
        private double? _getLogBase()
        {
            IAxisView cartesianAxisView = this._overlayGroupView._getCartesianGroupView()._xAxisView();
            if (_CartesianLogAxisSupport._isLogAxis(cartesianAxisView))
            {
                return _CartesianLogAxisSupport._getLogBase(cartesianAxisView);
            }
            
            return null;
        }
        
        /// <summary>
        /// At least two vertices are needed for a visible segment, so a single-point shape counts
        /// as hidden.
        /// </summary>
        private bool _showTrendline()
        {
            if (this._polylineShape != null)
            {
                return _ShapeUtil._getShapePoints(this._polylineShape).Count > 1;
            }
            
            return false;
        }
        
        /// <summary>
        /// Responds only at this view's own z level and only on the line's stroke. When a
        /// prediction is given, its predicate can reject the hit, and null is returned instead.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel == currentZLevel)
            {
                if (this._showTrendline())
                {
                    if (_ShapeUtil._shapeStrokeContainsPoint(this._polylineShape, point))
                    {
                        HitTestResult result = new HitTestResult(point, this, this, ElementType.Series, null);
                        if (prediction != null)
                        {
                            if (prediction.predicate(result))
                            {
                                return result;
                            }
                            
                            return null;
                        }
                        
                        return result;
                    }
                    
                    return null;
                }
                else
                {
                    return null;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Used as the mapper over the sorted xs. .Value expects the function to give a value at
        /// every data x.
        /// </summary>
        private double _predictY(double x)
        {
            double? predictedY = this._func.y(x);
            return predictedY.Value;
        }
    }
}
