/*
 * Turns a set of grid line views into the grid line models they expose, leaving out views that are
 * hidden or do not answer for IGridLineModel.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
    public class _GridLine : IGridLine, IQueryInterface
    {
        /// <summary>
        /// The list is kept as it was passed in, and gridLines reads its current contents on each
        /// call.
        /// </summary>
        private readonly List<IGridLineView> _gridLineViews;

        public _GridLine(List<IGridLineView> gridLineViews)
        {
            this._gridLineViews = gridLineViews;
        }

        /// <summary>
        /// Each call builds a new list. For views [visible with model, hidden, visible without
        /// model], only the first view's model is returned.
        /// </summary>
        public List<IGridLineModel> gridLines()
        {
            var result = new List<IGridLineModel>();
            foreach (var gridLine in _gridLineViews)
            {
                if (!gridLine._visible)
                {
                    continue;
                }
                var queried = gridLine.queryInterface("IGridLineModel");
                if (queried == null)
                {
                    continue;
                }
                var gridLineModel = queried as IGridLineModel;
                result.push(gridLineModel);
            }
            return result;
        }

        /// <summary>
        /// Every interface name gets null, so this object offers no further interfaces through
        /// queries.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
