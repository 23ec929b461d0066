/*
 * Builds the data model for a parallel plot whose single value encoding lists several data fields.
 * Each field becomes one category (axis) value, and series are built from the data slices. Without
 * a detail encoding, each slice yields one series. With one, the slices are grouped by the detail
 * field, and each group's slices yield series tagged with that group's key. Series creation is
 * delegated to _ParallelValueSeriesDataModel, which receives this model as its owner.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _ParallelValuePlotDataModel : _BaseParallelPlotDataModel<IParallelValueEncodingDefinition>
    {
        public _ParallelValuePlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, IParallelValueEncodingDefinition valueDefinition) : base(dataSlices, definition, valueDefinition)
        {
        }

        protected override List<IParallelCategoryValueModel> _createCategoryValues(IParallelValueEncodingDefinition valueDefinition)
        {
            List<IParallelCategoryValueModel> categoryValues = new List<IParallelCategoryValueModel>();

            IDataFieldDefinition[] dataFieldDefinitions = valueDefinition._getFieldDefinitions();
            // Each field definition becomes a category in declaration order; the index passed is
            // the list count before the push, so three fields get indexes 0, 1 and 2.
            for (int index = 0; index < dataFieldDefinitions.Length; index++)
            {
                IDataFieldDefinition dataFieldDefinition = dataFieldDefinitions[index];

                ArrayExtension.push(categoryValues, new _ParallelCategoryValueModel(

                    _DataValueTypeExtension._toDataValueType(dataFieldDefinition._dataField._name),
                    dataFieldDefinition._label,
                    dataFieldDefinition,
                    this._dataSlices,
                    categoryValues.Count
                ));
            }

            return categoryValues;
        }

        protected override List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, IParallelValueEncodingDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition)
        {
            List<IParallelSeriesDataModel> seriesList = new List<IParallelSeriesDataModel>();

            if (detailDefinition is null)
            {
                dataSlices.forEach(ds =>
                {
                    IParallelSeriesDataModel series = this._createSeries(ds, valueDefinition, null);
                    if (series is object)
                    {
                        ArrayExtension.push(seriesList, series);
                    }
                });
            }
            else
            {
                // Groups the slices by the detail field, using its sort definition, then walks the
                // resulting group tree depth-first, creating series from the slices of each
                // visited group with the group key as the detail value.
                IQuery query = _BuildInQueryBuilderCollection._defaultBuildInQueryBuilders()._dataSlicesQuery(dataSlices);

                List<QueryGroupByOption> queryOptions = new List<QueryGroupByOption>();
                ArrayExtension.push(queryOptions, new QueryGroupByOption(new _GroupingDefinition(detailDefinition._dataFieldDefinition, detailDefinition._sortDefinition)));

                _TreeNodeUtility._traverseDFS(query.groupBy(queryOptions).query().groups, (g, index) =>
                {
                    g._dataSlices.forEach(ds =>
                    {
                        IParallelSeriesDataModel series = this._createSeries(ds, valueDefinition, new _DetailValue(detailDefinition, g.key));
                        // A series for which _isNulls() is true is dropped only when the detail
                        // definition asks to exclude nulls; the path without a detail encoding
                        // keeps every series that is not null.
                        if (series is object && !(detailDefinition._excludeNulls && series._isNulls()))
                        {
                            ArrayExtension.push(seriesList, series);
                        }
                    });
                });
            }

            return seriesList;
        }

        protected IParallelSeriesDataModel _createSeries(IDataSlices dataSlices, IParallelValueEncodingDefinition valueDefinition, IDetailValue detailValue)
        {
            return new _ParallelValueSeriesDataModel(this, dataSlices, valueDefinition, detailValue);
        }
    }
}
