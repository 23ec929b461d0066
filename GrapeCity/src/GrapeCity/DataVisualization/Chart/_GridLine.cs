/*
 * Collects the models of the visible grid lines from a list of grid line views, asking each view
 * for its IGridLineModel interface.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GridLine : IGridLine, IQueryInterface
    {
        readonly List<IGridLineView> _gridLineViews;

        public _GridLine(List<IGridLineView> gridLineViews)
        {
            this._gridLineViews = gridLineViews;
        }

        public List<IGridLineModel> gridLines()
        {
            IQueryInterface queryInterface;
            IGridLineModel model;

            List<IGridLineModel> result = new List<IGridLineModel>();

            // Hidden views and views that return null for IGridLineModel are skipped. The
            // remaining models keep the order of the view list.
            foreach (IGridLineView gridLineView in this._gridLineViews)
            {
                if (!gridLineView._visible)
                {
                    continue;
                }

                queryInterface = gridLineView.queryInterface("IGridLineModel");

                if (queryInterface == null)
                {
                    continue;
                }

                model = queryInterface as IGridLineModel;

                result.push(model);
            }
            
            return result;
        }

        /// <summary>
        /// The grid line itself exposes no interface and returns null for every name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
