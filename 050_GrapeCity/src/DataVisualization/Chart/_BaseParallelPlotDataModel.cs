/*
 * Builds and caches the category values and series of a parallel plot, and flattens the series'
 * points into one list for the plot. Subclasses supply the actual construction through
 * _createCategoryValues and _createSeriesList. _getSeriesList first reads the definition's detail
 * encodings to decide whether to build ungrouped series, series split by one detail field, or none
 * at all. Both results are built on first request and never reset, so later changes to the slices
 * or definition are not reflected.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _BaseParallelPlotDataModel<TValueDefinition> : _PlotDataModel,IParallelPlotDataModel
      where TValueDefinition : IValueEncodingDefinition
    {
        /// <summary>
        /// Null until the first _getCategoryValues call, then holds the cached array.
        /// </summary>
        private IParallelCategoryValueModel[] _categoryValues;
        /// <summary>
        /// Null until the first _getSeriesList call; an empty array is also cached and reused.
        /// </summary>
        private IParallelSeriesDataModel[] _seriesList;
        protected readonly TValueDefinition _valueDefinition;
        public _BaseParallelPlotDataModel(IDataSlices dataSlices, IParallelPlotDefinition definition, TValueDefinition valueDefinition) : base(dataSlices, definition)
        {
            this._valueDefinition = valueDefinition;
        }

        #region plot data model
        /// <summary>
        /// Goes through the series in _getSeriesList order, so all points of series 0 come before
        /// those of series 1. Null points are dropped rather than kept as gaps.
        /// </summary>
        public override List<IPointDataModel> _points()
        {
            var result = new List<IPointDataModel>();
            var seriesList = this._getSeriesList();
            for (var seriesI = 0; seriesI < seriesList.Length; seriesI++)
            {
                var points = seriesList[seriesI]._getParallelPoints();
                for (var pointI = 0; pointI < points.Length; pointI++)
                {
                    var p = points[pointI];
                    if (p != null)
                    {
                        result.push(p);
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// detailDefinition is null when the plot has no detail encoding; otherwise it is the
        /// single field whose values split the slices into separate series.
        /// </summary>
        protected abstract List<IParallelSeriesDataModel> _createSeriesList(IDataSlices dataSlices, TValueDefinition valueDefinition, ISingleDataFieldDetailEncodingDefinition detailDefinition);
        public IParallelCategoryValueModel[] _getCategoryValues()
        {
            if (this._categoryValues == null)
            {
                this._categoryValues = this._createCategoryValues(this._valueDefinition).toArray();
            }
            return this._categoryValues;
        }
        protected abstract List<IParallelCategoryValueModel> _createCategoryValues(TValueDefinition valueDefinition);
        public IParallelSeriesDataModel[] _getSeriesList()
        {
            if(this._seriesList == null)
            {
                var definition = ((IParallelPlotDefinition)this._definition());
                List<IParallelSeriesDataModel> result;

                var detailDefinitions = definition._getDetailDefinitions();
                // Zero detail definitions give one ungrouped build. Two or more give no series, so
                // _points returns an empty list. Exactly one that is not a single-field detail
                // also gives no series.
                if (detailDefinitions.Length == 0)
                {
                    result = _createSeriesList(this._dataSlices, this._valueDefinition, null);
                }
                else if (detailDefinitions.Length != 1)
                {
                    result = new List<IParallelSeriesDataModel>();
                }
                else
                {
                    var detailDefinition = detailDefinitions[0];
                    if (!(detailDefinition is ISingleDataFieldDetailEncodingDefinition))
                    {
                        result = new List<IParallelSeriesDataModel>();
                    }
                    else
                    {
                        result = _createSeriesList(this._dataSlices, this._valueDefinition, detailDefinition as ISingleDataFieldDetailEncodingDefinition);
                    }
                }
                this._seriesList = result.toArray();
            }
            return this._seriesList;
        }

        public IParallelPlotDefinition _getParallelPlotDefinition()
        {
            // The as-cast yields null for a definition of another type, whereas the direct cast in
            // _getSeriesList would throw instead.
            return this._definition() as IParallelPlotDefinition;
        }
    }
}
