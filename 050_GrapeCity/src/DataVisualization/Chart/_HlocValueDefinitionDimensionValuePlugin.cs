/*
 * Turns a high/low/open/close stock encoding into chart dimension values. The plugin answers
 * interface queries for itself, and `_buildDimensionBuilder` claims only HLOC encodings.
 * `_buildDimensionValues` first filters the data slices on the defined price fields, then collects
 * each field's values as a list. The result is four values in a fixed order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HlocValueDefinitionDimensionValuePlugin : IDimensionValueBuilder, IQueryInterface, IPlugin
    {
        private string _name;
        private string _type;
        private double _priority;
        /// <summary>
        /// Shared instance; the class has only the three fields set in the constructor, so one
        /// instance can serve every call.
        /// </summary>
        public static readonly _HlocValueDefinitionDimensionValuePlugin _defaultPlugin = new _HlocValueDefinitionDimensionValuePlugin();
        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }
        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }
        /// <summary>
        /// Identity used by the plugin machinery: name "HLOCValueBuilder", type
        /// "DimensionValueBuilder", priority 0.
        /// </summary>
        public _HlocValueDefinitionDimensionValuePlugin()
        {
            {
                name = "HLOCValueBuilder";
                type = "DimensionValueBuilder";
                priority = 0;
            }
        }
        /// <summary>
        /// Returns itself for "IPlugin" or "IDimensionValueBuilder" and null for any other name, so
        /// callers must null-check.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" || name == "IDimensionValueBuilder")
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// Accepts only encodings implementing IHlocStockValueEncodingDefinition; returning null
        /// lets other builders handle other encodings.
        /// </summary>
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            if (valueEncodingDefinition is IHlocStockValueEncodingDefinition)
            {
                return this;
            }
            return null;
        }
        /// <summary>
        /// Returns null when the encoding is not HLOC, an empty list when filtering leaves no
        /// slices, and otherwise four entries.
        /// </summary>
        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            IHlocStockValueEncodingDefinition hValueEncodingDefinition = valueEncodingDefinition as IHlocStockValueEncodingDefinition;
            if (hValueEncodingDefinition == null)
            {
                return null;
            }
            List<IDimensionValue> dimensionValues = new List<IDimensionValue>();
            INumberDataFieldDefinition highFieldDefinition = hValueEncodingDefinition._highFieldDefinition;
            INumberDataFieldDefinition lowFieldDefinition = hValueEncodingDefinition._lowFieldDefinition;
            INumberDataFieldDefinition openFieldDefinition = hValueEncodingDefinition._openFieldDefinition;
            INumberDataFieldDefinition _closeFieldDefinition = hValueEncodingDefinition._closeFieldDefinition;
            // Only fields that are defined contribute a name, so with no open field this list
            // holds three names: high, low and close.
            List<string> filterDimensions = new List<string>();
            if (highFieldDefinition != null)
            {
                filterDimensions.push(highFieldDefinition._dataField._name);
            }
            if (lowFieldDefinition != null)
            {
                filterDimensions.push(lowFieldDefinition._dataField._name);
            }
            if (openFieldDefinition != null)
            {
                filterDimensions.push(openFieldDefinition._dataField._name);
            }
            if (_closeFieldDefinition != null)
            {
                filterDimensions.push(_closeFieldDefinition._dataField._name);
            }
            // The filter combines the encoding's `_getExcludeNullsFilter()` setting with the
            // collected field names. Slices are reduced before any aggregation.
            _DataSlicesKeysFilter keysFilter = new _DataSlicesKeysFilter(hValueEncodingDefinition._getExcludeNullsFilter(), filterDimensions);
            dataSlices = keysFilter._filter(dataSlices);
            // Stops early on an empty filtered set. Callers then get an empty list instead of four
            // empty values.
            if (dataSlices._length <= 0)
            {
                return dimensionValues;
            }
            // The `Options.Aggregate.List` aggregation gathers this field's values across the
            // filtered slices instead of reducing them to one number. A missing field definition
            // yields null.
            Options.DataValueType dimensionHigh = highFieldDefinition != null
                ? _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, highFieldDefinition._dataField, Options.Aggregate.List, null)
                : null;
            // A value is pushed even when the field is undefined, so position alone identifies the
            // field. Index 0 is high, 1 low, 2 open and 3 close; consumers depend on this order.
            _DimensionValue dimensionHighValue = new _DimensionValue(dimensionHigh);
            dimensionValues.push(dimensionHighValue);
            Options.DataValueType dimensionLow = lowFieldDefinition != null
                ? _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, lowFieldDefinition._dataField, Options.Aggregate.List, null)
                : null;
            _DimensionValue dimensionLowValue = new _DimensionValue(dimensionLow);
            dimensionValues.push(dimensionLowValue);
            Options.DataValueType dimensionOpen = openFieldDefinition != null
                ? _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, openFieldDefinition._dataField, Options.Aggregate.List, null)
                : null;
            _DimensionValue dimensionOpenValue = new _DimensionValue(dimensionOpen);
            dimensionValues.push(dimensionOpenValue);
            Options.DataValueType dimensionClose = _closeFieldDefinition != null
                ? _DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, _closeFieldDefinition._dataField, Options.Aggregate.List, null)
                : null;
            _DimensionValue dimensionCloseValue = new _DimensionValue(dimensionClose);
            dimensionValues.push(dimensionCloseValue);
            // With no open field the result still has four entries, and entry 2 wraps null.
            return dimensionValues;
        }
    }
}
