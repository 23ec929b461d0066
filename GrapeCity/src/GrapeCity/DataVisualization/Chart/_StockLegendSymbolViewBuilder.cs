/*
 * Converts the raw JSON value encodings of a stock plot into typed options, and supplies a legend
 * symbol builder for stock plots. _fromEncodingOption walks the values list and hands each untyped
 * entry to _FromValueEncodingJsonOption. That method returns a _FieldsValueEncodingOption when
 * "field" is a string, or a _StockFieldValueEncodingOption when "field" is an object. Entries that
 * convert to neither are removed. _StockLegendSymbolViewBuilder creates a _StockLegendSymbolView
 * tied to the given plot definition.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using System.Numerics;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Converts value encoding options for the stock chart.
    /// </summary>
    public class _StockValueEncodingOptionExtension
    {
        static public List<IValueEncodingOption>? _fromEncodingOption(IPlotEncodingsOption plotEncodingsOption) {
            // Iterating from the end keeps splice(i, 1) from shifting entries that have not been
            // visited yet; with three values and index 1 removed, index 0 is still visited next.
            for(var i = plotEncodingsOption.values.Count - 1; i >= 0; i--) {
                var value = plotEncodingsOption.values[i];
                // Entries that already carry a type are kept as they are.
                if(value.type != null) {
                    continue;
                }

                var valueOption = value.option();

                // An entry with no JSON option is kept unchanged, not removed.
                if(valueOption == null) {
                    continue;
                }

                var newValue = _FromValueEncodingJsonOption(valueOption);
                if(newValue == null) {
                    // remove an option that cannot be converted
                    plotEncodingsOption.values.splice(i, 1);
                }
                else {
                    plotEncodingsOption.values[i] = newValue;
                }
            }

            // The caller's list is modified in place and then returned.
            return plotEncodingsOption.values;
        }

        static private IValueEncodingOption? _FromValueEncodingJsonOption(JsonElement? option) {
            if (_JsonElementUtility._isNull(option)) {
                return null;
            }

            var jsonOption = option.Value;

            if (_JsonElementUtility._isObject(jsonOption) &&
                _JsonElementUtility._hasProperty(jsonOption, "field") &&
                _JsonElementUtility._isString(_JsonElementUtility._getProperty(jsonOption, "field"))
                ) {
                var valueEncoding = new _FieldsValueEncodingOption(jsonOption, false);
                // A string field whose parsed value comes out null rejects the entry.
                if (valueEncoding.field == null) {
                    return null;
                }
                return valueEncoding;
            }

            if (!_JsonElementUtility._isObject(jsonOption)) {
                return null;
            }

            if (!_JsonElementUtility._hasProperty(jsonOption, "field")) {
                return null;
            }

            var fieldOption = _JsonElementUtility._getProperty(jsonOption, "field");

            // Any other kind of "field" value, such as a number or array, falls through to null,
            // so the caller removes the entry.
            if (_JsonElementUtility._isObject(fieldOption)) {
                var stockValueEncoding = new _StockFieldValueEncodingOption(jsonOption, false);
                if (stockValueEncoding.field == null) {
                    return null;
                }
                return stockValueEncoding;
            }

            return null;
        }
    }
}
    

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Defines options for a legend symbol view.
	/// </summary>
	public class _StockLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
	   /// <summary>
	   /// Constructor of _StockLegendSymbolViewBuilder
	   /// </summary>
		public _StockLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
		{
		}

		/// <summary>
		/// Builds the legend symbol view for a given plot definition.
		/// </summary>
		/// <param name="plotDefinition">Plot definition.</param>
		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			ILegendSymbolView legendSymbolView = new _StockLegendSymbolView();
			// The view is bound to the plot definition before it is handed out.
			legendSymbolView._setPlotDefinition(plotDefinition);
			return legendSymbolView;
		}
	}
}
