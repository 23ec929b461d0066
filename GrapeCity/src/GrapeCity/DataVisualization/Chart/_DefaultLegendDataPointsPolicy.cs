/*
 * Supplies one shared policy that serves single and merged legend models. It gathers the point
 * views of every plot view the model relates to and returns them ordered by data index. The same
 * object acts as its own builder and answers interface queries.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultLegendDataPointsPolicy : ILegendDataPointsPolicy, IQueryInterface, ILegendDataPointsPolicyBuilder
    {
        /// <summary>
        /// Returns this shared instance for single or merged models; any other model type, or null,
        /// falls to the default branch and yields null.
        /// </summary>
        public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
        {
            switch (legendDataModel)
            {
                case ISingleLegendDataModel legendDataModel1: return this;
                case IMergedLegendDataModel legendDataModel1: return this;
                default: return null;
            }
        }

        public List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel)
        {
            var pointViews = new List<IPointView>();
            foreach (var item in legendDataModel._findRelatedPlotViews(plotArea))
            {
                foreach (var item1 in item._getPointViews())
                {
                    pointViews.push(item1);
                }
            }
            // Points are sorted ascending by _dataIndex after the views are flattened, so indices
            // 3, 1, 2 gathered across two plot views come back as 1, 2, 3.
            pointViews.sort((a, b) => a._dataIndex - b._dataIndex);
            return pointViews;
        }

        public static readonly _DefaultLegendDataPointsPolicy _legendDataPointsPolicy = new _DefaultLegendDataPointsPolicy();

        /// <summary>
        /// Only the two policy names are answered; any other name, including "IQueryInterface",
        /// returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ILegendDataPointsPolicyBuilder": return this;
                case "ILegendDataPointsPolicy": return this;
            }
            return null;
        }
    }
}
