/*
 * Turns a comma-separated field list into a transaction stock encoding when the list names one
 * date field and one numeric field. Only the numeric field is kept in the result; the date field
 * only has to exist.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TransactionStockValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
	{
		public static readonly _TransactionStockValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _TransactionStockValueEncodingDefinitionBuilder();
		public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
		{
			if (option == null || option.type != "IFieldsValueEncodingOption")
			{
				return null;
			}
			var valueEncodingOption = (IFieldsValueEncodingOption)option;
			IDataFieldDefinition dateFieldDefinition = null;
			IDataFieldDefinition numberFieldDefinition = null;
			// The first item that resolves as a date becomes the date field, and later items skip
			// that check. Of the other items, the first that resolves as a number wins. For
			// example, if Time is a date column and Volume and Price are numeric,
			// "Time,Volume,Price" gives Time and Volume, and Price is ignored.
			foreach (var item in _EscapedCharacterStringUtility._split(valueEncodingOption.field, ","))
			{
				if (dateFieldDefinition == null)
				{
					var dataField = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
					if (dataField != null)
					{
						dateFieldDefinition = dataField;
						continue;
					}
				}
				if (numberFieldDefinition == null)
				{
					numberFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(item, plotDefinition._dataSchema, null);
				}
			}
			if(!(numberFieldDefinition is INumberDataFieldDefinition) || dateFieldDefinition == null)
			{
				return null;
			}
			return new _TransactionStockValueEncodingDefinition(plotDefinition, (INumberDataFieldDefinition)numberFieldDefinition,valueEncodingOption.excludeNulls);
		}
	}
}
