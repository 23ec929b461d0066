/*
 * Sizes and places the tick marks and labels of a gradient legend bar. `_init` measures the ticks,
 * stores each tick's `actualDistance` along the bar and sets `size`. `_translateTo` then fixes the
 * top-left corner, and `_layoutTicks` uses both to write each tick's end, start, `labelCenter` and
 * `labelLeftBottom` points. `_getBarRect` and `_getTickRect` read `size` and the offsets, so
 * `_init` must run before them. When horizontal the bar sits above the tick area; when vertical it
 * sits to its left.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientTickLayouter
    {
        /// <summary>
        /// 镇微调刻度线起始点和刻度标签中心点
        /// </summary>
        public static readonly double BAR_TICK_SPACE = 10;
        public const double TICK_LEN = 5;

        /// <summary>
        /// Pairs of neighbouring ticks, rebuilt by each `_init` call that has ticks; with a single
        /// tick the list is empty.
        /// </summary>
        private System.Collections.Generic.List<ag> tickPairs = new System.Collections.Generic.List<ag>();

        private ISize sizeValue;

        private readonly System.Collections.Generic.List<_GradientLegendTick> ticks;
        private readonly bool isHorizontal;
        private readonly double barThickness;

        /// <summary>
        /// Top-left corner set by `_translateTo`; both rectangles start from it, so it is zero
        /// until that call.
        /// </summary>
        private double offsetLeft = 0;
        private double offsetTop = 0;

        public ISize size
        {
            get
            {
                return sizeValue;
            }
            set
            {
                sizeValue = value;
            }
        }

        public _GradientTickLayouter(System.Collections.Generic.List<_GradientLegendTick> ticks, double thickness, bool isHorizontal)
        {
            this.ticks = ticks;
            this.barThickness = thickness;
            this.isHorizontal = isHorizontal;
        }

        public void _init(IRender render)
        {
            double length = 0;
            int iActual = 0;

            // With no ticks the layout is a square of bar thickness and nothing else is set;
            // returning here also keeps `_createTickPairs` from reading `source[0]` on an empty
            // list.
            if (ticks.Count == 0)
            {
                size = new Size(barThickness, barThickness);
                return;
            }

            tickPairs = this._createTickPairs(ticks);

            // Scans for the pair with the smallest `a()`, keeping the earliest pair on ties
            // because the comparison is strict; with no pairs `iActual` stays 0.
            length = tickPairs.Count > 0 ? tickPairs[0].a() : 0;
            double total = 0;
            for (int i = 1; i < tickPairs.Count; i++)
            {
                if (length > tickPairs[i].a())
                {
                    length = tickPairs[i].a();
                    iActual = i;
                }
            }

            //水平时的 total 是所有 tick 的宽度和。垂直时是所需要的高度。
            double tickTotal = ticks[ticks.Count - 1].value - ticks[0].value;
            // The bar length scales the full value range by `b()/c()` of the chosen pair; with no
            // pairs it is 0.
            total = tickPairs.Count > 0 ? tickTotal * tickPairs[iActual].b() / tickPairs[iActual].c() : 0;

            double thickness = 0;
            foreach (_GradientLegendTick i_Actual in ticks)
            {
                // Places each tick in proportion along `total`: for values 0, 50 and 100 with a
                // total of 200, the middle tick gets 100. A zero value range puts every tick at 0
                // instead of dividing by zero.
                i_Actual.actualDistance = tickTotal != 0 ? total * (i_Actual.value - ticks[0].value) / tickTotal : 0;

                thickness = Math.b(i_Actual._maxSide(), thickness);
            }

            //为了美观加10
            thickness += 10;
            // Adds room at both ends equal to half the first and last ticks' `_sumSide()`, the
            // same amounts `_getBarRect` trims off again.
            total += this._getBarWidthOffset() + this._getBarEndOffset();

            // 设置维度
            if (isHorizontal)
            {
                size = new Size(total, thickness + barThickness);
            }
            else
            {
                size = new Size(thickness + barThickness, total);
            }
        }

        public void _translateTo(double left, double top)
        {
            this.offsetLeft = left;
            this.offsetTop = top;
        }

        public IRectangle _getTickRect()
        {
            double left = this.offsetLeft;
            double top = this.offsetTop;

            // The tick area is `size` minus the bar strip, below it when horizontal and to its
            // right when vertical.
            return isHorizontal ? new Rect(left, top + barThickness, size.width, size.height - barThickness) : new Rect(left + barThickness, top, size.width - barThickness, size.height);
        }

        public IRectangle _getBarRect()
        {
            double left = this.offsetLeft;
            double top = this.offsetTop;

            if (isHorizontal)
            {
                left += _getBarWidthOffset();
                // Removing both end offsets leaves exactly the `total` computed in `_init` before
                // those offsets were added.
                double width = size.width - _getBarWidthOffset() - _getBarEndOffset();

                return new Rect(left, top, width, barThickness);
            }
            else
            {
                top += _getBarWidthOffset();
                double height = size.height - _getBarWidthOffset() - _getBarEndOffset();

                return new Rect(left, top, barThickness, height);
            }
        }

        public void _layoutTicks()
        {
            IRectangle rectangle = _getBarRect();
            IRectangle ticksArea = _getTickRect();

            if (isHorizontal)
            {
                foreach (_GradientLegendTick i_GradientLegendTick in ticks)
                {
                    var left = rectangle.left + i_GradientLegendTick.actualDistance;
                    // The tick runs `TICK_LEN` down from the bar's bottom edge, and the label
                    // centre sits another half label height lower, so the label's top meets the
                    // tick's outer end.
                    var top = rectangle.bottom + TICK_LEN + i_GradientLegendTick.size.height / 2;

                    i_GradientLegendTick.end = new Point(left, rectangle.bottom);
                    i_GradientLegendTick.start = new Point(left, rectangle.bottom + TICK_LEN);
                    i_GradientLegendTick.labelCenter = new Point(left, top);
                    // Derived from the centre by half the label size; y grows downward here, so
                    // the bottom is `top` plus half the height.
                    i_GradientLegendTick.labelLeftBottom = new Point(left - i_GradientLegendTick.size.width / 2, top + i_GradientLegendTick.size.height / 2);
                }
            }
            else
            {
                foreach (var i_GradientLegendTick in ticks)
                {
                    // `ticksArea.left` is the bar's right edge, so the label's left edge starts
                    // `BAR_TICK_SPACE` to the right of it.
                    double left = ticksArea.left + BAR_TICK_SPACE + i_GradientLegendTick.size.width / 2;
                    // Distances are measured upward from the bar's bottom, so larger values appear
                    // higher.
                    double top = rectangle.bottom - i_GradientLegendTick.actualDistance;

                    i_GradientLegendTick.end = new Point(ticksArea.left, top);
                    i_GradientLegendTick.start = new Point(ticksArea.left + TICK_LEN, top);
                    i_GradientLegendTick.labelCenter = new Point(left, top);
                    i_GradientLegendTick.labelLeftBottom = new Point(left - i_GradientLegendTick.size.width / 2, top + i_GradientLegendTick.size.height / 2);
                }
            }
        }

        private double _getBarWidthOffset()
        {
            return ticks.Count != 0 ? ticks[0]._sumSide() / 2 : 0;
        }

        private double _getBarEndOffset()
        {
            return ticks.Count != 0 ? ticks[ticks.Count - 1]._sumSide() / 2 : 0;
        }

        /// <summary>
        /// Pairs each tick with the next, so n ticks give n-1 pairs; the list must hold at least
        /// one element.
        /// </summary>
        private System.Collections.Generic.List<ag> _createTickPairs(System.Collections.Generic.List<_GradientLegendTick> source)
        {
            var result = new System.Collections.Generic.List<ag>();
            _GradientLegendTick first = source[0];
            for (int i = 1; i < source.Count; i++)
            {
                ArrayExtension.push(result, new ag[] { new ag(first, source[i]) });
                first = source[i];
            }

            return result;
        }
    }
}
