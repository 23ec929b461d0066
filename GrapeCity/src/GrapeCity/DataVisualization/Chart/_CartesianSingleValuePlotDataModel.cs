namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _CartesianSingleValuePlotDataModel : _CartesianPlotDataModel
    {
        public _CartesianSingleValuePlotDataModel(IDataSlices dataSlices, ICartesianPlotDefinition definition) : base(dataSlices, definition)
        {
        }

        protected List<ICartesianGroupDataModel> _createGroups()
        {
            var groups = new List<ICartesianGroupDataModel>();

            var xDimension = this._createXDimension(null, this._dataSlices);

            foreach(var yValueDefinition in this._cartesianPlotDefinition()._valueDefinitions())
            {
                var yDimension = this._createYDimension(yValueDefinition, this._dataSlices);

                groups.push(this._createGroup(xDimension, yDimension, null, yValueDefinition, this._dataSlices));
            }

            return groups;
        }

        // override
        public override void _initialize()
        {
            var groups = this._createGroups();
            this._createGroupSeriesList(groups);

            this.___groups = groups;
            this.___points = this._createPoints(groups);

            this.___seriesList = new List<ICartesianSeriesDataModel>();
            foreach(var group in groups)
            {
                this._excludeNullsFilterSeriesList(group._seriesList());

                this.___seriesList.push(group._filteredSeriesList().toArray());
            }
        }

        protected void _createGroupSeriesList(List<ICartesianGroupDataModel> groups)
        {
            var detailDefinitions = this._cartesianPlotDefinition()._detailDefinitions().filter(d => d._group != Group.Mirror);
            if (detailDefinitions == null || detailDefinitions.Count <= 0)
            {
                foreach(var group in groups)
                {
                    var series = this._createSeries(group, null, group._dataSlices);

                    if (series != null)
                    {
                        group._seriesList().push(series);
                    }
                }

                return;
            }

            var detailDefinition = detailDefinitions.get(0);
            var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(this._dataSlices, null, null);
            _TreeNodeUtility._traverseDFS<IQueryGrouping>(
                query.groupBy(new List<QueryGroupByOption>
                {
                    new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition, null))
                })
                    .query().groups,
                (grouping, index) =>
                {
                    foreach(var group in groups)
                    {
                        var detailValue = new _DetailValue(detailDefinition, grouping.key);
                        var series = this._createSeries(group, detailValue, grouping._dataSlices);

                        group._seriesList().push(series);
                    }
                },
                0
            );
        }

        protected List<ICartesianPointDataModel> _createPoints(List<ICartesianGroupDataModel> groups)
        {
            var points = new List<ICartesianPointDataModel>();
            foreach(var group in groups)
            {
                var groupY = group.Y();
                var seriesList = group._filteredSeriesList();

                var yValueDefinition = group._yValueDefinition();
                var yValueDimensionValueBuilder = _BuildInDimensionValueBuilderCollection._buildInDimensionValueBuilders()._dimensionValueBuilder(yValueDefinition, null, null);
                if (yValueDimensionValueBuilder == null)
                {
                    continue;
                }

                var columnDimensionValue = new _ZeroDimensionValue();

                foreach(var series in seriesList)
                {
                    IIterableCallBackType<IDataSlices> createPoints = (IDataSlices dataSlices) =>
                    {
                        var values = yValueDimensionValueBuilder._buildDimensionValues(dataSlices, yValueDefinition);

                        var rowDimensionValues = new List<IDimensionValue>();

                        if (!(groupY is IOrdinalDimension))
                        {
                            rowDimensionValues = values;
                        }
                        else
                        {
                            for(var index = 0; index < values.Count; index++)
                            {
                                foreach(var dimensionValue in groupY._dimensionValues())
                                {
                                    if (_DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(dimensionValue.rawValue, values[index].rawValue))
                                    {
                                        rowDimensionValues.push(dimensionValue);
                                        break;
                                    }
                                }
                            }
                        }

                        var point = this._createPoint(
                            group,
                            dataSlices,
                            columnDimensionValue,
                            rowDimensionValues,
                            series._detailValue()
                        );

                        if (point == null)
                        {
                            return;
                        }

                        points.push(point);
                        point._setSeries(series);
                        series.points().push(point);
                        group._points().push(point);
                    };

                    if (yValueDefinition is IAggregateValueEncodingDefinition yAggregateValueDefinition && yAggregateValueDefinition._getAggregate() == Aggregate.List)
                    {
                        series._dataSlices.forEach(createPoints);
                    }
                    else
                    {
                        createPoints(series._dataSlices);
                    }
                }
            }

            return points;
        }
    }
}
