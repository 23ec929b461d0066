/*
 * Adds reference-line overlays to stock plots. The plugin accepts a stock plot definition with
 * either a typed reference-line option or a generic overlay option of type "ReferenceLine"
 * carrying JSON, and builds a definition from it. The definition creates a view only for stock
 * plot views. The view slices group-level data from the stock group view and extracts points for
 * each slice's value field. It keeps only slices whose value field is listed in the option, is
 * composite, or is a price field the HLOC definition encodes.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _StockReferenceLineDefinition : _ReferenceLineDefinition {
        public _StockReferenceLineDefinition(IPlotDefinition plotDefinition, IReferenceLineOverlayOption option) : base(plotDefinition, option) {
        }

        /// <summary>
        /// Any other kind of plot view gets null, so no overlay view is built for it.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView) {
            if (plotView is IStockPlotView) {
                return new _StockReferenceLineOverlayView(plotView as IStockPlotView, this);
            }

            return null;
        }
    }

    public class _StockReferenceLineOverlayView : _ReferenceLineCartesianOverlayView {
        public _StockReferenceLineOverlayView(ICartesianPlotView ownerView, IReferenceLineDefinition definition) : base(ownerView, definition) {
        }

        /// <summary>
        /// An explicit stroke style takes priority over the legend-text rule. A line with both a
        /// stroke and legend text keeps its stroke, and only legend text without a stroke switches
        /// to the palette color.
        /// </summary>
        protected override bool _shouldApplyColorFromPalette()
        {
            if (this._referenceLineOverlayDefinition()._option.style != null && this._referenceLineOverlayDefinition()._option.style.stroke != null)
            {
                return false;
            }
            else if (this._referenceLineOverlayDefinition()._option.legendText != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Slices at group detail level; the last argument is true only when the option sets no
        /// value.
        /// </summary>
        protected override List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView) {
            return new _StockOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), DetailLevel.Group, this._referenceLineOverlayDefinition()._option.value == null).asArray<_CartesianOverlayDataSlice>();
        }

        protected override IXyPoints _extractData(_CartesianOverlayDataSlice slice) {
            return _StockPointDataExtractor.extract(this._ownerView, slice, slice._valueField());
        }

        /// <summary>
        /// Accepts every slice; selection is left entirely to the value-field filter.
        /// </summary>
        protected override bool _sliceDetailKeyFilter(_CartesianOverlayDataSlice slice) {
            return true;
        }

        /// <summary>
        /// Checks run in order: a slice with no value field is rejected, and an explicit field list
        /// in the option decides alone. Otherwise composite fields pass and anything else must be
        /// an encoded price field. For example, "close" fails when only high and low fields are
        /// defined.
        /// </summary>
        protected override bool _valueFieldFilter(_CartesianOverlayDataSlice slice, IValueEncodingDefinition valueDefinition) {
            var valueField = slice._valueField();
            var option = this._referenceLineOverlayDefinition()._option;
            if (valueField == null) {
                return false;
            }
            else if (option.@field != null)
            {
                return option.@field.indexOf(valueField) >= 0;
            }
            else
            {
                if (this._isCompositeField(valueField))
                {
                    return true;
                }

                // A value definition that is not an HLOC stock definition encodes none of the
                // price fields.
                var stockValueDefinition = valueDefinition as IHlocStockValueEncodingDefinition;
                if (stockValueDefinition == null)
                {
                    return false;
                }
                var encodingValues = this._getEncodedFields(stockValueDefinition);
                return encodingValues.indexOf(valueField) >= 0;
            }
        }

        /// <summary>
        /// True when the name contains a hyphen anywhere, so "high-low" is composite and "close" is
        /// not.
        /// </summary>
        private bool _isCompositeField(string field)
        {
            if (new RegExp("-").test(field))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists names in high, low, open, close order, adding each one only when that field
        /// definition is non-null; an empty list makes every non-composite field fail.
        /// </summary>
        private List<string> _getEncodedFields(IHlocStockValueEncodingDefinition definition)
        {
            var value = new List<string>();
            if (definition._highFieldDefinition != null)
            {
                value.push("high");
            }
            if (definition._lowFieldDefinition != null)
            {
                value.push("low");
            }
            if (definition._openFieldDefinition != null)
            {
                value.push("open");
            }
            if (definition._closeFieldDefinition != null)
            {
                value.push("close");
            }

            return value;
        }
    }

	public class _StockReferenceLineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin{
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption) {
            // Checked before the option so that non-stock plots are rejected whatever option they
            // carry.
            if (!(plotDefinition is _BaseStockPlotDefinition)) {
                return null;
            }

            if (option is IReferenceLineOverlayOption) {
                var referenceLineOption = option as IReferenceLineOverlayOption;
                return new _StockReferenceLineDefinition(plotDefinition as _BaseStockPlotDefinition, referenceLineOption);
            } else if (option is IOverlayOption && ((option as IOverlayOption).type == "ReferenceLine") && option is IJsonOption) {
                return new _StockReferenceLineDefinition(plotDefinition as _BaseStockPlotDefinition, new _ReferenceLineOverlayOption((option as IJsonOption).json));
            }

            return null;
        }

        /// <summary>
        /// Shared instance created once by the static constructor.
        /// </summary>
        public static readonly _StockReferenceLineOverlayPlugin _defaultPlugin;

        static _StockReferenceLineOverlayPlugin() {
            _defaultPlugin = new _StockReferenceLineOverlayPlugin();
        }

        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

		public _StockReferenceLineOverlayPlugin() {
            PluginName = "Overlay";
            PluginType = "Overlay";
            priority = 1;
        }

        /// <summary>
        /// Answers only "IPlugin" and "IOverlayPlugin", both with this instance; any other name
        /// yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IPlugin": {
                    return this;
                }

                case "IOverlayPlugin": {
                    return this;
                }

                default: {
                    return null;
                }
            }
        }
    }
}
