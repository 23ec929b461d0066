/*
 * Turns grouped data slices into the flows of a sankey plot. A builder first checks that the
 * definition is a sankey one, then creates a radial or an xy model and calls _initialize on it.
 * _initialize groups the slices by a key that holds a source and a target, and makes flows from
 * those groups. The flows sit in one list that also serves as the model's points. Each flow must
 * pass a node check, which differs by subclass, and a value filter that follows the showNulls and
 * showNaNs settings.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using GrapeCity.DataVisualization.TypeScript;

using d = System.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyPlotDataModel : _PlotDataModel, ISankeyPlotDataModel
    {
        /// <summary>
        /// Decides whether a source/target pair may become a flow. _initialize asks this for every
        /// candidate flow, before the value filter or together with it.
        /// </summary>
        protected abstract bool _checkNodes(Options.DataValueType source, Options.DataValueType target);

        
        /// <summary>
        /// Filled only by _initialize, which only appends. Calling it twice would add each flow
        /// again.
        /// </summary>
        private List<ISankeyFlowDataModel> flowList;

        public List<ISankeyFlowDataModel> _flows { get => flowList; private set => flowList = value; }

        public _SankeyPlotDataModel(IDataSlices dataSource, IPlotDefinition definition) : base(dataSource, definition)
        {
            _flows = new List<ISankeyFlowDataModel>();
        }

        public override List<IPointDataModel> _points()
        {
            // The flows are the plot's points, so anything that reads points sees the same items
            // as _flows.
            return _flows.asArray<IPointDataModel>();
        }

        public override void _initialize()
        {
            var plotDefinition = (_definition() as ISankeyPlotDefinition);
            var valueEncodingDefinitions = plotDefinition._encodingsDefinition._valueEncodingDefinitions;

            var sankeyCategoryEncodingDefinition = plotDefinition._encodingsDefinition._getSankeyCategoryEncodingDefinition();


            // Nothing is built unless there is at least one value encoding and a sankey category
            // encoding. Only the first value encoding is used.
            if (valueEncodingDefinitions.Count > 0 && sankeyCategoryEncodingDefinition != null)
            {
                var d = valueEncodingDefinitions.get(0) as IAggregateValueEncodingDefinition;

                // Each resulting group carries a key whose _from and _to become the flow's source
                // and target.
                var v = _SankeyGroupingModelBuilder._defaultGroupingModelBuilder._build(new _SankeyGroupingBuilder(), _dataSlices, sankeyCategoryEncodingDefinition._sankeyGroupingDefinition);

                var showNulls = plotDefinition._plotOption.config.showNulls;
                var showNaNs = plotDefinition._plotOption.config.showNaNs;

                foreach (var g in v)
                {
                    var groupedDataSlice = g._dataSlices;

                    var source = g.key._from;
                    var target = g.key._to;

                    var dataField = d._getDataFieldDefinition()._dataField;
                    var agg = d._getAggregate();

                    // With no aggregate, each slice in the group becomes its own flow, read with
                    // the List aggregate. The continue skips the group-level flow below.
                    if (agg == null)
                    {
                        groupedDataSlice.forEach(new IIterableCallBackType<IDataSlices>(dataSlice =>
                        {
                            var sliceValue = _getValue(dataSlice, dataField, Options.Aggregate.List);
                            if (_checkNodes(source, target) && _checkValue(sliceValue, showNulls, showNaNs))
                            {
                                _flows.push(new _SankeyFlowDataModel(dataSlice, source, target, sliceValue));
                            }
                        }));
                        continue;
                    }

                    // With an aggregate, the whole group collapses into one value and at most one
                    // flow.
                    var value = _getValue(groupedDataSlice, dataField, agg);
                    if (_checkNodes(source, target))
                    {
                        if (!_checkValue(value, showNulls, showNaNs))
                        {
                            continue;
                        }
                        _flows.push(new _SankeyFlowDataModel(groupedDataSlice, source, target, value));
                    };
                }
            }
        }

        /// <summary>
        /// Aggregates the field over the slices, then maps the result to a number with _asNumber.
        /// </summary>
        private double? _getValue(IDataSlices groupedDataSlice, IDataField d, Options.Aggregate? agg)
        {
            double? value;

            var valueType = _DataSlicesAggregate._defaultAggregate._aggregate(groupedDataSlice, d, agg, null);
            value = _asNumber(valueType);
            return value;
        }

        /// <summary>
        /// Maps an aggregate result to a nullable number. Null gives null, a Date gives its
        /// valueOf, and a number is kept as it is. A string or a boolean gives NaN, and any other
        /// type gives null.
        /// </summary>
        private double? _asNumber(Options.DataValueType v)
        {
            double? value;

            // The Date test comes before the typeof tests, so a Date is always read through
            // valueOf.
            switch (null == v ? "null" :
            v.Value is TypeScript.Date ? "date" :
            TypeScript.Functions.TypeOf(v) == "string" ? "string" :
            TypeScript.Functions.TypeOf(v) == "number" ? "number" :
            v.Value is bool ? "boolean" :
                "") {
                case "null":
                    return null;
                case "date":
                    var d = (TypeScript.Date)v;
                    value = d.valueOf();
                    break;
                case "number":
                    value = (double?)v;
                    break;
                case "string":
                case "boolean":
                    value = double.NaN;
                    break;
                default:
                    value = null;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Returns whether a value may become a flow. A null value passes only when showNulls is
        /// Zeros, and NaN passes only when showNaNs is Zeros. Any other value must be at least
        /// zero: 5 passes, 0 passes and -3 fails. NaN with showNaNs not set to Zeros fails at the
        /// last comparison, because NaN &gt;= 0 is false.
        /// </summary>
        private bool _checkValue(double? value, Options.ShowNulls showNulls, Options.ShowNulls showNaNs)
        {
            if (value == null)
            {
                if (showNulls == Options.ShowNulls.Zeros)
                {
                    return true;
                }
            }

            if (TypeScript.Functions.isNaN(value))
            {
                if (showNaNs == Options.ShowNulls.Zeros)
                {
                    return true;
                }
            }

            // A null that did not pass through showNulls reaches this point and is rejected here;
            // the comparison below is never reached with null.
            if (value == null)
            {
                return false;
            }

            return value >= 0;
        }
    }

    public abstract class _SankeyPlotDataModelBuilder : IPlotDataBuilder
    {
        /// <summary>
        /// Returns null for a non-sankey definition. Otherwise the subclass creates the model, and
        /// it is initialized before it is returned, so callers get its flows already filled.
        /// </summary>
        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            if (plotDefinition is ISankeyPlotDefinition)
            {
                var p = _createData(plotDefinition, dataSlices);
                p._initialize();
                return p;
            }

            return null;
        }

        protected abstract IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices);
    }

    public class _SankeyRadialPlotDataModel : _SankeyPlotDataModel
    {
        public _SankeyRadialPlotDataModel(IDataSlices dataSource, IPlotDefinition definition) : base(dataSource, definition)
        {
        }

        /// <summary>
        /// The radial layout rejects a pair unless both the source and the target are present and
        /// neither is NaN.
        /// </summary>
        protected override bool _checkNodes(Options.DataValueType source, Options.DataValueType target)
        {
            if (source == null || target == null)
            {
                return false;
            }

            if (_DataValueTypeUtility._isNaN(source) || _DataValueTypeUtility._isNaN(target))
            {
                return false;
            }

            return true;
        }
    }

    public class _SankeyRadialPlotDataModelBuilder : _SankeyPlotDataModelBuilder
    {
        public _SankeyRadialPlotDataModelBuilder()
        {
        }

        /// <summary>
        /// Sets the shared instance once, when the type is first used.
        /// </summary>
        static _SankeyRadialPlotDataModelBuilder()
        {
            _defaultBuilder = new _SankeyRadialPlotDataModelBuilder();
        }

        protected override IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _SankeyRadialPlotDataModel(dataSlices, plotDefinition);
        }

        public static readonly _SankeyRadialPlotDataModelBuilder _defaultBuilder;
    }

    public class _SankeyXyPlotDataModel : _SankeyPlotDataModel
    {
        public _SankeyXyPlotDataModel(IDataSlices dataSource, IPlotDefinition definition) : base(dataSource, definition)
        {
        }

        /// <summary>
        /// The xy layout checks only the source. A null or NaN target still yields a flow.
        /// </summary>
        protected override bool _checkNodes(Options.DataValueType source, Options.DataValueType target)
        {
            if (source == null)
            {
                return false;
            }

            if (_DataValueTypeUtility._isNaN(source))
            {
                return false;
            }

            return true;
        }
    }

    public class _SankeyXyPlotDataModelBuilder : _SankeyPlotDataModelBuilder
    {
        public _SankeyXyPlotDataModelBuilder()
        {
        }

        static _SankeyXyPlotDataModelBuilder()
        {
            _defaultBuilder = new _SankeyXyPlotDataModelBuilder();
        }

        protected override IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _SankeyXyPlotDataModel(dataSlices, plotDefinition);
        }

        public static readonly _SankeyXyPlotDataModelBuilder _defaultBuilder;
    }

    /// <summary>
    /// Holds the grouping key next to the slices it covers, which are handed to the base model.
    /// </summary>
    public class _SankeyGrouping : _DataModel, ISankeyGrouping
    {
        public _SankeyGrouping(ISankeyGroupingKey key, IDataSlices dataSlices): base(dataSlices)
        {
            this.key = key;
        }

        
        private ISankeyGroupingKey groupingKey;

        public ISankeyGroupingKey key { get => groupingKey; private set => groupingKey = value; }
    }

    public class _SankeyGroupingBuilder : IGroupingBuilder<ISankeyGroupingKey, ISankeyGrouping>
    {
        /// <summary>
        /// A null key gives no grouping, so those slices are left out of the groups that
        /// _initialize walks.
        /// </summary>
        public ISankeyGrouping _buildGrouping(ISankeyGroupingKey groupingKey, IDataSlices dataSlices, ISankeyGrouping parent, IDataFieldDefinition dataFieldDefinition)
        {
            if (groupingKey == null)
            {
                return null;
            }
            return new _SankeyGrouping(groupingKey, dataSlices);
        }
    }
}
