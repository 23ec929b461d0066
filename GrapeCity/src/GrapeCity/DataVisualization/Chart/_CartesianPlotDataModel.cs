/*
 * Builds the data model behind a Cartesian plot. It owns the groups, series and points, and
 * provides the X and Y dimension builders and the factories that create each of them. The
 * `_createPoint` factory picks a point type from the group's Y value definition.
 * `_excludeNullsFilterSeriesList` marks series and their points as filtered. The three
 * `_totalValue*` methods sum absolute point values within a group and cache each sum in a map
 * keyed by group index. Each cache is filled on the first request for a key and then reused.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart{
    public abstract class _CartesianPlotDataModel:_PlotDataModel,ICartesianPlotDataModel
    {
        /// <summary>
        /// Builds the X dimension from the value definition and the plot's detail definitions,
        /// using the first axis option of type X, or null when the definition has none.
        /// </summary>
        protected virtual IDimension _createXDimension(IValueEncodingDefinition valueDefinition,IDataSlices dataSlices)
        {
            {
                var builder=(new _DimensionBuilder());
                var axisOptions=this._definition()._axisOptions.filter((option) =>
                {
                    return ((option.type)==(GrapeCity.DataVisualization.Options.AxisType.X));
                }
                );
                var detailDefinitions=this._cartesianPlotDefinition()._detailDefinitions();
                return builder.build(valueDefinition,detailDefinitions,axisOptions.Count > 0 ? axisOptions[0] : null,dataSlices);
            }
        }
        /// <summary>
        /// Mirrors `_createXDimension`, but takes the first Y-type axis option. Only the first
        /// matching option is used, so any later Y options are ignored here.
        /// </summary>
        protected virtual IDimension _createYDimension(IValueEncodingDefinition valueDefinition,IDataSlices dataSlices)
        {
            {
                var builder=(new _DimensionBuilder());
                var axisOptions=this._definition()._axisOptions.filter((option) =>
                {
                    return ((option.type)==(GrapeCity.DataVisualization.Options.AxisType.Y));
                }
                );
                var detailDefinitions=this._cartesianPlotDefinition()._detailDefinitions();
                return builder.build(valueDefinition,detailDefinitions,axisOptions.Count > 0 ? axisOptions[0] : null,dataSlices);
            }
        }
        /// <summary>
        /// Starts with empty group, series and point lists and empty total caches. The caches are
        /// filled lazily by the `_totalValue*` methods.
        /// </summary>
        public _CartesianPlotDataModel(IDataSlices dataSlices,ICartesianPlotDefinition definition):base(dataSlices,definition)
        {
            this.___groups=new List<ICartesianGroupDataModel>();
            this.___seriesList=new List<ICartesianSeriesDataModel>();
            this.___points=new List<ICartesianPointDataModel>();
            this.__totalValueByGroupMap=new Dictionary<double,double?>();
            this.__totalValueByDetailValueMap=new Dictionary<double,Dictionary<double,double?>>();
            this.__totalValueByCategoryValueMap=new Dictionary<double,Dictionary<double,double?>>();
        }
        public ICartesianPlotDefinition _cartesianPlotDefinition()
        {
            // The `as` cast yields null when the base definition is not a Cartesian plot
            // definition, so callers that chain off the result depend on the constructor's typed
            // argument.
            return this._definition() as ICartesianPlotDefinition;
        }
        /// <summary>
        /// Marks series as filtered in place. Series with no detail value are never touched. An
        /// empty series is filtered whether or not its definition excludes nulls. A series whose
        /// `_isNulls()` is true is filtered, along with every one of its points, only when its
        /// detail definition has `_excludeNulls` set.
        /// </summary>
        protected void _excludeNullsFilterSeriesList(List<ICartesianSeriesDataModel> seriesList)
        {
            {
                var __iter334=seriesList;
                var __len334=__iter334.Count;
                for(var __i334=0;(__i334) < (__len334);++__i334)
                {
                    var series=__iter334[__i334];
                    var detailValue=series._detailValue();
                    if (detailValue==default(IDetailValue))
                    {
                        continue;
                    }
                    // This check comes before the `_excludeNulls` check, so an empty series with a
                    // detail value is hidden even when nulls are kept.
                    if (((series._points().Count)==(0)))
                    {
                        series._filtered=true;
                        continue;
                    }
                    if (!detailValue._definition()._excludeNulls)
                    {
                        continue;
                    }
                    if (series._isNulls())
                    {
                        {
                            series._filtered=true;
                            {
                                var __iter335=series.points();
                                var __len335=__iter335.Count;
                                for(var __i335=0;(__i335) < (__len335);++__i335)
                                {
                                    var point=__iter335[__i335];
                                    point._filtered=true;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a group index to the sum of absolute point values in that group. A missing entry
        /// means the sum has not been computed yet.
        /// </summary>
        readonly Dictionary<double,double?> __totalValueByGroupMap;
        /// <summary>
        /// Maps a group index to an inner map. The inner map goes from a series index (or -1 when
        /// the point has no detail value) to the summed absolute values.
        /// </summary>
        readonly Dictionary<double,Dictionary<double,double?>> __totalValueByDetailValueMap;
        /// <summary>
        /// Maps a group index to an inner map. The inner map goes from the index of an X value
        /// within that group's X dimension to the summed absolute values at that X.
        /// </summary>
        readonly Dictionary<double,Dictionary<double,double?>> __totalValueByCategoryValueMap;
        /// <summary>
        /// Returns the sum of absolute values of all points in the point's group. For example, a
        /// group holding points with values 3, -5 and 2 yields 10. The first call for a group seeds
        /// the cache with 0 and then accumulates, so later calls for any point in that group return
        /// the cached sum without rescanning.
        /// </summary>
        public double _totalValue(ICartesianPointDataModel point)
        {
            {
                // The cache is keyed by the group's position in `_groups()`, not by the group
                // object, so it relies on that list's order staying fixed once totals are
                // requested.
                var groupIndex=ArrayExtension.indexOf(this._groups(),point._group());
                var categoryGroupTotalValue=this.__totalValueByGroupMap.@get(groupIndex);
                if (!categoryGroupTotalValue.HasValue)
                {
                    {
                        this.__totalValueByGroupMap.set(groupIndex,(0));
                        {
                            var __iter337=this._points();
                            var __len337=__iter337.Count;
                            for(var __i337=0;(__i337) < (__len337);++__i337)
                            {
                                ICartesianPointDataModel p=(ICartesianPointDataModel)__iter337[__i337];
                                if ((p._group())!=(point._group()))
                                {
                                    continue;
                                }
                                this.__totalValueByGroupMap.set(groupIndex,this.__totalValueByGroupMap.@get(groupIndex).Value + Math.abs(p._value()));
                            }
                        }
                    }
                }
                return this.__totalValueByGroupMap.@get(groupIndex).Value;
            }
        }
        /// <summary>
        /// Returns the sum of absolute values of the points in the same group that share this
        /// point's detail value. Points without a detail value are totalled together with each
        /// other. For example, if a group holds series A with values 4 and -6 and series B with
        /// value 1, a point of A yields 10.
        /// </summary>
        public double _totalValueByDetailsValue(ICartesianPointDataModel point)
        {
            {
                var groupIndex=ArrayExtension.indexOf(this._groups(),point._group());
                if (this.__totalValueByDetailValueMap.@get(groupIndex)==null)
                {
                    this.__totalValueByDetailValueMap.set(groupIndex,new Dictionary<double,double?>());
                }
                var categoryGroup=this.__totalValueByDetailValueMap.@get(groupIndex);
                var detailValue=point._detailValue();
                // Stays -1 when the point has no detail value. Otherwise it becomes the index of
                // the first series in `_seriesList()` whose detail value compares equal under
                // `_DetailValueEqualityComparer`.
                double key=-1;
                if (detailValue!=default(IDetailValue))
                {
                    var __iter338=this._seriesList();
                    var __len338=__iter338.Count;
                    for(var __i338=0;(__i338) < (__len338);++__i338)
                    {
                        var series=__iter338[__i338];
                        {
                            if (series._detailValue() == default(IDetailValue))
                            {
                                continue;
                            }
                            if (_DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(detailValue,series._detailValue()))
                            {
                                key=__i338;
                                break;
                            }
                        }
                    }
                }
                // Computed once per group and key. The running total is seeded with 0, so a group
                // with no matching points caches and returns 0.
                if (!categoryGroup.@get(key).HasValue)
                {
                    categoryGroup.set(key,(0));
                    {
                        var __iter339=this._points();
                        var __len339=__iter339.Count;
                        for(var __i339=0;(__i339) < (__len339);++__i339)
                        {
                            ICartesianPointDataModel p=(ICartesianPointDataModel)__iter339[__i339];
                            if (p._group()!=point._group())
                            {
                                continue;
                            }
                            // A point with no detail value sums only other points that also lack
                            // one.
                            if (detailValue==default(IDetailValue))
                            {
                                if (p._detailValue() != default(IDetailValue))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // This sum is limited to the group of the point, so only matching
                                // points from this group add to the total cached under this
                                // group's index.
                                if ((p._detailValue()==default(IDetailValue))||(!(_DetailValueEqualityComparer._detailValueEqualityComparer._equalsWith(p._detailValue(),detailValue))))
                                {
                                    continue;
                                }
                            }
                            categoryGroup.set(key,categoryGroup.@get(key).Value + Math.abs(p._value()));
                        }
                    }
                }
                return categoryGroup.@get(key).Value;
            }
        }
        /// <summary>
        /// Returns the sum of absolute values of the points in the same group that share this
        /// point's X value. For example, two points at the same X with values 2 and -3 give 5. The
        /// cache key is the X value's position in the group's X dimension values.
        /// </summary>
        public double _totalValueByCategoryValue(ICartesianPointDataModel point)
        {
            {
                var groupIndex=ArrayExtension.indexOf(this._groups(),point._group());
                if (this.__totalValueByCategoryValueMap.@get(groupIndex)==null)
                {
                    this.__totalValueByCategoryValueMap.set(groupIndex,new Dictionary<double,double?>());
                }
                var categoryGroup=this.__totalValueByCategoryValueMap.@get(groupIndex);
                // The X index is looked up in this group's own X dimension, so equal indexes in
                // different groups live in separate inner maps.
                var xDimensionValues=point._group().X()._dimensionValues();
                var xValue=point._xValue();
                var xIndex=ArrayExtension.indexOf(xDimensionValues,xValue);
                if (!categoryGroup.@get(xIndex).HasValue)
                {
                    categoryGroup.set(xIndex,(0));
                    {
                        var __iter340=this._points();
                        var __len340=__iter340.Count;
                        for(var __i340=0;(__i340) < (__len340);++__i340)
                        {
                            ICartesianPointDataModel p=(ICartesianPointDataModel)__iter340[__i340];
                            if (p._group()!=point._group())
                            {
                                continue;
                            }
                            // X values are compared by reference. The one exception is that two
                            // distinct `_ZeroDimensionValue` instances are treated as the same
                            // category and summed together.
                            if (p._xValue()!=xValue)
                            {
                                if (!((p._xValue()) is _ZeroDimensionValue) || !((xValue) is _ZeroDimensionValue))
                                {
                                    continue;
                                }
                            }
                            categoryGroup.set(xIndex,categoryGroup.@get(xIndex).Value + Math.abs(p._value()));
                        }
                    }
                }
                return categoryGroup.@get(xIndex).Value;
            }
        }
        /// <summary>
        /// Flattens groups, then each group's series, then each series' points into a new list in
        /// that order, skipping null entries. Because a fresh list is built on every call, each
        /// cache fill in the `_totalValue*` methods rescans all points.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            var result=new List<IPointDataModel>();
            {
                var __iter341=this._groups();
                var __len341=__iter341.Count;
                for(var __i341=0;(__i341) < (__len341);++__i341)
                {
                    var group=__iter341[__i341];
                    {
                        var __iter342=group._seriesList();
                        var __len342=__iter342.Count;
                        for(var __i342=0;(__i342) < (__len342);++__i342)
                        {
                            var series=__iter342[__i342];
                            {
                                var __iter343=series.points();
                                var __len343=__iter343.Count;
                                for(var __i343=0;(__i343) < (__len343);++__i343)
                                {
                                    var point=__iter343[__i343];
                                    {
                                        if (point == null) continue;
                                        result.push(point);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        protected List<ICartesianGroupDataModel> ___groups;
        /// <summary>
        /// Returns the live list rather than a copy, so additions made through it change what
        /// `_points()` and the totals see.
        /// </summary>
        public List<ICartesianGroupDataModel> _groups()
        {
            return this.___groups;
        }
        protected List<ICartesianSeriesDataModel> ___seriesList;
        /// <summary>
        /// Holds series across all groups. `_totalValueByDetailsValue` uses positions in this list
        /// as cache keys.
        /// </summary>
        public List<ICartesianSeriesDataModel> _seriesList()
        {
            return this.___seriesList;
        }
        protected List<ICartesianPointDataModel> ___points;
        /// <summary>
        /// Each group is created with this model as its owner, along with the X and Y dimensions
        /// and the two value definitions. Later, `_createPoint` reads the Y definition back through
        /// `_yValueDefinition()`.
        /// </summary>
        protected ICartesianGroupDataModel _createGroup(IDimension xDimension,IDimension yDimension,IValueEncodingDefinition xDefinition,IValueEncodingDefinition valueDefinition,IDataSlices dataSlices)
        {
            return (new _CartesianGroupDataModel(this,xDimension,yDimension,xDefinition,valueDefinition,dataSlices));
        }
        /// <summary>
        /// Creates a series owned by this model and bound to the given group and detail value.
        /// </summary>
        protected ICartesianSeriesDataModel _createSeries(ICartesianGroupDataModel group,IDetailValue detailValue,IDataSlices dataSlices)
        {
            return (new _CartesianSeriesDataModel(this,group,detailValue,dataSlices));
        }
        /// <summary>
        /// A point needs a non-null X value and at least one Y value. An empty Y list returns
        /// false.
        /// </summary>
        protected bool _canCreatePoint(IDimensionValue xValue,List<IDimensionValue> yValues)
        {
            if (xValue==default(IDimensionValue))
            {
                return false;
            }
            if ((yValues.Count) <= (0))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the X or Y values are unusable, when the group has no Y value
        /// definition, or when that definition is of an unrecognised kind. Range definitions are
        /// checked first, so a definition that matches several interfaces produces a range point.
        /// </summary>
        protected virtual ICartesianPointDataModel _createPoint(ICartesianGroupDataModel group,IDataSlices dataSlices,IDimensionValue xValue,List<IDimensionValue> yValues,IDetailValue detailValue)
        {
            if (!this._canCreatePoint(xValue,yValues))
            {
                return null;
            }
            var valueDefinition=group._yValueDefinition();
            if (valueDefinition==null)
            {
                return null;
            }
            if (valueDefinition is IRangeValueEncodingDefinition)
            {
                return (new _RangeValuePointDataModel(this,group,dataSlices,xValue,yValues,detailValue));
            }
            // Aggregate and plain XY definitions both produce an XY value point. They differ only
            // in which interface matched.
            if (valueDefinition is IAggregateValueEncodingDefinition)
            {
                return (new _XyValuePointDataModel(this,group,dataSlices,xValue,yValues,detailValue));
            }
            if (valueDefinition is IXyValueEncodingDefinition)
            {
                return (new _XyValuePointDataModel(this,group,dataSlices,xValue,yValues,detailValue));
            }
            return null;
        }
    }
}
