/*
 * Positions legend rectangles inside one layout rectangle along a single axis. Each pass first
 * folds every legend's outer extent (its size plus both margins) into the rectangle's width or
 * height. It then moves each legend's own rectangle by that legend's alignment option, writing
 * only left in the horizontal pass and only top in the vertical one. The legend rectangles are
 * changed in place, so callers see the new positions through the list they passed. Sizes and the
 * other coordinate are left untouched.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendViewLayouter : ILegendViewLayouter
    {
        /// <summary>
        /// Area the legends are aligned within; its left and top are added to every computed
        /// offset.
        /// </summary>
        readonly IRectangle _rectangle;

        public _LegendViewLayouter(IRectangle rectangle)
        {
            this._rectangle = rectangle;
        }

        public void layoutHorizontal(List<_LegendRect> legends)
        {
            var rect = this._rectangle;

            var rectWidth = rect.width;

            foreach (var legend in legends)
            {
                // Outer width counts both horizontal margins, so a legend 80 wide with margins 10
                // and 10 contributes 100 to the fold with the running width.
                rectWidth = TypeScript.Math.b(legend.rect.width + legend.margin.left + legend.margin.right, rectWidth);
            }

            {
                var totalWidth = rectWidth;
                IRectangle r = null;
                IMarginOption m = null;
                double offsetLeft = 0;
                HAlign? ha = null;
                HAlign halign = HAlign.Center;
                foreach (var legend in legends)
                {
                    //一个个扯过去
                    r = legend.rect;
                    m = legend.margin;
                    // Reset for each legend because the variables live outside the loop.
                    offsetLeft = 0;
                    ha = legend.view._option.hAlign;
                    if (ha.HasValue)
                    {
                        halign = ha.Value;
                        switch (halign)
                        {
                            case HAlign.Center:
                                // Centers the margin-inclusive box: with total width 200, width 80
                                // and margins 10 and 10, the offset is (200 - 80 - 20) / 2 = 50.
                                offsetLeft = (totalWidth - r.width - m.left - m.right) / 2;
                                break;
                            case HAlign.Right:
                                // Right alignment keeps only the right margin clear: 200 - 80 - 10
                                // = 110, so the legend ends 10 short of the right edge.
                                offsetLeft = (totalWidth - r.width - m.right);
                                break;
                            default:
                                // Any other alignment value, as well as a missing hAlign below,
                                // places the legend at its left margin.
                                offsetLeft = m.left;
                                break;
                        }
                    }
                    else
                    {
                        offsetLeft = m.left;
                    }

                    // Offsets are relative to the layout rectangle, so its left edge is added
                    // here.
                    r.left = (offsetLeft + rect.left);
                }
            }

        }

        public void layoutVertical(List<_LegendRect> legends)
        {
            var rect = this._rectangle;

            var rectHeight = rect.height;

            foreach (var legend in legends)
            {
                // Same fold as the horizontal pass, using heights and the top and bottom margins.
                rectHeight = TypeScript.Math.b(legend.rect.height + legend.margin.top + legend.margin.bottom, rectHeight);
            }

            {
                var totalHeight = rectHeight;
                IRectangle r = null;
                IMarginOption m = null;
                double offsetTop = 0;
                VAlign? va = null;
                VAlign valign = VAlign.Middle;
                foreach (var legend in legends)
                {
                    //一个个扯过去
                    r = legend.rect;
                    m = legend.margin;
                    offsetTop = 0;
                    va = legend.view._option.vAlign;

                    if (va.HasValue)
                    {
                        valign = va.Value;
                        switch (valign)
                        {
                            case VAlign.Middle:
                                // Mirrors horizontal centering: total 120, height 40 and margins 5
                                // and 5 give (120 - 40 - 10) / 2 = 35.
                                offsetTop = (totalHeight - r.height - m.top - m.bottom) / 2;
                                break;
                            case VAlign.Bottom:
                                // Bottom alignment leaves only the bottom margin below the legend.
                                offsetTop = (totalHeight - r.height - m.bottom);
                                break;
                            default:
                                offsetTop = m.top;
                                break;
                        }
                    }
                    else
                    {
                        offsetTop = m.top;
                    }

                    // Only top is written here; left is not touched by this pass.
                    r.top = (offsetTop + rect.top);
                }
            }
        }
    }
}
