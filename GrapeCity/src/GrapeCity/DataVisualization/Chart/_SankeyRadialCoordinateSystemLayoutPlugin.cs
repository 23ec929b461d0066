/*
 * Computes where a radial Sankey coordinate system sits in its rectangle and how large its radius
 * is, and registers itself as the layout plugin for "SankeyRadial" views. The layout step first
 * estimates the largest radius at which the arc sector's bounding box fits. It then
 * binary-searches for a radius at which the plots' actual layout shapes just fill the area. After
 * that it applies a minimum plot size or a plots margin rectangle, or it recenters to balance any
 * overflow. Each trial radius is pushed into the view and its plot list is laid out again, so the
 * last call to _layoutPlots decides the state the plots are left in.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialCoordinateSystemLayoutPlugin : _BaseCoordinateSystemViewLayoutPolicy<ISankeyRadialCoordinateSystemView>, ICoordinateSystemViewLayoutPolicy, ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Sets the plugin identity that the plugin system reads through the private-setter
        /// properties below.
        /// </summary>
        public _SankeyRadialCoordinateSystemLayoutPlugin()
        {
            this.PluginName = "SankeyRadial";
            this.PluginType = "CoordinateSystemLayout";
            this.priority = 0;
        }

        /// <summary>
        /// Returns the view only when it implements the radial Sankey interface, and null
        /// otherwise.
        /// </summary>
        protected override ISankeyRadialCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            if (view is ISankeyRadialCoordinateSystemView)
            {
                return view as ISankeyRadialCoordinateSystemView;
            }
            return null;
        }

        /// <summary>
        /// Returns a square of side 2 * size around the final center, with no extra result data.
        /// </summary>
        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(ISankeyRadialCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            //获取坐标系大小
            IPoint center = new Point(rectangle.left + rectangle.width / 2, rectangle.top + rectangle.height / 2);
            //计算坐标系内元素矩形
            var size = 1e3;
            var inRectangle = rectangle.clone();
            var drawingShapesRectangle = this._computeDrawingShapeRectangle(coordinateSystemView, center, size);
            //计算缩放比例，使得绘图区元素矩形大小刚好与坐标系大小一样
            var scale = TypeScript.Math.Min(inRectangle.width / drawingShapesRectangle.width, inRectangle.height / drawingShapesRectangle.height) * size;
            // The search runs from radius 0 up to the geometric estimate, because labels and other
            // layout shapes can only make the needed area larger.
            var innerRadius = 0d;
            // The result list holds the chosen radius at index 0 and the layout rectangle from the
            // last trial at index 1.
            var searchResult = this._computeOutPlot(render, inRectangle, context, center, innerRadius, scale, coordinateSystemView);
            size = (double)searchResult[0];
            var plotArea = (IRectangle)searchResult[1];

            if (plotArea != null)
            {
                // The center is re-expressed by subtracting the top-left corner of the last layout
                // rectangle.
                center = new Point(center.x - plotArea.left, center.y - plotArea.top);
                IRectangle plotRectangle = new Rect(center.x - size, center.y - size, 2 * size, 2 * size);
                var plotsMarginRectangle = context._plotsMarginRectangle;
                var outerPlotAreaMinSize = coordinateSystemView._getDefinition()._plotAreaOption.innerMinSize;

                // The minimum size only applies when no plots margin rectangle is set; the margin
                // branch below takes precedence.
                if (outerPlotAreaMinSize != null && plotsMarginRectangle == null)
                {
                    plotRectangle = this._applyMinSize(plotRectangle, rectangle, outerPlotAreaMinSize);
                    if (plotRectangle != null)
                    {
                        var w = plotRectangle.right - plotRectangle.left;
                        var h = plotRectangle.bottom - plotRectangle.top;
                        // The radius becomes half the shorter side, and the center lands at the
                        // rectangle's middle. For example, 300 x 200 gives size 100 and a center
                        // at (left + 150, top + 100).
                        size = TypeScript.Math.Min(w, h) * 0.5;
                        if (w > h)
                        {
                            center.x = plotRectangle.left + plotRectangle.width * 0.5;
                            center.y = plotRectangle.top + size;
                        }
                        else
                        {
                            center.x = plotRectangle.left + size;
                            center.y = plotRectangle.top + plotRectangle.height * 0.5;
                        }
                    }
                }

                if (plotsMarginRectangle != null)
                {
                    // This changes plotRectangle in place, so w and h below read the clamped
                    // edges.
                    _applyPlotsMarginRectangle(plotRectangle, plotsMarginRectangle);
                    var w = plotRectangle.right - plotRectangle.left;
                    var h = plotRectangle.bottom - plotRectangle.top;
                    size = TypeScript.Math.Min(w, h) * 0.5;
                    if (w > h)
                    {
                        center.x = plotRectangle.left + plotRectangle.width * 0.5;
                        center.y = plotRectangle.top + size;
                    }
                    else
                    {
                        center.x = plotRectangle.left + size;
                        center.y = plotRectangle.top + plotRectangle.height * 0.5;
                    }
                    // The plots are laid out again at the clamped center and radius so that they
                    // match the returned rectangle; the returned bounds are not used.
                    this._layoutPlots(render, inRectangle, context, center, size, coordinateSystemView);
                }
                else
                {
                    // With no margin, the layout's overflow past inRectangle on each side is
                    // measured and the center is shifted to balance it.
                    var layoutRectangle = this._layoutPlots(render, inRectangle, context, center, size, coordinateSystemView);
                    if (layoutRectangle != null)
                    {
                        var leftOffset = layoutRectangle.left - inRectangle.left;
                        var rightOffset = layoutRectangle.right - inRectangle.right;
                        var topOffset = layoutRectangle.top - inRectangle.top;
                        var bottomOffset = layoutRectangle.bottom - inRectangle.bottom;
                        center = this._adjustCenter(center, leftOffset, rightOffset, topOffset, bottomOffset);
                    }
                }
            }

            return new _CoordinateSystemLayoutResult(new Rect(center.x - size, center.y - size, size * 2, size * 2), null);
        }

        /// <summary>
        /// Clamps the top and left edges inward to the margin. Because right is left plus width,
        /// both width branches end with the right edge exactly on the margin's right edge, so the
        /// rectangle can grow or shrink there. The bottom edge is handled the same way.
        /// </summary>
        protected override void _applyPlotsMarginRectangle(IRectangle innerPlotAreaRectangle, IRectangle plotsMarginRectangle)
        {
            if (innerPlotAreaRectangle.top < plotsMarginRectangle.top)
            {
                innerPlotAreaRectangle.top = plotsMarginRectangle.top;
            }
            if (innerPlotAreaRectangle.left < plotsMarginRectangle.left)
            {
                innerPlotAreaRectangle.left = plotsMarginRectangle.left;
            }
            if (innerPlotAreaRectangle.right > plotsMarginRectangle.right)
            {
                innerPlotAreaRectangle.width =
                    plotsMarginRectangle.right - innerPlotAreaRectangle.left;
            }
            else
            {
                innerPlotAreaRectangle.width +=
                    plotsMarginRectangle.right - innerPlotAreaRectangle.right;
            }
            if (innerPlotAreaRectangle.bottom > plotsMarginRectangle.bottom)
            {
                innerPlotAreaRectangle.height =
                    plotsMarginRectangle.bottom - innerPlotAreaRectangle.top;
            }
            else
            {
                innerPlotAreaRectangle.height +=
                    plotsMarginRectangle.bottom - innerPlotAreaRectangle.bottom;
            }
        }

        /// <summary>
        /// Serves as this plugin only when the definition type is "SankeyRadial" and the view also
        /// implements the radial Sankey interface. Every other view gets null.
        /// </summary>
        public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, IConfigPluginOption option)
        {
            switch (view._getDefinition()._type)
            {
                case "SankeyRadial":
                    {
                        if (view is ISankeyRadialCoordinateSystemView)
                        {
                            return this;
                        }
                        break;
                    }
            }
            return null;
        }

        #region IPlugin
        private string _pluginName;

        public string PluginName
        {
            get
            {
                return this._pluginName;
            }
            private set
            {
                this._pluginName = value;
            }
        }

        private string _pluginType;

        public string PluginType
        {
            get
            {
                return this._pluginType;
            }
            private set
            {
                this._pluginType = value;
            }
        }
        private double _priority;
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        /// <summary>
        /// Only the plugin and builder interfaces resolve to this instance; any other name yields
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "ICoordinateSystemViewLayoutPolicyBuilder":
                    {
                        return this;
                    }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns the bounding box of an annular sector. A sector's extreme x and y values can
        /// only occur at its two end angles or at multiples of 90° in between, so only those angles
        /// are sampled, each at both the outer and the inner radius. For example, start 3π/2 with a
        /// sweep of π samples 3π/2, 2π and 5π/2, which gives a box radius wide and 2 * radius tall
        /// to the right of the center.
        /// </summary>
        private IRectangle _computeDrawingShapeRectangle(ISankeyRadialCoordinateSystemView view, IPoint center, double radius)
        {
            var points = new List<IPoint>();
            var sweep = this._getSweep(view);
            var startAngle = this._getStarAngle(view);
            // The end angle is rounded so that exact equality checks against the generated quarter
            // angles can match.
            var endAngle = _Utility._toFixed(startAngle + sweep, 16, true);
            var startAngleVals = new List<double>();
            // First multiple of π/2 at or after the start angle. The loop collects every quarter
            // angle strictly below the end.
            var angle = TypeScript.Math.ceil(startAngle / (TypeScript.Math.PI / 2)) * (TypeScript.Math.PI / 2);
            while (angle < endAngle)
            {
                TypeScript.ArrayExtension.push(startAngleVals, _Utility._toFixed(angle, 16, true));
                angle += TypeScript.Math.PI / 2;
            }
            // The start and end angles are added only when absent, which avoids duplicate points.
            if (TypeScript.ArrayExtension.indexOf(startAngleVals, startAngle) < 0)
            {
                TypeScript.ArrayExtension.push(startAngleVals, startAngle);
            }
            if (TypeScript.ArrayExtension.indexOf(startAngleVals, endAngle) < 0)
            {
                TypeScript.ArrayExtension.push(startAngleVals, endAngle);
            }
            var innerRadius = this._getInnerRadius(radius, view);
            foreach (var startAngleVal in startAngleVals)
            {
                var cos = TypeScript.Math.cos(startAngleVal);
                var sin = TypeScript.Math.sin(startAngleVal);

                IPoint outPoint = center.clone();
                outPoint.x += radius * cos;
                outPoint.y += radius * sin;
                TypeScript.ArrayExtension.push(points, outPoint);

                IPoint innerPoint = center.clone();
                innerPoint.x += innerRadius * cos;
                innerPoint.y += innerRadius * sin;
                TypeScript.ArrayExtension.push(points, innerPoint);
            }

            // NaN marks "no point yet", so the first point sets every bound directly.
            var minX = double.NaN;
            var minY = double.NaN;
            var maxX = double.NaN;
            var maxY = double.NaN;
            foreach (var point in points)
            {
                minX = TypeScript.Functions.isNaN(minX) ? point.x : TypeScript.Math.Min(point.x, minX);
                maxX = TypeScript.Functions.isNaN(maxX) ? point.x : TypeScript.Math.Max(point.x, maxX);
                minY = TypeScript.Functions.isNaN(minY) ? point.y : TypeScript.Math.Min(point.y, minY);
                maxY = TypeScript.Functions.isNaN(maxY) ? point.y : TypeScript.Math.Max(point.y, maxY);
            }

            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        private double _getSweep(ISankeyRadialCoordinateSystemView view)
        {
            // Converts the configured sweep from degrees to radians.
            return view._getSankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().sweep * TypeScript.Math.PI / 180;
        }

        private double _getStarAngle(ISankeyRadialCoordinateSystemView view)
        {
            // Converts degrees to radians and adds 3π/2. Because y grows downward here (y = center
            // + r·sin), a configured start of 0 points straight up.
            return view._getSankeyPlotView()._sankeyPlotDefinition()._getSankeyPlotConfigOption().startAngle * TypeScript.Math.PI / 180 + TypeScript.Math.PI * 3 / 2;
        }

        private double _getInnerRadius(double radius, ISankeyRadialCoordinateSystemView view)
        {
            var sankeyPlotView = view._getSankeyPlotView();
            // The node band takes the given fraction of the radius from the outside in. For
            // example, 0.1 puts the inner radius at 0.9 * radius.
            return (1 - sankeyPlotView._sankeyPlotDefinition()._nodeHeightInPercentageOfRadius) * radius;
        }

        /// <summary>
        /// Binary search on the radius, with a 0.1 step. It shrinks while the layout exceeds the
        /// area in either dimension and grows while it is smaller in both. It stops once one
        /// dimension matches exactly or the bounds cross, and it returns the last radius tried
        /// together with that trial's layout rectangle.
        /// </summary>
        private List<object> _computeOutPlot(IRender render, IRectangle plotArea, IRenderContext context, IPoint center, double lastRadius, double outerRadius, ISankeyRadialCoordinateSystemView coordinateSystemView)
        {
            var radius = lastRadius;
            IRectangle layoutRectangle = null;
            var low = lastRadius;
            var high = outerRadius;
            const double step = 0.1d;
            // Overlap checking is switched off while the search repeatedly lays out the plots.
            context._checkOverlap = false;
            while (low <= high)
            {
                radius = (high - low) / 2 + low;
                layoutRectangle = this._layoutPlots(render, plotArea, context, center, radius, coordinateSystemView);
                if (layoutRectangle.width > plotArea.width || layoutRectangle.height > plotArea.height)
                {
                    high = radius - step;
                    continue;
                }
                if (layoutRectangle.width < plotArea.width && layoutRectangle.height < plotArea.height)
                {
                    low = radius + step;
                    continue;
                }
                break;
            }
            context._checkOverlap = false;
            var result = new List<object>()
            {
                radius,
                layoutRectangle
            };
            return result;
        }

        /// <summary>
        /// Pushes the center and radius into the view when it supports the polar layout model, then
        /// lays out the plot list inside the sector box. It returns the union of that box with the
        /// axis-aligned bounds of every plot layout shape.
        /// </summary>
        private IRectangle _layoutPlots(IRender render, IRectangle inPlotArea, IRenderContext context, IPoint center, double radius, ISankeyRadialCoordinateSystemView coordinateSystemView)
        {
            var shapes = new List<_RectangleShape>();
            var drawingShapesRectangle = this._computeDrawingShapeRectangle(coordinateSystemView, center, radius);
            if (coordinateSystemView is IPolarCoordinateSystemLayoutModel)
            {
                (coordinateSystemView as IPolarCoordinateSystemLayoutModel)._setCenter(center);
                (coordinateSystemView as IPolarCoordinateSystemLayoutModel)._setRadius(radius);
            }
            var plotListView = coordinateSystemView._getPlotListView();
            plotListView._layout(render, drawingShapesRectangle, context);
            var layoutables = plotListView._getPlotViews();
            for (var v = 0; v < layoutables.Length; v++)
            {
                var plotView = layoutables[v] as ISankeyRadialPlotView;
                // Each plot view is cast to the radial Sankey plot interface before its layout
                // shapes are read.
                TypeScript.ArrayExtension.push(shapes, TypeScript.ArrayExtension.toArray<_RectangleShape>(plotView._getLayoutShapes()));
            }

            var innerPlotAreaRect = drawingShapesRectangle.clone();
            using (var enumerator = shapes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var outerShape = enumerator.Current;
                    // Shapes may be rotated, so each shape's bounds are taken as the min and max
                    // over all four corners, not from any single corner.
                    var left = TypeScript.Math.Min(outerShape.leftTop.x, outerShape.rightTop.x, outerShape.rightBottom.x, outerShape.leftBottom.x);
                    var right = TypeScript.Math.Max(outerShape.leftTop.x, outerShape.rightTop.x, outerShape.rightBottom.x, outerShape.leftBottom.x);
                    var top = TypeScript.Math.Min(outerShape.leftTop.y, outerShape.rightTop.y, outerShape.rightBottom.y, outerShape.leftBottom.y);
                    var bottom = TypeScript.Math.Max(outerShape.leftTop.y, outerShape.rightTop.y, outerShape.rightBottom.y, outerShape.leftBottom.y);
                    innerPlotAreaRect = _RectangleUtility._unionOfRectangles(new IRectangle[] { innerPlotAreaRect, new Rect(left, top, right - left, bottom - top) });
                }
            }
            return innerPlotAreaRect;
        }

        /// <summary>
        /// Grows plotArea in place, never shrinks it, and returns the same instance. A percentage
        /// is multiplied by the bounds, a pixel value is used as is, and any other type is ignored.
        /// </summary>
        private IRectangle _applyMinSize(IRectangle plotArea, IRectangle bounds, ISizeOption size)
        {
            if (size == null)
            {
                return plotArea;
            }

            double? minHeight = null;
            var heightOption = size.height;
            if (heightOption != null)
            {
                // For example, a percentage value of 0.5 with a bounds height of 400 gives a
                // minimum height of 200.
                if (heightOption.type == ValueOptionType.Percentage)
                {
                    minHeight = heightOption.value * bounds.height;
                }
                else if (heightOption.type == ValueOptionType.Pixel)
                {
                    minHeight = heightOption.value;
                }
            }

            double? minWidth = null;
            var widthOption = size.width;
            if (widthOption != null)
            {
                if (widthOption.type == ValueOptionType.Percentage)
                {
                    minWidth = widthOption.value * bounds.width;
                }
                else if (widthOption.type == ValueOptionType.Pixel)
                {
                    minWidth = widthOption.value;
                }
            }

            if (minWidth.HasValue)
            {
                if (plotArea.width < minWidth)
                {
                    // The width grows equally on both sides. For example, a width of 200 with a
                    // minimum of 300 moves left by 50 and sets the width to 300.
                    var offset = minWidth.Value - plotArea.width;
                    plotArea.left -= offset * 0.5;
                    plotArea.width += offset;
                }
            }

            if (minHeight.HasValue)
            {
                if (plotArea.height < minHeight)
                {
                    var offset = minHeight.Value - plotArea.height;
                    plotArea.top -= offset * 0.5;
                    plotArea.height += offset;
                }
            }
            return plotArea;
        }


        /// <summary>
        /// Changes the given center in place and returns it. An offset is the layout edge minus the
        /// area edge, so a negative left or top offset means the layout spills out on that side.
        /// </summary>
        private IPoint _adjustCenter(IPoint center, double leftOffset, double rightOffset, double topOffset, double bottomOffset)
        {
            // The center moves by half the summed offsets, which evens out the margins. For
            // example, left −30 and right −10 give a shift of 40, and since −30 is not greater
            // than 10, x moves right by 20, leaving both offsets at ±10.
            var horizontalShift = TypeScript.Math.abs(leftOffset + rightOffset);
            if (leftOffset > TypeScript.Math.abs(rightOffset))
            {
                center.x -= horizontalShift * 0.5;
            }
            else
            {
                center.x += horizontalShift * 0.5;
            }
            var verticalShift = TypeScript.Math.abs(topOffset + bottomOffset);
            if (topOffset > TypeScript.Math.abs(bottomOffset))
            {
                center.y -= verticalShift * 0.5;
            }
            else
            {
                center.y += verticalShift * 0.5;
            }
            return center;
        }
    }
}
