/*
 * A node label view with readable text, laid out using a renderer and a render context.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyNodeLabelView : IOverlapLabelView, ILabelView, IView, IQueryInterface
    {
        string Text { get; }

        void _layout(IRender render, IRenderContext context);
    }
}
