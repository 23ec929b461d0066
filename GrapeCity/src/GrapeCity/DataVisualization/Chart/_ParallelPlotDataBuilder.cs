/*
 * Turns a parallel plot definition and its data slices into a plot data model. The builder accepts
 * only parallel definitions and picks a model from the type of the single value definition. It
 * then initializes the model. The value model makes one category value per field definition. It
 * makes its series either one per data slice, or one per slice inside each group of the detail
 * field. Each point stores its y raw value under its category value's string, so a point carries
 * one entry per category it represents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelPlotDataBuilder : IPlotDataBuilder
    {
        /// <summary>
        /// Returns null for any definition that is not a parallel one. Initialization runs only
        /// when a model was actually created.
        /// </summary>
        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            if (plotDefinition is IParallelPlotDefinition)
            {
                var data = _createData(plotDefinition as IParallelPlotDefinition, dataSlices);
                if (data != null)
                {
                    data._initialize();
                }
                return data;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the value definitions are missing, when there is not exactly one, or
        /// when the one present matches neither supported type.
        /// </summary>
        protected IPlotDataModel _createData(IParallelPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            var valueDefinitions = plotDefinition._getValueDefinitions();
            IValueEncodingDefinition valueDefinition = null;
            if (valueDefinitions == null)
            {
                return null;
            }
            switch (valueDefinitions.Length)
            {
                case 1:
                    valueDefinition = valueDefinitions.get(0);

                    // The parallel check runs first, so a definition that implements both
                    // interfaces gets a value model rather than a category model.
                    if (valueDefinition is IParallelValueEncodingDefinition)
                    {
                        return new _ParallelValuePlotDataModel(dataSlices, plotDefinition, valueDefinition as IParallelValueEncodingDefinition);
                    }
                    if (valueDefinition is IAggregateValueEncodingDefinition)
                    {
                        // An aggregate value needs a category encoding to group by; without one no
                        // model is built.
                        if (plotDefinition._getCategoryEncodingDefinition() != null)
                        {
                            return new _ParallelCategoryPlotDataModel(dataSlices, plotDefinition, valueDefinition as IAggregateValueEncodingDefinition, plotDefinition._getCategoryEncodingDefinition());
                        }
                        return null;
                    }
                    break;
                default: break;
            }
            return null;
        }
    }



    public class _ParallelValuePlotDataModel : _BaseParallelPlotDataModel<IParallelValueEncodingDefinition>
    {
        public _ParallelValuePlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, IParallelValueEncodingDefinition valueDefinition) :
            base(dataSlices, definition, valueDefinition)
        {
        }


        /// <summary>
        /// Each field definition becomes one category, in field order. Its data value type comes
        /// from the data field name.
        /// </summary>
        protected override List<IParallelCategoryValueModel> _createCategoryValues(IParallelValueEncodingDefinition valueDefinition)
        {

            var categoryValues = new List<IParallelCategoryValueModel>();
            var fieldDefinitions = valueDefinition._getFieldDefinitions();
            for (var i = 0; i < fieldDefinitions.Length; i++)
            {
                var fieldDefinition = fieldDefinitions[i];
                // Passing the current Count before the push gives indexes 0, 1, 2… matching each
                // category's position in the list.
                categoryValues.push(new _ParallelCategoryValueModel(
                _DataValueTypeExtension._toDataValueType(fieldDefinition._dataField._name), fieldDefinition._label, fieldDefinition, this._dataSlices, categoryValues.Count));
            }
            return categoryValues;
        }


        protected override List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, IParallelValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition)
        {
            var seriesList = new List<IParallelSeriesDataModel>();
            // With no detail field, every data slice yields its own series in slice order.
            if (detailDefinition == null)
            {
                dataSlices.forEach((slices) =>
                {
                    var item = this._createSeries(slices, valueDefinition, null);
                    if (item != null)
                    {
                        seriesList.push(item);
                    }
                });
            }
            else
            {

                // Groups all slices by the detail field, using its sort definition. The groups are
                // then walked depth-first from level 0, so series follow the sorted group order.
                var query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices, null, null);
                var groupByOptions = new List<QueryGroupByOption>();
                groupByOptions.push(new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition, null)));
                _TreeNodeUtility._traverseDFS<IQueryGrouping>(query.groupBy(groupByOptions).query().groups, (grouping, level) =>
                {

                    grouping._dataSlices.forEach((slices) =>
                    {
                        // Tagging the series with the group key lets later code tell series apart
                        // by their detail value.
                        var item = this._createSeries(slices, valueDefinition, new _DetailValue(detailDefinition, grouping.key));
                        // When the detail excludes nulls, series whose values are all null are
                        // dropped.
                        if (item != null && (!detailDefinition._excludeNulls || !item._isNulls()))
                        {
                            seriesList.push(item);
                        }
                    });
                }, 0);


            }
            return seriesList;
        }

        protected IParallelSeriesDataModel _createSeries(IDataSlices dataSlices, IParallelValueEncodingDefinition valueDefinition, IDetailValue detailValue)
        {

            return new _ParallelValueSeriesDataModel(this, dataSlices, valueDefinition, detailValue);
        }
    }


    /// <summary>
    /// Holds one point of a parallel series: the series, the category (axis) it sits on, and its y
    /// dimension value.
    /// </summary>
    public class _ParallelPointDataModel : _PointDataModel, IParallelPointDataModel
    {
        readonly IParallelSeriesDataModel _series;
        readonly IParallelCategoryValueModel _categoryValue;
        readonly IDimensionValue _yValue;
        public _ParallelPointDataModel(IParallelSeriesDataModel series, IDataSlices dataSlices, IParallelCategoryValueModel categoryValue, IDimensionValue yValue)
            : base(dataSlices)
        {
            this._series = series;
            this._categoryValue = categoryValue;
            this._yValue = yValue;
            // Runs after the fields are assigned, because generation reads the category and y
            // values.
            this._generateItem();
        }

        protected void _generateItem()
        {
            var categoryValue = this._categoryValue;
            var yValue = this._yValue;
            // Writes nothing when either the category value or the y value is null. For example,
            // category value "Price" with y raw value 12 stores the entry ["Price"] = 12.
            if (categoryValue._getValue() != null)
            {
                if (yValue != null)
                    this.GetDataValueTypes()[categoryValue._getValue().toString()] = yValue.rawValue;
            }
        }

        public IParallelSeriesDataModel _getSeries()
        {
            return this._series;
        }

        public IParallelCategoryValueModel _getCategoryValue()
        {
            return this._categoryValue;
        }

        public IDimensionValue _getValue()
        {
            return this._yValue;
        }
    }
}
