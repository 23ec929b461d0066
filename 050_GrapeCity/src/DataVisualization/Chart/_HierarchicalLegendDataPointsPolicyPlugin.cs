/*
 * Supplies legend entries for hierarchical itemized legend models by listing the first-level
 * children of each related hierarchical plot's root point view. _buildDataPointsPolicy returns the
 * plugin itself as the policy only when the model is a
 * _HierarchicalDataPointItemizedLegendDataModel, and _getPointViews then gathers the entries.
 * queryInterface answers the policy and builder lookups.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendDataPointsPolicyPlugin : ILegendDataPointsPolicy, IQueryInterface, ILegendDataPointsPolicyBuilder, IPlugin
    {
        public readonly static _HierarchicalLegendDataPointsPolicyPlugin _defaultPlugin = new _HierarchicalLegendDataPointsPolicyPlugin();

        public _HierarchicalLegendDataPointsPolicyPlugin()
        {
            name = "HierarchicalLegendDataPoint";
            type = "Compatible";
            priority = 0;
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// Any other legend model type yields null.
        /// </summary>
        public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
        {
            if (legendDataModel is _HierarchicalDataPointItemizedLegendDataModel)
            {
                return this;
            }
            return null;
        }

        public List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel)
        {
            var pointViews = new List<IPointView>();
            // Only direct children of each root are gathered, so neither the root itself nor
            // deeper descendants become legend entries.
            foreach (var plotView in legendDataModel._findRelatedPlotViews(plotArea))
            {
                IHierarchicalPointView rootPointView = null;
                if (plotView is IHierarchicalPlotView)
                {
                    rootPointView = (plotView as IHierarchicalPlotView)._getRootPointView();
                }
                // Plot views that are not hierarchical, or whose root point view is null, add
                // nothing to the result.
                if (rootPointView != null)
                {
                    foreach (var childPointView in rootPointView._children)
                    {
                        pointViews.push(childPointView);
                    }
                }
            }
            return pointViews;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendDataPointsPolicy")
            {
                return this;
            }
            if (name == "ILegendDataPointsPolicyBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
