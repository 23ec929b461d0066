/*
 * Resolves Sankey tooltip tokens for a node in the XY layout, mapping its name, its weight and its
 * indexed incoming or outgoing flows to _DataValueInfo values built with the shared formatter.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SankeyXyNodeTooltipTextProxy : _SankeyNodeTooltipTextProxy<ISankeyXyNodeView> {
        public _SankeyXyNodeTooltipTextProxy(ISankeyXyNodeView nodeView, IStringFormatting stringFormatting) : base(nodeView, stringFormatting) { }
        /// <summary>
        /// Tokens other than name, value, income and outcome return null, as do income and outcome
        /// without an index. A fractional index is truncated by the int cast.
        /// </summary>
        public override IValue getTokenValue(string token, string path, double? index) {
            switch (token) {
                case "name": {
                        return new _DataValueInfo(this._nodeView._value, this._stringFormatting);
                    }
                case "value": {
                        return new _DataValueInfo(_DataValueTypeExtension._toDataValueType(this._nodeView._weight()), this._stringFormatting);
                    }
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
        /// The path selects the field: "name" gives the source node's value for an incoming flow,
        /// and "value" gives the weight. A null flow or any other path yields null.
        /// </summary>
        private IValue _getIncomeValue(ISankeyXyFlowView flowView, string path, bool isIncome, IStringFormatting stringFormatting) {
            if (flowView == null) {
                return null;
            }
            switch (path) {
                case "name": {
                        if (isIncome) {
                            return new _DataValueInfo(flowView._source._value, stringFormatting);
                        }
                        // Outcome names come from the flow's target node. A missing target
                        // produces a _DataValueInfo that wraps null, not a null result.
                        return new _DataValueInfo(flowView._target?._value, stringFormatting);
                    }
                case "value": {
                        return new _DataValueInfo((DataValueType)flowView._weight, stringFormatting);
                    }
                default: {
                        return null;
                    }
            }
        }
    }
}
