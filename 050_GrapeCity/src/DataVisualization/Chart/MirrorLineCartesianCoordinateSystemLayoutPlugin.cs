/*
 * Supplies a coordinate-system layout plugin that builds a mirror layout policy for XY cartesian
 * views using the "MirrorXy" layout on a "MirrorCartesianXy" definition, and returns null for
 * every other view. The policy extends the XY cartesian layout policy and overrides only
 * horizontal-axis handling: each horizontal axis gets half of the plot width, the right half when
 * forward and the left half otherwise, so two axes face each other from the center. During axis
 * layout it places values on the render context for the axis's own _layout call to read, then
 * resets them to null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;

    public class _MirrorLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        public static readonly _MirrorLineCartesianCoordinateSystemLayoutPlugin _defaultPlugin = new _MirrorLineCartesianCoordinateSystemLayoutPlugin();

        public _MirrorLineCartesianCoordinateSystemLayoutPlugin()
        {
            this.name = "MirrorLineCartesian";
            this.type = "CoordinateSystemLayout";
            this.priority = 11;
        }

        public ICoordinateSystemViewLayoutPolicy /* | null */ _buildCoordinateSystemViewLayoutPolicy(
            ICoordinateSystemView view,
            GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            // Both interface checks are needed: the cast below relies on the second one, and a
            // view failing either falls through to null.
            if (view is ICartesianCoordinateSystemView && view is IXyCartesianCoordinateSystemView)
            {
                var xyView = view as IXyCartesianCoordinateSystemView;
                // Both the layout type and the definition type must match; a mirror definition
                // with another layout type gets no policy here.
                if (xyView._getLayoutType() == "MirrorXy" && xyView._getDefinition()._type == "MirrorCartesianXy")
                {
                    // A null option gives null arguments, which reaches the fallback constructor
                    // below as a null option value.
                    var optionArguments = option?.arguments;
                    // Arguments that already implement the layout option interface are used
                    // directly; anything else is wrapped, with false passed as the constructor's
                    // second argument.
                    GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption layoutOption = optionArguments is GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption
                        ? (GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)optionArguments
                        : new GrapeCity.DataVisualization.Options._CoordinateSystemLayoutOption(optionArguments?.option(), false);
                    return new _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy(layoutOption);
                }
            }

            return null;
        }

        public string name
        {
            get;
            private set;
        }

        public string type
        {
            get;
            private set;
        }

        public double priority
        {
            get;
            private set;
        }

        // implements interface IQueryInterface
        public IQueryInterface queryInterface(string name)
        {
            // Only these two names resolve to this object; any other name, including
            // "IQueryInterface", yields null.
            return name == "ICoordinateSystemViewLayoutPolicyBuilder"
                ? this
                : name == "IPlugin"
                    ? this
                    : null;
        }
    }

    public class _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy : _EChartXyCartesianCoordinateSystemViewLayoutPolicy
    {
        public _EChartMirrorXyCartesianCoordinateSystemViewLayoutPolicy(GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption layoutOption) : base(layoutOption)
        { }

        protected override void _setHorizontalAxisRange(
            ILineAxisView horizontalAxisView,
            IRectangle plotLogicRect,
            bool scaleDirty)
        {
            // Any result other than true takes the left-half branch.
            if (horizontalAxisView._getIsForwardDirection() == true)
            {
                // Both branches pass the same range; scaleDirty only selects which scale-model
                // setter receives it.
                if (scaleDirty)
                {
                    // With left 100 and right 500 (width 400), the forward axis maps to pixels 300
                    // through 500.
                    horizontalAxisView._scaleModel._setRange(new List<double> { plotLogicRect.left + plotLogicRect.width * .5, plotLogicRect.right });
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotLogicRect.left + plotLogicRect.width * .5, plotLogicRect.right });
                }
            }
            else
            {
                if (scaleDirty)
                {
                    // With the same rectangle, the reverse axis maps to pixels 100 through 300,
                    // meeting the forward axis at the center.
                    horizontalAxisView._scaleModel._setRange(new List<double> { plotLogicRect.left, plotLogicRect.right - plotLogicRect.width * .5 });
                }
                else
                {
                    horizontalAxisView._scaleModel._internalSetRange(new List<double> { plotLogicRect.left, plotLogicRect.right - plotLogicRect.width * .5 });
                }
            }
        }

        protected override void _layoutHorizontalAxisView(
            ILineAxisView axisView,
            IRender render,
            IRectangle rectangle,
            IRenderContext context,
            _Padding padding,
            IRectangle plotLogicRect,
            IRectangle plotRect,
            ILineAxisView verticalBaseAxisView)
        {
            // Index 0 is the axis band height and index 1 the other-side band height, measured
            // against the full logical plot width.
            var heights = this._getHorizontalAxisViewHeight(axisView, new Size(plotLogicRect.width, rectangle.height), render);
            var height = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(heights, 0);
            var otherSideHeight = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(heights, 1);

            var validOrigin = axisView._getAcutalOrigin();
            var originPosition = axisView.getViewPosition();
            var originOtherSidePosition = axisView.getLabelPosition();

            var otherSideScale = axisView._hasOtherSide();
            var layoutRect = _calcLayoutRect(rectangle, padding);

            double? verticalBaseAxisOriginPosX = null;
            // The vertical base axis scale converts this axis's origin value into a pixel offset,
            // so the horizontal axis can sit on that origin line rather than at the plot edge.
            if (validOrigin.HasValue && verticalBaseAxisView != null)
            {
                verticalBaseAxisOriginPosX = verticalBaseAxisView._scaleModel._value(validOrigin);
            }

            // Top starts at 0 and is set below only for Top or Bottom positions; any other
            // position keeps 0. The width is always half the plot, matching the range set in
            // _setHorizontalAxisRange.
            var axisViewRect = axisView._getIsForwardDirection() == true
                ? new Rect(
                    plotLogicRect.left + plotLogicRect.width * .5,
                    0,
                    plotLogicRect.width * .5,
                    height)
                : new Rect(
                    plotLogicRect.left,
                    0,
                    plotLogicRect.width * .5,
                    height);
            // The other-side band spans the full plot width, not just this axis's half.
            var otherSideRect = otherSideScale
                ? new Rect(
                    plotLogicRect.left,
                    0,
                    plotLogicRect.width,
                    otherSideHeight)
                : null;

            // layout axisView
            if (verticalBaseAxisOriginPosX.HasValue)
            {
                // Top puts the band just above the origin line and Bottom just below it.
                if (originPosition == GrapeCity.DataVisualization.Options.Position.Top)
                {
                    axisViewRect.top = verticalBaseAxisOriginPosX.Value - height;
                }
                else if (originPosition == GrapeCity.DataVisualization.Options.Position.Bottom)
                {
                    axisViewRect.top = verticalBaseAxisOriginPosX.Value;
                }
            }
            else
            {
                // Without an origin, the band sits just outside the padded layout rectangle.
                if (originPosition == GrapeCity.DataVisualization.Options.Position.Top)
                {
                    axisViewRect.top = layoutRect.top - height;
                }
                else if (originPosition == GrapeCity.DataVisualization.Options.Position.Bottom)
                {
                    axisViewRect.top = layoutRect.bottom;
                }
            }

            if (otherSideRect != null)
            {
                if (originOtherSidePosition == GrapeCity.DataVisualization.Options.Position.Top)
                {
                    otherSideRect.top = layoutRect.top - otherSideHeight;
                }
                else if (originOtherSidePosition == GrapeCity.DataVisualization.Options.Position.Bottom)
                {
                    otherSideRect.top = layoutRect.bottom;
                }
            }

            // Combines the logical left, top and width with the actual plot height for the axis to
            // read during _layout.
            context._lineCartesianCoordinateSystemContent = new Rect(plotLogicRect.left, plotLogicRect.top, plotLogicRect.width, plotRect.height);

            if (otherSideScale)
            {
                // The other-side rectangle is on the context only for this call and is reset
                // afterward, so later layouts do not see it.
                context._otherSideRect = otherSideRect;
                axisView._layout(render, axisViewRect, context);
                context._otherSideRect = null;
            }
            else
            {
                axisView._layout(render, axisViewRect, context);
            }

            context._lineCartesianCoordinateSystemContent = null;
        }
    }
}
