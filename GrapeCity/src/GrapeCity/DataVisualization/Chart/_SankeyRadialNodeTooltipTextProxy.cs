/*
 * Resolves Sankey tooltip tokens for a node in the radial layout. It reads the node's name, its
 * weight and its indexed incoming or outgoing flows, and wraps each result with the shared
 * formatter as a _DataValueInfo.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SankeyRadialNodeTooltipTextProxy : _SankeyNodeTooltipTextProxy<ISankeyRadialNodeView> {
        public _SankeyRadialNodeTooltipTextProxy(ISankeyRadialNodeView nodeView, IStringFormatting stringFormatting) : base(nodeView, stringFormatting) { }

        public override IValue getTokenValue(string token, string path, double? index) {
            switch (token) {
                case "name": {
                        return new _DataValueInfo(this._nodeView._value, this._stringFormatting);
                    }
                case "value": {
                        return new _DataValueInfo(_DataValueTypeExtension._toDataValueType(this._nodeView._weight()), this._stringFormatting);
                    }
                // Income and outcome need an index. The double is cast to int, which drops any
                // fraction, so 1.7 selects entry 1. Without an index the switch falls through and
                // returns null.
                case "income" when index.HasValue: {
                        return this._getIncomeValue(ArrayExtension.get(this._nodeView._incomes, (int)index.Value), path, true, this._stringFormatting);
                    }
                case "outcome" when index.HasValue: {
                        return this._getIncomeValue(ArrayExtension.get(this._nodeView._outcomes, (int)index.Value), path, false, this._stringFormatting);
                    }
            }
            return null;
        }

        /// <summary>
        /// Serves both flow directions. Path "name" reports the flow's source node for incomes and
        /// its target node for outcomes, and path "value" reports the flow weight. A null flow or
        /// any other path gives null.
        /// </summary>
        private IValue _getIncomeValue(ISankeyRadialFlowView flowView, string path, bool isIncome, IStringFormatting stringFormatting) {
            if (flowView == null) {
                return null;
            }
            switch (path) {
                case "name": {
                        if (isIncome) {
                            return new _DataValueInfo(flowView._source._value, stringFormatting);
                        }
                        return new _DataValueInfo(flowView._target._value, stringFormatting);
                    }
                case "value": {
                        return new _DataValueInfo(flowView._weight, stringFormatting);
                    }
                default: {
                        return null;
                    }
            }
        }
    }
}
