
/*
 * Draws group grid lines for a line axis view: the drawer hands a group with children to the
 * owner's layout method, and a draw state renders a grid line view's rotated line.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Provides the abstract base for algorithms of axis group containing line axis view.
    /// </summary>
    /// <typeparam name="TCoordinateSystemView">The type of a coordinate system view.</typeparam>
    public abstract partial class _BaseLineAxisView<TCoordinateSystemView> : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, ILineAxisView where TCoordinateSystemView : ICoordinateSystemView
    {
        private sealed partial class GroupGridLineDrawer
        {
            internal void DrawGroupGridLines(IDimensionValueGroup group, int level)
            {
                // Leaf groups with no children get no grid lines; for other groups, the owner
                // receives this drawer's render, bounds and context, with the level passed
                // unchanged.
                if (group.children.Count > 0)
                {
                    Owner.LayoutGroupGridLines(Render, Bounds, RenderContext, level, group);
                }
            }
        }

        private sealed class GroupGridLineDrawState
        {
            /// <summary>
            /// Must be set before DrawRotateLine is called, because that method uses it without a
            /// null check.
            /// </summary>
            public IAxisGroupGridLineView GridLineView;

            internal void DrawRotateLine(IRender render)
            {
                // Draws from the rotate line's start point to its end point, calling
                // _getRotateLine() once for each coordinate.
                render.drawLine(
                    GridLineView._getRotateLine().startPoint.x,
                    GridLineView._getRotateLine().startPoint.y,
                    GridLineView._getRotateLine().endPoint.x,
                    GridLineView._getRotateLine().endPoint.y,
                    null,
                    null);
            }
        }
    }
}
