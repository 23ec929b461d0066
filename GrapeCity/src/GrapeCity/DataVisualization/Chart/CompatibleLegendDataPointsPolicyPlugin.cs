/*
 * Decides whether this plugin serves a legend data model and gathers the point views that legend
 * entries stand for. _buildDataPointsPolicy returns the plugin itself for merged or single legend
 * models and null for any other, so a caller gets the policy there before calling _getPointViews.
 * Gathering walks each plot view related to the plot area, taking direct children of the root for
 * hierarchical plots and every point view otherwise.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class CompatibleLegendDataPointsPolicyPlugin : ILegendDataPointsPolicy, IQueryInterface, ILegendDataPointsPolicyBuilder, IPlugin
    {
        public CompatibleLegendDataPointsPolicyPlugin()
        {
            this.PluginName = "LegendDataPoint";
            this.PluginType = "Compatible";
            this.priority = 0;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
        {
            if (legendDataModel is IMergedLegendDataModel)
                return this;
            if (legendDataModel is ISingleLegendDataModel)
                return this;
            return null;
        }

        public List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel)
        {
            var points = new List<IPointView>();

            foreach (var plotView in legendDataModel._findRelatedPlotViews(plotArea))
            {
                if (plotView is IHierarchicalPlotView)
                {
                    var rootPoint = (plotView as IHierarchicalPlotView)._getRootPointView();
                    // A hierarchical plot with no root point adds nothing to the list.
                    if (rootPoint != null)
                    {
                        // Only the root's direct children are added; the root itself and deeper
                        // descendants are not.
                        foreach (var child in rootPoint._children)
                        {
                            points.push(child);
                        }
                    }
                }
                else
                {
                    // The array form appends each point view of a non-hierarchical plot, not a
                    // nested list.
                    points.push(plotView._getPointViews().toArray());
                }
            }

            return points;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendDataPointsPolicy")
                return this;
            if (name == "ILegendDataPointsPolicyBuilder")
                return this;
            if (name == "IPlugin")
                return this;
            // Any other interface name, including the plain ILegendDataModel names, yields null.
            return null;
        }
    }
}
