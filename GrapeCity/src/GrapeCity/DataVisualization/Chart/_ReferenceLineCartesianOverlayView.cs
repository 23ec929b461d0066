/*
 * Builds and feeds the reference-line overlay of a cartesian plot. _buildOverlayItemViews walks
 * each group view and slices its data at group or total detail level. It drops slices whose series
 * detail key or value field doesn't match, and empty slices, then creates an item view whose class
 * depends on the plot's axis mode and line shape. useData then initializes the item views and
 * gives each one a single number: the configured option value mapped onto the axis by invert, or
 * an aggregate of the slice's x or y values. The item view list filled during building is read by
 * style initialization, data updates and overlayItems, so building has to run before those.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Besides acting as the overlay view, it supplies overlay item models through overlayItems and
    /// a range policy through buildRangePolicy.
    /// </summary>
    public class _ReferenceLineCartesianOverlayView : _CartesianOverlayView<ICartesianPlotView, IReferenceLineDefinition>, IReferenceLineCartesianOverlayView, IEnumerableOverlayModel, IOverlayRangeBuilder
    {
        public _ReferenceLineCartesianOverlayView(ICartesianPlotView ownerView, IReferenceLineDefinition definition) : base(ownerView, definition) { }

        public IReferenceLineDefinition _referenceLineOverlayDefinition()
        {
            return this._definition;
        }

        /// <summary>
        /// An explicit stroke in the style blocks palette colour. Without one, a non-group line
        /// (fixed value or total detail level) takes palette colour, and a group line takes it only
        /// when legendText is set. For example, a group line with no stroke and no legendText
        /// returns false.
        /// </summary>
        protected virtual bool _shouldApplyColorFromPalette()
        {
            var option = this._referenceLineOverlayDefinition()._option;
            if (option.style != null && option.style.stroke != null)
            {
                return false;
            }
            if (!this._isGroup())
            {
                return true;
            }
            if (option.legendText != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When palette colour does not apply, no item view has its style initialized here.
        /// </summary>
        public override void _initializeStyle()
        {
            if (this._shouldApplyColorFromPalette())
            {
                foreach (var itemView in this._itemViews())
                {
                    itemView._initializeStyle();
                }
            }
        }

        /// <summary>
        /// Group mode needs both no fixed value and detailLevel Group. A line with a value is
        /// handled at total level even if detailLevel says Group.
        /// </summary>
        protected bool _isGroup()
        {
            var option = this._referenceLineOverlayDefinition()._option;
            return (option.value == null) && (option.detailLevel == DetailLevel.Group);
        }

        /// <summary>
        /// The last argument tells the slicer whether the option lacks a fixed value.
        /// </summary>
        protected virtual List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
        {
            var detailLevel = this._isGroup() ? DetailLevel.Group : DetailLevel.Total;
            return new _CartesianOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), detailLevel, this._referenceLineOverlayDefinition()._option.value == null);
        }

        /// <summary>
        /// The base build runs first. Then each slice of each group view is offered to
        /// _createOverlayItemView, which may reject it and create nothing.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();
            foreach (var cartesianGroupView in this._getGroupViews())
            {
                foreach (var dataSlice in this._getDataSlices(cartesianGroupView))
                {
                    this._createOverlayItemView(dataSlice, cartesianGroupView);
                }
            }
        }

        /// <summary>
        /// With no field list every slice passes. With a list, a slice passes only if its value
        /// field appears in it, and slices without a value field are rejected.
        /// </summary>
        protected virtual bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition)
        {
            var option = this._referenceLineOverlayDefinition()._option;
            if (option.field == null)
            {
                return true;
            }
            var valueField = slice._valueField();
            if (valueField == null)
            {
                return false;
            }
            return option.field.indexOf(valueField) >= 0;
        }

        /// <summary>
        /// Slices not tied to a series view pass. For series slices, a detail-key policy chosen
        /// from the plot's plugin options decides whether option.detailKey covers that series'
        /// detail value.
        /// </summary>
        protected virtual bool _sliceDetailKeyFilter(_CartesianOverlayDataSlice slice)
        {
            if (slice._seriesView() != null)
            {
                var option = this._referenceLineOverlayDefinition()._option;
                var ownerViewDefinition = this._ownerView._getDefinition();
                return _BuildInOverlayDetailKeyPolicyBuilderCollection._buildInOverlayDetailKeys()._overlayDetailKey(ownerViewDefinition._plotConfigOption.plugins, ownerViewDefinition._pluginCollection)._containsDetailKey(option.detailKey, slice._seriesView()._getCartesianSeriesDataModel()._detailValue());
            }
            return true;
        }

        /// <summary>
        /// Checks run in this order: text plots never get reference lines, then the detail key,
        /// then the value field, then slices with no points. Only a slice that passes all of them
        /// gets a view, which is labelled, given legend text if any, given a label layout and
        /// appended to the item views.
        /// </summary>
        protected void _createOverlayItemView(_CartesianOverlayDataSlice slice, ICartesianOverlayGroupView overlayGroupView)
        {
            if (this._ownerView is ITextCartesianPlotView)
            {
                return;
            }
            if (!this._sliceDetailKeyFilter(slice))
            {
                return;
            }
            var valueDefinition = overlayGroupView._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            if (!this._valueFieldFilter(slice, valueDefinition))
            {
                return;
            }
            if (slice._pointViews().Count <= 0)
            {
                return;
            }
            var overlayView = this._createItemView(this, overlayGroupView, slice);
            if (overlayView == null)
            {
                return;
            }
            overlayView._label(this._getItemViewLabel());
            var legendText = this._getItemViewLegendText();
            if (legendText != null)
            {
                overlayView._setLegendText(legendText);
            }
            this._injectLabelLayout(overlayView);
            this._itemViews().push(overlayView);
        }

        /// <summary>
        /// Cartesian mode uses the XY item view. Radial mode and every other mode choose between
        /// the line and circle variants by _isLineShaped.
        /// </summary>
        private IReferenceLineCartesianOverlayItemView _createItemView(IReferenceLineCartesianOverlayView ownerOverlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice)
        {
            switch (ownerOverlayView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode())
            {
                case AxisMode.Cartesian:
                    return new _ReferenceLineXyCartesianOverlayItemView(ownerOverlayView, overlayGroupView, slice);
                case AxisMode.Radial:
                    if (this._isLineShaped())
                    {
                        return new _LineReferenceLineRadialCartesianOverlayItemView(ownerOverlayView, overlayGroupView, slice);
                    }
                    return new _CircleReferenceLineRadialCartesianOverlayItemView(ownerOverlayView, overlayGroupView, slice);
                default:
                    if (this._isLineShaped())
                    {
                        return new _LineReferenceLinePolygonalCartesianOverlayItemView(ownerOverlayView, overlayGroupView, slice);
                    }
                    return new _CircleReferenceLinePolygonalCartesianOverlayItemView(ownerOverlayView, overlayGroupView, slice);
            }
        }

        /// <summary>
        /// With swapAxes false, an X-axis line returns false (circle variant) and a Y-axis line
        /// returns true (line variant). Setting swapAxes inverts both.
        /// </summary>
        private bool _isLineShaped()
        {
            var axisType = this._referenceLineOverlayDefinition()._option.axis;
            var swapAxes = this._getDefinition()._plotConfigOption.swapAxes;
            if (axisType == AxisType.X)
            {
                return swapAxes;
            }
            return !swapAxes;
        }

        /// <summary>
        /// A missing label option yields null, which is still passed to the item view's _label.
        /// </summary>
        private string _getItemViewLabel()
        {
            var option = this._referenceLineOverlayDefinition()._option;
            if (option.label != null)
            {
                return option.label.text;
            }
            return null;
        }

        private string _getItemViewLegendText()
        {
            return this._referenceLineOverlayDefinition()._option.legendText;
        }

        /// <summary>
        /// Initialization comes first, so each item view is initialized before it receives its
        /// value.
        /// </summary>
        public override void useData()
        {
            this._initializeItemViews();
            this._updateItemViewsData();
        }

        private void _initializeItemViews()
        {
            foreach (var itemView in this._itemViews())
            {
                itemView.initialize();
            }
        }

        /// <summary>
        /// Null views are ignored. Otherwise the built-in injector collection applies label layout
        /// using the definition's plugin options and plugin collection.
        /// </summary>
        private void _injectLabelLayout(IReferenceLineCartesianOverlayItemView itemView)
        {
            if (itemView == null)
            {
                return;
            }
            var itemOptions = this._definition._plotConfigOption.plugins;
            var plugins = this._definition._pluginCollection;
            _BuildInReferenceLineLabelLayoutInjectorCollection.defaultBuildInReferenceLineLabelLayoutInjectors().injectReferenceLineLabelLayout(itemView, itemOptions, plugins);
        }

        /// <summary>
        /// With a fixed value, every item view receives the same inverted value and slice data is
        /// not read. Otherwise each view aggregates its own slice: x values for an X-axis line, y
        /// values for any other axis. A view whose chosen list is null is skipped and keeps its
        /// earlier data.
        /// </summary>
        private void _updateItemViewsData()
        {
            var option = this._referenceLineOverlayDefinition()._option;
            if (option.value != null)
            {
                var optionValue = this._invertOptionValue(option.value, option.axis);
                foreach (var itemView in this._itemViews())
                {
                    (itemView as IReferenceLineCartesianOverlayItemView)._updateData(optionValue);
                }
                return;
            }

            foreach (var itemView in this._itemViews())
            {
                var item = itemView as IReferenceLineCartesianOverlayItemView;
                var slice = item._slice();
                List<double?> values = null;
                var data = this._extractData(slice);
                if (option.axis == AxisType.X)
                {
                    values = data.xs;
                }
                else
                {
                    values = data.ys;
                }
                if (values == null)
                {
                    continue;
                }
                // Null entries are removed before aggregation, and the whole option is passed to
                // the aggregator.
                var aggregatedValue = _ReferenceLineAggregater.aggregate(values.filter(value => value.HasValue), option);
                item._updateData(aggregatedValue);
            }
        }

        protected virtual IXyPoints _extractData(_CartesianOverlayDataSlice slice)
        {
            return _CartesianPointDataExtractor.extract(slice, true, false);
        }

        private double _invertOptionValue(object optionValue, AxisType valueType)
        {
            return this.invert(this._ownerView, optionValue, valueType);
        }

        /// <summary>
        /// Maps a configured option value to an axis number by scanning every group's X or Y
        /// dimension. For ordinal dimensions it looks for a matching dimension value and, on a
        /// match, replaces value with that entry's _value(). Date raw values are compared by
        /// timestamp, other raw values by data-value equality. Because value is replaced, later
        /// groups compare against the replaced value. A data-field dimension of Date type turns a
        /// string option into a parsed timestamp.
        /// </summary>
        public double invert(ICartesianPlotView plotView, object optionValue, AxisType valueType)
        {
            var value = optionValue;
            foreach (var groupDataModel in plotView._getCartesianPlotDataModel()._groups())
            {
                IDimension dimension = null;
                if (valueType == AxisType.X)
                {
                    dimension = groupDataModel.X();
                }
                else if (valueType == AxisType.Y)
                {
                    dimension = groupDataModel.Y();
                }

                if (dimension is IOrdinalDimension)
                {
                    var dimensionValues = (dimension as IOrdinalDimension)._dimensionValues();
                    for (var i = 0; i < dimensionValues.Length; i++)
                    {
                        var dimensionValue = dimensionValues[i];
                        var rawValue = dimensionValue.rawValue;
                        if (rawValue != null && _DataValueTypeExtension._isDate(rawValue))
                        {
                            var date = (Date)rawValue;
                            double? parsedValue = null;
                            // A string option is parsed as a date for each dimension value. Any
                            // other option is cast from the current value.
                            if (_AnyTypeExtension._isString(optionValue))
                            {
                                parsedValue = _NativeExtension._parseDateByPlatform(_AnyTypeUtility._toStringOrNull(optionValue));
                            }
                            else
                            {
                                parsedValue = (double)value;
                            }
                            if (!parsedValue.HasValue)
                            {
                                // An unparseable date skips only this dimension value, and the
                                // search continues with the next one.
                                continue;
                            }
                            // A match means the date's timestamp equals the parsed option exactly;
                            // for example, a string naming the same instant as a category's date
                            // selects that category.
                            if (date.valueOf() == parsedValue.Value)
                            {
                                value = dimensionValue._value();
                                break;
                            }
                        }
                        else if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, _DataValueTypeExtension._toDataValueType(value)))
                        {
                            value = dimensionValue._value();
                            break;
                        }
                    }
                }
                else if (dimension is IDataFieldDimension)
                {
                    var dataFieldDefinition = (dimension as IDataFieldDimension)._getDataFieldDefinition();
                    if (dataFieldDefinition != null
                        && dataFieldDefinition._dataField._type() == DataType.Date
                        && _AnyTypeExtension._isString(optionValue))
                    {
                        value = _NativeExtension._parseDateByPlatform(_AnyTypeUtility._toStringOrNull(optionValue));
                    }
                }
            }

            // Values that are already numbers go through _toNumber. Anything else, such as an
            // unmatched string, goes through Functions.ToNumber.
            if (Functions.TypeOf(value) == "number")
            {
                return _AnyTypeExtension._toNumber(value);
            }
            return Functions.ToNumber(value);
        }

        /// <summary>
        /// Each read copies the item view list and converts every view to an overlay item model, so
        /// callers get a new list each time.
        /// </summary>
        public List<IOverlayItemModel> overlayItems
        {
            get
            {
                return this._itemViews().slice().map(itemView => itemView._toOverlayItemModel());
            }
        }

        /// <summary>
        /// The policy receives this overlay view itself.
        /// </summary>
        public IOverlayRangePolicy buildRangePolicy()
        {
            return new _CartesianReferenceLineOverlayRangePolicy(this);
        }

        /// <summary>
        /// Only the IEnumerableOverlayModel name is answered here; every other name goes to the
        /// base implementation.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IEnumerableOverlayModel") { return this; }
            return base.queryInterface(name);
        }
    }
}
