/*
 * Builds trendline overlays for stock plots (high, low, open, close data) on top of the generic
 * Cartesian trendline view. Each group's data is split into slices by a stock-specific slicer. A
 * slice gets an item view only if it passes the value-field filter and has at least one point; the
 * option's type string picks the view kind, and the same option configures the trendline
 * calculator it receives. Labels come from the option's label template, evaluated against a stock
 * label proxy, and finished item views are appended to the inherited item-view list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Overrides the slicing, filtering, item-creation and labelling hooks of the Cartesian
    /// trendline view; the constructor only forwards its arguments to the base.
    /// </summary>
    public class _StockTrendlineOverlayView
        : _CartesianTrendlineOverlayView
    {
        public _StockTrendlineOverlayView(
            ICartesianPlotView ownerView,
            ITrendlineDefinition definition
        ) : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Palette colour applies only when no explicit stroke is set and a label template exists.
        /// For example, a stroke with any label gives false, and no stroke with a null label also
        /// gives false.
        /// </summary>
        protected override bool _shouldApplyColorFromPalette()
        {
            var option = _definition._option;
            if (option.style != null && option.style.stroke != null)
            {
                return false;
            }
            return option.label != null;
        }

        protected override List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
        {
            // Slices the owning group's Cartesian data at group detail level using the stock
            // slicer.
            return new _StockOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), DetailLevel.Group, true);
        }

        /// <summary>
        /// Adds at most one item view per slice to _itemViews. Nothing is added for a slice the
        /// filter rejects, a slice with no points, or an unrecognised trendline type.
        /// </summary>
        protected override void _createOverlayItemView(_CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView)
        {
            ITrendlineCartesianOverlayItemView itemView;
            // The group's y value definition lets the filter see which stock fields are actually
            // defined.
            var valueDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (_valueFieldFilter(slice, valueDefinition))
            {
                // An empty slice has no points to fit, so no view is built for it.
                if (slice._pointViews().Count <= 0)
                {
                    return;
                }
                itemView = _createItemView(this, overlayGroupView, slice, _trendlineOverlayDefinition()._option);
                // A null result means option.type matched none of the cases in _createItemView.
                if (itemView == null)
                {
                    return;
                }
                // The label is set before the view is stored and is null when no template is
                // configured.
                itemView._setLabel(_generateLabel(slice));
                ArrayExtension.push<ICartesianOverlayItemView>(_itemViews(), new ICartesianOverlayItemView[] { itemView });
            }
        }

        /// <summary>
        /// Maps option.type to a view kind. The six fitted kinds (linear, power, exponential,
        /// logarithmic, polynomial, Fourier) use the functional view and also pass the option's
        /// forecast. The five moving kinds (simple, annual total, cumulative, weighted,
        /// exponential) use the discrete-point view. Each case casts with 'as', so the option
        /// object must implement the interface that matches its type string.
        /// </summary>
        private ITrendlineCartesianOverlayItemView _createItemView(_StockTrendlineOverlayView ownerView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, ITrendlineOverlayOption option)
        {
            switch (option.type)
            {
                case "LinearTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as ILinearTrendlineOverlayOption),
                        (option as ILinearTrendlineOverlayOption).forecast);
                case "MovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as ISimpleMovingAverageTrendlineOverlayOption));
                case "MovingAnnualTotalTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IMovingAnnualTotalTrendlineOverlayOption));
                case "CumulativeMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as ICumulativeMovingAverageTrendlineOverlayOption));
                case "WeightedMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IWeightedMovingAverageTrendlineOverlayOption));
                case "ExponentialMovingAverageTrendline":
                    return new _StockDiscretePointTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IExponentialMovingAverageTrendlineOverlayOption));
                case "PowerTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IPowerTrendlineOverlayOption),
                        (option as IPowerTrendlineOverlayOption).forecast);
                case "ExponentialTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IExponentialTrendlineOverlayOption),
                        (option as IExponentialTrendlineOverlayOption).forecast);
                case "LogarithmicTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as ILogarithmicTrendlineOverlayOption),
                        (option as ILogarithmicTrendlineOverlayOption).forecast);
                case "PolynomialTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IPolynomialTrendlineOverlayOption),
                        (option as IPolynomialTrendlineOverlayOption).forecast);
                case "FourierTrendline":
                    return new _StockFunctionalTrendlineOverlayItemView(ownerView, overlayGroupView, slice,
                        _createTrendline(option as IFourierTrendlineOverlayOption),
                        (option as IFourierTrendlineOverlayOption).forecast);
            }
            // An unknown or null type string yields null, which the caller treats as no view.
            return null;
        }

        /// <summary>
        /// The overloads below are chosen at compile time from each case's cast interface, and each
        /// passes on only the option properties its calculator constructor takes, such as period
        /// for the moving-window kinds.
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

        private _FourierTrendline _createTrendline(IFourierTrendlineOverlayOption option)
        {
            // The order value is converted to double for the Fourier constructor.
            return new _FourierTrendline((double)option.order, null);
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
        /// Decides whether a slice's value field gets a trendline, with checks applied in order. A
        /// null field is rejected, and an explicit option.field list overrides every later check. A
        /// name without a dash must be one of the stock fields defined on an HLOC value definition,
        /// while a name containing a dash is accepted outright. For example, with no field list and
        /// only high and low defined, "close" is rejected and "high" is kept.
        /// </summary>
        protected override bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition)
        {
            var field = slice._valueField();
            var option = _definition._option;

            if (field == null)
            {
                return false;
            }

            // With a field list present only membership counts, so even a dashed name missing from
            // the list is rejected.
            if (option.field != null)
            {
                return ArrayExtension.indexOf<string>(option.field, field) >= 0;
            }

            if (!_containsDash(field))
            {
                // If the value definition is not an HLOC stock definition the cast gives null, and
                // every plain name is then rejected.
                var stockDefinition = valueDefinition as IHlocStockValueEncodingDefinition;
                return stockDefinition != null && ArrayExtension.indexOf<string>(_getStockFields(stockDefinition), field) >= 0;
            }

            return true;
        }

        /// <summary>
        /// Tests for a literal hyphen anywhere in the string using a flagless regular expression;
        /// the value is already known to be non-null at the only call site.
        /// </summary>
        private bool _containsDash(string value)
        {
            if (new RegExp("-", "").test(value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fields are added in the order high, low, open, close, and only when their definition
        /// exists.
        /// </summary>
        private List<string> _getStockFields(IHlocStockValueEncodingDefinition valueDefinition)
        {
            var field = new List<string>();
            if (valueDefinition._highFieldDefinition != null)
            {
                ArrayExtension.push<string>(field, new string[] { "high" });
            }
            if (valueDefinition._lowFieldDefinition != null)
            {
                ArrayExtension.push<string>(field, new string[] { "low" });
            }
            if (valueDefinition._openFieldDefinition != null)
            {
                ArrayExtension.push<string>(field, new string[] { "open" });
            }
            if (valueDefinition._closeFieldDefinition != null)
            {
                ArrayExtension.push<string>(field, new string[] { "close" });
            }
            return field;
        }

        /// <summary>
        /// Returns null when no template exists. Otherwise it parses the template with the default
        /// syntax engine and evaluates it against a proxy holding this view, the slice's value
        /// field and the owner's string formatting, together with the plot's plugin options and
        /// plugin collection.
        /// </summary>
        protected override string _generateLabel(_CartesianOverlayDataSlice slice)
        {
            var template = _definition._option.label;
            if (template == null)
            {
                return null;
            }
            // The shared default engine both parses and evaluates, so the parsed syntax and the
            // evaluation use the same rules.
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var syntax = engine.parse(template);
            var proxy = new _StockTrendlineLabelTextProxy(
                this,
                slice._valueField(),
                _ownerView._stringFormatting());
            var plugins = _ownerView._getDefinition()._plotConfigOption.plugins;
            var result = engine.evaluate(
                syntax,
                proxy,
                plugins,
                _ownerView._getDefinition()._pluginCollection
            );

            var lines = _toLines(result);
            // When _toLines yields null, the unevaluated template string itself becomes the label.
            if (lines == null)
            {
                return template;
            }
            // Lines are joined with no separator; for example, ["Close", ": 12"] gives "Close:
            // 12".
            return ArrayExtension.join<string>(lines, "");
        }
    }
}
