/*
 * Supplies legend entries for hierarchical itemized legend models: the builder step hands back
 * this same instance as the policy whenever the model matches. _getPointViews then walks the plot
 * views related to the plot area, skips any that are not hierarchical or have no root point view,
 * and collects only the first-level children of each root, in plot order. queryInterface answers
 * for the two legend policy names and returns null for any other.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendDataPointsPolicyPlugin : ILegendDataPointsPolicy, IQueryInterface, ILegendDataPointsPolicyBuilder, IPlugin
    {
        public static readonly _HierarchicalLegendDataPointsPolicyPlugin _defaultPlugin = new _HierarchicalLegendDataPointsPolicyPlugin();

        public _HierarchicalLegendDataPointsPolicyPlugin()
        {
            this.PluginName = "HierarchicalLegendDataPoint";
            this.PluginType = "Compatible";
            this.priority = 0;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
        {
            // The plugin keeps no per-model state, so one shared instance can act as the policy
            // for every matching model.
            if (legendDataModel is _HierarchicalDataPointItemizedLegendDataModel)
                return this;
            return null;
        }

        public List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel)
        {
            List<IPointView> pointViews = new List<IPointView>();
            IHierarchicalPointView rootPointView = null;
            foreach (IPlotView plotView in legendDataModel._findRelatedPlotViews(plotArea))
            {
                if (!(plotView is IHierarchicalPlotView))
                    continue;
                rootPointView = (plotView as IHierarchicalPlotView)._getRootPointView();
                if (rootPointView == null)
                    continue;
                foreach (IHierarchicalPointView child in rootPointView._children)
                {
                    // Only direct children of the root are added, so deeper levels never become
                    // legend entries.
                    ArrayExtension.push(pointViews, new IPointView[] { child });
                }
            }
            return pointViews;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendDataPointsPolicy")
                return this;
            if (name == "ILegendDataPointsPolicyBuilder")
                return this;
            return null;
        }
    }
}
