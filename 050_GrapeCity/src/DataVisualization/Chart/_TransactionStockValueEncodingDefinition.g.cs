using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TransactionStockValueEncodingDefinition : _ValueEncodingDefinition, ITransactionStockValueEncodingDefinition, IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        public _TransactionStockValueEncodingDefinition(IPlotDefinition plotDefinition, INumberDataFieldDefinition transactionFieldDefinition, bool excludeNulls) : base(plotDefinition, excludeNulls, null) => _transactionDataFieldDefinition = transactionFieldDefinition;

        public INumberDataFieldDefinition _transactionDataFieldDefinition { get; private set; }

        public override string _getIdentifier() => _transactionDataFieldDefinition._dataField._name;

        public override string _getLabel() => _transactionDataFieldDefinition._label;

        public override IFilter _getExcludeNullsFilter() => _excludeNulls ? _BuildInFieldFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, _plotDefinition._pluginCollection) : null;

        public override bool equalsWith(IEncodingDefinition definition) => this == definition || (definition is ITransactionStockValueEncodingDefinition definition2 && base.equalsWith(definition)) && _transactionDataFieldDefinition.equalsWith(definition2._transactionDataFieldDefinition);
    }
}
