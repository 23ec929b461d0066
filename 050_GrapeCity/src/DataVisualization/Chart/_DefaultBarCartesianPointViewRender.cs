/*
 * Draws one bar of a Cartesian bar chart and plugs itself into the view-render lookup by returning
 * itself from `_buildViewRender` and `queryInterface`. `_render` picks one of three drawing paths
 * for the bar's rectangle. If the chart's `bar.borderRadius` yields a path, it fills that path. If
 * the point reports stroke widths that differ by side, it draws the rectangle with no stroke and
 * then strokes each side separately through `_drawBorderFullRectangle`. In every other case it
 * makes a plain `drawRect` call. The per-side routine uses the axis swap, the reversed flag and
 * the sign of the bar to decide which physical edge each configured side lands on.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
using System.Text.Encodings.Web;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Chart.Graphic;
using GrapeCity.DataVisualization.Chart.Geometry;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Mapper;
using GrapeCity.DataVisualization.Chart.Components.BooleanHandlers;
using GrapeCity.DataVisualization.Chart.Extenders;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Components.ColorPalette;
using GrapeCity.DataVisualization.Chart.Settings;
using GrapeCity.DataVisualization.Chart.Helpers;


namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultBarCartesianPointViewRender : IViewRender, IQueryInterface, IViewRenderBuilder
    {
        public void _render(IView view, IRender render, IRenderContext context)
        {
            // Views of any other type are ignored and nothing is drawn.
            if (view is IBarXyCartesianPointView)
            {
                var p = view as IBarXyCartesianPointView;
                var r = p._rectangle();
                var bar = p._getPlotView()._getDefinition()._dvConfigOption.bar;
                var border = bar.borderRadius;
                // A non-null path ends rendering right away, so per-side stroke widths are never
                // applied to bars drawn this way.
                var path = _PathUtility._buildRectangleWithBorderRadius(r.left, r.top, r.width, r.height, border);
                if (path != null)
                {
                    render.drawPath(path, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null);
                    return;
                }

                var strokeWidth = p._getStrokeWidth(context);
                // Per-side drawing is used only when some side differs from `top`; four equal
                // widths fall through to a single `drawRect` with the render's current stroke.
                if (strokeWidth != null &&
                    (strokeWidth.top != strokeWidth.right ||
                    strokeWidth.top != strokeWidth.bottom ||
                    strokeWidth.top != strokeWidth.left))
                {
                    // The fill is drawn with `strokeWidth` 0 between `beginTransform` and
                    // `restoreTransform`, so only the area is painted and the borders come from
                    // the separate edge lines below.
                    render.beginTransform();
                    render.strokeWidth = 0;
                    render.drawRect(r.left, r.top, r.width, r.height, null, null);
                    render.restoreTransform();
                    var plotView = p._getPlotView() as IBarCartesianPlotView;
                    var swapAxes = plotView._swapAxes();
                    var reverse = p._reversed();
                    var isPositive = p._isPositive();
                    // The axis swap comes from the owning plot view, while the reversed and
                    // positive flags come from this point, and together they decide which edge
                    // gets each width.
                    this._drawBorderFullRectangle(render, r, strokeWidth, swapAxes, reverse, isPositive);
                    return;
                }

                // This path is reached when the stroke width is null or is equal on all four
                // sides.
                render.drawRect(r.left, r.top, r.width, r.height, null, null);
            }
        }


        public IViewRender _buildViewRender(string type, IView owner, IConfigPluginOption option)
        {
            // This renderer is supplied only for "Point" views whose owner is a bar Cartesian plot
            // view; other requests get null so another builder can answer.
            if (type == "Point" && owner is IPlotView && owner is IBarCartesianPlotView)
            {
                return this;
            }
            return null;
        }



        /// <summary>
        /// Both supported interface names resolve to this same instance, and unknown names return
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IViewRender":
                    {
                        return this;
                    }

                case "IViewRenderBuilder":
                    {
                        return this;
                    }


            }
            return null;
        }



        private void _drawBorderFullRectangle(IRender render, IRectangle r, IStrokeWidthOption sw, bool swapAxes, bool reverse, bool isPositive)
        {
            // `sameDirection` is true when `reverse` and `isPositive` match. For example,
            // `reverse` false with a negative bar gives true, and so does `reverse` true with a
            // positive bar.
            var sameDirection = reverse == isPositive;

            // Sides with width 0 or less are skipped. Each drawn side sets `render.strokeWidth`
            // first, so the width left on the render afterwards is that of the last side drawn.
            if (sw != null && sw.top > 0)
            {
                render.strokeWidth = sw.top;
                if (swapAxes)
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.top, r.left, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.right, r.top, r.right, r.bottom, null, null);
                    }
                }
                else
                {
                    // Without swapped axes, `sameDirection` flips the bar vertically and
                    // horizontally, so `top` is drawn along `r.bottom`. Otherwise `top` stays on
                    // `r.top`.
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.bottom, r.right, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.top, r.right, r.top, null, null);
                    }
                }
            }

            if (sw != null && sw.bottom > 0)
            {
                render.strokeWidth = sw.bottom;
                // With swapped axes, `bottom` goes to the right edge when `sameDirection` is true
                // and to the left edge when it is false.
                if (swapAxes)
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.right, r.top, r.right, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.top, r.left, r.bottom, null, null);
                    }
                }
                else
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.top, r.right, r.top, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.bottom, r.right, r.bottom, null, null);
                    }
                }
            }

            if (sw != null && sw.left > 0)
            {
                render.strokeWidth = sw.left;
                // With swapped axes the sides rotate, so `left` is drawn along `r.bottom` when
                // `sameDirection` is true and along `r.top` when it is false.
                if (swapAxes)
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.bottom, r.right, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.top, r.right, r.top, null, null);
                    }
                }
                else
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.right, r.top, r.right, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.top, r.left, r.bottom, null, null);
                    }
                }
            }

            // `right` is always drawn on the edge opposite to where `left` went in the same case.
            // For example, it goes on `r.top` in the swapped `sameDirection` case, where `left`
            // went on `r.bottom`.
            if (sw != null && sw.right > 0)
            {
                render.strokeWidth = sw.right;
                if (swapAxes)
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.top, r.right, r.top, null, null);
                    }
                    else
                    {
                        render.drawLine(r.left, r.bottom, r.right, r.bottom, null, null);
                    }
                }
                else
                {
                    if (sameDirection)
                    {
                        render.drawLine(r.left, r.top, r.left, r.bottom, null, null);
                    }
                    else
                    {
                        render.drawLine(r.right, r.top, r.right, r.bottom, null, null);
                    }
                }
            }
        }

    }
}
