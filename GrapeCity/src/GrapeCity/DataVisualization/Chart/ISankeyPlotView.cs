/*
 * The plot view for Sankey charts. It holds a list of visual views and returns its definition, and
 * it walks its node views or flow views with a typed callback plus a context of a type the caller
 * chooses.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// SanKeyPlot的内部View。
    /// </summary>
    public interface ISankeyPlotView : IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        List<IView> _visualViews
        {
            get;
        }

        ISankeyPlotDefinition _getSankeyPlotDefinition();

        void _traverseNodeViews<TContext>(ITraverseViewCallBack<ISankeyNodeView, TContext> callback, TContext context);

        void _traverseFlowViews<TContext>(ITraverseViewCallBack<ISankeyFlowView, TContext> callback, TContext context);
    }
}
