/*
 * Describes a stock value encoding driven by one numeric transaction field, with its identifier
 * and label taken from that field's definition. Builders create it after resolving the field, and
 * equality and the null-exclusion filter build on the shared value-encoding base.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _TransactionStockValueEncodingDefinition : _ValueEncodingDefinition, ITransactionStockValueEncodingDefinition
	{
		public INumberDataFieldDefinition _transactionDataFieldDefinition { get; private set; }

		/// <summary>
		/// The base gets null as its third argument, and the identifier comes from the transaction
		/// field instead.
		/// </summary>
		public _TransactionStockValueEncodingDefinition(IPlotDefinition plotDefinition, INumberDataFieldDefinition transactionFieldDefinition,bool excludeNulls) :
			base(plotDefinition, excludeNulls, null)
		{
			_transactionDataFieldDefinition = transactionFieldDefinition;
		}
		public override string _getIdentifier()
		{
			return _transactionDataFieldDefinition._dataField._name;
		}
		public override string _getLabel()
		{
			return _transactionDataFieldDefinition._label;
		}
		public override IFilter _getExcludeNullsFilter()
		{
			if (!_excludeNulls)
			{
				return null;
			}
			// With exclusion on, the filter comes from the default built-in filter builders for
			// this plot's plugins, and null is passed as the first argument.
			return _BuildInFieldFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _plotDefinition._pluginCollection);
		}

		public override bool equalsWith(IEncodingDefinition definition)
		{
			if (this == definition)
			{
				return true;
			}
			if (!base.equalsWith(definition))
			{
				return false;
			}
			if (!(definition is ITransactionStockValueEncodingDefinition))
			{
				return false;
			}
			var valueBichunkEncodingDefinition = (ITransactionStockValueEncodingDefinition)definition;
			return _transactionDataFieldDefinition.equalsWith(valueBichunkEncodingDefinition._transactionDataFieldDefinition);
		}
	}
}
