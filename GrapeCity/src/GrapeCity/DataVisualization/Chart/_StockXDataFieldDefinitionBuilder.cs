/*
 * Builds x-field definitions for stock charts: date fields get a date definition and string fields
 * a plain one.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _StockXDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
	{
		public static readonly _StockXDataFieldDefinitionBuilder _stockXDataFieldDefinitionBuilder = new _StockXDataFieldDefinitionBuilder();

		protected override IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
		{
			if (dataField is IDateDataField)
			{
				return new _DateDataFieldDefinition((IDateDataField)dataField, format, label);
			}
			else if(dataField is IStringDataField)
			{
				return new _DataFieldDefinition(dataField, format, label);
			}
			else
			{
				// Other field types, such as numbers, give null, so they cannot become the stock x
				// field.
				return null;
			}
		}
	}
}
