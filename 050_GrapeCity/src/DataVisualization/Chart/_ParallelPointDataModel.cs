/*
 * Represents one point of a parallel series: it keeps its series, its category (axis) value and
 * its y dimension value. At construction it writes the y value's raw value into the point's item,
 * keyed by the category value's string form, so each point contributes one axis entry.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _ParallelPointDataModel : _PointDataModel, IParallelPointDataModel
    {
        private readonly IParallelSeriesDataModel _series;
        private readonly IParallelCategoryValueModel _categoryValue;
        private readonly IDimensionValue _yValue;

        public _ParallelPointDataModel(IParallelSeriesDataModel series, IDataSlices dataSlices, IParallelCategoryValueModel categoryValue, IDimensionValue yValue) : base(dataSlices)
        {
            this._series = series;
            this._categoryValue = categoryValue;
            this._yValue = yValue;

            this._generateItem();
        }

        protected void _generateItem()
        {
            IParallelCategoryValueModel categoryValue = this._categoryValue;
            IDimensionValue yValue = this._yValue;

            // If the category value is null or the y value is missing, the item is left untouched
            // and the point carries no entry for its axis.
            if (categoryValue._getValue() != null && yValue is object)
            {
                this._item()[categoryValue._getValue().toString()] = yValue.rawValue;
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
