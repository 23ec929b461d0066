/*
 * Builds trendline overlays for a cartesian plot. For each group view it slices the data by the
 * definition's detail level and drops slices that fail the owner-view, detail-key, value-field or
 * point-count checks. Each remaining slice gets one item view, with a trendline calculator chosen
 * from the option's type string and a label rendered from the option's template.
 * _buildOverlayItemViews fills the shared item-view list, and useData, _initializeStyle and
 * overlayItems then work on whatever that list holds. Range calculation is delegated to a policy
 * object built over this view.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Serves as the trendline overlay and as its own enumerable overlay model and range-policy
    /// factory.
    /// </summary>
    public class _CartesianTrendlineOverlayView : 
        _CartesianOverlayView<ICartesianPlotView, ITrendlineDefinition>, 
        ITrendlineCartesianOverlayView, IEnumerableOverlayModel, IOverlayRangeBuilder
    {
        public _CartesianTrendlineOverlayView(
            ICartesianPlotView ownerView, 
            ITrendlineDefinition definition
        ) : base(ownerView, definition)
        {
        }

        /// <summary>
        /// Exposes the stored definition under its trendline-specific type so the builders below
        /// can read the trendline option.
        /// </summary>
        public ITrendlineDefinition _trendlineOverlayDefinition()
        {
            return _definition;
        }

        /// <summary>
        /// True only when the option's detail level is Group.
        /// </summary>
        private bool _shouldShowInAllDetailLevels()
        {
            return _definition._option.detailLevel == DetailLevel.Group;
        }

        /// <summary>
        /// Stroke colour is left null here, so a width-1 line gets its colour from item-level style
        /// initialization or an explicit option style.
        /// </summary>
        protected override IStyle _createDefaultStyle()
        {
            return _StyleUtility._buildStrokeStyle(
                stroke: null,
                strokeSize: 1
            );
        }

        /// <summary>
        /// Palette colour is used only when the option sets no stroke, and then only if a label
        /// template exists or the detail level is not Group. Examples: no stroke, no label, detail
        /// level Group gives false; the same with another level gives true; any explicit stroke
        /// gives false.
        /// </summary>
        protected virtual bool _shouldApplyColorFromPalette()
        {
            var option = _definition._option;
            return (option.style == null || option.style.stroke == null) && (
                (option.label != null) || !_shouldShowInAllDetailLevels()
            );
        }

        /// <summary>
        /// Item styles are touched only when the palette rule above holds, so an explicitly stroked
        /// trendline keeps its option style.
        /// </summary>
        public override void _initializeStyle()
        {
            if (_shouldApplyColorFromPalette())
            {
                foreach (ICartesianOverlayItemView itemView in _itemViews())
                {
                    itemView._initializeStyle();
                }
            }
        }

        /// <summary>
        /// Renders the label template once per slice. The text proxy binds this overlay, the
        /// slice's detail key and value field, and the owner's formatting, so template fields
        /// resolve per slice. With no template, texts stays null and the method returns null.
        /// </summary>
        protected virtual string _generateLabel(_CartesianOverlayDataSlice slice)
        {
            List<string> texts = null;
            var templateText = _definition._option.label;
            if (templateText != null)
            {
                var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
                var expression = templateSyntaxEngine.parse(templateText);
                var textProxy = new _CartesianTrendlineLabelTextProxy(
                    overlayItem: this,
                    detailKey: slice._detailKey(),
                    fieldAlias: slice._valueField(),
                    stringFormatting: _ownerView._stringFormatting()
                );
                var plugins = _definition._plotConfigOption.plugins;
                var text = templateSyntaxEngine.evaluate(
                    expression: expression,
                    textProxy: textProxy,
                    plugins: plugins,
                    useCustomPlugin: _ownerView._getDefinition()._pluginCollection
                );

                // The evaluated text is split into lines and rejoined with an empty separator, so
                // line breaks in the result are dropped.
                texts = _toLines(text);
            }

            if (texts == null) return templateText;

            return texts.join("");
        }

        /// <summary>
        /// Returns an empty list for null input; otherwise each line is replaced by the
        /// concatenated values of the objects StringObject._parse yields for it.
        /// </summary>
        protected List<string> _toLines(string str)
        {
            var lines = new List<string>();
            if (str == null) return lines;

            lines = str.split("\n");
            for (var index = 0; index < lines.Count; index++)
            {
                var objects = StringObject._parse(lines[index]);
                var text = "";
                foreach (var obj in objects)
                {
                    text += obj.value;
                }

                lines[index] = text;
            }

            return lines;
        }

        /// <summary>
        /// With no field list in the option every slice passes. With one, a slice passes only if
        /// its value field is found in that list, and a slice without a value field is rejected.
        /// </summary>
        protected virtual bool _valueFieldFilter(
            _CartesianOverlayDataSlice slice,
            IValueEncodingDefinition valueDefinition
        )
        {
            string slice_valueField;

            var definition = _definition._option;
            if (definition.field != null)
            {
                slice_valueField = slice._valueField();
                if (slice_valueField != null)
                {
                    return definition.field.IndexOf(slice_valueField) >= 0;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Slices with no series view pass unconditionally. Otherwise the built-in detail-key
        /// policy, chosen with the plot's plugins, decides whether the option's detailKey covers
        /// the series' detail value.
        /// </summary>
        protected bool _sliceDetailKeyFilter(_CartesianOverlayDataSlice slice)
        {
            if (slice._seriesView() != null)
            {
                var definition = _definition._option;
                var overlayDef = _ownerView._getDefinition();
                return _BuildInOverlayDetailKeyPolicyBuilderCollection._buildInOverlayDetailKeys()
                    ._overlayDetailKey(overlayDef._plotConfigOption.plugins, overlayDef._pluginCollection)
                    ._containsDetailKey(
                        definition.detailKey, slice._seriesView()._getCartesianSeriesDataModel()._detailValue()
                    );
            }

            return true;
        }

        /// <summary>
        /// Checks run cheapest-first and any failure silently skips the slice: text plots get no
        /// trendlines, then detail key, value field, and an empty point list.
        /// </summary>
        protected virtual void _createOverlayItemView(
            _CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView
        )
        {
            if (_ownerView is ITextCartesianPlotView) return;

            if (!this._sliceDetailKeyFilter(slice)) return;

            var valueDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (!this._valueFieldFilter(slice, valueDefinition)) return;

            if (slice._pointViews().Count <= 0) return;

            var itemView = _createTrendlineOverlayItemView(slice, overlayGroupView);
            // Unrecognized trendline types come back null and produce no item.
            if (itemView == null) return;

            // The label is set before the item joins the list, so later initialization sees it.
            itemView._setLabel(_generateLabel(slice));

            _itemViews().push(itemView);
        }

        /// <summary>
        /// Maps the option's type string to an item view. Linear, logarithmic, power, exponential,
        /// polynomial and Fourier types use the functional item view and pass the option's
        /// forecast. The four moving-average types and moving annual total use the discrete-point
        /// item view. Any other string returns null.
        /// </summary>
        private ITrendlineCartesianOverlayItemView _createTrendlineOverlayItemView(
            _CartesianOverlayDataSlice slice,
            ICartesianOverlayGroupView overlayGroupView
        )
        {
            var option = _trendlineOverlayDefinition()._option;

            switch (option.type)
            {
                case "LinearTrendline":
                    var linearTrendlineOption = option as ILinearTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(linearTrendlineOption), linearTrendlineOption.forecast);
                case "MovingAverageTrendline":
                    return new _CartesianDiscretePointTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(option as ISimpleMovingAverageTrendlineOverlayOption));
                case "ExponentialMovingAverageTrendline":
                    return new _CartesianDiscretePointTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(option as IExponentialMovingAverageTrendlineOverlayOption));
                case "MovingAnnualTotalTrendline":
                    return new _CartesianDiscretePointTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(option as IMovingAnnualTotalTrendlineOverlayOption));
                case "CumulativeMovingAverageTrendline":
                    return new _CartesianDiscretePointTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(option as ICumulativeMovingAverageTrendlineOverlayOption));
                case "WeightedMovingAverageTrendline":
                    return new _CartesianDiscretePointTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(option as IWeightedMovingAverageTrendlineOverlayOption));
                case "LogarithmicTrendline":
                    var logarithmicTrendlineOption = option as ILogarithmicTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(logarithmicTrendlineOption), logarithmicTrendlineOption.forecast);
                case "PowerTrendline":
                    var powerTrendlineOption = option as IPowerTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(powerTrendlineOption), powerTrendlineOption.forecast);
                case "ExponentialTrendline":
                    var exponentialTrendlineOption = option as IExponentialTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(exponentialTrendlineOption), exponentialTrendlineOption.forecast);
                case "PolynomialTrendline":
                    var polynomialTrendlineOption = option as IPolynomialTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(polynomialTrendlineOption), polynomialTrendlineOption.forecast);
                case "FourierTrendline":
                    var fourierTrendlineOption = option as IFourierTrendlineOverlayOption;
                    return new _CartesianFunctionalTrendlineOverlayItemView(this, overlayGroupView, slice,
                        _trendlineBuilder(fourierTrendlineOption), fourierTrendlineOption.forecast);
            }

            return null;
        }

        /// <summary>
        /// The _trendlineBuilder overloads are chosen at compile time by the static type of the
        /// cast option. Moving annual total, cumulative, simple and weighted moving averages take
        /// the option's period.
        /// </summary>
        private MovingAnnualTotalTrendline _trendlineBuilder(
            IMovingAnnualTotalTrendlineOverlayOption trendlineOption
        )
        {
            return new MovingAnnualTotalTrendline(trendlineOption.period);
        }

        private CumulativeMovingAverageTrendline _trendlineBuilder(
            ICumulativeMovingAverageTrendlineOverlayOption trendlineOption
        )
        {
            return new CumulativeMovingAverageTrendline(trendlineOption.period);
        }

        private SimpleMovingAverageTrendline _trendlineBuilder(
            ISimpleMovingAverageTrendlineOverlayOption trendlineOption
        )
        {
            return new SimpleMovingAverageTrendline(trendlineOption.period);
        }

        private WeightedMovingAverageTrendline _trendlineBuilder(
            IWeightedMovingAverageTrendlineOverlayOption trendlineOption
        )
        {
            return new WeightedMovingAverageTrendline(trendlineOption.period);
        }

        /// <summary>
        /// Exponential moving average is built without reading any option value.
        /// </summary>
        private ExponentialMovingAverageTrendline _trendlineBuilder(
            IExponentialMovingAverageTrendlineOverlayOption trendlineOption
        )
        {
            return new ExponentialMovingAverageTrendline();
        }

        /// <summary>
        /// Power trendline likewise takes no option value.
        /// </summary>
        private _PowerTrendline _trendlineBuilder(
            IPowerTrendlineOverlayOption trendlineOption
        )
        {
            return new _PowerTrendline();
        }

        /// <summary>
        /// Exponential and linear trendlines pass the option's intercept.
        /// </summary>
        private _ExponentialTrendline _trendlineBuilder(
            IExponentialTrendlineOverlayOption trendlineOption
        )
        {
            return new _ExponentialTrendline(trendlineOption.intercept);
        }

        private _LinearTrendline _trendlineBuilder(ILinearTrendlineOverlayOption trendlineOption)
        {
            return new _LinearTrendline(trendlineOption.intercept);
        }

        /// <summary>
        /// Fourier passes the option's order and null as the second argument.
        /// </summary>
        private _FourierTrendline _trendlineBuilder(IFourierTrendlineOverlayOption trendlineOption)
        {
            return new _FourierTrendline(trendlineOption.order, null);
        }

        /// <summary>
        /// Polynomial passes both order and intercept.
        /// </summary>
        private _PolynomialTrendline _trendlineBuilder(IPolynomialTrendlineOverlayOption trendlineOption)
        {
            return new _PolynomialTrendline(trendlineOption.order, trendlineOption.intercept);
        }

        /// <summary>
        /// Logarithmic trendline takes no option value.
        /// </summary>
        private _LogarithmicTrendline _trendlineBuilder(ILogarithmicTrendlineOverlayOption trendlineOption)
        {
            return new _LogarithmicTrendline();
        }

        /// <summary>
        /// Slices the group's data at the option's detail level, passing true as the slicer's third
        /// argument. Subclasses may override this to change how points are grouped into trendlines.
        /// </summary>
        protected virtual List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
        {
            return new _CartesianOverlayDataSlicer()._slice(
                overlayGroupView._getCartesianGroupView(),
                _trendlineOverlayDefinition()._option.detailLevel,
                true
            );
        }

        /// <summary>
        /// The base build runs first, then every slice of every group view is offered to
        /// _createOverlayItemView, so item order follows group order, then slice order.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();

            var groupViews = _getGroupViews();
            foreach (var groupView in groupViews)
            {
                foreach (var slice in _getDataSlices(groupView))
                {
                    _createOverlayItemView(slice, groupView);
                }
            }
        }

        /// <summary>
        /// Initializes each item built so far, so it must follow _buildOverlayItemViews or it has
        /// nothing to act on.
        /// </summary>
        public override void useData()
        {
            foreach (var itemView in _itemViews())
            {
                itemView.initialize();
            }
        }

        /// <summary>
        /// Maps a copy of the item-view list to overlay item models, so the result reflects the
        /// items present at the time it is read.
        /// </summary>
        public List<IOverlayItemModel> overlayItems =>
            _itemViews().slice().map(itemView => itemView._toOverlayItemModel());

        /// <summary>
        /// The policy is constructed over this view so range calculation can read its items.
        /// </summary>
        public IOverlayRangePolicy buildRangePolicy()
        {
            return new _CartesianTrendlineOverlayRangePolicy(this);
        }

        /// <summary>
        /// Only the "IEnumerableOverlayModel" name is answered here with this view; every other
        /// name goes to the base lookup.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IEnumerableOverlayModel") return this;
            return base.queryInterface(name);
        }
    }
}
