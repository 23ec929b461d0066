/*
 * Turns a Sankey plot definition and its data slices into a list of flows, one per source/target
 * pair or per slice. _initialize groups the slices by their from/to key and reduces the first
 * value encoding to a number for each group or slice. Each candidate flow is kept only if the
 * subclass's _checkNodes accepts its endpoints and _checkValue accepts its number under the plot's
 * showNulls and showNaNs settings. The kept flows become the plot's points, so _initialize must
 * run before _points is read.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyPlotDataModel : _PlotDataModel, ISankeyPlotDataModel
    {
        /// <summary>
        /// Filled only by _initialize; it stays empty until then or if initialization returns
        /// early.
        /// </summary>
        public List<ISankeyFlowDataModel> _flows { get; private set; }
        protected abstract bool _checkNodes(DataValueType source, DataValueType target);
        public _SankeyPlotDataModel(IDataSlices dataSource,
            IPlotDefinition definition) : base(dataSource, definition)
        {
            _flows = new List<ISankeyFlowDataModel>();
        }

        /// <summary>
        /// Flows are the plot's points, so they are exposed as the point list.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            return _flows.asArray<IPointDataModel>();
        }

        public override void _initialize()
        {
            ISankeyPlotDefinition plotDefinition = this._definition() as ISankeyPlotDefinition;
            List<IValueEncodingDefinition> valueEncodingDefinitions = plotDefinition._encodingsDefinition._valueEncodingDefinitions;
            ISankeyCategoryEncodingDefinition sankeyCategoryEncodingDefinition = plotDefinition._encodingsDefinition._getSankeyCategoryEncodingDefinition();
            // Without a value encoding or a Sankey category encoding, no flows are produced.
            if (valueEncodingDefinitions.Count <= 0) return;
            if (sankeyCategoryEncodingDefinition == null) return;
            // Only the first value encoding is used; any others are ignored.
            IAggregateValueEncodingDefinition vef = valueEncodingDefinitions.@get(0) as IAggregateValueEncodingDefinition;
            List<ISankeyGrouping> groupingModels = _SankeyGroupingModelBuilder._defaultGroupingModelBuilder._build(
                    new _SankeyGroupingBuilder(),
                    _dataSlices,
                    sankeyCategoryEncodingDefinition._sankeyGroupingDefinition);
            ShowNulls showNulls;
            ShowNulls showNaNs;
            showNulls = plotDefinition._plotOption.config.showNulls;
            showNaNs = plotDefinition._plotOption.config.showNaNs;
            foreach (var groupingModel in groupingModels)
            {
                IDataSlices dataSlices = groupingModel._dataSlices;
                var _from = groupingModel.key._from;
                var _to = groupingModel.key._to;
                IDataField valueDataField = vef._getDataFieldDefinition()._dataField;
                Aggregate? aggregate = vef._getAggregate();
                // With no aggregate, each slice becomes its own flow, reduced with Aggregate.List.
                // For example, a key A→B with three slices gives up to three flows, whereas with
                // an aggregate such as Sum it gives at most one.
                if (!aggregate.HasValue)
                {
                    dataSlices.forEach(slices =>
                    {
                        var sliceValue = _ToNumber(slices, valueDataField, Aggregate.List);
                        if (_checkNodes(_from, _to))
                            if (_checkValue(sliceValue, showNulls, showNaNs))
                                _flows.push(new ISankeyFlowDataModel[] { new _SankeyFlowDataModel(slices, _from, _to, sliceValue) });
                    });
                    // Skips the aggregated path below, so a group is never emitted both per slice
                    // and as a whole.
                    continue;
                }
                var v = _ToNumber(dataSlices, valueDataField, aggregate);
                if (_checkNodes(_from, _to))
                    if (_checkValue(v, showNulls, showNaNs))
                    {
                        _flows.push(new ISankeyFlowDataModel[] { new _SankeyFlowDataModel(dataSlices,
                        _from,
                        _to,
                        v) });
                        continue;
                    }
            }
        }

        /// <summary>
        /// Aggregates the slices for the field, then coerces the result to a number.
        /// </summary>
        private Nullable<double> _ToNumber(IDataSlices dataSlices, IDataField valueDataField, Aggregate? aggregate)
        {
            return _ToNumber(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, valueDataField, aggregate));
        }
        /// <summary>
        /// Numbers pass through unchanged and dates become their valueOf number. Booleans and
        /// strings become NaN, so the showNaNs setting decides whether they are kept. Any other
        /// type becomes null.
        /// </summary>
        private Nullable<double> _ToNumber(DataValueType value)
        {
            if (value == null) return null;
            if (Functions.TypeOf(value) == "number")
                return (Nullable<double>)value;
            if (value.Value is Date)
            {
                var dateValue = (Date)value;
                return dateValue.valueOf();
            }
            if (Functions.TypeOf(value) == "boolean")
                return Double.NaN;
            if (Functions.TypeOf(value) == "string")
                return Double.NaN;
            return null;
        }
        /// <summary>
        /// A null value is accepted at once when showNulls is Zeros; otherwise it goes on to the
        /// NaN and sign checks. NaN is kept only when showNaNs is Zeros. Any other number is kept
        /// only if it is zero or positive, so -5 is dropped and 0 is kept.
        /// </summary>
        private bool _checkValue(Nullable<double> value, ShowNulls showNulls, ShowNulls showNaNs)
        {
            if (value == null)
            {
                if (showNulls == ShowNulls.Zeros)
                    return true;
            }

            if (Functions.isNaN(value))
            {
                if (showNaNs == ShowNulls.Zeros)
                    return true;
                return false;
            }
            if (value >= 0) return true;
            return false;
        }
    }
}
