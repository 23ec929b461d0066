/*
 * Draws grouped-category ticks by walking the definition's group tree depth first, and draws a
 * group grid line.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView>: _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        protected virtual void _drawGroups(IRender render, IRectangle rectFrame, IRenderContext context)
        {
            // Top-level groups start at level 0, and the tree's root gets no tick.
            foreach (var group in Definition.groupTree.children)
            {
                _drawGroup(render, rectFrame, context, 0, group);
            }
        }

        private void _drawGroup(IRender render, IRectangle rectFrame, IRenderContext context, int level, IDimensionValueGroup group)
        {
            // Only groups with children get a tick, so a top group with two leaf children draws
            // one tick at level 0 and its leaves draw none.
            if (group.children.Count > 0)
                _drawGroupTick(render, rectFrame, context, level, group);
            foreach (var child in group.children)
            {
                // Each nesting step adds one to the level passed to the tick drawer.
                _drawGroup(render, rectFrame, context, level + 1, child);
            }
        }

        protected virtual void _drawGroupGridLine(IAxisGroupGridLineView gridLineView, IRender render, IRectangle rectFrame)
        {
            // The endpoints come from the view's rotated line, and both trailing arguments are
            // null.
            render.drawLine(gridLineView._getRotateLine().startPoint.x, gridLineView._getRotateLine().startPoint.y, gridLineView._getRotateLine().endPoint.x, gridLineView._getRotateLine().endPoint.y, null, null);
        }
    }
}
