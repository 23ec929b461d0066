/*
 * Base for series data models. It keeps the owning plot passed at construction and a filtered flag
 * that starts false. Point collection is left to subclasses, and queryInterface answers null
 * unless overridden.
 */
using System.Collections.Generic;


namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SeriesDataModel : _DataModel, ISeriesDataModel
    {
        private readonly IPlotDataModel _plot1;

        public bool _filtered
        {
            get => this._filtered1;
            set => this._filtered1 = value;
        }

        private bool _filtered1;

        public abstract List<IPointDataModel> _points();

        public IPlotDataModel _plot()
        {
            return this._plot1;
        }

        public _SeriesDataModel(IPlotDataModel plot, IDataSlices dataSlices) : base(dataSlices)
        {
            this._plot1 = plot;
            // A new series is unfiltered until something sets the flag.
            this._filtered = false;
        }

        public virtual IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
