/*
 * Draws one bar of a cartesian bar chart, and is offered as the point renderer for bar plots
 * through _buildViewRender and queryInterface. _render first tries a rounded-rectangle path built
 * from the bar border radius in the plot definition, and falls back to a plain rectangle when no
 * path is built. When the side stroke widths differ, it fills the rectangle with no stroke and
 * then draws each side as a separate line. _static_drawBorder picks the edge for each side from
 * the axis swap, the axis reversal and the sign of the bar.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultBarCartesianPointViewRender : IViewRender, IQueryInterface, IViewRenderBuilder
    {
        public void _render(IView view, IRender render, IRenderContext context)
        {
            // Views of any other kind are skipped without drawing anything.
            if (!(view is IBarXyCartesianPointView))
                return;

            var v = view as IBarXyCartesianPointView;

            IBorderRadiusOption borderRadius = v._getPlotView()._getDefinition()._dvConfigOption.bar.borderRadius;
            IPath path = _PathUtility._buildRectangleWithBorderRadius(v._rectangle().left, v._rectangle().top, v._rectangle().width, v._rectangle().height, borderRadius);

            // A path means the bar has rounded corners; the stroke width option is then not read,
            // so per-side borders never appear on rounded bars.
            if (path != null)
            {
                render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
                return;
            }

            IStrokeWidthOption strokeWidthOption = v._getStrokeWidth(context);

            // With no stroke width option, the rectangle is stroked with whatever width the render
            // already carries.
            if (strokeWidthOption == null)
            {
                render.drawRect(v._rectangle().left, v._rectangle().top, v._rectangle().width, v._rectangle().height, null, null);
            }
            else
            {
                // One rectangle stroke is enough when all four sides share a width, so the
                // per-side branch runs only when some side differs, e.g. top 2 and bottom 0.
                if (strokeWidthOption.top == strokeWidthOption.left && strokeWidthOption.top == strokeWidthOption.bottom && strokeWidthOption.top == strokeWidthOption.right)
                {
                    render.drawRect(v._rectangle().left, v._rectangle().top, v._rectangle().width, v._rectangle().height, null, null);
                }
                else
                {
                    // The fill is drawn with stroke width 0 between beginTransform and
                    // restoreTransform, so only the area is painted here and the borders follow
                    // separately.
                    render.beginTransform();
                    render.strokeWidth = 0;
                    render.drawRect(v._rectangle().left, v._rectangle().top, v._rectangle().width, v._rectangle().height, null, null);
                    render.restoreTransform();

                    _static_drawBorder(render, v._rectangle(), strokeWidthOption, ((v._getPlotView() as IBarCartesianPlotView)._swapAxes()), v._reversed(), v._isPositive());
                }
            }
        }

        /// <summary>
        /// Only type "Point" with an owner that is a bar cartesian plot view gets this instance;
        /// every other combination returns null.
        /// </summary>
        public IViewRender _buildViewRender(string type, IView owner, IConfigPluginOption option)
        {
            if (type == "Point")
            {
                if ((owner as IPlotView) is IBarCartesianPlotView)
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns this object for the two interface names it serves, and null for any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IViewRender" || name == "IViewRenderBuilder")
                return this;
            return null;
        }

        /// <summary>
        /// Draws each side wider than 0 as a single line at that width, and leaves
        /// render.strokeWidth at the last width drawn. Sides are relative to the bar. With axes not
        /// swapped and reversed differing from isPositive, top, bottom, left and right land on the
        /// matching edges; when reversed equals isPositive, each one moves to the opposite edge.
        /// With swapped axes, the unflipped mapping is top to right, bottom to left, left to top
        /// and right to bottom.
        /// </summary>
        void _static_drawBorder(IRender render, IRectangle rect, IStrokeWidthOption strokeWidth, bool swapAxes, bool reversed, bool isPositive)
        {
            // A null option or a width of 0 or below skips this side, which is how a single side
            // is left unbordered.
            if (strokeWidth != null && strokeWidth.top > 0)
            {
                render.strokeWidth = strokeWidth.top;
                if (swapAxes)
                {
                    // This holds for a negative bar on a normal axis or a positive bar on a
                    // reversed axis, and puts the side on the opposite edge.
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.top, rect.left, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.right, rect.top, rect.right, rect.bottom, null, null);
                    }
                }
                else
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.bottom, rect.right, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.top, rect.right, rect.top, null, null);
                    }
                }
            }

            if (strokeWidth != null && strokeWidth.bottom > 0)
            {
                render.strokeWidth = strokeWidth.bottom;
                if (swapAxes)
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.right, rect.top, rect.right, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.top, rect.left, rect.bottom, null, null);
                    }
                }
                else
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.top, rect.right, rect.top, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.bottom, rect.right, rect.bottom, null, null);
                    }
                }
            }

            if (strokeWidth != null && strokeWidth.left > 0)
            {
                render.strokeWidth = strokeWidth.left;
                if (swapAxes)
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.bottom, rect.right, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.top, rect.right, rect.top, null, null);
                    }
                }
                else
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.right, rect.top, rect.right, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.top, rect.left, rect.bottom, null, null);
                    }
                }
            }

            if (strokeWidth != null && strokeWidth.right > 0)
            {
                render.strokeWidth = strokeWidth.right;
                if (swapAxes)
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.top, rect.right, rect.top, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.left, rect.bottom, rect.right, rect.bottom, null, null);
                    }
                }
                else
                {
                    if (reversed == isPositive)
                    {
                        render.drawLine(rect.left, rect.top, rect.left, rect.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(rect.right, rect.top, rect.right, rect.bottom, null, null);
                    }
                }
            }
        }
    }
}
