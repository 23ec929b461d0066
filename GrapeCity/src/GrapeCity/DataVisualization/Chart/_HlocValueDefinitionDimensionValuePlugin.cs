/*
 * Supplies the dimension values for charts whose value encoding is a high/low/open/close stock
 * definition. It also answers plugin queries for its own interfaces. _buildDimensionBuilder claims
 * only HLOC encodings. _buildDimensionValues drops slices according to the encoding's
 * exclude-nulls filter over the defined price fields. It then aggregates each price field over the
 * remaining slices and returns the results in a fixed high, low, open, close order.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HlocValueDefinitionDimensionValuePlugin : IDimensionValueBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Shared instance; apart from the identity properties set in the constructor, the class
		/// holds no state, so one instance can serve every call.
		/// </summary>
		public static readonly _HlocValueDefinitionDimensionValuePlugin _defaultPlugin = new _HlocValueDefinitionDimensionValuePlugin();
		public _HlocValueDefinitionDimensionValuePlugin()
		{
			this.PluginName = "HLOCValueBuilder";
			this.PluginType = "DimensionValueBuilder";
			this.priority = 0;
		}
		public string PluginName { get; private set; }
		public string PluginType { get; private set; }
		public double priority { get; private set; }
		/// <summary>
		/// Returns this instance for the exact names "IDimensionValueBuilder" and "IPlugin", and
		/// null for any other name, including names that differ only in case.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IDimensionValueBuilder")
			{
				return this;
			}
			if (name == "IPlugin")
			{
				return this;
			}
			return null;
		}
		/// <summary>
		/// Returns null for any other encoding type, so only HLOC definitions are handled by this
		/// builder.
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
		/// Returns null for non-HLOC encodings, an empty list when filtering leaves no slices, and
		/// otherwise exactly four entries.
		/// </summary>
		public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
		{
			INumberDataFieldDefinition _highFieldDefinition;
			INumberDataFieldDefinition _lowFieldDefinition;
			INumberDataFieldDefinition _openFieldDefinition;
			INumberDataFieldDefinition _closeFieldDefinition;
			List<string> fieldDefinitions;
			IDataSlices filteredDataSlices;
			if (valueEncodingDefinition is IHlocStockValueEncodingDefinition)
			{
				var assumedValueEncodingDefinition = valueEncodingDefinition as IHlocStockValueEncodingDefinition;
				var valueDimensionValues = new List<IDimensionValue>();
				_highFieldDefinition = assumedValueEncodingDefinition._highFieldDefinition;
				_lowFieldDefinition = assumedValueEncodingDefinition._lowFieldDefinition;
				_openFieldDefinition = assumedValueEncodingDefinition._openFieldDefinition;
				_closeFieldDefinition = assumedValueEncodingDefinition._closeFieldDefinition;
				// Only the names of defined fields are collected, so the null-exclusion filter
				// checks just those columns.
				fieldDefinitions = new List<string>();
				if (_highFieldDefinition != null)
				{
					fieldDefinitions.push(new[] { _highFieldDefinition._dataField._name });
				}
				if (_lowFieldDefinition != null)
				{
					fieldDefinitions.push(new[] { _lowFieldDefinition._dataField._name });
				}
				if (_openFieldDefinition != null)
				{
					fieldDefinitions.push(new[] { _openFieldDefinition._dataField._name });
				}
				if (_closeFieldDefinition != null)
				{
					fieldDefinitions.push(new[] { _closeFieldDefinition._dataField._name });
				}
				var excludeNullsFilter = assumedValueEncodingDefinition._getExcludeNullsFilter();
				filteredDataSlices = new _DataSlicesKeysFilter(excludeNullsFilter, fieldDefinitions)._filter(dataSlices);
				// An empty result here is an empty list rather than null, which keeps it distinct
				// from the non-HLOC case.
				if (filteredDataSlices._length <= 0)
				{
					return valueDimensionValues;
				}
				// Each of the four entries is appended even when its field definition is null, so
				// the positions stay fixed: 0 high, 1 low, 2 open, 3 close. For example, with only
				// high and close defined, the list still has four entries, and the ones at 1 and 2
				// wrap null.
				DataValueType _high = null;
				if (_highFieldDefinition != null)
				{
					// Uses the List aggregate over the filtered slices for the high field. The
					// other three fields are handled the same way.
					_high = _DataSlicesAggregate._defaultAggregate._aggregate(filteredDataSlices, _highFieldDefinition._dataField, Aggregate.List, null);
				}
				var valueDimensionValue1 = new _DimensionValue(_high);
				valueDimensionValues.push(new IDimensionValue[] { valueDimensionValue1 });
				DataValueType _low = null;
				if (_lowFieldDefinition != null)
				{
					_low = _DataSlicesAggregate._defaultAggregate._aggregate(filteredDataSlices, _lowFieldDefinition._dataField, Aggregate.List, null);
				}
				var valueDimensionValue2 = new _DimensionValue(_low);
				valueDimensionValues.push(new IDimensionValue[] { valueDimensionValue2 });
				DataValueType _open = null;
				if (_openFieldDefinition != null)
				{
					_open = _DataSlicesAggregate._defaultAggregate._aggregate(filteredDataSlices, _openFieldDefinition._dataField, Aggregate.List, null);
				}
				var valueDimensionValue3 = new _DimensionValue(_open);
				valueDimensionValues.push(new IDimensionValue[] { valueDimensionValue3 });
				DataValueType _close = null;
				if (_closeFieldDefinition != null)
				{
					_close = _DataSlicesAggregate._defaultAggregate._aggregate(filteredDataSlices, _closeFieldDefinition._dataField, Aggregate.List, null);
				}
				var valueDimensionValue4 = new _DimensionValue(_close);
				valueDimensionValues.push(new IDimensionValue[] { valueDimensionValue4 });
				return valueDimensionValues;
			}
			// Reached only when the encoding is not an HLOC definition.
			return null;
		}
    }
}
