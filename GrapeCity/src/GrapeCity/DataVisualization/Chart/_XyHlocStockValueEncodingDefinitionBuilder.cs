/*
 * Builds an x-plus-HLOC stock encoding from either of two option shapes: a comma-separated field
 * list, or a stock option that names the x, high, low, open and close fields. Both paths resolve
 * the x field through the stock x-field builder and the prices through the number builder. Each
 * path then wraps x in an x-field encoding and creates the definition. A null option or any other
 * option type yields null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XyHlocStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
	{
		public static readonly _XyHlocStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _XyHlocStockValueEncodingDefinitionBuilder();
		public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
		{
			if (option == null)
			{
				return null;
			}
			else if (option.type == "IFieldsValueEncodingOption")
			{
				var valueEncodingOption = (IFieldsValueEncodingOption)option;
				IDataFieldDefinition dateFieldDefinition = null;
				IDataFieldDefinition highFieldDefinition = null;
				IDataFieldDefinition lowFieldDefinition = null;
				IDataFieldDefinition openFieldDefine = null;
				IDataFieldDefinition closeFieldDefine = null;
				// The first item the x builder accepts becomes x. There is no continue after that
				// step, so the same item is also offered to the number builder. Numeric items fill
				// high, low, open and close in that order, and any beyond the fourth are ignored.
				foreach (var item in _EscapedCharacterStringUtility._split(valueEncodingOption.field, ","))
				{
					if (dateFieldDefinition == null)
					{
						dateFieldDefinition = _StockXDataFieldDefinitionBuilder._stockXDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
					}
					IDataFieldDefinition dataField = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
					if (dataField != null)
					{
						if (highFieldDefinition == null)
						{
							highFieldDefinition = dataField;
							continue;
						}
						if (lowFieldDefinition == null)
						{
							lowFieldDefinition = dataField;
							continue;
						}
						if(openFieldDefine == null)
						{
							openFieldDefine = dataField;
							continue;
						}
						if(closeFieldDefine == null)
						{
							closeFieldDefine = dataField;
							continue;
						}
					}
				}
				// x, high and low are required, while open and close may stay null. For
				// "Date,H,L", where Date is a date column and only H and L resolve as numbers, x
				// is Date, high is H, low is L, and open and close are passed as null.
				if (dateFieldDefinition == null || highFieldDefinition == null || lowFieldDefinition == null)
				{
					return null;
				}
				// The option's excludeNulls setting is applied to both the x encoding and the
				// stock definition.
				var _dataField = new _XFieldEncodingDefinition(plotDefinition, dateFieldDefinition,null,valueEncodingOption.excludeNulls);
				return new _XyHlocStockValueEncodingDefinition(plotDefinition, _dataField, (INumberDataFieldDefinition)highFieldDefinition,
					lowFieldDefinition == null ? null : (INumberDataFieldDefinition)lowFieldDefinition,
					openFieldDefine == null ? null : (INumberDataFieldDefinition)openFieldDefine,
					closeFieldDefine == null ? null : (INumberDataFieldDefinition)closeFieldDefine,
					valueEncodingOption.excludeNulls
					);
			}
			else if (option.type == "IStockFieldValueEncodingOption")
			{
				var valueEncodingOption = (IStockFieldValueEncodingOption)option;
				var highFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(valueEncodingOption.field.high, plotDefinition._dataSchema, null);
				var lowFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(valueEncodingOption.field.low, plotDefinition._dataSchema, null);
				var openFieldDefine = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(valueEncodingOption.field.open, plotDefinition._dataSchema, null);
				var closeFieldDefine = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(valueEncodingOption.field.close, plotDefinition._dataSchema, null);
				// Here each role is looked up by its own name, so the order of the fields does not
				// matter. Only a missing x field rejects the option, and null price definitions
				// are passed on as they are.
				var dateFieldDefinition = _StockXDataFieldDefinitionBuilder._stockXDataFieldDefinitionBuilder._buildDataFieldDefinition(valueEncodingOption.field.x, plotDefinition._dataSchema, null);
				if (dateFieldDefinition == null)
				{
					return null;
				}
				var _dataField = new _XFieldEncodingDefinition(plotDefinition, dateFieldDefinition, null,valueEncodingOption.excludeNulls);
				return new _XyHlocStockValueEncodingDefinition(plotDefinition, _dataField, (INumberDataFieldDefinition)highFieldDefinition,
					(INumberDataFieldDefinition)lowFieldDefinition,
					(INumberDataFieldDefinition)openFieldDefine,
					(INumberDataFieldDefinition)closeFieldDefine,
					valueEncodingOption.excludeNulls
					);
			}
			else
			{
				return null;
			}
		}

	}
}
