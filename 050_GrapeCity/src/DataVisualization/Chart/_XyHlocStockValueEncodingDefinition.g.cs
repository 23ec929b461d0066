using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XyHlocStockValueEncodingDefinition : _HlocStockValueEncodingDefinition, IHlocStockValueEncodingDefinition, IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>, IXyStyleValueEncodingDefinition
    {
        private readonly IXFieldEncodingDefinition _xFieldEncodingDefinition;

        public _XyHlocStockValueEncodingDefinition(IPlotDefinition plotDefinition, IXFieldEncodingDefinition dimensionDefinition, INumberDataFieldDefinition highField, INumberDataFieldDefinition lowField, INumberDataFieldDefinition openField, INumberDataFieldDefinition closeField, bool excludeNulls) : base(plotDefinition, highField, lowField, openField, closeField, excludeNulls) => _xFieldEncodingDefinition = dimensionDefinition;

        public IXFieldEncodingDefinition _getXFieldEncodingDefinition() => _xFieldEncodingDefinition;

        public override bool equalsWith(IEncodingDefinition definition) => this == definition || (definition is IXyStyleValueEncodingDefinition definition2 && base.equalsWith(definition)) && _getXFieldEncodingDefinition().equalsWith(definition2._getXFieldEncodingDefinition());
    }
}
