/*
 * Draws trendlines over stock (high/low/open/close) chart series. Group data is cut into slices,
 * and each slice passes through _createOverlayItemView. There the value-field filter decides
 * whether the slice's field qualifies, slices with no points are dropped, and an item view is
 * built from the option's type string. Fitted curves get a functional item view that carries the
 * option's forecast, while moving-average kinds get a discrete-point item view. Each view then
 * receives a label evaluated from the option's template, and palette colour is used only for
 * labelled trendlines without an explicit stroke.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <see cref="ICartesianOverlayView"/> implementation draw trendline.
    /// </summary>
    public class _StockTrendlineOverlayView : _CartesianTrendlineOverlayView
    {
        /// <summary>
        /// Create instance of <see cref="_StockTrendlineOverlayView"/>.
        /// </summary>
        public _StockTrendlineOverlayView(ICartesianPlotView ownerView, ITrendlineDefinition definition) : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Check if we should apply color from color palette.
        /// </summary>
        protected override bool _shouldApplyColorFromPalette()
        {
            ITrendlineOverlayOption option = _definition._option;

            // An explicit stroke colour takes precedence, so the palette must not overwrite it.
            if (option.style != null && option.style.stroke != null)
            {
                return false;
            }

            // With no label template the palette colour is not applied either, so only a labelled
            // trendline without a stroke reaches true.
            if (option.label == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Slice data.
        /// </summary>
        protected override List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
        {
            // Slicing is done at group detail level, and each returned slice yields at most one
            // item view in _createOverlayItemView.
            return new _StockOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), DetailLevel.Group, true);
        }

        /// <summary>
        /// Create overlay item view using overlay definition.
        /// </summary>
        protected override void _createOverlayItemView(_CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView)
        {
            // The Y value definition is taken from the group's data model so the filter can check
            // which high/low/open/close fields are actually defined.
            IValueEncodingDefinition valueDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition(); ;
            // The filter runs first, so a slice for an ineligible field is skipped before its
            // points are even examined.
            if (!_valueFieldFilter(slice, valueDefinition))
            {
                return;
            }

            // A slice without point views produces no trendline, so no fit is attempted on zero
            // points.
            if (slice._pointViews().Count <= 0)
            {
                return;
            }

            // This resolves to the private overload that dispatches on the option type, which
            // returns null for a type it does not recognise.
            ITrendlineCartesianOverlayItemView overlayItemView = _createOverlayItemView(overlayGroupView, slice, _trendlineOverlayDefinition()._option);

            if (overlayItemView == null)
            {
                return;
            }

            // The label is set before the view is pushed, so every stored view already carries its
            // evaluated text, or null when no template exists.
            overlayItemView._setLabel(_generateLabel(slice));

            _itemViews().push(overlayItemView);
        }

        private ITrendlineCartesianOverlayItemView _createOverlayItemView(ICartesianOverlayGroupView owner, _CartesianOverlayDataSlice slice, ITrendlineOverlayOption option)
        {
            // The type string picks both the trendline model and the view kind. For example,
            // "LinearTrendline" becomes a _LinearTrendline built with the option's intercept,
            // wrapped in a functional view with the option's forecast. "MovingAverageTrendline"
            // becomes a SimpleMovingAverageTrendline built with the option's period, wrapped in a
            // discrete-point view with no forecast.
            switch (option.type)
            {
                case "FourierTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IFourierTrendlineOverlayOption), (option as IFourierTrendlineOverlayOption).forecast);
                case "PolynomialTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IPolynomialTrendlineOverlayOption), (option as IPolynomialTrendlineOverlayOption).forecast);
                case "ExponentialTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IExponentialTrendlineOverlayOption), (option as IExponentialTrendlineOverlayOption).forecast);
                case "LogarithmicTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as ILogarithmicTrendlineOverlayOption), (option as ILogarithmicTrendlineOverlayOption).forecast);
                case "LinearTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as ILinearTrendlineOverlayOption), (option as ILinearTrendlineOverlayOption).forecast);
                case "PowerTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IPowerTrendlineOverlayOption), (option as IPowerTrendlineOverlayOption).forecast);
                case "MovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as ISimpleMovingAverageTrendlineOverlayOption));
                case "ExponentialMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IExponentialMovingAverageTrendlineOverlayOption));
                case "WeightedMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IWeightedMovingAverageTrendlineOverlayOption));
                case "MovingAnnualTotalTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as IMovingAnnualTotalTrendlineOverlayOption));
                case "CumulativeMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(this, owner, slice, this._createTrendline(option as ICumulativeMovingAverageTrendlineOverlayOption));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each overload below maps one option interface to its trendline model, and overload
        /// resolution picks one by the cast in the switch above.
        /// </summary>
        private MovingAnnualTotalTrendline _createTrendline(IMovingAnnualTotalTrendlineOverlayOption option)
        {
            return new MovingAnnualTotalTrendline(option.period);
        }

        private CumulativeMovingAverageTrendline _createTrendline(ICumulativeMovingAverageTrendlineOverlayOption option)
        {
            return new CumulativeMovingAverageTrendline(option.period);
        }

        private SimpleMovingAverageTrendline _createTrendline(ISimpleMovingAverageTrendlineOverlayOption option)
        {
            return new SimpleMovingAverageTrendline(option.period);
        }

        private WeightedMovingAverageTrendline _createTrendline(IWeightedMovingAverageTrendlineOverlayOption option)
        {
            return new WeightedMovingAverageTrendline(option.period);
        }

        /// <summary>
        /// No setting from the option is passed here, unlike the other moving-average overloads,
        /// which all pass period.
        /// </summary>
        private ExponentialMovingAverageTrendline _createTrendline(IExponentialMovingAverageTrendlineOverlayOption option)
        {
            return new ExponentialMovingAverageTrendline();
        }

        private _PowerTrendline _createTrendline(IPowerTrendlineOverlayOption option)
        {
            return new _PowerTrendline();
        }

        private _ExponentialTrendline _createTrendline(IExponentialTrendlineOverlayOption option)
        {
            return new _ExponentialTrendline(option.intercept);
        }

        private _LinearTrendline _createTrendline(ILinearTrendlineOverlayOption option)
        {
            return new _LinearTrendline(option.intercept);
        }

        /// <summary>
        /// Only the order comes from the option; the second constructor argument is given as null.
        /// </summary>
        private _FourierTrendline _createTrendline(IFourierTrendlineOverlayOption option)
        {
            return new _FourierTrendline(option.order, null);
        }

        private _PolynomialTrendline _createTrendline(IPolynomialTrendlineOverlayOption option)
        {
            return new _PolynomialTrendline(option.order, option.intercept);
        }

        private _LogarithmicTrendline _createTrendline(ILogarithmicTrendlineOverlayOption option)
        {
            return new _LogarithmicTrendline();
        }

        /// <summary>
        /// Filter value field.
        /// </summary>
        protected override bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition)
        {
            // A slice with no value field is rejected outright.
            string valueField = slice._valueField();
            var trendlineOption = _definition._option;

            if (valueField == null)
            {
                return false;
            }

            // An explicit field list overrides every other rule. For example, with field ["close"]
            // a slice for "high" gives indexOf -1 and is rejected.
            if (trendlineOption.field != null)
            {
                return trendlineOption.field.indexOf(valueField) >= 0;
            }

            // A plain field is accepted only when the value definition is a high/low/open/close
            // definition that defines that field. With any other definition type it is rejected.
            if (!IsRangeField(valueField))
            {
                var stockOption = (valueDefinition as IHlocStockValueEncodingDefinition);
                if (stockOption == null)
                {
                    return false;
                }
                var availableFields = _FiledsFromHlocOption(stockOption);

                return availableFields.indexOf(valueField) >= 0;
            }

            // Range fields are accepted without checking the value definition.
            return true;
        }

        private bool IsRangeField(string field)
        {
            // Any hyphen anywhere in the name marks it as a range field, so "a-b" gives true and
            // "close" gives false.
            if (new RegExp("-", "").test(field))
            {
                return true;
            }

            return false;
        }

        private List<string> _FiledsFromHlocOption(IHlocStockValueEncodingDefinition definition)
        {
            // Names are added in the order high, low, open, close, and only for field definitions
            // that are present. With just high and close defined, the result is ["high", "close"].
            List<string> result = new List<string>();
            if (definition._highFieldDefinition != null) {
                result.push("high");
            }

            if (definition._lowFieldDefinition != null)
            {
                result.push("low");
            }

            if (definition._openFieldDefinition != null)
            {
                result.push("open");
            }

            if (definition._closeFieldDefinition != null)
            {
                result.push("close");
            }

            return result;
        }

        /// <summary>
        /// Generate text by syntax engine.
        /// </summary>
        protected override string _generateLabel(_CartesianOverlayDataSlice slice)
        {
            // The same label option drives _shouldApplyColorFromPalette, so an unlabelled
            // trendline gets neither text nor palette colour.
            string text = _definition._option.label;

            if (text == null)
            {
                return null;
            }

            // The default engine parses the template once per call, and then evaluates it against
            // the proxy.
            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();

            ITemplateSyntaxExpression expression = engine.parse(text);

            // The proxy exposes this view, the slice's value field and the owner's string
            // formatting to the template's expressions.
            _StockTrendlineLabelTextProxy proxy = new _StockTrendlineLabelTextProxy(this, slice._valueField(), _ownerView._stringFormatting());

            List<IConfigPluginOption> plugins = _ownerView._getDefinition()._plotConfigOption.plugins;

            // Plugins from the plot configuration and the definition's plugin collection are both
            // handed to evaluation, so templates can use them.
            string evaluateText = engine.evaluate(expression, proxy, plugins, _ownerView._getDefinition()._pluginCollection);

            var lines = _toLines(evaluateText);

            // When the evaluated text yields no lines, the raw unevaluated template text is
            // returned instead.
            if (lines == null)
            {
                return text;
            }

            // Lines are joined with an empty separator, so multi-line results collapse into a
            // single string.
            return lines.join("");
        }
    }
}
