/*
 * Base for plot data models. It keeps the plot definition passed at construction, leaves point
 * collection to subclasses, and offers an empty _initialize hook to override.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PlotDataModel : _DataModel, IPlotDataModel
    {
        public abstract List<IPointDataModel> _points();

        readonly IPlotDefinition _definition1;

        public IPlotDefinition _definition()
        {
            return this._definition1;
        }

        public _PlotDataModel(IDataSlices dataSlices, IPlotDefinition definition) : base(dataSlices)
        {
            this._definition1 = definition;
        }

        public virtual void _initialize()
        {
        }

        public IQueryInterface queryInterface(string name)
        {
            // Returns null for any name, so no query interface is offered at this level.
            return null;
        }
    }
}
